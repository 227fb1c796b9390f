/*
 * Builds Level objects from a tab-separated level text file. Each level is a grid bracketed by two
 * lines starting with "x", matched by order with runs of "da" and "db" description lines and one
 * "ls" options line. InitializeFromFile first records where each label occurs, then takes those
 * index lists from the front, one grid pair, one da run, one db run and one ls line per level.
 * Grid cells fill the level's PuzzleDescription with tiles, slugs and spiders, and options
 * override the defaults and the INIT bonus values, which ResetBonuses copies into the per-run
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace QuabeTo
{
    public class Level
    {
        private BackgroundItemEnum _backgroundItem;
        public BackgroundItemEnum backgroundItem
        {
            get { return _backgroundItem; }
            set { _backgroundItem = value; }
        }
        private static string[] randLevelNames = new string[] { 
            "board_bg_motherboard_purple"
            , "board_bg_cpu_blue"
            , "board_bg_cpu_orange"
            , "board_bg_cpu_green"
        };

        //ONE TIME INITIAL BONUSES
        public short INITnoDeathsBonusAmt = 0;
        public short INITspiderFriendBonusAmt = 0;
        public bool INITspiderGenocideBonus = false;
        public short INITspiderGenocideBonusAmt = 0;
        public bool INITenergyChainBonus = false;
        public short INITenergyChainNeeded = 0;
        public short INITenergyChainBonusAmt = 0;
        public short INITpainInTheAssBonusAmt = 0;

        //TEMPORARY VARIABLES FOR THIS LEVEL INSTANCE
        //TRANSLATE THESE INTO BONUSES WHEN LEVEL IS DONE
        public short noDeathsBonusAmt = 0;
        public short spiderFriendBonusAmt = 0;
        public bool spiderGenocideBonus = false;
        public short spiderGenocideBonusAmt = 0;
        public bool energyChainBonus = false;
        public short energyChainNeeded = 0;
        public short energyChainBonusAmt = 0;
        public short painInTheAssBonusAmt = 0;

        /// <summary>
        /// Restores every per-run bonus field from its INIT counterpart parsed from the ls line, so
        /// play can change the per-run values while the parsed ones stay as loaded; calling it
        /// again starts the bonuses over.
        /// </summary>
        public void ResetBonuses()
        {
            noDeathsBonusAmt = INITnoDeathsBonusAmt;
            spiderFriendBonusAmt = INITspiderFriendBonusAmt;
            spiderGenocideBonus = INITspiderGenocideBonus;
            spiderGenocideBonusAmt = INITspiderGenocideBonusAmt;
            energyChainBonus = INITenergyChainBonus;
            energyChainNeeded = INITenergyChainNeeded;
            energyChainBonusAmt = INITenergyChainBonusAmt;
            painInTheAssBonusAmt = INITpainInTheAssBonusAmt;
        }

        /// <summary>
        /// Text from the second tab field of each consecutive "da" or "db" line given to this
        /// level, in file order.
        /// </summary>
        public List<string> descriptionA = new List<string>();
        public List<string> descriptionB = new List<string>();

        public PuzzleDescription puzzleDescription = new PuzzleDescription();
        /// <summary>
        /// These defaults apply when the ls line lacks the matching option; for example, without an
        /// "e" token the bar amount stays 250 and energyBarActive stays false.
        /// </summary>
        public int initialEnergyBarAmount = 250;
        public int goldenEnergy = 500;
        public int numLivesTotal = 3;
        public int stickyMax = 2;
        public float stickyDuration = 4.0f;
        /// <summary>
        /// Board cells (column, row) of tiles whose fifth character is 's'.
        /// </summary>
        public List<Vector2> engergyStartTiles = new List<Vector2>();

        /// <summary>
        /// X is the grid width and Y the height in rows, both set by the parser from the bracketing
        /// "x" lines.
        /// </summary>
        public Vector2 boardDimension;
        public int timeLimit;
        public float spiderPercentage;
        public float slugPercentage;
        public int spiderMinSpeed;
        public int spiderMaxSpeed;
        public int energySpiderCount;
        public int indestructableSpiderCount;
        public bool usePuzzleDescrip;
        public bool energyBarActive;
        public int silverEnergy;
        public bool onetimePulse;
        public bool wrapAround;        
        public bool infiniteLives;        

        /// <summary>
        /// Used by the parser, which sets the remaining fields after construction.
        /// </summary>
        public Level()
        {

        }

        /// <summary>
        /// Sets only the board and spider parameters; every other field keeps its default,
        /// including usePuzzleDescrip, which stays false here while parsed levels set it true.
        /// </summary>
        public Level(Vector2 boardDimension, int timeLimit, float spiderPercentage, float slugPercentage, int spiderMinSpeed, int spiderMaxSpeed, int energySpiderCount, int indestructableSpiderCount)
        {
            this.boardDimension = boardDimension;
            this.timeLimit = timeLimit;
            this.spiderPercentage = spiderPercentage;
            this.slugPercentage = slugPercentage;
            this.spiderMinSpeed = spiderMinSpeed;
            this.spiderMaxSpeed = spiderMaxSpeed;
            this.energySpiderCount = energySpiderCount;
            this.indestructableSpiderCount = indestructableSpiderCount;
        }

        /// <summary>
        /// Appends one Level to levels for each complete grid found in the file; the list is not
        /// cleared first. Each level expects at least one unused da, db and ls index to remain once
        /// its grid is read, since the first entry of each list is read without a count check.
        /// </summary>
        public static void InitializeFromFile(List<Level> levels, string file)
        {
            //Filename
            string fileName = file as string;

            //Open file
            System.IO.FileStream fileStream = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
            System.IO.StreamReader fileReader = new System.IO.StreamReader(fileStream);

            //Loading level
            String levelfile = null;
            levelfile = fileReader.ReadToEnd();
            if (levelfile == null)
                return;

            // Normalizing Windows line endings first lets the single split on '\n' yield lines
            // without a trailing '\r'.
            levelfile = levelfile.Replace("\r\n", "\n");

            //Use \n to check if a line is end.
            string[] separatedByLines = levelfile.Split("\n".ToCharArray());
            // A file with no newline splits into one element, giving 0 here and an early return.
            int lineSize = separatedByLines.Length - 1;
            //If file is empty, return
            if (lineSize == 0)
                return;
            //Get all indices of the lines with differend label. If more indices are needed for that
            //tile, add another List.
            List<int> levelStartIndices = new List<int>();
            List<int> descAIndices = new List<int>();
            List<int> descBIndices = new List<int>();
            List<int> levelOptionIndices = new List<int>();

            // One pass records, for each label, the indices of lines starting with it; the later
            // stages only walk these index lists.
            for (int i = 0; i < separatedByLines.Length; i++)
            {
                System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(separatedByLines[i], "^x");
                //if the line starts with "x" add to indices
                if (m.Success)
                {
                    levelStartIndices.Add(i);
                }

                m = System.Text.RegularExpressions.Regex.Match(separatedByLines[i], "^da");
                //if the line starts with "da" add to indices
                if (m.Success)
                {
                    descAIndices.Add(i);
                }

                m = System.Text.RegularExpressions.Regex.Match(separatedByLines[i], "^db");
                //if the line starts with "db" add to indices
                if (m.Success)
                {
                    descBIndices.Add(i);
                }

                m = System.Text.RegularExpressions.Regex.Match(separatedByLines[i], "^ls");
                //if the line starts with "ls" add to indices
                if (m.Success)
                {
                    levelOptionIndices.Add(i);
                }
            }
            // Grid markers are consumed in pairs, the first and second "x" line; with an odd count
            // the last marker is left unused and the loop ends.
            while (levelStartIndices.Count > 1)
            {
                Level level = new Level();
                level.usePuzzleDescrip = true;
                level.boardDimension.Y = levelStartIndices[1] - levelStartIndices[0] + 1;
                // Walks both marker lines inclusive, so cells on them are parsed like any other
                // row.
                for (int i = levelStartIndices[0]; i <= levelStartIndices[1]; i++)
                {
                    string[] separatedByTab = separatedByLines[i].Split("\t".ToCharArray());
                    //if the line has no entries, return
                    if (separatedByTab.Length == 0)
                        return;
                    // Width comes from the first marker line only: scanning from the right and
                    // skipping field 0, the first field starting with "x" gives X = index + 1, so
                    // markers in fields 0 and 6 give width 7; if none is found X stays 0.
                    if (i == levelStartIndices[0])
                    {
                        //The index position can be considered s board dimension
                        for (int j = separatedByTab.Length - 1; j > 0; j--)
                        {
                            System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(separatedByTab[j], "^x");
                            if (m.Success)
                            {
                                level.boardDimension.X = j + 1;
                                break;
                            }
                        }
                    }
                    for (int j = 0; j < separatedByTab.Length; j++)
                    {
                        // Slug and spider cell: character 1 being '1' adds a slug and character 2
                        // being '1' adds a spider, so one cell can hold both. A spider token needs
                        // at least 14 characters: "s11e050.015.03" gives variant 'e', speed 50,
                        // scale 15 / 10 = 1.5 and energy 3; characters 7 and 11 are not read.
                        if (System.Text.RegularExpressions.Regex.Match(separatedByTab[j], "^s").Success)
                        {
                            if (separatedByTab[j][1] == '1')
                            {
                                level.puzzleDescription.levelSlugs.Add(new SlugData(new Vector2(j, i - levelStartIndices[0])));
                            }
                            if (separatedByTab[j][2] == '1')
                            {

                                SpiderData spiderData = new SpiderData(new Vector2(j, i - levelStartIndices[0]));
                                // Any unlisted variant letter falls back to Basic.
                                switch (separatedByTab[j][3])
                                {
                                    case 'b':
                                        spiderData.variant = SpiderVariantEnum.Basic;
                                        break;
                                    case 'i':
                                        spiderData.variant = SpiderVariantEnum.Indestructable;
                                        break;
                                    case 'e':
                                        spiderData.variant = SpiderVariantEnum.Energy;
                                        break;
                                    case 'c':
                                        spiderData.variant = SpiderVariantEnum.Chasing;
                                        break;
                                    default:
                                        spiderData.variant = SpiderVariantEnum.Basic;
                                        break;
                                }
                                spiderData.speed = Convert.ToInt16(separatedByTab[j].Substring(4, 3));
                                spiderData.scale = (Convert.ToInt16(separatedByTab[j].Substring(8, 3))) / 10.0f;
                                spiderData.numEnergy = Convert.ToInt16(separatedByTab[j].Substring(12, 2));
                                level.puzzleDescription.levelSpiders.Add(spiderData);
                            }
                        }
                        // Tile cell: "t23rs" gives type 2, rotation 3, variant Relay, and the
                        // trailing 's' marks an energy start; type and rotation are single digits,
                        // so a non-digit there makes Convert.ToInt16 throw.
                        if (System.Text.RegularExpressions.Regex.Match(separatedByTab[j], "^t").Success)
                        {
                            //"t" indicates a tile
                            //Add to list
                            //Get the type - convert to a string first.
                            //Get the rotation
                            //Get the variant
                            TileData tileData = new TileData(new Vector2(j, i - levelStartIndices[0]));
                            // Added before its fields are set; TileData is a class, so the list
                            // entry reflects the assignments below.
                            level.puzzleDescription.levelTiles.Add(tileData);

                            tileData.type = Convert.ToInt16(separatedByTab[j][1].ToString());

                            tileData.initialRotation = Convert.ToInt16(separatedByTab[j][2].ToString());
                            // Unknown letters map to Basic; EnergySource and TerritorySource have
                            // no letter here.
                            switch (separatedByTab[j][3])
                            {
                                case 'b':
                                    tileData.variant = PuzzleTileVariant.Basic;
                                    break;
                                case 'i':
                                    tileData.variant = PuzzleTileVariant.Invisible;
                                    break;
                                case 'r':
                                    tileData.variant = PuzzleTileVariant.Relay;
                                    break;
                                case 'u':
                                    tileData.variant = PuzzleTileVariant.Unmovable;
                                    break;
                                case 'k':
                                    tileData.variant = PuzzleTileVariant.Killer;
                                    break;
                                case 'm':
                                    tileData.variant = PuzzleTileVariant.Mystery;
                                    break;
                                default:
                                    tileData.variant = PuzzleTileVariant.Basic;
                                    break;
                            }

                            // The fifth character is optional, so four-character tiles such as
                            // "t10b" still parse.
                            if (separatedByTab[j].Length >= 5)
                            {
                                if (separatedByTab[j][4] == 's')
                                {
                                    //if there is a start energy flag (s), put the coordinates into the start energy list
                                    level.engergyStartTiles.Add(new Vector2(j, i - levelStartIndices[0]));
                                }
                            }
                        }
                    }
                }
                // Drops the pair just parsed so the next iteration starts at the next grid.
                levelStartIndices.RemoveRange(0, 2);

                //To add, check descA indices for the ones after the current level and read from the file
                //If the difference is only one each, they are connected
                int index = descAIndices[0];
                int lastIndex = index - 1;
                int count = 0;
                //Create a new list and go through them all, storing the lines until the index is not 1 away from the last
                while (index - lastIndex == 1)
                {
                    string[] separatedByTabDesc = separatedByLines[index].Split("\t".ToCharArray());
                    level.descriptionA.Add(separatedByTabDesc[1]);
                    lastIndex = index;
                    count++;
                    if (count >= descAIndices.Count) break;
                    index = descAIndices[count];
                }
                //Remove the indices from the list
                descAIndices.RemoveRange(0, count);

                //Basically the same, but for descb
                index = descBIndices[0];
                lastIndex = index - 1;
                count = 0;
                //Create a new list and go through them all, storing the lines until the index is not 1 away from the last
                while (index - lastIndex == 1)
                {
                    string[] separatedByTabDesc = separatedByLines[index].Split("\t".ToCharArray());
                    level.descriptionB.Add(separatedByTabDesc[1]);
                    lastIndex = index;
                    count++;
                    if (count >= descBIndices.Count) break;
                    index = descBIndices[count];
                }
                //Remove the indices from the list
                descBIndices.RemoveRange(0, count);

                //Also, there are additional options. Depending on what is found, the corresponding attribute will be set
                //It is always only one line with a tab between the values, so no extra handling is needed
                for (int i = levelOptionIndices[0]; i <= levelOptionIndices[0]; i++)
                {
                    string[] separatedByTab = separatedByLines[i].Split("\t".ToCharArray());
                    for (int j = 0; j < separatedByTab.Length; j++)
                    {
                        if (System.Text.RegularExpressions.Regex.Match(separatedByTab[j], "^e").Success)
                        {
                            //e stands for Energybar, the level has one
                            level.energyBarActive = true;
                            // "e300" turns the bar on with 300 energy; exactly three digits are
                            // read.
                            level.initialEnergyBarAmount = Convert.ToInt16(separatedByTab[j].Substring(1, 3));
                        }
                        if (System.Text.RegularExpressions.Regex.Match(separatedByTab[j], "^otp").Success)
                        {
                            //onetimepulse is found
                            level.onetimePulse = true;
                        }
                        if (System.Text.RegularExpressions.Regex.Match(separatedByTab[j], "^wrap").Success)
                        {
                            //right.border and left.border shall border energy left and right
                            level.wrapAround = true;
                        }
                        // "life0" means infinite lives, stored as one life with infiniteLives set,
                        // while "life5" gives five; only one digit is read.
                        if (System.Text.RegularExpressions.Regex.Match(separatedByTab[j], "^life").Success)
                        {
                            //life(x) where x = number of lives
                            level.numLivesTotal = Convert.ToInt16(separatedByTab[j].Substring(4, 1));
                            if (level.numLivesTotal == 0)
                            {
                                level.infiniteLives = true;
                                level.numLivesTotal = 1;
                            }
                        }
                        if (System.Text.RegularExpressions.Regex.Match(separatedByTab[j], "^stick").Success)
                        {
                            //stick(x)(y) where x=number of tiles, y=sticky duration
                            level.stickyMax = Convert.ToInt16(separatedByTab[j].Substring(5, 1));
                            level.stickyDuration = Convert.ToInt16(separatedByTab[j].Substring(6, 1));
                        }
                        if (System.Text.RegularExpressions.Regex.Match(separatedByTab[j], "^nodeaths").Success)
                        {
                            // Bonus amounts are four digits right after the keyword, so
                            // "nodeaths0100" sets 100; these fill only the INIT fields, which
                            // ResetBonuses copies over.
                            level.INITnoDeathsBonusAmt = Convert.ToInt16(separatedByTab[j].Substring(8, 4));
                        }
                        if (System.Text.RegularExpressions.Regex.Match(separatedByTab[j], "^spiderfriend").Success)
                        {
                            level.INITspiderFriendBonusAmt = Convert.ToInt16(separatedByTab[j].Substring(12, 4));
                        }
                        if (System.Text.RegularExpressions.Regex.Match(separatedByTab[j], "^spidergenocide").Success)
                        {
                            level.INITspiderGenocideBonusAmt = Convert.ToInt16(separatedByTab[j].Substring(14, 4));
                        }
                        if (System.Text.RegularExpressions.Regex.Match(separatedByTab[j], "^maxenergychain").Success)
                        {
                            // "maxenergychain050250" needs a chain of 5 (two digits after the
                            // 14-character keyword) and awards 250 (the next four digits).
                            level.INITenergyChainNeeded = Convert.ToInt16(separatedByTab[j].Substring(14, 2));
                            level.INITenergyChainBonusAmt = Convert.ToInt16(separatedByTab[j].Substring(16, 4));
                        }

                        if (System.Text.RegularExpressions.Regex.Match(separatedByTab[j], "^painintheass").Success)
                        {
                            level.INITpainInTheAssBonusAmt = Convert.ToInt16(separatedByTab[j].Substring(12, 4));
                        }
                        if (System.Text.RegularExpressions.Regex.Match(separatedByTab[j], "^gold").Success)
                        {
                            //gold(x) where x = the minimum number of energy required to get a golden pulse
                            level.goldenEnergy = Convert.ToInt16(separatedByTab[j].Substring(4, 3));
                        }
                        if (System.Text.RegularExpressions.Regex.Match(separatedByTab[j], "^silver").Success)
                        {
                            //silver(x) where x = the minimum number of energy to get a silver pulse
                            level.silverEnergy = Convert.ToInt16(separatedByTab[j].Substring(6, 3));
                        }
                    }
                }
                //Remove the first index from the list
                levelOptionIndices.RemoveRange(0, 1);
                levels.Add(level);
            }

            fileReader.Close();
            fileStream.Close();
        }
    }
}
