using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace CircuitGame
{
    /// <summary>
    /// BoardData - HEAVILY DEPRECATED: This is legacy support 
    /// </summary>
    public struct BoardData
    {
        public int DimX;
        public int DimY;

        /// <summary>
        /// One source list per player, four players at most; each is null in a default struct.
        /// </summary>
        public List<Point> P1_Board_Sources;
        public List<Point> P2_Board_Sources;
        public List<Point> P3_Board_Sources;
        public List<Point> P4_Board_Sources;
    }
}
