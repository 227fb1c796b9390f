using System.Collections.Generic;

namespace QuabeTo
{
    /// <summary>
    /// Background choices. The values are not read or assigned anywhere in the parser.
    /// </summary>
    public enum BackgroundItemEnum
    {
        None,
        cpu_Blue,
        sun_Orange,
        sun_Orange2,
        cpu_Purple,
        dots_LargeHex_purple,
        cpu_Red,
        dots_Square,
        dots_Hex2,
        dots_LargeHex,
        AnimClockWork,
        AnimBlueCPU,
        AnimGreenCPU,
        AnimRedGears,
        AnimBrownGears,
        RandomImage,
        RandomAny
    }
    public enum PuzzleTileVariant
    {
        Basic,
        Unmovable,
        Relay,
        Invisible,
        Killer,
        Mystery,
    }

    /// <summary>
    /// The board content of one level. The parser fills the spider, slug and tile lists but does
    /// not fill description.
    /// </summary>
    public class PuzzleDescription
    {
        public List<string> description = new List<string>();
        public List<SpiderData> levelSpiders = new List<SpiderData>();
        public List<SlugData> levelSlugs = new List<SlugData>();
        public List<TileData> levelTiles = new List<TileData>();

        public PuzzleDescription() { }
    }
}
