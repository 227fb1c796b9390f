/*
 * Shows each active player's colored locator tile and a figure built from the first worm's texture
 * layers, tinted with that player's color. Each player gets one quadrant around the viewport
 * center. The screen is a non-modal popup that fades in and out over one second and exits once two
 * seconds of playing time have passed. isPlaying pauses that countdown, and StopDrawing hides the
 * sprites while the timer keeps running.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;

namespace CircuitGame
{
    public class PlayerLocationScreen : GameScreen
    {
        /// <summary>
        /// Slot i uses texture i. The names match GetAssetNameList, which must stay in step with
        /// them.
        /// </summary>
        private readonly string[] textureNames = { "characters/player01Loc", 
                                                  "characters/player02Loc",
                                                  "characters/player03Loc",
                                                  "characters/player04Loc"};

        private Texture2D[] locationPointers;
        private Rectangle[] locatorRec;
        /// <summary>
        /// Both rectangle arrays are indexed by slot: 0 is top-left, 1 top-right, 2 bottom-left and
        /// 3 bottom-right of the viewport center.
        /// </summary>
        private Rectangle[] wormRect;
        /// <summary>
        /// Public so callers can pause the timer; while false, totalElapsedTime stops growing and
        /// the screen never times out.
        /// </summary>
        public bool isPlaying = true;
        private GlobalSettings globalSettings;
        private Color colorWhiteTint = Color.White;
        private const int MaxPlayers = 4;
        public static List<string> GetAssetNameList()
        {
            return new List<string>()
            {
                "characters/player01Loc",
                "characters/player02Loc",
                "characters/player03Loc",
                "characters/player04Loc",
            };
        }

        /// <summary>
        /// Only worms[0] is read, for its texture layers and size, so the list must hold at least
        /// one entry before LoadContent runs.
        /// </summary>
        private List<Tom> worms;
        private TimeSpan duration;
        private float totalElapsedTime = 0;
        #region Cinimatic Sync properties

        private bool disableDraw = false;


        #endregion


        public PlayerLocationScreen(List<Tom> worms)
        {
            this.worms = worms;
           
        }

        public override void Initialize()
        {
            this.TransitionOnTime = TimeSpan.FromSeconds(1.0);
            this.TransitionOffTime = TimeSpan.FromSeconds(1.0);

            // Counted only while isPlaying is true. The one-second exit transition starts after it
            // runs out.
            duration = TimeSpan.FromSeconds(2);
            IsPopup = true;
            // Not modal, so the screens beneath keep receiving input while the locators are shown.
            IsModal = false;
            base.Initialize();

        }

        public override void LoadContent()
        {
            globalSettings = GlobalSettings.GetInstance();
            Texture2D text = worms[0].bodyLayerTexture;
            locationPointers = new Texture2D[MaxPlayers];
            locatorRec = new Rectangle[MaxPlayers];
            wormRect = new Rectangle[MaxPlayers];

            var viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 relativeScreenCenter = new Vector2(viewport.Width, ScreenManager.GraphicsDevice.Viewport.Height) / 2;
            int offset = 20;

            #region loadUp
            for (int i = 0; i < MaxPlayers; i++)
            {
               locationPointers[i] = BackgroundAssetLoader.GetTexture(textureNames[i]);
            }
            // All locator tiles are sized from the first texture at one third scale, so the four
            // textures are expected to share its size.
            int w = locationPointers[0].Width/3;
            int h = locationPointers[0].Height/3;

            // Each tile sits 20 pixels from the center in both directions. For example, a 300x300
            // texture gives 100x100 tiles, and with the center at (640, 360) tile 0 starts at
            // (520, 240).
            locatorRec[0] = new Rectangle((int)relativeScreenCenter.X - (w + offset), (int)relativeScreenCenter.Y - (h + offset), w, h);
            locatorRec[1] = new Rectangle((int)relativeScreenCenter.X + offset, (int)relativeScreenCenter.Y - (h + offset), w, h);
            locatorRec[2] = new Rectangle((int)relativeScreenCenter.X - (w + offset), (int)relativeScreenCenter.Y + offset, w, h);
            locatorRec[3] = new Rectangle((int)relativeScreenCenter.X + offset, (int)relativeScreenCenter.Y + offset, w, h);

            // Worm figures are half the body texture's size, set 50 pixels out horizontally and 40
            // vertically, so they sit inside the locator quadrants.
            int posOffset = 50;
            int neg = 40;
            int tom_w = text.Width/2;
            int tom_h = text.Height/2;
            wormRect[0] = new Rectangle((int)relativeScreenCenter.X - (tom_w + posOffset), (int)relativeScreenCenter.Y - (tom_h + neg), tom_w, tom_h);
            wormRect[1] = new Rectangle((int)relativeScreenCenter.X + posOffset, (int)relativeScreenCenter.Y - (tom_h + neg), tom_w, tom_h);
            wormRect[2] = new Rectangle((int)relativeScreenCenter.X - (tom_w + posOffset), (int)relativeScreenCenter.Y + neg, tom_w, tom_h);
            wormRect[3] = new Rectangle((int)relativeScreenCenter.X + posOffset, (int)relativeScreenCenter.Y + neg, tom_w, tom_h);
            #endregion
            base.LoadContent();

        }


        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // The check runs before this frame's time is added, so the exit starts one frame after
            // the time crosses two seconds. The Active test keeps ExitScreen from being called
            // again during the exit transition.
            if (ScreenState == ScreenState.Active && totalElapsedTime > duration.TotalSeconds)
            {
                ExitScreen();
            }

            if (isPlaying)
            {
                totalElapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }




        public override void Draw(GameTime gameTime)
        {


            if (!disableDraw)
            {
                // Draws one entry per active player. The tint comes from playerKeys[i], while the
                // slot comes from playerKeys indexed by the PlayerIndexMap value for i.
                List<byte> playerKeys = globalSettings.activePlayers.GetPlayers();
                this.ScreenManager.SpriteBatch.Begin();

                for (int i = 0; i < playerKeys.Count; i++)
                {
                    //get a number to use as a key and value while iterating over the dictionary.
                    int key = (int)PlayerInputMaps.PlayerIndexMap[i];

                    Color coolOrange = Tom.playerColors[(int)playerKeys[i]];
                    // Both tints take the transition alpha and are then premultiplied, so the
                    // fades in and out scale the colors as well as the alpha.
                    coolOrange.A = this.TransitionAlpha;
                    colorWhiteTint = Color.White;
                    colorWhiteTint.A = this.TransitionAlpha;
                    coolOrange = CommonGraphicRoutines.PreMultiplyAlpha(coolOrange);
                    colorWhiteTint = CommonGraphicRoutines.PreMultiplyAlpha(colorWhiteTint);
                    //finally, draw up the background colored squares
                    ScreenManager.SpriteBatch.Draw(locationPointers[playerKeys[key]], locatorRec[playerKeys[key]], coolOrange);
                    //now, draw the worms
                    ScreenManager.SpriteBatch.Draw(worms[0].bodyLayerTexture, wormRect[playerKeys[key]], colorWhiteTint);
                    // The layers are drawn body, color, shadow, then emotion, each over the last.
                    // Only the color layer takes the player's tint.
                    ScreenManager.SpriteBatch.Draw(worms[0].colorLayerTexture, wormRect[playerKeys[key]], coolOrange);
                    ScreenManager.SpriteBatch.Draw(worms[0].shadowLayerTexture, wormRect[playerKeys[key]], colorWhiteTint);
                    ScreenManager.SpriteBatch.Draw(worms[0].currentEmotionLayerTexture, wormRect[playerKeys[key]], colorWhiteTint);
                }
                this.ScreenManager.SpriteBatch.End();
            }

            base.Draw(gameTime);
         
        }

        /// <summary>
        /// Turns off only the sprite drawing; base.Draw, Update and the two-second exit keep
        /// running, and nothing here turns drawing back on.
        /// </summary>
        public void StopDrawing()
        {
            try
            {
                disableDraw = true;
            }
            catch (Exception)
            {

                throw;
            }
        }
    }
}
