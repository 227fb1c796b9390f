/*
 * Models one rotatable square tile of a circuit puzzle board: which sides are open, which
 * neighbouring tiles it links to, and the animation and timing state that shows energy,
 * neutralization, pulses and rotation. LGC loads the shared sprite sheets into static lists once,
 * and each instance's Initialize builds its own sprites from those lists, so LGC has to run before
 * any Initialize. Energy spreads through walk, which stamps depth values along mutually connected
 * tiles. setupEnergyAnim or setupNeutralizeAnim turn those depths into countdowns that Update
 * spends frame by frame before calling energize, deEnergize or neutralize. Rotations either apply
 * at once or are animated by Update; when one ends, the open sides are stepped and the board may
 * walk energy again, while the editing methods change the tile's data and rebuild it through
 * Initialize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using CircuitGame.HelperRoutines;
using QuabeTo;
using CircuitGame.GameStateData;
using BRAVITROSteamWrapper;
using BackgroundAssetLoader = CircuitGame.HelperRoutines.CommonFileRoutines.BackgroundAssetLoader;

namespace CircuitGame
{
    public class PuzzleTile : Tile
    {
		#region LightcageSpecific
		/// <summary>
		/// Wrap bound for changeTileType, so that method cycles through indices 0 to 4; index 5
		/// comes from tile data or the clipboard instead.
		/// </summary>
		public static short numTileTypes = 5;
        /// <summary>
        /// Wrap bound for changeTileVariant; it matches the six entries of variantColors.
        /// </summary>
        public static short numTileVariants = 6;
        /// <summary>
        /// Static sprite lists shared by every tile and filled once by LGC; PuzzleTileTex,
        /// PuzzleTileSourceTex and the first six charged textures are indexed by puzzlePieceIndex.
        /// </summary>
        public static List<AnimSprite> PuzzleTileTex = new List<AnimSprite>();
        public static List<Texture2D> PuzzleTileChargedTex = new List<Texture2D>();
        public static List<Texture2D> PuzzleTileSourceTex = new List<Texture2D>();
        public static List<Texture2D> PuzzleTilePulseTex = new List<Texture2D>();
        /// <summary>
        /// One pair of infect sheets per entry; Initialize hands the pair at puzzlePieceIndex to an
        /// AnimSpriteContainer and uses its first sprite.
        /// </summary>
        public static List<List<Texture2D>> PuzzleTileInitialInfectTex = new List<List<Texture2D>>();
        public static AnimSprite PuzzleTileSourceCenter = null;
        public static AnimSprite PuzzleTileInitalizingSource = null;
        public static AnimSpriteMultiple mysteryAnimation = null;
        public static AnimSprite PuzzleTimeKillerTileBurst = null;
        public static AnimSprite PuzzleTileInfectedWrap = null;
        public static AnimSprite PuzzleTileInfectedWrapReverse = null;

        /// <summary>
        /// Raised from energize whenever a Red variant tile becomes energized.
        /// </summary>
        public event EventHandler RedTileHitEvent; // Pulsing for Red Variant

        /// <summary>
        /// Raised by neutralize only when the neutralized tile is an energy source;
        /// SourceInitalizedEvent is raised from sourceInitalizeEnded.
        /// </summary>
        public event EventHandler SourceNeutralizedEvent;
        public event EventHandler SourceInitalizedEvent;
        /// <summary>
        /// Seconds over which Update fades the blue channel of moveFlashcolor after TryUnmovable is
        /// set.
        /// </summary>
        private const float idiotFlashRate = .333f;

        /// <summary>
        /// The Tom holding this tile; setOwner fills it only when empty, and clearThisOwner
        /// releases it, waiting for any rotation to end first.
        /// </summary>
        public Tom owner = null;
        /// <summary>
        /// Set when clearThisOwner runs mid-rotation; Update clears the owner and this flag once
        /// the rotation counter reaches zero.
        /// </summary>
        private bool clearOwnerAfterRotate = false;

        private Node BRnode;

        public AnimSprite PuzzleTilePulse;
        public AnimSprite PuzzleTileInitialInfect;
        public AnimSpriteContainer PuzzleTileInitialInfectContainer;
        public AnimSprite PuzzleTileInfected;
        public AnimSprite PuzzleTileSource;
        public AnimSprite PuzzleTileInfectedT2;
        public AnimSprite PuzzleTileInfectedT3;
        public AnimSprite PuzzleTileBackground;        

        public int currentNumberOfFrames;
        public bool playFramesInReverse;
        public bool flipAnimationHorizontal;
        public PuzzleTileVariant variant = PuzzleTileVariant.Default;


        public static Texture2D LockTex = null;
        /// <summary>
        /// Set by LGC to the centre of LockTex.
        /// </summary>
        public static Vector2 lockTextureOrigin = Vector2.Zero;

        public static Texture2D UnmovableTex = null;

        public PuzzleTileAnimState animState;

        /// <summary>
        /// Tile across the wrap-around edge on the X axis; walk compares connected tiles against
        /// this and WrapNeighborY to flag energy that crosses the edge.
        /// </summary>
        private PuzzleTile wrapNeighborX;
        public PuzzleTile WrapNeighborX
        {
            get { return wrapNeighborX; }
            set { wrapNeighborX = value; }
        }
        private PuzzleTile wrapNeighborY;
        public PuzzleTile WrapNeighborY
        {
            get { return wrapNeighborY; }
            set { wrapNeighborY = value; }
        }

        /// <summary>
        /// Set on the receiving tile by its neighbour's walk when energy crosses a wrap edge;
        /// nothing in this class sets it back to false.
        /// </summary>
        private bool energizingFromWrappedNeighbor = false;
        public bool EnergizingFromWrappedNeighbor
        {
            get { return energizingFromWrappedNeighbor; }
        }

        public static Texture2D WrapAroundTile;
        public static Texture2D WrapAroundTileCharged;

        #region Mystery vars
        /// <summary>
        /// Starting value of the mystery countdown; MysteryTileCountdownRatio divides by it, and
        /// Initialize and deEnergize restore mysteryTileCountdown to it for Mystery tiles.
        /// </summary>
        private float mysteryTileInitialCountdown = 2;
        public static Texture2D mysteryTileTexture = null;
        public float mysteryTileCountdown = 2;
        #endregion
        #endregion
    
        /// <summary>
        /// Tiles that share a mutual open side with this one, refreshed by walk through
        /// getConnectedNeighbors.
        /// </summary>
        public List<PuzzleTile> connectedTiles = new List<PuzzleTile>();
        /// <summary>
        /// Shape index: selects the open sides in Initialize and the sprites from the static lists.
        /// </summary>
        public int puzzlePieceIndex = -1;
        /// <summary>
        /// Number of 90 degree steps Initialize applies through rotate after resetting the angle to
        /// 0.
        /// </summary>
        public int puzzlePieceRotateIndex = -1;
        public Color variantColor = Color.White;
        /// <summary>
        /// Per-axis factor fitting AnimTexture to the tile's on-screen span; computed in
        /// Initialize.
        /// </summary>
        public Vector2 scale = Vector2.Zero;

        /// <summary>
        /// Side length in board cells, from the X distance between the two corner nodes; used to
        /// find the other two corners.
        /// </summary>
        public int dimension = 1;
        /// <summary>
        /// Four slots indexed by the integer value of TileDirection, each holding the adjacent tile
        /// or null.
        /// </summary>
        public List<PuzzleTile> neighbors = new List<PuzzleTile>();
        /// <summary>
        /// Open sides of the tile in its current orientation; Initialize fills them from the shape
        /// and CompleteRotation steps them on each turn.
        /// </summary>
        public List<TileDirection> neighborConnections = new List<TileDirection>();
        private float _angle;
        public float angle {
            get
            {
                return _angle;
            }
            set 
            {
                _angle = value; 
            }
        }

        private float _angleOffset;
        public float angleOffset {
            get
            {
                return _angleOffset;
            }
            set
            {
                _angleOffset = value; 
            }
        }

        // temp variables for walking energy on board
        public float energyAnimTimeCounter = 0;
        /// <summary>
        /// Seconds left before the energize or de-energize timer starts; Update spends this first,
        /// then energyAnimTimeCounter.
        /// </summary>
        private float energyAnimDelayCounter = 0;
        private float energyNeutralizeAnimTimerCounter = 0;
        private float energyNeutralizeAnimDelayCounter = 0;
        /// <summary>
        /// Path length from an energy source as set by walk; walk treats 0 as not yet reached.
        /// </summary>
        public int energyDepth = 0;
        /// <summary>
        /// Depth held before the last change; walk restarts relative depth at 0 for tiles at or
        /// within it, and setupEnergyAnim skips tiles whose relative depth is 0.
        /// </summary>
        public int prevEnergyDepth = 0;
        /// <summary>
        /// Steps from where energy newly spread on the current walk; setupEnergyAnim and
        /// setupNeutralizeAnim multiply their delay by it, so tiles further from the change light
        /// later.
        /// </summary>
        public int relativeEnergyDepth = 0;
        /// <summary>
        /// Entry-side flags read when a piece 0 tile is set to infected, choosing one of the
        /// alternate T sprites.
        /// </summary>
        public bool fromBelow = false;
        public bool fromRight = false;
        public bool isEnergySource = false;
        public bool isRTEnergySource = false;

        public bool hasAnimatedBackground = false;
		/// <summary>
		/// Indicates whether this tile is in process of being neutralized.
		/// </summary>
		private bool neutralizing = false;
		/// <summary>
		/// Indicates whether this tile is currently neutralized.
		/// </summary>
		public bool neutralized = false;
		/// <summary>
		/// Indicates whether this tile is currently being energized.
		/// </summary>
		private bool _energizing = false;
        /// <summary>
        /// Setting true from false restarts the fade-out so an energizing tile begins fully opaque;
        /// other assignments only store the value.
        /// </summary>
        public bool energizing {
            get { return _energizing; }
            set
            {
                bool needReset = value && !_energizing;
                _energizing = value; 
                if (needReset)
                {
                    fadeOutCounter = 0;
                    fadeOutAlphaPer = 1f;
                }
            }
        }
        private bool deEnergizing = false;
        #region variables used for fade out animation
        /// <summary>
        /// The fade-out runs for fadeOutDelay seconds; Update lowers fadeOutAlphaPer linearly from
        /// 1 toward 0 while fadingOutAnimation is set.
        /// </summary>
        private double fadeOutCounter = 0;
        private double fadeOutDelay = 0.2;
        private float fadeOutAlphaPer = 1.0f;
        #endregion

        Board board;

        #region Variables used for rotation animation
        /// <summary>
        /// Length of the current animated rotation in seconds; rotate and rotateAtDirection set it,
        /// and CancelRotate shortens it to the time already spent.
        /// </summary>
        private float rotateTimeTotal = 0.1f;
        private float startAngle;
        private float rotateTimeCounter;
        private float goalAngle; // doesn't have to be goal, but in case we switch directions mid-roation
        /// <summary>
        /// 1 or -1 picks which way CompleteRotation steps the open sides; 0, set by CancelRotate,
        /// leaves them unchanged.
        /// </summary>
        private int rotateDirection = 0;
        private bool _rotating = false;
		/// <summary>
		/// Each assignment, at the start or end of a turn, resets timeEnergized to 0 for an
		/// energized tile that is not in the source state.
		/// </summary>
		public bool rotating
        {
            get { return _rotating; }
            set
            {
                _rotating = value;
                if (animState != PuzzleTileAnimState.source)
                {
                    if (energized)
                    {
                        timeEnergized = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Flicker timing values; the constructor jitters the two start times per tile.
        /// </summary>
        public float flickerTime = 0;
        public float flickerStartTimeOn = 2;
        public float flickerStartTimeOff = 0.5f;
        public bool flickerStateOff = false;
        public int flickerNum = 13;
        public bool flicker = true;
        #endregion

        /// <summary>
        /// Board positions of the four corners in the order top-left, top-right, bottom-right,
        /// bottom-left; determineDirection relies on this order.
        /// </summary>
        public List<Vector2> cornerPoints = new List<Vector2>();

        #region Idiot Tile
        /// <summary>
        /// When set, Update runs the blue flash on moveFlashcolor and clears this flag once the
        /// flash ends.
        /// </summary>
        private bool tryUnmovable = false;

        public bool TryUnmovable
        {
            get { return tryUnmovable; }
            set { tryUnmovable = value; }
        }

        /// <summary>
        /// Seconds since the flash began; reset to 0 when it completes.
        /// </summary>
        public float idiotElapsedSeconds = 0;
        public Color moveFlashcolor = Color.White;
        #endregion

        /// <summary>
        /// Midpoint of the two corner nodes' screen centres; with TL at (100,100) and BR at
        /// (164,164) it is (132,132).
        /// </summary>
        public override Vector2 ScreenPosition
        {
            get
            {
                return TLnode.screenPositionC + ((BRnode.screenPositionC - TLnode.screenPositionC) / 2);
            }
        }

        /// <summary>
        /// Gets the tint color that should be rendered depending on the state of the tile.
        /// </summary>
        public Color TintColor
        {
            get
            {
                // Red when tintAsNeutralized is set. Alpha comes from MysteryTileCountdownRatio,
                // so with a countdown of 2 out of 2 it is 0 and at 0 it is 255, unless a fade-out
                // is running, whose alpha then replaces it.
                Color tintColor = tintAsNeutralized ? Color.Red : Color.White;
                tintColor.A = (byte)((float)(255.0f * this.MysteryTileCountdownRatio()));

                // add alpha fade out over time when it finishes traveling
                if (this.fadingOutAnimation)
                    tintColor.A = (byte)((float)(255.0f * this.fadeOutAlphaPer));

                // Alpha is premultiplied into the colour channels before the colour is returned.
                return CommonGraphicRoutines.PreMultiplyAlpha(tintColor);
            }
        }

        /// <summary>
        /// Killer-tile background created by setVariant for the Red variant only; it is null
        /// otherwise, and Update and DrawInBatch then skip it.
        /// </summary>
        private AnimSpriteWithFramePersistance animatedTileBackground;

		/// <summary>
		/// Indicates that this tile is fading out the physical representation attached to it via animation.
		/// </summary>
		public bool fadingOutAnimation = false;

        /// <summary>
        /// Takes the top-left and bottom-right nodes; the board must already contain the nodes at
        /// the other two corners, since getNode is used to read their positions.
        /// </summary>
        public PuzzleTile(Node TLnode, Node BRnode, Board board, int pieceIndex, int pieceRotateIndex) 
            : base(TLnode)
        {
            this.BRnode = BRnode;
            this.board = board;
            this.puzzlePieceIndex = pieceIndex;
            this.puzzlePieceRotateIndex = pieceRotateIndex;
            // Example: TL at (2,3) and BR at (3,4) give dimension 1 and corners (2,3), (3,3),
            // (3,4), (2,4).
            dimension = (int)BRnode.boardPosition.X - (int)TLnode.boardPosition.X;
            cornerPoints.Add(TLnode.boardPosition);
            cornerPoints.Add(board.getNode(new Vector2(TLnode.boardPosition.X + dimension, TLnode.boardPosition.Y)).boardPosition);
            cornerPoints.Add(BRnode.boardPosition);
            cornerPoints.Add(board.getNode(new Vector2(TLnode.boardPosition.X, TLnode.boardPosition.Y + dimension)).boardPosition);

            // Pads the list to four nulls so later code can index it by direction without range
            // checks.
            neighbors.Capacity = 4;
            for (int i = 0; i < neighbors.Capacity; i++)
            {
                neighbors.Add(null);
            }

            currentNumberOfFrames = 1;
            playFramesInReverse = false;
            flipAnimationHorizontal = false;

            // Seeded from the screen position, so a given tile spot always gets the same jitter:
            // the on time falls in [2, 2.0625) and the off time in [0.5, 0.53125).
            Random flickerRandom = new Random((int)(this.ScreenPosition.X + this.ScreenPosition.Y));
            flickerStartTimeOn = 2f + ((float)flickerRandom.NextDouble() / 16);
            flickerStartTimeOff = 0.5f + ((float)flickerRandom.NextDouble() / 32);;
        }
        /// <summary>
        /// Passes straight to Tile; the animated rotate overload raises it.
        /// </summary>
        protected override void OnRotate(object sender, EventArgs eventArgs)
        {
            base.OnRotate(sender, eventArgs);
        }
        /// <summary>
        /// Rebuilds the tile from puzzlePieceIndex, puzzlePieceRotateIndex and variant: per-tile
        /// sprites from the static lists (so LGC must have run), scale, open sides and orientation.
        /// It resets the angle to 0 and clears the owner, so the editing methods also use it to
        /// re-apply changes.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Sets AnimTexture to the plain sprite, which the scale below is measured against.
            setAnimState(PuzzleTileAnimState.normal);
            // Per-tile sprites keep their own frame state; the pulse and infect lists are indexed
            // by puzzlePieceIndex, so they need an entry for each index used.
            PuzzleTilePulse = new AnimSprite(PuzzleTilePulseTex[puzzlePieceIndex], TILE_DIM_X, TILE_DIM_Y, 1f);
            PuzzleTileInitialInfectContainer = new AnimSpriteContainer(PuzzleTileInitialInfectTex[puzzlePieceIndex][0], PuzzleTileInitialInfectTex[puzzlePieceIndex][1], TILE_DIM_X, TILE_DIM_Y, .6f);
            PuzzleTileInitialInfect = PuzzleTileInitialInfectContainer.animSprites[0];
            PuzzleTileInfected = new AnimSprite(PuzzleTileChargedTex[puzzlePieceIndex], TILE_DIM_X, TILE_DIM_Y);
            PuzzleTileSource = new AnimSprite(PuzzleTileSourceTex[puzzlePieceIndex], TILE_DIM_X, TILE_DIM_Y);
            // Entries 6 and 8 of the charged list are the flux_T_ss and flux_T_r2l_ss sheets;
            // setAnimState picks them for piece 0 when fromBelow or fromRight is set.
            PuzzleTileInfectedT2 = new AnimSprite(PuzzleTileChargedTex[6], TILE_DIM_X, TILE_DIM_Y);
            PuzzleTileInfectedT3 = new AnimSprite(PuzzleTileChargedTex[8], TILE_DIM_X, TILE_DIM_Y);

            // The wrap sprites are static and created once, the second copy set to play backwards.
            if (GlobalSettings.wrapAround)
            {
                if (PuzzleTileInfectedWrap == null)
                {
                    PuzzleTileInfectedWrap = new AnimSprite(WrapAroundTileCharged, TILE_DIM_X, TILE_DIM_Y);
                }
                if (PuzzleTileInfectedWrapReverse == null)
                {
                    PuzzleTileInfectedWrapReverse = new AnimSprite(WrapAroundTileCharged, TILE_DIM_X, TILE_DIM_Y);
                    PuzzleTileInfectedWrapReverse.setReverse(true);
                }
            }

            // Example: a 64 pixel span over a 128 pixel wide texture gives 0.5.
            scale.X = (BRnode.screenPositionC.X - TLnode.screenPositionC.X) / AnimTexture.Width;
            scale.Y = (BRnode.screenPositionC.Y - TLnode.screenPositionC.Y) / AnimTexture.Height;
            // Cleared first because Initialize can run many times on one tile; a wrap-around
            // variant is left with no open sides and no rotation.
            neighborConnections.Clear();

            if (variant != PuzzleTileVariant.wrapAroundVariant)
            {
                if (puzzlePieceIndex == 0)
                {
                    neighborConnections.Add(TileDirection.Right);
                    neighborConnections.Add(TileDirection.Down);
                    neighborConnections.Add(TileDirection.Left);

                }
                else if (puzzlePieceIndex == 1)
                {
                    neighborConnections.Add(TileDirection.Up);
                    neighborConnections.Add(TileDirection.Right);
                }
                else if (puzzlePieceIndex == 2)
                {
                    neighborConnections.Add(TileDirection.Up);
                    neighborConnections.Add(TileDirection.Down);
                }
                else if (puzzlePieceIndex == 3)
                {
                    neighborConnections.Add(TileDirection.Up);
                }
                else if (puzzlePieceIndex == 4)
                {
                    neighborConnections.Add(TileDirection.Up);
                    neighborConnections.Add(TileDirection.Right);
                    neighborConnections.Add(TileDirection.Down);
                    neighborConnections.Add(TileDirection.Left);
                }
                else if (puzzlePieceIndex == 5)
                {
                    neighborConnections.Add(TileDirection.Left);
                    neighborConnections.Add(TileDirection.Up);
                }

                // Starts from 0 and applies each quarter turn with rotate, which also steps
                // neighborConnections; walkEnergy is false, so setup triggers no board walk.
                // Example: piece 1 (Up, Right) with rotate index 2 ends at angle pi, with each
                // side stepped twice to its opposite.
                angle = 0;
                for (int i = 0; i < puzzlePieceRotateIndex; i++)
                {
                    rotate(90f, false);
                }
                // Rearms the mystery countdown on every rebuild of a Mystery tile.
                if (variant == PuzzleTileVariant.MysteryVariant)
                {
                    mysteryTileCountdown = mysteryTileInitialCountdown;
                }
            }

            // The owner is dropped on every rebuild.
            clearAnyOwner();
        }

        /// <summary>
        /// Lists the same asset paths that LGC and setVariant request through
        /// BackgroundAssetLoader, repeats included, plus one trail sprite sheet.
        /// </summary>
        public static List<string> GetAssetNameList()
        {
            List<string> assets = new List<string>();

            assets.Add("board/flux_T/t");
            assets.Add("board/flux_elbow/elbow");
            assets.Add("board/flux_line/line");
            assets.Add("board/flux_culdusac/culdusac");
            assets.Add("board/flux_cross/cross2");
            assets.Add("board/tile_elbow/elbow");
            // assets in charged tex list
            assets.Add("board/flux_wrap/flux_wrap_ss");
            assets.Add("wraparound_straight_fpo");
            assets.Add("board/flux_T/flux_T_l2r_ss");
            assets.Add("board/flux_elbow/flux_elbow_ss");
            assets.Add("board/flux_line/flux_line_ss");
            assets.Add("board/flux_culdusac/flux_culdusac_ss");
            assets.Add("board/flux_cross/flux_cross2_ss");
            assets.Add("board/tile_elbow/elbow_infected");
            assets.Add("board/flux_T/flux_T_ss");
            assets.Add("board/flux_wrap/flux_wrap_ss");
            assets.Add("board/flux_T/flux_T_r2l_ss");

            // assets from pulse list
            assets.Add("board/tile_elbow/elbow_pulse_ss");
            assets.Add("board/tile_elbow/elbow_pulse_ss");
            assets.Add("board/tile_elbow/elbow_pulse_ss");
            assets.Add("board/tile_elbow/elbow_pulse_ss");
            assets.Add("board/tile_elbow/elbow_pulse_ss");
            assets.Add("board/tile_elbow/elbow_pulse_ss");
            assets.Add("board/tile_elbow/elbow_pulse_ss");
            assets.Add("board/tile_elbow/elbow_pulse_ss");
            
            // assets from initial infect tex
            assets.Add("board/tile_elbow/elbow_infect_ss");
            assets.Add("board/tile_elbow/elbow_infect_d2_ss");
            assets.Add("board/tile_elbow/elbow_infect_ss");
            assets.Add("board/tile_elbow/elbow_infect_d2_ss");
            assets.Add("board/tile_elbow/elbow_infect_ss");
            assets.Add("board/tile_elbow/elbow_infect_d2_ss");
            assets.Add("board/tile_elbow/elbow_infect_ss");
            assets.Add("board/tile_elbow/elbow_infect_d2_ss");
            assets.Add("board/tile_elbow/elbow_infect_ss");
            assets.Add("board/tile_elbow/elbow_infect_d2_ss");
            assets.Add("board/tile_elbow/elbow_infect_ss");
            assets.Add("board/tile_elbow/elbow_infect_d2_ss");
            assets.Add("board/tile_elbow/elbow_infect_ss");
            assets.Add("board/tile_elbow/elbow_infect_d2_ss");
            assets.Add("board/tile_elbow/elbow_infect_ss");
            assets.Add("board/tile_elbow/elbow_infect_d2_ss");

            // assets from PuzzleTileSourceTex
            assets.Add("board/flux_T/flux_T_source_ss");
            assets.Add("board/flux_elbow/flux_elbow_source_ss");
            assets.Add("board/flux_line/flux_line_source_ss");
            assets.Add("board/flux_culdusac/flux_culdusac_source_ss");
            assets.Add("board/flux_cross/flux_cross2_source_ss");
            assets.Add("board/tile_elbow/elbow_breathe_ss");

            // assets in PuzzleTileSourceCenter
            assets.Add("spritesheets/territory_source_yellow");

            // assets from PuzzleTileInitalizingSource
            assets.Add("board/source_burst_ss");

            // assets from mysteryTileTexture
            assets.Add("board/tile_mystery/mystery");

            // assets from mysteryAnimation
            assets.Add("Board/tile_mystery/encrypt_ss");

            // assets from LockTex  lockTextureOrigin
            assets.Add("lock_icon");

            // assets in UnmovableTex
            assets.Add("boltedTile");

            assets.Add("board/tile_killer/killer_tile_ss");
            assets.Add("board/tile_killer/kt_burst_ss");

            assets.Add("spritesheets/shrapnel_trail_ss");
            return assets;
        }

        /// <summary>
        /// Fills each static sprite list or field only while it is still empty or null, so calling
        /// it again adds no duplicates.
        /// </summary>
        public static void LGC(ContentManager content, GraphicsDevice graphics)
        {
            // Index order matches puzzlePieceIndex 0 to 5; the two wrap textures are loaded in
            // this block, so they load only on the first fill.
            if (PuzzleTileTex.Count == 0)
            {
                PuzzleTileTex.Add(new AnimSprite(BackgroundAssetLoader.GetTexture("board/flux_T/t"), TILE_DIM_X, TILE_DIM_Y));
                PuzzleTileTex.Add(new AnimSprite(BackgroundAssetLoader.GetTexture("board/flux_elbow/elbow"), TILE_DIM_X, TILE_DIM_Y));
                PuzzleTileTex.Add(new AnimSprite(BackgroundAssetLoader.GetTexture("board/flux_line/line"), TILE_DIM_X, TILE_DIM_Y));
                PuzzleTileTex.Add(new AnimSprite(BackgroundAssetLoader.GetTexture("board/flux_culdusac/culdusac"), TILE_DIM_X, TILE_DIM_Y));
                PuzzleTileTex.Add(new AnimSprite(BackgroundAssetLoader.GetTexture("board/flux_cross/cross2"), TILE_DIM_X, TILE_DIM_Y));
                PuzzleTileTex.Add(new AnimSprite(BackgroundAssetLoader.GetTexture("board/tile_elbow/elbow"), TILE_DIM_X, TILE_DIM_Y));

                WrapAroundTileCharged = BackgroundAssetLoader.GetTexture("board/flux_wrap/flux_wrap_ss");
                WrapAroundTile = BackgroundAssetLoader.GetTexture("wraparound_straight_fpo");
            }
            // Entries 0 to 5 follow puzzlePieceIndex; entries 6 and 8 feed PuzzleTileInfectedT2
            // and PuzzleTileInfectedT3 in Initialize.
            if (PuzzleTileChargedTex.Count == 0)
            {
                PuzzleTileChargedTex.Add(BackgroundAssetLoader.GetTexture("board/flux_T/flux_T_l2r_ss"));
                PuzzleTileChargedTex.Add(BackgroundAssetLoader.GetTexture("board/flux_elbow/flux_elbow_ss"));
                PuzzleTileChargedTex.Add(BackgroundAssetLoader.GetTexture("board/flux_line/flux_line_ss"));
                PuzzleTileChargedTex.Add(BackgroundAssetLoader.GetTexture("board/flux_culdusac/flux_culdusac_ss"));
                PuzzleTileChargedTex.Add(BackgroundAssetLoader.GetTexture("board/flux_cross/flux_cross2_ss"));
                PuzzleTileChargedTex.Add(BackgroundAssetLoader.GetTexture("board/tile_elbow/elbow_infected"));
                //new second and 3rd versions
                PuzzleTileChargedTex.Add(BackgroundAssetLoader.GetTexture("board/flux_T/flux_T_ss"));
                PuzzleTileChargedTex.Add(BackgroundAssetLoader.GetTexture("board/flux_wrap/flux_wrap_ss"));
                PuzzleTileChargedTex.Add(BackgroundAssetLoader.GetTexture("board/flux_T/flux_T_r2l_ss"));
            }
            // Eight identical pulse entries, so any piece index from 0 to 7 finds one.
            if (PuzzleTilePulseTex.Count == 0)
            {
                
                PuzzleTilePulseTex.Add(BackgroundAssetLoader.GetTexture("board/tile_elbow/elbow_pulse_ss"));
                PuzzleTilePulseTex.Add(BackgroundAssetLoader.GetTexture("board/tile_elbow/elbow_pulse_ss"));
                PuzzleTilePulseTex.Add(BackgroundAssetLoader.GetTexture("board/tile_elbow/elbow_pulse_ss"));
                PuzzleTilePulseTex.Add(BackgroundAssetLoader.GetTexture("board/tile_elbow/elbow_pulse_ss"));
                PuzzleTilePulseTex.Add(BackgroundAssetLoader.GetTexture("board/tile_elbow/elbow_pulse_ss"));
                PuzzleTilePulseTex.Add(BackgroundAssetLoader.GetTexture("board/tile_elbow/elbow_pulse_ss"));
                PuzzleTilePulseTex.Add(BackgroundAssetLoader.GetTexture("board/tile_elbow/elbow_pulse_ss"));
                PuzzleTilePulseTex.Add(BackgroundAssetLoader.GetTexture("board/tile_elbow/elbow_pulse_ss"));
            }
            // Eight two-texture lists; Initialize reads both items of the list at
            // puzzlePieceIndex.
            if (PuzzleTileInitialInfectTex.Count == 0)
            {
                List<Texture2D> curList = new List<Texture2D>();
                curList.Add(BackgroundAssetLoader.GetTexture("board/tile_elbow/elbow_infect_ss"));
                curList.Add(BackgroundAssetLoader.GetTexture("board/tile_elbow/elbow_infect_d2_ss"));

                PuzzleTileInitialInfectTex.Add(curList);
                curList = new List<Texture2D>();
                curList.Add(BackgroundAssetLoader.GetTexture("board/tile_elbow/elbow_infect_ss"));
                curList.Add(BackgroundAssetLoader.GetTexture("board/tile_elbow/elbow_infect_d2_ss"));
                PuzzleTileInitialInfectTex.Add(curList);
                curList = new List<Texture2D>();
                curList.Add(BackgroundAssetLoader.GetTexture("board/tile_elbow/elbow_infect_ss"));
                curList.Add(BackgroundAssetLoader.GetTexture("board/tile_elbow/elbow_infect_d2_ss"));
                PuzzleTileInitialInfectTex.Add(curList);
                curList = new List<Texture2D>();
                curList.Add(BackgroundAssetLoader.GetTexture("board/tile_elbow/elbow_infect_ss"));
                curList.Add(BackgroundAssetLoader.GetTexture("board/tile_elbow/elbow_infect_d2_ss"));
                PuzzleTileInitialInfectTex.Add(curList);
                curList = new List<Texture2D>();
                curList.Add(BackgroundAssetLoader.GetTexture("board/tile_elbow/elbow_infect_ss"));
                curList.Add(BackgroundAssetLoader.GetTexture("board/tile_elbow/elbow_infect_d2_ss"));
                PuzzleTileInitialInfectTex.Add(curList);
                curList = new List<Texture2D>();
                curList.Add(BackgroundAssetLoader.GetTexture("board/tile_elbow/elbow_infect_ss"));
                curList.Add(BackgroundAssetLoader.GetTexture("board/tile_elbow/elbow_infect_d2_ss"));
                PuzzleTileInitialInfectTex.Add(curList);
                curList = new List<Texture2D>();
                curList.Add(BackgroundAssetLoader.GetTexture("board/tile_elbow/elbow_infect_ss"));
                curList.Add(BackgroundAssetLoader.GetTexture("board/tile_elbow/elbow_infect_d2_ss"));
                PuzzleTileInitialInfectTex.Add(curList);
                curList = new List<Texture2D>();
                curList.Add(BackgroundAssetLoader.GetTexture("board/tile_elbow/elbow_infect_ss"));
                curList.Add(BackgroundAssetLoader.GetTexture("board/tile_elbow/elbow_infect_d2_ss"));
                PuzzleTileInitialInfectTex.Add(curList);
            }
            if (PuzzleTileSourceTex.Count == 0)
            {
                PuzzleTileSourceTex.Add(BackgroundAssetLoader.GetTexture("board/flux_T/flux_T_source_ss"));
                PuzzleTileSourceTex.Add(BackgroundAssetLoader.GetTexture("board/flux_elbow/flux_elbow_source_ss"));
                PuzzleTileSourceTex.Add(BackgroundAssetLoader.GetTexture("board/flux_line/flux_line_source_ss"));
                PuzzleTileSourceTex.Add(BackgroundAssetLoader.GetTexture("board/flux_culdusac/flux_culdusac_source_ss"));
                PuzzleTileSourceTex.Add(BackgroundAssetLoader.GetTexture("board/flux_cross/flux_cross2_source_ss"));
                PuzzleTileSourceTex.Add(BackgroundAssetLoader.GetTexture("board/tile_elbow/elbow_breathe_ss"));
            }
            if (PuzzleTileSourceCenter == null)
            {
                PuzzleTileSourceCenter = new AnimSprite(BackgroundAssetLoader.GetTexture("spritesheets/territory_source_yellow"), TILE_DIM_X, TILE_DIM_Y);
            }
            if (PuzzleTileInitalizingSource == null)
            {
                List<int> hiddenFrames = new List<int>() { 15 };
                PuzzleTileInitalizingSource = new AnimSprite(BackgroundAssetLoader.GetTexture("board/source_burst_ss"), TILE_DIM_X, TILE_DIM_Y, 1, hiddenFrames);
            }
            if (mysteryTileTexture == null)
            {
                mysteryTileTexture = BackgroundAssetLoader.GetTexture("board/tile_mystery/mystery");
            }
            if (LockTex == null)
            {
                LockTex = BackgroundAssetLoader.GetTexture("lock_icon");
                // Origin at the texture centre; for example, a 32 by 32 icon gives (16,16), so the
                // lock draws centred on a point.
                lockTextureOrigin = new Vector2(LockTex.Width * 0.5f, LockTex.Height * 0.5f);
            }
            if (UnmovableTex == null)
            {
                UnmovableTex = BackgroundAssetLoader.GetTexture("boltedTile");
            }
            if(mysteryAnimation == null)
            {
                mysteryAnimation = new AnimSpriteMultiple(BackgroundAssetLoader.GetTexture("Board/tile_mystery/encrypt_ss"), TILE_DIM_X, TILE_DIM_Y, 0.0f, null, 20);
            }
            if (PuzzleTimeKillerTileBurst == null)
            {
                PuzzleTimeKillerTileBurst = new AnimSprite(BackgroundAssetLoader.GetTexture("board/tile_killer/kt_burst_ss"), null, -1, 435, 435, 0.5f, null);
            }
        }

        /// <summary>
        /// Advances every per-tile sprite, the unmovable flash, the energy or neutralize timers,
        /// the animated rotation and the killer background, in that order, by the frame's elapsed
        /// time.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            PuzzleTilePulse.Update(gameTime);
            PuzzleTileInitialInfect.Update(gameTime);
            PuzzleTileInfected.Update(gameTime);
            PuzzleTileSource.Update(gameTime);
            PuzzleTileInfectedT2.Update(gameTime);
            PuzzleTileInfectedT3.Update(gameTime);

            // Step = 1 - elapsed / 0.333, so after 0.1 s blue is 255 * 0.7 = 178; once elapsed
            // passes 0.333 s the step jumps to 1, blue returns to 255 and the flash stops. Elapsed
            // time is taken from the frame's whole milliseconds.
            float idiotFlashStep;
            if (tryUnmovable) //tile engine not unmovable
            {
                idiotElapsedSeconds += gameTime.ElapsedGameTime.Milliseconds / 1000f;
                idiotFlashStep = (idiotElapsedSeconds / idiotFlashRate) > 1f ? 1f : 1.0f - idiotElapsedSeconds / idiotFlashRate;
                moveFlashcolor.B = (byte)(255 * idiotFlashStep);
                if (idiotFlashStep >= 1f)
                {
                    idiotElapsedSeconds = 0;
                    tryUnmovable = false;
                }
            }
            #region state updates
            // Neutralizing takes over the tile: while it is set, the energize path, the fade-out
            // and timeEnergized do not advance.
            if (!neutralizing)
            {
                if (energizing || deEnergizing)
                {
                    // Two-stage countdown: the delay from setupEnergyAnim runs down first, then
                    // the tiny energyAnimTimeCounter (0.0001) runs out on the next frame and
                    // triggers the state change. A Mystery tile starts its fade-out as the delay
                    // ends.
                    if (energyAnimDelayCounter != 0)
                    {
                        energyAnimDelayCounter -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (energyAnimDelayCounter <= 0)
                        {
                            energyAnimDelayCounter = 0;
                            if (variant == PuzzleTileVariant.MysteryVariant)
                            {
                                fadingOutAnimation = true;
                            }
                        }
                    }
                    else if (energyAnimTimeCounter != 0)
                    {
                        energyAnimTimeCounter -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (energyAnimTimeCounter <= 0)
                        {
                            energyAnimTimeCounter = 0;
                            if (energizing)
                            {
                                if (!energized)
                                {
                                    bool shouldEnergize = true;
                                    // A Red tile waits while
                                    // board.circuitCompletelyEnergized(true) is true: the counter
                                    // is set back to one frame's time, so it runs out again next
                                    // frame and the check repeats until it passes.
                                    if (variant == PuzzleTileVariant.RedVariant && board.circuitCompletelyEnergized(true))
                                    {
                                        shouldEnergize = false;
                                        energyAnimTimeCounter += (float)gameTime.ElapsedGameTime.TotalSeconds;
                                    }
                                    if (shouldEnergize)
                                        energize(false);
                                }
                            }
                            else if (deEnergizing)
                            {
                                deEnergize();
                            }
                        }
                    }
                    // Accumulates only while energizing or deEnergizing remains set.
                    if (energized)
                    {
                        timeEnergized += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    }
                }
                if (fadingOutAnimation)
                {
                    fadeOutCounter += gameTime.ElapsedGameTime.TotalSeconds;
                    if (fadeOutCounter >= fadeOutDelay)
                    {
                        fadingOutAnimation = false;
                    }
                    else
                    {
                        // Example: 0.05 s into the 0.2 s fade, alpha is 1 - 0.25 = 0.75.
                        fadeOutAlphaPer = (float)(1 - (fadeOutCounter / fadeOutDelay));
                    }
                }
            }
            else
            {
                // Same two-stage countdown as energizing, ending in neutralize unless the tile is
                // already neutralized.
                if (energyNeutralizeAnimDelayCounter != 0)
                {
                    energyNeutralizeAnimDelayCounter -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (energyNeutralizeAnimDelayCounter <= 0)
                    {
                        energyNeutralizeAnimDelayCounter = 0;
                    }
                }
                else if (energyNeutralizeAnimTimerCounter != 0)
                {
                    energyNeutralizeAnimTimerCounter -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (energyNeutralizeAnimTimerCounter <= 0)
                    {
                        energyNeutralizeAnimTimerCounter = 0;
                        if (!neutralized)
                        {
                            neutralize();
                        }
                    }
                }
            }
            #endregion state updates
            #region no state updates
            // A nonzero counter means an animated rotation is in progress.
            if (rotateTimeCounter != 0)
            {
                rotateTimeCounter -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (rotateTimeCounter <= 0)
                {
                    rotateTimeCounter = 0;
                    angle = goalAngle;
                    // A single wrap brings the snapped angle back into 0 to 2 pi; for example, 5
                    // pi / 2 becomes pi / 2.
                    if (angle > 2 * MathHelper.Pi)
                    {
                        angle -= 2 * MathHelper.Pi;
                    }
                    else if (angle < 0)
                    {
                        angle += 2 * MathHelper.Pi;
                    }
                    // Releases an owner whose clearThisOwner call arrived during the turn.
                    if (clearOwnerAfterRotate)
                    {
                        clearAnyOwner();
                        clearOwnerAfterRotate = false;
                    }

                    // Steps the open sides by rotateDirection and walks energy from the board's
                    // source tiles.
                    CompleteRotation(true);

                    // In games of two or more players with barriers, turning an owned tile that
                    // lies in a different region from its owner awards the achievement once;
                    // region -1 counts as region 1.
                    if (GlobalSettings.numPlayers >= 2 && board != null && board.BoardBarrierStyle != BoardBarrierStyleEnum.NoneOrIgnore &&
                        owner != null && !AchievementManagement.HasEarnedAchievement(AchievementManagement.AchievementTypeEnum.BarrierTileTurn))
                    {
                        int myRegion = board.GetRegionByPlayerIndex((int)owner.tomCoreInfo.playerIndex);
                        int boardPosRegion = board.GetRegionByPosition(this.boardPosition);
                        if (boardPosRegion == -1) // this is the 'safe spot' in the middle
                            boardPosRegion = 1;
                        if (myRegion != boardPosRegion) // tom owns this tile, but this tile isn't in the same region as tom!
                        {
                            AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.BarrierTileTurn);
                        }
                    }
                }
                else
                {
                    // Linear interpolation by elapsed fraction: start 0, goal pi / 2, total 0.1 s
                    // and 0.025 s left give 0.75 of the way, angle 3 pi / 8.
                    angle = startAngle + ((rotateTimeTotal - rotateTimeCounter) / rotateTimeTotal) * (goalAngle - startAngle);
                }
            }
            #endregion no state updates

            if (animatedTileBackground != null)
            {
                animatedTileBackground.Update(gameTime);
            }
        }

        /// <summary>
        /// Draws only the animated background; the tile sprite itself is not drawn here.
        /// </summary>
        public void DrawInBatch(SpriteBatch spriteBatch, Vector2 tilePosition, Vector2 tileOrigin)
        {
            if (animatedTileBackground != null)
            {
                animatedTileBackground.DrawInBatch(spriteBatch, tilePosition, tileOrigin);
            }
        }

		/// <summary>
		/// Rotate this tile instantly by a degree amount.
		/// </summary>
		/// <param name="degrees"></param>
		/// <param name="walkEnergy"></param>
		public void rotate(float degrees, bool walkEnergy)
        {
            // Always steps the sides forward (direction 1); Initialize calls this with 90 degrees
            // once per rotate index.
            angle += MathHelper.ToRadians(degrees);
            rotateDirection = 1;

            CompleteRotation(walkEnergy);
        }

        /// <summary>
        /// Turns the open-side list one step to match the new angle, optionally re-walks energy,
        /// ends the rotating state and raises OnRotateComplete except for wrap-around and locked
        /// variants.
        /// </summary>
        public void CompleteRotation(bool walkEnergy)
        {
            // Forward: each side moves to the next TileDirection value, and anything past 3 wraps
            // to Up; the backward branch wraps below 0 to Left. Direction 0 leaves the sides as
            // they were, so a cancelled turn keeps its connections.
            if (rotateDirection == 1)
            {
                for (int i = 0; i < neighborConnections.Count; i++)
                {
                    neighborConnections[i] = (TileDirection)(((int)neighborConnections[i]) + 1);
                    if ((int)neighborConnections[i] > 3)
                    {
                        neighborConnections[i] = TileDirection.Up;
                    }
                }
            }
            else if (rotateDirection == -1)
            {
                for (int i = neighborConnections.Count - 1; i >= 0; i--)
                {
                    neighborConnections[i] = (TileDirection)(((int)neighborConnections[i]) - 1);
                    if ((int)neighborConnections[i] < 0)
                        neighborConnections[i] = TileDirection.Left;
                }
            }
            // True makes the board recompute energy from every source tile; Initialize passes
            // false so setup doesn't trigger walks.
            if (walkEnergy)
            {
                board.walkEnergy(board.energySourceTiles, true);
            }

            // Clearing rotating here also resets timeEnergized for an energized tile that is not
            // in the source state.
            rotating = false;

            if (variant != PuzzleTileVariant.wrapAroundVariant && variant != PuzzleTileVariant.LockedVariant)
                OnRotateComplete(this, EventArgs.Empty);
        }

        /// <summary>
        /// Call this method to initalize a rotation of the object.  It will slowly rotate over time until it reaches its desired degree.
        /// </summary>
        /// <param name="degrees"></param>
        public void rotate(float degrees, float rotateTime, Vector2 oldPos, Vector2 newPos)
        {
            // A call during a turn doesn't restart it, and the angle keeps heading to the existing
            // goal. The direction comes from the two corner points; for example, moving from
            // corner index 1 to 2 turns by +degrees.
            if (!rotating)
            {
                rotating = true;
                startAngle = angle;
                rotateDirection = determineDirection(oldPos, newPos);
                goalAngle = startAngle + MathHelper.ToRadians(rotateDirection * degrees);

                rotateTimeTotal = rotateTime;
                rotateTimeCounter = rotateTimeTotal;
            }

            // OnRotate is raised on every call, even one ignored mid-turn, except for wrap-around
            // and locked variants.
            if (variant != PuzzleTileVariant.wrapAroundVariant && variant != PuzzleTileVariant.LockedVariant)
                OnRotate(this, EventArgs.Empty);
        }

        /// <summary>
        /// cancels a rotation and sends it back at the same speed
        /// </summary>
        /// <param name="rotateTime"></param>
        public void CancelRotate(float rotateTime)
        {
            // Reverses toward startAngle over the time already spent: with rotateTime 0.1 and 0.04
            // s left, 0.06 s has passed, so the return takes 0.06 s. Direction 0 keeps
            // CompleteRotation from stepping the sides when the return ends.
            if (rotating)
            {
                goalAngle = startAngle;
                startAngle = angle;
                rotateDirection = 0;
                rotateTimeTotal = rotateTime - rotateTimeCounter;
                rotateTimeCounter = rotateTimeTotal;
            }
        }

        /// <summary>
        /// Like the animated rotate, but the caller supplies the sign (1 or -1), and OnRotate is
        /// not raised.
        /// </summary>
        public void rotateAtDirection(float degrees, float rotateTime, int rotateDirection)
        {
            if (!rotating)
            {
                rotating = true;
                startAngle = angle;
                this.rotateDirection = rotateDirection;
                goalAngle = startAngle + MathHelper.ToRadians(rotateDirection * degrees);

                rotateTimeTotal = rotateTime;
                rotateTimeCounter = rotateTimeTotal;
            }
        }

        /// <summary>
        /// Compares corner indices (0 TL, 1 TR, 2 BR, 3 BL): a lower new index gives -1 and a
        /// higher one gives 1, with 0 to 3 counted as -1 and 3 to 0 as 1. Points that aren't both
        /// corners give 1. Example: old (3,4) at index 2 and new (3,3) at index 1 give -1.
        /// </summary>
        public int determineDirection(Vector2 oldPos, Vector2 newPos)
        {
            int dir = 1;
            if (cornerPoints.Contains(oldPos) && cornerPoints.Contains(newPos))
            {
                int oldIndex = cornerPoints.IndexOf(oldPos);
                int newIndex = cornerPoints.IndexOf(newPos);
                if (oldIndex > newIndex)
                    dir = -1;
                if (((oldIndex == 0) && (newIndex == (cornerPoints.Count - 1))))
                    dir = -1;
                if (((oldIndex == (cornerPoints.Count - 1)) && (newIndex == 0)))
                    dir = 1;
            }
            return dir;
        }

        /// <summary>
        /// Walks a path of connected tiles
        /// </summary>
        /// <param name="depth"></param>
        public void walk(int depth, int rDepth, List<PuzzleTile> tilePath)
        {
            // Depth-first walk: tilePath holds the tiles on the current branch, so a loop can't
            // revisit one, and removing this tile at the end lets other branches reach it. A tile
            // is entered only when unreached or reached by a shorter path, so energyDepth settles
            // at the shortest distance found.
            if (!tilePath.Contains(this))
            {
                // Records the largest relative depth passed to any tile, even one that is not
                // entered.
                board.maxRelativeDepth = Math.Max(rDepth, board.maxRelativeDepth);
                if (energyDepth == 0 || depth < energyDepth)
                {
                    tilePath.Add(this);
                    connectedTiles = getConnectedNeighbors();
                    energyDepth = depth;
                    // Tiles at or within their previous depth were already lit, so relative depth
                    // restarts at 0 below them. Beyond that it counts up: a lit tile passes rDepth
                    // 0, its newly reached neighbour takes relative 1 and passes 1, and the next
                    // takes 2.
                    if (depth <= prevEnergyDepth)
                    {
                        relativeEnergyDepth = 0;
                        foreach (PuzzleTile tile in connectedTiles)
                            tile.walk(depth + 1, 0, tilePath);
                    }
                    else
                    {
                        foreach (PuzzleTile tile in connectedTiles)
                        {
                            // Marks a tile that is reached across the wrap-around edge; the flag
                            // is read through EnergizingFromWrappedNeighbor.
                            if (WrapNeighborX == tile || WrapNeighborY == tile)
                            {
                                tile.energizingFromWrappedNeighbor = true;
                            }
                            relativeEnergyDepth = rDepth + 1;
                            tile.walk(depth + 1, rDepth + 1, tilePath);
                        }
                    }
                    // Backtrack so this tile can appear on other branches.
                    tilePath.Remove(this);
                }
            }
        }

        /// <summary>
        /// A neighbour counts only if both sides face each other: this tile open toward slot i and
        /// the neighbour open toward opposite(i). Example: this tile open Right and the neighbour
        /// in the Right slot open Left yields it; a neighbour open only Up does not.
        /// </summary>
        public List<PuzzleTile> getConnectedNeighbors()
        {
            List<PuzzleTile> connected = new List<PuzzleTile>();
            for (int i = 0; i < neighbors.Count; i++)
            {
                if (neighborConnections.Contains((TileDirection)i))
                {
                    if (neighbors[i] != null)
                    {
                        if (neighbors[i].neighborConnections.Contains(opposite((TileDirection)i)))
                        {
                            connected.Add(neighbors[i]);
                        }
                    }
                }
            }
            return connected;
        }

        /// <summary>
        /// Energizes this tile
        /// </summary>
        /// <param name="isEnergySource">true if this tile is the source of a circuit</param>
        public void energize(bool isEnergySource)
        {
            // Marks the tile energized and picks the animation: the source state for a source, the
            // one-shot infect for piece 5, infected otherwise. Non-source tiles also raise
            // OnEnergize and play one of four advance sounds chosen by ran.Next(0, 4), which
            // yields 0 to 3.
            energized = true;
            this.isEnergySource = isEnergySource;
            currentNumberOfFrames = numEnergyAnimationFrames;
            if (isEnergySource)
            {
                setAnimState(PuzzleTileAnimState.source);
            }
            else
            {
                if (puzzlePieceIndex == 5)
                {
                    setAnimState(PuzzleTileAnimState.infecting);
                }
                else
                {
                    setAnimState(PuzzleTileAnimState.infected);
                }
                OnEnergize(this, EventArgs.Empty);

                Random ran = new Random();

                int c = ran.Next(0, 4);
                SFXtracks trackToPlay = SFXtracks.None;

                switch (c)
                {
                    case 0:
                        trackToPlay = SFXtracks.PathAdvance1;
                        break;
                    case 1:
                        trackToPlay = SFXtracks.PathAdvance2;
                        break;
                    case 2:
                        trackToPlay = SFXtracks.PathAdvance3;
                        break;
                    case 3:
                        trackToPlay = SFXtracks.PathAdvance4;
                        break;
                    default:
                        break;
                }
                GameAudio.PlaySFX(trackToPlay);
            }

            // A Red tile raises RedTileHitEvent and changes its killer background's duration by
            // 0.1; setVariant must have created that background first.
            if (this.variant == PuzzleTileVariant.RedVariant)
            {
                if (RedTileHitEvent != null)
                {
                    RedTileHitEvent(this, null);
                }
				animatedTileBackground.ChangeDurrationByPercentage(0.1f);
            }
        }

        /// <summary>
        /// Neutralizes this tile
        /// </summary>
        public void neutralize()
        {
            // Piece 5 goes to neutralizing and other pieces to neutralized, which also sets the
            // red tint. OnEnergize is raised here too. A source raises SourceNeutralizedEvent
            // instead of playing a sound; other tiles play one of four antidote sounds.
            neutralized = true;
            currentNumberOfFrames = numEnergyAnimationFrames;
            // setAnimState has no texture branch for neutralizing, so piece 5 keeps its current
            // texture.
            if (puzzlePieceIndex == 5)
            {
                setAnimState(PuzzleTileAnimState.neutralizing);
            }
            else
            {
                setAnimState(PuzzleTileAnimState.neutralized);
            }


            OnEnergize(this, EventArgs.Empty);

            if (isEnergySource)
            {
                if (SourceNeutralizedEvent != null)
                {
                    SourceNeutralizedEvent(this, null);
                }
            }
            else
            {
                Random ran = new Random();

                int c = ran.Next(0, 4);
                SFXtracks trackToPlay = SFXtracks.None;

                switch (c)
                {
                    case 0:
                        trackToPlay = SFXtracks.AntidoteAdvance1;
                        break;
                    case 1:
                        trackToPlay = SFXtracks.AntidoteAdvance2;
                        break;
                    case 2:
                        trackToPlay = SFXtracks.AntidoteAdvance3;
                        break;
                    case 3:
                        trackToPlay = SFXtracks.AntidoteAdvance4;
                        break;
                    default:
                        break;
                }
                GameAudio.PlaySFX(trackToPlay);
            }
        }

        /// <summary>
        /// Returns the tile to its plain state: clears energized, restores the base sprite and
        /// frame settings, raises OnDeEnergize and rearms a Mystery countdown. energyDepth is left
        /// for the caller to reset.
        /// </summary>
        public void deEnergize()
        {
            deEnergizing = false;
            energized = false;
            setAnimState(PuzzleTileAnimState.normal);
            OnDeEnergize(this, EventArgs.Empty);
            currentNumberOfFrames = 1;
            playFramesInReverse = false;
            flipAnimationHorizontal = false;
            if (variant == PuzzleTileVariant.MysteryVariant)
            {
                mysteryTileCountdown = mysteryTileInitialCountdown;
            }
        }

        /// <summary>
        /// Two steps round the four directions; for example, value 1 gives 3 and 3 gives 1.
        /// </summary>
        public TileDirection opposite(TileDirection dir)
        {
            return (TileDirection)(((int)dir + 2) % 4);
        }

        /// <summary>
        /// Turns walk results into timers: a tile that lost energy (depth 0 now, positive before)
        /// de-energizes after a flat delay, and a newly reached tile energizes after delay times
        /// relative depth, e.g. 0.1 × 3 = 0.3 s. Otherwise nothing changes. The 0.0001 time counter
        /// makes the change fire on the frame after the delay ends.
        /// </summary>
        public void setupEnergyAnim(float delay)
        {
            if (energyDepth == 0 && prevEnergyDepth > 0)
            {
                deEnergizing = true;
                energizing = false;
                energyAnimTimeCounter = 0.0001f;
                this.energyAnimDelayCounter = delay;
            }
            else if (relativeEnergyDepth > 0)
            {
                energizing = true;
                deEnergizing = false;
                energyAnimTimeCounter = 0.0001f;
                this.energyAnimDelayCounter = delay * relativeEnergyDepth;
            }
        }

        /// <summary>
        /// Same delay rules as setupEnergyAnim, but it stops any energizing or de-energizing and
        /// runs the neutralize countdown; a tile that matches neither case leaves the neutralizing
        /// state again.
        /// </summary>
        public void setupNeutralizeAnim(float delay)
        {
            energizing = false;
            deEnergizing = false;
            neutralizing = true;
            this.energyNeutralizeAnimTimerCounter = 0.0001f;
            if (energyDepth == 0 && prevEnergyDepth > 0)
            {
                this.energyNeutralizeAnimDelayCounter = delay;
            }
            else if (relativeEnergyDepth > 0)
            {
                this.energyNeutralizeAnimDelayCounter = delay * relativeEnergyDepth;
            }
            else
            {
                neutralizing = false;
            }
        }

        /// <summary>
        /// True when every given point is one of the corners; an empty list returns true.
        /// </summary>
        public bool containsAllPoints(List<Vector2> points)
        {
            bool has = true;
            foreach (Vector2 vec in points)
            {
                if (!cornerPoints.Contains(vec))
                    has = false;
            }
            return has;
        }

        #region Owner accessors
        /// <summary>
        /// The first owner wins, and a second call while the tile is owned changes nothing. It also
        /// cancels any release still pending from clearThisOwner.
        /// </summary>
        public void setOwner(Tom owner)
        {
            if (this.owner == null)
            {
                this.owner = owner;
                clearOwnerAfterRotate = false;
            }
        }

        /// <summary>
        /// Only the current owner can release the tile; during a rotation, the release waits until
        /// Update finishes the turn.
        /// </summary>
        public void clearThisOwner(Tom possibleOwner)
        {
            if (owner == possibleOwner)
            {
                if (rotating)
                {
                    clearOwnerAfterRotate = true;
                }
                else
                {
                    owner = null;
                }
            }
        }

        /// <summary>
        /// Releases at once, without waiting for a rotation.
        /// </summary>
        public void clearAnyOwner()
        {
            owner = null;
        }
        #endregion

        /// <summary>
        /// Sets the variant, its colour from variantColors (indexed by the enum's integer value)
        /// and the killer background, which only the Red variant gets. Sides and orientation are
        /// not rebuilt here; callers follow it with Initialize.
        /// </summary>
        public void setVariant(PuzzleTileVariant variant)
        {
            this.variant = variant;
            variantColor = variantColors[(int)variant];
            switch (variant)
            {
                case PuzzleTileVariant.RedVariant:
                    animatedTileBackground = new AnimSpriteWithFramePersistance(BackgroundAssetLoader.GetTexture("board/tile_killer/killer_tile_ss"), TILE_DIM_X, TILE_DIM_Y, 0.5f, 0.5f, 0.75f);
                    break;
                default:
                    animatedTileBackground = null;
                    break;
            }
        }

        /// <summary>
        /// Applies loaded tile data and rebuilds through Initialize, so the rotation is re-applied
        /// from 0.
        /// </summary>
        public void updateTileData(TileData tileData)
        {
            this.puzzlePieceIndex = tileData.type;
            this.puzzlePieceRotateIndex = tileData.initialRotation;
            setVariant(tileData.variant);
            Initialize();
        }

        /// <summary>
        /// Cycles the shape through 0 to 4, rebuilds and drops energy. It then moves energyDepth
        /// into prevEnergyDepth and zeroes the depths and angleOffset, so the following walk treats
        /// the tile as freshly reached.
        /// </summary>
        public void changeTileType()
        {
            puzzlePieceIndex++;
            if (puzzlePieceIndex >= numTileTypes)
                puzzlePieceIndex = 0;
            Initialize();
            deEnergize();
            prevEnergyDepth = energyDepth;
            energyDepth = 0;
            relativeEnergyDepth = 0;
            angleOffset = 0;
            board.walkEnergy(board.energySourceTiles);
        }

        public void changeTileVariant()
        {
            short newVar = (short)variant;
            newVar++;
            // Value 2 is skipped, so from 1 the next variant is 3; 5 wraps to 0.
            if (newVar == 2) // skip wrap around
                newVar++;
            if (newVar >= numTileVariants)
                newVar = 0;
            setVariant((PuzzleTileVariant)newVar);
            // Keeps the current orientation across the rebuild by turning the angle into quarter
            // turns: pi gives round(2) = 2.
            puzzlePieceRotateIndex = (int)Math.Round((2 * angle) / MathHelper.Pi);
            Initialize();
            deEnergize();
            prevEnergyDepth = energyDepth;
            energyDepth = 0;
            relativeEnergyDepth = 0;
            board.walkEnergy(board.energySourceTiles);
        }

        /// <summary>
        /// Copies angle, shape and variant into the static clipboard shared by all tiles.
        /// </summary>
        public void CopyTileToClipboard()
        {
            TileClipboard.angle = angle;
            TileClipboard.tileTypeIndex = puzzlePieceIndex;
            TileClipboard.tileVariantIndex = (int)variant;
        }

        public void PasteTileFromClipboard()
        {
            // Example: a stored angle of 3 pi / 2 gives rotate index 3.
            puzzlePieceRotateIndex = (int)Math.Round((2 * TileClipboard.angle) / MathHelper.Pi);
            puzzlePieceIndex = TileClipboard.tileTypeIndex;

            setVariant((PuzzleTileVariant)TileClipboard.tileVariantIndex);
            Initialize();
            deEnergize();
            prevEnergyDepth = energyDepth;
            energyDepth = 0;
            relativeEnergyDepth = 0;
            board.walkEnergy(board.energySourceTiles);
        }

        /// <summary>
        /// Eases in quadratically: with the initial countdown of 2, a countdown of 1 gives 0.5
        /// squared = 0.25, and 0 gives 1. Below zero, the squared value is capped at 1.
        /// </summary>
        public float MysteryTileCountdownRatio()
        {
            float percentage = 1f - (mysteryTileCountdown / mysteryTileInitialCountdown);
            return Math.Min(percentage * percentage, 1.0f); // multiplying to get a faster fade in towards the end
        }

        /// <summary>
        /// Only energized piece 5 tiles pulse. The one-shot play calls PulseTransition through its
        /// second callback and PulseEnded when it finishes.
        /// </summary>
        public void Pulse()
        {
            if (!energized || puzzlePieceIndex != 5)
            {
                return;
            }

            setAnimState(PuzzleTileAnimState.pulsing);
            AnimTexture.PlayOnce(delegate() { PulseEnded(); }, delegate() { PulseTransition(); }, 50);
        }

        /// <summary>
        /// Returns to infected only if nothing changed the state during the pulse.
        /// </summary>
        public void PulseEnded()
        {
            if (animState == PuzzleTileAnimState.pulsing)
            {
                setAnimState(PuzzleTileAnimState.infected);
            }
        }

        /// <summary>
        /// Passes the pulse to board.pulseNextTile while this tile is still pulsing.
        /// </summary>
        public void PulseTransition()
        {
            if (animState == PuzzleTileAnimState.pulsing)
            {
                board.pulseNextTile(this);
            }
        }

        /// <summary>
        /// Plays the initial infect sprite once on energized piece 5 tiles; animState is not
        /// changed here, so InfectEnded acts only if the state is already infecting.
        /// </summary>
        public void Infect()
        {
            if (!energized || puzzlePieceIndex != 5)
            {
                return;
            }

            AnimTexture = PuzzleTileInitialInfect;
            AnimTexture.PlayOnce(delegate() { InfectEnded(); });
        }

        public void InfectEnded()
        {
            if (animState == PuzzleTileAnimState.infecting)
            {
                setAnimState(PuzzleTileAnimState.infected);
            }
        }

        /// <summary>
        /// Raises SourceInitalizedEvent only while the tile is in the initalizingSource state.
        /// </summary>
        public void sourceInitalizeEnded()
        {
            if (animState == PuzzleTileAnimState.initalizingSource)
            {
                if (SourceInitalizedEvent != null)
                {
                    SourceInitalizedEvent(this, null);
                }
            }
        }

        /// <summary>
        /// Repeating the current state returns early, except for normal, source and infected, which
        /// are reapplied so the texture follows the current piece and entry flags. Each state maps
        /// to a sprite.
        /// </summary>
        public void setAnimState(PuzzleTileAnimState state)
        {
            // don't set state for toggling between 'neutralizing' and 'neutralized', except on initial neutralize
            if (animState == state &&
                animState != PuzzleTileAnimState.normal &&
                animState != PuzzleTileAnimState.source &&
                animState != PuzzleTileAnimState.infected)
            {
                return;
            }
            animState = state;
            if (animState == PuzzleTileAnimState.normal)
            {
                AnimTexture = PuzzleTileTex[puzzlePieceIndex];
            }
            else if (animState == PuzzleTileAnimState.infecting)
            {
                if (puzzlePieceIndex == 5)
                {
                    AnimTexture = PuzzleTileInitialInfect;
                    AnimTexture.PlayOnce(delegate() { InfectEnded(); });
                }
                else
                {
                    AnimTexture = PuzzleTileInfected;
                }
            }
            else if (animState == PuzzleTileAnimState.infected)
            {
                AnimTexture = PuzzleTileInfected;
                // Piece 3 plays its infected frames backwards.
                if (puzzlePieceIndex == 3)
                {
                    playFramesInReverse = true;
                }
                // Piece 0 picks its sprite by entry side, with fromBelow taking precedence over
                // fromRight; with neither set, the default infected sprite stays.
                if (puzzlePieceIndex == 0)
                {
                    if (fromBelow)
                    {
                        AnimTexture = PuzzleTileInfectedT2;
                    }
                    else if (fromRight)
                    {
                        AnimTexture = PuzzleTileInfectedT3;
                    }
                }
            }
            else if (animState == PuzzleTileAnimState.pulsing)
            {
                AnimTexture = PuzzleTilePulse;
            }
            else if (animState == PuzzleTileAnimState.source)
            {
                AnimTexture = PuzzleTileSource;
            }
            else if (animState == PuzzleTileAnimState.initalizingSource)
            {
                AnimTexture = PuzzleTileInitalizingSource;
            }
            else if (animState == PuzzleTileAnimState.neutralized)
            {
                // Neutralized shows the plain sprite with the red tint and the antidote colour; no
                // other state in this method sets these back.
                AnimTexture = PuzzleTileTex[puzzlePieceIndex];
                tintAsNeutralized = true;
                variantColor = antidoteColor;

            }
        }

        /// <summary>
        /// Six colours indexed by the integer value of PuzzleTileVariant; setVariant reads the
        /// entry for the chosen variant.
        /// </summary>
        public static Color[] variantColors = new Color[]{new Color(85,77,106),new Color(60,114,176), Color.Blue, Color.Green,new Color(252, 26, 3), new Color(85, 77, 106)};
        public bool tintAsNeutralized = false;
        private Color antidoteColor = Color.Red;

        #region Stuff for new ability


        /// <summary>
        /// Frame count given to currentNumberOfFrames when a tile is energized or neutralized;
        /// deEnergize sets it back to 1.
        /// </summary>
        public static int numEnergyAnimationFrames = 12;
        #endregion
    }
}
