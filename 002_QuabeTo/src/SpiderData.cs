using Microsoft.Xna.Framework;

namespace QuabeTo
{
    public enum SpiderVariantEnum
    {
        Basic,
        Energy,
        Indestructable,
        Chasing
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
