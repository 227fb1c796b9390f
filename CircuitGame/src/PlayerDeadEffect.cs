/*
 * Plays a player's death animation: 50 shrapnel pieces burst from the crash point, curl around and
 * fly to the respawn point, then fade out. The constructor treats lifeSpan as remaining time,
 * starting it at the sum of all phase durations, and gives each later phase a lower start
 * threshold. Update moves to the next phase once lifeSpan drops below that phase's threshold, then
 * calls the base Update. UpdatePosition moves each piece according to the current phase. Draw
 * renders the pieces with a shared tint that the FadeOut phase lowers, and LGC loads the two
 * shared shrapnel textures.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;
namespace CircuitGame
{
    /// <summary>
    /// Update moves through these phases in the order they are declared, one step at a time.
    /// </summary>
    public enum DeathEffectStateEnum
    {
        Explode,
        ExplodePost,
        TravelBackA,
        TravelBackB,
        FadeOut,
        Respawn,
    }

    public class PlayerDeadEffect : ParticleEffect
    {
        /// <summary>
        /// The number of shrapnel pieces each effect creates.
        /// </summary>
        static int numParticles = 50;

        float totalLifeSpan;

        /// <summary>
        /// Durations are in seconds and add up to a 2.2-second effect.
        /// </summary>
        float explodeDurration = .5f;
        float explodePostDurration = .5f;
        float travelBackDurration = 1.0f;
        float fadeOutDurration = 0.1f;
        float respawnDurration = 0.1f;

        float explodePostStartTime;
        float travelBackStartTime;
        float fadeOutStartTime;
        float respawnStartTime;

        float globalParticalAlpha = 255.0f;

        DeathEffectStateEnum deathState;

        Vector2 screenPosition;
        Vector2 respawnPosition;

        Color playerColor = Color.White;

        List<DeathParticle> crashParticles = new List<DeathParticle>();
        
        static Texture2D shrapnel1;
        static Texture2D shrapnel2;

        /// <summary>
        /// The tint used for every piece in Draw. It stays the player colour until FadeOut replaces
        /// it with a premultiplied, faded copy.
        /// </summary>
        Color transparencyColor = Color.White;

        public PlayerDeadEffect(Vector2 direction, Vector2 screenPosition, Vector2 respawnPosition, Color playerColor)
        {
            Vector2 dir = Vector2.One;
            float offset;

            this.screenPosition = screenPosition;
            this.respawnPosition = respawnPosition;

            // With the default durations, the total is 2.2 and the start thresholds are 1.7, 1.2,
            // 0.2 and 0.1.
            totalLifeSpan = explodeDurration + explodePostDurration + travelBackDurration + respawnDurration + fadeOutDurration;
            explodePostStartTime = totalLifeSpan - explodeDurration;
            travelBackStartTime = explodePostStartTime - explodePostDurration;
            fadeOutStartTime = travelBackStartTime - travelBackDurration;
            respawnStartTime = fadeOutStartTime - fadeOutDurration;

            globalParticalAlpha = 255.0f;

            this.playerColor = playerColor;

            transparencyColor = playerColor;
            #region Load Initial Crash Particles
            for (int i = 0; i < numParticles; i++)
            {
                DeathParticle dp = new DeathParticle();

                //Randomize particle angles and magnitudes to add randomness in the explosion direction
                offset = (float)(rand.Next(100) - 50) / 100f;

                // When |direction.X| is under 1, X gets the spread (direction.Y times -0.5 to
                // 0.49) and Y gets the speed (direction.Y times 0.4 to 1.39). Otherwise the two
                // axes swap roles. For example, direction (0, -200) with factors -0.3 and 0.9
                // gives (60, -180).
                if (Math.Abs(direction.X) < 1)
                {
                    dir.X = direction.Y * offset;
                }
                else
                {
                    dir.Y = direction.X * offset;
                }

                //Reversed for randomizing particle speeds, particles are only moving away from player
                offset = (float)rand.Next(40, 140)/100f;

                //Check if hit wall on x or y
                if (Math.Abs(direction.X) < 1)
                {
                    dir.Y = direction.Y * offset;
                }
                else
                {
                    dir.X = direction.X * offset;
                }

                // Spin per step is between -0.1 and 0.098 radians, and the starting angle is five
                // times that value.
                offset = (float)(rand.Next(100) - 50)/500f;
                dp.particleRotation = offset;
                dp.particleAngle = offset * 5.0f;
                dp.particleVelocity = dir;
                dp.particlePosition = screenPosition;
                
                // About half the pieces are circular and half are square. Draw uses shrapnel2 for
                // square pieces and shrapnel1 for all the others.
                offset = (float)rand.Next(100);
                if (offset < 50)
                {
                    dp.particleType = ParticleType.Shrapnel_Circular;
                }
                else
                {
                    dp.particleType = ParticleType.Shrapnel_Square;
                }

                crashParticles.Add(dp);
            }
            #endregion

            // Gives the total to the base lifeSpan, which the phase checks in Update compare
            // against.
            lifeSpan = totalLifeSpan;

        }

        public override void Update(GameTime gameTime)
        {
            // Each branch tests the current phase, so at most one change happens per call, even if
            // a long frame passes several thresholds.
            if (deathState == DeathEffectStateEnum.Explode && lifeSpan < explodePostStartTime)
            {
                deathState = DeathEffectStateEnum.ExplodePost;
                // On entering ExplodePost, each piece stores its exploding velocity and gets a
                // swirl strength between 0.75 and 2.235, which later bends its path.
                Random temp = new Random();
                for (int i = 0; i < crashParticles.Count; i++)
                {
                    crashParticles[i].particleInitialVelocity = crashParticles[i].particleVelocity;
                    crashParticles[i].particlePerpMagnitude = 1.5f * (0.5f + (float)temp.Next(0, 100) / 100f);
                }
            }
            else if (deathState == DeathEffectStateEnum.ExplodePost && lifeSpan < travelBackStartTime)
            {
                deathState = DeathEffectStateEnum.TravelBackA;
            }
            else if (deathState == DeathEffectStateEnum.TravelBackA && lifeSpan < respawnStartTime + travelBackDurration / 2)
            {
                // TravelBackB starts halfway through the travel-back time, at 0.6 seconds
                // remaining with the defaults.
                deathState = DeathEffectStateEnum.TravelBackB;
            }
            else if (deathState == DeathEffectStateEnum.TravelBackB && lifeSpan < respawnStartTime + fadeOutDurration)
            {
                // This threshold equals fadeOutStartTime, which is 0.2 with the defaults.
                deathState = DeathEffectStateEnum.FadeOut;
            }
            else if (deathState == DeathEffectStateEnum.FadeOut && lifeSpan < respawnStartTime)
            {
                deathState = DeathEffectStateEnum.Respawn;
            }

            base.Update(gameTime);
        }

        public override void UpdatePosition(GameTime gameTime)
        {
            int nextSwirlDir = 1;
            float param = 0f;

            // The loop's step part also adds each piece's rotation to its angle. So the angle
            // moves once per frame in every phase, and a second time in Explode.
            for (int i = 0; i < crashParticles.Count; crashParticles[i].particleAngle = crashParticles[i].particleAngle + crashParticles[i].particleRotation, i++)
            {
                // Every tenth piece (indices 0, 10, 20 and so on) swirls the opposite way.
                if (i % 10 == 0)
                {
                    nextSwirlDir = -1;
                }
                else
                {
                    nextSwirlDir = 1;
                }

                // delta points from the piece to the screen-safe respawn point. perp is that
                // vector turned a quarter turn and scaled by 0.6. v1 is twice the gap plus the
                // sideways swirl.
                Vector2 delta = 1f * (ScreenSafe.MakeScreenSafe(respawnPosition) - crashParticles[i].particlePosition);
                Vector2 perp = new Vector2(delta.Y, -delta.X) * 0.6f;
                Vector2 v1 = 2 * delta + (float)nextSwirlDir * crashParticles[i].particlePerpMagnitude * perp;

                // The position moves by last frame's velocity before this frame's phase code
                // updates the velocity.
                crashParticles[i].particlePosition += crashParticles[i].particleVelocity * (float)gameTime.ElapsedGameTime.TotalSeconds;
                switch (deathState)
                {
                    case DeathEffectStateEnum.Explode:
                        // Velocity and spin each shrink by their own size times the frame time,
                        // which roughly gives exponential decay.
                        crashParticles[i].particleVelocity -= ((1f) * crashParticles[i].particleVelocity * (float)gameTime.ElapsedGameTime.TotalSeconds);
                        crashParticles[i].particleAngle += crashParticles[i].particleRotation;
                        crashParticles[i].particleRotation -= crashParticles[i].particleRotation * (float)gameTime.ElapsedGameTime.TotalSeconds;
                        break;
                    case DeathEffectStateEnum.ExplodePost:

                        // param rises from 0 to 1 across ExplodePost. At 1.45 seconds remaining it
                        // is 1 - (1.45 - 1.2) / 0.5 = 0.5, halfway from the exploding velocity to
                        // v1.
                        param = (lifeSpan - travelBackStartTime) / explodePostDurration;
                        param = 1 - param;
                        crashParticles[i].particleVelocity = crashParticles[i].particleInitialVelocity + (param) * (v1 - crashParticles[i].particleInitialVelocity);
                        // Math.Pow(-1, i) alternates between +1 and -1, so neighbouring pieces
                        // spin in opposite directions.
                        crashParticles[i].particleRotation += (float)Math.Pow(-1, i) * .005f;
                        break;
                    case DeathEffectStateEnum.TravelBackA:
                        // With the defaults, param is -0.1 at 1.2 seconds remaining and 0.5 at
                        // 0.6, so the velocity grows from 0.9 to 1.5 times v1.
                        param = (lifeSpan - respawnStartTime) / (travelBackDurration);
                        param = 1 - param;
                        crashParticles[i].particleVelocity = ((param + 1) * v1);
                        crashParticles[i].particleRotation = crashParticles[i].particleRotation - (crashParticles[i].particleRotation * (float)gameTime.ElapsedGameTime.TotalSeconds);
                        crashParticles[i].particleRotation += (float)Math.Pow(-1, i) * .005f;
                        break;

                    case DeathEffectStateEnum.TravelBackB:
                        // param is not inverted here, so from 0.6 to 0.2 seconds remaining it
                        // falls from 0.5 to 0.1, and the velocity drops from 1.5 to 1.1 times v1.
                        param = (lifeSpan - respawnStartTime) / (travelBackDurration);
                        crashParticles[i].particleVelocity = ((param + 1) * v1);
                        crashParticles[i].particleRotation -= (float)Math.Pow(-1, i) * .005f;
                        break;

                    case DeathEffectStateEnum.FadeOut:
                        // Alpha drops by 100 once per frame, on the first particle, and stops at 0.
                        if (i == 0)
                            globalParticalAlpha = Math.Max(0.0f, globalParticalAlpha - 100.0f);
                        // The tint is rebuilt from the player colour each time, so premultiplying
                        // it does not darken it again and again. Alpha goes 255, 155, 55, 0 over
                        // three FadeOut frames.
                        transparencyColor = playerColor;
                        transparencyColor.A = (byte)(globalParticalAlpha);

                        transparencyColor = CommonGraphicRoutines.PreMultiplyAlpha(transparencyColor);
                        break;
                    case DeathEffectStateEnum.Respawn:
                        Vector2 delta2 = ScreenSafe.MakeScreenSafe(respawnPosition) - crashParticles[i].particlePosition;

                        // Each frame the velocity gains the whole remaining gap to the respawn
                        // point. On any axis whose signed gap is under 50, including any negative
                        // gap, the velocity is cut to a fifth.
                        crashParticles[i].particleVelocity = crashParticles[i].particleVelocity + (ScreenSafe.MakeScreenSafe(respawnPosition) - crashParticles[i].particlePosition);
                        if (delta2.X < 50)
                        {
                            crashParticles[i].particleVelocity.X /= 5;
                        }
                        if (delta2.Y < 50)
                        {
                            crashParticles[i].particleVelocity.Y /= 5;
                        }
                        crashParticles[i].particleRotation = crashParticles[i].particleRotation - (crashParticles[i].particleRotation * (float)gameTime.ElapsedGameTime.TotalSeconds);
                        
                        break;
                }
            }
        }
        


        /// <summary>
        /// Loads both textures once. When shrapnel1 is already set, the call does nothing.
        /// </summary>
        public static void LGC(ContentManager content)
        {
            if (shrapnel1 == null)
            {
                shrapnel1 = BackgroundAssetLoader.GetTexture("particles/shrapnel1");
                shrapnel2 = BackgroundAssetLoader.GetTexture("particles/shrapnel2");
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < crashParticles.Count; i++)
            {
                // Pieces are drawn at 1.5 scale and rotated about their top-left corner, since the
                // origin is Vector2.Zero.
                if (crashParticles[i].particleType == ParticleType.Shrapnel_Square)
                {
                    spriteBatch.Draw(shrapnel2, crashParticles[i].particlePosition, null, transparencyColor, crashParticles[i].particleAngle, Vector2.Zero, 1.5f, SpriteEffects.None, 0f);
                }
                else
                {
                    spriteBatch.Draw(shrapnel1, crashParticles[i].particlePosition, null, transparencyColor, crashParticles[i].particleAngle, Vector2.Zero, 1.5f, SpriteEffects.None, 0f);
                }
            }

        }

    }
}
