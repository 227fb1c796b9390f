/*
 * Draws one player's end-of-round card, showing the awarded role, its description, an achieved
 * value and the player label, and slides that card up from below the screen. SetDescriptors must
 * run first: it fills the static fonts and the 21 shared RoleDescriptor entries, which DrawPanel
 * indexes by the role taken from RoleDistributor. Each panel is built for player 0 to 3, and that
 * number picks its colour textures and its column. Update then raises the panel after a per-player
 * delay until done is set and the panel rests at its final height.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;

namespace CircuitGame.OtherScreens
{
    class RoleResultPanel
    {
        //Fields
        const float FactoryDelay = 0.1f;
        /// <summary>
        /// Vertical distance from the panel top to the centre of the role icon.
        /// </summary>
        const float roleIconOffset = 60.0f;

        Vector2 PanelPosition = Vector2.Zero;
        Color PanelColor = Color.White;
        /// <summary>
        /// Seconds the slide takes.
        /// </summary>
        float AnimLength = 0.3f;
        int PlayerNumber;

        float Velocity;
        float ElapsedTime = 0.0f;
        /// <summary>
        /// Seconds before this panel starts moving; Update counts it down.
        /// </summary>
        float AnimPlayDelay;

        RoleDistributor rDistributor = RoleDistributor.Instance;
        Texture2D PlayerBackground = null;
        Texture2D PlayerIcon = null;
        Texture2D PlayerIconEncasing = null;

        /// <summary>
        /// Shared by every panel and indexed by the RoleTypes value; only SetDescriptors fills it.
        /// </summary>
        static RoleDescriptor[] RoleDescriptors = new RoleDescriptor[21];
        static SpriteFont RoleFont = null;
        static SpriteFont DescriptorFont = null;
        static SpriteFont ValueFont = null;

        /// <summary>
        /// Set by DrawPanel to the last value drawn. It stays 0 for roles that show no value.
        /// </summary>
        public int AmountAccumulated = 0;
        public bool done = false;
        string GamerTag = "WWWWWWWWWWWWWWW";

        /// <summary>
        /// Lists the twelve texture paths the constructor loads, three for each of the four player
        /// colours.
        /// </summary>
        public static List<string> GetAssetNameList()
        {
            return (new List<string>()
            {
                "Menus/RoleResults/tomIcons/Green-01-01",
                "Menus/RoleResults/tomIcons/playerIconEncasingGreen",
                "Menus/RoleResults/encasingUIGreen01",
                "Menus/RoleResults/tomIcons/orange01-01",
                "Menus/RoleResults/tomIcons/playerIconEncasingOrange",
                "Menus/RoleResults/encasingUIOrange01",
                "Menus/RoleResults/tomIcons/pink01-01-01",
                "Menus/RoleResults/tomIcons/playerIconEncasingPink",
                "Menus/RoleResults/encasingUIPink01",
                "Menus/RoleResults/tomIcons/Blue01-01",
                "Menus/RoleResults/tomIcons/playerIconEncasingBlue",
                "Menus/RoleResults/encasingUIBlue01",
            });
        }

        /// <summary>
        /// Must be called before any DrawPanel, since the fonts and descriptors start out null. It
        /// creates one descriptor for each role number from 0 through 20.
        /// </summary>
        public static void SetDescriptors(ContentManager contentManager)
        {
            int NumberOfItems = 21;

            ScreenManager manager = ScreenManager.GetInstance();

            RoleFont = manager.Futura34Font;
            DescriptorFont = manager.ocra16Font;
            ValueFont = manager.nuMilitia60Font;

            for (int i = 0; i < NumberOfItems; ++i )
            {                
                RoleDescriptors[i] = new RoleDescriptor(i, contentManager);
            }
        }

        /// <summary>
        /// Panels sit 262 pixels apart starting at x = 125. They start at the screen height, so
        /// they begin off screen below.
        /// </summary>
        public RoleResultPanel(int playerNum, ContentManager content)
        {
            float displacement = GlobalSettings.ScreenHeight;
            // A playerNum outside 0 to 3 matches no case, which leaves the textures null and the
            // position at zero.
            switch (playerNum)
            {
                case 0:
                    PlayerIcon = BackgroundAssetLoader.GetTexture("Menus/RoleResults/tomIcons/Green-01-01");
                    PlayerIconEncasing = BackgroundAssetLoader.GetTexture("Menus/RoleResults/tomIcons/playerIconEncasingGreen");
                    PlayerBackground = BackgroundAssetLoader.GetTexture("Menus/RoleResults/encasingUIGreen01");
                    PanelPosition = new Vector2(125, displacement);
                    break;
                case 1:
                    PlayerIcon = BackgroundAssetLoader.GetTexture("Menus/RoleResults/tomIcons/orange01-01");
                    PlayerIconEncasing = BackgroundAssetLoader.GetTexture("Menus/RoleResults/tomIcons/playerIconEncasingOrange");
                    PlayerBackground = BackgroundAssetLoader.GetTexture("Menus/RoleResults/encasingUIOrange01");
                    PanelPosition = new Vector2(387, displacement);
                    break;
                case 2:
                    PlayerIcon = BackgroundAssetLoader.GetTexture("Menus/RoleResults/tomIcons/pink01-01-01");
                    PlayerIconEncasing = BackgroundAssetLoader.GetTexture("Menus/RoleResults/tomIcons/playerIconEncasingPink");
                    PlayerBackground = BackgroundAssetLoader.GetTexture("Menus/RoleResults/encasingUIPink01");
                    PanelPosition = new Vector2(649, displacement);
                    break;
                case 3:
                    PlayerIcon = BackgroundAssetLoader.GetTexture("Menus/RoleResults/tomIcons/Blue01-01");
                    PlayerIconEncasing = BackgroundAssetLoader.GetTexture("Menus/RoleResults/tomIcons/playerIconEncasingBlue");
                    PlayerBackground = BackgroundAssetLoader.GetTexture("Menus/RoleResults/encasingUIBlue01");
                    PanelPosition = new Vector2(911, displacement);
                    break;
            }

            PlayerNumber = playerNum;
            // The label counts from 1, so player 0 shows as Player 1.
            GamerTag = "Player " + (PlayerNumber + 1);

            int PanelPositionY = 605;
            int PanelPositionFactoryY = 0;
            // Velocity covers 605 pixels in AnimLength: 605 / 0.3 is about 2016.7 pixels per
            // second, applied upward.
            float velocityNumerator = (float)(PanelPositionY - PanelPositionFactoryY);
            Velocity = velocityNumerator /  AnimLength;
            // Staggers the slide by 0.1 s per player, so player 3 waits 0.3 s.
            AnimPlayDelay = playerNum * FactoryDelay;
        }

        /// <summary>
        /// The role, the achieved value and the label colour follow the playerIndex argument. The
        /// textures, position and label text come from the constructor's playerNum.
        /// </summary>
        public void DrawPanel(SpriteBatch spriteBatch, int playerIndex)
        {            
            int awardedRole = (int)(rDistributor.awardedRoles[playerIndex]);

            float iconHalfWidth = RoleDescriptors[awardedRole].RoleIcon.Width * 0.5f;
            float iconHalfHeight = RoleDescriptors[awardedRole].RoleIcon.Height * 0.5f;
            float panelhalfWidth = PlayerBackground.Width * 0.5f;

            spriteBatch.Draw(PlayerBackground, PanelPosition, PanelColor);

            // The icon's origin is its centre, so adding half its width lines its left edge up
            // with the panel's left edge, with its centre 60 pixels below the top.
            Vector2 roleIconPosition = new Vector2(PanelPosition.X + iconHalfWidth, PanelPosition.Y + roleIconOffset);
            spriteBatch.Draw(RoleDescriptors[awardedRole].RoleIcon, roleIconPosition, null, Color.White, 0, new Vector2(iconHalfWidth, iconHalfHeight), 1.0f, SpriteEffects.None, 0);

            // The player icon and its casing share one centred point 410 pixels down. The icon is
            // drawn first, so the casing covers it.
            spriteBatch.Draw(PlayerIcon, new Vector2(PanelPosition.X + panelhalfWidth, PanelPosition.Y + 410), null, Color.White, 0, new Vector2(PlayerIcon.Width * 0.5f, PlayerIcon.Height * 0.5f), 1.0f, SpriteEffects.None, 0);
            spriteBatch.Draw(PlayerIconEncasing, new Vector2(PanelPosition.X + panelhalfWidth, PanelPosition.Y + 410), null, Color.White, 0, new Vector2(PlayerIconEncasing.Width * 0.5f, PlayerIconEncasing.Height * 0.5f), 1.0f, SpriteEffects.None, 0);

            Vector2 TextSize;

            // Each text line is drawn with its origin at half its measured size, which centres it
            // horizontally on the panel at the given height.
            TextSize = RoleFont.MeasureString(RoleDescriptors[awardedRole].RoleLabel);
            Vector2 TextHalfSize = TextSize * 0.5f;
            spriteBatch.DrawString(RoleFont, RoleDescriptors[awardedRole].RoleLabel, new Vector2(PanelPosition.X + panelhalfWidth, PanelPosition.Y + 214), PanelColor, 0, TextHalfSize, 1.0f, SpriteEffects.None, 0);

            TextSize = DescriptorFont.MeasureString(RoleDescriptors[awardedRole].RoleDescription);
            TextHalfSize = TextSize * 0.5f;
            spriteBatch.DrawString(DescriptorFont, RoleDescriptors[awardedRole].RoleDescription, new Vector2(PanelPosition.X + panelhalfWidth, PanelPosition.Y + 255), PanelColor, 0, TextHalfSize, 1.0f, SpriteEffects.None, 0);

            // No number is drawn for RoleNone or for either GloryHound role.
            switch (awardedRole)
            {
                case (int)RoleTypes.RoleNone:
                case (int)RoleTypes.Puzzle_GloryHound:
                case (int)RoleTypes.Territory_GloryHound:
                    break;
                default:
                    // Asks the distributor for the value on every draw and keeps the result in
                    // AmountAccumulated.
                    AmountAccumulated = rDistributor.AchievedValue(playerIndex, awardedRole);
                    string distValue = AmountAccumulated.ToString();
                    TextSize = ValueFont.MeasureString(distValue);
                    TextHalfSize = TextSize * 0.5f;
                    spriteBatch.DrawString(ValueFont, distValue, new Vector2(PanelPosition.X + panelhalfWidth, PanelPosition.Y + 317), PanelColor, 0, TextHalfSize, 1.0f, SpriteEffects.None, 0);
                    break;
            }
			
			TextSize = DescriptorFont.MeasureString(GamerTag);
			TextHalfSize = TextSize * 0.5f;
			spriteBatch.DrawString(DescriptorFont, GamerTag, new Vector2(PanelPosition.X + panelhalfWidth, PanelPosition.Y + 457), Tom.playerColors[playerIndex], 0, TextHalfSize, 1.0f, SpriteEffects.None, 0);
        }
        /// <summary>
        /// Takes the frame time in seconds. The delay keeps counting down after it passes zero, but
        /// only that first crossing changes anything.
        /// </summary>
        public void Update(float dt)
        {
            AnimPlayDelay -= dt;

            if (!done && AnimPlayDelay <= 0.0f)
            {
                ElapsedTime += dt;
                // Y decreases, so the panel rises.
                PanelPosition.Y -= Velocity * dt;

                // Once AnimLength has passed, the position is set to a fixed resting height,
                // whatever the frame steps added up to, and later calls move nothing.
                if (ElapsedTime >= AnimLength)
                {
                    ElapsedTime = 0.0f;
                    done = true;
                    PanelPosition.Y = (float)106.9334;
                }
            }
        }
    }
}
