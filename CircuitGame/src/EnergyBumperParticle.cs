/*
 * Tracks one energy pellet that belongs to an EnergyBumper and rides that bumper's SearchLine at a
 * fixed offset. getScreenPositionC works out the pellet's screen position from its state. Each
 * frame, updateAbsorbtionState compares that position with a player's circle and keeps both this
 * frame's and last frame's result for each player. energyAbosrptionOccurring reports the frame on
 * which a player leaves the radius after being inside it. Initialize must run before any
 * absorption method, because it allocates the per-player arrays.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;

namespace CircuitGame
{
    public class EnergyBumperParticle
    {
        private Vector2 t1 = Vector2.Zero;
        private Vector2 t2 = Vector2.Zero;
        private Vector2 t3 = Vector2.Zero;
        private Vector2 source = Vector2.Zero;
        private Vector2 destination = Vector2.Zero;

        private SearchLine searchLine;

        EnergyBumper energyBumper;
        /// <summary>
        /// Distance from the search line's centre along its direction of travel, multiplied by
        /// searchLine.scale when the position is computed.
        /// </summary>
        public float offset;

        public EnergyParticleState state;

        public float absorbtionRadius;
        /// <summary>
        /// Holds one entry per possible player, indexed by player number. The Last array keeps the
        /// previous frame's value so a change can be detected.
        /// </summary>
        public bool[] withinAbsorbtionRadius;
        public bool[] withinAbsorbtionRadiusLast;

        public float orientationAngle;
        public SpriteEffects orientationFlip;
        float param;

        public float scale = 1;

        public enum PelletSideEnum { Unknown, Front, Back };
        public PelletSideEnum pelletSide;

        public EnergyBumperParticle(EnergyBumper energyBumper, float offset, float scale, PelletSideEnum pelletSide)
        {
            this.offset = offset;
            // The constructor stretches the given offset by 1.1 and the scale by 1.3, so an offset
            // of 10 and a scale of 1 become 11 and 1.3.
            this.offset = this.offset * 1.1f;
            this.scale = scale;
            this.scale = this.scale * 1.3f;

            this.energyBumper = energyBumper;
            this.searchLine = energyBumper.searchLine;
            this.pelletSide = pelletSide;
        }
        public void Initialize()
        {
            // The radius is half the texture height, using integer division, times the scale,
            // minus 25 pixels. A 100-pixel texture at scale 1.3 gives 50 * 1.3 - 25 = 40.
            this.absorbtionRadius = (EnergyBumper.energyParticleTexture.Height / 2) * this.scale;
            this.absorbtionRadius = this.absorbtionRadius - 25;

            withinAbsorbtionRadius = new bool[GlobalSettings.maxPlayers];
            withinAbsorbtionRadiusLast = new bool[GlobalSettings.maxPlayers];

            for (int i = 0; i < GlobalSettings.maxPlayers; i++)
            {
                withinAbsorbtionRadius[i] = false;
                withinAbsorbtionRadiusLast[i] = false;
            }
        }

        public Vector2 getScreenPositionC()
        {
            switch (state)
            {
                case EnergyParticleState.Active:
                    // Active and Inactive pellets sit at the line's centre plus scale * offset
                    // along the normalized velocity. The velocity must be non-zero, because
                    // normalizing a zero vector gives NaN components.
                    return searchLine.ScreenPositionC + searchLine.scale * this.offset * Vector2.Normalize(searchLine.velocity);

                case EnergyParticleState.Obtained:
                    // While Obtained, param from 0 to 1 follows a Hermite curve from source to
                    // destination, and param from 1 to 2 follows a second curve with different
                    // tangents. Beyond 2 the position is the origin.
                    if (param < 1) // source -> destination
                    {
                        return Vector2.Hermite(source, t1, destination, t2, param);
                    }
                    else if (param <= 2) // destination -> destination +
                    {
                        return Vector2.Hermite(source, t2, destination, t3, param - 1);
                    }
                    else
                    {
                        return new Vector2(0, 0);
                    }

                case EnergyParticleState.Inactive:
                    return searchLine.ScreenPositionC + searchLine.scale * this.offset * Vector2.Normalize(searchLine.velocity);

                default:
                    return new Vector2(0, 0);
            }
        }
        public void Update(GameTime gameTime)
        {
            switch (state)
            {
                case EnergyParticleState.Active:
                    break;

                case EnergyParticleState.Obtained:
                    // Obtained lasts for a single Update, because MoveToEnergyBar at once switches
                    // the state to Inactive.
                    MoveToEnergyBar();
                    break;

                case EnergyParticleState.Orbiting:
                    break;

                case EnergyParticleState.Inactive:
                    break;
            }
        }
        public void updateAbsorbtionState(Vector2 playerPosition, float playerRadius, int playerIndex)
        {
            // The previous result is saved before the new one is computed, so
            // energyAbosrptionOccurring can see the change.
            withinAbsorbtionRadiusLast[playerIndex] = withinAbsorbtionRadius[playerIndex];

            Vector2 delta = playerPosition - getScreenPositionC();
            float dist = (float)Math.Sqrt(delta.X * delta.X + delta.Y * delta.Y);
            // The player counts as inside when the distance between centres minus the player
            // radius is less than absorbtionRadius. For example, radius 40, player radius 20 and
            // distance 55 give 35, which is under 40, so the player is inside.
            withinAbsorbtionRadius[playerIndex] = (absorbtionRadius > dist - playerRadius) ? true : false;
        }

        public bool energyAbosrptionOccurring(int playerIndex)
        {

            // Returns true only on the frame a player goes from inside to outside, so a pass
            // through the pellet counts once, on exit.
            if ((withinAbsorbtionRadiusLast[playerIndex] == true) && (this.withinAbsorbtionRadius[playerIndex] == false))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        //used to set to initial appearance
        public void clearAbsorbtionState()
        {
            // Resets both flags for every player, so no exit can be reported until a player is
            // seen inside again.
            for (int i = 0; i < GlobalSettings.maxPlayers; i++)
            {
                withinAbsorbtionRadius[i] = false;
                withinAbsorbtionRadiusLast[i] = false;
            }
        }
        //used to set to initial appearance
        public void clearAbsorbtionState(int playerIndex)
        {
            withinAbsorbtionRadius[playerIndex] = false;
            withinAbsorbtionRadiusLast[playerIndex] = false;
        }

        public void ObtainedBy(Tom worm)
        {
            state = EnergyParticleState.Obtained;
            // Clears only this worm's flags, so the capture cannot also be reported as an exit for
            // that player on the next update.
            this.clearAbsorbtionState(worm.creatureNum);
            
        }

        public void MoveToEnergyBar()
        {
            state = EnergyParticleState.Inactive;
        }
    }
}
