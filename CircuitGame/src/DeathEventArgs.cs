/*
 * Event data carrying the creature that died, set once by the constructor.
 */
using System;

namespace CircuitGame
{
    public class DeathEventArgs : EventArgs
    {
        public Tom DeadCreature;

        public DeathEventArgs(Tom deadCreature)
        {
            DeadCreature = deadCreature;
        }
    }
}
