/*
 * Moves a particle that orbits a search line, swinging back and forth between points on the unit
 * circle with eased motion. Orbit advances the particle along the current leg. At the end of each
 * leg it picks a new target about half a turn away and flips which side of the line the particle
 * is drawn on. ObtainedBy turns the particle yellow, speeds it up and sets curve points toward the
 * worm and the energy bar. MoveToEnergyBar marks the particle for removal.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CircuitGame
{
    public class EnergyParticle
    {
        static Random random = new Random();

        /// <summary>
        /// A point on the unit circle. Multiplying by radius and adding the line's screen position
        /// gives screen coordinates, as ObtainedBy does.
        /// </summary>
        public Vector2 position;

        public bool inFront;
        private Vector2 source, destination; // points along the spline
        private float param; // current param on the spline

        public bool obtained;
        public bool remove;

        public Color color;

        private Vector2 energyBarPos = new Vector2(500, 120);
        // spline points
        private Vector2 t1, t2, t3;
        private Vector2 previousPos;
        private float destAngle;
        private float rand;
        private bool neg;

        private float speed;
        public float radius;
        public float scale;

        public EnergyParticle(float startAngle, SearchLine searchline, float radius, float speedScale, float particleScale, Color particleColor)
        {
            // Base speed is 0.02 to 0.0399 of param per Orbit call, multiplied by speedScale and
            // divided by the line's scale. At 0.03 a leg takes about 34 calls.
            speed = ((random.Next(200) / 10000.0f)) + 0.02f;
            speed = (speed * speedScale) / searchline.scale;
            // Random jitter between -0.5 and 0.5 radians. It is added to the start angle here and
            // to the half-turn target below.
            rand = (random.Next(101) / 100.0f) - 0.5f;

            position.X = (float)Math.Cos(startAngle + rand);
            position.Y = (float)Math.Sin(startAngle + rand);
            source = position;

            rand = (random.Next(101) / 100.0f) - 0.5f;

            destAngle = startAngle + (float)(Math.PI + rand);
            destination.X = (float)Math.Cos(destAngle);
            destination.Y = (float)Math.Sin(destAngle);

            param = 0;
            inFront = true;

            color = Color.SkyBlue;

            this.radius = radius;
            this.scale = particleScale;
            this.color = particleColor;
        }
        public void Orbit()
        {
            if (param < 1) // go from source to destination
            {
                
                // SmoothStep eases in and out, so the particle slows down near both ends of each
                // leg.
                position = source + MathHelper.SmoothStep(0, 1, param) * (destination - source);
                param += speed;
            }
            else // reverses direction
            {
                // Because neg alternates, successive half turns go in opposite directions and the
                // particle swings back and forth instead of circling.
                neg = !neg;
                inFront = !inFront;
                source = destination;
                if(neg)
                    destAngle = destAngle - (float)Math.PI + ((random.Next(101) / 100.0f) - 0.5f);
                else
                    destAngle = destAngle + (float)Math.PI + ((random.Next(101) / 100.0f) - 0.5f);

                destination.X = (float)Math.Cos(destAngle);
                destination.Y = (float)Math.Sin(destAngle);
                
                param = 0;
            }
        }

        public void ObtainedBy(Tom worm, SearchLine searchline)
        {
            this.color = Color.Yellow;
                
            this.obtained = true;
            source = radius * position + searchline.screenPosition;
            // The destination is the source reflected through the worm's position, so the worm
            // sits midway between them.
            destination = worm.ScreenPosition + (worm.ScreenPosition - source);
            param = 0;
            speed = 0.12f;
            
            // path with two control points
            t1 = Vector2.Normalize(new Vector2(0, worm.ScreenPosition.Y - source.Y)) * 100;
            // All three tangents are 100 pixels long. t1 above points vertically toward the worm,
            // t2 points horizontally toward the energy bar, and t3 points straight from the worm
            // to the bar.
            t2 = Vector2.Normalize(new Vector2(energyBarPos.X - worm.ScreenPosition.X, 0)) * 100;
            t3 = Vector2.Normalize(energyBarPos - worm.ScreenPosition) * 100;
            
            previousPos = Vector2.Hermite(source, t1, destination, t2, param + 0.02f);
        }

        public void MoveToEnergyBar()
        {
            remove = true;
        }
    }

}
