/*
 * Draws a full-screen background texture that fades with the screen's transition, or hands
 * loading, updating and drawing to a shared picture viewer held in CommonScreenLoads. Setting
 * backgroundType to EmbededPictureViewer initializes that viewer straight away, so the type has to
 * be set before LoadContent, which then loads the viewer's content. LoadContent, Update and Draw
 * each check the type again. The viewer type draws no background texture, and only the Static type
 * draws the texture.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using System.Collections.Generic;
using CircuitGame.HelperRoutines;

namespace CircuitGame
{
    internal class BackgroundScreen : GameScreen
    {
        private BackgroundScreenTypeEnum _backgroundType;
        public BackgroundScreenTypeEnum backgroundType
        {
            get { return _backgroundType; }
            set
            {
                _backgroundType = value;
                // Only the picture-viewer type triggers initialization, and it runs on every
                // assignment of that value, not just the first.
                if (value == BackgroundScreenTypeEnum.EmbededPictureViewer)
                {
                    CommonScreenLoads.InitalizePictureViewer(700);
                }
            }
        }

        Texture2D backgroundTextureSimple;

        /// <summary>
        /// Lists the same asset path that LoadContent reads from the background asset loader, so
        /// the two must stay in step.
        /// </summary>
        public static List<string> GetAssetNameList()
        {
            var ret = new List<string>();
            ret.Add("menus/background");
            return ret;
        }

        public BackgroundScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }
        public override void LoadContent()
        {
            backgroundTextureSimple = CommonFileRoutines.BackgroundAssetLoader.GetTexture("menus/background");
            if (backgroundType == BackgroundScreenTypeEnum.EmbededPictureViewer)
            {
                CommonScreenLoads.PictureViewer.LoadContent();
            }
        }
        public override void UnloadContent()
        {
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (backgroundType == BackgroundScreenTypeEnum.EmbededPictureViewer)
            {
                CommonScreenLoads.PictureViewer.Update(gameTime);
            }

            // Passes false for coveredByOtherScreen whatever the real value is, so the base update
            // never sees this screen as covered.
            base.Update(gameTime, otherScreenHasFocus, false);
        }

        public override void Draw(GameTime gameTime)
        {
            if (IsVisible)
            {
                if (backgroundType == BackgroundScreenTypeEnum.EmbededPictureViewer)
                {
                    // The viewer draws before, and outside, this screen's own Begin/End pair.
                    CommonScreenLoads.PictureViewer.Draw(gameTime);
                }
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);

                // The transition alpha is used for all three colour channels, so the texture
                // darkens toward black instead of turning transparent; an alpha of 128 tints it at
                // about half brightness.
                byte fade = TransitionAlpha;

                spriteBatch.Begin();

                if (backgroundType == BackgroundScreenTypeEnum.Static)
                {
                    spriteBatch.Draw(backgroundTextureSimple, fullscreen,
                        new Color(fade, fade, fade));
                }

                spriteBatch.End();
            }
        }
    }
}
