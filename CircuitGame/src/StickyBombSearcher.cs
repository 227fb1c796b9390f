/*
 * Runs a one-shot projectile searcher owned by a Tom: it starts with a fixed velocity, moves
 * through the base SearchLine update, and disables itself after its first bounce. It draws its
 * body through the glitch effect, an eye overlay in the owner's player color and, while that
 * animation plays, a trail behind it. The glitch is at full strength after initialization and
 * fades to none over glitchTimeTotal seconds. LGC must load the static textures before Initialize
 * hands them to the property setters.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;

namespace CircuitGame
{
	public class StickyBombSearcher : SearchLine
	{
		float reboundDelay;
		public Tom owner;

		static Texture2D SquigTex;
		static Texture2D SecondaryTex;
		private Vector2 startVelocity;

		private float glitchTimeTotal = 2f;
		private float glitchTime;
		private float glitchFraction;

		private SpriteEffects trailFacing = SpriteEffects.None;
		private float trailRotation = 0.0f;

		private AnimSprite stickyBombTrailAnim;

		private Vector2 trailOffsetPosition = Vector2.Zero;
		private float trailScale = 1.0f;
	
		public override Texture2D Texture
		{
			get
			{
				return texture;
			}

			set
			{
				texture = value;
				origin = new Vector2(texture.Width / 2, texture.Height / 2);
			}
		}

		public Texture2D SecondaryTexture
		{
			get
			{
				return secondaryTexture;
			}

			set
			{
				secondaryTexture = value;
				// Both setters write the one shared origin; Initialize sets Texture and then
				// SecondaryTexture, so both draws use the secondary texture's centre.
				origin = new Vector2(secondaryTexture.Width / 2, secondaryTexture.Height / 2);
			}
		}

		public StickyBombSearcher(Board gameBoard, List<Tom> worms, Vector2 startBoardPos, 
			Vector2 velocity, Tom owner)
			: base(gameBoard, worms, startBoardPos, velocity.X + velocity.Y, 1f, 0, 0)
		{
			trailScale = board.relativeScale;

			this.startDelay = 0f;
			reboundDelay = startDelay;
			segmentInvincibleTime = 1f;
			startscreenPosition = ScreenSafe.MakeScreenSafe(board.getNode(startBoardPos).screenPositionC);
			this.startBoardPosition = startBoardPos;
			this.startVelocity = velocity;
			this.enabled = false;
			this.scale = scale;
			this.owner = owner;

			// speedMult is 300 / |speed|, so 1 at 300 and 2 at 150; it scales the value handed to
			// the trail AnimSprite.
			float speedMult = 300.0f / Math.Abs(speed);

			stickyBombTrailAnim = new AnimSprite(BackgroundAssetLoader.GetTexture("spritesheets/shrapnel_trail_ss"), null, -1, 178, 77, 2.5333f * speedMult, null, false);

			// The trail sits 89 × trailScale, half the 178 passed to AnimSprite, against the
			// direction of travel; X is tested first, so only one axis sets the offset.
			if (velocity.X > 0)
			{
				trailOffsetPosition = new Vector2(-89 * trailScale, 0);
			}

			else if (velocity.X < 0)
			{
				trailOffsetPosition = new Vector2(89 * trailScale, 0);
				trailFacing = SpriteEffects.FlipHorizontally;

			}

			else if (velocity.Y > 0)
			{
				trailOffsetPosition = new Vector2(0, -89 * trailScale);
				trailRotation = MathHelper.ToRadians(90f);
			}

			else if (velocity.Y < 0)
			{
				trailOffsetPosition = new Vector2(0, 89 * trailScale);
				trailRotation = MathHelper.ToRadians(-90f);

			}
		}
	
		public override void Initialize()
		{
			base.Initialize();
			Texture = SquigTex;
			SecondaryTexture = SecondaryTex;

			this.velocity = startVelocity;
			// Initialization leaves it disabled whatever the base class set.
			this.enabled = false;
			unTrap();
			glitchTime = glitchTimeTotal;
		}

		public override void Initialize(bool StartEnabled)
		{
			base.Initialize(StartEnabled);
			Texture = SquigTex;
			SecondaryTexture = SecondaryTex;

			this.velocity = startVelocity;
			this.enabled = false;
			unTrap();
			glitchTime = glitchTimeTotal;

			// Only this overload starts the trail, playing it once with TrailDone as the callback.
			stickyBombTrailAnim.PlayOnce(TrailDone);
		}

		public new static void LGC(ContentManager content, GraphicsDevice graphics)
		{
			if (SquigTex == null)
				SquigTex = BackgroundAssetLoader.GetTexture("territory_spider");

			if (SecondaryTex == null)
				SecondaryTex = BackgroundAssetLoader.GetTexture("territory_spider_eye");

			SearchLine.glitchEffect = new GlitchEffect(graphics, content, true);
		}

		public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, Matrix screenMatrix)
		{
			if (enabled)
			{
				float glitchAmount = glitchFraction;
				if (glitchAmount < 0 || glitchAmount > 1)
				{
					//this is a temporary solve to the glitchAmount flaw that was causing trapped flares
					//to render at origin
					glitchAmount = 0;
				}
				glitchEffect.Draw(spriteBatch, texture, screenPosition, origin, glitchAmount,
							0f, scale, SpriteEffects.None, color, gameTime, screenMatrix);
				// The eye is drawn after the glitched body, with the same origin and scale.
				spriteBatch.Draw(secondaryTexture, screenPosition, null, owner.tomCoreInfo.playerColor, 0, origin, scale, SpriteEffects.None, 0f);

				// "Nanosplosion" trail
				if (stickyBombTrailAnim.playing)
				{
					spriteBatch.Draw(stickyBombTrailAnim.currentTexture,
						this.screenPosition + trailOffsetPosition,
						stickyBombTrailAnim.SourceRect,
						owner.tomCoreInfo.playerColor,
						trailRotation,
						stickyBombTrailAnim.Origin,
						trailScale,
						trailFacing,
						0.0f);
				}
			}
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			if (stickyBombTrailAnim.playing)
				stickyBombTrailAnim.Update(gameTime);

			glitchTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
			if (glitchTime < 0)
			{
				glitchTime = 0;
			}
			// glitchTime counts down and stops at 0, so half a second after initialization
			// glitchFraction is 1.5 / 2 = 0.75.
			glitchFraction = glitchTime / glitchTimeTotal;
		}

		protected override void bounceOccured()
		{
			base.bounceOccured();
			// Disabled once bounceCount reaches 1.
			if (bounceCount >= 1)
			{
				enabled = false;
			}
		}

		private void TrailDone()
		{

		}
	}
}
