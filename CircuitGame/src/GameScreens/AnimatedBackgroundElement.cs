using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CircuitGame.GameScreens
{
    /// <summary>
    /// One background sprite. Only rotation is animated; the slide settings are stored but do not
    /// move the sprite.
    /// </summary>
    internal class AnimatedBackgroundElement : LayerComponent
    {
        // Internal class that holds a background element
        // Tied to a specific screen position
        // Assumes texture is already set

        private Vector2 BeginPos;
        private Vector2 EndPos;
        private Vector2 Pivot;
        private Vector2 ScreenPos;

        public Vector2 screenPos
        {
            set
            {
                ScreenPos = value;
            }
        }

        private float ElapsedTime;

        private bool IsStatic = true;
        private bool IsSlide;
        private bool IsRotate;
        public float Omega;
        private float RotationAngle;
        private bool IsLoop;

        public AnimatedBackgroundElement()
        {
            // default is just to draw as a texture
            IsLoop = false;
            IsRotate = false;
            BeginPos = Vector2.Zero;
            EndPos = Vector2.Zero;
            Pivot = Vector2.Zero;
            Omega = 0;
            ScreenPos = Vector2.Zero;
        }

        public void SetAnimType( bool slide, bool rotate, Vector2 position, Vector2 begin, Vector2 end, float omega )
        {
            IsStatic = false;
            IsSlide = slide;
            IsRotate = rotate;

            BeginPos = begin;
            EndPos = end;
            Omega = omega;
            ScreenPos = position;

            ElapsedTime = 0.0f;

            // This reads ComponentImage, so the texture must be set before SetAnimType or it
            // fails.
            if ( IsRotate )
            {
                // position of center point in the texture
                Pivot.X = ComponentImage.Width/2;
                Pivot.Y = ComponentImage.Height/2;
            }
        }

        public override void Update( GameTime gameTime )
        {
            // Using Milliseconds drops any part of a frame below 1 ms.
            ElapsedTime += gameTime.ElapsedGameTime.Milliseconds/1000.0f;

            // do rotation
            RotationAngle = ElapsedTime*Omega;

            // do animation
            if ( IsSlide )
            {
                if ( IsLoop )
                {
                }
            }
        }

        public override void Draw( SpriteBatch sb )
        {
            if ( !IsStatic )
            {
                // screen position of the center of rotation

                // re-calculate pivot for DEBUG mode screen resize
                Pivot.X = ComponentImage.Width/2;
                Pivot.Y = ComponentImage.Height/2;

                // Drawn around the texture centre, so ScreenPos is where the gear's centre goes,
                // not its top-left corner.
                sb.Draw( ComponentImage, ScreenPos, null, Color.White, RotationAngle, Pivot, 1.0f, SpriteEffects.None,
                         0f );
            }
            else
            {
                sb.Draw( ComponentImage, ScreenPos, Color.White );
            }

            base.Draw( sb );
        }
    }
}
