/*
 * Holds the board cell where a parsed slug starts.
 */
using Microsoft.Xna.Framework;

namespace QuabeTo
{
    public class SlugData
    {
        public Vector2 boardPosition;

        public SlugData(Vector2 boardPosition) { this.boardPosition = boardPosition; }
    }
}
