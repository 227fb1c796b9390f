/*
 * Draws a sprite through a glitch shader when glitchyness is above zero, and as a plain sprite
 * otherwise. Draw needs a SpriteBatch the caller has already begun. To apply the shader it ends
 * that batch, restarts it in immediate mode with the glitch effect and its parameters, draws the
 * sprite, then ends and restarts it again with no effect. After a glitched draw the batch is left
 * open with immediate sorting, alpha blending and the given transform.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System;
using Microsoft.Xna.Framework.Audio;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Input;
using QuabeTo;
using AVNTSteamWrapper;
using CircuitGame.HelperRoutines;

namespace CircuitGame {
	public class GlitchEffect {
        public static List<string> GetAssetNameList()
        {
            // The key here is the same texture the constructor fetches.
            return new List<string>() {"Glitch_01"};
        }

		#region Fields
        /// <summary>
        /// The constructor overwrites this, and it reaches the shader as a bool parameter.
        /// </summary>
        private bool isPrey = true;
        
		Effect glitchEffect;
		GraphicsDevice graphics;
		Texture2D glitchTexture;
		#endregion

		#region Initialization
		public GlitchEffect(GraphicsDevice graphics, ContentManager content, bool isPrey) {
			this.graphics = graphics;
			glitchEffect = content.Load<Effect>("effects/glitch");
			glitchTexture = HelperRoutines.CommonFileRoutines.BackgroundAssetLoader.GetTexture("Glitch_01");
			this.isPrey = isPrey;
		}
		#endregion

		#region Drawing
		public void Draw(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Vector2 origin,
				float glitchyness, float angle, float scale, SpriteEffects SE, Color glitchColor,
				GameTime gameTime, Matrix transform) {

            // Rectangle.Empty stands for "no source rectangle", so the whole texture is drawn.
            Draw(spriteBatch, texture, position, origin,
				glitchyness, angle, scale, SE, glitchColor,
				gameTime, transform, Rectangle.Empty);
        }

        public void Draw(SpriteBatch spriteBatch, Texture2D texture, Vector2 position, Vector2 origin,
				float glitchyness, float angle, float scale, SpriteEffects SE, Color glitchColor,
				GameTime gameTime, Matrix transform, Rectangle destRect) {

			// Both 0 and 1 are allowed; 1.5, for example, throws before the batch is touched.
			if (glitchyness < 0 || glitchyness > 1)
				throw new ArgumentException("'glitchyness' cannot be less than 0 or greater than 1");

			// At exactly 0 no effect is started, so the sprite goes into the caller's current
			// batch.
			if (glitchyness > 0)
				BeginEffect(spriteBatch, gameTime, glitchyness, glitchColor, transform);
            if (destRect == Rectangle.Empty)
            {
                // Draw effected sprite
                spriteBatch.Draw(
               texture,
               position,
               null,
               Color.White,
               angle,
               origin,
               scale,
               SE,
               1f/10);//end param is depth
            }
            else
            {
                // destRect is passed as the source rectangle, so it picks a region of the texture
                // rather than a screen area.
                spriteBatch.Draw(
              texture,
              position,
              destRect,
              Color.White,
              angle,
              origin,
              scale,
              SE,
              1f / 10);//end param is depth
            }
            if (glitchyness > 0)
                EndEffect(spriteBatch, transform);

		}

		private void BeginEffect(SpriteBatch spriteBatch, GameTime gameTime,
			float glitchyness, Color glitchColor, Matrix transform) {
			// Ending flushes the sprites already queued, because an effect can only be attached at
			// Begin.
			spriteBatch.End();

			// SpriteBatch binds the sprite to slot 0, so slot 1 carries the glitch texture to the
			// shader.
			graphics.Textures[1] = glitchTexture;
			glitchEffect.Parameters["time"].SetValue((float)gameTime.TotalGameTime.TotalSeconds);
			glitchEffect.Parameters["glitchyness"].SetValue(glitchyness);
			glitchEffect.Parameters["glitchColor"].SetValue(glitchColor.ToVector4());
			glitchEffect.Parameters["isPrey"].SetValue(isPrey);

			// Immediate mode draws each sprite as it is submitted, with the parameters set above.
			spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend,
					null, null, null, glitchEffect, transform);
		}

		public void EndEffect(SpriteBatch spriteBatch, Matrix transform) {
			spriteBatch.End();

			// Restarting without an effect lets later draws in the same batch render unglitched.
			spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend,
				null, null, null, null, transform);
		}
		#endregion
	}
}
