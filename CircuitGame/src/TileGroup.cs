using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace CircuitGame
{
    /// <summary>
    /// Extra data used to manage a territory when it's "in play"
    /// </summary>
    public class TileGroup
    {
        /// <summary>
        /// Both lists start empty rather than null, so callers can add without a null check.
        /// </summary>
        public List<Tile> tiles = new List<Tile>();
        public List<TileGroupEdge> edges = new List<TileGroupEdge>();
    }
}
