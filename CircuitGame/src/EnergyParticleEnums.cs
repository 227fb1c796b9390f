/*
 * Declares particle states and shrapnel particle types; Present is another name for Active, value
 * 0.
 */
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CircuitGame
{
    public enum EnergyParticleState { Active, Obtained, Orbiting, Inactive, Present = Active };

    public enum ParticleType
    {
        Shrapnel_Circular, Shrapnel_Square, Shrapnel_Energy
    }
}
