/*
 * Base for background items: a write-only property stores the texture for subclasses to draw, and
 * Draw and Update are empty virtual hooks.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace CircuitGame.GameScreens
{
    public class LayerComponent
    {
        protected Texture2D ComponentImage;
        public Texture2D componentImage
        {
            set
            {
                ComponentImage = value;
            }
        }

        public virtual void Draw( SpriteBatch sb )
        {
        }

        public virtual void Update( GameTime gameTime )
        {
        }
    }
}
