/*
 * Draws a board-walking searcher whose start screen position is the centre of its start node, made
 * screen safe. Draw layers its energy particles, its body through the shared glitch effect and its
 * energy bumper, then always passes on to the base class.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using QuabeTo;

namespace CircuitGame
{
	public class BounceSearchLine : SearchLine
	{
		float reboundDelay;
		
		public override Texture2D Texture
		{
			get
			{
				return texture;
			}

			set
			{
				texture = value;
				// Origin is the texture centre with integer division, so a 33 by 33 texture gets
				// (16, 16).
				origin = new Vector2(texture.Width / 2, texture.Height / 2);
			}
		}

		public BounceSearchLine(Board gameBoard, List<Tom> worms, Vector2 startBoardPos, float speed, float scale,
			int numEnergy, int ID) : base(gameBoard, worms, startBoardPos, speed, scale, numEnergy, ID)
		{
			// startDelay is read after the base constructor has run, so reboundDelay starts from
			// whatever value the base assigned.
			reboundDelay = startDelay;
			segmentInvincibleTime = 1f;
			startscreenPosition = ScreenSafe.MakeScreenSafe(board.getNode(startBoardPos).screenPositionC);
		}

		public override void Initialize()
		{
			base.Initialize();
		}

		/// <summary>
		/// Replaces the static glitch effect stored on SearchLine, so every searcher drawing
		/// through SearchLine.glitchEffect uses the newly built instance.
		/// </summary>
		public static new void LGC(ContentManager content, GraphicsDevice graphics)
		{
			SearchLine.glitchEffect = new GlitchEffect(graphics, content, true);
		}

		public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, Matrix screenMatrix)
		{
			// && binds before ||, so a searcher that is fading back in is drawn even while
			// disabled or showing its respawn animation; the enabled checks below still skip
			// particles and bumper then.
			if (enabled && !isShowingRespawnAnimation || fadingCreatureBackIn)
			{
				float glitchParameter = 0;
				if (enabled)
				{
					// Unobtained particles sit around the searcher at an offset of 2 × radius ×
					// scale × position, while obtained ones treat position as an absolute screen
					// point and draw at scale 2.
					foreach (EnergyParticle particle in energyParticles)
					{
						if (!particle.obtained)
						{
							if (variant == SpiderVariantEnum.None)
							{
								spriteBatch.Draw(energyParticleTexture,
									screenPosition + 2 * particle.radius * scale * particle.position,
									null, Color.Orange, 0, particleOrigin, particle.scale,
									SpriteEffects.None, 0.05f);
							}
							else
							{
								spriteBatch.Draw(energyParticleTexture, 
									screenPosition + 2 * particle.radius * scale * particle.position, 
									null, particle.color, 0, particleOrigin, particle.scale, 
									SpriteEffects.None, 0.05f);							
							}
						}
						else
						{
							spriteBatch.Draw(energyParticleTexture, particle.position,
							  null, particle.color, 0, particleOrigin, 2.0f, SpriteEffects.None, 0.05f);
						}
					}
					if (trapped)
					{
						// Glitch strength is the share of trap time left: 1.5 left of a
						// stickyDuration of 3 gives 0.5.
						glitchParameter = trappedTimeLeft / GlobalSettings.stickyDuration;
					}
				}

				if (walkAnimation != null)
				{
					// While trapped the plain texture is drawn instead of the current walk frame.
					if (!trapped)
					{
						glitchEffect.Draw(spriteBatch, walkAnimation.currentTexture, screenPosition, walkAnimation.Origin, glitchParameter,
								   orientationAngle, scale, SpriteEffects.None, glitchColor, gameTime, screenMatrix, walkAnimation.SourceRect);
					}
					else
					{
						glitchEffect.Draw(spriteBatch, texture, screenPosition, origin, glitchParameter,
							   orientationAngle, scale, SpriteEffects.None, glitchColor, gameTime, screenMatrix);
					}
				}
				else
				{
					glitchEffect.Draw(spriteBatch, texture, screenPosition, origin, glitchParameter,
							   orientationAngle, scale, SpriteEffects.None, glitchColor, gameTime, screenMatrix);
				}
				if (enabled)
				{
					energyBumper.Draw(gameTime, spriteBatch);
				}
			}
			base.Draw(gameTime, spriteBatch, screenMatrix);
		}
	}
}
