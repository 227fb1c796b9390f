/*
 * Plays a burst of 25 shrapnel particles that fly out from one screen position, mostly along a
 * given direction with some random sideways spread. The constructor picks each particle's
 * velocity, spin and kind, and sets the shared fade settings. The base class's Update calls
 * UpdatePosition every frame, and UpdatePosition moves the particles and slows both their speed
 * and their spin. Draw renders the particles with the two shrapnel textures, so LGC must have
 * loaded them before the first Draw.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonGraphicRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;

namespace CircuitGame
{
    public class CrashEffect : ParticleEffect
    {
        #region Static Properties

        const int numParticles = 25;
        static Texture2D shrapnel1;
        static Texture2D shrapnel2;

        /// <summary>
        /// Loads both textures once. Checking only shrapnel1 is enough because both are set
        /// together, so later calls do nothing.
        /// </summary>
        public static void LGC(ContentManager content)
        {
            if (shrapnel1 == null)
            {
                shrapnel1 = BackgroundAssetLoader.GetTexture("particles/shrapnel1");
                shrapnel2 = BackgroundAssetLoader.GetTexture("particles/shrapnel2");
            }
        }

        #endregion

        #region Remaining variables
        List<BasicParticle> crashParticles = new List<BasicParticle>();
        ParticleEffectManager particleEffectManager = ParticleEffectManager.GetInstance();
        Vector2 screenPosition;
        #endregion

        #region Constructor
        public CrashEffect(Vector2 direction, Vector2 screenPosition, bool energySpider, Color color)
        {
            #region Setup Variables
            float randFloat;
            Vector2 particleVelocity = Vector2.One;
            this.screenPosition = screenPosition;
            this.color = color;
            originalColor = color;
            #endregion

            #region Loop through each particle and create it
            for (int i = 0; i < numParticles; i++)
            {        
                BasicParticle newCrashParticle = new BasicParticle();

                // Sideways factor in the range -0.50 to 0.49. It is halved below, so the spread is
                // at most about a quarter of the main speed either way.
                randFloat = ((rand.Next(100) - 50) / 100.0f);
                // A direction whose X magnitude is under 1 is treated as vertical. The sideways
                // part then goes to X and the forward part to Y; otherwise the axes swap. Because
                // both branches test the same condition, both components are set on every pass.
                if (Math.Abs(direction.X) < 1)
                {
                    particleVelocity.X = direction.Y * randFloat / 2.0f;
                }
                else
                {
                    particleVelocity.Y = direction.X * randFloat / 2.0f;
                }

                // Forward factor from 0.20 to 1.19. For example, with direction (0, 100), a
                // sideways factor of -0.3 and a forward factor of 0.8, the velocity is (-15, 80).
                randFloat = (rand.Next(20, 120) / 100.0f);
                if (Math.Abs(direction.X) < 1)
                {
                    particleVelocity.Y = direction.Y * randFloat;
                }
                else
                {
                    particleVelocity.X = direction.X * randFloat;
                }

                // Spin per update ranges from -0.1 to 0.098 radians. The starting angle is five
                // times that value, from -0.5 to 0.49 radians.
                randFloat = ((rand.Next(100) - 50) / 500.0f);
                newCrashParticle.particleRotation = randFloat;

                newCrashParticle.particleAngle = randFloat * 5;
                newCrashParticle.particleVelocity = particleVelocity;
                newCrashParticle.particlePosition = screenPosition;

                // This gives roughly an even split between circular and square shrapnel.
                randFloat = rand.Next(100);
                if (randFloat < 50)
                {
                    newCrashParticle.particleType = ParticleType.Shrapnel_Circular;
                }
                else
                {
                    newCrashParticle.particleType = ParticleType.Shrapnel_Square;
                }
                                
                // Energy shrapnel replaces either of the other kinds. Draw skips it, so these
                // particles are never drawn by this class.
                if (energySpider)
                {
                    newCrashParticle.particleType = ParticleType.Shrapnel_Energy;
                }

                crashParticles.Add(newCrashParticle);
            }
            #endregion

            #region Setup general values
            // The effect lasts 2 seconds. Fading starts once 0.5 seconds remain. After that, alpha
            // drops by 10 on each Update, so it reaches 0 after 26 frames.
            lifeSpan = 2.0f;
            autoFadeOutDyingParticles = true;
            autoFadeOutIsLinear = true;
            autoFadeOutLinearStepSize = 10;
            autoFadeOutStartTrigger = 0.5f;
            #endregion
        }
        #endregion

        #region Updating Routine

        public override void UpdatePosition(GameTime gameTime)
        {
            for (int i = 0; i < crashParticles.Count; i++)
            {
                // Position moves with the velocity before it is damped. The velocity then shrinks
                // by a fraction 2×dt each frame, which at 60 fps is about 3.3%.
                crashParticles[i].particlePosition += (crashParticles[i].particleVelocity * (float)(gameTime.ElapsedGameTime.TotalSeconds));
                crashParticles[i].particleVelocity -= 2 * crashParticles[i].particleVelocity * (float)(gameTime.ElapsedGameTime.TotalSeconds);

                // Spin is added once per call without scaling by elapsed time. Only its decay on
                // the next line uses dt.
                crashParticles[i].particleAngle += crashParticles[i].particleRotation;
                crashParticles[i].particleRotation -= crashParticles[i].particleRotation * (float)(gameTime.ElapsedGameTime.TotalSeconds);
            }
        }

        #endregion

        #region Drawing Routine

        public override void Draw(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < crashParticles.Count; i++)
            {
                if (crashParticles[i].particleType != ParticleType.Shrapnel_Energy)
                {
                    if (crashParticles[i].particleType == ParticleType.Shrapnel_Square)
                    {
                        // Origin is Vector2.Zero, so each sprite rotates about its top-left
                        // corner. It is drawn at 1.5× scale in the fading color.
                        spriteBatch.Draw(shrapnel2, crashParticles[i].particlePosition, null, color, crashParticles[i].particleAngle, Vector2.Zero, 1.5f, 
                            SpriteEffects.None, 0f);
                    }
                    else
                    {
                        spriteBatch.Draw(shrapnel1, crashParticles[i].particlePosition, null, color, crashParticles[i].particleAngle, Vector2.Zero, 1.5f,
                            SpriteEffects.None, 0f);
                    }                    
                }
            }      
        }
        #endregion
    }
}
