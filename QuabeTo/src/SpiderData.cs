using Microsoft.Xna.Framework;

namespace QuabeTo
{
    public enum SpiderVariantEnum
    {
        Basic,
        Energy,
        Indestructable,
        Chasing,
        Omega,
        // The game's names for the parser's values. Energy spiders use the source texture and
        // leave an energy source when destroyed; a spider given no variant stays Basic.
        normal = Basic, None = Basic, Standard = Basic, energy = Energy, source = Energy,
        indestructable = Indestructable, chasing = Chasing
    }

    /// <summary>
    /// Spider placement read from a level cell. Scale is already converted from tenths.
    /// </summary>
    public class SpiderData
    {
        public int speed;
        public float scale;
        public Vector2 boardPosition;
        public SpiderVariantEnum variant;
        public int numEnergy;
        public SpiderData() { }
        public SpiderData(Vector2 boardPosition) { this.boardPosition = boardPosition; }
    }
}
