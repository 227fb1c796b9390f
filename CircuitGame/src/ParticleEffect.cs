using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonGraphicRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;

namespace CircuitGame
{
    public class ParticleEffect
    {
        public static List<string> GetAssetNameList()
        {
            return new List<string>
            {
                "particles/shrapnel1", "particles/shrapnel2",
                "particles/trailback","particles/trailmid","particles/trailfront",
            };
        }

        #region Protected variables
        /// <summary>
        /// Fixed seed, shared by all effects, so the random sequence is the same on every run.
        /// </summary>
        protected static Random rand = new Random(2159);

        public float lifeSpan;

        protected bool autoFadeOutDyingParticles;
        protected bool autoFadeOutIsLinear;
        protected bool isAutoFading = false;
        protected float autoFadeOutStartTrigger;
        protected int autoFadeOutLinearStepSize;

        protected Color color = Color.White;
        protected Color originalColor = Color.White;

        private int autoFadeOutAlpha = 255;
        #endregion

        #region Overriden methods
        public virtual void Update(GameTime gameTime)
        {
            UpdatePosition(gameTime);
            lifeSpan -= (float)gameTime.ElapsedGameTime.TotalSeconds;

            // The frame on which lifeSpan first falls to the trigger only switches fading on;
            // alpha starts changing on the next frame.
            if (autoFadeOutDyingParticles && !isAutoFading)
            {
                //Is life span remaining less than the trigger for starting to autofade?
                if (lifeSpan <= autoFadeOutStartTrigger)
                {
                    isAutoFading = true;
                    return; //Can't do both the fading and the steady decrease in one frame
                }
            }
            else if (isAutoFading)
            {
                //Am actually fading out frames
                if (autoFadeOutIsLinear)
                {
                    // Linear fade steps per frame, not per second, so how fast it fades depends on
                    // frame rate; a step of 10 takes about 26 frames from 255 to 0.
                    autoFadeOutAlpha -= autoFadeOutLinearStepSize;
                    // Clamped so the byte cast below never wraps a negative alpha back to a large
                    // value.
                    if (autoFadeOutAlpha < 0) { autoFadeOutAlpha = 0; }

                    // Restarts from the original colour each frame so earlier premultiplication
                    // does not build up on top of itself.
                    color = originalColor;
                    color.A = (byte)(autoFadeOutAlpha);                  
                }
                else //then it scales with the remaining life span
                {
                    //Percentage remaining out of startTrigger
                    //Like for 2 total lifeSpan left, and 0.5 trigger, remaining percentage is 4 times
                    //then for alpha in 0 - 1, it is 1/4
                    float remainingPercentage = lifeSpan / (float)autoFadeOutStartTrigger;

                    //Scale from there
                    color.A = (byte)(255 * remainingPercentage);
                }

            color = CommonGraphicRoutines.PreMultiplyAlpha(color); //Need to pre-multiply alpha after every change in color for some reason
            
            }
        }

        public virtual void Draw(SpriteBatch spriteBatch)
        {

        }

        public virtual void UpdatePosition(GameTime gameTime)
        {

        }

        #endregion

        /// <summary>
        /// Loads the shared textures of every effect type; call it before any effect is drawn.
        /// </summary>
        public static void LGC(ContentManager content)
        {
            CrashEffect.LGC(content);
            PlayerDeadEffect.LGC(content);
        }
    }

    #region Basic Particle Classes

    public class BasicParticle
    {
        public Vector2 particlePosition;
        public Vector2 particleVelocity;
        public float particleLifeSpan;
        public float particleAngle;
        public float particleRotation;
        public float particleScale;
        public Color particleColor;
        public ParticleType particleType;
    }

    #region Deadly Particle

    /// <summary>
    /// Adds a starting velocity and a perpendicular magnitude to the basic particle fields.
    /// </summary>
    public class DeathParticle : BasicParticle
    {
        public Vector2 particleInitialVelocity;
        public float particlePerpMagnitude;
    }

    #endregion

    #endregion
}
