/*
 * Declares the five board size steps, Tiny (0) to Huge (4).
 */
using Microsoft.Xna.Framework;

namespace CircuitGame
{
    public enum BoardSize
    {
        Tiny, Small, Normal, Large, Huge
    }
}
