using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CircuitGame
{
    /// <summary>
    /// The TV safe area the board is laid out in: the inner 80% of the viewport, as SafeAreaOverlay
    /// marks it. Board positions are measured from the box's top left corner; MakeScreenSafe turns
    /// them into screen positions.
    /// </summary>
    public static class ScreenSafe
    {
        public struct SafeBox
        {
            public Vector2 TL;
            public Vector2 BR;
        }

        public static SafeBox safeBox;

        /// <summary>
        /// Recomputes the box from the device's current viewport.
        /// </summary>
        public static void LGC(GraphicsDevice graphics)
        {
            Viewport viewport = graphics.Viewport;
            safeBox.TL = new Vector2(viewport.Width * 0.1f, viewport.Height * 0.1f);
            safeBox.BR = new Vector2(viewport.Width * 0.9f, viewport.Height * 0.9f);
        }

        public static Vector2 MakeScreenSafe(Vector2 position)
        {
            return position + safeBox.TL;
        }
    }
}
