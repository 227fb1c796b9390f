/*
 * Names the player's actions; Down, Sticky and Grind each have a second, separate value (Down2,
 * Sticky2, Grind2).
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace CircuitGame
{
    public enum PlayerActions
    {
        Up,
        Down,
        Down2,
        Left,
        Right,
        Confirm,
        Cancel,
        Sticky,
        Sticky2,
        Grind,
        Grind2,
        Pause,
        Skip,
        Back
    }
}
