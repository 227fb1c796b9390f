/*
 * Holds a searcher's two bumper particles, one in front and one behind, and passes Update, Draw
 * and absorption resets on to each. The particle texture and its origin are static and shared by
 * every bumper, so LGC must load them before any Draw. Initialize reads searchLine.texture, so the
 * searcher's texture has to be set first.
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
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;

namespace CircuitGame
{
	public class EnergyBumper
	{
		protected Board board;
		public static Vector2 origin;
		public static Texture2D energyParticleTexture;
		public SearchLine searchLine;

		public List<EnergyBumperParticle> particles;

		public static List<string> GetAssetNameList()
		{
			List<string> temp = new List<string>();
			temp.Add("characters/energy_ball");

			return temp;
		}
		public static void LGC(ContentManager content, GraphicsDevice graphics)
		{
			// The null guard makes repeat calls do nothing; the origin is the integer centre of
			// the texture.
			if (energyParticleTexture == null)
			{
				energyParticleTexture = BackgroundAssetLoader.GetTexture("characters/energy_ball");
				origin = new Vector2(energyParticleTexture.Width / 2, energyParticleTexture.Height / 2);
			}
	}

		public EnergyBumper(SearchLine searcher)
{
	searchLine = searcher;
	particles = new List<EnergyBumperParticle>();
}

		public void Initialize(float Scale)
		{
			// Particles are built only on the first call; later calls just re-initialize them,
			// keeping the first Scale. A texture 64 high gives an offset of 32 for the front
			// particle and -32 for the back.
			if (particles.Count == 0)
			{
				particles.Add(new EnergyBumperParticle(this, (int)searchLine.texture.Height / 2, Scale, EnergyBumperParticle.PelletSideEnum.Front));
				particles.Add(new EnergyBumperParticle(this, (int)-searchLine.texture.Height / 2, Scale, EnergyBumperParticle.PelletSideEnum.Back));
			}
			foreach (EnergyBumperParticle particle in particles)
			{
				particle.Initialize();
			}
		}

		public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
		{

			foreach (EnergyBumperParticle particle in particles)
			{
				// Particles in any other state are not drawn.
				if (particle.state == EnergyParticleState.Present ||
					particle.state == EnergyParticleState.Obtained)
				{
					spriteBatch.Draw(energyParticleTexture, particle.getScreenPositionC(),
								null, Color.White, particle.orientationAngle,
								origin, particle.scale, particle.orientationFlip, 0.05f);
				}
			}
		}

		public void Update(GameTime gameTime)
		{
			foreach (EnergyBumperParticle particle in particles)
			{
				particle.Update(gameTime);
			}
		}

		public void clearAbsorbtionRadiusState()
		{
			foreach (EnergyBumperParticle particle in particles)
			{
				particle.clearAbsorbtionState();
			}
		}
		/// <summary>
		/// Resets absorption state for the given player index only.
		/// </summary>
		public void clearAbsorbtionRadiusState( int playerIndex)
		{
			foreach (EnergyBumperParticle particle in particles)
			{
				particle.clearAbsorbtionState(playerIndex);
			}
		}

	} // class

} // namespace
