/*
 * Leaves a fading trail of glowing dots behind a moving player. addTrailParticle adds a dot only
 * after the player has moved at least 8 pixels from the last one, tinting it with a random
 * brightness of the player's colour. Update shortens each dot's one-second life by the elapsed
 * time and removes dots whose life has run out. Draw stacks three textures on each dot, with an
 * alpha that falls with the cube of the remaining life. LGC should load the shared textures before
 * a trail is created, because otherwise the constructor leaves the texture centres at zero.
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
    public class GrindTrailParticle : ParticleEffect
    {
        static Texture2D trailBack;
        /// <summary>
        /// Each texture is drawn around its centre, so dots appear centred on their positions.
        /// </summary>
        Vector2 trailBackCenter;

        static Texture2D trailMid;
        Vector2 trailMidCenter;

        static Texture2D trailFront;
        Vector2 trailFrontCenter;

        /// <summary>
        /// Position of the most recent dot, or the starting position before the first dot is added.
        /// </summary>
        Vector2 initialScreenPosition;

        float random;

        List<BasicParticle> trailParticles = new List<BasicParticle>();

        Color baseColor = Color.White;

        public GrindTrailParticle(Vector2 screenPosition, Color playerColor)
        {
            this.initialScreenPosition = screenPosition;
            this.baseColor = playerColor;
            if (trailBack != null && trailMid != null && trailFront != null)
            {
                trailBackCenter = new Vector2((float)(trailBack.Width / 2), (float)(trailBack.Height / 2));
                trailMidCenter = new Vector2((float)(trailMid.Width / 2), (float)(trailMid.Height / 2));
                trailFrontCenter = new Vector2((float)(trailFront.Width / 2), (float)(trailFront.Height / 2));
            }
        }

        public override void Update(GameTime gameTime)
        {
            // Dots that have run out are collected first and removed after the loop, so the list
            // is not changed while it is being indexed.
            List<BasicParticle> particlesToRemove = new List<BasicParticle>();

            // Uses only the milliseconds part of the elapsed time. A 16 ms frame subtracts 0.016
            // from each life, and whole seconds are not counted.
            float timer = (float)gameTime.ElapsedGameTime.Milliseconds / 1000f;
            for (int i = 0; i < trailParticles.Count; i++)
            {
                trailParticles[i].particleLifeSpan -= timer;
                if (trailParticles[i].particleLifeSpan <= 0)
                {
                    particlesToRemove.Add(trailParticles[i]);
                }
            }

            foreach (BasicParticle p in particlesToRemove)
            {
                trailParticles.Remove(p);
            }
        }

        public void addTrailParticle(Vector2 currentScreenPosition)
        {
            // Spacing rule: a position under 8 pixels from the last dot adds nothing.
            if (Vector2.Distance(currentScreenPosition, initialScreenPosition) < 8)
            {
                return;
            }
            BasicParticle bp = new BasicParticle();
            bp.particleRotation = 0f;
            bp.particleVelocity = Vector2.Zero;
            bp.particlePosition = currentScreenPosition;
            // The brightness factor runs from 0 to 1.98. Each channel is scaled by it and clamped,
            // so 200 * 1.5 = 300 becomes 255.
            random = (float)(rand.Next(100)) / 50f;
            bp.particleColor.R = (byte)MathHelper.Clamp((baseColor.R * random), 0, (float)Byte.MaxValue);
            bp.particleColor.G = (byte)MathHelper.Clamp((baseColor.G * random), 0, (float)Byte.MaxValue);
            bp.particleColor.B = (byte)MathHelper.Clamp((baseColor.B * random), 0, (float)Byte.MaxValue);
            bp.particleLifeSpan = 1f;
            trailParticles.Add(bp);
            // The next spacing check is measured from this dot.
            this.initialScreenPosition = currentScreenPosition;
        }
        
        /// <summary>
        /// Loads the three shared textures once. Later calls find them already loaded and do
        /// nothing.
        /// </summary>
        public static new void LGC(ContentManager content)
        {
            if (trailBack == null)
            {
                trailBack = BackgroundAssetLoader.GetTexture("particles/trailback");
                trailMid = BackgroundAssetLoader.GetTexture("particles/trailmid");
                trailFront = BackgroundAssetLoader.GetTexture("particles/trailfront");
            }
        
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            for (int bp = 0; bp < trailParticles.Count; bp++)
            {
                // Alpha is 255 times the remaining life cubed. Half the life left gives 31, so the
                // dot fades fast at first and slowly near the end.
                trailParticles[bp].particleColor.A = (byte)(255f * trailParticles[bp].particleLifeSpan * trailParticles[bp].particleLifeSpan * trailParticles[bp].particleLifeSpan);
                Color temp2 = CommonGraphicRoutines.PreMultiplyAlpha(trailParticles[bp].particleColor);

                // The back layer uses the player colour with the dot's alpha. The mid layer uses
                // the dot's tint raised by 100 per channel, and the front layer uses the dot's
                // tint unchanged. All three are premultiplied.
                Color temp = baseColor;
                temp.A = temp2.A;
                temp = CommonGraphicRoutines.PreMultiplyAlpha(temp);

                spriteBatch.Draw(trailBack, trailParticles[bp].particlePosition, null, temp, 0f, trailBackCenter, 1f, SpriteEffects.None, 0f);

                temp.R = (byte)MathHelper.Clamp((float)trailParticles[bp].particleColor.R + 100, 0, (float)Byte.MaxValue);
                temp.G = (byte)MathHelper.Clamp((float)trailParticles[bp].particleColor.G + 100, 0, (float)Byte.MaxValue);
                temp.B = (byte)MathHelper.Clamp((float)trailParticles[bp].particleColor.B + 100, 0, (float)Byte.MaxValue);
                temp = CommonGraphicRoutines.PreMultiplyAlpha(temp);

                spriteBatch.Draw(trailMid, trailParticles[bp].particlePosition, null, temp, 0f, trailMidCenter, 1f, SpriteEffects.None, 0f);
                spriteBatch.Draw(trailFront, trailParticles[bp].particlePosition, null, temp2, 0f, trailFrontCenter, 1f, SpriteEffects.None, 0f);
            }
        }
    }
}
