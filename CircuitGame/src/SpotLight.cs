/*
 * Moves a translucent red spotlight texture across the viewport, bouncing off its edges, and
 * highlights local worms whose centers fall inside it. LGC must run before Initialize because
 * Initialize reads the shared texture's size. Update first moves the light and recomputes its
 * center, then Search measures each worm against that center.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace CircuitGame
{
    public class SpotLight : Searcher
    {
        //LGC. "Loads graphics content" 
        public static List<string> GetAssetNameList()
        {
            // Asset names the spotlight needs, presumably for loading ahead of LGC.
            return new List<string>(new[] {"spotlight_fpo"});
        }

        public static void LGC(ContentManager content, GraphicsDevice graphics)
        {
            SpotLight.graphics = graphics;
            // The texture is static and loaded only once for all instances, while the graphics
            // device is replaced on every call.
            if (spotLightTex == null)
            {
                spotLightTex = HelperRoutines.CommonFileRoutines.BackgroundAssetLoader.GetTexture("spotlight_fpo");
            }
            
        }

        private Vector2 screenPosition;
        private Vector2 centerPosition;
        private float radius;
        private Vector2 speed;
        private Color transparencyColor;
        private float radius_offset = -15;
        private static GraphicsDevice graphics;
        private List<Tom> worms;
        private static Texture2D spotLightTex;

        public SpotLight()
        {
            speed = new Vector2(3.0f, 3.0f);
            // Red at alpha 105, premultiplied so it blends as a translucent overlay.
            transparencyColor = new Color(255, 0, 0, 105);
            transparencyColor = HelperRoutines.CommonGraphicRoutines.PreMultiplyAlpha(transparencyColor);
        }

        public void Initialize(Board gameBoard,List<Tom> worms, Vector2 screenPos, Vector2 speed)
        {
            this.board = gameBoard;
            this.worms = worms;
            this.screenPosition = screenPos;
            this.speed = speed;

            this.texture = spotLightTex;
            // Center is the top-left position plus half the texture size, and the radius is half
            // its width. A 128-pixel texture at (10, 20) gives center (74, 84) and radius 64.
            centerPosition.X = this.screenPosition.X + this.texture.Width / 2;
            centerPosition.Y = this.screenPosition.Y + this.texture.Height / 2;
            this.radius = this.texture.Width / 2;
        }

        public void Update(GameTime gameTime)
        {
            UpdatePosition(gameTime);
            Search();
        }

        public void UpdatePosition(GameTime gameTime)
        {
            // Speed is in pixels per second. The constructor's (3, 3) default is replaced by the
            // value passed to Initialize.
            screenPosition += speed * (float)gameTime.ElapsedGameTime.TotalSeconds;

            // Largest X that keeps the whole texture inside the viewport; screenHeight below is
            // the same for Y.
            int screenWidth = (this.board.graphics.Viewport.Width) - this.texture.Width;
            int minScreenWidth = 0;

            int screenHeight = (this.board.graphics.Viewport.Height) - this.texture.Height;
            int minScreenHeight = 0;

            // On crossing an edge, that axis's speed is reversed and the position clamped back, so
            // the light can't stay outside and flip direction every frame.
            if (screenPosition.X > screenWidth)
            {
                speed.X *= -1;
                screenPosition.X = screenWidth;
            }
            else if (screenPosition.X < minScreenWidth)
            {
                speed.X *= -1;
                screenPosition.X = minScreenWidth;
            }

            if (screenPosition.Y > screenHeight)
            {
                speed.Y *= -1;
                screenPosition.Y = screenHeight;
            }
            else if (screenPosition.Y < minScreenHeight)
            {
                speed.Y *= -1;
                screenPosition.Y = minScreenHeight;
            }
            // Center is recomputed after clamping because Search measures against it.
            centerPosition.X = screenPosition.X + this.texture.Width / 2;
            centerPosition.Y = screenPosition.Y + this.texture.Height / 2;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
                spriteBatch.Draw(texture, screenPosition, null, transparencyColor, 0, Vector2.Zero, 1.0f, SpriteEffects.None, 0);
        }

        public void Search()
        {
            Vector2 distance;

            // Only local worms are tested. A worm is highlighted when its center is closer than
            // radius plus radius_offset (-15), e.g. 64 - 15 = 49 pixels, and it is not blended.
            // This can repeat on every Update while it stays inside.
            foreach (Tom worm in worms)
            {
                if (worm.isLocal)
                {
                    distance = worm.centerPosition - centerPosition;

                    // Euclidean distance between the two centers, the same value as
                    // distance.Length().
                    float length = (float)Math.Sqrt(distance.X * distance.X + distance.Y * distance.Y);

                    if (length < (radius + radius_offset) && !worm.IsBlended())
                    {
                        worm.Highlight();
                    }
                }
            }
        }
    }
}
