/*
 * Keeps one shared list of running particle effects. It updates and draws them in the order they
 * were added, and drops each effect once its lifeSpan reaches zero.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CircuitGame
{
    public class ParticleEffectManager
    {
        #region Singleton variables
        /// <summary>
        /// The single instance is created eagerly, so GetInstance never returns null.
        /// </summary>
        private static ParticleEffectManager instance = new ParticleEffectManager();

        private ParticleEffectManager()
        {
            particleEffects = new List<ParticleEffect>();
            particlesToBeRemoved = new List<ParticleEffect>();
        }

        public static ParticleEffectManager GetInstance()
        {
            return instance;
        }
        #endregion

        #region Setup Methods

        List<ParticleEffect> particleEffects;
        List<ParticleEffect> particlesToBeRemoved;

        public void addParticleEffect(ParticleEffect effect)
        {
            particleEffects.Add(effect);
        }

        public void clearAllParticleEffects()
        {
            particleEffects.Clear();
        }

        #endregion

        #region Update and Draw
        public void UpdateParticles(GameTime gameTime)
        {
            foreach (ParticleEffect particle in particleEffects)
            {
                particle.Update(gameTime);

                // An expired effect is removed in the same frame, so it is never drawn after its
                // life runs out.
                if (particle.lifeSpan <= 0)
                {
                    particlesToBeRemoved.Add(particle);
                }
            }
            
            // Removal happens after the loop because changing particleEffects inside its own
            // foreach would throw InvalidOperationException.
            foreach (ParticleEffect particle in particlesToBeRemoved)
            {
                particleEffects.Remove(particle);
            }

            // The pending list is emptied so the next frame starts fresh.
            particlesToBeRemoved.Clear();
        }


        public void DrawParticles(SpriteBatch spriteBatch)
        {
            foreach (ParticleEffect particle in particleEffects)
            {
                particle.Draw(spriteBatch);
            }
        }

        #endregion
    }
}
