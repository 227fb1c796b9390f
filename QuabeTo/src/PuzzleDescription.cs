/*
 * Defines the background and tile-variant enums and PuzzleDescription, the container the level
 * parser fills with one entry per slug, spider and tile cell.
 */
using System.Collections.Generic;

namespace QuabeTo
{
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
        RandomAny,
        // The names the game uses (BackgroundManagement, AreaMapData).
        NoneOrUnknown = None, Random = RandomImage,
        BlueCPU = AnimBlueCPU, GreenCPU = AnimGreenCPU, RedGears = AnimRedGears, BrownGears = AnimBrownGears, Clockworks = AnimClockWork,
        BoardBg01 = RandomAny + 1, Orange, BoardBgMotherboardPurple, BoardBgCpuOrange, BoardBgCpuOrangeAlt, Squares, DotsHexes, LargeHexes, PurpleHexes,
        BooksHorizontal, BooksVertical, BowTies, Boxes, Cellular, FireWires, Futon, Hidden, Misc, Money, Roses, Shoes,
        SpeakersAcousticFoam, Stock, Territory, Ties, TvScreens, UsbHubs
    }
    public enum PuzzleTileVariant
    {
        Basic,
        Unmovable,
        Relay,
        Invisible,
        Killer,
        Mystery,
        /// <summary>
        /// The level parser has no letter for this or TerritorySource, so parsed tiles never get
        /// them.
        /// </summary>
        EnergySource,
        TerritorySource,
        // The game's names for the parser's values. Basic to Mystery (0-5) also index
        // PuzzleTile.variantColors; the editor's cycle skips 2, the wrap-around (relay) tile.
        Default = Basic, baseTile = Basic, unmovableTile = Unmovable, LockedVariant = Unmovable, UnmovableBlank = Unmovable,
        rockMaterialTile = Relay, wrapAroundVariant = Relay, diffuseTile = Invisible, killTile = Killer, RedVariant = Killer,
        mysteryTile = Mystery, MysteryVariant = Mystery,
    }

    public class PuzzleDescription
    {
        /// <summary>
        /// The parser leaves this list empty; Level keeps its text in descriptionA and
        /// descriptionB.
        /// </summary>
        public List<string> description = new List<string>();
        public List<SpiderData> levelSpiders = new List<SpiderData>();
        public List<SlugData> levelSlugs = new List<SlugData>();
        public List<TileData> levelTiles = new List<TileData>();

        public PuzzleDescription() { }
    }
}
