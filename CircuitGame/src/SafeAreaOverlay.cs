/*
 * Draws translucent red bands over the part of the screen outside a centered region covering 80%
 * of each dimension, as a television safe-area guide. LoadContent must run before Draw, because it
 * creates the sprite batch, the 1x1 white texture that each band stretches, and the final tint
 * color. Draw rebuilds the safe rectangle from GlobalSettings every frame and fills the four
 * strips between it and the viewport edges.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using CircuitGame.HelperRoutines;

namespace CircuitGame
{
    public class SafeAreaOverlay : Microsoft.Xna.Framework.DrawableGameComponent
    {
        SpriteBatch spriteBatch;
        Texture2D dummyTexture;
        Color translucentRed = Color.Red;
        public SafeAreaOverlay(Microsoft.Xna.Framework.Game game)
            : base(game)               
        {
            // A high draw order places the bands after components with lower orders, so they
            // appear over them.
            DrawOrder = 1000;
            // Starts hidden, so nothing is drawn until Visible is set true.
            Visible = false;
        }
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            dummyTexture = new Texture2D(GraphicsDevice, 1, 1);
            dummyTexture.SetData(new Color[] { Color.White });

            // Alpha is zeroed after premultiplying, so the red edges are drawn additively rather
            // than covering the screen.
            translucentRed = CommonGraphicRoutines.PreMultiplyAlpha(translucentRed);
            translucentRed.A = 0;
        }
        public override void Draw(GameTime gameTime)
        {
            Viewport port = GraphicsDevice.Viewport;
            // For a 1280x720 screen this gives X=128, Y=72, width 1024 and height 576.
            Rectangle safeArea = new Rectangle((int)(GlobalSettings.ScreenWidth * 0.1f), (int)(GlobalSettings.ScreenHeight * 0.1f), (int)(GlobalSettings.ScreenWidth * 0.8f), (int)(GlobalSettings.ScreenHeight * 0.8f));
            int screenRight = port.X + port.Width;
            int screenBottom = port.Y + port.Height;

            // Create the screen edge rectangles. We mark the area
            // outside the TV "safe area" in red.
            
            Rectangle left = new Rectangle(port.X, port.Y,
                                            safeArea.X - port.X, port.Height);

            Rectangle right = new Rectangle(safeArea.Right, port.Y,
                                            screenRight - safeArea.Right, port.Height);

            // Top and bottom span only the safe width, so they don't overlap the full-height side
            // strips at the corners.
            Rectangle top = new Rectangle(safeArea.Left, port.Y,
                                           safeArea.Width, safeArea.Top - port.Y);

            Rectangle bottom = new Rectangle(safeArea.Left, safeArea.Bottom,
                                              safeArea.Width, screenBottom - safeArea.Bottom);



            // Render the screen edges.
            spriteBatch.Begin();
            spriteBatch.Draw(dummyTexture, left, translucentRed);
            spriteBatch.Draw(dummyTexture, right, translucentRed);
            spriteBatch.Draw(dummyTexture, top, translucentRed);
            spriteBatch.Draw(dummyTexture, bottom, translucentRed);
            spriteBatch.End();
        }

    }

}
