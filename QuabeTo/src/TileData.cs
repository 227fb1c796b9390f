/*
 * Holds one parsed grid tile: its board cell, single-digit type, starting rotation and variant.
 */
using Microsoft.Xna.Framework;

namespace QuabeTo
{
    public class TileData
    {
        public int type;
        public int initialRotation;
        public Vector2 boardPosition;
        public PuzzleTileVariant variant;

        public TileData() { }
        public TileData(Vector2 boardPosition) { this.boardPosition = boardPosition; }
    }
}
