/*
 * A popup shown after a puzzle is lost. The constructor reads from the board whether the energy
 * bar ran out, dims game audio and captures the skip-token count. Draw shows panels, one avatar
 * per player and a red headline over the darkened screen beneath. Three button prompts, all tied
 * to player 1's input type, offer retry, back and skip. HandleInput sends confirm to a fresh
 * EliminationRoomGame, cancel to the billboard screen, and skip to a confirmation box that skips
 * the active area node. UnloadContent undoes the volume dimming done in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using CircuitGame;
using CircuitGame.GameScreens.BillboardScreens;
using AVNTSteamWrapper;

namespace CircuitGame.OtherScreens
{
    class PuzzleFailureScreen : GameScreen
    {
        /// <summary>
        /// These paths are the same four textures LoadContent fetches, so a change to one list has
        /// to be made in the other as well.
        /// </summary>
        static public List<string> GetAssetNameList()
        {
            return new List<string>() {"Menus/puzzleFAIL/bg", "Menus/puzzleFAIL/inner_panel", "Menus/puzzleFAIL/outer_panel", "Menus/puzzleFAIL/tom"};
        }

        #region TagNames

        private const string Back = "back";
        private const string Skip = "skips";
        private const string Retry = "retry";
        /// <summary>
        /// LoadContent shows this headline when the board's energy bar was depleted and
        /// InfectionDiverted otherwise.
        /// </summary>
        private const string EnergyDepleted = "ENERGY DEPLETED";
        private const string InfectionDiverted = "INFECTION NEUTRALIZED";

        #endregion

        #region Member Variables

        private Texture2D BG;
        private Texture2D InnerPanel;
        private Texture2D OutterPanel;
        private Texture2D TomImage;


        SpriteBatch spriteBatch;
        AreaMapData areaMapData;


        private readonly Vector2 outerPanelPosition = new Vector2(161, 81);
        private readonly Vector2 innerPanelPosition = new Vector2(306, 218);
        private readonly Vector2 skipMsgPosition = new Vector2(643, 617);
        private readonly Vector2 energyMsgPosition = new Vector2(634, 190);
        private readonly Vector2 backMsgPosition = new Vector2(342, 617);
        private readonly Vector2 retryMsgPosition = new Vector2(1002, 617);
        /// <summary>
        /// Each avatar is the same texture at a different position and scale; player 1 is full size
        /// and untinted, the others are smaller and greyed.
        /// </summary>
        private readonly Vector2 p1AvatarPosition = new Vector2(507, 206);
        private readonly Vector2 p2AvatarPosition = new Vector2(462, 226);
        private readonly Vector2 p3AvatarPosition = new Vector2(630, 226);
        private readonly Vector2 p4AvatarPosition = new Vector2(415, 236);


        /// <summary>
        /// LoadContent sets each origin to half the measured size of its text, which centres that
        /// text on its position when drawn.
        /// </summary>
        private Vector2 skipMsgOrigin = Vector2.Zero;
        private Vector2 energyMsgOrigin = Vector2.Zero;
        private Vector2 backMsgOrigin = Vector2.Zero;
        private Vector2 retryMsgOrigin = Vector2.Zero;

        private readonly Vector2 p1AvatarScale = new Vector2(1);
        private readonly Vector2 p2AvatarScale = new Vector2(0.75f);
        private readonly Vector2 p3AvatarScale = new Vector2(0.75f);
        private readonly Vector2 p4AvatarScale = new Vector2(0.55f);
        /// <summary>
        /// Built by the constructor from the token count and appended to the skip prompt's label.
        /// </summary>
        private String SkipNum = "";
        /// <summary>
        /// This initial value is always replaced in LoadContent from the Depleted flag.
        /// </summary>
        private String energyMsg = "INFECTION NEUTRALIZED";
        private Color darkcGreyColor = new Color(90, 90, 90);
        private Color greyColor = new Color(150, 150, 150);

        private int numPlayers;
        private bool Depleted;

        /// <summary>
        /// All three are created together in LoadContent and stay null until then, which is why
        /// Update and Draw test pressA before using them.
        /// </summary>
        private PressA pressA, pressB, pressX;

        #endregion

        #region Initialization

        public PuzzleFailureScreen(CircuitGame circuitGame)
        {
            // Read once here, so the headline reflects the board at the moment the screen is
            // created.
            Depleted = circuitGame.getBoard().energyBarDepleted;
            // Marked as a popup, and Draw only darkens the back buffer instead of clearing it, so
            // the game underneath stays visible.
            IsPopup = true;
            this.TransitionOnTime = TimeSpan.FromSeconds(0.5);
            // A zero off-time makes the screen vanish at once when it is removed.
            this.TransitionOffTime = TimeSpan.FromSeconds(0.0);
            areaMapData = AreaMapData.GetInstance();
            // With 3 tokens this gives " ( 3 ) ", so the skip prompt reads "skips ( 3 ) ".
            SkipNum = " ( " + areaMapData.SkipTokens + " ) ";
            this.numPlayers = GlobalSettings.numPlayers;
            // Matched by the undimming call in UnloadContent.
            GameAudio.dimVolume();
        }

        public override void LoadContent()
        {
            base.LoadContent();

            spriteBatch = ScreenManager.SpriteBatch;


            {
                BG = HelperRoutines.CommonFileRoutines.BackgroundAssetLoader.GetTexture("Menus/puzzleFAIL/bg");
                InnerPanel = HelperRoutines.CommonFileRoutines.BackgroundAssetLoader.GetTexture("Menus/puzzleFAIL/inner_panel");
                OutterPanel = HelperRoutines.CommonFileRoutines.BackgroundAssetLoader.GetTexture("Menus/puzzleFAIL/outer_panel");
                TomImage = HelperRoutines.CommonFileRoutines.BackgroundAssetLoader.GetTexture("Menus/puzzleFAIL/tom");
                // The prompts sit in a row at y 605: back at x 204, skip at 490, retry at 844.
                pressA = new PressA(ScreenManager.textFont, ScreenManager.AButton, ScreenManager.KEY_AButton, GlobalSettings.standardPressAFontColor, Retry, 844, 605) { usePlayer1InputKeyType = true, lockInputDetection=true };
                pressB = new PressA(ScreenManager.textFont, ScreenManager.BButton, ScreenManager.KEY_BButton, GlobalSettings.standardPressAFontColor, Back, 204, 605) { usePlayer1InputKeyType = true, lockInputDetection = true };
                // With no tokens left, only the colour changes to the disabled one. HandleInput
                // still reacts to skip and leaves the refusal to skipAreaNodeAttempt's message.
                pressX = new PressA(ScreenManager.textFont, ScreenManager.XButton, ScreenManager.KEY_XButton,
                    areaMapData.SkipTokens > 0 ? GlobalSettings.standardPressAFontColor : GlobalSettings.standardPressAFontColorDisabled, Skip + SkipNum, 490, 605) { usePlayer1InputKeyType = true, lockInputDetection = true };

                //get string origins

                skipMsgOrigin = ScreenManager.textFont.MeasureString(Skip);
                skipMsgOrigin = skipMsgOrigin * 0.5f;

                // The headline font is measured after this choice, so the origin matches the text
                // that is actually drawn.
                energyMsg = Depleted ? EnergyDepleted : InfectionDiverted;
                energyMsgOrigin = ScreenManager.puzzleFailFont.MeasureString(energyMsg);
                // If the text measured 300 by 40, the origin would be (150, 20), centring it on
                // energyMsgPosition. This holds even at Draw's 1.6 scale, because the origin is in
                // unscaled text units.
                energyMsgOrigin = energyMsgOrigin * 0.5f;

                backMsgOrigin = ScreenManager.textFont.MeasureString(Back);
                backMsgOrigin = backMsgOrigin * 0.5f;



                retryMsgOrigin = ScreenManager.textFont.MeasureString(Retry);
                retryMsgOrigin = retryMsgOrigin * 0.5f;

            }


        }

        #endregion

        #region Update & Render

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Null-checking pressA alone is enough, since all three prompts are assigned together.
            if (pressA != null)
            {
                pressA.Update(gameTime);
                pressB.Update(gameTime);
                pressX.Update(gameTime);
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // Fading only to two-thirds of the transition alpha keeps the screen below faintly
            // visible.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);


            spriteBatch.Begin();

            spriteBatch.Draw(OutterPanel, outerPanelPosition, Color.White);
            spriteBatch.Draw(InnerPanel, innerPanelPosition, Color.White);

            // For 2 players this draws p2; for 3, p3 then p2; for 4, p4, p3 then p2. Player 1 is
            // drawn last and so overlaps the others.
            if (numPlayers > 1)
            {
                // show 2nd on 2-player game
                if (numPlayers > 2)
                {
                    // show 3rd on 3-player game
                    if (numPlayers == 4)
                    {
                        // show 4th on 4-player
                        spriteBatch.Draw(TomImage, p4AvatarPosition, null, darkcGreyColor, 0.0f, Vector2.Zero, p4AvatarScale, SpriteEffects.None, 0.0f);
                    }
                    spriteBatch.Draw(TomImage, p3AvatarPosition, null, greyColor, 0.0f, Vector2.Zero, p3AvatarScale, SpriteEffects.None, 0.0f);
                }
                spriteBatch.Draw(TomImage, p2AvatarPosition, null, greyColor, 0.0f, Vector2.Zero, p2AvatarScale, SpriteEffects.None, 0.0f);
            }
            // show always player 1
            spriteBatch.Draw(TomImage, p1AvatarPosition, null, Color.White, 0.0f, Vector2.Zero, p1AvatarScale, SpriteEffects.None, 0.0f);


            // Drawn around its half-size origin at 1.6 times the font size.
            spriteBatch.DrawString(ScreenManager.puzzleFailFont, energyMsg, energyMsgPosition, Color.Red, 0.0f, energyMsgOrigin, 1.6f, SpriteEffects.None, 0);

            if (pressA != null)
            {
                // The prompts take TransitionAlpha so they fade in with the screen.
                pressA.DrawInBatch(spriteBatch, gameTime, 0.0f, TransitionAlpha);
                pressB.DrawInBatch(spriteBatch, gameTime, 0.0f, TransitionAlpha);
                pressX.DrawInBatch(spriteBatch, gameTime, 0.0f, TransitionAlpha);
            }

            spriteBatch.End();
            

        }

        #endregion

        #region Handle Input

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // We pass in our ControllingPlayer, which may either be null (to
            // accept input from any player) or a specific index. If we pass a null
            // controlling player, the InputState helper returns to us which player
            // actually provided the input.
            if (input.PlayerInputConfirm(true, ControllingPlayer, out playerIndex))
            {
                // Retry reloads the puzzle through the loading screen, passing the player who
                // pressed confirm.
                LoadingScreen.Load(ScreenManager, true, playerIndex, new EliminationRoomGame());
            }
            else if (input.PlayerInputCancel(true, ControllingPlayer, out playerIndex))
            {
                // Cancel stops sound effects and loads the billboard screen with no controlling
                // player.
                areaMapData = AreaMapData.GetInstance();
                GameAudio.StopAllSFX();
                LoadingScreen.Load(ScreenManager, true, null,
                    BillboardManager.GetInstance());
            }
            else if (input.PlayerInputSkip(true, ControllingPlayer, out playerIndex))
            {
                // The node is skipped only in the Accepted handler below. If the attempt reports
                // failure, the box gets no handler and just shows the returned message.
                ReturnMessage rMessage = areaMapData.skipAreaNodeAttempt(areaMapData.activatedNode);
                MessageBoxScreen messageBox = new MessageBoxScreen(rMessage.message, false);
                if (rMessage.success)
                {
                    messageBox.SetIncludeCancel(true);
                    messageBox.Accepted += (object e, PlayerIndexEventArgs i) =>
                    {
                        areaMapData.skipAreaNode(areaMapData.activatedNode);
                        GameAudio.StopAllSFX();
                        LoadingScreen.Load(ScreenManager, true, null, BillboardManager.GetInstance());
                    };
                }

                // The box is pushed on top of this screen whether the attempt succeeded or not.
                ScreenManager.AddScreen(messageBox, null);
            }
        }

        public override void UnloadContent()
        {
            // Stops the current music and lifts the dimming applied in the constructor.
            GameAudio.StopCurrentBGM();
            GameAudio.undimVoulme();
            base.UnloadContent();
        }
        #endregion

    }
}
