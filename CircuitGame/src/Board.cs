using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CircuitGame.GameStateData;
using CircuitGame.HelperRoutines;
using QuabeTo;

namespace CircuitGame
{
    public class Board
    {
        #region Constants
        /// <summary>
        /// Passed as the max and min to PulseAlpha.Pulse with the shared territoryPulseAlpha in
        /// DrawNodes and DrawSafeNodes; DrawTerritoryTile then uses that pulse as the alpha of
        /// energized territory tiles.
        /// </summary>
        const int territoryAlphaMax = 220;
        const int territoryAlphaMin = 100;
        const int wrapAroundAlphaMax = 500;
        const int wrapAroundAlphaMin = 100;

        #endregion Constants
        #region Static Data
        /// <summary>
        /// One generator is shared by every Board, so node setup, tile pieces, spawn picks and
        /// rotation shuffles all draw from the same sequence, and an extra call in one place shifts
        /// every later roll.
        /// </summary>
        static Random rand = new Random();
        /// <summary>
        /// WriteToFile puts this directly in front of the file name, so the trailing slash is what
        /// places the file inside the folder.
        /// </summary>
        public static string levelFilesRoot = "Content/levels/";
        /// <summary>
        /// Static, so every board shares one pulse value; DrawNodes and DrawSafeNodes pass both
        /// fields by reference to PulseAlpha.Pulse, which can change them.
        /// </summary>
        static int territoryPulseAlpha = 200;
        static int territoryPulseIncrement = 1;
        /// <summary>
        /// Seconds since the last puzzle pulse, shared by all boards; Update adds the elapsed time
        /// and calls energyPulseActivate once it passes 3.
        /// </summary>
        static float puzzlePulseTimer = 0;
        #endregion Static Data
        #region Data
        /// <summary>
        /// Raised with null EventArgs by SourceInitalized, which is reached from the start
        /// animation's callback and from the last start tile's SourceInitalizedEvent.
        /// </summary>
        public event EventHandler SourcesInitializedEvent;
        /// <summary>
        /// Raised with null EventArgs at the end of applyAntidote, after characters are frozen, and
        /// not at all when the red tile hit a circuit that was already complete.
        /// </summary>
        public event EventHandler RedTileActivated;
        /// <summary>
        /// Set only by Initialize(dimX, dimY) from boardIdTable; createTerritoryEnergySources casts
        /// it to an index into boardData, so calling the three-argument Initialize directly leaves
        /// it unchanged.
        /// </summary>
        BoardId Id = BoardId.None;
        private double time;
        /// <summary>
        /// Node counts, X for columns and Y for rows; interior tiles occupy positions 1 to
        /// dimension minus 3 on each axis.
        /// </summary>
        public Vector2 boardDimension = Vector2.Zero;
        /// <summary>
        /// Spiders on the board; spawnSpiders and spawnLevelSpiders hand out IDs in order, starting
        /// again at 0 on each call.
        /// </summary>
        public List<SearchLine> searchLines = new List<SearchLine>();
        public List<Slug> slugs = new List<Slug>();
		/// <summary>
		/// Board positions of puzzle sources for authored levels; Initialize turns each one into a
		/// source with addEnergyTile, and its count decides whether relativeDepthTimer starts at 1
		/// or 0.
		/// </summary>
		public List<Vector2> energyStartTiles = new List<Vector2>();
        /// <summary>
        /// Current puzzle sources that walkEnergy starts from; addEnergyTile and toggleEnergyTile
        /// keep each tile at most once, and clearEnergy(true) empties the list.
        /// </summary>
        public List<PuzzleTile> energySourceTiles = new List<PuzzleTile>();
        /// <summary>
        /// Territory sources, appended by createTerritoryEnergySources in player order and then
        /// point order.
        /// </summary>
        public List<TerritoryTile> energySourceTerritoryTiles = new List<TerritoryTile>();
        /// <summary>
        /// Every grid edge, enemy and barrier edges included; getEdge(int) searches this list by
        /// edgeIndex, and Update, Draw, Reset and PostInit walk it.
        /// </summary>
        public List<Edge> edges = new List<Edge>();
        /// <summary>
        /// The four diagonal corner edges, kept apart from edges: Draw fades them by alpha, and
        /// Reset does not reinitialize them.
        /// </summary>
        public List<SafeEdge> safeEdges = new List<SafeEdge>();
        /// <summary>
        /// Barrier edges are also in edges; this list lets ActivateBarrier reach only them.
        /// </summary>
        public List<BarrierEdge> barrierEdges = new List<BarrierEdge>();
        Effect breathingEffect;
        /// <summary>
        /// walkEnergy turns this into the relativeDepthTimer length, (maxRelativeDepth + 23) × 0.1
        /// seconds, so 7 gives 3 seconds.
        /// </summary>
        public int maxRelativeDepth;
        /// <summary>
        /// Seconds that drive puzzle tile brightness: DrawPuzzleTile clamps it into 0 to 1 as a
        /// colour factor, and Update counts it down while onetimePulse is set.
        /// </summary>
        public float relativeDepthTimer;
        public Color fgTranspColor = new Color(255, 255, 255, 255);
        /// <summary>
        /// Default starting energy; in puzzle mode Initialize replaces it with
        /// GlobalSettings.initialEnergyBarAmount and then refills the bar.
        /// </summary>
        private float initialEnergyBarAmount = 900;
        private float currentEnergyBarAmount = 900;
        /// <summary>
        /// Kept apart from currentEnergyBarAmount; its setter derives the display capsule counts in
        /// the same way.
        /// </summary>
        private float currentDisplayBarAmount;
        /// <summary>
        /// Gold and silver thresholds; set them through GoldenEnergyAmount and SilverEnergyAmount
        /// so goldNumber and silverNumber follow. Until a setter runs, both numbers stay 0 even
        /// though these defaults would give 4 and 1.
        /// </summary>
        private int goldenEnergyAmount = 500;
        private int silverEnergyAmount = 200;

        /// <summary>
        /// Energizations in the current chain; IncrementEnergyChain adds one, and Update resets it
        /// to 0 when energyChainCountdown runs out.
        /// </summary>
        public int energyChain = 0;
        /// <summary>
        /// Seconds allowed between energizations before the chain ends.
        /// </summary>
        public float timeBetweenChains = 3;
        public float energyChainCountdown = 0;
        /// <summary>
        /// Seconds left on the last-chain display; Update sets it from showlastChainDuration when a
        /// chain of 2 or more ends.
        /// </summary>
        public double showlastChainTimer = 0;
        public double showlastChainDuration = 2.0f;
        /// <summary>
        /// Longest chain reached on this board; IncrementEnergyChain only raises it, and neither
        /// Update nor Reset lowers it.
        /// </summary>
        public int maxEnergyChain = 0;
        public bool isShowingLastChain = false;

        /// <summary>
        /// Cleared by Reset together with energyBarDepleted.
        /// </summary>
        public bool killTileEnergized = false;
        /// <summary>
        /// Border nodes that are not corners, added column by column in Initialize; the spawn
        /// pickers copy this list, and its order is what enemyNodeIndices positions refer to.
        /// </summary>
        public List<Node> enemyNodes = new List<Node>();
        /// <summary>
        /// The four corner SafeNodes, added as (0,0), (0,dimY-1), (dimX-1,0), (dimX-1,dimY-1),
        /// because Initialize fills the grid column by column.
        /// </summary>
        private List<Node> safeNodes = new List<Node>();
        /// <summary>
        /// Positions picked by getEnemySpawnNodes in its shrinking copy, stored as bytes and not
        /// cleared here, so syncEnemySpawnNodes replays them from index 0.
        /// </summary>
        public List<byte> enemyNodeIndices = new List<byte>();
        /// <summary>
        /// Region a player started in, stored once on the first RegisterPlayerStartingRegion call
        /// for that player.
        /// </summary>
        public Dictionary<int, int> playerStartingRegionDict = new Dictionary<int, int>();
        /// <summary>
        /// Latest safe node tile index for each player; GetRegionByPlayerIndex maps it to a region.
        /// </summary>
        public Dictionary<int, int> playerCurrentRegionDict = new Dictionary<int, int>();
        /// <summary>
        /// Whole-pixel spacing between rows and between columns; getRowPosition and
        /// getColumnPosition multiply the cursor by these.
        /// </summary>
        public int rowSize;
        public int columnSize;
        /// <summary>
        /// Float spacing used for every node's screen position, i × nodeDistX and j × nodeDistY.
        /// </summary>
        public float nodeDistX;
        public float nodeDistY;
        /// <summary>
        /// Cursor that goUp and goLeft step down and that Initialize resets to 0.
        /// </summary>
        private int rowPos;
        private int columnPos;

        //New turn logic
        public int topPlayer = -1;

        /// <summary>
        /// Milliseconds between shared energy frames; Update compares energyTimer with it.
        /// </summary>
        float energyInterval = 20; // intervals of this size
        /// <summary>
        /// walkEnergy does nothing while this is false.
        /// </summary>
        public bool energyFlowing = true;
        /// <summary>
        /// Raised once per source on each walkEnergy and read there to choose the
        /// relativeDepthTimer length.
        /// </summary>
        public int energizedTileCount;
        public bool energyBarDepleted = false;

        /// <summary>
        /// Groups whose edges Draw renders in territory mode; Initialize clears it in that mode,
        /// and getClaimedGroupTiles searches it.
        /// </summary>
        public List<TileGroup> territoryGroups = new List<TileGroup>();
        public GlobalSettings globalSettings;
        public GraphicsDevice graphics;
        protected Rectangle destrect;
        protected Rectangle texrect;
        /// <summary>
        /// Sized with nodes in Initialize; Draw and DrawVictory draw nothing while it is null, and
        /// getTile reads from it.
        /// </summary>
        Tile[,] tiles;
        /// <summary>
        /// Indexed [x, y] with x the column; getNode truncates a Vector2 position to these indices.
        /// </summary>
        public Node[,] nodes;

        public Texture2D bgTexture;
        public Texture2D fgTexture;

        /// <summary>
        /// Game that owns this board, used for its worms, screen state, victory check, failure and
        /// game over.
        /// </summary>
        public CircuitGame wormGame;

        /// <summary>
        /// Per-player count of energized or energizing non-source territory tiles, rebuilt by
        /// updateTerritoryCount.
        /// </summary>
        public short[] territoryCount;
        /// <summary>
        /// Per-player rank, 0 for the most tiles, filled by updateTerritoryPlaces.
        /// </summary>
        public short[] territoryPlaces;

        public int baseTerritoryCount;
        /// <summary>
        /// Set by Initialize from the board width, used for DrawTerritoryTile's starting scale and
        /// to scale safeNodeOffsetValue.
        /// </summary>
        public float relativeScale = 1f;
        /// <summary>
        /// Number of interior tiles created by Initialize; getTileCount returns it.
        /// </summary>
        public short numTiles = 0;

        //Energy Animation Logic
        float energyTimer = 0;
        /// <summary>
        /// Frame shared by every tile when drawing wraps, advanced by Update from energyTimer;
        /// DrawPuzzleWrap falls back to frame 0 for tiles with fewer frames.
        /// </summary>
        int currentEnergyFrame = 0;

        /// <summary>
        /// State of the single collision burst: position, scale, flip and rotation are set when a
        /// burst fires, and energyBurst stays true until the animation's completion callback clears
        /// it.
        /// </summary>
        Vector2 energyBurstScale = Vector2.Zero;
        bool energyBurst = false;
        Vector2 energyBurstPosition = Vector2.Zero;
        SpriteEffects energyBurstSE;
        float energyBurstRotate = 0;

        #region Get Ready Animation
        /// <summary>
        /// Source fade-in: SourceInitalizeKeyFrameHit turns it on and sets the timer to
        /// sourceFadeInLength, and Update turns it off when the timer reaches 0.
        /// </summary>
        bool enableSourceFadeIn = false;
        double sourceFadeInTimer;
        double sourceFadeInLength = 1.0f;
        #endregion Get Ready Animation

        #region Red Tile End Game
        /// <summary>
        /// Red tile end game: sourceTileNeutralized starts the end-game timer, while
        /// sourceTileInfectionFadeInTimer counts down from 0.9 s to drive the initializing-source
        /// overlay alpha.
        /// </summary>
        bool sourceTileNeutralized = false;
        double sourceTileInfectionFadeInTimer = .9f;
        double sourceTileInfectionFadeInDelay = .9f;
        double redTileInitiatedEndGameTimer;
        double redTileInitiatedEndGameDelay = .75f;
        #endregion Red Tile End Game

        /// <summary>
        /// Starts at 0 and is multiplied by relativeScale each time Initialize runs.
        /// </summary>
        float safeNodeOffsetValue = 0.0f;

        public int energyPelletsStolen = 0;

        public int glitchesDropped = 0;

        public int deathCount = 0;

        /// <summary>
        /// Set by the constructor from the activated map node; stays 0 outside puzzle mode.
        /// </summary>
        public int relativeLevelNum = 0;// index along currentarea

        /// <summary>
        /// Area of the activated map node in puzzle mode, otherwise None.
        /// </summary>
        public Area area = Area.None;//set if is puzzle


// barrier stuff

        public short barrierIndexHorz = -1;
        /// <summary>
        /// Column and row a barrier runs along, -1 until Initialize sets them to half the
        /// dimensions.
        /// </summary>
        public short barrierIndexVert = -1;

        #region Barrier Enum State
        /// <summary>
        /// Read by Initialize, so they must be set before it runs for barrier edges to be placed;
        /// GetRegionByPosition and GetRegionByPlayerIndex also switch on the layout.
        /// </summary>
        public BoardBarrierStyleEnum BoardBarrierStyle;
        public BoardBarrierLayoutEnum BoardBarrierLayout;
        public BoardBarrierSideBias BoardBarrierSideBias;
        #endregion Barrier Enum State

        #endregion Data

        /// <summary>
        /// In puzzle mode, with map data present and a node activated, the board takes that node's
        /// area and its level's index within the area; otherwise area stays None and the index 0.
        /// </summary>
        public Board(CircuitGame wormGame)
        {
            this.wormGame = wormGame;
            if (GlobalSettings.gameMode == GameMode.Puzzle && AreaMapData.instanceExists())
            {
                AreaMapData areaMapData = AreaMapData.GetInstance();
                if (areaMapData.activatedNode != null)
                {
                    area = areaMapData.activatedNode.nodeArea;
                    relativeLevelNum = AreaMapData.AreaLevels.GetRelativeIndex(area, GlobalSettings.currentCampaignType, areaMapData.activatedNode.levelNumberToLoad);
                }
            }
        }

        /// <summary>
        /// Returns the live safe node list, not a copy, so changes made by callers reach the board.
        /// </summary>
        public List<Node> safeNodeList
        {
            get
            {

                return safeNodes;
            }
        }

        #region variable state information
        /// <summary>
        /// Zero-based medal numbers written only by the GoldenEnergyAmount and SilverEnergyAmount
        /// setters.
        /// </summary>
        int _goldNumber;
        int _silverNumber;
        public int goldNumber
        {
            get { return _goldNumber; }
            private set { _goldNumber = value; }
        }

        public int silverNumber
        {
            get { return _silverNumber; }
            private set { _silverNumber = value; }
        }


        /// <summary>
        /// Besides storing the amount, this splits it into whole 100-unit capsules and the
        /// remainder. Example: 937 gives 9 capsules and 37.
        /// </summary>
        public float CurrentEnergyBarAmount
        {
            get { return currentEnergyBarAmount; }
            set 
            {
                // The rise is measured against the old amount, so it has to be taken before the
                // field is overwritten.
                bool increased = false;
                if(value > currentEnergyBarAmount)
                    increased = true;

                currentEnergyBarAmount = value;
                // The int cast truncates toward zero, so 99.9 gives 0 capsules and 99.
                this.numberFilledCapsulesEnergy = ((int)value) / 100;
                this.capsuleHeightFactorEnergy = ((int)value) % 100;
                // The achievement is given only when the amount rises above 1000, not when it is
                // set high directly by a decrease or by an equal value.
                if (increased && value > 1000f)
                    AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.BreakEnergyUI);

                
            }
        }
        /// <summary>
        /// This tracks the capsule UI animation
        /// </summary>
        public float CurrentDisplayBarAmount
        {
            get { return currentDisplayBarAmount; }
            set
            {
                // Same split as the energy amount: 450 gives 4 capsules and 50.
                currentDisplayBarAmount = value;
                this.numberFilledCapsulesDisplay = ((int)value) / 100;
                this.capsuleHeightFactorDisplay = ((int)value) % 100;
            }
        }
        public int GoldenEnergyAmount
        {
            get { return goldenEnergyAmount; }
            set
            {
                goldenEnergyAmount = value;
                // Converts an amount in hundreds to a zero-based count. Example: 500 gives 4 and
                // 200 gives 1. Values under 100 give -1.
                goldNumber = (value / 100) - 1;
            }
        }
        
        public int SilverEnergyAmount
        {
            get { return silverEnergyAmount; }
            set
            {
                silverEnergyAmount = value;
                // 300 gives 2; as with goldNumber, anything under 100 gives -1.
                silverNumber = (value / 100) - 1;
            }
        }

        /// <summary>
        /// The value ResetEnergyBar restores; setting it does not touch the current amount.
        /// </summary>
        public float InitialEnergyBarAmount
        {
            get { return initialEnergyBarAmount; }
            set { initialEnergyBarAmount = value; }
        }
        /// <summary>
        /// Backing fields written only by the two energy setters above.
        /// </summary>
        int _numberFilledCapsulesEnergy;
        int _capsuleHeightFactorEnergy;
        int _numberFilledCapsulesDisplay;
        int _capsuleHeightFactorDisplay;
        public int numberFilledCapsulesEnergy
        {
            get { return _numberFilledCapsulesEnergy; }
            private set { _numberFilledCapsulesEnergy = value; }
        }
        public int capsuleHeightFactorEnergy
        {
            get { return _capsuleHeightFactorEnergy; }
            private set { _capsuleHeightFactorEnergy = value; }
        }
        public int numberFilledCapsulesDisplay
        {
            get { return _numberFilledCapsulesDisplay; }
            private set { _numberFilledCapsulesDisplay = value; }
        }
        public int capsuleHeightFactorDisplay
        {
            get { return _capsuleHeightFactorDisplay; }
            private set { _capsuleHeightFactorDisplay = value; }
        }
        #endregion
        /// <summary>
        /// just to make retrieving the tile list typed as TerrorityTile property
        /// </summary>
        public List<TerritoryTile> TerritoryTiles
        {
            // Builds a new list on each call by scanning every node, so tiles come out column by
            // column and later changes to the board are not reflected in a list already returned.
            get
            {
                List<TerritoryTile> returnTileList = new List<TerritoryTile>();
                Node tileNode;
                foreach (Node node in nodes)
                {
                    tileNode = node as Node;
                    if (tileNode != null && tileNode.territoryTile != null)
                        returnTileList.Add(tileNode.territoryTile);
                }

                return returnTileList;

            }
        }

        /// <summary>
        /// Fills one BoardData per board size and registers each size in boardIdTable; the sizes
        /// come from onlineSettings.boardSizes, which must hold at least 12 entries.
        /// </summary>
        public static void SetBoardData()
        {
            BoardData boardDataInstance;
            // One BoardData entry is added per board size, in BoardId order.
            // createTerritoryEnergySources indexes boardData by (int)Id, so this order must match
            // the BoardId enum.
            for (int numPlayers = 0; numPlayers < 12; numPlayers++)
            {
                // Each instance gets four fresh source lists, one per player slot, read later by
                // createTerritoryEnergySources.
                boardDataInstance = new BoardData();

                boardDataInstance.DimX = (int)GlobalSettings.GetInstance().onlineSettings.boardSizes[numPlayers].X;
                boardDataInstance.DimY = (int)GlobalSettings.GetInstance().onlineSettings.boardSizes[numPlayers].Y;
                boardDataInstance.P1_Board_Sources = new List<Point>();
                boardDataInstance.P2_Board_Sources = new List<Point>();
                boardDataInstance.P3_Board_Sources = new List<Point>();
                boardDataInstance.P4_Board_Sources = new List<Point>();
                switch (numPlayers)
                {
                    case 0:
                        // Each point is a node position (x, y); createTerritoryEnergySources takes
                        // that node's territory tile as a source for the matching player slot.
                        boardDataInstance.P1_Board_Sources.Add(new Point(6, 3));
                        boardDataInstance.P2_Board_Sources.Add(new Point(1, 3));
                        boardDataInstance.P3_Board_Sources.Add(new Point(6, 1));
                        boardDataInstance.P4_Board_Sources.Add(new Point(1, 1));
                        // The key is the tile count of the board size (8 * 5 = 40), and
                        // Initialize(dimX, dimY) uses it to find the BoardId. Calling SetBoardData
                        // twice throws, because Dictionary.Add rejects duplicate keys.
                        Board.boardIdTable.Add(40, BoardId._8_X_5);
                        break;
                    case 1:
                        boardDataInstance.P1_Board_Sources.Add(new Point(2, 1));
                        boardDataInstance.P2_Board_Sources.Add(new Point(6, 1));
                        boardDataInstance.P3_Board_Sources.Add(new Point(2, 3));
                        boardDataInstance.P4_Board_Sources.Add(new Point(6, 3));

                        Board.boardIdTable.Add(60, BoardId._10_X_6);
                        break;
                    case 2:
                        boardDataInstance.P1_Board_Sources.Add(new Point(2, 2));
                        boardDataInstance.P2_Board_Sources.Add(new Point(8, 2));
                        boardDataInstance.P3_Board_Sources.Add(new Point(2, 3));
                        boardDataInstance.P4_Board_Sources.Add(new Point(8, 3));
                        Board.boardIdTable.Add(84, BoardId._12_X_7);
                        break;
                    case 3:
                        boardDataInstance.P1_Board_Sources.Add(new Point(1, 2));
                        // From this size on, each player gets two source points, and cases 6, 8,
                        // 10 and 11 give three each.
                        boardDataInstance.P1_Board_Sources.Add(new Point(7, 5));
                        boardDataInstance.P2_Board_Sources.Add(new Point(10, 2));
                        boardDataInstance.P2_Board_Sources.Add(new Point(4, 5));
                        boardDataInstance.P3_Board_Sources.Add(new Point(1, 4));
                        boardDataInstance.P3_Board_Sources.Add(new Point(7, 1));
                        boardDataInstance.P4_Board_Sources.Add(new Point(10, 4));
                        boardDataInstance.P4_Board_Sources.Add(new Point(4, 1));
                        Board.boardIdTable.Add(104, BoardId._13_X_8);
                        break;
                    case 4:
                        boardDataInstance.P1_Board_Sources.Add(new Point(1, 2));
                        boardDataInstance.P1_Board_Sources.Add(new Point(9, 6));
                        boardDataInstance.P2_Board_Sources.Add(new Point(5, 6));
                        boardDataInstance.P2_Board_Sources.Add(new Point(12, 2));
                        boardDataInstance.P3_Board_Sources.Add(new Point(1, 5));
                        boardDataInstance.P3_Board_Sources.Add(new Point(9, 1));
                        boardDataInstance.P4_Board_Sources.Add(new Point(5, 1));
                        boardDataInstance.P4_Board_Sources.Add(new Point(12, 5));
                        Board.boardIdTable.Add(135, BoardId._15_X_9);
                        break;
                    case 5:
                        boardDataInstance.P1_Board_Sources.Add(new Point(1, 2));
                        boardDataInstance.P1_Board_Sources.Add(new Point(10, 7));
                        boardDataInstance.P2_Board_Sources.Add(new Point(5, 7));
                        boardDataInstance.P2_Board_Sources.Add(new Point(14, 2));
                        boardDataInstance.P3_Board_Sources.Add(new Point(1, 6));
                        boardDataInstance.P3_Board_Sources.Add(new Point(10, 1));
                        boardDataInstance.P4_Board_Sources.Add(new Point(5, 1));
                        boardDataInstance.P4_Board_Sources.Add(new Point(14, 6));
                        Board.boardIdTable.Add(170, BoardId._17_X_10);
                        break;
                    case 6:
                        boardDataInstance.P1_Board_Sources.Add(new Point(2, 2));
                        boardDataInstance.P1_Board_Sources.Add(new Point(7, 8));
                        boardDataInstance.P1_Board_Sources.Add(new Point(12, 5));
                        boardDataInstance.P2_Board_Sources.Add(new Point(5, 5));
                        boardDataInstance.P2_Board_Sources.Add(new Point(10, 8));
                        boardDataInstance.P2_Board_Sources.Add(new Point(15, 2));
                        boardDataInstance.P3_Board_Sources.Add(new Point(2, 7));
                        boardDataInstance.P3_Board_Sources.Add(new Point(7, 1));
                        boardDataInstance.P3_Board_Sources.Add(new Point(12, 4));
                        boardDataInstance.P4_Board_Sources.Add(new Point(5, 4));
                        boardDataInstance.P4_Board_Sources.Add(new Point(10, 1));
                        boardDataInstance.P4_Board_Sources.Add(new Point(15, 7));
                        Board.boardIdTable.Add(209, BoardId._19_X_11);
                        break;
                    case 7:
                        boardDataInstance.P1_Board_Sources.Add(new Point(2, 2));
                        boardDataInstance.P1_Board_Sources.Add(new Point(11, 9));
                        boardDataInstance.P2_Board_Sources.Add(new Point(16, 2));
                        boardDataInstance.P2_Board_Sources.Add(new Point(7, 9));
                        boardDataInstance.P3_Board_Sources.Add(new Point(2, 8));
                        boardDataInstance.P3_Board_Sources.Add(new Point(11, 1));
                        boardDataInstance.P4_Board_Sources.Add(new Point(16, 8));
                        boardDataInstance.P4_Board_Sources.Add(new Point(7, 1));
                        Board.boardIdTable.Add(240, BoardId._20_X_12);
                        break;
                    case 8:
                        boardDataInstance.P1_Board_Sources.Add(new Point(2, 2));
                        boardDataInstance.P1_Board_Sources.Add(new Point(11, 10));
                        boardDataInstance.P1_Board_Sources.Add(new Point(15, 4));
                        boardDataInstance.P2_Board_Sources.Add(new Point(5, 4));
                        boardDataInstance.P2_Board_Sources.Add(new Point(9, 10));
                        boardDataInstance.P2_Board_Sources.Add(new Point(18, 2));
                        boardDataInstance.P3_Board_Sources.Add(new Point(2, 10));
                        boardDataInstance.P3_Board_Sources.Add(new Point(11, 1));
                        boardDataInstance.P3_Board_Sources.Add(new Point(15, 7));
                        boardDataInstance.P4_Board_Sources.Add(new Point(5, 7));
                        boardDataInstance.P4_Board_Sources.Add(new Point(9, 1));
                        boardDataInstance.P4_Board_Sources.Add(new Point(18, 9));
                        Board.boardIdTable.Add(286, BoardId._22_X_13);
                        break;
                    case 9:
                        boardDataInstance.P1_Board_Sources.Add(new Point(3, 3));
                        boardDataInstance.P1_Board_Sources.Add(new Point(14, 11));
                        boardDataInstance.P2_Board_Sources.Add(new Point(19, 3));
                        boardDataInstance.P2_Board_Sources.Add(new Point(8, 11));
                        boardDataInstance.P3_Board_Sources.Add(new Point(3, 9));
                        boardDataInstance.P3_Board_Sources.Add(new Point(14, 1));
                        boardDataInstance.P4_Board_Sources.Add(new Point(19, 9));
                        boardDataInstance.P4_Board_Sources.Add(new Point(8, 1));
                        Board.boardIdTable.Add(336, BoardId._24_X_14);
                        break;
                    case 10:
                        boardDataInstance.P1_Board_Sources.Add(new Point(3, 2));
                        boardDataInstance.P1_Board_Sources.Add(new Point(10, 10));
                        boardDataInstance.P1_Board_Sources.Add(new Point(18, 5));
                        boardDataInstance.P2_Board_Sources.Add(new Point(6, 5));
                        boardDataInstance.P2_Board_Sources.Add(new Point(14, 10));
                        boardDataInstance.P2_Board_Sources.Add(new Point(21, 2));
                        boardDataInstance.P3_Board_Sources.Add(new Point(3, 11));
                        boardDataInstance.P3_Board_Sources.Add(new Point(10, 3));
                        boardDataInstance.P3_Board_Sources.Add(new Point(18, 8));
                        boardDataInstance.P4_Board_Sources.Add(new Point(6, 8));
                        boardDataInstance.P4_Board_Sources.Add(new Point(14, 3));
                        boardDataInstance.P4_Board_Sources.Add(new Point(21, 11));
                        Board.boardIdTable.Add(390, BoardId._26_X_15);
                        break;
                    case 11:
                        boardDataInstance.P1_Board_Sources.Add(new Point(2, 1));
                        boardDataInstance.P1_Board_Sources.Add(new Point(10, 12));
                        boardDataInstance.P1_Board_Sources.Add(new Point(19, 5));
                        boardDataInstance.P2_Board_Sources.Add(new Point(7, 5));
                        boardDataInstance.P2_Board_Sources.Add(new Point(16, 12));
                        boardDataInstance.P2_Board_Sources.Add(new Point(24, 1));
                        boardDataInstance.P3_Board_Sources.Add(new Point(2, 13));
                        boardDataInstance.P3_Board_Sources.Add(new Point(10, 2));
                        boardDataInstance.P3_Board_Sources.Add(new Point(19, 9));
                        boardDataInstance.P4_Board_Sources.Add(new Point(7, 9));
                        boardDataInstance.P4_Board_Sources.Add(new Point(16, 2));
                        boardDataInstance.P4_Board_Sources.Add(new Point(24, 13));
                        Board.boardIdTable.Add(448, BoardId._28_X_16);
                        break;

                }
                // The list index equals the loop counter, which equals the BoardId value
                // registered in boardIdTable above.
                boardData.Add(boardDataInstance);
            }
        }

        public void ResetEnergyBar()
        {
            // Goes through the property setter, so the capsule counts are recomputed, and a refill
            // from below to above 1000 would award the achievement.
            CurrentEnergyBarAmount = InitialEnergyBarAmount;
        }

        /// <summary>
        /// Each call restarts the countdown, so chains keep going only while energizations come
        /// within timeBetweenChains seconds of each other. All thresholds are checked every time,
        /// so reaching 20 also awards the lower tiers.
        /// </summary>
        public void IncrementEnergyChain()
        {
            // A new energization hides any last-chain display left over from the previous chain.
            isShowingLastChain = false;
            energyChain++;
            energyChainCountdown = timeBetweenChains;
            if (energyChain > maxEnergyChain)
                maxEnergyChain = energyChain;

            if (energyChain >= 20)
            {
                AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.EnergyChain20);
            }

            if (energyChain >= 10)
            {
                AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.EnergyChain10);
            }

            if (energyChain >= 5)
            {
                AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.EnergyChain5);
            }
            

        }

        /// <summary>
        /// Initialize board with square dimensions.
        /// </summary>
        /// <param name="dim">Number of tile rows and columns on the board.</param>
        public void Initialize(int dim)
        {
            // Square boards look up boardIdTable with dim × dim, so only square sizes registered
            // there are accepted.
            Initialize(dim, dim);
        }

        /// <summary>
        /// Initialize board with potentially unequal dimensions.
        /// </summary>
        /// <param name="dimX">Number of horizontal tiles on board.</param>
        /// <param name="dimY">Number of vertical tiles on board.</param>
        public void Initialize(int dimX, int dimY)
        {
            // Looks up the board id by tile count (dimX * dimY), so SetBoardData must have run
            // first; an unregistered size throws KeyNotFoundException. Example: 13 x 8 gives 104,
            // which maps to _13_X_8.
            Id = boardIdTable[dimX * dimY];
            // No map node is passed, so the gold and silver amounts come from GlobalSettings
            // without overrides.
            this.Initialize(dimX,dimY,null);
        }

        /// <summary>
        /// Needs the barrier settings already set and, in puzzle mode, a current level in
        /// globalSettings. The steps run in a fixed order: nodes, then edges and tiles, then puzzle
        /// neighbour links, then edge initialization, then sources and energy settings.
        /// </summary>
        public void Initialize(int dimX, int dimY, MapNode mapNode)
        {

            // Stored as floats and compared with the loop indices throughout, for example to spot
            // border nodes.
            boardDimension.X = dimX;
            boardDimension.Y = dimY;

            // Scales sprites relative to a 17-wide board, moving halfway toward the ratio.
            // Example: dimX 10 gives 1 + (1.7 - 1) * 0.5 = 1.35, and dimX 17 gives 1.
            relativeScale = 1 + ((17.0f / dimX) - 1) * 0.5f;
            
            globalSettings = GlobalSettings.GetInstance();
            
            // Spacing between node rows across the safe box. Each dimension must be at least 2, or
            // the divisor is zero.
            rowSize = (int)((ScreenSafe.safeBox.BR.Y - ScreenSafe.safeBox.TL.Y) / (dimY - 1));
            columnSize = (int)((ScreenSafe.safeBox.BR.X - ScreenSafe.safeBox.TL.X) / (dimX - 1));

            // Same spacing kept as a float. rowSize and columnSize above are truncated to whole
            // pixels.
            nodeDistY = (ScreenSafe.safeBox.BR.Y - ScreenSafe.safeBox.TL.Y) / (dimY - 1);
            nodeDistX = (ScreenSafe.safeBox.BR.X - ScreenSafe.safeBox.TL.X) / (dimX - 1);
            

            // The cursor and tile count start over for the new layout.
            rowPos = 0;
            columnPos = 0;
            numTiles = 0;


            // Both arrays are indexed [column, row].
            tiles = new Tile[dimX, dimY];
            nodes = new Node[dimX, dimY];

            // The offset is multiplied again every time Initialize runs on this instance, so it
            // compounds across re-initialization. Starting from 0 it stays 0.
            safeNodeOffsetValue *= relativeScale;


            int offsetValue;

            // Short loop indices; the outer loop is the column, so nodes are created and listed
            // column by column.
            short i, j;
            for (i = 0; i < dimX; i++)
            {
                for (j = 0; j < dimY; j++)
                {
                    offsetValue = rand.Next() % 3;
                    
                    // Overwrites the random value just drawn, so nodes are never jittered. The
                    // rand.Next call still advances the shared generator.
                    offsetValue = 0;
                    // Border nodes that are not corners become enemy nodes, where spiders and
                    // slugs spawn.
                    if (((i == 0 || i == (boardDimension.X - 1)) && (j != 0 && j != (boardDimension.Y - 1))) ||
                        ((j == 0 || j == (boardDimension.Y - 1)) && (i != 0 && i != (boardDimension.X - 1))))
                    {
                        // Enemy nodes sit at grid position times spacing; offsetValue is 0 here,
                        // so the offset terms add nothing.
                        nodes[i, j] = new EnemyNode(this, new Vector2(i, j), new Vector2(i * nodeDistX + offsetValue * 2, j * nodeDistY + offsetValue * 2), Color.Red, i, j);
                        enemyNodes.Add(nodes[i, j]);
                    }
                    else if ((i == 0 || i == (boardDimension.X - 1)) && (j == 0 || j == (boardDimension.Y - 1)))
                    {
                        // Corner nodes become SafeNodes: DontTouchDiagonal is the screen position
                        // of the diagonal inner neighbour, and top corners also get a BarrierPos.Y
                        // of 3.
                        Vector2 DontTouchDiagonal = Vector2.Zero;
                        Vector2 BarrierPos = Vector2.Zero;
                        Vector2 TileOffset = Vector2.Zero;

                        // Corner number passed to the SafeNode: 0 top-left, 1 bottom-left, 2
                        // top-right, 3 bottom-right, the same labels as the cornerIndex cases in
                        // DrawSafeNodeTile.
                        int seed = -1;
                        // Without braces, the else-if below belongs to the inner if, so it tests
                        // only j.
                        if (i == 0)                        
                            if (j == 0)
                            {
                                DontTouchDiagonal = new Vector2((i + 1) * nodeDistX + offsetValue * 2, (j + 1) * nodeDistY + offsetValue * 2);
                                BarrierPos.Y = 3f;
                                seed = 0;
                            }
                            else if (j == dimY - 1)
                            {
                                DontTouchDiagonal = new Vector2((i + 1) * nodeDistX + offsetValue * 2, (j - 1) * nodeDistY + offsetValue * 2);
                                seed = 1;
                            }

                        if (i == dimX - 1)
                            if (j == 0)
                            {
                                DontTouchDiagonal = new Vector2((i - 1) * nodeDistX + offsetValue * 2, (j + 1) * nodeDistY + offsetValue * 2);
                                BarrierPos.Y = 3f;
                                seed = 2;
                            }
                            else if (j == dimY - 1)
                            {
                                DontTouchDiagonal = new Vector2((i - 1) * nodeDistX + offsetValue * 2, (j - 1) * nodeDistY + offsetValue * 2);
                                seed = 3;
                            }
                        // Safe nodes use the plain grid position with no offset terms.
                        nodes[i, j] = new SafeNode(this, new Vector2(i, j), new Vector2(i * nodeDistX, j * nodeDistY), DontTouchDiagonal, BarrierPos, TileOffset, Color.Blue, seed, i, j);
                        safeNodes.Add(nodes[i, j]);
                    }
                    else
                        nodes[i, j] = new Node(this, new Vector2(i, j), new Vector2(i * nodeDistX + offsetValue * 2, j * nodeDistY + offsetValue * 2), Color.BlueViolet, i, j);

                    // Each node is initialized right after it is made, before any edge exists.
                    nodes[i, j].Initialize();
                }
            }
			
          // Every edge gets a unique, increasing index, and getEdge(int) finds edges by it. The
          // safe edges added after the loop continue the same sequence.
          short edgeIndex = 0;

          bool doDiag = false;

          // The barrier sits at half the dimension rounded down: dimX 9 gives column 4 and dimY 7
          // gives row 3.
          barrierIndexHorz = (short)(dimX/2);
          barrierIndexVert = (short)(dimY/2);

          // With LeftOrTop bias, an even dimension moves the barrier one step left or up of the centre.
          // Example: dimX 10 moves barrierIndexHorz from 5 to 4, while dimX 9 stays at 4.
          if(BoardBarrierSideBias == BoardBarrierSideBias.LeftOrTop)
          {
            // IEEERemainder(d, 2) is 0 exactly when d is even.
            if(Math.IEEERemainder(dimX,2) == 0)
              barrierIndexHorz--;
            if(Math.IEEERemainder(dimY,2) == 0)
              barrierIndexVert--;


          }


          // doDiag is true whenever the level has a barrier layout.
          if (BoardBarrierLayout != BoardBarrierLayoutEnum.None)
          {
              doDiag = true;
          }



            // Both loops stop one short of each dimension, so each node links only to its right
            // and lower neighbours and no edge is created twice.
            for (int y = 0; y < dimY - 1; y++)
                for (int x = 0; x < dimX - 1; x++)
                {
                    #region Horizontal edge
                    // y is always below dimY - 1 here, so only the y != 0 part of the test has any
                    // effect: the top border row gets no horizontal edges.
                    if (y != 0 && y != (dimY - 1))
                    {
                        // Horizontal edges touching the left or right border column are enemy
                        // edges.
                        if (x == 0 || x == (dimX - 2))
                            edges.Add(new EnemyEdge(nodes[x, y], nodes[x + 1, y], edgeIndex++));
                        else
                        {
                            // A barrier edge replaces a normal edge only on row barrierIndexVert,
                            // and only when the layout is Horiz.
                            if (!doDiag || BoardBarrierLayout != BoardBarrierLayoutEnum.Horiz || y != barrierIndexVert)
                            {
                                edges.Add(new Edge(nodes[x, y], nodes[x + 1, y], edgeIndex++));
                            }
                            else
                            {
                                BarrierEdge edge = new BarrierEdge(nodes[x, y], nodes[x + 1, y], edgeIndex++);
                                barrierEdges.Add(edge);
                                edges.Add(edge);
                            }
                        }
                    }
                    #endregion

                    #region Vertical edge
                    // x is always below dimX - 1 here, so only x != 0 matters and the left border
                    // column gets no vertical edges. On a 10 × 6 board, vertical edges from rows 0
                    // and 4 become enemy edges.
                    if (x != 0 && x != (dimX - 1))
                    {
                        // Vertical edges touching the top or bottom border row are enemy edges.
                        if (y == 0 || y == (dimY - 2))
                            edges.Add(new EnemyEdge(nodes[x, y], nodes[x, y + 1], edgeIndex++));
                        else
                        {
                            // A barrier edge replaces a normal vertical edge only in column
                            // barrierIndexHorz, and only when the layout is Vert.
                            if (!doDiag || BoardBarrierLayout != BoardBarrierLayoutEnum.Vert || x != barrierIndexHorz)
                            {
                                edges.Add(new Edge(nodes[x, y], nodes[x, y + 1], edgeIndex++));
                            }
                            else
                            {
                                BarrierEdge edge = new BarrierEdge(nodes[x, y], nodes[x, y + 1], edgeIndex++);
                                barrierEdges.Add(edge);
                                edges.Add(edge);
                            }
                        }
                    }
                    #endregion

                    #region Tile
                    if(GlobalSettings.gameMode == GameMode.Territory)
                    {
                        // Tiles sit in the interior only. Each one is anchored at node (x,y) and
                        // spans to (x+1,y+1). Skipping x == dimX-2 and y == dimY-2 leaves a border
                        // ring of tiles out.
                        if (x != 0 && x != (dimX - 2) && y != 0 && y != (dimY - 2))
                        {
                            // The tile is anchored at (x, y) and given the diagonal node (x+1,
                            // y+1), then initialized before its board position is set.
                            nodes[x, y].createTerritoryTile(nodes[x + 1, y + 1],this);
                            nodes[x, y].territoryTile.Initialize();
                            numTiles++;
                        nodes[x, y].territoryTile.boardPosition = new Vector2(x, y);
                        }
                    }
                    else if (GlobalSettings.gameMode == GameMode.Puzzle)
                    {
                        // Same interior rule as territory tiles: a 10 × 6 board gets puzzle tiles
                        // at x 1 to 7 and y 1 to 3, 21 in all.
                        if (x != 0 && x != (dimX - 2) && y != 0 && y != (dimY - 2))
                        {
                            // A second roll for any piece above 1 skews the random layout toward
                            // pieces 0 and 1.
                            int puzzlePiece = rand.Next() % PuzzleTile.numTileTypes;
                            if (puzzlePiece > 1)
                                puzzlePiece = rand.Next() % PuzzleTile.numTileTypes;
                            // The orientation is drawn modulo numTileTypes, not modulo 4.
                            int orientation = rand.Next() % PuzzleTile.numTileTypes;
                            // Piece and orientation go to createPuzzleTile; authored levels
                            // overwrite them later through updateLevelTiles.
                            nodes[x, y].createPuzzleTile(nodes[x + 1, y + 1],this, puzzlePiece, orientation);
                            nodes[x, y].puzzleTile.Initialize();
                        nodes[x, y].puzzleTile.boardPosition = new Vector2(x, y);
                            numTiles++;
                        }
                    }
                    #endregion
                }

            // Each safe edge joins a corner safe node to its diagonal inner neighbour.
            safeEdges.Add(new SafeEdge(nodes[0, 0], nodes[1, 1], edgeIndex++));
            safeEdges.Add(new SafeEdge(nodes[dimX - 1, 0], nodes[dimX - 2, 1], edgeIndex++));
            safeEdges.Add(new SafeEdge(nodes[0, dimY - 1], nodes[1, dimY - 2], edgeIndex++));
            safeEdges.Add(new SafeEdge(nodes[dimX - 1, dimY - 1], nodes[dimX - 2, dimY - 2], edgeIndex++));

            if (GlobalSettings.gameMode == GameMode.Puzzle)
            {
                // Tile positions run from 1 to dim-3 on each axis. The outer loop is y (i2) and
                // the inner loop is x (j2).
                for (int i2 = 1; i2 < dimY - 2; i2++)
                {
                    for (int j2 = 1; j2 < dimX - 2; j2++)
                    {
                        // Node (j2, i2), so j2 is the column and i2 the row.
                        Node node = getNode(new Vector2(j2, i2));
                        if (node.puzzleTile != null)
                        {
                            // Default right neighbour. At j2 == dimX-3 this falls on a column with
                            // no tile, so the link is skipped unless wrapAround is on.
                            Node neighBorNode = getNode(node.boardPosition + new Vector2(node.puzzleTile.dimension, 0));
                            if (GlobalSettings.wrapAround)
                            {
                                Vector2 wrapAroundPos = new Vector2();
                                wrapAroundPos.Y = i2;
                                // On the last tile column, wrapping links to column 1 of the same
                                // row. WrapNeighborX is set both ways, and the pair is also joined
                                // as right and left neighbours below.
                                if (j2 == dimX - 3)
                                {
                                    wrapAroundPos.X = 1;
                                    neighBorNode = getNode(wrapAroundPos);
                                    if (neighBorNode.puzzleTile != null)
                                    {
                                        neighBorNode.puzzleTile.WrapNeighborX = node.puzzleTile;
                                        node.puzzleTile.WrapNeighborX = neighBorNode.puzzleTile;
                                    }
                                }
                                else
                                {
                                    // Away from the last column, the wrap case looks up the same
                                    // right-hand step as the default.
                                    wrapAroundPos.X = j2 + node.puzzleTile.dimension;
                                    neighBorNode = getNode(wrapAroundPos);
                                }
                            }

                            // Without wrapAround, the last column gets no right-hand link.
                            if (j2 != dimX - 3 || GlobalSettings.wrapAround)
                            {
                                if (neighBorNode.puzzleTile != null)
                                {
                                    // The neighbours array slots are indexed 0 up, 1 right, 2
                                    // down, 3 left. Each link is set in both directions.
                                    node.puzzleTile.neighbors[1] = neighBorNode.puzzleTile;
                                    neighBorNode.puzzleTile.neighbors[3] = node.puzzleTile;
                                }
                            }

                            // Same pattern downward: the default is one tile dimension down, the
                            // last row is skipped unless wrapAround links it to row 1.
                            neighBorNode = getNode(node.boardPosition + new Vector2(0, node.puzzleTile.dimension));
                            if (GlobalSettings.wrapAround)
                            {
                                Vector2 wrapAroundPos = Vector2.Zero;
                                wrapAroundPos.X = j2;
                                // On the last tile row, wrapping links to row 1 of the same
                                // column, both through WrapNeighborY and through the down/up
                                // neighbour slots.
                                if (i2 == dimY - 3)
                                {
                                    wrapAroundPos.Y = 1;
                                    neighBorNode = getNode(wrapAroundPos);
                                    if (neighBorNode.puzzleTile != null)
                                    {
                                        neighBorNode.puzzleTile.WrapNeighborY = node.puzzleTile;
                                        node.puzzleTile.WrapNeighborY = neighBorNode.puzzleTile;
                                    }
                                }
                                else
                                {
                                    wrapAroundPos.Y = i2 + node.puzzleTile.dimension;
                                    neighBorNode = getNode(wrapAroundPos);
                                }
                            }

                            if (i2 != dimY - 3 || GlobalSettings.wrapAround)
                            {
                                if (neighBorNode.puzzleTile != null)
                                {
                                    node.puzzleTile.neighbors[2] = neighBorNode.puzzleTile;
                                    neighBorNode.puzzleTile.neighbors[0] = node.puzzleTile;
                                }
                            }
                        }
                    }
                }
            }

            // Search lines, edges and safe edges are initialized only once the whole grid and its
            // tiles are in place.
            foreach (SearchLine searchLine in searchLines)
                searchLine.Initialize();
            foreach (Edge edge in edges)
                edge.Initialize();
            foreach (SafeEdge safeEdge in safeEdges)
                safeEdge.Initialize();

            // Levels with an authored description load their tiles, spiders and start tiles.
            // Otherwise spiders are random and the single source is tile (1,1).
            if (GlobalSettings.gameMode == GameMode.Puzzle && globalSettings.getCurrentLevel(GameMode.Puzzle).usePuzzleDescrip && !globalSettings.useRandomLevels)
            {
                // Tile data from the level description overwrites the random pieces placed above.
                updateLevelTiles(globalSettings.getCurrentLevel(GameMode.Puzzle));
                spawnLevelSpiders();
                energyStartTiles = globalSettings.energyStartTiles;
            // Level bonuses are reset for each new board.
            globalSettings.getCurrentLevel(GameMode.Puzzle).ResetBonuses();
        }
        else
        {
            // Spawns up to half the enemy nodes, scaled by percentSpiders. The division by 2 is
            // done in integers before the scaling.
            spawnSpiders((int)((float)(enemyNodes.Count / 2) * GlobalSettings.percentSpiders), GlobalSettings.energySpiderCount, GlobalSettings.indestructableSpiderCount);
            // addEnergyTile ignores a null tile, so this adds nothing on a board where node (1,1)
            // has no puzzle tile.
            addEnergyTile(nodes[1, 1].puzzleTile);           
        }

        if (GlobalSettings.gameMode == GameMode.Puzzle)
        {
            if (energyStartTiles.Count > 0)
            {
                int count = 0;
                // Only the last start tile subscribes to SourceInitalizedEvent, and the
                // initializing animation is started once, so SourcesInitializedEvent fires once
                // per board rather than once per source.
                foreach (Vector2 energyStartTile in energyStartTiles)
                {
                    // Every start tile becomes a source through addEnergyTile, which also puts it
                    // in the initializing-source state and drops duplicates.
                    addEnergyTile(nodes[(int)energyStartTile.X, (int)energyStartTile.Y].puzzleTile);
                    count++;
                    if (count == energyStartTiles.Count)
                    {
                        // The shared initializing animation is given SourceInitalized and
                        // SourceInitalizeKeyFrameHit as callbacks; the key-frame one starts energy
                        // flowing and the source fade-in.
                        PuzzleTile.PuzzleTileInitalizingSource.PlayOnce(SourceInitalized, null, SourceInitalizeKeyFrameHit, null, 0, 0);
                        nodes[(int)energyStartTile.X, (int)energyStartTile.Y].puzzleTile.SourceInitalizedEvent += new EventHandler(puzzleTile_SourceInitalizedEvent);
                    }

                }
				
                    // A value of 1 keeps tiles fully lit at the start when there are sources. A
                    // value of 0 fades them out and strips the source flag in DrawPuzzleTile.
                    relativeDepthTimer = 1;
            }
            else
                    relativeDepthTimer = 0;


                // Puzzle mode replaces the default 900 starting energy with the global setting
                // before the bar is refilled.
                initialEnergyBarAmount = GlobalSettings.initialEnergyBarAmount;

                // These setters also derive goldNumber and silverNumber. Map node overrides apply
                // only when they are positive.
                GoldenEnergyAmount = GlobalSettings.goldenEnergy;
                SilverEnergyAmount = GlobalSettings.silverEnergy;
                if (mapNode != null)
                {
                    if (mapNode.goldenEnergyOverride > 0)
                        GoldenEnergyAmount = mapNode.goldenEnergyOverride;
                    if (mapNode.silverEnergyOverride > 0)
                        SilverEnergyAmount = mapNode.silverEnergyOverride;
                }
                // Refilled last, once the starting amount and medal thresholds are final.
                ResetEnergyBar();
		}
		
		
		if (GlobalSettings.gameMode == GameMode.Territory)
		{
			// One slot per possible player, indexed by the creature number of a tile's owner.
			territoryCount = new short[GlobalSettings.maxPlayers];
			territoryPlaces = new short[GlobalSettings.maxPlayers];
			for (short i2 = 0; i2 < GlobalSettings.maxPlayers; i2++)
			{
				// Places start in player order, 0..n-1, until updateTerritoryPlaces ranks them.
				territoryPlaces[i2] = i2;
			}
            territoryGroups.Clear();
		}

		Node resultNode = getNode(Vector2.Zero);
        }


        /// <summary>
        /// Unsubscribes itself so the board-level event fires only once per source tile.
        /// </summary>
        private void puzzleTile_SourceInitalizedEvent(object sender, EventArgs e)
        {
            // The sender must be the PuzzleTile that raised the event; any other type makes the
            // cast throw.
            PuzzleTile tile = (PuzzleTile)sender;
            tile.SourceInitalizedEvent -= new EventHandler(puzzleTile_SourceInitalizedEvent);
            this.SourceInitalized();
        }

        private void SourceInitalized()
        {
            // Raised with null EventArgs, so handlers must not read e.
            if (this.SourcesInitializedEvent != null)
                this.SourcesInitializedEvent(this, null);
        }

        /// <summary>
        /// At the key frame of the source start animation, energy starts to flow and the source
        /// fade-in timer is reset.
        /// </summary>
        private void SourceInitalizeKeyFrameHit(int KeyFrameIndex, float animationScale)
        {
            TryStartEnergyFlow();
            enableSourceFadeIn = true;
            this.sourceFadeInTimer = this.sourceFadeInLength;
        }

        /// <summary>
        /// The tile events are static, so every handler added here must be removed with
        /// RemoveEventHandlers, or an old board keeps receiving events. Removing a new delegate
        /// works because delegates compare by target and method.
        /// </summary>
        public void AddEventHandlers()
        {
            Tile.TileEnergizedEvent += new TileEnergized(this.OnTileEnergize);
            Tile.TileDeEnergizedEvent += new EventHandler(this.OnTileDeEnergize);
            Tile.TileRotateCompletedEvent += new TileRotateCompleteHandler(this.OnTileRotateCompleted);
        }
        public void RemoveEventHandlers()
        {
            Tile.TileEnergizedEvent -= new TileEnergized(this.OnTileEnergize);
            Tile.TileDeEnergizedEvent -= new EventHandler(this.OnTileDeEnergize);
            Tile.TileRotateCompletedEvent -= new TileRotateCompleteHandler(this.OnTileRotateCompleted);
        }


        public void OnTileEnergize(object sender, EventArgs e)
        {
            // The cast throws if the sender is not a PuzzleTile.
            PuzzleTile puzzleTile = (PuzzleTile)sender;

            // Wrap checks run only while the game screen is active and wormGame.inPost is false.
            if (((GameScreen)this.wormGame).IsScreenActive && !this.wormGame.inPost && GlobalSettings.wrapAround)
                    this.CheckWrapping(puzzleTile);

            // Runs on every energize and de-energize, so the animation speed keeps tracking the
            // share of infected tiles.
            this.UpdateInfectionPulseSpeed();
        }

        public void OnTileDeEnergize(object sender, EventArgs e)
        {
            this.UpdateInfectionPulseSpeed();
        }


        public void OnTileRotateCompleted(object sender, EventArgs e)
        {
            if (((GameScreen)this.wormGame).IsScreenActive && !this.wormGame.inPost && GlobalSettings.wrapAround)
            {
                PuzzleTile puzzleTile = (PuzzleTile)sender;
                this.CheckWrapping(puzzleTile);
            }
        }

      
        /// <summary>
        /// One flag per board edge, filled by CheckWrapping, which clears all four first.
        /// </summary>
        bool[] WrapDirection = new bool[4];
        /// <summary>
        /// Records which board edges this tile's energy wraps across: 0 up, 1 down, 2 left, 3
        /// right. A wrap counts only if the tile is energized, faces the edge, and is shallower
        /// than the opposite tile or that tile is still at depth 0.
        /// </summary>
        public void CheckWrapping(PuzzleTile currentTile)
        {
            WrapDirection[0] = false;
            WrapDirection[1] = false;
            WrapDirection[2] = false;
            WrapDirection[3] = false;

            Node wrapAroundNode;

            // Vertical Wrapping
            if (currentTile.boardPosition.Y == 1)
            {
                // Top tile row (row 1) wraps to the tile in the same column at row dimY - 3, the
                // last tile row.
                wrapAroundNode = getNode(new Vector2(currentTile.boardPosition.X, boardDimension.Y - 3));
                if (currentTile.energized && currentTile.neighborConnections.Contains(TileDirection.Up))
                {
                    if (currentTile.energyDepth < wrapAroundNode.puzzleTile.energyDepth || wrapAroundNode.puzzleTile.energyDepth == 0)
                    {
                        GameAudio.PlaySFX(SFXtracks.EnergyWrap);
                        WrapDirection[0] = true;
                    }
                    else
                        WrapDirection[0] = false;
                }
                else
                    WrapDirection[0] = false;
            }
            else if (currentTile.boardPosition.Y == boardDimension.Y - 3)
            {
                // Bottom tile row wraps back to row 1 of the same column.
                wrapAroundNode = getNode(new Vector2(currentTile.boardPosition.X, 1));
                if (currentTile.energized && currentTile.neighborConnections.Contains(TileDirection.Down))
                {
                    if (currentTile.energyDepth < wrapAroundNode.puzzleTile.energyDepth || wrapAroundNode.puzzleTile.energyDepth == 0)
                    {
                        GameAudio.PlaySFX(SFXtracks.EnergyWrap);
                        WrapDirection[1] = true;
                    }
                    else
                        WrapDirection[1] = false;
                }
                else
                    WrapDirection[1] = false;
            }

            // Horizontal wrapping
            if (currentTile.boardPosition.X == 1)
            {
                // Left tile column wraps to column dimX - 3 in the same row.
                wrapAroundNode = getNode(new Vector2(boardDimension.X - 3, currentTile.boardPosition.Y));
                if (currentTile.energized && currentTile.neighborConnections.Contains(TileDirection.Left))
                {
                    if (currentTile.energyDepth < wrapAroundNode.puzzleTile.energyDepth || wrapAroundNode.puzzleTile.energyDepth == 0)
                    {
                        GameAudio.PlaySFX(SFXtracks.EnergyWrap);
                        WrapDirection[2] = true;
                        // Returns early, so a left wrap leaves WrapDirection[2] set and the
                        // right-column branch cannot run. A failed depth test here also leaves the
                        // flag unchanged.
                        return;
                    }
                }
                else
                    WrapDirection[2] = false;
            }
            else if (currentTile.boardPosition.X == boardDimension.X - 3)
            {
                // Right tile column wraps back to column 1 in the same row.
                wrapAroundNode = getNode(new Vector2(1, currentTile.boardPosition.Y));
                if (currentTile.energized && currentTile.neighborConnections.Contains(TileDirection.Right))
                {
                    if (currentTile.energyDepth < wrapAroundNode.puzzleTile.energyDepth || wrapAroundNode.puzzleTile.energyDepth == 0)
                    {
                        GameAudio.PlaySFX(SFXtracks.EnergyWrap);
                        WrapDirection[3] = true;
                    }
                    else
                        WrapDirection[3] = false;
                }
                else
                    WrapDirection[3] = false;
            }
        }

        #region Board Reset
        /// <summary>
        /// Refills the energy bar and reinitializes every node and edge in place without rebuilding
        /// the grid; safe edges and spiders are left as they are.
        /// </summary>
        public void Reset()
        {
            this.killTileEnergized = false;
            this.energyBarDepleted = false;
            ResetEnergyBar();

            foreach (Node node in nodes)
            {
                node.Initialize();
            }
            foreach (Edge edge in edges)
                edge.Initialize();
        }

        #endregion Board Reset

        /// <summary>
        /// The first call for a player records both their current and starting region. Later calls
        /// move the player and check for region changes, for barrier-swap achievements.
        /// </summary>
        public void RegisterPlayerStartingRegion(int playerIndex, int SafeNodeTileIndex)
        {
            // Keyed on the current-region dictionary, so both dictionaries gain the player
            // together on the first call.
            if (!playerCurrentRegionDict.ContainsKey(playerIndex))
            {
                this.playerCurrentRegionDict.Add(playerIndex, SafeNodeTileIndex);
                // The starting region is read after the current index is stored, so
                // GetRegionByPlayerIndex can find the player.
                this.playerStartingRegionDict.Add(playerIndex, GetRegionByPlayerIndex(playerIndex));
                return;
            }
            else
            {//so we dont have to wait to walk from the node till we are arrive into a new region
                // The old region is read before the index is replaced, so a crossing shows up
                // within this call.
                int lastRegion = GetRegionByPlayerIndex(playerIndex);
                this.playerCurrentRegionDict[playerIndex] = SafeNodeTileIndex;
                int currRegion = GetRegionByPlayerIndex(playerIndex);
                if (lastRegion != currRegion)
                {
                    AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.SoftBarrierSwap);
                }

                // The scan over all players is skipped once the full swap has been earned.
                if (!AchievementManagement.HasEarnedAchievement(AchievementManagement.AchievementTypeEnum.FullOnBarrierSwap))
                {
                    bool HasFullSwapped = true;
                    foreach (int key in this.playerStartingRegionDict.Keys)
                    {
                        // The full swap is awarded only when every registered player's region
                        // differs from their starting one.
                        if (this.playerStartingRegionDict[key] == GetRegionByPlayerIndex(key))
                        {
                            HasFullSwapped = false;
                            break;
                        }
                    }

                    if (HasFullSwapped)
                    {
                        
                        AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.FullOnBarrierSwap);
                    }
                }

            }

        }

        /// <summary>
        /// Returns 0 or 1 for the side of the barrier line, -1 for on the line, and -10 when there
        /// is no Horiz or Vert layout.
        /// </summary>
        public int GetRegionByPosition(Vector2 BoardPosition)
        {
            // Example: Horiz with barrierIndexVert 3 gives 0 for row 2, -1 for row 3 and 1 for row
            // 4.
            switch (this.BoardBarrierLayout)
            {
                case BoardBarrierLayoutEnum.Horiz:
                    if (BoardPosition.Y < barrierIndexVert)
                        return 0;
                    else if (BoardPosition.Y > barrierIndexVert)
                        return 1;
                    return -1;
                case BoardBarrierLayoutEnum.Vert:
                    if (BoardPosition.X < barrierIndexHorz)
                        return 0;
                    else if (BoardPosition.X > barrierIndexHorz)
                        return 1;
                    return -1;
                default:
                    return -10;
            }

        }

        /// <summary>
        /// Maps a safe node tile index to a region. For Horiz, indices 0 and 2 are one side; for
        /// Vert, 0 and 1 are. This matches corner seeds 0 top-left, 1 bottom-left, 2 top-right. It
        /// throws if the player was never registered.
        /// </summary>
        public int GetRegionByPlayerIndex(int PlayerIndex)
        {
         
            switch (this.BoardBarrierLayout)
            {
                case BoardBarrierLayoutEnum.Horiz:
                    if (playerCurrentRegionDict[PlayerIndex] == 0 || playerCurrentRegionDict[PlayerIndex] == 2)
                        return 0;
                    else
                        return 1;
                case BoardBarrierLayoutEnum.Vert:
                    if (playerCurrentRegionDict[PlayerIndex] == 0 || playerCurrentRegionDict[PlayerIndex] == 1)
                        return 0;
                    else
                        return 1;
                default:
                    return -10;
            }

        }

        public void ActivateBarrier(PlayerIndex playerIndex)
        {
            // A board without barrier edges does nothing, not even vibrate.
            if (this.barrierEdges != null && barrierEdges.Count > 0)
            {
                foreach (BarrierEdge barrier in barrierEdges)
                {
                    barrier.ActivateEdgeTransition();
                }

                InputState.GetInstance().FireVibration(playerIndex,1.0f,.3f);
            }

        }

        /// <summary>
        /// Each call steps the cursor back one: goUp changes columnPos and goLeft changes rowPos.
        /// </summary>
        public void goUp()
        {
            columnPos--;
        }

        public void goLeft()
        {
            rowPos--;
        }

        /// <summary>
        /// Converts the cursor to pixels: rowPos 2 with rowSize 80 gives 160.
        /// </summary>
        public int getRowPosition()
        {
            return rowPos * rowSize;
        }

        public int getColumnPosition()
        {
            return columnPos * columnSize;
        }

        /// <summary>
        /// Load Graphics Content
        /// </summary>
        /// <param name="content">The ContentManger that has all the Resources loaded.</param>
        /// <param name="graphics">Pass in GraphicsDevice graphics = game.GraphicsDevice; as the second
        /// argument when calling the method.</param>
        public void LGC(ContentManager content, GraphicsDevice graphics)
        {
            // Loads the shared content of each tile, node and edge class, then the board's own
            // breathing effect, and stores the graphics device in the graphics field.
            TerritoryTile.LGC(content, graphics);
            PuzzleTile.LGC(content,graphics);
            SafeNodeTile.LGC(content, graphics);
            Node.LGC(content,graphics);
            Edge.LGC(content, graphics);

            this.graphics = graphics;
            SpotLight.LGC(content, graphics);

            breathingEffect = content.Load<Effect>("effects/breathing");
        }

        public void PostInit()
        {
            // Calls PostInit on each edge in list order; safe edges are not included.
            foreach (Edge edge in edges)
                edge.PostInit();
        }


        public void Update(GameTime gameTime)
        {
            Board instance = this;
            // Total game seconds, stored each frame.
            time = gameTime.TotalGameTime.TotalSeconds; 
            // Milliseconds is the whole-millisecond part of the elapsed span, so a 16.7 ms frame
            // adds 16.
            instance.energyTimer += gameTime.ElapsedGameTime.Milliseconds;


            puzzlePulseTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
            // The pulse timer is static and shared by all boards. energyPulseActivate resets it
            // only if there is at least one source tile.
            if (GlobalSettings.gameMode == GameMode.Puzzle && puzzlePulseTimer > 3)
                energyPulseActivate();


            // energyTimer is counted in milliseconds, so the shared energy frame advances about
            // every 20 ms and wraps at numEnergyAnimationFrames.
            if (energyTimer > energyInterval)
            {
                currentEnergyFrame++;
                if (currentEnergyFrame >= PuzzleTile.numEnergyAnimationFrames)
                {
                    currentEnergyFrame = 0;
                }
                energyTimer = 0;
            }


            // When the countdown runs out, a chain of 2 or more stays on show for
            // showlastChainDuration, and then the chain resets to 0.
            if (energyChainCountdown > 0)
            {
                // Counts down only while a chain is live; reaching zero ends the chain.
                energyChainCountdown -= (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (energyChainCountdown <= 0)
                {

                    // Only chains of 2 or more are shown after they end.
                    if (energyChain >= 2)
                    {
                        isShowingLastChain = true;
                        showlastChainTimer = showlastChainDuration;
                    }
                    else
                    {
                        isShowingLastChain = false;
                    }
                    energyChain = 0;
                    energyChainCountdown = 0;



                }
            }

            if (isShowingLastChain)
            {
                showlastChainTimer -= gameTime.ElapsedGameTime.TotalSeconds;

                if (showlastChainTimer <= 0)
                {
                    isShowingLastChain = false;
                }
            }


            // Edges update before nodes, and the victory check runs after both.
            foreach (Edge edge in edges)
                edge.Update(gameTime);

            foreach (Node node in nodes)
            {
                node.Update(gameTime);
            }


            // The shared mystery animation advances once per board update.
            PuzzleTile.mysteryAnimation.Update(gameTime);

            wormGame.checkVictoryCondition();

            #region TO SHOW RELATIVEDEPTH
            // While the flag is set, counts down once from the value set by walkEnergy, clears
            // every tile's energy at zero, and then stays at 0.
            if (GlobalSettings.onetimePulse && relativeDepthTimer > -10.0f)
            {
                relativeDepthTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (relativeDepthTimer <= 0)
                {
                    relativeDepthTimer = 0;
                    clearEnergy(true);
                }
            }
            #endregion
            if (GlobalSettings.gameMode == GameMode.Territory)
            {
                // Territory animations advance only when both shared sprites are loaded.
                if (TerritoryTile.TerritoryTileAnimSpriteEnergized != null && TerritoryTile.TerritoryTileAnimSpriteSource != null)
                {
                    TerritoryTile.TerritoryTileAnimSpriteEnergized.Update(gameTime);
                    TerritoryTile.TerritoryTileAnimSpriteSource.Update(gameTime);
                }
            }
            if (GlobalSettings.gameMode == GameMode.Puzzle)
            {
                // Each shared puzzle sprite advances once here, so every tile drawing it shows the
                // same frame.
                if(PuzzleTile.PuzzleTileSourceCenter !=null)
                    PuzzleTile.PuzzleTileSourceCenter.Update(gameTime);

                if(PuzzleTile.PuzzleTileInitalizingSource != null)
                    PuzzleTile.PuzzleTileInitalizingSource.Update(gameTime);

                // The red-tile burst advances only while it is playing.
                if (PuzzleTile.PuzzleTimeKillerTileBurst != null && PuzzleTile.PuzzleTimeKillerTileBurst.playing)
                    PuzzleTile.PuzzleTimeKillerTileBurst.Update(gameTime);

                if (GlobalSettings.wrapAround)
                {
                    PuzzleTile.PuzzleTileInfectedWrap.Update(gameTime);
                    PuzzleTile.PuzzleTileInfectedWrapReverse.Update(gameTime);
                }

                if (this.energyBurst)
                    SharedTextureContent.infectionBurstAnimation.Update(gameTime);

                #region Game Start Animation Update
                // Counts down to 0 and is held there; DrawPuzzleTile turns it into the
                // initializing overlay alpha.
                if (this.sourceTileInfectionFadeInTimer > 0)
                    this.sourceTileInfectionFadeInTimer -= gameTime.ElapsedGameTime.TotalSeconds;
                else
                    this.sourceTileInfectionFadeInTimer = 0;

                if (this.enableSourceFadeIn)
                {
                    this.sourceFadeInTimer -= gameTime.ElapsedGameTime.TotalSeconds;
                    if (this.sourceFadeInTimer <= 0)
                    {
                        this.enableSourceFadeIn = false;
                    }
                }
                #endregion Game Start Animation Update

            }

            // After a source is neutralized, the game ends once redTileInitiatedEndGameDelay
            // seconds have passed. SetGameOver is then called again on every later frame.
            if (sourceTileNeutralized)
            {
                this.redTileInitiatedEndGameTimer += gameTime.ElapsedGameTime.TotalSeconds;
                if (this.redTileInitiatedEndGameTimer >= this.redTileInitiatedEndGameDelay)
                {
                    this.wormGame.SetGameOver("Red Tile Hit");
                }
            }

        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            destrect = new Rectangle();
            destrect.X = 50;
            destrect.Y = 50;
            destrect.Width = 100;
            destrect.Height = 100;

            texrect = new Rectangle();
            texrect.X = 50;
            texrect.Y = 50;
            texrect.Width = 100;
            texrect.Height = 100;

            // Nothing is drawn before Initialize has allocated the arrays.
            if (tiles != null)
            {
                

                if (nodes != null)
                {
                    DrawNodes(gameTime, spriteBatch);
                }


                if(edges !=null)
                {
                    #region Draw Edges
                    foreach (Edge edge in edges)
                    {
                        // Only enabled edges with a texture are drawn.
                        if (edge != null && edge.texture != null && edge.enabled)
                        {
                            edge.Draw(gameTime, spriteBatch);
                        }
                    }
                    #endregion Draw Edges

                    // Safe node fading runs inside Draw, so fade speed depends on frame rate.
                    // Occupied nodes fade their token in by 10 a step up to 255, and brighten
                    // their safe edges.
                    foreach (SafeNode safeNode in safeNodes)
                    {
                        if (safeNode.isOccupied())
                        {
                            // Occupied corners turn on at once; their token alpha then climbs by
                            // 10 per draw.
                            safeNode.safeNodeTile.isTurnedOn = true;
                            if (safeNode.safeNodeTile.alphaForOnToken < (255-5))
                            {
                                safeNode.safeNodeTile.alphaForOnToken += 10;
                            }
                            else
                            {
                                safeNode.safeNodeTile.alphaForOnToken = 255;
                            }

                            foreach (SafeEdge safeEdge in safeEdges)
                            {
                                // This is true only for safe edges attached to this node, assuming
                                // getOtherNode returns null when the node is not an end of the
                                // edge.
                                if (safeEdge.getOtherNode(safeNode) != null)
                                {
                                    // Edges brighten by 10 here and dim by 5 when drawn below. An
                                    // occupied corner keeps its edge near full alpha.
                                    if (safeEdge.alpha <= (255 - 10))
                                    {
                                        safeEdge.alpha += 10;
                                    }
                                }
                            }

                        }
                        else
                        {
                            // Unoccupied tokens fade by 5 per draw and are turned off once the
                            // alpha is no longer above 0.
                            if (safeNode.safeNodeTile.alphaForOnToken > 0)
                            {
                                safeNode.safeNodeTile.alphaForOnToken -= 5;
                            }
                            else
                            {
                                safeNode.safeNodeTile.isTurnedOn = false;
                            }
                        }
                    }
                    #region Draw Safe Edges
                    // Each drawn safe edge fades by 5 and edges at 0 are skipped, so an edge
                    // lights only while an occupied corner keeps adding 10.
                    foreach (SafeEdge safeEdge in safeEdges)
                    {
                        if (safeEdge.alpha > 0)
                        {
                            safeEdge.Draw(gameTime, spriteBatch);
                            safeEdge.alpha -= 5;

                        }

                    }

                    #endregion Draw Safe Edges

                    if (nodes != null)
                    {
                        // Safe nodes are drawn after the edges, on top of them.
                        DrawSafeNodes(gameTime, spriteBatch);
                    }

                }

                if (GlobalSettings.gameMode == GameMode.Territory)
                {
                    // Territory group edges use the same enabled and texture test as board edges.
                    if (territoryGroups != null)
                    {
                        foreach (TileGroup group in territoryGroups)
                        {
                            foreach (TileGroupEdge edge in group.edges)
                            {
                                if (edge != null && edge.texture != null && edge.enabled)
                                {
                                    edge.Draw(gameTime, spriteBatch);
                                }
                            }
                        }
                    }
                }
                #region Draw Puzzle Energize Burst
                else if (this.energyBurst)
                {
                    // The burst is drawn centred on its tile, with the middle of the current frame
                    // as the origin.
                    Vector2 burstOrigin = Vector2.Zero;
                    Rectangle burstSourceRect = SharedTextureContent.infectionBurstAnimation.SourceRect;
                    burstOrigin.X = burstSourceRect.Width / 2;
                    burstOrigin.Y = burstSourceRect.Height / 2;

                    spriteBatch.Draw(SharedTextureContent.infectionBurstAnimation.currentTexture,
                        this.energyBurstPosition,
                        SharedTextureContent.infectionBurstAnimation.SourceRect,
                        Color.White,
                        this.energyBurstRotate,
                            burstOrigin,
                            this.energyBurstScale,
                            this.energyBurstSE,
                            0);
                }
                #endregion Draw Puzzle Energize Burst
            }
        }


        private bool IsOuterEdge(Edge edge)
        {
            return false;
        }

        /// <summary>
        /// Non-safe nodes are drawn before edges, and safe nodes are drawn after them, so corner
        /// tiles sit on top.
        /// </summary>
        private void DrawNodes(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Each draw pass steps the shared territory pulse before drawing.
            PulseAlpha.Pulse(ref territoryPulseIncrement, ref territoryPulseAlpha, territoryAlphaMax, territoryAlphaMin);
            foreach (Node node in nodes)
            {
                // Exact type test: only nodes whose runtime type is SafeNode are held back for
                // DrawSafeNodes.
                if (node.GetType() != typeof(SafeNode))
                {
                    DrawNode(gameTime, spriteBatch, node);
                }
            }
        }

        private void DrawSafeNodes(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // Both draw passes advance the same static pulse, so it steps twice each frame.
            PulseAlpha.Pulse(ref territoryPulseIncrement, ref territoryPulseAlpha, territoryAlphaMax, territoryAlphaMin);
            foreach (Node node in nodes)
            {
                if (node is SafeNode)
                {
                    DrawNode(gameTime, spriteBatch, node);
                }
            }
        }

        private void DrawNode(GameTime gameTime, SpriteBatch spriteBatch, Node node)
        {
            // Node.texture is static, so without loaded node content no tile of any kind is drawn.
            if (node == null || Node.texture == null)
            {
                return;
            }
            Vector2 screenPosition = ScreenSafe.MakeScreenSafe(node.screenPositionC);

            if (node.territoryTile != null)
            {          
                // For one node, the territory tile, puzzle tile and safe node tile are drawn in
                // that order.
                DrawTerritoryTile(spriteBatch, node.territoryTile, node.screenPositionTL.Y);
            }

            if (node.puzzleTile != null)
            {
                // Diffuse tiles are never drawn here.
                if (node.puzzleTile.variant != PuzzleTileVariant.diffuseTile)
                    DrawPuzzleTile(gameTime, spriteBatch, node.puzzleTile, node.boardPosition);
            }

            if (node.safeNodeTile != null)
            {
                DrawSafeNodeTile(spriteBatch, node.safeNodeTile);
            }
        }

        #region Static PuzzleTile Draw Values
        /// <summary>
        /// Shared alpha bounds for puzzle tile drawing, public and static.
        /// </summary>
        public static int alphaMax = 255;
        public static int alphaMin = 32;
        #endregion Static PuzzleTile Draw Values
        private void DrawPuzzleTile(GameTime gameTime, SpriteBatch spriteBatch, PuzzleTile puzzleTile, Vector2 boardPosition)
        {
            // The tile's screen position is moved into the safe area before every draw below.
            Vector2 location = ScreenSafe.MakeScreenSafe(puzzleTile.ScreenPosition);
            SpriteEffects spriteEffects;
            Color tileBackColor = Color.White;
            Color tileFadeColor = Color.White;
            // The flip comes from the tile, which PostWalkInit sets for curve pieces.
            spriteEffects = puzzleTile.flipAnimationHorizontal ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
            float colorValue = 1;

            #region game states

            // colorValue follows relativeDepthTimer, clamped to the range 0 to 1. At zero or
            // below, tiles lose their source flag as a side effect of drawing.
            if (this.relativeDepthTimer > 1)
            {
                colorValue = 1;
            }
            else
            {
                if (relativeDepthTimer <= 0)
                {
                    colorValue = 0;
                    if (puzzleTile.isEnergySource)
                        puzzleTile.isEnergySource = false;
                }
                else
                {
                    colorValue = relativeDepthTimer;
                }
            }
            #endregion

            // After the one-time pulse has ended, tiles draw at full variant color with no fade.
            if (GlobalSettings.onetimePulse && !energyBurst && relativeDepthTimer <= 0)
            {
                // Infected tiles draw white here; every other state takes the variant colour
                // unchanged.
                if (puzzleTile.animState == PuzzleTileAnimState.infected)
                {
                    tileBackColor = Color.White;
                }
                else
                {

                    tileBackColor.R = puzzleTile.variantColor.R;
                    tileBackColor.G = puzzleTile.variantColor.G;
                    tileBackColor.B = puzzleTile.variantColor.B;
                    tileBackColor.A = puzzleTile.variantColor.A;
                }
            }
            else
            {

                // Infected tiles other than kill tiles fade from white by colorValue: 0.5 gives
                // 127 on every channel.
                if (puzzleTile.variant != PuzzleTileVariant.killTile && puzzleTile.animState == PuzzleTileAnimState.infected)
                {
                    tileBackColor.R = (byte)(255 * colorValue);
                    tileBackColor.G = (byte)(255 * colorValue);
                    tileBackColor.B = (byte)(255 * colorValue);
                    tileBackColor.A = (byte)(255 * colorValue);
                }
                else
                {
                    // Other tiles scale their variant colour by colorValue, so 0 makes them
                    // transparent black.
                    tileBackColor.R = (byte)(puzzleTile.variantColor.R * colorValue);
                    tileBackColor.G = (byte)(puzzleTile.variantColor.G * colorValue);
                    tileBackColor.B = (byte)(puzzleTile.variantColor.B * colorValue);
                    tileBackColor.A = (byte)(puzzleTile.variantColor.A * colorValue);
                }
                if (puzzleTile.animState == PuzzleTileAnimState.source && this.enableSourceFadeIn)
                {
                    // The ramp goes from 0 up to 1 as sourceFadeInTimer counts down from
                    // sourceFadeInLength. Example: 0.25 left of 1.0 gives 0.75, or alpha 191.
                    float duration = (float)(1.0f - (this.sourceFadeInTimer / this.sourceFadeInLength));
                    tileFadeColor.R = (byte)(255 * duration);
                    tileFadeColor.G = (byte)(255 * duration);
                    tileFadeColor.B = (byte)(255 * duration);
                    tileFadeColor.A = (byte)(255 * duration);
                }
                else if (puzzleTile.animState == PuzzleTileAnimState.source)
                {
                    tileFadeColor.R = (byte)(255 * colorValue);
                    tileFadeColor.G = (byte)(255 * colorValue);
                    tileFadeColor.B = (byte)(255 * colorValue);
                    tileFadeColor.A = (byte)(255 * colorValue);
                }
                else
                    tileFadeColor = tileBackColor;
            }


          

            // During the one-time pulse the piece's base frame is drawn first, under the animated
            // layer, with unmovable tiles in their fixed variant colour.
            if (GlobalSettings.onetimePulse && relativeDepthTimer > 0)
            {
                AnimSprite tileFadeImage = PuzzleTile.PuzzleTileTex[puzzleTile.puzzlePieceIndex];
                tileFadeImage.setReverse(puzzleTile.playFramesInReverse);
                if (puzzleTile.variant != PuzzleTileVariant.unmovableTile)
                {
                    spriteBatch.Draw(tileFadeImage.currentTexture,
                                     location,
                                     tileFadeImage.SourceRect,
                                     puzzleTile.variantColor,
                                     puzzleTile.angle + puzzleTile.angleOffset,
                                     puzzleTile.origin,
                                     puzzleTile.scale,
                                     spriteEffects,
                                     0);
                }
                else
                {
                    spriteBatch.Draw(tileFadeImage.currentTexture,
                    location,
                    tileFadeImage.SourceRect,
                                PuzzleTile.variantColors[(int)PuzzleTileVariant.unmovableTile],
                                puzzleTile.angle + puzzleTile.angleOffset,
                                puzzleTile.origin,
                                puzzleTile.scale,
                                spriteEffects,
                                0);
                }
            }


            // Piece 5 in the infecting state keeps whatever reverse setting it already has, so the
            // reverse flag is not flipped in the middle of the animation.
            if (puzzleTile.puzzlePieceIndex != 5 || puzzleTile.animState != PuzzleTileAnimState.infecting)
            {
                puzzleTile.AnimTexture.setReverse(puzzleTile.playFramesInReverse);
            }

            // Initializing sources skip the animated layer and get only the overlay further down;
            // source tiles draw with the fade colour.
            if (puzzleTile.animState != PuzzleTileAnimState.initalizingSource)
            {
                if (puzzleTile.animState != PuzzleTileAnimState.source)
                {
                    spriteBatch.Draw(puzzleTile.AnimTexture.currentTexture,
                        location,
                        puzzleTile.AnimTexture.SourceRect,
                        tileBackColor,
                        puzzleTile.angle + puzzleTile.angleOffset,
                        puzzleTile.origin,
                        puzzleTile.scale,
                        spriteEffects,
                        0);
                }
                else
                {
                    spriteBatch.Draw(puzzleTile.AnimTexture.currentTexture,
                        location,
                        puzzleTile.AnimTexture.SourceRect,
                        tileFadeColor,
                        puzzleTile.angle + puzzleTile.angleOffset,
                        puzzleTile.origin,
                        puzzleTile.scale,
                        spriteEffects,
                        0);

                }
            }

            if (GlobalSettings.wrapAround)
            {
                if (PuzzleTile.PuzzleTileInfectedWrap != null && PuzzleTile.PuzzleTileInfectedWrap != null)
                {
                    DrawPuzzleWrap(spriteBatch, puzzleTile, puzzleTile.boardPosition, location, Color.White);
                }
            }


            // Source tiles get a centre sprite on top at half the tile scale.
            if (puzzleTile.animState == PuzzleTileAnimState.source)
            {
                AnimSprite temp = PuzzleTile.PuzzleTileSourceCenter;
                spriteBatch.Draw(temp.currentTexture,
                    location,
                    temp.SourceRect,
                    tileFadeColor,
                    puzzleTile.angle + puzzleTile.angleOffset,
                    puzzleTile.origin,
                    puzzleTile.scale / 2,
                    spriteEffects,
                    0);
            }


            // The overlay shows while a source initializes and during the source fade-in.
            if (puzzleTile.animState == PuzzleTileAnimState.initalizingSource || (puzzleTile.animState == PuzzleTileAnimState.source && this.enableSourceFadeIn))
            {
                AnimSprite temp = PuzzleTile.PuzzleTileInitalizingSource;
                Color tempSourceTileInitalizeColor = Color.White;

                // The ramp goes from 0 up to 1 as the infection fade timer counts down from 0.9 s.
                // Example: 0.45 left gives alpha 127.
                float duration = (float)(1.0f - (this.sourceTileInfectionFadeInTimer / this.sourceTileInfectionFadeInDelay));
                // Only alpha ramps; the colour starts white and is premultiplied, so the overlay
                // brightens with the alpha.
                tempSourceTileInitalizeColor.A = (byte)(255 * duration);
                tempSourceTileInitalizeColor = CommonGraphicRoutines.PreMultiplyAlpha(tempSourceTileInitalizeColor);
                spriteBatch.Draw(temp.currentTexture,
                    location,
                    temp.SourceRect,
                    tempSourceTileInitalizeColor,
                    puzzleTile.angle + puzzleTile.angleOffset,
                    puzzleTile.origin,
                    puzzleTile.scale,
                    spriteEffects,
                    0);
            }

            if (puzzleTile.variant == PuzzleTileVariant.mysteryTile)
            {

                if (!puzzleTile.energized || puzzleTile.fadingOutAnimation)
                {
                    // The mystery animation picks its frame region by board position and is drawn
                    // while the tile is unenergized or fading out.
                    Rectangle sourceAnimation = PuzzleTile.mysteryAnimation.PositionSourceRect(puzzleTile.boardPosition);
                    spriteBatch.Draw(PuzzleTile.mysteryAnimation.currentTexture, location, sourceAnimation, puzzleTile.TintColor, 0f, puzzleTile.origin, puzzleTile.scale, SpriteEffects.None, 0f);
                }

                if (!puzzleTile.energized)
                {
                    // The mystery cover is drawn only while the tile is not energized, sized to
                    // one animation frame.
                    spriteBatch.Draw(PuzzleTile.mysteryTileTexture, location, new Rectangle(0, 0, puzzleTile.AnimTexture.Width, puzzleTile.AnimTexture.Height), puzzleTile.TintColor, puzzleTile.angle + puzzleTile.angleOffset, puzzleTile.origin, puzzleTile.scale, SpriteEffects.None, 0f);
                }
            }
            else if (puzzleTile.variant == PuzzleTileVariant.unmovableTile)
            {
                Color tempColorWhite = Color.White;

                // Unmovable tiles always get the unmovable overlay in their move-flash colour.
                spriteBatch.Draw(PuzzleTile.UnmovableTex, location, null, puzzleTile.moveFlashcolor, 0, puzzleTile.origin, puzzleTile.scale, SpriteEffects.None, 0);

                if (puzzleTile.TryUnmovable == true)
                {
                    Color tempColorMove = puzzleTile.moveFlashcolor;
                    // The lock icon's alpha copies the blue channel of moveFlashcolor.
                    tempColorMove.A = puzzleTile.moveFlashcolor.B;

                    tempColorMove = CommonGraphicRoutines.PreMultiplyAlpha(tempColorMove);
                    // The lock icon grows by the absolute value of idiotElapsedSeconds on top of the
                    // tile scale.
                    float idiotOffset = Math.Abs(puzzleTile.idiotElapsedSeconds);
                    Vector2 idiotScale = Vector2.Zero;
                    idiotScale.X = puzzleTile.scale.X + idiotOffset;
                    idiotScale.Y = puzzleTile.scale.Y + idiotOffset;
                    spriteBatch.Draw(PuzzleTile.LockTex, location, null, tempColorMove, 0, PuzzleTile.lockTextureOrigin, idiotScale, SpriteEffects.None, 0);
                }
            }
            else if (puzzleTile.variant == PuzzleTileVariant.killTile)
            {
                #region draw faded background & animation
                // Kill tiles draw their own background and animation through DrawInBatch.
                puzzleTile.DrawInBatch(spriteBatch, location, puzzleTile.origin);
                #endregion draw faded background & animation


                #region draw explosion burst

                // The burst shows only on the kill tile marked as the red-tile source, while the
                // shared burst animation plays.
                if (puzzleTile.isRTEnergySource)
                {
                    if (PuzzleTile.PuzzleTimeKillerTileBurst != null && PuzzleTile.PuzzleTimeKillerTileBurst.playing)
                    {
                        spriteBatch.Draw(PuzzleTile.PuzzleTimeKillerTileBurst.currentTexture,
                            location,
                            PuzzleTile.PuzzleTimeKillerTileBurst.SourceRect,
                            PuzzleTile.variantColors[(int)PuzzleTileVariant.killTile],
                            0,
                            PuzzleTile.PuzzleTimeKillerTileBurst.Origin,
                            puzzleTile.scale,
                            SpriteEffects.None,
                            0);
                    }
                }
                #endregion draw explosion burst
            }
        }


        /// <summary>
        /// Should only be called to draw a wrap animating outward from the current tile
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="tileFadeColor"></param>
        private void DrawPuzzleWrap(SpriteBatch spriteBatch, PuzzleTile puzzleTile, Vector2 boardPosition, Vector2 tileSafePosition, Color tileFadeColor)
        {
            // Each axis is handled once: a tile on the first or last tile row draws markers in the
            // border rows, and a tile on the first or last tile column does the same in the border
            // columns, so a corner tile draws on both axes.
            Vector2 draw_boardPosition = Vector2.Zero;
            Vector2 final_boardPosition = Vector2.Zero;
            Vector2 wrapAroundLocation = Vector2.Zero;
            Vector2 wrapAroundLocation2 = Vector2.Zero;
            Rectangle regularRect = Rectangle.Empty;
            Rectangle reverseRect = Rectangle.Empty;

            // Tiles already linked to this one, used below to tell whether the tile across the
            // wrap is one of them.
            List<PuzzleTile> connectedNeighbors = puzzleTile.getConnectedNeighbors();
            // If the shared frame is past this tile's frame count, frame 0 is used and reverseRect
            // stays empty.
            if (currentEnergyFrame >= puzzleTile.currentNumberOfFrames)
            {
                regularRect = new Rectangle(0 * puzzleTile.AnimTexture.Width, 0, puzzleTile.AnimTexture.Width, puzzleTile.AnimTexture.Height);
            }
            else
            {
                // Frames sit side by side in the texture, so frame 3 of a 64-pixel-wide frame
                // starts at x 192.
                regularRect = new Rectangle(currentEnergyFrame * puzzleTile.AnimTexture.Width, 0, puzzleTile.AnimTexture.Width, puzzleTile.AnimTexture.Height);
                reverseRect = new Rectangle((puzzleTile.currentNumberOfFrames - currentEnergyFrame - 1) * puzzleTile.AnimTexture.Width, 0, puzzleTile.AnimTexture.Width, puzzleTile.AnimTexture.Height);
            }
            #region variableState
            Node tempNode;
            Vector2 tempPos;
            bool sameNeighbor = false;
            int tempDepth;

            #endregion variableState

            if (puzzleTile.boardPosition.Y == 1)// the draw would go at y = board boundary
            {
                // Draw Energy Wrap Upwards
                draw_boardPosition.X = puzzleTile.boardPosition.X;
                // Upward case: the wrap-out marker goes in border row 0 above the tile, and the
                // wrap-in marker in row dimY - 2, the border row beyond the far tile.
                draw_boardPosition.Y = 0;
                final_boardPosition.X = puzzleTile.boardPosition.X;
                final_boardPosition.Y = boardDimension.Y - 3;
                
                tempNode = getNode(draw_boardPosition);
                Node nextNode = getNode(draw_boardPosition + Vector2.One);
                // Marker positions are the midpoint between a border node and its diagonal
                // neighbour, which is the center of the border cell. Only the axis across the wrap
                // comes from it; the other axis is the tile's own.
                tempPos = tempNode.screenPositionC + (nextNode.screenPositionC - tempNode.screenPositionC) / 2;
                wrapAroundLocation = ScreenSafe.MakeScreenSafe(tempPos);
                wrapAroundLocation2.X = tileSafePosition.X;
                wrapAroundLocation2.Y = wrapAroundLocation.Y;

                // Rotated by π so the marker points up out of the board.
                spriteBatch.Draw(PuzzleTile.WrapAroundTile,
                    wrapAroundLocation2, null, tileFadeColor, (float)Math.PI, puzzleTile.origin, puzzleTile.scale, SpriteEffects.None, 0);


                sameNeighbor = false;
                // Depth of the tile across the wrap, read before the neighbour scan.
                tempDepth = getNode(final_boardPosition).puzzleTile.energyDepth;
             
                if(connectedNeighbors.Count >0)
                {
                    foreach(PuzzleTile p in connectedNeighbors)
                    {
                        // sameNeighbor is set when the far tile is one of this tile's connected
                        // neighbours.
                        if(p.boardPosition.X == puzzleTile.boardPosition.X && p.boardPosition.Y == (boardDimension.Y-3))
                        {
                            sameNeighbor= true;
                        }
                    }
                }
                // The wrap-in art is drawn when the far tile is not a connected neighbour, or when
                // it is deeper than this tile, meaning energy flows outward from here.
                if ((puzzleTile.energized && puzzleTile.neighborConnections.Contains(TileDirection.Up)) && (!sameNeighbor || tempDepth > puzzleTile.energyDepth))
                {
                    spriteBatch.Draw(PuzzleTile.PuzzleTileInfectedWrap.currentTexture,
                        wrapAroundLocation2, PuzzleTile.PuzzleTileInfectedWrap.SourceRect, tileFadeColor, (float)Math.PI, puzzleTile.origin, puzzleTile.scale, SpriteEffects.None, 0);

                    // Draw Wrap In Animation
                    draw_boardPosition.X = puzzleTile.boardPosition.X;
                    draw_boardPosition.Y = boardDimension.Y - 2;

                    tempNode = getNode(draw_boardPosition);
                    nextNode = getNode(draw_boardPosition + Vector2.One);
                    tempPos = tempNode.screenPositionC + (nextNode.screenPositionC - tempNode.screenPositionC) / 2;
                    wrapAroundLocation = ScreenSafe.MakeScreenSafe(tempPos);
                    wrapAroundLocation2.X = tileSafePosition.X;
                    wrapAroundLocation2.Y = wrapAroundLocation.Y;




                    // The wrap-in animation enters from the opposite border, unrotated.
                    spriteBatch.Draw(PuzzleTile.PuzzleTileInfectedWrapReverse.currentTexture,
                        wrapAroundLocation2, PuzzleTile.PuzzleTileInfectedWrapReverse.SourceRect, tileFadeColor, 0, puzzleTile.origin, puzzleTile.scale, SpriteEffects.None, 0);
                }
            }
            else if (puzzleTile.boardPosition.Y == boardDimension.Y - 3)//the draw would go at y = board boundary
            {
                // Draw Energy Wrap Downwards
                draw_boardPosition.X = puzzleTile.boardPosition.X;
                // Downward case mirrors the upward one: the marker in row dimY - 2 unrotated, the
                // wrap-in in row 0 rotated by π.
                draw_boardPosition.Y = boardDimension.Y - 2;
                final_boardPosition.X = puzzleTile.boardPosition.X;
                final_boardPosition.Y = 1;

                tempNode = getNode(draw_boardPosition);
                Node nextNode = getNode(draw_boardPosition + Vector2.One);
                tempPos = tempNode.screenPositionC + (nextNode.screenPositionC - tempNode.screenPositionC) / 2;
                wrapAroundLocation = ScreenSafe.MakeScreenSafe(tempPos);
                wrapAroundLocation2.X = tileSafePosition.X;
                wrapAroundLocation2.Y = wrapAroundLocation.Y;

                spriteBatch.Draw(PuzzleTile.WrapAroundTile,
                    wrapAroundLocation2, null, tileFadeColor, 0, puzzleTile.origin, puzzleTile.scale, SpriteEffects.None, 0);

                sameNeighbor = false;
                tempDepth = getNode(final_boardPosition).puzzleTile.energyDepth;
                if (connectedNeighbors.Count > 0)
                {
                    foreach (PuzzleTile p in connectedNeighbors)
                    {
                        if (p.boardPosition.X == puzzleTile.boardPosition.X && p.boardPosition.Y == 1)
                        {
                            sameNeighbor = true;
                        }
                    }
                }

                if ((puzzleTile.energized && puzzleTile.neighborConnections.Contains(TileDirection.Down)))
                {
                    if (!sameNeighbor || tempDepth > puzzleTile.energyDepth)
                    {
                        spriteBatch.Draw(PuzzleTile.PuzzleTileInfectedWrap.currentTexture,
                            wrapAroundLocation2, PuzzleTile.PuzzleTileInfectedWrap.SourceRect, tileFadeColor, 0, puzzleTile.origin, puzzleTile.scale, SpriteEffects.None, 0);

                        // Draw Wrap In Animation
                        draw_boardPosition.X = puzzleTile.boardPosition.X;
                        draw_boardPosition.Y = 0;

                        tempNode = getNode(draw_boardPosition);
                        nextNode = getNode(draw_boardPosition + Vector2.One);
                        tempPos = tempNode.screenPositionC + (nextNode.screenPositionC - tempNode.screenPositionC) / 2;
                        wrapAroundLocation = ScreenSafe.MakeScreenSafe(tempPos);
                        wrapAroundLocation2.X = tileSafePosition.X;
                        wrapAroundLocation2.Y = wrapAroundLocation.Y;

                        

                        spriteBatch.Draw(PuzzleTile.PuzzleTileInfectedWrapReverse.currentTexture,
                            wrapAroundLocation2, PuzzleTile.PuzzleTileInfectedWrapReverse.SourceRect, tileFadeColor, (float)Math.PI, puzzleTile.origin, puzzleTile.scale, SpriteEffects.None, 0);
                    }
                }
            }



            // Draw Wrap Left Top
            if (puzzleTile.boardPosition.X == 1)// the draw would go at x = dimension - verticalWallTiles
            {
                // Draw wrap from left
                draw_boardPosition.X = 0;
                // Left case: the marker goes in border column 0 rotated by π/2, and the wrap-in in
                // column dimX - 2 rotated by -π/2.
                draw_boardPosition.Y = puzzleTile.boardPosition.Y;
                final_boardPosition.X = boardDimension.X - 3;
                final_boardPosition.Y = puzzleTile.boardPosition.Y;

                tempNode = getNode(draw_boardPosition);
                Node nextNode = getNode(draw_boardPosition + Vector2.One);
                tempPos = tempNode.screenPositionC + (nextNode.screenPositionC - tempNode.screenPositionC) / 2;
                wrapAroundLocation = ScreenSafe.MakeScreenSafe(tempPos);

                // For left and right wraps, X comes from the border cell and Y from the tile.
                wrapAroundLocation2.X = wrapAroundLocation.X;
                wrapAroundLocation2.Y = tileSafePosition.Y;

                spriteBatch.Draw(PuzzleTile.WrapAroundTile,
                    wrapAroundLocation2, null, tileFadeColor, (float)Math.PI / 2, puzzleTile.origin, puzzleTile.scale, SpriteEffects.None, 0);


                sameNeighbor = false;
                tempDepth = getNode(final_boardPosition).puzzleTile.energyDepth;
                if(connectedNeighbors.Count >0)
                {
                    foreach(PuzzleTile p in connectedNeighbors)
                    {
                        if(p.boardPosition.Y == puzzleTile.boardPosition.Y&& p.boardPosition.X == (boardDimension.X-3))
                        {
                            sameNeighbor= true;
                        }
                    }
                }
                if (puzzleTile.energized && puzzleTile.neighborConnections.Contains(TileDirection.Left) && (!sameNeighbor || tempDepth > puzzleTile.energyDepth))
                {

                    spriteBatch.Draw(PuzzleTile.PuzzleTileInfectedWrap.currentTexture,
                        wrapAroundLocation2, PuzzleTile.PuzzleTileInfectedWrap.SourceRect, tileFadeColor, (float)Math.PI / 2, puzzleTile.origin, puzzleTile.scale, SpriteEffects.None, 0);

                    // Draw Wrap In Animation
                    draw_boardPosition.X = boardDimension.X - 2;
                    draw_boardPosition.Y = puzzleTile.boardPosition.Y;

                    tempNode = getNode(draw_boardPosition);
                    nextNode = getNode(draw_boardPosition + Vector2.One);
                    tempPos = tempNode.screenPositionC + (nextNode.screenPositionC - tempNode.screenPositionC) / 2;
                    wrapAroundLocation = ScreenSafe.MakeScreenSafe(tempPos);
                    wrapAroundLocation2.X = wrapAroundLocation.X;
                    wrapAroundLocation2.Y = tileSafePosition.Y;

                   

                    spriteBatch.Draw(PuzzleTile.PuzzleTileInfectedWrapReverse.currentTexture,
                        wrapAroundLocation2, PuzzleTile.PuzzleTileInfectedWrapReverse.SourceRect, tileFadeColor, -(float)Math.PI / 2, puzzleTile.origin, puzzleTile.scale, SpriteEffects.None, 0);
                }
            }
            else if (puzzleTile.boardPosition.X == boardDimension.X - 3)
            {
                // Right case mirrors the left one with the rotations swapped.
                draw_boardPosition.X = boardDimension.X - 2;
                draw_boardPosition.Y = puzzleTile.boardPosition.Y;
                final_boardPosition.X = 1;
                final_boardPosition.Y = puzzleTile.boardPosition.Y;
                // draw wrap from right
                tempNode = getNode(draw_boardPosition);
                Node nextNode = getNode(draw_boardPosition + Vector2.One);
                tempPos = tempNode.screenPositionC + (nextNode.screenPositionC - tempNode.screenPositionC) / 2;
                wrapAroundLocation = ScreenSafe.MakeScreenSafe(tempPos);

                wrapAroundLocation2.X = wrapAroundLocation.X;
                wrapAroundLocation2.Y = tileSafePosition.Y;

                spriteBatch.Draw(PuzzleTile.WrapAroundTile,
                    wrapAroundLocation2, null, tileFadeColor, -(float)Math.PI / 2, puzzleTile.origin, puzzleTile.scale, SpriteEffects.None, 0);


                sameNeighbor = false;
                tempDepth = getNode(final_boardPosition).puzzleTile.energyDepth;
                if (connectedNeighbors.Count > 0)
                {
                    foreach (PuzzleTile p in connectedNeighbors)
                    {
                        if (p.boardPosition.Y == puzzleTile.boardPosition.Y && p.boardPosition.X == 1)
                        {
                            sameNeighbor = true;
                        }
                    }
                }
                if (puzzleTile.energized && puzzleTile.neighborConnections.Contains(TileDirection.Right))
                {
                    if (!sameNeighbor || tempDepth > puzzleTile.energyDepth)
                    {
                        spriteBatch.Draw(PuzzleTile.PuzzleTileInfectedWrap.currentTexture,
                                         wrapAroundLocation2, PuzzleTile.PuzzleTileInfectedWrap.SourceRect, tileFadeColor, -(float)Math.PI / 2, puzzleTile.origin, puzzleTile.scale, SpriteEffects.None, 0);

                        // Draw Wrap In Animation
                        draw_boardPosition.X = 0;
                        draw_boardPosition.Y = puzzleTile.boardPosition.Y;

                        tempNode = getNode(draw_boardPosition);
                        nextNode = getNode(draw_boardPosition + Vector2.One);
                        tempPos = tempNode.screenPositionC + (nextNode.screenPositionC - tempNode.screenPositionC) / 2;
                        wrapAroundLocation = ScreenSafe.MakeScreenSafe(tempPos);
                        wrapAroundLocation2.X = wrapAroundLocation.X;
                        wrapAroundLocation2.Y = tileSafePosition.Y;
                        spriteBatch.Draw(PuzzleTile.PuzzleTileInfectedWrapReverse.currentTexture,
                                         wrapAroundLocation2, PuzzleTile.PuzzleTileInfectedWrapReverse.SourceRect, tileFadeColor, (float)Math.PI / 2, puzzleTile.origin, puzzleTile.scale, SpriteEffects.None, 0);
                    }
                }
            }
        }

        private void DrawTerritoryTile(SpriteBatch spriteBatch, TerritoryTile territoryTile, float top)
        {
            Vector2 location = ScreenSafe.MakeScreenSafe(territoryTile.ScreenPosition);
            Color fadeColor = Color.White;
            // Starting scale, replaced by a width-based scale in every branch below that draws.
            float scale = territoryTile.scale * relativeScale * 0.625f * 1.3f;

            if (territoryTile.Owner != null)
            {
                // Owned tiles take their owner's player colour.
                fadeColor = territoryTile.Owner.tomCoreInfo.playerColor;

                if (territoryTile.energized)
                {
                    fadeColor.A = 225;
                    fadeColor.A = (byte)territoryPulseAlpha;
                    fadeColor = CommonGraphicRoutines.PreMultiplyAlpha(fadeColor);

                    // The energized and claimed textures are scaled so their width matches the
                    // node spacing.
                    scale = nodeDistX / (float)TerritoryTile.TerritoryTileTexEnergized.Width;
                    // Example: nodeDistX 80 with a 128-pixel-wide texture gives 0.625 before
                    // ScreenScale is applied.
                    spriteBatch.Draw(TerritoryTile.TerritoryTileTexEnergized,
                        location,
                        TerritoryTile.TerritoryTileAnimSpriteEnergized.SourceRect,
                        fadeColor,
                        0,
                        territoryTile.origin,
                        scale * GlobalSettings.ScreenScale,
                        SpriteEffects.None, 0);
                }
                else
                {
                    // Claimed but unenergized tiles draw at a fixed alpha of 175, without the
                    // pulse.
                    fadeColor.A = (byte)175;
                    fadeColor = CommonGraphicRoutines.PreMultiplyAlpha(fadeColor);

                    scale = nodeDistX / (float)TerritoryTile.TerritoryTileTexClaimed.Width;
                    spriteBatch.Draw(TerritoryTile.TerritoryTileTexClaimed,
                        location,
                        null,
                        fadeColor,
                        0,
                        territoryTile.origin,
                        scale * GlobalSettings.ScreenScale,
                        SpriteEffects.None, 0);
                }

                #region Draws Source Tile And Source Tile Locked
                // Sources get their animated source overlay; otherwise a locked tile gets a lock
                // icon at three quarters of the scale.
                if (territoryTile.energySource)
                {
                    spriteBatch.Draw(TerritoryTile.TerritoryTileTexSource,
                        location,
                        TerritoryTile.TerritoryTileAnimSpriteSource.SourceRect,
                        fadeColor,
                        0,
                        territoryTile.origin,
                        scale * GlobalSettings.ScreenScale,
                        SpriteEffects.None, 0);
                }
                else if (territoryTile.locked)
                {
                    spriteBatch.Draw(TerritoryTile.LockTex,
                        location,
                        null,
                        fadeColor,
                        0,
                        territoryTile.lockTextureOrigin,
                        scale * GlobalSettings.ScreenScale * 0.75f,
                        SpriteEffects.None, 0);
                }
                #endregion
            }
            #region New Territory Group Draw
            // Any tile in a group gets the group marker, owned or not, in white at alpha 200.
            if (territoryTile.territoryGroup != null)
            {
                fadeColor = Color.White;
                fadeColor.A = (byte)(200);
                fadeColor = CommonGraphicRoutines.PreMultiplyAlpha(fadeColor);

                scale = nodeDistX / (float)TerritoryTile.GroupMarkerTex.Width;

                spriteBatch.Draw(TerritoryTile.GroupMarkerTex,
                    location,
                    null,
                    fadeColor,
                    0,
                    territoryTile.groupMarkerOrigin,
                    scale * GlobalSettings.ScreenScale,
                    SpriteEffects.None, 0);
            }
            #endregion
        }

        public void DrawSafeNodeTile(SpriteBatch spriteBatch, SafeNodeTile safeNodeTile)
        {
            try
            {
                Vector2 location = ScreenSafe.MakeScreenSafe(safeNodeTile.ScreenPosition);
                Vector2 tileOffsetByCorner = Vector2.Zero;
                SpriteEffects spriteEffects = SpriteEffects.None;
                float angle = MathHelper.ToRadians(0);
                float scale = safeNodeTile.scale;
                // Distance of the tile from its corner node before scaling; scale 0.5 moves it
                // 39.875 pixels on each axis.
                float distanceX = 79.75f;
                float distanceY = 79.75f;
                int X = 1;
                int Y = 1;

                // The corner picks push direction, rotation and flip: the top corners turn 180
                // degrees, and top-left and bottom-right are mirrored.
                switch (safeNodeTile.cornerIndex)
                {
                    case 0://Top Left
                        X = -1;
                        Y = -1;
                        angle = MathHelper.ToRadians(180f);
                        spriteEffects = SpriteEffects.FlipHorizontally;
                        break;
                    case 1://Bottom Left
                        X = -1;
                        Y = 1;
                        break;
                    case 2://Top Right
                        X = 1;
                        Y = -1;
                        angle = MathHelper.ToRadians(180f);
                        break;
                    case 3://Bottom Right
                        X = 1;
                        Y = 1;
                        spriteEffects = SpriteEffects.FlipHorizontally;
                        break;
                }
                // Safe tiles are pushed diagonally outward from their corner node by 79.75 pixels
                // times the scale on each axis.
                tileOffsetByCorner.X = X * (distanceX * scale);
                tileOffsetByCorner.Y = Y * (distanceY * scale);

                spriteBatch.Draw(safeNodeTile.AnimTexture.currentTexture,
                     location + tileOffsetByCorner,
                     null,
                     Color.White,
                     angle,
                     safeNodeTile.origin,
                     scale,
                     spriteEffects,
                     0);

                // The off token is always drawn; the on token is drawn over it only while turned
                // on, with the alpha that Draw fades.
                spriteBatch.Draw(safeNodeTile.asSafeNodeTileTokenOff.currentTexture,
                    location + safeNodeTile.tokenOffsetVector + tileOffsetByCorner,
                     null,
                     Color.White,
                     0,
                     safeNodeTile.origin,
                     scale,
                     spriteEffects,
                     0);

                if (safeNodeTile.isTurnedOn)
                {
                    Color fadeColor = Color.White;
                    fadeColor.A = (byte)(safeNodeTile.alphaForOnToken);
                    fadeColor = CommonGraphicRoutines.PreMultiplyAlpha(fadeColor);
                    spriteBatch.Draw(safeNodeTile.asSafeNodeTileTokenOn.currentTexture,
                     location + safeNodeTile.tokenOffsetVector + tileOffsetByCorner,
                     null,
                     fadeColor,
                     0,
                     safeNodeTile.origin,
                     scale,
                     spriteEffects,
                     0);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        #region Win/Timeout Methods
        public void DrawVictory(GameTime gameTime, SpriteBatch spriteBatch)
        {
            destrect = new Rectangle();
            destrect.X = 50;
            destrect.Y = 50;
            destrect.Width = 100;
            destrect.Height = 100;

            texrect = new Rectangle();
            texrect.X = 50;
            texrect.Y = 50;
            texrect.Width = 100;
            texrect.Height = 100;

            Color fadeColor = Color.White;
            // Unlike Draw, this opens and closes its own sprite batch, so it must be called
            // outside another Begin/End pair.
            spriteBatch.Begin();
            if (tiles != null)
            {
                if (nodes != null)
                {
                    foreach (Node node in nodes)
                    {
                        // Same skip rules as DrawNode: nodes without a puzzle tile and diffuse
                        // tiles draw nothing.
                        if (node != null && Node.texture != null && node.puzzleTile != null && node.puzzleTile.variant != PuzzleTileVariant.diffuseTile)
                        {
                            Vector2 location = ScreenSafe.MakeScreenSafe(node.puzzleTile.ScreenPosition);
                            SpriteEffects spriteEffects;

                            Color tileBackColor = default(Color);
                            spriteEffects = node.puzzleTile.flipAnimationHorizontal ? SpriteEffects.FlipHorizontally : SpriteEffects.None;
                            float colorValue;

                            if (this.relativeDepthTimer > 1)
                            {
                                colorValue = 1;
                            }
                            else
                            {
                                if (relativeDepthTimer < 0)
                                {
                                    colorValue = 0;
                                    if (node.puzzleTile.isEnergySource)
                                        node.puzzleTile.isEnergySource = false;
                                }
                                else
                                {
                                    colorValue = relativeDepthTimer;
                                }
                            }

                            tileBackColor.R = (byte)(node.puzzleTile.variantColor.R * colorValue);
                            tileBackColor.G = (byte)(node.puzzleTile.variantColor.G * colorValue);
                            tileBackColor.B = (byte)(node.puzzleTile.variantColor.B * colorValue);
                            tileBackColor.A = (byte)(node.puzzleTile.variantColor.A * colorValue);

                            PuzzleTile tempTile = node.puzzleTile;
                            // Only flickering tiles draw anything here, and of those only
                            // unenergized mystery tiles.
                            if (tempTile.flicker)
                            {
                                node.puzzleTile.AnimTexture.setReverse(node.puzzleTile.playFramesInReverse);
                                if (node.puzzleTile.variant == PuzzleTileVariant.mysteryTile && node.puzzleTile.energized == false)
                                {
                                    Color backFlickerColor = Color.White;
                                    // The alpha follows the mystery countdown ratio, so 0.5 gives
                                    // 127.
                                    backFlickerColor.A = (byte)(255f * node.puzzleTile.MysteryTileCountdownRatio());
                                    backFlickerColor = CommonGraphicRoutines.PreMultiplyAlpha(backFlickerColor);
                                    spriteBatch.Draw(PuzzleTile.mysteryTileTexture, location, new Rectangle(0, 0, node.puzzleTile.AnimTexture.Width, node.puzzleTile.AnimTexture.Height), backFlickerColor, node.puzzleTile.angle + node.puzzleTile.angleOffset, node.puzzleTile.origin, node.puzzleTile.scale, SpriteEffects.None, 0);
                                }
                            }
                        }
                    }
                }
            }
            spriteBatch.End();
        }

        #endregion Win/Timeout Methods
        #region Accessors
        public Tile getTile(Vector2 boardPosition)
        {
            // No bounds check; the position is truncated to ints, and an off-board index throws.
            return tiles[(int)boardPosition.X, (int)boardPosition.Y];
        }

        public Node getNode(Vector2 boardPosition)
        {
            // Truncates the position to array indices with no bounds check; isLegalPosition can
            // test a position first.
            return nodes[(int)boardPosition.X, (int)boardPosition.Y];
        }


        public Edge getEdge(Vector2 boardPosition1, Vector2 boardPosition2)
        {
            return getEdge(this.getNode(boardPosition1), this.getNode(boardPosition2));
        }

        public Edge getEdge(int EdgeIndex)
        {
            // Linear search by index; returns null when no edge has that index.
            return this.edges.Find(edge => edge.edgeIndex == EdgeIndex);

        }

        public Edge getEdge(Node node1, Node node2)
        {
            // Only node1's own edge list is searched, so node1 must be an end of the wanted edge.
            foreach (Edge edge in node1.edges)
                if (edge.isBetween(node1, node2))
                    return edge;
            return null;
        }

        /// <summary>
        /// Returns every tile that contains all the given points, in node scan order.
        /// </summary>
        public List<PuzzleTile> getPuzzleTiles(List<Vector2> tilePoints)
        {
            List<PuzzleTile> returnTiles = new List<PuzzleTile>();
            foreach (Node node in nodes)
            {
                if (node.puzzleTile != null && node.puzzleTile.containsAllPoints(tilePoints))
                    returnTiles.Add(node.puzzleTile);
            }
            return returnTiles;
        }
        #endregion
        #region Utility Methods
        public void setEnvirTextures(Texture2D fg, Texture2D bg)
        {
            fgTexture = fg;
            bgTexture = bg;
        }

        /// <summary>
        /// Simple method to determine if a position is valid on this board.
        /// </summary>
        /// <param name="position">Position vector to check.</param>
        /// <returns>True if the position is valid on this board, else returns false.</returns>
        public bool isLegalPosition(Vector2 position)
        {
            return position.X < this.boardDimension.X && position.X >= 0
                && (position.Y < this.boardDimension.Y && position.Y >= 0);
        }

        public void walkEnergy(List<PuzzleTile> energySourceTiles)
        {
            walkEnergy(energySourceTiles, false);
        }
        /// <summary>
        /// Clears every tile's depth while keeping the previous depth, then walks outward from each
        /// source starting at depth 1. firstWalkCall is unused.
        /// </summary>
        public void walkEnergy(List<PuzzleTile> energySourceTiles, bool firstWalkCall)
        {
            // Does nothing when energy is not flowing or there are no sources, so depths then keep
            // their old values.
            if (this.energyFlowing && (energySourceTiles != null) && (energySourceTiles.Count > 0))
            {
                foreach (Node node in nodes)
                {

                    PuzzleTile puzzleTile = node.puzzleTile;
                    if (puzzleTile != null)
                    {
                        // The old depth is kept in prevEnergyDepth before it is cleared.
                        puzzleTile.prevEnergyDepth = puzzleTile.energyDepth;
                        puzzleTile.energyDepth = 0;
                        puzzleTile.relativeEnergyDepth = 0;
                    }
                }

                List<PuzzleTile> visitedTiles;
                foreach (PuzzleTile tile in energySourceTiles)
                {

                    // A fresh visited list per source, so a tile reachable from two sources is
                    // walked by both.
                    visitedTiles = new List<PuzzleTile>();
                    tile.energize(true);
                    tile.walk(1, 0, visitedTiles);
                    // Adds one per source on every walk and is never reset here, so after the
                    // first walk with sources the else branch cannot be reached.
                    this.energizedTileCount++;
                    

                }

                // Example: maxRelativeDepth 7 gives a 3-second timer.
                if (energizedTileCount > 0)
                    relativeDepthTimer = ((maxRelativeDepth + 23) * .1f);
                else
                    relativeDepthTimer = 1;

                // Every tile gets the energize setup, then its direction is fixed from the new
                // depths.
                this.PostWalkInit(0);
            }
        }

        /// <summary>
        /// Rewalks depths starting from the red tile, so neutralization spreads outward from it.
        /// The game then enters failure.
        /// </summary>
        public void walkBackFromRedTile(PuzzleTile RedTileSource)
        {
            // Unlike walkEnergy, the previous depths are cleared too.
            foreach (Node node in nodes)
            {
                PuzzleTile puzzleTile = node.puzzleTile;
                if (puzzleTile != null)
                {
                    puzzleTile.prevEnergyDepth = 0;
                    puzzleTile.energyDepth = 0;
                    puzzleTile.relativeEnergyDepth = 0;
                }
            }

            List<PuzzleTile> visitedTiles = new List<PuzzleTile>();

            // Walks from depth 1 at the red tile, without checking energyFlowing.
            RedTileSource.walk(1, 0, visitedTiles);
            // Neutralize setup, which touches only energized tiles.
            this.PostWalkInit(1);
            // Failure starts with false here; TryStartEnergyFlow passes true when a kill tile is
            // itself a source.
            wormGame.BeginGameFailure(false);
        }
        #region Post Walk Energy Handler
        /// <summary>
        /// This should be called after a walk energy and will handle masking the animations between the energy depths
        /// and the puzzle piece indeces,
        /// 
        /// This handles logic based on the type of trigger
        /// </summary>
        /// <param name="SetupType">
        /// 0- Energize setup
        /// 1- Neutralize setup
        /// </param>
        private void PostWalkInit(int SetupType)
        {
            foreach (Node node in nodes)
            {
                PuzzleTile puzzleTile = node.puzzleTile;
                if (puzzleTile != null)
                {
                    #region SetStartup States
                    switch (SetupType)
                    {
                        case 0:
                            // Every tile gets the energize setup with 0.1.
                            puzzleTile.setupEnergyAnim(0.1f);
                            break;
                        case 1:
                            if (puzzleTile.energized)
                                puzzleTile.setupNeutralizeAnim(0.1f);
                            break;
                    }
                    #endregion SetStartup State

                    Vector2 tileNeighbor = Vector2.Zero;
                    // 255 stands for none found yet; if no connected tile has a positive depth,
                    // tileNeighbor stays (0, 0).
                    int compareMaxDepth = 255;
                    // Tiles at depth 1 or below keep their direction state. Deeper tiles take
                    // their direction from the connected neighbour with the lowest positive depth.
                    if (puzzleTile.energyDepth > 1)
                    {
                        #region Only Compare To The Connected Tile
                        foreach (PuzzleTile p in puzzleTile.connectedTiles)
                        {
                            if (p.energyDepth > 0 && p.energyDepth < compareMaxDepth)
                            {
                                tileNeighbor = p.boardPosition;
                                compareMaxDepth = p.energyDepth;
                            }
                        }
                        #endregion Only Compare To The Connected Tile

                        // Rounds the angle to quarter turns. Example: angle π gives 2. A negative
                        // angle gives a negative remainder, which matches none of the cases.
                        int angleAsAWholeMultiple = (int)Math.Round(2 * puzzleTile.angle / (Math.PI));
                        // Example: an angle of 3π/2 gives 3, and 2π gives 4, which wraps to 0.
                        angleAsAWholeMultiple %= 4;
                        // Points from the neighbour to this tile, so tile (3,2) with neighbour
                        // (2,2) gives (1,0). Piece 4 uses it to set angleOffset so that its drawn
                        // angle, angle + angleOffset, becomes π, -π/2, 0 or π/2 whatever the
                        // tile's own angle.
                        Vector2 comparisonVector = puzzleTile.boardPosition - tileNeighbor;

                        // A wrapped neighbour is more than one cell away. Normalizing and flipping
                        // the vector turns it into the unit step it would be across the wrap.
                        if (comparisonVector.Length() > 1)
                        {
                            // Example: a tile in column 1 fed across the wrap from column 5 gives
                            // (-4,0), which becomes (-1,0) and then (1,0), the same as a neighbour
                            // in column 0.
                            comparisonVector.Normalize();
                            comparisonVector *= -Vector2.One;
                        }
                        // value to compare to my current position        
                        if (puzzleTile.puzzlePieceIndex == 5)
                        {
                            // For piece 5 the matching directions play frames in reverse and use
                            // the second initial-infect sprite; the rest use the first.
                            if ((angleAsAWholeMultiple == 0 && comparisonVector == DirectionVector.Down) ||
                                (angleAsAWholeMultiple == 1 && comparisonVector == DirectionVector.Left) ||
                                (angleAsAWholeMultiple == 2 && comparisonVector == DirectionVector.Up) ||
                                (angleAsAWholeMultiple == 3 && comparisonVector == DirectionVector.Right))
                            {
                                puzzleTile.playFramesInReverse = true;
                                node.puzzleTile.PuzzleTileInitialInfect = node.puzzleTile.PuzzleTileInitialInfectContainer.animSprites[1];
                            }
                            else
                            {
                                puzzleTile.playFramesInReverse = false;
                                node.puzzleTile.PuzzleTileInitialInfect = node.puzzleTile.PuzzleTileInitialInfectContainer.animSprites[0];
                            
                            }
                        }
                        // works for mid piece
                        if (puzzleTile.puzzlePieceIndex == 1)
                        {
                            // Piece 1 only picks forward or reverse frames.
                            if ((angleAsAWholeMultiple == 0 && comparisonVector == DirectionVector.Left) ||
                                (angleAsAWholeMultiple == 1 && comparisonVector == DirectionVector.Up) ||
                                (angleAsAWholeMultiple == 2 && comparisonVector == DirectionVector.Right) ||
                                (angleAsAWholeMultiple == 3 && comparisonVector == DirectionVector.Down))
                                puzzleTile.playFramesInReverse = true;
                            else
                                puzzleTile.playFramesInReverse = false;

                        }

                        // works for curve piece
                        else if (puzzleTile.puzzlePieceIndex == 0)
                        {


                            // Curve pieces record whether energy came from the right or from
                            // below, and energized ones become infected in every branch.
                            if ((angleAsAWholeMultiple == 0 && comparisonVector == DirectionVector.Left) ||
                                (angleAsAWholeMultiple == 1 && comparisonVector == DirectionVector.Up) ||
                                (angleAsAWholeMultiple == 2 && comparisonVector == DirectionVector.Right) ||
                                (angleAsAWholeMultiple == 3 && comparisonVector == DirectionVector.Down))
                            {
                                puzzleTile.flipAnimationHorizontal = false;
                                puzzleTile.fromBelow = false;
                                puzzleTile.fromRight = true;
                                if (puzzleTile.energized)
                                {
                                    puzzleTile.setAnimState(PuzzleTileAnimState.infected);
                                }
                            }

                            else if ((angleAsAWholeMultiple == 0 && comparisonVector == DirectionVector.Up) ||
                                     (angleAsAWholeMultiple == 1 && comparisonVector == DirectionVector.Right) ||
                                     (angleAsAWholeMultiple == 2 && comparisonVector == DirectionVector.Down) ||
                                     (angleAsAWholeMultiple == 3 && comparisonVector == DirectionVector.Left))
                            {
                                puzzleTile.flipAnimationHorizontal = false;
                                puzzleTile.fromBelow = true;
                                puzzleTile.fromRight = false;
                                if (puzzleTile.energized)
                                {
                                    puzzleTile.setAnimState(PuzzleTileAnimState.infected);
                                }
                            }


                            else
                            {
                                puzzleTile.flipAnimationHorizontal = false;
                                puzzleTile.fromBelow = false;
                                puzzleTile.fromRight = false;
                                // Only this branch resets energyAnimTimeCounter.
                                puzzleTile.energyAnimTimeCounter = 0.1f;
                                if (puzzleTile.energized)
                                {
                                    puzzleTile.setAnimState(PuzzleTileAnimState.infected);
                                }
                            }
                        }

                        //this is mid tiles
                        else if (puzzleTile.puzzlePieceIndex == 2)
                        {

                            // Piece 2 plays in reverse for a different set of directions than
                            // piece 1.
                            if ((angleAsAWholeMultiple == 0 && comparisonVector == DirectionVector.Up) ||
                                (angleAsAWholeMultiple == 1 && comparisonVector == DirectionVector.Right) ||
                                (angleAsAWholeMultiple == 2 && comparisonVector == DirectionVector.Down) ||
                                (angleAsAWholeMultiple == 3 && comparisonVector == DirectionVector.Left))
                            {
                                puzzleTile.playFramesInReverse = true;
                            }
                            else
                                puzzleTile.playFramesInReverse = false;
                        }
                        else if (puzzleTile.puzzlePieceIndex == 4)
                        {
                            //4R
                            if (comparisonVector == DirectionVector.Down)
                                puzzleTile.angleOffset = (float)Math.PI - puzzleTile.angle;

                            //4D
                            else if (comparisonVector == DirectionVector.Left)
                                puzzleTile.angleOffset = -(float)Math.PI / 2 - puzzleTile.angle;

                            //4L
                            else if (comparisonVector == DirectionVector.Up)
                                puzzleTile.angleOffset = -0 - puzzleTile.angle;

                            //4U
                            else if (comparisonVector == DirectionVector.Right)
                                puzzleTile.angleOffset = (float)Math.PI / 2 - puzzleTile.angle;

                        }
                    }
                }
            }
        }

        #endregion Post Walk Energy Handler

        public void applyAntidote(PuzzleTile RedTile)
        {
            // The sound, burst, timer reset and source marking happen even when the circuit turns
            // out to be complete.
            GameAudio.PlaySFX(SFXtracks.RedTileActivated);
            PuzzleTile.PuzzleTimeKillerTileBurst.PlayOnce(null);
            this.redTileInitiatedEndGameTimer = 0;
            RedTile.isRTEnergySource = true;
            RedTile.energized = false;
            RedTile.energizing = false;

            // If the rest of the circuit is already energized, the red tile does not end the game.
            // It is only marked as the source of a burst.
            if (this.circuitCompletelyEnergized(true))
                return;

            walkBackFromRedTile(RedTile);

            // Tiles caught mid-energize are stopped after the walk back.
            foreach (Node node in nodes)
            {
                if (node.puzzleTile != null && node.puzzleTile.energizing)
                {
                    node.puzzleTile.energizing = false;
                }
            }


            // Spiders and worms stop moving before listeners hear of the red tile.
            FreezeCharacters();
            if (this.RedTileActivated != null)
                this.RedTileActivated(this, null);
        }

        void FreezeCharacters()
        {
            #region Freeze Search Lines
            if (this.searchLines != null)
                foreach (SearchLine searchLine in this.searchLines)
                {
                    if (searchLine != null)
                    {
                        searchLine.freezePosition = true;
                    }
                }
            #endregion Freeze Search Lines

            if (this.wormGame.worms != null)
                foreach (Tom worm in this.wormGame.worms)
                    if (worm != null)
                        worm.freezePosition = true;

        }

        public void clearEnergy(bool clearAllEnergy)
        {
            // Depths are zeroed and each energized tile is de-energized; unenergized tiles keep
            // their depths.
            foreach (Node node in nodes)
            {
                if (node.puzzleTile != null && node.puzzleTile.energized)
                {
                    node.puzzleTile.prevEnergyDepth = 0;
                    node.puzzleTile.energyDepth = 0;
                    node.puzzleTile.relativeEnergyDepth = 0;
                    node.puzzleTile.deEnergize();
                    // The whole source list is cleared while at least one energized tile exists.
                    // With none energized, the sources are kept.
                    if(clearAllEnergy)
                        energySourceTiles.Clear();
                }
            }
        }
        public int getEnergySpiderCount()
        {
            int numberOfEnergySpiders = 0;
            // Counts spiders of the energy variant only.
            for (int i = 0; i < searchLines.Count; i++)
            {
                if (searchLines[i].variant == SpiderVariantEnum.energy)
                {
                    numberOfEnergySpiders++;
                }
            }
            return numberOfEnergySpiders;
        }

        public bool AllSpidersDisabled()
        {
            // Returns true for a board with no spiders at all.
            for (int i = 0; i < this.searchLines.Count; i++)
                if (searchLines[i].enabled)
                    return false;
            return true;
        }

        public void spawnSlugs(int numSlugs)
        {
            // Picks spawn nodes, recording the picks for syncEnemySpawnNodes, then creates one
            // slug per node with its list index as its number.
            List<Node> nodeList = getEnemySpawnNodes(numSlugs);

            foreach (Node node in nodeList)
            {
                slugs.Add(new Slug());
                slugs[slugs.Count - 1].InitializeForBoard(this, Slug.Length, node.boardPosition, Color.PaleGoldenrod, slugs.Count - 1);
            }

        }

        public void spawnAndSyncSlugs(int numSlugs)
        {
            // Same as spawnSlugs, but the nodes come from replaying the recorded picks, so the
            // same enemyNodes list yields the same spawn nodes as the recorded run.
            List<Node> nodeList = syncEnemySpawnNodes(numSlugs);

            foreach (Node node in nodeList)
            {
                slugs.Add(new Slug());
                slugs[slugs.Count - 1].InitializeForBoard(this, Slug.Length, node.boardPosition, Color.PaleGoldenrod, slugs.Count - 1);
            }

        }


        /// <summary>
        /// Records each chosen index into enemyNodeIndices so syncEnemySpawnNodes can repeat the
        /// same picks. The indices are positions in the shrinking list, and the byte cast needs
        /// fewer than 256 enemy nodes.
        /// </summary>
        private List<Node> getEnemySpawnNodes(int numNodes)
        {
            // Asking for as many as the enemy nodes or more returns the live enemyNodes list
            // itself, without recording any indices.
            if (numNodes >= enemyNodes.Count)
                return enemyNodes;

            List<Node> nodeList = new List<Node>();
            List<Node> tempList = new List<Node>(enemyNodes);

            for (int i = 0; i < numNodes; i++)
            {
                // Example: with 10 nodes left and a roll of 23, position 3 is taken and recorded
                // as 3.
                int random = rand.Next() % tempList.Count;
                enemyNodeIndices.Add((byte)random);
                nodeList.Add(tempList[random]);
                tempList.RemoveAt(random);
            }

            return nodeList;
        }

        private List<Node> syncEnemySpawnNodes(int numNodes)
        {
            if (numNodes >= enemyNodes.Count)
                return enemyNodes;

            List<Node> nodeList = new List<Node>();
            List<Node> tempList = new List<Node>(enemyNodes);

            for (int i = 0; i < numNodes; i++)
            {
                // Replays the indices in the order recorded. The removals must match exactly, or
                // the positions point at different nodes.
                int random = enemyNodeIndices[i];
                nodeList.Add(tempList[random]);
                tempList.RemoveAt(random);
            }

            return nodeList;
        }
        public void updateLevelTiles(Level level)
        {

            if (level.usePuzzleDescrip)
            {
                // Each TileData names a board position whose existing puzzle tile is updated, so
                // the position must hold a tile.
                foreach (TileData t in level.puzzleDescription.levelTiles)
                {

                    PuzzleTile currentTile = getNode(t.boardPosition).puzzleTile;
                    currentTile.updateTileData(t);
                    if (currentTile.variant == PuzzleTileVariant.killTile)
                    {
                        // Kill tiles route their hit event to applyAntidote through
                        // Board_RedTileHitEvent.
                        currentTile.RedTileHitEvent += new EventHandler(Board_RedTileHitEvent);
                    }
                }
            }
        }

        public void spawnLevelSpiders()
        {
            // Spiders and slugs come only from the current puzzle level's description; without
            // one, nothing spawns.
            Level level = globalSettings.getCurrentLevel(GameMode.Puzzle);

            if (level.usePuzzleDescrip)
            {
                // One ID counter runs across both spider kinds, in description order.
                int ID = 0;
                foreach (SpiderData s in level.puzzleDescription.levelSpiders)
                {
                    if(s.variant == SpiderVariantEnum.chasing)
                    {
                        searchLines.Add(new ChasingSearchLine(this, wormGame.worms, s.boardPosition, s.speed, s.scale, s.numEnergy, ID++));
                        searchLines[searchLines.Count - 1].setVariant(s.variant);
                    }
                    else
                    {
                        searchLines.Add(new BounceSearchLine(this, wormGame.worms, s.boardPosition, s.speed, s.scale, s.numEnergy, ID++));
                        searchLines[searchLines.Count - 1].setVariant(s.variant);
                    }
                }

                // Slugs are numbered by their index in the slugs list.
                foreach (SlugData slugData in level.puzzleDescription.levelSlugs)
                {
                    slugs.Add(new Slug());
                    slugs[slugs.Count - 1].InitializeForBoard(this, Slug.Length, slugData.boardPosition, Color.PaleGoldenrod, slugs.Count - 1);
                }
            }
        }

        public void spawnSpiders(int numSpiders, int numEnergy, int numIndestructable)
        {
            // Energy and then indestructible variants go to the first spiders spawned.
            List<Node> nodeList = getSpiderSpawnNodes(numSpiders);
            int ID = 0;
            foreach (Node node in nodeList)
            {

                // Speeds come from the global range, with min lowered to max when it is larger.
                int minSpeed = GlobalSettings.minSpiderSpeed;
                int maxSpeed = GlobalSettings.maxSpiderSpeed;

                minSpeed = System.Math.Min(minSpeed, maxSpeed);
                // Random.Next excludes its upper bound, so maxSpeed itself is never chosen. When
                // min equals max, the result is min.
                int spawnSpeed = rand.Next(minSpeed, maxSpeed);
                // Random spawns always use scale 1 and no energy.
                searchLines.Add(new BounceSearchLine(this, wormGame.worms, node.boardPosition, spawnSpeed, 1.0f, 0, ID++));
                // Energy variants are assigned first, then indestructible ones. The rest stay with
                // the default variant.
                if (numEnergy > 0)
                {
                    searchLines[searchLines.Count - 1].setVariant(SpiderVariantEnum.energy);
                    numEnergy--;
                }
                else if (numIndestructable > 0)
                {
                    searchLines[searchLines.Count - 1].setVariant(SpiderVariantEnum.indestructable);
                    numIndestructable--;
                }
            }
        }

        private List<Node> getSpiderSpawnNodes(int numNodes)
        {
            List<Node> nodeList = new List<Node>();
            List<Node> tempList = new List<Node>(enemyNodes);

            Node node;

            for (int i = 0; i < numNodes; i++)
            {

                // Stops early once every node has been used or removed as a mirror, so fewer
                // spiders than asked may spawn.
                if (tempList.Count <= 0)
                    break;

                int random = rand.Next() % tempList.Count;
                node = tempList[random];
                nodeList.Add(node);
                tempList.RemoveAt(random);
                // Also removes the node directly across the board, so no two spiders start facing
                // each other on the same line.
                tempList.Remove(getMirrorEnemyNode(node));
            }
            return nodeList;
        }

        /// <summary>
        /// Returns the node across from this one on the same row or column. Corner and interior
        /// nodes give the first matching axis or null.
        /// </summary>
        public Node getMirrorEnemyNode(Node node)
        {
            // Example: on a 10 × 6 board, node (0,3) mirrors to (9,3) and node (4,0) to (4,5).
            if (node.boardPosition.X == 0)
                return getNode(new Vector2(boardDimension.X - 1, node.boardPosition.Y));
            else if (node.boardPosition.X == boardDimension.X - 1)
                return getNode(new Vector2(0, node.boardPosition.Y));
            else if (node.boardPosition.Y == 0)
                return getNode(new Vector2(node.boardPosition.X, boardDimension.Y - 1));
            else if (node.boardPosition.Y == boardDimension.Y - 1)
                return getNode(new Vector2(node.boardPosition.X, 0));

            return null;
        }


        public short[] getTerritoryCount()
        {
            // Returns the live array, so callers see later updates.
            return territoryCount;
        }

        public short[] getTerritoryPlaces()
        {
            return territoryPlaces;
        }

        public void updateTerritoryCount()
        {
            int i;
            // Counts start from zero on each update.
            for (i = 0; i < territoryCount.Length; i++)
            {
                territoryCount[i] = 0;
            }

            foreach (Node node in nodes)
            {

                if (node.territoryTile != null && node.territoryTile.Owner != null)
                {
                    // Counts owned tiles that are energized or energizing, leaving out sources.
                    // Owners whose index is outside the array are ignored.
                    if (node.territoryTile.energizing || node.territoryTile.energized)
                    {
                        if (!node.territoryTile.energySource)
                        {
                            int index = node.territoryTile.Owner.creatureNum;
                            if (index >= 0 && index < territoryCount.Length)
                                territoryCount[index]++;
                        }
                    }
                }
            }

            // getTerritoryLeader gives -1 on a tie, which the cast keeps.
            int newTopPlayer = (int)this.getTerritoryLeader();

            // The cheer plays only when a new single leader appears. Ties (-1) keep the previous
            // leader.
            if (newTopPlayer != -1 && newTopPlayer != topPlayer)
            {
                topPlayer = newTopPlayer;
                if (!GlobalSettings.onMainMenu || GlobalSettings.enableEmotionSoundsOnMainMenu)
                {
                    // A new Random created with a time seed in quick succession can repeat values.
                    // It picks one of three taunt tracks.
                    Random rand = new Random();
                    int trackPicker = rand.Next(0, 3);
                    SFXtracks track = SFXtracks.None;
                    switch (trackPicker)
                    {
                        case 0:
                            track = SFXtracks.TerritoryTaken1;
                            break;
                    
                        case 1:
                        track = SFXtracks.TerritoryTaken2;
                        break;
                    
                        case 2:
                            track = SFXtracks.TerritoryTaken3;
                            break;
                   
                    }

                    GameAudio.PlayChainedSFXs(new List<SFXtracks>() { SFXtracks.CrowdCheer, track });

                }
                else
                    GameAudio.PlaySFX(SFXtracks.CrowdCheer);
            }

            updateTerritoryPlaces();
        }

        /// <summary>
        /// Ranks players by count, highest first. Each matched sorted slot is marked -1, so tied
        /// players get separate consecutive places, with the lower index first.
        /// </summary>
        public void updateTerritoryPlaces()
        {
            // Example: counts [3,5,3] sort to [5,3,3]; player 0 gets place 1, player 1 place 0,
            // and player 2, finding that slot used, gets place 2.
            int[] tempCount = new int[territoryCount.Length];
            territoryCount.CopyTo(tempCount, 0);

            Array.Sort(tempCount);
            Array.Reverse(tempCount);

            for (short i = 0; i < territoryCount.Length; i++)
            {
                for (short j = 0; j < tempCount.Length; j++)
                {
                    if (territoryCount[i] == tempCount[j])
                    {
                        territoryPlaces[i] = j;
                        tempCount[j] = -1;
                        break;
                    }
                }
            }
        }



        /// <summary>
        /// Returns the index of the strictly highest count, or -1 on a tie for the lead. A tie with
        /// an earlier leader is cleared once a higher count appears.
        /// </summary>
        public short getTerritoryLeader()
        {
            // Example: [4,4,6] ties at index 1, then 6 takes the lead and clears the tie, giving
            // 2; [6,4,4] gives 0 and [5,5] gives -1.
            short leader = 0;
            bool tie = false;
            for (short i = 1; i < territoryCount.Length; i++)
            {
                if (territoryCount[i] == territoryCount[leader])
                {
                    tie = true;
                }
                else if (territoryCount[i] > territoryCount[leader])
                {
                    leader = i;
                    tie = false;
                }
            }
            if (tie)
            {
                return -1;
            }
            return leader;
        }

        public short getTileCount()
        {
            return numTiles;
        }
        public Node getRandomSafeSpawnNode()
        {
            List<Node> validSafeNodes = new List<Node>();

            List<Node> tempList = new List<Node>(safeNodes);
            // Tries random safe nodes without repeating. If all are occupied the list empties and
            // the result is null, as in getClosestSafeSpawnNode.
            for (int i = 0; i < safeNodes.Count; i++)
            {
                // Each try picks among the nodes not yet tried.
                int random = rand.Next() % tempList.Count;
                if (tempList[random].isOccupied() == false)
                {
                    return tempList[random];
                }
                tempList.RemoveAt(random);
            }
            return null;
        }

        public Node getClosestSafeSpawnNode(Tom deadWorm, Vector2 impulse, float timeOfSimulation, float impluseScale)
        {
            try
            {
                Vector2 deadWormPosition = deadWorm.ScreenPosition;

                Vector2 tempImpulse = impulse;
                // The impulse is divided by the scale before the simulation.
                tempImpulse.X = tempImpulse.X / impluseScale;
                tempImpulse.Y = tempImpulse.Y / impluseScale;
                float elapsedTime = 0;
                // Simulates the knockback with 1/60 s steps, each step bleeding 1/60 of the
                // impulse. This predicts where the dead worm lands before picking the nearest free
                // safe node.
                while (elapsedTime < timeOfSimulation)
                {
                    // Example: an impulse of 60 becomes 59 on the first step and moves the
                    // position by 59.
                    tempImpulse -= tempImpulse * (float)0.01666667;
                    deadWormPosition.X += tempImpulse.X;
                    deadWormPosition.Y += tempImpulse.Y;
                    elapsedTime += (float)0.01666667;
                }
                List<Node> tempList = new List<Node>();
                Node returnNode = null;
                float tempDistance;
                float minimumDistance = float.MaxValue;
                int numberOfSafeNodes = safeNodes.Count;
                // we get the closest distance that is not occupied
                for (int i = 0; i < numberOfSafeNodes; i++)
                {
                    if (safeNodes[i].isOccupied() == false)
                    {
                        // Distances are measured to each free safe node's centre after
                        // MakeScreenSafe.
                        tempDistance = Vector2.Distance(deadWormPosition, ScreenSafe.MakeScreenSafe(safeNodes[i].screenPositionC));
                        if (tempDistance < minimumDistance)
                        {
                            returnNode = safeNodes[i];
                            minimumDistance = tempDistance;
                        }
                    }
                }
            
                // If every safe node is occupied, the worm's previous node is used if it is safe.
                // Otherwise the result is null.
                if(returnNode ==null && getNode(deadWorm.prevBoardPosition).isSafe())
                {
                    returnNode = getNode(deadWorm.prevBoardPosition);

                }
                return returnNode;
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// This method returns a list of searchlines that will pass through a specific node.
        /// </summary>
        /// <param name="node">The node that we want to query against</param>
        /// <returns>List of spider lines that will pass through this node</returns>
        public List<SearchLine> getSearchersThatPass(Node node)
        {
            List<SearchLine> returnLines = new List<SearchLine>();

            foreach (SearchLine line in searchLines)
            {
                // A spider counts if it started on the node's row or column. Chasing spiders
                // always count, since they can reach anywhere.
                if (line.startBoardPosition.X == node.boardPosition.X || line.startBoardPosition.Y == node.boardPosition.Y)
                {
                    returnLines.Add(line);
                }
                else if (line.variant == SpiderVariantEnum.chasing)
                {
                    returnLines.Add(line);
                }
            }
            return returnLines;
        }
        #endregion
        #region territory methods

        public List<Tom> GetActiveOnBoardToms()
        {
            // Returns null when there is no game or no worms, and an empty list when every worm is
            // disabled or on a safe graph component.
            if (wormGame != null && wormGame.worms != null && wormGame.worms.Count > 0)
            {
                int numActive = wormGame.worms.Count;
                
                List<Tom> tempList = new List<Tom>(numActive);
                for (int i = 0; i < numActive; i++)
                {
                    
                    if(wormGame.worms[i].enabled && !wormGame.worms[i].currentGraphComp.safe)
                    {
                        tempList.Add(wormGame.worms[i]);
                    }
                }
                return tempList;
            }
            return null;

        }

        public bool circuitCompletelyEnergized()
        {
            return circuitCompletelyEnergized(false);
        }

        /// <summary>
        /// Sources, diffuse tiles and kill tiles are not counted. Unless ignored, every other tile
        /// must have been energized for at least 0.2 s and must not be rotating.
        /// </summary>
        public bool circuitCompletelyEnergized(bool ignoreTimeEnergized)
        {
            foreach (Node node in nodes)
            {
                

                // Source, diffuse and kill tiles are skipped entirely.
                if (node.puzzleTile != null && node.puzzleTile.animState != PuzzleTileAnimState.source &&
                    node.puzzleTile.variant != PuzzleTileVariant.diffuseTile &&
                    node.puzzleTile.variant != PuzzleTileVariant.killTile)
                {
                    if (!node.puzzleTile.energized || node.puzzleTile.rotating)
                        return false;

                    if (!ignoreTimeEnergized && node.puzzleTile.timeEnergized < 0.2f)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Assigns random puzzle tile rotations to every puzzle tile on the board.
        /// </summary>
        public void ShuffleRotations()
        {
            foreach (Node node in nodes)
            {
                if (node.puzzleTile != null)
                {
                    

                    // A random quarter-turn index from 0 to 3; the tile is then reinitialized and
                    // de-energized with its depth cleared.
                    node.puzzleTile.puzzlePieceRotateIndex = rand.Next() % 4;
                    node.puzzleTile.Initialize();
                    node.puzzleTile.deEnergize();

                    node.puzzleTile.prevEnergyDepth = node.puzzleTile.energyDepth;
                    node.puzzleTile.energyDepth = 0;
                    node.puzzleTile.relativeEnergyDepth = 0;

                }
                // This runs inside the loop, so the energy walk is redone once per node.
                walkEnergy(energySourceTiles);
            }
        }

        // This handles a single energy burst.  meaning it could fire a burst visual when the wormGame state is locked.

        public void fireCollisionEnergyBurst(Node energyTileNode, Vector2 collisionPosition)
        {
            // Only one burst plays at a time. Later calls are ignored until infectionAnimationDone
            // clears the flag.
            if (!this.energyBurst)
            {
                // The shared burst animation calls infectionAnimationDone when it finishes, which
                // allows the next burst.
                SharedTextureContent.infectionBurstAnimation.PlayOnce(infectionAnimationDone);
                this.energyBurstPosition = ScreenSafe.MakeScreenSafe(energyTileNode.puzzleTile.ScreenPosition);

                // Direction from the collision to the tile, used only to choose the flip and
                // rotation.
                Vector2 spriteDir = energyBurstPosition - collisionPosition;
                spriteDir.Normalize();

                // Orients the burst away from the collision point. Only the branch with no flip
                // and X > 0 turns it.
                this.energyBurstRotate = 0;
                if (spriteDir.X < 0 && spriteDir.Y < 0)
                {
                    this.energyBurstSE = SpriteEffects.FlipVertically;
                }
                else
                {
                    if (spriteDir.X > 0)
                    {
                        if (spriteDir.Y > 0)
                        {
                            this.energyBurstSE = SpriteEffects.FlipHorizontally;
                        }
                        else
                        {
                            this.energyBurstSE = SpriteEffects.None;
                            this.energyBurstRotate = MathHelper.ToRadians(180);
                        }
                    }
                    else
                    {
                        this.energyBurstSE = SpriteEffects.None;
                        this.energyBurstRotate = 0;
                    }
                }

                // The burst tile's neutralization will also start the red-tile end timer.
                energyTileNode.puzzleTile.SourceNeutralizedEvent += new EventHandler(puzzleTile_SourceNeutralizedEvent);
                this.energyBurstScale = energyTileNode.puzzleTile.scale;
                this.energyBurst = true;
            }
        }

        public void fireCollisionEnergyBurst2(PuzzleTile puzzleTile, Vector2 screenPosition,Vector2 scale, Vector2 collisionPosition)
        {
            if (!this.energyBurst)
            {
                // Same as fireCollisionEnergyBurst, but position and scale come from the caller
                // and the tile may be null.
                SharedTextureContent.infectionBurstAnimation.PlayOnce(infectionAnimationDone);
                this.energyBurstPosition = ScreenSafe.MakeScreenSafe(screenPosition);

                Vector2 spriteDir = energyBurstPosition - collisionPosition;
                spriteDir.Normalize();

                if (spriteDir.X < 0 && spriteDir.Y < 0)
                {
                    this.energyBurstSE = SpriteEffects.FlipVertically;
                }
                else
                {
                    if (spriteDir.X > 0)
                    {
                        if (spriteDir.Y > 0)
                        {
                            this.energyBurstSE = SpriteEffects.FlipHorizontally;
                        }
                        else
                        {
                            this.energyBurstSE = SpriteEffects.None;
                            this.energyBurstRotate = MathHelper.ToRadians(180);
                        }
                    }
                    else
                    {
                        this.energyBurstSE = SpriteEffects.None;
                        this.energyBurstRotate = 0;
                    }
                }
                if(puzzleTile !=null)
                    puzzleTile.SourceNeutralizedEvent += new EventHandler(puzzleTile_SourceNeutralizedEvent);

                this.energyBurstScale = scale;
                this.energyBurst = true;
            }
        }

        void infectionAnimationDone()
        {
            // Clearing the flag lets the next collision fire a burst and stops Update and Draw
            // handling this one.
            this.energyBurst = false;
        }



        /// <summary>
        /// If any source is a kill tile, the game fails at once and energy never flows. Otherwise
        /// energy is walked from all sources.
        /// </summary>
        public void TryStartEnergyFlow()
        {
            bool redTileFireBurst = false;
            if (this.energySourceTiles != null && this.energySourceTiles.Count > 0)
            {
                foreach (PuzzleTile p in this.energySourceTiles)
                {
                    // The first kill-tile source found freezes characters, starts failure and
                    // plays the red-tile burst, and no energy walk follows.
                    if (p.variant == PuzzleTileVariant.killTile)
                    {
                        redTileFireBurst = true;
                        this.FreezeCharacters();
                        wormGame.BeginGameFailure(true);
                        p.isRTEnergySource = true;
                        GameAudio.PlaySFX(SFXtracks.RedTileActivated);
                        PuzzleTile.PuzzleTimeKillerTileBurst.PlayOnce(null);
                        break;
                    }

                }
            }

            if (!redTileFireBurst)
                walkEnergy(this.energySourceTiles);
        }

        private void UpdateInfectionPulseSpeed()
        {
            float infectionCount = 0;
            float totalCount = 0;

            foreach (Node node in nodes)
            {
                // Diffuse and kill tiles count toward neither total.
                if (node.puzzleTile != null && node.puzzleTile.variant != PuzzleTileVariant.diffuseTile && node.puzzleTile.variant != PuzzleTileVariant.killTile)
                {
                    if (node.puzzleTile.animState == PuzzleTileAnimState.infected)
                    {
                        infectionCount++;
                    }

                    totalCount++;
                }
            }

            if (totalCount > 0)
            {
                // Animations speed up as infection spreads. Duration goes from 1.0 with nothing
                // infected down to 0.5 when everything is infected. Example: half infected gives
                // 0.75.
                float infectedRatio = 1.0f - (infectionCount / totalCount);

                float minValue =  .5f;
                float maxValue = 1;

                float difference = maxValue - minValue;

                float duration = difference * infectedRatio;

                duration += minValue;

                foreach (Node node in nodes)
                {

                    if (node.puzzleTile != null && node.puzzleTile.variant != PuzzleTileVariant.diffuseTile && node.puzzleTile.variant != PuzzleTileVariant.killTile)
                    {
                        // Only the counted kinds of tile get the new duration.
                        node.puzzleTile.AnimTexture.animDuration = duration;
                    }
                }

                if (GlobalSettings.wrapAround)
                {
                    // The shared wrap animations follow the same duration.
                    PuzzleTile.PuzzleTileInfectedWrap.animDuration = duration;
                    PuzzleTile.PuzzleTileInfectedWrapReverse.animDuration = duration;
                }
            }


        }

        public void addEnergyTile(PuzzleTile energyTileCandidate)
        {
            // A tile is ignored if null or already a source. Each added source subscribes to
            // neutralization, so the red-tile end timer can start.
            if (!this.energySourceTiles.Contains(energyTileCandidate) && energyTileCandidate != null)
            {

                // Subscribed before the tile is listed, and the tile enters the
                // initializing-source state.
                energyTileCandidate.SourceNeutralizedEvent += new EventHandler(puzzleTile_SourceNeutralizedEvent);
                energyTileCandidate.setAnimState(PuzzleTileAnimState.initalizingSource);
                this.energySourceTiles.Add(energyTileCandidate);

            }
        }

        /// <summary>
        /// Adds or removes the tile as a source, then rewalks energy either way.
        /// </summary>
        public void toggleEnergyTile(PuzzleTile energyTileCandidate)
        {
            if (!this.energySourceTiles.Contains(energyTileCandidate))
            {
                // A new source has its direction flags reset so its animation starts plain.
                this.energySourceTiles.Add(energyTileCandidate);
                energyTileCandidate.playFramesInReverse = false;
                energyTileCandidate.flipAnimationHorizontal = false;
                energyTileCandidate.fromBelow = false;
                energyTileCandidate.fromRight = false;
            }
            else if (this.energySourceTiles.Contains(energyTileCandidate))
            {
                // A removed source is de-energized before the walk.
                this.energySourceTiles.Remove(energyTileCandidate);
                energyTileCandidate.deEnergize();
            }

            // Energy is rewalked after either change, or failure starts if a kill tile is now a
            // source.
            TryStartEnergyFlow();
        }

        public void removeEnergyTile(PuzzleTile energyTileCandidate)
        {
            // Only removes from the list; nothing is de-energized or rewalked.
            this.energySourceTiles.Remove(energyTileCandidate);
        }

        public void WriteToFile(string file)
        {
            // The full path is the folder prefix plus the given name.
            string filepath = levelFilesRoot + file;
            // OpenOrCreate does not truncate the file, so a shorter write leaves old bytes at the
            // end.
            var fs = new System.IO.FileStream(filepath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite);
            var fw = new System.IO.StreamWriter((System.IO.Stream)fs);

            // Writes every tile position from (1,1), one board row per line. Positions without a
            // tile are skipped.
            for (int y = 0; y < (int)boardDimension.Y - 1; y++)
            {
                // Each line covers x from 0 to dimX - 2, reading node (x+1, y+1).
                for (int x = 0; x < (int)boardDimension.X - 1; x++)
                {
                    Node node = getNode(new Vector2((float)x + 1, (float)y + 1));
                    if (node != null && node.puzzleTile != null)
                    {
                        int ptype = node.puzzleTile.puzzlePieceIndex;
                        // Rotation is stored in quarter turns, wrapped into 0 to 3. Example: -90°
                        // gives -1, which becomes 3.
                        int rot = (int)Math.Round(MathHelper.ToDegrees(node.puzzleTile.angle) / 90f);
                        char pType;
                        switch (node.puzzleTile.variant)
                        {
                            case PuzzleTileVariant.baseTile:
                                pType = 'b';
                                break;

                            case PuzzleTileVariant.diffuseTile:
                                pType = 'i';
                                break;

                            case PuzzleTileVariant.killTile:
                                pType = 'k';
                                break;

                            case PuzzleTileVariant.rockMaterialTile:
                                pType = 'r';
                                break;

                            case PuzzleTileVariant.unmovableTile:
                                pType = 'u';
                                break;
                            case PuzzleTileVariant.mysteryTile:
                                pType = 'm';
                                break;

                            default:
                                pType = 'b';
                                break;
                        }
                        rot %= 4;
                        if (rot < 0)
                            rot += 4;
                        // Each tile is written as t, piece index, rotation and variant letter,
                        // then a tab, so piece 1 at 270 degrees on a base tile gives t13b.
                        fw.Write("t{0}{1}{2}\t", ptype, rot, pType);
                    }
                }
                fw.WriteLine();
            }
            // A fixed closing line ends the file.
            fw.WriteLine("HELLO DOLLY\t");
            fw.Close();
            fs.Close();
        }

        #region TileGroups
        /// <summary>
        /// Returns the tiles of every group whose tiles all appear in the given list. A group with
        /// no tiles always matches.
        /// </summary>
        public List<Tile> getClaimedGroupTiles(List<Tile> tiles)
        {
            List<Tile> groupTiles = new List<Tile>();
            int[] tileCount = new int[territoryGroups.Count];
            int j;

            // The foreach casts each item to TerritoryTile, so a list holding another tile type
            // throws InvalidCastException.
            foreach (TerritoryTile tile in tiles)
            {
                for (j = 0; j < territoryGroups.Count; j++)
                {
                    if (territoryGroups[j].tiles.Contains(tile))
                    {
                        tileCount[j]++;
                    }
                }
            }

            for (j = 0; j < territoryGroups.Count; j++)
            {
                // Example: a group of 3 tiles matches only when all 3 were in the list.
                if (tileCount[j] == territoryGroups[j].tiles.Count)
                {
                    groupTiles.AddRange(territoryGroups[j].tiles);
                }
            }

            return groupTiles;
        }

        /// <summary>
        /// getNode indexes the array directly, so on a border node the off-board neighbour throws
        /// instead of returning null.
        /// </summary>
        public List<Node> getAdjacentNodes(Node node)
        {
            List<Node> adjacentNodes = new List<Node>();
            Node adjacentNode = null;

            adjacentNode = this.getNode(new Vector2(node.boardPosition.X - 1, node.boardPosition.Y));
            if (adjacentNode != null)
            {
                adjacentNodes.Add(adjacentNode);
            }

            adjacentNode = this.getNode(new Vector2(node.boardPosition.X + 1, node.boardPosition.Y));
            if (adjacentNode != null)
            {
                adjacentNodes.Add(adjacentNode);
            }

            adjacentNode = this.getNode(new Vector2(node.boardPosition.X, node.boardPosition.Y - 1));
            if (adjacentNode != null)
            {
                adjacentNodes.Add(adjacentNode);
            }

            adjacentNode = this.getNode(new Vector2(node.boardPosition.X, node.boardPosition.Y + 1));
            if (adjacentNode != null)
            {
                adjacentNodes.Add(adjacentNode);
            }

            return adjacentNodes;
        }
        #endregion
        public void createTerritoryEnergySources()
        {
            // Worms are matched to player slots by list position, while the novice check uses each
            // worm's creature number.
            for (int i = 0; i < wormGame.worms.Count; i++)
            {
                if (!globalSettings.playerNovice[wormGame.worms[i].creatureNum])
                {
                    // Relies on boardData having been filled in BoardId order by SetBoardData, so
                    // that the enum value is also the list index.
                    int boardIndex = (int)Id;
                    TerritoryTile territoryEnergyTileCandidate = null;
                    Node spawnPointNode = null;
                    int energyTileIndex = 0;

                    // The player slot (0 to 3) picks which source list is used. Worms past the
                    // fourth match no case and get no sources.
                    switch (i)
                    {
                        case 0:
                            foreach (Point point in boardData[boardIndex].P1_Board_Sources)
                            {

                                // The point indexes nodes directly, so it must lie on the board.
                                spawnPointNode = nodes[point.X, point.Y];
                                territoryEnergyTileCandidate = spawnPointNode.territoryTile;
                                energySourceTerritoryTiles.Add(territoryEnergyTileCandidate);
                                energyTileIndex = energySourceTerritoryTiles.Count - 1;
                                // Reads back the tile just added, which is the same object.
                                territoryEnergyTileCandidate = energySourceTerritoryTiles[energyTileIndex];
                                territoryEnergyTileCandidate.setAsEnergySource(wormGame.worms[i]);
                            }
                            break;
                        case 1:
                            foreach (Point point in boardData[boardIndex].P2_Board_Sources)
                            {

                                spawnPointNode = nodes[point.X, point.Y];
                                territoryEnergyTileCandidate = spawnPointNode.territoryTile;
                                energySourceTerritoryTiles.Add(territoryEnergyTileCandidate);
                                energyTileIndex = energySourceTerritoryTiles.Count - 1;
                                territoryEnergyTileCandidate = energySourceTerritoryTiles[energyTileIndex];
                                territoryEnergyTileCandidate.setAsEnergySource(wormGame.worms[i]);
                            }
                            break;
                        case 2:
                            foreach (Point point in boardData[boardIndex].P3_Board_Sources)
                            {

                                spawnPointNode = nodes[point.X, point.Y];
                                territoryEnergyTileCandidate = spawnPointNode.territoryTile;
                                energySourceTerritoryTiles.Add(territoryEnergyTileCandidate);
                                energyTileIndex = energySourceTerritoryTiles.Count - 1;
                                territoryEnergyTileCandidate = energySourceTerritoryTiles[energyTileIndex];
                                territoryEnergyTileCandidate.setAsEnergySource(wormGame.worms[i]);
                            }
                            break;
                        case 3:
                            foreach (Point point in boardData[boardIndex].P4_Board_Sources)
                            {

                                spawnPointNode = nodes[point.X, point.Y];
                                territoryEnergyTileCandidate = spawnPointNode.territoryTile;
                                energySourceTerritoryTiles.Add(territoryEnergyTileCandidate);
                                energyTileIndex = energySourceTerritoryTiles.Count - 1;
                                territoryEnergyTileCandidate = energySourceTerritoryTiles[energyTileIndex];
                                territoryEnergyTileCandidate.setAsEnergySource(wormGame.worms[i]);
                            }
                            break;
                    }
                }
            }
        }

        public void unlockTerritories(Tom worm)
        {
            // TerritoryTiles rebuilds its list from the nodes on each call.
            foreach (TerritoryTile tile in this.TerritoryTiles)
            {
                // Only the worm's own non-source tiles are unlocked.
                if (tile != null && tile.Owner == worm && !tile.energySource)
                {
                    tile.locked = false;
                }
            }
        }

        public void energyPulseActivate()
        {
            // Every source pulses at once.
            foreach (PuzzleTile puzzleTile in energySourceTiles)
            {
                puzzleTile.Pulse();
                puzzlePulseTimer = 0f;
            }

        }

        /// <summary>
        /// Passes the pulse only to connected tiles that are deeper and not already infecting.
        /// </summary>
        public void pulseNextTile(PuzzleTile prevTile)
        {
            foreach (PuzzleTile tempTile in prevTile.connectedTiles)
            {
                // Example: a tile at depth 3 passes the pulse to connected tiles at depth 4 or
                // more.
                if (tempTile.energyDepth > prevTile.energyDepth && tempTile.animState != PuzzleTileAnimState.infecting)
                {
                    tempTile.Pulse();
                }
            }
        }

        void Board_RedTileHitEvent(object sender, EventArgs e)
        {
            // The sender is the kill tile that was hit.
            applyAntidote((PuzzleTile)sender);
        }

        /// <summary>
        /// Starts the delay that Update turns into game over.
        /// </summary>
        void puzzleTile_SourceNeutralizedEvent(object sender, EventArgs e)
        {
            // Each neutralization restarts the delay from 0.
            this.sourceTileNeutralized = true;
            this.redTileInitiatedEndGameTimer = 0;
        }
        /// <summary>
        /// One entry per board size, in the order SetBoardData adds them, which matches the BoardId
        /// values.
        /// </summary>
        public static List<BoardData> boardData = new List<BoardData>();

        /// <summary>
        /// Maps a board's tile count, width × height, to its BoardId; filled only by SetBoardData.
        /// </summary>
        public static Dictionary<int, BoardId> boardIdTable = new Dictionary<int, BoardId>();

     
        #endregion
    }
}
