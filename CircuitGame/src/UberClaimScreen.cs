/*
 * Shows a popup with one texture, tinted in the winning player's colour and centred in the
 * viewport. While the screen is active, Update adds up elapsed time. After two seconds it adds the
 * follow-up screen to the screen manager once and then calls ExitScreen on every later update.
 * LoadContent must run before Draw so the texture is loaded.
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
    /// <summary>
    /// Popup screen that shows the domination image in the winning player's
    /// colour for a short time and then adds the next screen.
    /// </summary>
    public class UberClaimScreen : GameScreen
    {
        /// <summary>
        /// Returns the one texture path that LoadContent later fetches from BackgroundAssetLoader,
        /// so both strings must stay the same.
        /// </summary>
        static public List<string> GetAssetNameList()
        {
            List<string> assetNames = new List<string>();

            assetNames.Add("Menus/territory/infectionDomination04");

            return assetNames;
        }

        /// <summary>
        /// Seconds counted only on updates where IsScreenActive is true, so time spent covered or
        /// unfocused does not count toward the two-second duration.
        /// </summary>
        float totalTime = 0f;
        TimeSpan duration = TimeSpan.FromSeconds(2d);
        #region Fields

        GameScreen screenToLoad;
        string text;
        /// <summary>
        /// Set once the next screen has been added; it keeps screenToLoad from being added again on
        /// later frames.
        /// </summary>
        bool exiting;
        byte pulseAlpha;

        Texture2D PlayerVictory;

        /// <summary>
        /// Stays 0 when the two-argument constructor is used, so the colour at index 0 is used.
        /// </summary>
        private int WinningPlayerIndex = 0;
        #endregion

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public UberClaimScreen(GameScreen screenToLoad, string text)
        {
            this.screenToLoad = screenToLoad;
            this.text = text;

            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            TransitionOffTime = TimeSpan.FromSeconds(1.0);

            IsPopup = true;
            IsModal = false;
        }

        public UberClaimScreen(GameScreen screenToLoad, string text, int winningPlayer)
        {
            this.screenToLoad = screenToLoad;
            this.text = text;

            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            TransitionOffTime = TimeSpan.FromSeconds(1.0);

            IsPopup = true;
            IsModal = false;

            WinningPlayerIndex = winningPlayer;
        }

        /// <summary>
        /// Updates the claim screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (IsScreenActive)
            {
                totalTime += elapsedTime;
                // The byte wraps modulo 256. At 60 frames per second, elapsed is about 0.0167, so
                // sin(π/2 × 0.0167) × 255 ≈ 6.68, which truncates to 6 per frame.
                pulseAlpha += (byte)(Math.Sin(MathHelper.PiOver2 * elapsedTime) * 255d);
                if (totalTime > duration.TotalSeconds && !exiting)
                {
                    ScreenManager.AddScreen(screenToLoad, ControllingPlayer);

                    exiting = true;
                }
            }

            // While the screen transitions off, the alpha follows the base screen's
            // TransitionAlpha instead of the accumulated value.
            if (ScreenState == ScreenState.TransitionOff)
                pulseAlpha = TransitionAlpha;

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);


            if (exiting) ExitScreen();
        }

        public override void LoadContent()
        {
            base.LoadContent();

            PlayerVictory = BackgroundAssetLoader.GetTexture("Menus/territory/infectionDomination04");

        }
        #endregion

        #region Draw


        /// <summary>
        /// Draws the claim screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {

            Vector2 screenCenter = new Vector2(
                   ScreenManager.GraphicsDevice.Viewport.Width / 2,
                   ScreenManager.GraphicsDevice.Viewport.Height / 2);


            ScreenManager.SpriteBatch.Begin();

            Color pulseColor = Color.White;
            pulseColor.A = pulseAlpha;

            pulseColor = CommonGraphicRoutines.PreMultiplyAlpha(pulseColor);


            Color playerColor = new Color();
            // WinningPlayerIndex must be a valid index into Tom.playerColors.
            playerColor = Tom.playerColors[WinningPlayerIndex];

            // Integer division centres the texture. For an 800-wide viewport and a 300-wide
            // texture, X = 400 − 150 = 250.
            Vector2 drawingPos = new Vector2(screenCenter.X - PlayerVictory.Width / 2, screenCenter.Y - PlayerVictory.Height / 2);
            ScreenManager.SpriteBatch.Draw(PlayerVictory, drawingPos, playerColor);

            ScreenManager.SpriteBatch.End();

            base.Draw(gameTime);
        }
        #endregion
    }
}
