#region Using Statements
using Microsoft.Xna.Framework;
#endregion

namespace CircuitGame
{
    /// <summary>
    /// DirectionVector Class used to track the vector offsets
    /// </summary>
    public static class DirectionVector
    {
        //	Converting directions to vectors
        //	Mathematically, besides the Up, Right, ... convention, the equivalence of
        //	the directions are North->Up, South->Down, West->Left, East->Right
        public static readonly Vector2 Up = new Vector2(0, -1);
        /// <summary>
        /// Y grows downward as on screen, so Down is +1 and Up is -1.
        /// </summary>
        public static readonly Vector2 Down = new Vector2(0, 1);
        public static readonly Vector2 Left = new Vector2(-1, 0);
        public static readonly Vector2 Right = new Vector2(1, 0);
    }

    /// <summary>
    /// None means no movement and has no matching vector in DirectionVector.
    /// </summary>
    public enum Direction
    {
        Up, Down, Left, Right, None
    }
}
