/*
 * Writes a small tab-separated level file, parses it with Level.InitializeFromFile and checks that
 * each board cell becomes the tile or spider variant the board code expects. Positions are
 * (column, row) within the grid rows, so Tile(1, 0) reads the second cell of the first row. Some
 * variants are checked under two enum names each, which holds only if those names share one value.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using QuabeTo;
using Xunit;

namespace CircuitGame.Tests
{
    public class LevelVariantTests
    {
        // The board code (Board.cs, SearchLine.cs, PuzzleTile.cs) tests the parsed variants under its own names.
        [Fact]
        public void ParsedVariantsAreTheOnesTheBoardTestsFor()
        {
            // A temporary file is used because InitializeFromFile reads from a path; it is deleted
            // as soon as parsing ends.
            string file = Path.GetTempFileName();
            File.WriteAllText(file,
                "x\tt00b\tt10i\tt20r\tx\n" +
                "-\tt01u\tt11k\tt21m\t-\n" +
                "-\ts01c100_010_00\ts01e120_015_03\ts01i100_010_00\t-\n" +
                "x\ts01b100_010_00\t-\t-\tx\n" +
                "da\tA\ndb\tB\nls\te250\n");
            List<Level> levels = new List<Level>();
            Level.InitializeFromFile(levels, file);
            File.Delete(file);

            // The file must yield exactly one level; its puzzle description holds the parsed tiles
            // and spiders.
            PuzzleDescription board = Assert.Single(levels).puzzleDescription;
            // Single throws if no tile or more than one sits at the position, so each lookup also
            // checks that the cell produced exactly one tile.
            PuzzleTileVariant Tile(int x, int y) => board.levelTiles.Single(t => t.boardPosition == new Vector2(x, y)).variant;
            Assert.Equal(PuzzleTileVariant.baseTile, Tile(1, 0));
            Assert.Equal(PuzzleTileVariant.diffuseTile, Tile(2, 0));
            Assert.Equal(PuzzleTileVariant.rockMaterialTile, Tile(3, 0));
            Assert.Equal(PuzzleTileVariant.unmovableTile, Tile(1, 1));
            Assert.Equal(PuzzleTileVariant.killTile, Tile(2, 1));
            Assert.Equal(PuzzleTileVariant.mysteryTile, Tile(3, 1));
            // PuzzleTile indexes its six-entry colour table by the variant and keys its red (kill) tile logic on RedVariant.
            Assert.All(board.levelTiles, t => Assert.InRange((int)t.variant, 0, 5));
            // The same cell as killTile above, so killTile and RedVariant must be equal.
            Assert.Equal(PuzzleTileVariant.RedVariant, Tile(2, 1));

            SpiderVariantEnum Spider(int x, int y) => board.levelSpiders.Single(s => s.boardPosition == new Vector2(x, y)).variant;
            Assert.Equal(SpiderVariantEnum.chasing, Spider(1, 2));
            Assert.Equal(SpiderVariantEnum.energy, Spider(2, 2));
            // The same spider as on the line above, so energy and source must name one value.
            Assert.Equal(SpiderVariantEnum.source, Spider(2, 2));
            Assert.Equal(SpiderVariantEnum.indestructable, Spider(3, 2));
            Assert.Equal(SpiderVariantEnum.normal, Spider(1, 3));
        }
    }
}
