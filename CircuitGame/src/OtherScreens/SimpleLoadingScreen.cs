/*
 * Draws a centred "Loading..." message whose opacity follows the screen's transition alpha. The
 * constructor binds the screen to the ScreenManager singleton and computes the text position once,
 * from the viewport and font. The position is not recomputed if the viewport later changes size.
 */
using CircuitGame.GameScreens.BillboardScreens;
using CircuitGame.HelperRoutines;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CircuitGame.OtherScreens
{
    /// <summary>
    /// A simple stripped down loading screen taken from LoadingScreen class, but
    /// doesn't do any fancy blending.
    /// </summary>
    public class SimpleLoadingScreen : GameScreen
    {
        private const string MSG_LOADING = "Loading...";

        private readonly Vector2 msgPosition = Vector2.Zero;

        public SimpleLoadingScreen()
        {
            ScreenManager = ScreenManager.GetInstance();
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            var viewportSize = new Vector2(viewport.Width, viewport.Height);

            Vector2 textSize = ScreenManager.Font.MeasureString(MSG_LOADING);
            // Centring example: a 1280x720 viewport and 200x40 text give ((1280-200)/2,
            // (720-40)/2) = (540, 340).
            msgPosition = (viewportSize - textSize) / 2;
        }

        public override void Draw(GameTime gameTime)
        {
            Color color = Color.White;
            color.A = TransitionAlpha;
            color = CommonGraphicRoutines.PreMultiplyAlpha(color);

            ScreenManager.SpriteBatch.Begin();

            ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, MSG_LOADING, 
                msgPosition, color);

            ScreenManager.SpriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
