/*
 * Runs one player creature, on the game board or on a menu. It loads and shares layered sprite
 * textures, moves the creature from node to node by easing its screen position, and draws its
 * body, tinted color, eye and emotion layers. Calls such as moveUp go through move, which checks
 * edges, nodes and barriers. Move then updates the board positions, and updateScreenPosition
 * starts a timed slide that Update advances each frame, running arrivedAtPosition and
 * ProcessPostMove on arrival. While grinding, moves tag nodes and edges: a closed Territory loop
 * captures the enclosed tiles, and Puzzle tags pick a tile to rotate. The static LGC must run
 * before any instance initializes, because Initialize copies those shared textures, and the
 * counters in RoleAccList feed CalculateRoleAwarded.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using QuabeTo;
using CircuitGame.OtherScreens;
using CircuitGame.GameStateData;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;

#endregion

namespace CircuitGame
{
	/// <summary>
	/// Summary description for Tom.
	/// </summary>
    public class Tom
    {
        #region Properties

        /// <summary>
        /// A list of asset names that this class will need when it gets called to 
        /// load it's content.  This will make it so these assets will get loaded for
        /// the background in the background thread.
        /// </summary>
        public static List<string> GetAssetNameList()
        {
            // Builds a new list on every call, so a caller may change it freely. The three
            // spritesheet names at the end are the ones Initialize and LoadRespawnAnimationFrames
            // later fetch for the pellet hit, barrier pullback and respawn animations.
            return new List<string>{
                "characters/Tom/TomBodyLayer",
                "characters/Tom/TomColorLayer",
                "characters/Tom/TomShadowLayer",
                "characters/Tom/TomEmotionLayerNeutral",
                "characters/Tom/TomEmotionLayerHappy",
                "characters/Tom/TomEmotionLayerAngry",
                "characters/Tom/TomEmotionLayerScared",
                "characters/Tom/TomNeutralEyeSclera",
                "characters/Tom/TomNeutralEyeSclera",
                "characters/Tom/TomNeutralEyeIris",
                "characters/Tom/TomNeutralEyeIris",
                "characters/Tom/TomNeutralEyePupil",
                "characters/Tom/TomScaredEyePupil",
                "characters/Tom/TomBodyUp",
                "characters/Tom/TomBodyDown",
                "characters/Tom/TomBodyFwd",
                "characters/Tom/TomColorLayerUp",
                "characters/Tom/TomColorLayerDown",
                "characters/Tom/TomColorLayerFwd",
                //For animations
                "Characters/Tom/pellet_hit_ss",
                "Characters/Tom/tom_barrierpull_ss",
                "Characters/Tom/tom_spawn_ss"
            };
        }

        /// <summary>
        /// Static load content routine, call this after a new screen has been pushed to the screenManager
        /// If it has already been called once, it will skip in subsiquent calls.
        /// </summary>
        public static void LGC(ContentManager content, GraphicsDevice graphics)
        {
            // The pellet and trail loaders are called every time, outside the guard below, so
            // whether they load again is up to them.
            StickyPellet.LGC(content, graphics);
            GrindTrailParticle.LGC(content);

            // The body texture doubles as the loaded-once flag. Once it is non-null, every later
            // call skips all texture loading and the GlitchEffect creation below.
            if (Tom.tomStaticBodyLayerTexture == null)
            {
                //The three main layers of the tom sprite, the color layer tints with the tom's color
                Tom.tomStaticBodyLayerTexture = BackgroundAssetLoader.GetTexture("characters/Tom/TomBodyLayer");
                Tom.tomStaticColorLayerTexture = BackgroundAssetLoader.GetTexture("characters/Tom/TomColorLayer");
                Tom.tomStaticShadowLayerTexture = BackgroundAssetLoader.GetTexture("characters/Tom/TomShadowLayer");

                //initialize the emotion layer refrences, each layer doesn't need two reference hits since they are the same sprites
                Tom.tomStaticEmotionLayerTextures = new Texture2D[5];
                //Neutral
                Tom.tomStaticEmotionLayerTextures[0] = BackgroundAssetLoader.GetTexture("characters/Tom/TomEmotionLayerNeutral");
                //Happy
                Tom.tomStaticEmotionLayerTextures[2] = BackgroundAssetLoader.GetAndForgetTexture("characters/Tom/TomEmotionLayerHappy");
                //Angry
                Tom.tomStaticEmotionLayerTextures[3] = BackgroundAssetLoader.GetAndForgetTexture("characters/Tom/TomEmotionLayerAngry");
                //Scared
                Tom.tomStaticEmotionLayerTextures[4] = BackgroundAssetLoader.GetAndForgetTexture("characters/Tom/TomEmotionLayerScared");

                //initialize the emotion layer refrences, each layer doesn't need two reference hits since they are the same sprites
                Tom.tomStaticEmotionColorLayerTextures = new Texture2D[5];
                // Three parallel five-slot arrays hold the sclera, iris and pupil layers. They are
                // indexed by the same integer cast of EmotionEnum that SetCurrentEmotion uses.
                tomStaticEmotionColorLayerTextures2 = new Texture2D[5];
                tomStaticEmotionColorLayerTextures3 = new Texture2D[5];

                //Neutral
                Tom.tomStaticEmotionColorLayerTextures[0] = BackgroundAssetLoader.GetAndForgetTexture("characters/Tom/TomNeutralEyeSclera");
                // Slots 2 and 3 reuse the slot 0 texture object instead of fetching again, so
                // those emotions draw the identical sclera.
                Tom.tomStaticEmotionColorLayerTextures[2] = Tom.tomStaticEmotionColorLayerTextures[0];
                Tom.tomStaticEmotionColorLayerTextures[3] = Tom.tomStaticEmotionColorLayerTextures[0];
                Tom.tomStaticEmotionColorLayerTextures[4] = BackgroundAssetLoader.GetAndForgetTexture("characters/Tom/TomNeutralEyeSclera");

                tomStaticEmotionColorLayerTextures2[0] = BackgroundAssetLoader.GetAndForgetTexture("characters/Tom/TomNeutralEyeIris");
                tomStaticEmotionColorLayerTextures2[2] = tomStaticEmotionColorLayerTextures2[0];
                tomStaticEmotionColorLayerTextures2[3] = tomStaticEmotionColorLayerTextures2[0];
                tomStaticEmotionColorLayerTextures2[4] = BackgroundAssetLoader.GetAndForgetTexture("characters/Tom/TomNeutralEyeIris");

                tomStaticEmotionColorLayerTextures3[0] = BackgroundAssetLoader.GetAndForgetTexture("characters/Tom/TomNeutralEyePupil");
                tomStaticEmotionColorLayerTextures3[2] = tomStaticEmotionColorLayerTextures3[0];
                tomStaticEmotionColorLayerTextures3[3] = tomStaticEmotionColorLayerTextures3[0];
                // Only slot 4 of the pupil array takes a different asset, the scared pupil.
                // SetCurrentEmotion swaps this pupil layer and the emotion layer, but sclera and
                // iris stay at slot 0.
                tomStaticEmotionColorLayerTextures3[4] = BackgroundAssetLoader.GetAndForgetTexture("characters/Tom/TomScaredEyePupil");

                // One GlitchEffect is shared by every instance; Draw uses it only while the
                // creature is trapped.
                Tom.glitchEffect = new GlitchEffect(graphics, content, false);

                // Eye origins are the centers of the slot 0 textures, computed with integer
                // division, so a 15 by 9 texture gives (7, 4). Draw pivots the matching eye layer
                // on each one.
                Tom.eyeWhiteOrigin.X = Tom.tomStaticEmotionColorLayerTextures[0].Width / 2;
                Tom.eyeWhiteOrigin.Y = Tom.tomStaticEmotionColorLayerTextures[0].Height / 2;
                Tom.eyeIrisOrigin.X = tomStaticEmotionColorLayerTextures2[0].Width / 2;
                Tom.eyeIrisOrigin.Y = tomStaticEmotionColorLayerTextures2[0].Height / 2;
                Tom.eyePupilOrigin.X = tomStaticEmotionColorLayerTextures3[0].Width / 2;
                Tom.eyePupilOrigin.Y = tomStaticEmotionColorLayerTextures3[0].Height / 2;

                // Body Up

                Tom.tomStaticBodyUpTexture = BackgroundAssetLoader.GetAndForgetTexture("characters/Tom/TomBodyUp");
                // These directional bodies and color layers back SetMovementTexture and the
                // moveUp, moveDown, moveLeft and moveRight methods. The Fwd pair serves both
                // horizontal directions, and the lean rotation and the facing flip tell the two
                // apart.
                Tom.tomStaticBodyDownTexture = BackgroundAssetLoader.GetAndForgetTexture("characters/Tom/TomBodyDown");
                Tom.tomStaticBodyFwdTexture = BackgroundAssetLoader.GetAndForgetTexture("characters/Tom/TomBodyFwd");
                Tom.tomStaticColorUpTexture = BackgroundAssetLoader.GetAndForgetTexture("characters/Tom/TomColorLayerUp");
                Tom.tomStaticColorDownTexture = BackgroundAssetLoader.GetAndForgetTexture("characters/Tom/TomColorLayerDown");
                Tom.tomStaticColorFwdTexture = BackgroundAssetLoader.GetAndForgetTexture("characters/Tom/TomColorLayerFwd");

            }
        }

        //Player color values
        public static Color[] playerColors = new Color[]{
            Color.LimeGreen,
            Color.Orange,
            Color.Magenta,
            Color.SkyBlue
        };
        public static Color[] playerColorsSubtle = new Color[]{
            new Color(174,247,120),
            new Color(251,190,72),
            new Color(253,160,215),
            new Color(120,231,254)
        };

        /// <summary>
        /// These stay null until LGC fills them. They reach drawing through currentSegmentTexture,
        /// whose setter reads Width, so they must be loaded before any directional move.
        /// </summary>
        public static Texture2D tomStaticBodyUpTexture = null;
        public static Texture2D tomStaticBodyDownTexture = null;
        public static Texture2D tomStaticBodyFwdTexture = null;

        public static Texture2D tomStaticColorUpTexture = null;
        public static Texture2D tomStaticColorDownTexture = null;
        public static Texture2D tomStaticColorFwdTexture = null;

		//Tom shared static layer textures
        public static Texture2D tomStaticBodyLayerTexture;
        public static Texture2D tomStaticColorLayerTexture;
        public static Texture2D tomStaticShadowLayerTexture;

		//The varibles below are all referneces to textures shared by all the tom objects
        public static Texture2D[] tomStaticEmotionLayerTextures;
        /// <summary>
        /// The arrays are shared by every instance. Initialize and SetCurrentEmotion only copy
        /// references out of them, so each creature's own color comes from the tint passed at draw
        /// time, not from the textures.
        /// </summary>
        public static Texture2D[] tomStaticEmotionColorLayerTextures;
        public static Texture2D[] tomStaticEmotionColorLayerTextures2;
        public static Texture2D[] tomStaticEmotionColorLayerTextures3;
        
        /// <summary>
        /// Created by the constructor from the player index. It carries playerColor and
        /// playerIndex, and it is the object passed when nodes and edges are tagged or given an
        /// owner.
        /// </summary>
        private TomCore _tomCoreInfo;
        public TomCore tomCoreInfo
        {
            get { return _tomCoreInfo; }
            set { _tomCoreInfo = value; }
        }

        
        private global::CircuitGame.OtherScreens.RoleTypes _RoleAward;
        public global::CircuitGame.OtherScreens.RoleTypes RoleAward
        {
            get { return _RoleAward; }
            set
            {
                _RoleAward = value;
                // Setting a role also copies that role's current Count into AchievedRoleValue, so
                // Count must be final first. CalculateRoleAwarded sets the role after its scoring
                // pass, which may have zeroed an unqualified count.
                AchievedRoleValue = RoleAccList[(int)value].Count;
            }
        }

        /// <summary>
        /// Holds the Count of the awarded role as it stood when RoleAward was last set.
        /// </summary>
        private int _AchievedRoleValue;
        public int AchievedRoleValue
        {
            get { return _AchievedRoleValue; }
            set { _AchievedRoleValue = value; }
        }

        /// <summary>
        /// Movement, tagging and collision code uses this without null checks, so a board creature
        /// needs it set first, through InitializeForBoard or setBoard. Update guards only its
        /// safe-node scan against null.
        /// </summary>
        private Board _board;
        public Board board
        {
            get { return _board; }
            set { _board = value; }
     	}

        /// <summary>
        /// Defaults to true and Initialize overwrites it. When false, setInitialState skips the
        /// board scale and the start-node lookup, and Update skips collisions, invincibility,
        /// emotion timeout, color flashing and bot steps.
        /// </summary>
        private bool _IsBoardCreature = true; //Is this a creature on the game board, or a creature on a menu?
        public bool IsBoardCreature
        {
            get { return _IsBoardCreature; }
            private set { _IsBoardCreature = value; }
        }

        /// <summary>
        /// Only horizontal facing is expressed here: move and SetFacingDirectionFromSafeNode map
        /// facingDirection.X == 1 to FlipHorizontally and anything else to None.
        /// </summary>
        private SpriteEffects _FacingSpriteEffect;
        public SpriteEffects FacingSpriteEffect
        {
            get { return _FacingSpriteEffect; }
            set { _FacingSpriteEffect = value; }
        }

        /// <summary>
        /// Node coordinates on the board. moveUp and moveRight test whether one axis holds a whole
        /// number to decide whether the creature stands on a track it can move along.
        /// </summary>
        private Vector2 _boardPosition = Vector2.Zero;
        public Vector2 BoardPosition
        {
            get { return _boardPosition; }
            set { _boardPosition = value; }
        }

        /// <summary>
        /// Move copies the old BoardPosition here before overwriting it. MoveBack,
        /// startNewEdgeGrind and arrivedAtPosition all read it as the node just left.
        /// </summary>
        private Vector2 _prevBoardPosition = Vector2.Zero;
        public Vector2 prevBoardPosition
        {
            get { return _prevBoardPosition; }
            set { _prevBoardPosition =  value; }
        }

        private Vector2 _screenPosition = Vector2.Zero;
        public Vector2 screenPosition
        {
           get { return _screenPosition; }
            set {
                // Every write also moves the eye layers, because UpdateEyePosition derives all
                // three eye positions from screenPosition.
                _screenPosition = value;
                UpdateEyePosition();
            }
        }

        public Texture2D _currentSegmentTexture;
        public Texture2D currentSegmentTexture
        {
            get { return _currentSegmentTexture; }
            set {
                // The setter also recomputes the static origin from this texture's integer half
                // size, so a 120 by 90 texture gives (60, 45). Assigning null makes the Width read
                // throw.
                _currentSegmentTexture = value;
                origin = new Vector2((float)(_currentSegmentTexture.Width / 2), (float)(_currentSegmentTexture.Height / 2));
            }
        }

        /// <summary>
        /// When false, Update skips movement, eyes and collisions, Draw hides the body unless it is
        /// fading back in, and move refuses to move.
        /// </summary>
        private bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set { _enabled = value; }
        }

        private EmotionEnum currentEmotion = EmotionEnum.Neutral;
        /// <summary>
        /// Once the creature is non-neutral, Update counts this down and calls
        /// SetCurrentEmotion(Neutral) when it reaches zero.
        /// </summary>
        private double returnToNeutralTimer = 0;

        /// <summary>
        /// While moveEyeToDestination is true, CheckEyeStatus keeps easing the pupil. While it is
        /// false and the creature is at rest, Update counts timerEyeChange down to trigger the next
        /// side-to-side glance.
        /// </summary>
        private bool moveEyeToDestination = false;
        private double timerEyeChange;

        /// <summary>
        /// Counts the 0.1 s hold after a tracked drone's look offset has been reached (see
        /// CheckEyeStatus).
        /// </summary>
        private double timerStopTracking = 0;

        /// <summary>
        /// Absolute screen positions for the sclera, iris and pupil, rebuilt by UpdateEyePosition
        /// from screenPosition plus the current look offsets.
        /// </summary>
        Vector2 eyePositionWhite = Vector2.Zero;
        Vector2 eyePositionIris = Vector2.Zero;
        Vector2 eyePositionPupil = Vector2.Zero;

        /// <summary>
        /// Pixel limits for the gaze: the iris shifts at most 2 and the pupil at most 4 either way.
        /// The Left fields hold the negative limits and the Right fields the positive ones on both
        /// axes, so the Right Y value is used for looking toward positive screen Y.
        /// </summary>
        Vector2 eyeIrisLookLeftMaxOffset = new Vector2(-2, -2);
        Vector2 eyeIrisLookRightMaxOffset = new Vector2(2, 2);
        Vector2 eyePupilLookLeftMaxOffset = new Vector2(-4, -4);
        Vector2 eyePupilLookRightMaxOffset = new Vector2(4, 4);

        /// <summary>
        /// These are the current offsets, eased by CheckEyeStatus toward eyeDestinationOffest.
        /// updateScreenPosition resets them at the start of every move.
        /// </summary>
        Vector2 eyeIrisCurrentLookOffset = Vector2.Zero;
        Vector2 eyePupilCurrentLookOffset = Vector2.Zero;

        Vector2 eyeDestinationOffest = Vector2.Zero;

        /// <summary>
        /// A glance waits a random delay between these bounds, 1 to 2 seconds, picked by
        /// SetNextEyeChange.
        /// </summary>
        double eyeDartMinDelay = 1;
        double eyeDartMaxDelay = 2;

        EyeMovementTypeEnum currentEyeMovementType = EyeMovementTypeEnum.None;

        /// <summary>
        /// The drone the eyes follow in LookAtTrack mode. Another drone cannot take over until
        /// CheckEyeStatus sets this back to null.
        /// </summary>
        SearchLine searcherBeingTracked = null;

        double timerStopTrackingDuration = 1 / 10f;

        /// <summary>
        /// Signed per-frame pixel step at the start of a barrier pullback. updateScreenPosition
        /// sets it to a tenth of the shortened travel distance, and Update eases it to 0.
        /// </summary>
        float barrierStartingVelocity;

        /// <summary>
        /// The pullback axis as absolute values, for example (1, 0); the sign of the motion comes
        /// from barrierStartingVelocity.
        /// </summary>
        Vector2 barrierMoveDirection = Vector2.Zero;

        bool stoppingEyeTrack = false;

        public bool respawning = false;

        public bool highlighted = false;

        /// <summary>
        /// When set, the next moving Update jumps straight to the goal instead of easing.
        /// RespawnInitialize sets it, and arrival clears it.
        /// </summary>
        bool moveInstantlyToDestination = false;
        /// <summary>
        /// When invincible is set on a board creature, Update counts invicibleTimeCounter up and
        /// clears both once invincibleTime (2 s) has passed. IsBlended reports the flag.
        /// </summary>
        bool invincible = false;
        float invicibleTimeCounter = 0f;

        /// <summary>
        /// When false, ProximetyNotification does not start eye tracking of a drone that is off the
        /// creature's row or column; the scared check still runs.
        /// </summary>
        public bool openToTrackingDrone = true;

        float invincibleTime = 2f;

        /// <summary>
        /// Once a slide reaches its goal, arrival handling waits a further moveDelayPost (0.1 s) on
        /// this counter. updateScreenPosition reloads the counter for every move.
        /// </summary>
        float moveDelayPostCounter = 0;
        float moveDelayPost = 0.1f;

        /// <summary>
        /// Slide duration used instead of moveTime while taggedPoints is non-empty. setInitialState
        /// derives it from moveTime and the mode's slowdown setting.
        /// </summary>
        float moveTimeGrinding = 0;

        /// <summary>
        /// Tilt for the forward sprite: +7.5 degrees, converted to radians, when moving right, -7.5
        /// when moving left, and 0 otherwise.
        /// </summary>
        float leanRotation = 0;
        float leanRotationValue = 7.5f;

        //score stuff
        public struct RoleAttribs
        {
            /// <summary>
            /// Count is the raw tally for one role. MIN_VALUE is the smallest Count that qualifies,
            /// REL_VALUE divides Count to give REL_SCORE, and GAME_MODE limits the role to one mode
            /// in CalculateRoleAwarded.
            /// </summary>
            public int Count;
            public float WEIGHT_COEFF;
            public float MIN_VALUE;
            public float REL_VALUE;
            public float REL_SCORE;
            public GameMode GAME_MODE;

            /// <summary>
            /// InitializeRoleArray builds its entries with object initializers instead of this
            /// constructor, so WEIGHT_COEFF and Count start at zero there.
            /// </summary>
            public RoleAttribs(int Count, float WEIGHT_COEFF, float MIN_VALUE,
                float REL_VALUE, float REL_SCORE, GameMode GAME_MODE)
            {
                this.Count = Count;
                this.WEIGHT_COEFF = WEIGHT_COEFF;
                this.MIN_VALUE = MIN_VALUE;
                this.REL_VALUE = REL_VALUE;
                this.REL_SCORE = REL_SCORE;
                this.GAME_MODE = GAME_MODE;
            }
            /// <summary>
            /// Below the minimum, both Count and the score drop to 0, which also changes what
            /// RoleAward later copies into AchievedRoleValue. Otherwise the score is Count divided
            /// by REL_VALUE in floating point: Puzzle_Destroyer with Count 3 and REL_VALUE 1.5
            /// scores 2.
            /// </summary>
            public void CalculateRoleScore()
            {
                if (Count < MIN_VALUE)
                {
                    Count = 0;
                    REL_SCORE = 0;
                }
                else
                {
                    REL_SCORE = Count / REL_VALUE;
                }
            }

            //if the count doesn't exceed the minimum value then it is
            //disqualified
            public bool IsQualified()
            {
                // Besides answering, this zeroes Count when the minimum is not met. Called on an
                // element of RoleAccList it changes the stored element, because an array element
                // of struct type is a variable and the method acts on it in place.
                if (Count < MIN_VALUE)
                {
                    Count = 0;
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Per-ball orbit state. It is a struct kept in a List, so reading list[i] yields a copy,
        /// and Update must write the changed copy back after each frame's changes.
        /// </summary>
        private struct OrbitingEnergyBall
        {
            public bool isEnergyOrbiting;
            public bool isOrbitDecaying;
            public double orbitDecayTimer;
            public int energyOrbitDirectionFactor;
            public float energyOrbitAngle;
            public float energyOrbitAssetAngle;
            public float energyOrbitCurrentRadius;
            public float energyOrbitScale;
            public Vector2 energyPaticleCurrentPosition;

            /// <summary>
            /// energyOrbitScale takes the drone's scale so the ball draws at the drone's size.
            /// BeginEnergyAbsorb then overwrites the 10 px radius and the decay timer, and may
            /// change the direction factor and the starting angle.
            /// </summary>
            public OrbitingEnergyBall(float droneScale)
            {
                isEnergyOrbiting = false;
                isOrbitDecaying = false;
                orbitDecayTimer = 0;
                energyOrbitDirectionFactor = 1;
                energyOrbitAngle = 0;
                energyOrbitAssetAngle = 0;
                energyOrbitCurrentRadius = 10;
                energyOrbitScale = droneScale;
                energyPaticleCurrentPosition = Vector2.Zero;
            }
        }
    
        /// <summary>
        /// Indexed by casting a RoleTypes value to int, so the 21 slots must cover every role used.
        /// InitializeRoleArray fills the entries; until it runs, each slot is all zeros, with
        /// GAME_MODE at its default value.
        /// </summary>
        public RoleAttribs[] RoleAccList = new RoleAttribs[21];

        //Glitch Effect
        static public GlitchEffect glitchEffect;
        /// <summary>
        /// Recomputed on each trapped Draw as trappedTimeLeft over stickyDuration, so it falls
        /// toward 0 as the trap time runs out.
        /// </summary>
        public float glitchyness = 1;

        //Life stuff
        public int numLives = 3;
        /// <summary>
        /// Anchor and per-life step for the life display, both set from creatureNum in
        /// InitializeForBoard.
        /// </summary>
        Vector2 lifeDrawStart = Vector2.Zero;
        Vector2 lifeDrawOffset = Vector2.Zero;
        #endregion

        #region Members

        /// <summary>
        /// Eye pivots shared by all instances, set once by LGC from the slot 0 eye textures.
        /// </summary>
        static public Vector2 eyeWhiteOrigin = Vector2.Zero;
        static public Vector2 eyeIrisOrigin = Vector2.Zero;
        static public Vector2 eyePupilOrigin = Vector2.Zero;

        //constructors
        public Tom( PlayerIndex playerIndex )
        {
            // The constructor only creates the core record. Board, textures, position and settings
            // are attached later by InitializeForBoard or Initialize.
            this.tomCoreInfo = new TomCore( playerIndex );
        }

        /// <summary>
        /// Shared by every instance and rewritten by each currentSegmentTexture assignment. The
        /// body, color and emotion layers of all creatures therefore draw about the center of
        /// whichever texture was assigned last.
        /// </summary>
        private static Vector2 origin = Vector2.Zero;

        #region Tom movement variables

        //tile stuff
        public PuzzleTile rotatingTile;
        public Vector2 rotatingTileBoardPosition = new Vector2();

        //used for tom rotations
        public Vector2 sourceTileBoardPosition = new Vector2();
        /// <summary>
        /// These record the endpoints of the current tile rotation; CancelRotate swaps them.
        /// </summary>
        public Vector2 destTileBoardPosition = new Vector2();

        public bool isLocal = true;

        //grinding tags and the puzzle tiles they select
        public List<Vector2> taggedPoints = new List<Vector2>();
        /// <summary>
        /// The grinding trail as parallel lists. Point i is the node left at the start of a move
        /// and edge i is the edge travelled in that move, so mid-slide the edges lag the points by
        /// one. The clearTags methods remove matching indexes from both lists.
        /// </summary>
        public List<Edge> taggedEdges = new List<Edge>();
        /// <summary>
        /// Puzzle-mode constraint: while this list is non-empty, move rejects any destination that
        /// is not a corner point of the candidate tiles in selectedTiles.
        /// </summary>
        private List<Vector2> constrainedDestinations = new List<Vector2>();
        private List<PuzzleTile> selectedTiles = new List<PuzzleTile>();

        /// <summary>
        /// Move sets this true and MoveBack sets it false. When it is false, arrivedAtPosition does
        /// nothing beyond releasing the rotating tile, and Update's collision tests run only while
        /// it is true.
        /// </summary>
        protected bool moveSuccess;
        /// <summary>
        /// True on frames where the slide is under halfway. Update uses it to tag the first node of
        /// a grind that began mid-move.
        /// </summary>
        public bool inInitialGrindSection;
        #endregion

        /// <summary>
        /// Set from the per-player novice setting. In a territory capture, a novice's own tiles are
        /// energized directly, and tiles owned by any novice keep their energy when a rival
        /// captures.
        /// </summary>
        public bool isNovice;

        #region Sticky pellets

        /// <summary>
        /// trapper is the pellet holding this creature, and respawn destroys it. trappedTimeLeft
        /// starts at half of trappedDurration (1 s), drains in Update and sets the glitch strength
        /// in Draw.
        /// </summary>
        public StickyPellet trapper;
        public float trappedTimeLeft = 0;
        public Color trappedColor = Color.White;

        public bool delayStopGrind = false; //used to kill tagging when an enemy stuns a player

        public bool freezePosition = false; //used to let the player know when it is desynced someway

        GlobalSettings globalSettings;

        #endregion

        /// <summary>
        /// The node whose occupant count includes this creature. Change it only through
        /// setCurrentGraphComponent so the old node's count is released.
        /// </summary>
        public GraphComponent currentGraphComp;

        //used to keep track of which tom potentially ran into another tom
        public int creatureNum;

        /// <summary>
        /// Board position of the spawn node. Reset, respawn and RespawnInitialize return the
        /// creature here, and setStartPosition also derives the facing from it.
        /// </summary>
        Vector2 startPosition = Vector2.Zero;

        /// <summary>
        /// FireOffFlashEvent raises this at most once per red blink, with this creature as sender
        /// and null arguments.
        /// </summary>
        public event EventHandler Flashed;

        /// <summary>
        /// Capitalised alias that goes through screenPosition, so setting it also refreshes the eye
        /// positions.
        /// </summary>
        public Vector2 ScreenPosition
        {
            get { return screenPosition; }
            set { screenPosition = value; }
        }

        /// <summary>
        /// Screen spot left behind when a bounce off a vertical barrier starts. While hasPhantom is
        /// true, IsCollidingWithOtherPlayer also tests other creatures against it.
        /// </summary>
        public Vector2 phantomPosition = Vector2.Zero;

        public bool Moving
        {
            get { return isMoving(); }
        }

        //timer for grinding effects
        private GrindTrailParticle trailParticles;

        public bool flashEventFired = false;

        public bool hasPhantom = false;

        /// <summary>
        /// playingMovementSound marks that this creature started the machinery loop. Once it is at
        /// rest, Update waits delayDetectEndOfMovement (about 0.033 s) before PostOfficialMoveEnd
        /// stops the loop, so back-to-back moves keep one sound running.
        /// </summary>
        bool playingMovementSound = false;

        bool detectEndOfMovementTimerEnabled = false;
        
        double delayDetectEndOfMovement = 0.033333f;
        double timerDetectEndOfMovement = 0;

        /// <summary>
        /// bouncedOffOtherTOM marks a bounce against another creature. At rest it opens a 0.1 s
        /// detectingBounceInitiatedDeath window, and a death while either flag is set in a
        /// multiplayer puzzle campaign awards FriendBlock in respawn.
        /// </summary>
        bool bouncedOffOtherTOM = false;

        bool detectingBounceInitiatedDeath = false;

        double bounceInitiatedDeathDetectionDuration = 0.1f;

        double bounceInitiatedDeathDetectionTimer = 0;

        /// <summary>
        /// Each flag makes Update advance, and Draw show, the matching sprite until its PlayOnce
        /// end callback clears it.
        /// </summary>
        public bool isShowingRespawnAnimation = false;
        public bool isShowingEnergyOrbHitAnimation = false;
        public bool isShowingPullbackAnimation = false;

        /// <summary>
        /// Set at the respawn animation's second key frame, so Draw shows the body again while the
        /// animation finishes; RespawnAnimationDone clears it.
        /// </summary>
        bool fadingCreatureBackIn = false;

        private Color respawnAnimationColor = Color.White;
        private Color pelletHitAnimationColor = Color.White;
        
        double frameTimer = 1;
        double frameTimerStep = 0.333333;

        #region Sprites
        //Directional Sprites
        public Texture2D bodyLayerTexture;
        public Texture2D colorLayerTexture;
        public Texture2D shadowLayerTexture;

        /// <summary>
        /// The color layer actually drawn. It is assigned alongside currentSegmentTexture wherever
        /// the body changes, so body and tint match in direction.
        /// </summary>
        private Texture2D currentColorLayerTexture;

		public Texture2D currentEmotionLayerTexture;
		public Texture2D currentEmotionColorLayerTexture;
		public Texture2D currentEmotionColorLayerTexture2;
		public Texture2D currentEmotionColorLayerTexture3;
        
        /// <summary>
        /// Created in Initialize from background-loaded spritesheets.
        /// </summary>
        private AnimSprite respawnAnimSprite;
        private AnimSprite pelletHitAnimSprite;
        private AnimSprite barrierPullbackAnimSprite;
        #endregion

        #endregion

        #region Sticky pellets
        /// <summary>
        /// Holds StickyPellets, or StickyBombs outside Puzzle mode, added in InitializeForBoard
        /// when stickies are invented. A pellet is free to drop while its enabled flag is false.
        /// </summary>
        public List<StickyPellet> pellets = new List<StickyPellet>();
        /// <summary>
        /// drop is a one-shot request that the next successful dropPellet consumes. dropping stays
        /// set until stopDropping, so every arrival while it is held tries another drop.
        /// </summary>
        public bool grinding = false;
        public bool dropping = false;
        public bool kbUsedToDropSticky = false;
        public Keys kbKeyUsedToDropSticky = Keys.None;
        bool drop = false;

        /// <summary>
        /// While trapped, move refuses to move. The flag stays set until unTrap, respawn or
        /// InitializeForBoard clears it, even after trappedTimeLeft reaches 0.
        /// </summary>
        public bool trapped = false;
        float trappedDurration = 2f;
        #endregion

        public KeyboardState oldState;
        public GamePadState oldPadState;

        /// <summary>
        /// move and SetFacingDirectionFromSafeNode keep each component at ±1, and only X decides
        /// the sprite flip.
        /// </summary>
        private Vector2 facingDirection = Vector2.Zero;

        /// <summary>
        /// Bounce-back sequence: move sets bounceBackFromBarrier, and when the forward slide ends
        /// Update bounces back at once through MoveBack. If another creature blocks the way back,
        /// waitingToBounceBack retries each frame at rest, and delayBounceBack then waits
        /// bounceBackDelay (0.1 s) before moving. Move ignores new moves while either wait flag is
        /// set.
        /// </summary>
        public bool bounceBackFromBarrier = false;
        double bounceBackTimer = 0;
        double bounceBackDelay = 0.10f;
        bool waitingToBounceBack = false;
        bool movingBackAfterBarrier = false;
        bool delayBounceBack = false;

        /// <summary>
        /// Set when an AllowGrind barrier lets a grinding move through. If grinding has ended,
        /// ProcessPostMove then steps the creature off the barrier; if it is still grinding with
        /// two tagged points, it stops the grind.
        /// </summary>
        public bool resetPositionAfterGrindIntoBarrier = false;

        //Animation variables
        float barrierPullbackAnimationAngle = 0;
        /// <summary>
        /// Screen spot of the node the creature left when a bounce started. Draw places the
        /// pullback animation there, rotated 90 degrees for horizontal barrier layouts.
        /// </summary>
        Vector2 barrierHitPosition = Vector2.Zero;
        Color barrierPullbackAnimationTint = new Color(2, 238, 253);
        
        //Safe node time for accomodations
        float SafeNodeTime = 0;

        #region Energy pellet absorb variables
        /// <summary>
        /// Orbit tuning: a ball circles at 100 px × boardScale and steps 20 degrees × boardScale
        /// per frame. After 0.5 s it shrinks by a factor of 0.8 per frame, and it is absorbed once
        /// it is within 10 px of the center.
        /// </summary>
        double energyOrbitTimeTilDecay = 0.5;
        float energyOrbitRadiusBase = 100;
        float energyOrbitStepSizeRad = MathHelper.ToRadians(20);
        float energyOrbitDecayFactor = 0.8f;
        float energyOrbitCollisionDistance = 10;
        private List<OrbitingEnergyBall> orbitingEnergyBallList = new List<OrbitingEnergyBall>(); 
        #endregion

        /// <summary>
        /// Multiplies elapsed time during the slide. updateScreenPosition overwrites it on every
        /// move with the caller's factor, which is 1 for ordinary moves.
        /// </summary>
        public float moveSpeedFactor = 1f;

        #region moving variables
        /// <summary>
        /// Base scale. setInitialState recomputes it as 0.6 × board.relativeScale (board creatures
        /// only) × 1.3.
        /// </summary>
        public float segmentScale = .6f;

        /// <summary>
        /// Slide endpoints in screen space, which Update interpolates between.
        /// moveGoalScreenPosition also anchors the respawn animation.
        /// </summary>
        public Vector2 moveGoalScreenPosition = Vector2.Zero;
        public Vector2 moveStartScreenPosition = Vector2.Zero;

        /// <summary>
        /// setInitialState resets moveTime to 0.2 s, or 0.15 s in Territory. moveDelay is a wait
        /// before the slide begins, and moveTimeCounter is the scaled time spent sliding.
        /// </summary>
        public float moveTime = 0.35f;
        float moveDelay = 0f;

        float moveTimeCounter = 0f;

        public Vector2 currentOffsetPosition = Vector2.Zero; //this position will need to be updated as the locals position changes

        /// <summary>
        /// True from the moment updateScreenPosition is called with SetAsMoving until Update
        /// finishes arrival handling; isMoving and Moving read it.
        /// </summary>
        public bool moving = false;

        /// <summary>
        /// Switches Update from timed interpolation to the eased pullback motion. It is set when
        /// updateScreenPosition receives a non-zero MoveFactorVector.
        /// </summary>
        bool moveTillEndOfBand = false;

        Color segmentColor = Color.White;

        /// <summary>
        /// Vector from the slide start to the goal, scaled down by the bounce factor for pullbacks.
        /// </summary>
        Vector2 moveDistanceTotal = Vector2.Zero;
        Vector2 moveDistanceCurrent = Vector2.Zero;

       	Vector2 moveBandStartingVelocity = Vector2.Zero;
        /// <summary>
        /// currentMoveVector keeps the unit direction of the current move, which BeginEnergyAbsorb
        /// reads to choose the orbit sense.
        /// </summary>
        Vector2 currentMoveVector = Vector2.Zero;
		float moveBandFactor = 1f;

        /// <summary>
        /// Seconds until the respawn animation fires. Update counts it down, calls
        /// FireRespawnAnimation once it drops below zero, then resets it to 0.
        /// </summary>
        float respawnDelay = 0f;

		/// <summary>
		/// Copy of screenPosition that the movement code keeps in step. Drone collision, proximity
		/// tracking and orbit centers all use it.
		/// </summary>
		public Vector2 centerPosition;
        #endregion

        #region TombotVariables
        /// <summary>
        /// Bot state: InitializeTomBot sets isTomBot, after which Update calls UpdateTomBot on each
        /// frame at rest to step toward tomBotNemisis.
        /// </summary>
        private bool isTomBot = false;
        double tomBotNextMoveTimer = 0f;
        double tomBotMoveDelayMin = 0.033333f;
        double tomBotMoveDelayMax = 0.12f;
        Tom tomBotNemisis = null;
        #endregion

		private ScreenManager screenManager; 

        /// <summary>
        /// Elapsed pullback time, advancing at twice real time; updateScreenPosition resets it.
        /// </summary>
        private float transitionTime = 0;

        /// <summary>
        /// Events other objects report to this creature; InteractionMessage maps each one to an
        /// emotion and an optional sound.
        /// </summary>
        public enum MessageTypeEnum
        {
            IHitYou,
            EnergyStolen,
            EnergyStolenChained,
            EnemyGotStuck,
            EnemyDestroyed
        }

        /// <summary>
        /// Handler for the static StickyBomb and SearchLine death events. Every subscribed creature
        /// hears every death, not only its own.
        /// </summary>
        public void OnDeath(object sender, DeathEventArgs dea)
        {
            // Only the creature that died counts this: a self-destruct in Puzzle, an
            // under-achiever death otherwise. The under-achiever count later blocks the Survivor
            // award in CalculateRoleAwarded.
            if (dea.DeadCreature == this)
            {
                if (GlobalSettings.gameMode == GameMode.Puzzle){
                    RoleAccList[(int)RoleTypes.Puzzle_SelfDestruct].Count++;
                }
                else{
                    RoleAccList[(int)RoleTypes.Territory_UnderAchiever].Count++;
                }
            }
            // In Territory the killer's type decides the entries. A bomb's owner counts a
            // self-destruct and a destroyer entry for any death its bomb causes, whoever died,
            // while every other listener counts PacktoMan.
            if (GlobalSettings.gameMode == GameMode.Territory)
            {
                if (sender is StickyBomb)
                {
                    if (((StickyBomb)sender).owner == this)
                    {
                        if (GlobalSettings.gameMode == GameMode.Territory)
                        {
                            RoleAccList[(int)RoleTypes.Territory_SelfDestruct].Count++;
                            RoleAccList[(int)RoleTypes.Territory_Destroyer].Count++;
                        }
                        else
                        {
                            RoleAccList[(int)RoleTypes.Puzzle_Destroyer].Count++; }
                    }
                    else { RoleAccList[(int)RoleTypes.Territory_PacktoMan].Count++; }
                }
                else if (sender is Searcher)
                {
                    if (((StickyBombSearcher)sender).owner == this)
                    {
                        if (GlobalSettings.gameMode == GameMode.Territory) { 
                            RoleAccList[(int)RoleTypes.Territory_SelfDestruct].Count++; }
                        else { 
                            RoleAccList[(int)RoleTypes.Puzzle_Destroyer].Count++; }
                    }
                    else if (GlobalSettings.gameMode == GameMode.Territory) { RoleAccList[(int)RoleTypes.Territory_PacktoMan].Count++; }
                }
                // Every Territory death heard adds one Survivor count, but CalculateRoleAwarded
                // replaces this count with the elimination game's tally at the end.
                if (GlobalSettings.gameMode == GameMode.Territory)
                {
                    RoleAccList[(int)RoleTypes.Territory_Survivor].Count++;
                }
            }
        }

        /// <summary>
        /// Scores all roles without skipping any tied role.
        /// </summary>
        public void CalculateRoleAwarded()
        {
            CalculateRoleAwarded(false, global::CircuitGame.OtherScreens.RoleTypes.RoleNone);
        }

        /// <summary>
        /// Since puzzle mode and territory mode will now both use the role score screen, this algorithm will
        /// calculate the role the player deserves based on his accomplishments during the game.
        /// The role with the highest relative score is awarded; a tied role can be skipped.
        /// </summary>
        public void CalculateRoleAwarded(bool tie, global::CircuitGame.OtherScreens.RoleTypes tiedRole)
        {
            // Territory counts are normalised first, and only when the running game is an
            // EliminationRoomGame. Survivor becomes TallyDeaths() if that is positive and this
            // creature never died (UnderAchiever count 0); otherwise it becomes 0.
            if (GlobalSettings.gameMode == GameMode.Territory)
            {
                EliminationRoomGame tempGame = null;
                if (board.wormGame is EliminationRoomGame)
                {
                    tempGame = (EliminationRoomGame)board.wormGame;
                    int res = tempGame.TallyDeaths();
                    if (res > 0 && RoleAccList[(int)RoleTypes.Territory_UnderAchiever].Count == 0)
                    {
                        RoleAccList[(int)RoleTypes.Territory_Survivor].Count = res;
                    }
                    else {
                        RoleAccList[(int)RoleTypes.Territory_Survivor].Count = 0; 
                    }
                    // A creature that dropped any glitch of its own loses PacktoMan. One that
                    // dropped none takes the board-wide glitchesDropped total instead, when
                    // positive, so two glitches dropped by others give PacktoMan 2.
                    if (RoleAccList[(int)RoleTypes.Territory_Glitcher].Count != 0)
                    {
                        RoleAccList[(int)RoleTypes.Territory_PacktoMan].Count = 0;
                    }
                    else
                    {
                        if (board.glitchesDropped > 0)
                        {
                            RoleAccList[(int)RoleTypes.Territory_PacktoMan].Count = board.glitchesDropped;
                        }
                    }
                }
            }
            // A positive GloryHound count is awarded and scored here first, but the loop below
            // still runs and its final RoleAward assignment replaces this one.
            if (RoleAccList[(int)RoleTypes.Territory_GloryHound].Count > 0)
            {
                RoleAward = global::CircuitGame.OtherScreens.RoleTypes.Territory_GloryHound;
                RoleAccList[(int)RoleTypes.Territory_GloryHound].IsQualified();
                RoleAccList[(int)RoleTypes.Territory_GloryHound].CalculateRoleScore();
            }

            // roleIdeal stays 0 when no role scores above 0, and that raw 0 is cast to RoleTypes
            // as the award.
            Int32 roleIdeal = 0;
            Single maxVal = 0;
            Single tempScore = 0;

            // Walks role values in enum order from Puzzle_Destroyer up to, but not including,
            // AllRoles. The increment visits every role only if the values in that range are
            // contiguous.
            for (RoleTypes i = RoleTypes.Puzzle_Destroyer; i < RoleTypes.AllRoles; i++)
            {
                int k = (int)i;
                // Roles of the other game mode and roles with a zero count are skipped. When
                // rescoring after a tie, the tied role is skipped as well, so the next best role
                // wins.
                if (RoleAccList[k].GAME_MODE == GlobalSettings.gameMode)
                {
                    if (RoleAccList[k].Count != 0)
                    {
                        if (tie){if (i == tiedRole) { continue; }}

                        switch (i)
                        {
                            // Survivor must meet its minimum, and its score is scaled by player
                            // count over 4. Count 2 with REL_VALUE 4 in a two-player game scores
                            // 0.5 × 0.5 = 0.25.
                            case RoleTypes.Territory_Survivor:
                                if (RoleAccList[k].IsQualified())
                                {
                                    RoleAccList[k].CalculateRoleScore();
                                    tempScore = RoleAccList[k].REL_SCORE * (GlobalSettings.numPlayers / 4f);
                                }
                                break;
                            // Territory Pacifist must also qualify, and it scores plain Count over
                            // REL_VALUE.
                            case RoleTypes.Territory_Pacifist:
                                if (RoleAccList[k].IsQualified())
                                {
                                    RoleAccList[k].CalculateRoleScore();
                                    tempScore = RoleAccList[k].REL_SCORE;
                                }
                                break;
                            // Other roles have no separate qualifying gate; CalculateRoleScore
                            // itself zeroes Count and score when Count is below the minimum.
                            default:
                                RoleAccList[k].CalculateRoleScore();
                                tempScore = RoleAccList[k].REL_SCORE;
                                break;
                        }

                        // Only a strictly greater score wins, so between equal scores the role
                        // earlier in enum order keeps the award.
                        if (maxVal < tempScore)
                        {
                            roleIdeal = k;
                            maxVal = tempScore;
                        }
                    }
                }
            }
            // Assigning through RoleAward also copies that role's Count into AchievedRoleValue.
            RoleAward = (RoleTypes)(roleIdeal);
        }

        public void InitializeForBoard( Board gameBoard, int length, Vector2 startPosition, Color color, int creatureNum )
		{
            // The board is set first because Initialize, through setInitialState, looks up the
            // start node on it. Initialize also fetches globalSettings, which the novice check
            // below reads.
            board = gameBoard;
			Initialize( true, false, length, startPosition, color, creatureNum );
            // Registers this creature as an occupant of the start node.
            setCurrentGraphComponent(board.getNode(startPosition));

			// Places the creature directly on the start node's screen position, passed through
			// ScreenSafe.
			screenPosition = ScreenSafe.MakeScreenSafe( gameBoard.getNode( startPosition ).screenPositionC );
            InitializeRoleArray();
            
            SetFacingDirectionFromSafeNode(startPosition);

			this.freezePosition = false;

            // The trail is created after the screen position is set, so it begins at the spawn
            // point.
            trailParticles = new GrindTrailParticle(screenPosition, tomCoreInfo.playerColor);

             if (globalSettings.playerNovice[creatureNum])
             {
                 this.isNovice = true;
             }

            // When stickies are invented, each call adds GlobalSettings.stickyMax pellets:
            // StickyPellets built with the sticky duration in Puzzle mode, and StickyBombs built
            // with 1.5 otherwise.
            if (globalSettings.inventedSticky)
            {
                for (int i = 0; i < GlobalSettings.stickyMax; i++)
                {
                    if (GlobalSettings.gameMode == GameMode.Puzzle)
                    {
                        pellets.Add(new StickyPellet(this, GlobalSettings.stickyDuration, board)); 
                    }
                    else{
                        pellets.Add(new StickyBomb(this, 1.5f, board));
                    }
                }
            }

            foreach (StickyPellet pellet in pellets) { pellet.Initialize(); }

            #region Beginning constant static throughout the game by GameMode
                        
            trapped = false;
            // Lives restart at the configured total.
            numLives = GlobalSettings.numLivesTotal;


            //Setup Life cycle display
            if (this.creatureNum % 2 == 0)
            {
            	// Even creature numbers draw lives from x 150, stepping right by 50; odd ones from
            	// x 1130, stepping left by 50. Numbers 0 and 1 use y 120 and higher ones y 600, so
            	// creature 3 starts at (1130, 600) and steps left.
            	lifeDrawStart.X = 150f;
            	lifeDrawOffset.X = 50f;
            }
            else
            {
            	lifeDrawStart.X = 1280f - 150f;
            	lifeDrawOffset.X = -50f;
            }
            if(this.creatureNum < 2)
            {
            	lifeDrawStart.Y = 120f;
            }
            else
            {
            	lifeDrawStart.Y = 720f - 120f;
            }

            #endregion

            // Sets the delay before the first idle glance.
            SetNextEyeChange();

			// Initialize enabled the creature. It is disabled again here so it stays hidden and
			// inert until something sets enabled, such as RespawnAnimationDone.
			enabled = false;
		}

        private void InitializeRoleArray()
        {
            // Each entry is rebuilt from scratch with Count 0, so calling this resets every tally.
            // MIN_VALUE is the qualifying threshold and REL_VALUE the divisor for the relative
            // score; Territory_Glitcher, for example, needs 3 drops, and 15 drops score 1.0.
            RoleAccList[(int)RoleTypes.Puzzle_Destroyer] =      new RoleAttribs(){MIN_VALUE = 1, REL_VALUE = 1.5f, GAME_MODE = GameMode.Puzzle};
            RoleAccList[(int)RoleTypes.Puzzle_SelfDestruct] =   new RoleAttribs(){MIN_VALUE = 2, REL_VALUE = 2f, GAME_MODE = GameMode.Puzzle};
            RoleAccList[(int)RoleTypes.Puzzle_Pacifist] =       new RoleAttribs(){MIN_VALUE = 25, REL_VALUE = 8, GAME_MODE = GameMode.Puzzle};
            RoleAccList[(int)RoleTypes.Puzzle_Blamer] =         new RoleAttribs(){MIN_VALUE = 1, REL_VALUE = 0.2f, GAME_MODE = GameMode.Puzzle};
            RoleAccList[(int)RoleTypes.Puzzle_Speedster] =      new RoleAttribs(){MIN_VALUE = 1, REL_VALUE = 1, GAME_MODE = GameMode.Puzzle};
            RoleAccList[(int)RoleTypes.Puzzle_Releaser] =       new RoleAttribs(){MIN_VALUE = 1, REL_VALUE = 5, GAME_MODE = GameMode.Puzzle};
            RoleAccList[(int)RoleTypes.Puzzle_NotUseful] = new RoleAttribs() { MIN_VALUE = 7, REL_VALUE = 7, GAME_MODE = GameMode.Puzzle };
            RoleAccList[(int)RoleTypes.Territory_TileCoverer] = new RoleAttribs() { MIN_VALUE = 1, REL_VALUE = 2, GAME_MODE = GameMode.Puzzle };
            RoleAccList[(int)RoleTypes.Puzzle_Shocktrooper] = new RoleAttribs() { MIN_VALUE = 3, REL_VALUE = 7, GAME_MODE = GameMode.Puzzle };
            RoleAccList[(int)RoleTypes.Territory_SelfDestruct] = new RoleAttribs() { MIN_VALUE = 2, REL_VALUE = 4, GAME_MODE = GameMode.Territory};
            RoleAccList[(int)RoleTypes.Territory_UnderAchiever] = new RoleAttribs() { MIN_VALUE = 3, REL_VALUE = 5, GAME_MODE = GameMode.Territory};
            RoleAccList[(int)RoleTypes.Territory_Destroyer] = new RoleAttribs() { MIN_VALUE = 1, REL_VALUE = 0.5f, GAME_MODE = GameMode.Territory};
            RoleAccList[(int)RoleTypes.Territory_Glitcher] = new RoleAttribs() { MIN_VALUE = 3, REL_VALUE = 15, GAME_MODE = GameMode.Territory};
            RoleAccList[(int)RoleTypes.Territory_HelperPunisher] = new RoleAttribs() { MIN_VALUE = 5, REL_VALUE = 15, GAME_MODE = GameMode.Territory};
            RoleAccList[(int)RoleTypes.Territory_Survivor] = new RoleAttribs() { MIN_VALUE = 1, REL_VALUE = 4, GAME_MODE = GameMode.Territory};
            RoleAccList[(int)RoleTypes.Territory_PacktoMan] = new RoleAttribs() { MIN_VALUE = 1, REL_VALUE = 16, GAME_MODE = GameMode.Territory};
            RoleAccList[(int)RoleTypes.Territory_GloryHound] = new RoleAttribs() { MIN_VALUE = 1, REL_VALUE = 1, GAME_MODE = GameMode.Territory};
            RoleAccList[(int)RoleTypes.Territory_Chaser] = new RoleAttribs() { MIN_VALUE = 7, REL_VALUE = 5, GAME_MODE = GameMode.Territory };
            RoleAccList[(int)RoleTypes.Territory_Rescuer] = new RoleAttribs() { MIN_VALUE = 2, REL_VALUE = 6, GAME_MODE = GameMode.Territory };
            RoleAccList[(int)RoleTypes.Territory_Pacifist] = new RoleAttribs() { MIN_VALUE = 1, REL_VALUE = 3, GAME_MODE = GameMode.Territory };
        }

        private void setCurrentGraphComponent(GraphComponent comp)
        {
            // Moves this creature's occupancy: the old component's count goes down before the new
            // one's goes up. comp must not be null, since its count is incremented without a
            // check.
            if (currentGraphComp != null) { this.currentGraphComp.removeOccupantCount(); }
            currentGraphComp = comp;
            currentGraphComp.addOccupantCount();
        }

        public void AddEventHandlers()
        {
            // Subscribing to these static events keeps this instance reachable and called for
            // every death until RemoveEventHandlers runs.
            EliminationRoomGame.EnterPostEvent += new EnterPost(this.EnteredPostActivity);
            StickyBomb.CreatureDeathEvent      += new CreatureDeath(OnDeath);
            SearchLine._CreatureDeathEvent     += new CreatureDeath(OnDeath);
        }

        public void RemoveEventHandlers()
        {
            // Removing with freshly built delegates works because delegate equality compares the
            // target and the method, not the delegate object.
            EliminationRoomGame.EnterPostEvent -= new EnterPost(this.EnteredPostActivity);
            StickyBomb.CreatureDeathEvent      -= new CreatureDeath(OnDeath);
            SearchLine._CreatureDeathEvent     -= new CreatureDeath(OnDeath);
        }

        public void Initialize( bool IsBoardCreature, bool SetAsMoving, int length, Vector2 startPosition, Color color, int creatureNum )
        {
			screenManager = ScreenManager.GetInstance();

            // IsBoardCreature and startPosition are stored before setInitialState, which reads
            // both.
            this.IsBoardCreature = IsBoardCreature;
            tomCoreInfo.playerColor = color;
            // Later steps, such as the novice check in InitializeForBoard, read this settings
            // instance.
            globalSettings = GlobalSettings.GetInstance();
            this.creatureNum = creatureNum;
            this.startPosition = startPosition;

            // Sets the step times and scale, places the creature through Initialize(bool) and
            // restores the lives.
            setInitialState(SetAsMoving);

			enabled = true;

            // The pellet-hit sheet is stored in respawnAnimTexture and used for
            // pelletHitAnimSprite; LoadRespawnAnimationFrames fetches the respawn sheet itself.
            Texture2D respawnAnimTexture = BackgroundAssetLoader.GetTexture("Characters/Tom/pellet_hit_ss");
            Texture2D barrierPullbackAnimTexture = BackgroundAssetLoader.GetTexture("Characters/Tom/tom_barrierpull_ss");
            LoadRespawnAnimationFrames("characters/Tom/Spawn", "Tom", 30, 22, 21, 22);
            pelletHitAnimSprite = new AnimSprite(respawnAnimTexture, 200, 300, 0);
            barrierPullbackAnimSprite = new AnimSprite(barrierPullbackAnimTexture, 120, 70, 0);

            // Safe-node time restarts, so the NotUseful and Chaser counts begin again from zero.
            SafeNodeTime = 0;
        }

        public virtual void Initialize( bool SetAsMoving )
        {
            // These copy the static layer textures, so LGC must have run first. Otherwise they
            // read null, and the currentSegmentTexture setter throws on Width.
            bodyLayerTexture = tomStaticBodyLayerTexture;
            colorLayerTexture = tomStaticColorLayerTexture;
            shadowLayerTexture = tomStaticShadowLayerTexture;

            // Setting currentSegmentTexture also recomputes the shared draw origin.
            currentSegmentTexture = bodyLayerTexture;
            currentColorLayerTexture = colorLayerTexture;

            // All four emotion layers start at slot 0 of their arrays.
            currentEmotionLayerTexture = tomStaticEmotionLayerTextures[0];
            currentEmotionColorLayerTexture = tomStaticEmotionColorLayerTextures[0];
            currentEmotionColorLayerTexture2 = tomStaticEmotionColorLayerTextures2[0];
            currentEmotionColorLayerTexture3 = tomStaticEmotionColorLayerTextures3[0];

            segmentColor = tomCoreInfo.playerColor; 

            BoardPosition = startPosition;

            // centerPosition takes the current screen position before updateScreenPosition
            // computes the slide from it.
            centerPosition.X = screenPosition.X;
            centerPosition.Y = screenPosition.Y;

            // Starts a slide from the current screen position toward the start node; only board
            // creatures recompute the goal from the board. With SetAsMoving false, the creature is
            // marked as not moving.
            updateScreenPosition(SetAsMoving);

            SetCurrentEmotion(EmotionEnum.Neutral);
        }

        public void SetFacingDirectionFromSafeNode( Vector2 boardPosition )
        {
			try
			{

            // Derives facing from the spawn position's direction from the board origin, snapping
            // each axis to ±1 with Y inverted. (3, 2) normalises to positive X and Y, giving
            // facing (1, -1) and a horizontal flip; (0, 0) falls back to (1, 1).
            if(Vector2.Equals(boardPosition,Vector2.Zero))
            {
                facingDirection.X = 1;
                facingDirection.Y = 1;
            }
            else
            {
                 facingDirection = Vector2.Normalize( boardPosition );

                // A zero X component counts as negative, so a position with X 0 gets no flip.
                if( facingDirection.X <= 0 ) { facingDirection.X = -1; }
                else { facingDirection.X = 1; }
                 
                 if( facingDirection.Y <= 0 ) { facingDirection.Y = 1; }
                 else { facingDirection.Y = -1; }
            }

            if( facingDirection.X == 1 ) { FacingSpriteEffect = SpriteEffects.FlipHorizontally; }
            else { FacingSpriteEffect = SpriteEffects.None; }

			}
			catch(Exception e){ throw; }
        }

        private void LoadRespawnAnimationFrames(string BaseAssetPath, string BaseAssetName, int ExpectedFrameCount, int CreatureShownFrame, int BloomStartFrame, int BloomEndFrame)
        {
            // Builds the respawn sprite from the tom_spawn_ss sheet, passing frames 21 and 22 as
            // the bloom frame list.
            var bloomFrames = new List<int> { 21, 22 };
            Texture2D respawnAnimTexture = BackgroundAssetLoader.GetTexture("Characters/Tom/tom_spawn_ss");

            this.respawnAnimSprite = new AnimSprite(respawnAnimTexture, 149, 270, 0.5f, bloomFrames);
        }

        private void setInitialState( bool SetAsMoving )
        {
            // Resets movement timing to 0.2 s per step, or 0.15 s in Territory. The grinding time
            // is that value times the mode's slowdown setting, so a setting of 1.5 gives 0.225 s
            // per grinding step in Territory.
            moveTime = 0.2f;
            if (GlobalSettings.gameMode == GameMode.Territory)
            {
                moveTime *= 0.75f;
                moveTimeGrinding = moveTime * GlobalSettings.defaultGrindingSlowdownPercentTerritory;
            }
            else if(GlobalSettings.gameMode == GameMode.Puzzle)
            {
                moveTimeGrinding = moveTime * GlobalSettings.defaultGrindingSlowdownPercentPuzzle;
            }

            // The scale starts again from its default, so repeated calls, Reset(false) among them,
            // don't compound it.
            segmentScale = .6f;
            // Board creatures scale with the board and start on their start node. With the final
            // 1.3, a board whose relativeScale is 1 gives 0.78.
            if( IsBoardCreature )
            {
                segmentScale *= board.relativeScale;
                screenPosition = board.getNode( startPosition ).screenPositionC;
            }
            segmentScale *= 1.3f;
            // Initialize(bool) reruns placement and the texture reset with the new scale.
            Initialize( SetAsMoving );

            numLives = GlobalSettings.numLivesTotal;
        }

        public void setBoard( Board newBoard )
        {
            this.board = newBoard;
        }

        public void Reset( bool sameInitialState )
        {
            enabled = true;

            // Reset(true) keeps the step times and scale and only re-places the creature.
            // Reset(false) first reruns setInitialState, which calls Initialize itself, so
            // Initialize runs twice in that case.
            if( !sameInitialState )
            {
                setInitialState( true );
            }

            Initialize( true );
            enabled = true;
            // Re-registers occupancy on the start node, so the board must already be set.
            setCurrentGraphComponent(board.getNode(startPosition));
        }

        public void SetMovementTexture(Direction direction)
        {
            // Lean is cleared first, so only Left and Right tilt, by -7.5 and +7.5 degrees. A
            // direction not listed keeps the current textures with zero lean.
            leanRotation = 0;

            switch (direction)
            {
                case Direction.None:
                    currentSegmentTexture = bodyLayerTexture;
                    currentColorLayerTexture = colorLayerTexture;
                    break;
                case Direction.Up:
                    currentSegmentTexture = tomStaticBodyUpTexture;
                    currentColorLayerTexture = tomStaticColorUpTexture;
                    break;
                case Direction.Down:
                    currentSegmentTexture = tomStaticBodyDownTexture;
                    currentColorLayerTexture = tomStaticColorDownTexture;
                    break;
                case Direction.Left:
                    leanRotation = MathHelper.ToRadians(-leanRotationValue);
                    currentSegmentTexture = tomStaticBodyFwdTexture;
                    currentColorLayerTexture = tomStaticColorFwdTexture;
                    break;
                case Direction.Right:
                    leanRotation = MathHelper.ToRadians(leanRotationValue);
                    currentSegmentTexture = tomStaticBodyFwdTexture;
                    currentColorLayerTexture = tomStaticColorFwdTexture;
                    break;
                default:
                    break;
            }
        }

        public bool isMoving()
        {
            return moving;
        }

        public virtual void moveUp()
        {
            // Vertical moves are allowed only from a whole-number X. Otherwise the neutral body is
            // shown and no move is attempted; Up steps Y by -1.
            if( Math.Floor( BoardPosition.X ) == BoardPosition.X )
            {
                // On success the up-facing layers replace the body. A refused move instead runs
                // PostOfficialMoveEnd, which stops any movement sound and restores the neutral
                // body.
                if( move( new Vector2( 0, -1 ) ) )
                {
                    currentSegmentTexture = tomStaticBodyUpTexture;
                    currentColorLayerTexture = tomStaticColorUpTexture;
                } else { this.PostOfficialMoveEnd(); }
            }
            else
            {
                currentSegmentTexture = bodyLayerTexture;
                currentColorLayerTexture = colorLayerTexture;
            }
        }

        public virtual void moveDown()
        {
            if( Math.Floor( BoardPosition.X ) == BoardPosition.X )
            {
                if( move( new Vector2( 0, 1 ) ) )
                {
                    currentSegmentTexture = tomStaticBodyDownTexture;
                    currentColorLayerTexture = tomStaticColorDownTexture;
                } else { this.PostOfficialMoveEnd(); }
            }
            else
            {
                currentSegmentTexture = bodyLayerTexture;
                currentColorLayerTexture = colorLayerTexture;
            }
        }

        public virtual void moveRight()
        {
            // Horizontal moves need a whole-number Y; a successful step right leans the forward
            // sprite by +7.5 degrees.
            if( Math.Floor( BoardPosition.Y ) == BoardPosition.Y )
            {
                if( move( new Vector2( 1, 0 ) ) )
                {
                    leanRotation = MathHelper.ToRadians(leanRotationValue);
                    currentSegmentTexture = tomStaticBodyFwdTexture;
                    currentColorLayerTexture = tomStaticColorFwdTexture;
                } else { this.PostOfficialMoveEnd(); }
            }
            else
            {
                currentSegmentTexture = bodyLayerTexture;
                currentColorLayerTexture = colorLayerTexture;
                leanRotation = 0;
            }
        }

        public virtual void moveLeft()
        {
            // Mirror of moveRight: steps X by -1 and leans by -7.5 degrees.
            if( Math.Floor( BoardPosition.Y ) == BoardPosition.Y )
            {
                if( move( new Vector2( -1, 0 ) ) )
                {
                    leanRotation = MathHelper.ToRadians(-leanRotationValue);
                    currentSegmentTexture = tomStaticBodyFwdTexture;
                    currentColorLayerTexture = tomStaticColorFwdTexture;
                } else { this.PostOfficialMoveEnd(); }
            }
            else
            {
                currentSegmentTexture = bodyLayerTexture;
                currentColorLayerTexture = colorLayerTexture;
                leanRotation = 0;
            }
        }

        private void MoveBack(float MoveSpeedFactor)
        {
             // Two paths. After MoveBackFromBarrier has set movingBackAfterBarrier, the creature
             // steps toward prevBoardPosition through the full move checks with
             // bounceBackFromBarrier set, so Move shortens that slide into a pullback.
             if (movingBackAfterBarrier)
             {
                 movingBackAfterBarrier = false;
                 bounceBackFromBarrier = true;
                 movingBackAfterBarrier = false;
                 hasPhantom = false;
                 Vector2 moveBackVector = Vector2.Subtract(prevBoardPosition, BoardPosition);
                 move(moveBackVector, false);
             }
             else
             {
                 // Otherwise a bounce undoes the last move: any tile rotation is cancelled,
                 // Territory grinding stops, and the creature slides back to prevBoardPosition at
                 // the given speed.
                 this.CancelRotate();
                if (GlobalSettings.gameMode == GameMode.Territory) { this.stopGrinding(); }
                Move(prevBoardPosition, MoveSpeedFactor, Vector2.Zero);
                // Move just stored the node it bounced from in prevBoardPosition. Overwriting that
                // with the restored position and clearing moveSuccess makes the arrival after a
                // bounce skip tagging and occupancy updates in arrivedAtPosition.
                this.prevBoardPosition = this.BoardPosition;
                this.moveSuccess = false;
            }
        }

        private void MoveBackFromBarrier()
        {
            // Slides back toward prevBoardPosition and sets movingBackAfterBarrier, so the next
            // MoveBack call takes its first path.
            Vector2 moveBackTo = prevBoardPosition;
            Vector2 moveBackVector = Vector2.Subtract(moveBackTo, BoardPosition);
            prevBoardPosition = BoardPosition;
            movingBackAfterBarrier = true;
            Move(moveBackTo, 1, moveBackVector);
        }

        /// <summary>
        /// base version of move adds a zero vector, and will always check for a barrier
        /// </summary>
        private bool move( Vector2 addVec )
        {
            return move(addVec, false);
        }

        /// <summary>
        /// move has the opportunity to skip the barrier test if on calling move, the SkipBarrierTest parameter 
        /// is set to true.  This property is primarily used for the player that is about to collide with a
        /// barrier that is set to allow grinding when hit and set to return if not grinding.  This player calles
        /// move a second time from arrivedAtPosition, which is the point when he knows about his delay introduced
        /// by the slower movement speed due to grinding.  It's not until this point that the player knows to bounce 
        /// or get blocked based on grinding or not.  Player skips the barrier test the second time, because the
        /// test would detect the barrier a second time and would incorrectly keep the player stationary.
        /// </summary>
        private bool move( Vector2 addVec, bool SkipBarrierTest )
        {
            //moveSuccess will be set to zero in the update function when the picture has moved to the next position.
            if( addVec.X != 0 ) { facingDirection.X = addVec.X; }
            // Facing is updated even if the move is then refused, so a blocked press still turns
            // the sprite. Only a non-zero component overwrites its axis.
            if( addVec.Y != 0 ) { facingDirection.Y = addVec.Y; }

            if( facingDirection.X == 1 ) { FacingSpriteEffect = SpriteEffects.FlipHorizontally; }
            else { FacingSpriteEffect = SpriteEffects.None; }

            Vector2 newPosition = Vector2.Zero;
            // getNextNodePosition supplies the target, and an off-board target leaves nextNode
            // null. A target equal to the current position ends the call with false, after only
            // the facing has changed.
            Node currentNode = board.getNode( BoardPosition );
            Edge currentEdge = null;

            newPosition = currentNode.getNextNodePosition( addVec );
            Node nextNode = board.isLegalPosition( newPosition ) ? board.getNode( newPosition ) : null;

            if( newPosition == BoardPosition ) { return false; }

            bool opposingDirectionFlag = false;
            bool moveWillSucceed = false;

            // A disabled or trapped creature returns false here. The moveUp-style callers then run
            // PostOfficialMoveEnd.
            if( enabled && !trapped )
            {
                #region Tests for move (include those for grind movemeht, and if a barrier is present)
                //if they are different and if the spot is legal or have an opening
                //opposingDirectionFlag determines if we are moving in an opposing direction from our pervious move.
                //If we are then we want to skip collision detection and just let the move take us back where we just
                //came from.  Since our prev and current position are the same targets (board position targets in this case), 
                //we know we are only changing directions and not going to a new spot, so collision detection isn't needed
                //for that reason
                if( board.isLegalPosition( newPosition ) )
                {
                    // From here, opposingDirectionFlag acts as a block flag. A closed or occupied
                    // edge, a closed next node, or a blocking barrier sets it, and the move is
                    // then refused.
                    moveWillSucceed = true;

                    if( BoardPosition == newPosition ) { opposingDirectionFlag = true; }
                    currentEdge = board.getEdge( BoardPosition, newPosition );
                    if( currentEdge != null )
                    {
                        if( !currentEdge.isOpen() || currentEdge.isOccupied() )
                        {
                            opposingDirectionFlag = true;
                        }
                    }

                    if( nextNode != null )
                    {
                        if (!nextNode.isOpen())
                        {
                            opposingDirectionFlag = true;
                        }
                        else if (!SkipBarrierTest && board.BoardBarrierLayout != BoardBarrierLayoutEnum.None)
                        {
                            Node testNode = null;
                            // Before styles test the target node for barrier edges, and Pass
                            // styles test the node being left.
                            switch (board.BoardBarrierStyle)
                            {
                                case BoardBarrierStyleEnum.BlockBefore:
                                case BoardBarrierStyleEnum.BlockBeforeAllowGrind:
                                case BoardBarrierStyleEnum.BounceBefore:
                                case BoardBarrierStyleEnum.BounceBeforeAllowGrind:
                                    testNode = nextNode;
                                    break;
                                case BoardBarrierStyleEnum.BlockPass:
                                case BoardBarrierStyleEnum.BlockPassAllowGrind:
                                case BoardBarrierStyleEnum.BouncePass:
                                case BoardBarrierStyleEnum.BouncePassAllowGrind:
                                    testNode = currentNode;
                                    break;
                            }
                            EdgeLayoutEnum BarrierLocation = EdgeLayoutEnum.Other;
                            // HasBarrierEdges reports the barrier's orientation. A move is
                            // affected only when it runs along the axis that crosses the barrier,
                            // in the crossing direction for the creature's current region.
                            if (testNode != null && testNode.HasBarrierEdges(out currentEdge, out BarrierLocation))
                            {
                                if (BarrierLocation == EdgeLayoutEnum.Horiz)
                                {
                                    float sourceRegionDir = 1;
                                    // For a horizontal barrier, regions 0 and 2 cross with Y +1
                                    // and other regions with Y -1. A creature in region 2 moving
                                    // (0, 1) therefore meets the barrier, while (0, -1) passes.
                                    if (board.playerCurrentRegionDict[creatureNum] == 0 
                                        || board.playerCurrentRegionDict[creatureNum] == 2)
                                    {
                                        sourceRegionDir = 1;
                                    }
                                    else
                                    {
                                        sourceRegionDir = -1;
                                    }

                                    if (addVec.Y == sourceRegionDir)
                                    {
                                        //They are moving in the direction of the barrier, over it...
                                        //What should do happen?  Choose the style and the respective action...
                                        switch (board.BoardBarrierStyle)
                                        {
                                            case BoardBarrierStyleEnum.BlockBefore:
                                            case BoardBarrierStyleEnum.BlockPass:
                                                opposingDirectionFlag = true;
                                                break;
                                            case BoardBarrierStyleEnum.BounceBefore:
                                            case BoardBarrierStyleEnum.BouncePass:
                                                // Bounce styles let the move start; the flag
                                                // shortens the slide and triggers the pullback
                                                // effects after Move below.
                                                bounceBackFromBarrier = true;
                                                break;
                                            // AllowGrind styles let a grinding creature through
                                            // and mark it for repositioning after the grind (see
                                            // ProcessPostMove). Without grinding, they block or
                                            // bounce like the plain styles.
                                            case BoardBarrierStyleEnum.BlockBeforeAllowGrind:
                                            case BoardBarrierStyleEnum.BlockPassAllowGrind:
                                                //this style requires getting the puzzle tile to determine if grinding or not...
                                                if (grinding)
                                                {
                                                    //allow the move to complete...
                                                    resetPositionAfterGrindIntoBarrier = true;
                                                }
                                                else { opposingDirectionFlag = true; }
                                                break;
                                            case BoardBarrierStyleEnum.BounceBeforeAllowGrind:
                                            case BoardBarrierStyleEnum.BouncePassAllowGrind:
                                                //this style requires getting the puzzle tile to determine if grinding or not...
                                                if (grinding)
                                                {
                                                    //allow the move to complete...
                                                    resetPositionAfterGrindIntoBarrier = true;
                                                }
                                                else { bounceBackFromBarrier = true; }
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                }
                                else if (BarrierLocation == EdgeLayoutEnum.Vert)
                                {
                                    float sourceRegionDir = 1;
                                    // For a vertical barrier, regions 0 and 1 cross with X +1 and
                                    // other regions with X -1.
                                    if (board.playerCurrentRegionDict[creatureNum] == 0 
                                        || board.playerCurrentRegionDict[creatureNum] == 1)
                                    {
                                        sourceRegionDir = 1;
                                    }
                                    else
                                    {
                                        sourceRegionDir = -1;
                                    }

                                    if (addVec.X == sourceRegionDir)
                                    {
                                        //They are moving in the direction of the barrier, over it...
                                        //What should do happen?  Choose the style and the respective action...
                                        switch (board.BoardBarrierStyle)
                                        {
                                            case BoardBarrierStyleEnum.BlockBefore:
                                            case BoardBarrierStyleEnum.BlockPass:
                                                opposingDirectionFlag = true;
                                                break;
                                            case BoardBarrierStyleEnum.BounceBefore:
                                                // Vertical bounces also leave a phantom at the
                                                // current screen position, which other creatures'
                                                // collision tests still hit until it is cleared.
                                                hasPhantom = true;
                                                phantomPosition = this.screenPosition;
                                                bounceBackFromBarrier = true;
                                                break;
                                            case BoardBarrierStyleEnum.BouncePass:
                                                hasPhantom = true;
                                                phantomPosition = this.screenPosition;
                                                bounceBackFromBarrier = true;
                                                break;
                                            case BoardBarrierStyleEnum.BlockBeforeAllowGrind:
                                            case BoardBarrierStyleEnum.BlockPassAllowGrind:
                                                //this style requires getting the puzzle tile to determine if grinding or not...
                                                if (grinding)
                                                {
                                                    //allow the move to complete...
                                                    resetPositionAfterGrindIntoBarrier = true;
                                                }
                                                else { opposingDirectionFlag = true; }
                                                break;
                                            case BoardBarrierStyleEnum.BounceBeforeAllowGrind:
                                            case BoardBarrierStyleEnum.BouncePassAllowGrind:
                                                //this style requires getting the puzzle tile to determine if grinding or not...
                                                if (grinding)
                                                {
                                                    //allow the move to complete...
                                                    resetPositionAfterGrindIntoBarrier = true;
                                                }
                                                else 
                                                {
                                                    hasPhantom = true;
                                                    phantomPosition = this.screenPosition;
                                                    bounceBackFromBarrier = true;
                                                }
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // While a puzzle grind has candidate tiles, only their corner points are valid
                    // destinations, so this can veto a move the board itself allows.
                    if( GlobalSettings.gameMode == GameMode.Puzzle && constrainedDestinations.Count > 0 && !constrainedDestinations.Contains( newPosition ) )
                    {
                        moveWillSucceed = false;
                    }
                }
                #endregion

                #region Sets the position we are going to move to and arrived at functions
                // A move starts only from rest and when nothing blocks it. Otherwise the else
                // branch stops the movement sound, restores the sprite, and the call returns
                // false.
                if( !isMoving() && moveWillSucceed && !opposingDirectionFlag )
                {
                    Move( newPosition, addVec );

                    //Since the Barrier laid between this move, we use this event to kick off
                    //the effects for the barrier hit
                    if (bounceBackFromBarrier) 
                    {
                        // After the bounced move has started, the barrier activates for this
                        // player and the pullback animation is placed at the node just left.
                        board.ActivateBarrier( tomCoreInfo.playerIndex );

                        barrierHitPosition = ScreenSafe.MakeScreenSafe(currentNode.screenPositionC);

                        Vector2 AnimationOrigin = barrierPullbackAnimSprite.Origin;
                        if( board.BoardBarrierLayout == BoardBarrierLayoutEnum.Vert )
                        {
                            // Sets the animation origin. For a vertical layout X is 20 when moving
                            // +X and 100 otherwise, at angle 0. For a horizontal layout Y is 0
                            // when moving +Y and 70 otherwise, with the sprite rotated 90 degrees.
                            if (addVec.X > 0) { AnimationOrigin.X = 20f; }
                            else { AnimationOrigin.X = 100f; }
                            barrierPullbackAnimationAngle = 0;
                        }
                        else if( board.BoardBarrierLayout == BoardBarrierLayoutEnum.Horiz )
                        {
                            if (addVec.Y > 0) { AnimationOrigin.Y = 0f; }
                            else { AnimationOrigin.Y = 70f; }
                            barrierPullbackAnimationAngle = MathHelper.ToRadians(90f);
                        }
                        barrierPullbackAnimSprite.overrideOrigin = true;
                        barrierPullbackAnimSprite.Origin = AnimationOrigin;
                        // PlayOnce calls BarrierPullBackAnimationDone at the end, which clears
                        // isShowingPullbackAnimation.
                        barrierPullbackAnimSprite.PlayOnce( BarrierPullBackAnimationDone );
                        this.isShowingPullbackAnimation = true;
                    }
                }
                else { PostOfficialMoveEnd(); moveWillSucceed = false; }
                #endregion
            }
            return moveWillSucceed;
        }

		/// <summary>
		/// Moves at normal speed.
		/// </summary>
		public void Move( Vector2 newPosition, Vector2 addVec )
		{
			Move( newPosition, 1f, addVec );
		}

        public virtual void Move(Vector2 newPosition, float MoveSpeedFactor, Vector2 addVec)
		{
            // A pending bounce wait or freezePosition swallows the move silently, leaving
            // moveSuccess and the positions as they were.
            if (!waitingToBounceBack && !delayBounceBack && !freezePosition) 
            {
                // A fresh move clears the bounce markers, so the FriendBlock window lasts only
                // until the next move starts.
                bouncedOffOtherTOM = false;
                detectingBounceInitiatedDeath = false;

                // In Puzzle the machinery loop starts only if it is not already playing, and this
                // creature records that it started it.
                if (GlobalSettings.gameMode == GameMode.Puzzle && !GameAudio.IsSFXPlaying( SFXtracks.PlayerMovementMachinery))
                {
                    this.playingMovementSound = true;
                    GameAudio.PlayStatefulSFX( SFXtracks.PlayerMovementMachinery);
                }

                this.moveSuccess = true;

		//	Normalize the origin offset
		Vector2 OriginOffset = Vector2.Zero;
                float moveDistanceFactor = 1f;
                // A bounce covers only 75% of the node distance, so 80 px between nodes becomes a
                // 60 px slide, and updateScreenPosition switches to the eased pullback.
                // moveDistanceFactor (0.85) is passed on and stored as the band factor.
                if( bounceBackFromBarrier )
                {
                    //Since we are firing back after the tom stopped due to bouncing off the barrier, we
                    //want to alow him to travel less distance, so he appears to stay right at the barrier
                    //and the user will see when it goes back...
                    if( addVec.X != 0 ){ OriginOffset.X = 0.75f; moveDistanceFactor = 0.85f; }
                    if( addVec.Y != 0 ){ OriginOffset.Y = 0.75f; moveDistanceFactor = 0.85f; }
                }

                // prevBoardPosition must be captured before BoardPosition changes, because
                // rotation and tagging read it as the node being left.
                this.prevBoardPosition = this.BoardPosition; //started using prevBoardPosition for rotation tiles
                this.BoardPosition = newPosition;
                    // With delay 0 and moving true, the slide begins on the next Update.
                    updateScreenPosition(0, true, MoveSpeedFactor, moveDistanceFactor, addVec, OriginOffset);

                // While grinding, the node just left is tagged at the start of each move (see
                // startNewEdgeGrind).
                startNewEdgeGrind();
            }

		}

        //This function takes care of traping values for Barrier hit detection
        //It also sets the correct direction for the tom to start at once the move
        //is verified as legal
        public void ProcessPostMove()
        {
            if (!grinding)
            {
                // Without a grind the phantom is dropped, so other creatures no longer collide
                // with the old spot.
                hasPhantom = false;
                if (movingBackAfterBarrier && hasPhantom)
                {
                    movingBackAfterBarrier = false;
                }

                // A grind that crossed an AllowGrind barrier and has now ended moves the creature
                // one more step off the barrier.
                if (resetPositionAfterGrindIntoBarrier)
                {
                    resetPositionAfterGrindIntoBarrier = false;
                    RepositionTomAfterBarrierGrind();
                }
                resetPositionAfterGrindIntoBarrier = false;
            }
            else
            {
                if (resetPositionAfterGrindIntoBarrier)
                {
                    // While still grinding, a barrier crossing ends the grind when exactly two
                    // points are tagged.
                    if (this.taggedPoints.Count == 2)
                    {
                        this.stopGrinding();
                    }
                }
            }

            // Every arrival returns the creature to the upright neutral sprite.
            leanRotation = MathHelper.ToRadians(0);
            SetMovementTexture(Direction.None); 
        }

        private void PostOfficialMoveEnd()
        {
            // Stops the movement loop only if this creature started it, then resets the sprite and
            // lean. This runs when a move is refused, and after the short wait at rest in Update.
            if (this.playingMovementSound)
            {
                GameAudio.StopSFX(SFXtracks.PlayerMovementMachinery);
                this.playingMovementSound = false;
            }
            this.detectEndOfMovementTimerEnabled = false;

            currentSegmentTexture = this.bodyLayerTexture;
            currentColorLayerTexture = this.colorLayerTexture;
            leanRotation = 0;
        }

        private void RepositionTomAfterBarrierGrind()
        {
            // Two region ids are used: the region the creature stands in now, and its home region
            // by player index.
            Node currentNode = this.board.getNode(this.BoardPosition);
            int currentRegionSide = this.board.GetRegionByPosition(this.BoardPosition);
            int playerSourceRegionSide = this.board.GetRegionByPlayerIndex(this.creatureNum);
            EdgeLayoutEnum BarrierLayout = EdgeLayoutEnum.Other;
            switch (board.BoardBarrierStyle)
            {
                case BoardBarrierStyleEnum.BlockBeforeAllowGrind:
                case BoardBarrierStyleEnum.BounceBeforeAllowGrind:
                    // Before styles step one node across the barrier's axis when the current node
                    // has a barrier edge. The step is +1 from region 0 and -1 from region 1; in
                    // any other region it is -1 when the home region is 0 and +1 otherwise.
                    float directionNeeded = 1;
                    if (currentRegionSide == 0)
                    {
                        directionNeeded = 1;
                    }
                    else if (currentRegionSide == 1)
                    {
                        directionNeeded = -1;
                    }
                    else if (playerSourceRegionSide == 0)
                    {
                        directionNeeded = -1;
                    }
                    else
                    {
                        directionNeeded = 1;
                    }
                    if (currentNode.HasBarrierEdges(out BarrierLayout))
                    {
                        if (BarrierLayout == EdgeLayoutEnum.Horiz)
                        {   
                            //move vertical in that direction
                            move(new Vector2(0, directionNeeded), true);
                            // SkipBarrierTest is true, so the step is not blocked again by the
                            // barrier being left.
                            return;
                        }
                        else if (BarrierLayout == EdgeLayoutEnum.Vert)
                        {
                            //move horiz in that direction
                            move(new Vector2(directionNeeded, 0), true);
                            return;
                        }
                    }
                    break;
                case BoardBarrierStyleEnum.BlockPassAllowGrind:
                case BoardBarrierStyleEnum.BouncePassAllowGrind:
                    // Pass styles act only on a node without barrier edges. Nothing happens
                    // outside any region (-1) or in the home region; otherwise the creature steps
                    // +1 from region 0 and -1 from other regions, along the axis of the board's
                    // barrier layout.
                    if(!currentNode.HasBarrierEdges(out BarrierLayout))
                    {
                        if (currentRegionSide == -1) { return; }
                        else if (currentRegionSide == playerSourceRegionSide) { return; }

                        float offsetVector = 1;
                        if (currentRegionSide == 0)
                        {
                            offsetVector = 1;
                        }
                        else
                        {
                            offsetVector = -1;
                        }

                        //we don't know to move vertically or horizontally, that is dependent on the current barrier style
                        switch (board.BoardBarrierLayout)
                        {
                            case BoardBarrierLayoutEnum.Horiz:
                                move(new Vector2(0, offsetVector), true);
                                break;
                            case BoardBarrierLayoutEnum.Vert:
                                move(new Vector2(offsetVector, 0), true);
                                break;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Forwards to Move with a zero add vector, so no bounce offset applies and the eyes reset
        /// to look right.
        /// </summary>
        public void MoveToNode( Node destinationNode )
        {
            Move( destinationNode.screenPositionC, new Vector2() );
        }

        public void SetCurrentEmotion( EmotionEnum emotion )
        {
            // Neutral or untargeted emotions use a zero look target.
            SetCurrentEmotion( emotion, Vector2.Zero );
        }

        public void SetCurrentEmotion( EmotionEnum emotion, Vector2 targetPosition )
        {
            try
            {
            // A new non-neutral emotion replaces the current one unless the current one is Angry,
            // which only Happy can replace. Neutral, handled by the else branch, replaces any
            // emotion.
            if ( emotion != EmotionEnum.Neutral )
            {
                bool overrideEmotion = false;
                switch ( currentEmotion )//override or not
                {
                    case EmotionEnum.Happy:
                        overrideEmotion = true;
                        break;
                    case EmotionEnum.Thrilled:
                        overrideEmotion = true;
                        break;
                    case EmotionEnum.Angry:
                        if ( emotion == EmotionEnum.Happy ) { overrideEmotion = true; }
                        break;
                    case EmotionEnum.Scared:
                        overrideEmotion = true;
                        break;
                    case EmotionEnum.Neutral:
                        overrideEmotion = true;
                        break;
                    default:
                        overrideEmotion = true;
                        break;
                }

                if ( overrideEmotion )
                {
                    switch ( emotion )//set timer value and set current emotion
                    {
                        case EmotionEnum.Happy:
                            // Timers: Happy, Scared and Thrilled last 1 s, Angry and any other
                            // emotion 5 s, before Update returns to Neutral. Thrilled is stored
                            // and drawn as Happy.
                            returnToNeutralTimer = 1;
                            SetCurrentEyeMovement( EyeMovementTypeEnum.SideToSide, Vector2.Zero );
                            break;
                        case EmotionEnum.Angry:
                            returnToNeutralTimer = 5;
                            SetCurrentEyeMovement( EyeMovementTypeEnum.SideToSide, targetPosition );
                            break;
                        case EmotionEnum.Scared:
                            returnToNeutralTimer = 1;
                            SetCurrentEyeMovement( EyeMovementTypeEnum.LookAtAxisAlined, targetPosition );
                            break;
                        case EmotionEnum.Thrilled:
                            returnToNeutralTimer = 1;
                            emotion = EmotionEnum.Happy;
                            SetCurrentEyeMovement( EyeMovementTypeEnum.SideToSide, Vector2.Zero );
                            break;
                        default:
                            returnToNeutralTimer = 5;
                            SetCurrentEyeMovement( EyeMovementTypeEnum.SideToSide, Vector2.Zero );
                            break;
                    }

                    currentEmotion = emotion;

                    // Only the emotion layer and the pupil layer change with emotion, while sclera
                    // and iris keep slot 0. The emotion's integer value indexes the five-slot
                    // arrays.
                    currentEmotionLayerTexture = tomStaticEmotionLayerTextures[( int )emotion];
                    currentEmotionColorLayerTexture3 = tomStaticEmotionColorLayerTextures3[( int )emotion];
                }
            }
            else
            {
                currentEmotion = emotion;

                currentEmotionLayerTexture = tomStaticEmotionLayerTextures[( int )emotion];
                currentEmotionColorLayerTexture3 = tomStaticEmotionColorLayerTextures3[( int )emotion];
                // A zero timer means Update does not count down while the creature is Neutral.
                returnToNeutralTimer = 0;
                SetCurrentEyeMovement( EyeMovementTypeEnum.SideToSide, Vector2.Zero );
            }
			}
			catch(Exception e){ throw; }
        }
        
        public void SetCurrentEyeMovement( EyeMovementTypeEnum eyeMovementType, Vector2 targetPosition )
        {
            SetCurrentEyeMovement( eyeMovementType, targetPosition, null );
        }

        public void SetCurrentEyeMovement( EyeMovementTypeEnum eyeMovementType, Vector2 targetPosition, SearchLine searcher )
        {
            // Angry forces side-to-side darting for any request other than None.
            if ( currentEmotion == EmotionEnum.Angry && eyeMovementType != EyeMovementTypeEnum.None ) { eyeMovementType = EyeMovementTypeEnum.SideToSide; }

            switch ( eyeMovementType )
            {
                case EyeMovementTypeEnum.None:
                    moveEyeToDestination = false;
                    break;
                case EyeMovementTypeEnum.SideToSide:
                    // SideToSide sends the pupil to the opposite limit: from left of center (X <
                    // 0) it goes to +4, otherwise to -4, and Y returns to 0.
                    moveEyeToDestination = true;
                    this.eyeDestinationOffest = Vector2.Zero;
                    if ( this.eyePupilCurrentLookOffset.X < 0 ) { this.eyeDestinationOffest.X = eyePupilLookRightMaxOffset.X; }
                    else { this.eyeDestinationOffest.X = eyePupilLookLeftMaxOffset.X; }

                    break;
                case EyeMovementTypeEnum.LookAtAxisAlined:
                    moveEyeToDestination = true;
                    // Axis-aligned looking is computed only when entering the mode; repeated calls
                    // while already in it keep the first destination.
                    if ( currentEyeMovementType != eyeMovementType )
                    {
                        eyeDestinationOffest = Vector2.Zero;

                        Vector2 direction = Vector2.Subtract( targetPosition, screenPosition );
                        direction.Normalize();

                        // Only the dominant axis moves. A target 10 px right and 3 px below gives
                        // (4, 0), and positive Y uses the Right limit.
                        if ( Math.Abs( direction.X ) > Math.Abs( direction.Y ) )
                        {
                            if ( direction.X > 0 ) { eyeDestinationOffest.X = eyePupilLookRightMaxOffset.X; }
                            else if ( direction.X < 0 ) { eyeDestinationOffest.X = eyePupilLookLeftMaxOffset.X; }
                        }
                        else
                        {
                            if ( direction.Y > 0 ) { eyeDestinationOffest.Y = eyePupilLookRightMaxOffset.Y; }
                            else if ( direction.Y < 0 ) { eyeDestinationOffest.Y = eyePupilLookLeftMaxOffset.Y; }
                        }
                    }
                    break;
                case EyeMovementTypeEnum.LookAtTrack:
                    moveEyeToDestination = true;
                    // Tracking stays with the first searcher; calls from another searcher are
                    // ignored until the tracked one is released.
                    if ( searcherBeingTracked == null || searcher == searcherBeingTracked )
                    {
                        stoppingEyeTrack = false;
                    
                        searcherBeingTracked = searcher;
                    
                        eyeDestinationOffest = Vector2.Zero;

                        // Direction is measured from the drawn position, which includes
                        // currentOffsetPosition.
                        Vector2 direction = Vector2.Subtract( targetPosition, screenPosition + currentOffsetPosition );
                        direction.Normalize();

                        if ( direction.X > 0 ) { eyeDestinationOffest.X = eyePupilLookRightMaxOffset.X; }
                        else if ( direction.X < 0 ) { eyeDestinationOffest.X = eyePupilLookLeftMaxOffset.X; }
                        if ( direction.Y > 0 ) { eyeDestinationOffest.Y = eyePupilLookRightMaxOffset.Y; }
                        else if ( direction.Y < 0 ) { eyeDestinationOffest.Y = eyePupilLookLeftMaxOffset.Y; }

                        // Each axis is scaled by the normalised direction, so (0.6, -0.8) targets
                        // (2.4, -3.2) rather than a corner.
                        eyeDestinationOffest.X *= Math.Abs( direction.X );
                        eyeDestinationOffest.Y *= Math.Abs( direction.Y );
                    }
                    break;
            }
            // The requested mode is recorded even when a tracking request was ignored above.
            currentEyeMovementType = eyeMovementType;
        }

        //Updates the position of the eye per every screen position update
        private void UpdateEyePosition()
        {
            // Sclera and iris sit at the neutral eye center and the pupil at the center for the
            // current emotion; then the iris and pupil each add their look offset.
            Vector2 centeredPosition = GetCenteredEye( EmotionEnum.Neutral );

            eyePositionWhite = centeredPosition;
            eyePositionIris = centeredPosition;
            eyePositionPupil =  GetCenteredEye( currentEmotion );

            eyePositionIris += eyeIrisCurrentLookOffset;
            eyePositionPupil += eyePupilCurrentLookOffset;
        }

        //Gets the centered eye postion reguardless of the facing direction of the creature
        private Vector2 GetCenteredEye( EmotionEnum emotionOffset )
        {
            // Offsets are unscaled pixels times segmentScale: Scared uses (0, -1) and the others
            // (-3, -4). With a horizontal flip, X becomes +2 for every emotion. At segmentScale
            // 0.78, neutral and unflipped, the eye sits at (-2.34, -3.12) from screenPosition.
            float x = 0;
            float y = 0;
            switch ( emotionOffset )
            {
                case EmotionEnum.Scared:
                    x = 0 * segmentScale;
                    y = ( -1 ) * segmentScale;
                    break;
                default:
                    x = ( -3 ) * segmentScale;
                    y = ( -4 ) * segmentScale;
                    break;
            }
            if ( FacingSpriteEffect == SpriteEffects.FlipHorizontally ) { x = 2 * segmentScale; }

            Vector2 newPosition = screenPosition;

            newPosition.X += x;
            newPosition.Y += y;

            return newPosition;
        }

        //Called by Update(), Used to setup next expression
        private void CheckEyeStatus( GameTime gameTime )
        {
            // Each frame the pupil covers 20% of the remaining distance, regardless of frame time.
            // Moving from 0 to the 4 px limit, it comes within 0.1 px after 17 frames.
            if ( moveEyeToDestination )
            {
                eyePupilCurrentLookOffset = Vector2.Lerp( eyePupilCurrentLookOffset, eyeDestinationOffest, 0.2f );

                if ( (Vector2.Distance(eyePupilCurrentLookOffset,eyeDestinationOffest)) < 0.1f )
                {
                    // On arrival, a tracking look is held for timerStopTrackingDuration (0.1 s)
                    // and its mode then becomes None. Other modes stop easing, release the tracked
                    // searcher and, unless Angry or Scared, schedule the next glance.
                    if ( currentEyeMovementType == EyeMovementTypeEnum.LookAtTrack )
                    {
                        if ( stoppingEyeTrack )
                        {
                            timerStopTracking -= gameTime.ElapsedGameTime.TotalSeconds;
                            if ( timerStopTracking <= 0 )
                            {
                                timerStopTracking = 0;
                                stoppingEyeTrack = false;
                                currentEyeMovementType = EyeMovementTypeEnum.None;
                            }
                        }
                        else
                        {
                            stoppingEyeTrack = true;
                            timerStopTracking = timerStopTrackingDuration;
                        }
                    }
                    else
                    {
                        moveEyeToDestination = false;
                        searcherBeingTracked = null;
                        if ( currentEmotion != EmotionEnum.Angry && currentEmotion != EmotionEnum.Scared ) { SetNextEyeChange(); }
                    }
                }
                else
                {
                    // The iris trails at half the pupil's X while the pupil is still moving; its Y
                    // is not updated here.
                    eyeIrisCurrentLookOffset.X = eyePupilCurrentLookOffset.X / 2;
                }
            }
        }//Checks to see if eye motions aren't complete

        public void SetNextEyeChange()
        {
            // Draws a uniform delay between eyeDartMinDelay and eyeDartMaxDelay, so NextDouble
            // 0.25 gives 1 + 0.25 × 1 = 1.25 s.
            Random rand = new Random();

            double diff = eyeDartMaxDelay - eyeDartMinDelay;

            double second = rand.NextDouble();

            second *= diff;

            second += eyeDartMinDelay;

            timerEyeChange = second;
        }

        public virtual void startNewEdgeGrind()
        {
            Vector2 currentPosition = BoardPosition;
            if( grinding )
            {
				// Tags the node being left. Move calls this after updating positions, so
				// prevBoardPosition is that node.
				tagNode( board.getNode( prevBoardPosition ) );

                if (GlobalSettings.gameMode == GameMode.Puzzle)
                {
                    // Until exactly one candidate tile remains, the tile set is recomputed from
                    // the tagged points plus the current position, and move is restricted to the
                    // candidates' corners.
                    if (this.selectedTiles.Count != 1)
                    {
                        List<Vector2> _taggedPoints = new List<Vector2>(taggedPoints);
                        _taggedPoints.Add(currentPosition); //tagging hasn't been added yet, so add it just to get the tiles it will create
                        selectedTiles = board.getPuzzleTiles(_taggedPoints); //this list automatically clears itself at the end of grinding
                        constrainedDestinations.Clear();
                        foreach (PuzzleTile tile in selectedTiles)
                        {
                            foreach (Vector2 destination in tile.cornerPoints)
                            {
                                constrainedDestinations.Add(destination);
                            }
                        }
                    }
                    // A single UnmovableBlank candidate is only flagged with TryUnmovable and
                    // never rotated.
                    if (this.selectedTiles.Count == 1)
                    {
                        //if puzzle type then get the tile to rotate

                        if (selectedTiles[0].variant != PuzzleTileVariant.UnmovableBlank) 
                        { 
                            // With one movable tile and at least two tagged points, the tile is
                            // claimed and rotated 90 degrees over 0.2 s. A tile owned by another
                            // creature is left alone, and rotatingTile is cleared.
                            if (taggedPoints.Count > 1)
                            {
                                rotatingTile = selectedTiles[0];

                                if(rotatingTile != null && rotatingTile.owner != null && rotatingTile.owner != this) { rotatingTile = null; return; }
                                rotatingTile.setOwner(this);
                                rotatingTile._owner = this;
                                this.sourceTileBoardPosition = this.BoardPosition;
                                this.destTileBoardPosition = currentPosition;
                                rotatingTile.rotate(90, 0.2f, this.prevBoardPosition, this.BoardPosition);
                            }
                        }
                        else { this.selectedTiles[0].TryUnmovable = true; }
                    }
                }
			}
        }

        private void CancelRotate()
        {
            // Acts only with a single selected tile and an active rotation: the recorded endpoints
            // swap, the rotation sound plays, and the tile's rotation is cancelled over 0.2 s.
            if (selectedTiles.Count == 1 && rotatingTile != null)
            {
                Vector2 bp = sourceTileBoardPosition;
                sourceTileBoardPosition = destTileBoardPosition;
                destTileBoardPosition = bp;


                if(board != null && board.wormGame != null){board.wormGame.PlayTileRotationSound();}

                selectedTiles[0].CancelRotate(0.2f);
            }
        }

        /// <summary>
        /// Circle test using this creature's getCollisionRadius: with a radius of 35, centers 30 px
        /// apart collide.
        /// </summary>
        private bool IsCollidingWithOtherPlayer( Tom otherPlayer )
        {
			//If the other player's sprit is oen of the four cardinal directions (up, down, right, left),
			//hitting the middle of the segment will count as a hit
            if( Vector2.Distance( this.ScreenPosition, otherPlayer.ScreenPosition ) < getCollisionRadius() ){ return true; }
			
			// The other creature's phantom, left by its vertical-barrier bounce, is tested with
			// the same radius.
			if( otherPlayer.hasPhantom )
			{
				if( Vector2.Distance( this.ScreenPosition, otherPlayer.phantomPosition ) < getCollisionRadius() )
				{
					return true;
				}
			}
			
            return false; 
        }

        private bool IsCollidingWithDrone( SearchLine drone )
        {
            // Builds the drone's drawn rectangle: top_left reduces to the position minus the
            // scaled origin, and bot_right to that plus the scaled size. A 40×20 drone at scale 1
            // with origin (20, 10) at (100, 100) spans (80, 90) to (120, 110). A center at (100,
            // 115) still hits, because 115 - 10 < 110.
            float heightBoundary = drone.texture.Height * drone.scale;
            float widthBoundary = drone.texture.Width * drone.scale;
            Vector2 boundOrigin = new Vector2( drone.origin.X * drone.scale, drone.origin.Y * drone.scale );

            Vector2 top_left;
            Vector2 bot_right;

            top_left = new Vector2( drone.screenPosition.X - ( widthBoundary - ( widthBoundary - boundOrigin.X ) ),
                                        drone.screenPosition.Y - ( heightBoundary - ( heightBoundary - boundOrigin.Y ) ) );

            bot_right = new Vector2( drone.screenPosition.X + ( widthBoundary - boundOrigin.X ),
                                            drone.screenPosition.Y + ( heightBoundary- boundOrigin.Y ) );
                                            
			//Offsets that will cause a collision if they are positive numbers
			//These work by adding or subtracting to the x and y coordinates of the player,
			//This would effectively just move the player in either direction to the border edges
			//of the drone's coliders
			Vector2 collisionOffset = new Vector2(0, 10);

            if
            (
                ( (this.centerPosition.X + collisionOffset.X) > top_left.X ) && ( (this.centerPosition.Y + collisionOffset.Y) > top_left.Y ) &&
				( (this.centerPosition.X - collisionOffset.X) < bot_right.X ) && ( (this.centerPosition.Y - collisionOffset.Y) < bot_right.Y )
            ) { return true; }

            return false;
        }

        private bool WillMoveCollide(Vector2 screenPositionOfStarting, Vector2 screenPositionOfEnding)
        {
            // Reports whether another enabled creature stands exactly on the segment between the
            // two points along its dominant axis. For a path from (100, 50) to (180, 50), a
            // creature at (140, 50) blocks but one at (140, 51) does not.
            Vector2 directionOfMovement = Vector2.Subtract(screenPositionOfEnding, screenPositionOfStarting);
            directionOfMovement.Normalize();
            int VerticalOrHorizontal = 0;
            if (Math.Abs(directionOfMovement.Y) > Math.Abs(directionOfMovement.X)) { VerticalOrHorizontal = 1; }
            float pos_1_val = 0f;
            float pos_2_val = 0f;
            if (VerticalOrHorizontal == 0)
            {
                pos_1_val = Math.Min(screenPositionOfStarting.X, screenPositionOfEnding.X);
                pos_2_val = Math.Max(screenPositionOfStarting.X, screenPositionOfEnding.X);
            }
            else
            {
                pos_1_val = Math.Min(screenPositionOfStarting.Y, screenPositionOfEnding.Y);
                pos_2_val = Math.Max(screenPositionOfStarting.Y, screenPositionOfEnding.Y);
            }
            foreach (Tom worm in board.wormGame.worms)
            {
                if (worm != this && worm.enabled)
                {
                    if (VerticalOrHorizontal == 0)
                    {//then it will be moving horizontal direction... so compare the ScreenY
                        if (worm.screenPosition.Y == screenPositionOfStarting.Y && worm.screenPosition.X >= pos_1_val && worm.screenPosition.X <= pos_2_val)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (worm.screenPosition.X == screenPositionOfStarting.X && worm.screenPosition.Y >= pos_1_val && worm.screenPosition.Y <= pos_2_val)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private float EaseOut(float CurrentTime, float Durration, float StartVelocity, float CurrentVelocity)
        {
            // Quadratic ease-out of the form -c·t·(t-2)+b: it returns StartVelocity at t 0 and
            // StartVelocity + CurrentVelocity at t 1, using the time exactly as passed.
            return (-CurrentVelocity * CurrentTime * (CurrentTime - 2) + StartVelocity);
        }

        #region Draw / Update

        /// <summary>
        /// Per-frame order: animation sprites, safe-node timing, pellets, respawn countdown, then,
        /// if enabled, eyes, slide, invincibility, emotion and color, then collisions or at-rest
        /// bounce handling, and last the grind trail and orbiting energy.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            if (isShowingRespawnAnimation)
            {
                this.respawnAnimSprite.Update(gameTime);
            }
            if (this.isShowingEnergyOrbHitAnimation)
            {
                this.pelletHitAnimSprite.Update(gameTime);
            }
            if (this.isShowingPullbackAnimation)
            {
                this.barrierPullbackAnimSprite.Update(gameTime);
            }

            if (this.board != null && this.enabled)
            {
                //check if they are over a safe node...
                foreach (SafeNode safeNode in this.board.safeNodeList)
                {
                    // Standing on a safe node accumulates SafeNodeTime, and the whole seconds
                    // become the Puzzle NotUseful or Territory Chaser count. After 7.9 s the count
                    // is 7, which meets both roles' minimum of 7.
                    if (this.BoardPosition == safeNode.boardPosition)
                    {
                        //This creature is over a safe node, set it....
                        this.SafeNodeTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

                        if (GlobalSettings.gameMode == GameMode.Puzzle)
                        {
                            RoleAccList[(int)RoleTypes.Puzzle_NotUseful].Count = (int)this.SafeNodeTime;
                        }
                        else
                        {
                            RoleAccList[(int)RoleTypes.Territory_Chaser].Count = (int)this.SafeNodeTime;
                        }
                    }
                }
            }
            foreach (StickyPellet pellet in pellets)
            {
                pellet.Update(gameTime);
            }
            if (respawnDelay != 0)
            {
                if (respawnDelay > 0) { respawnDelay -= (float)gameTime.ElapsedGameTime.TotalSeconds; }
                // Dropping below zero fires the respawn animation once; the delay is then zeroed
                // so it does not fire again.
                if (respawnDelay < 0) { FireRespawnAnimation(false, 0.5f, 0); respawnDelay = 0; }
            }
            if (enabled)
            {
                #region  draws or moves tom
                // Nothing below runs until a body texture is set, which Initialize does.
                if ( currentSegmentTexture != null )
			    {
                    CheckEyeStatus( gameTime );
                    UpdateEyePosition();

                    // Cleared every frame and set again only while a slide is under halfway.
                    inInitialGrindSection = false;
                    
                    #region Movement
                    if ( moving )
                    {    // move position from start to goal
                        // moveDelay holds back the start of the slide; Move passes 0.
                        if ( moveDelay > 0 ) { moveDelay -= ( float )gameTime.ElapsedGameTime.TotalSeconds; }
                        else if ( !moveTillEndOfBand )
						{
							// In a normal slide, scaled elapsed time over the step duration gives
							// the fraction travelled. With moveTime 0.15 s and factor 1, 0.075 s
							// in puts the creature halfway.
							moveTimeCounter += ( float )gameTime.ElapsedGameTime.TotalSeconds * moveSpeedFactor;

							float normalizedDistance = this.getNormalizedDistTraveled();

							if ( normalizedDistance >= 1 || moveInstantlyToDestination )
							{
								// At or past the goal, the position is set exactly to it, so
								// overshoot does not show.
								screenPosition = moveGoalScreenPosition;
								centerPosition.X = screenPosition.X;
								centerPosition.Y = screenPosition.Y;
                                // The post-move delay counts down by the frame time before the
                                // arrival logic runs.
                                if (moveDelayPostCounter > 0)
                                { moveDelayPostCounter -= (float)gameTime.ElapsedGameTime.TotalSeconds; }
                                else
                                {
                                    moving = false;
                                    this.detectEndOfMovementTimerEnabled = false;
                                    moveTimeCounter = 0f;
                                    // Arrival order matters: moving is cleared first, so code
                                    // reached from arrivedAtPosition and ProcessPostMove, such as
                                    // stopGrinding, sees the creature at rest.
                                    arrivedAtPosition(BoardPosition, prevBoardPosition);
                                    moveInstantlyToDestination = false;
                                    this.ProcessPostMove();
                                }
								// respawning, set by RespawnInitialize, clears on the first frame
								// the slide has reached its goal.
								respawning = false;
							}
							else
							{
								// Linear interpolation from the start point along the whole
								// distance.
								screenPosition = moveStartScreenPosition + normalizedDistance * moveDistanceTotal;
								centerPosition.X = screenPosition.X;
								centerPosition.Y = screenPosition.Y;

								// The first half of a slide is where Update may still tag the
								// first node of a new grind.
								if ( normalizedDistance < 0.5 ) { inInitialGrindSection = true; }
							}
						}
                        else
                        {
                            // Band (bounce) movement: velocity falls from barrierStartingVelocity
                            // to 0 along a squared-time curve. For example, with moveTime 0.15,
                            // transitionTime reaches about 0.39 (about 0.19 s of frames) before
                            // easeFraction clamps to 1.
                            transitionTime += (float)gameTime.ElapsedGameTime.TotalSeconds * 2;

                            float t = (float)Math.Pow((double)transitionTime,2);

                            float easeFraction = t / moveTime;

                            easeFraction = MathHelper.Clamp(easeFraction, 0f, 1f);

                            float easedBandSpeed = MathHelper.Lerp(barrierStartingVelocity, 0f, easeFraction);

                            moveBandStartingVelocity = barrierMoveDirection * easedBandSpeed;

                            // The pullback ends within 10 px of its goal, or when the eased step
                            // is 0.01 px or less on both axes. Until then it advances by that step
                            // each frame, independent of frame time.
                            if (Vector2.Distance(screenPosition, moveGoalScreenPosition) > 10f)
                            {
                                if (Math.Abs(moveBandStartingVelocity.X) > 0.01f ||
                                     Math.Abs(moveBandStartingVelocity.Y) > 0.01f)
                                {
                                    screenPosition += moveBandStartingVelocity;
                                    centerPosition.X = screenPosition.X;
                                    centerPosition.Y = screenPosition.Y;
                                }
                                else
                                {
                                    moving = false;
                                    this.detectEndOfMovementTimerEnabled = false;
                                    moveTimeCounter = 0f;
                                    arrivedAtPosition(BoardPosition, prevBoardPosition);
                                    moveInstantlyToDestination = false;
                                    this.ProcessPostMove();

                                }
                            }
                            else
                            {
                                moving = false;
                                this.detectEndOfMovementTimerEnabled = false;
                                moveTimeCounter = 0f;
                                arrivedAtPosition(BoardPosition, prevBoardPosition);
                                moveInstantlyToDestination = false;
                                this.ProcessPostMove();

                            }
                        }
                    }
                    else
                    {
                        // At rest and not easing, the glance timer counts down. At zero a
                        // side-to-side glance starts unless the creature is Angry or Scared, and
                        // the timer is reset only when that glance completes.
                        if (!moveEyeToDestination)
                        {
                            timerEyeChange -= gameTime.ElapsedGameTime.TotalSeconds;
                            if (timerEyeChange <= 0 && currentEmotion != EmotionEnum.Angry && currentEmotion != EmotionEnum.Scared)
                            {
                                SetCurrentEyeMovement(EyeMovementTypeEnum.SideToSide, Vector2.Zero);
                            }
                        }
                    }
                    #endregion


                    #region Invincibility Status
                    if ( IsBoardCreature )
                    {
                        if ( invincible )
                        {
                            // Invincibility runs out after invincibleTime of enabled frames.
                            invicibleTimeCounter += ( float )gameTime.ElapsedGameTime.TotalSeconds;
                            if ( invicibleTimeCounter >= invincibleTime ) { invincible = false; invicibleTimeCounter = 0; }
                        }
                    }
                    #endregion

                    #region Emotions
                    if ( IsBoardCreature )
                    {
                        // A non-neutral emotion times out back to Neutral.
                        if ( currentEmotion != EmotionEnum.Neutral )
                        {
                            if ( returnToNeutralTimer > 0 ) { returnToNeutralTimer -= gameTime.ElapsedGameTime.TotalSeconds; }
                            else { SetCurrentEmotion( EmotionEnum.Neutral ); }
                        }
                    }
                    #endregion

                    #region Color
                    if ( IsBoardCreature )
                    {
                        if ( GlobalSettings.gameMode == GameMode.Puzzle )
                        {
                            // In Puzzle, while the board's energy is below 100, the color turns
                            // red on odd seconds of the game clock (Seconds runs 0 to 59). That
                            // gives a one-second blink, and Flashed fires once per red second.
                            if ( board.CurrentEnergyBarAmount < 100 && gameTime.TotalGameTime.Seconds%2 == 1 )
                            {
                                segmentColor = Color.Red;
                                FireOffFlashEvent();
                            }
                            else
                            {
                                segmentColor = tomCoreInfo.playerColor;
                                flashEventFired = false;
                            }
                        }
                        else if ( GlobalSettings.gameMode == GameMode.Territory && board.wormGame is EliminationRoomGame )
                        {
                            // In a Territory elimination game, the hurry-up blink follows the
                            // game's own hurryUpColorOn flag.
                            if ( ( ( EliminationRoomGame )( board.wormGame ) ).hurryUp )
                            {
                                if (((EliminationRoomGame)(board.wormGame)).hurryUpColorOn) { segmentColor = Color.Red; }
                                else { segmentColor = tomCoreInfo.playerColor; }
                            }
                            else
                            {
                                segmentColor = tomCoreInfo.playerColor;
                            }
                        }
                        // trappedTimeLeft drains toward 0 whether or not the creature is trapped.
                        trappedTimeLeft -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (trappedTimeLeft <= 0) { trappedTimeLeft = 0; }
                    }
                    #endregion
                }
                #endregion

                #region Testing For Player Collision

                // Collisions are tested only while a real move (moveSuccess) is sliding and no
                // bounce delay is pending.
                if ( isMoving() && moveSuccess && !delayBounceBack ) 
				{
					if( IsBoardCreature )
					{
						foreach ( Tom otherPlayer in board.wormGame.worms )
						{       //check each other player
							// Other creatures on safe nodes, or disabled, are ignored. A hit
							// bounces this creature back, counts a Releaser entry in Puzzle or a
							// Rescuer entry in Territory, and turns the other creature Angry.
							if ( otherPlayer != this && !otherPlayer.getCurrentNode().isSafe() && otherPlayer.enabled )
							{
								if ( IsCollidingWithOtherPlayer( otherPlayer ) )//if they are colliding
								{
									MoveBack(1f);

                                    if (GlobalSettings.gameMode == GameMode.Puzzle) { RoleAccList[(int)RoleTypes.Puzzle_Releaser].Count++; }
                                    else { RoleAccList[(int)RoleTypes.Territory_Rescuer].Count++; }
									otherPlayer.InteractionMessage( Tom.MessageTypeEnum.IHitYou, ScreenPosition );
                                    // Marks the bounce, so the FriendBlock window opens once this
                                    // creature comes to rest.
                                    bouncedOffOtherTOM = true;
								}
							}
						}

						foreach ( SearchLine searcher in board.searchLines )
						{       //check each other player
							// Only trapped, enabled drones block; touching one plays the bounce
							// sound and sends the creature back.
							if ( searcher.enabled && searcher.trapped )
							{
								if ( IsCollidingWithDrone( searcher ) )//if they are colliding
								{
                                    GameAudio.PlaySFX(SFXtracks.PlayerBounce);
                                    MoveBack(1f);
								}
							}
						}
					}//End of if is this is a board creature
                }//Collision checking section, done if the tom is mvoing, but is not delayed before moving due to grinding speed.
                else if (!isMoving())
                {
                    // At rest after bouncing off another creature, the 0.1 s window opens, and
                    // later frames count it down.
                    if (this.bouncedOffOtherTOM)
                    {
                        this.bounceInitiatedDeathDetectionTimer = this.bounceInitiatedDeathDetectionDuration;
                        this.bouncedOffOtherTOM = false;
                        this.detectingBounceInitiatedDeath = true;
                    }
                    else if (this.detectingBounceInitiatedDeath)
                    {
                        this.bounceInitiatedDeathDetectionTimer -= gameTime.ElapsedGameTime.TotalSeconds;
                        if (this.bounceInitiatedDeathDetectionTimer <= 0)
                        {
                            this.detectingBounceInitiatedDeath = false;
                            this.bounceInitiatedDeathDetectionTimer = 0;
                        }
                    } //End of bouncing based objects

                    #region Movement Noise timer
                    // The movement loop stops only after delayDetectEndOfMovement of continuous
                    // rest.
                    if (this.playingMovementSound)
                    {
                        if (!this.detectEndOfMovementTimerEnabled)
                        {
                            this.detectEndOfMovementTimerEnabled = true;
                            this.timerDetectEndOfMovement = this.delayDetectEndOfMovement;
                        }
                        else
                        {
                            if (this.timerDetectEndOfMovement > 0)
                            {
                                this.timerDetectEndOfMovement -= gameTime.ElapsedGameTime.TotalSeconds;
                            }
                            else { this.PostOfficialMoveEnd(); }
                        }
                    }
                    #endregion

                    // A pending barrier bounce is handled on the first frame at rest after the
                    // forward slide. If another creature stands on the way back, the bounce waits;
                    // once the way is clear, a bounce that had to wait first pauses
                    // bounceBackDelay (0.1 s).
                    if (this.bounceBackFromBarrier || this.waitingToBounceBack)
                    {
                        this.bounceBackFromBarrier = false;
                        if (this.WillMoveCollide(this.screenPosition, this.moveStartScreenPosition))
                        {
                            this.waitingToBounceBack = true;
                        }
                        else
                        {
                            if (this.waitingToBounceBack)
                            {
                                this.delayBounceBack = true;
                                this.bounceBackTimer = 0;
                            }
                            else { this.MoveBack(1.0f); }
                            this.waitingToBounceBack = false;
                        }
                    }
                    else if (this.delayBounceBack)
                    {
                        this.bounceBackTimer += gameTime.ElapsedGameTime.TotalSeconds;
                        if (this.bounceBackTimer >= this.bounceBackDelay)
                        {
                            this.delayBounceBack = false;
                            this.MoveBack(1.0f);
                        }
                    }

                    #region Update for score board when this is being used without a main screen doing the updates
                    // Bot steps are taken only at rest.
                    if (IsBoardCreature && this.isTomBot)
                    {
                        UpdateTomBot(gameTime);
                    }
                    #endregion
                }
                #endregion
            }

            #region updates and draws Trail
            if (this.trailParticles != null)
            {
                this.trailParticles.Update(gameTime);
            }
            #endregion
            // While grinding, the trail gets a particle at the current position each frame after
            // the first tag. A grind started mid-slide tags its first node here, while under
            // halfway.
            if (grinding && taggedPoints != null)
            {
                if (taggedPoints.Count > 0)
                {
                    trailParticles.addTrailParticle(this.ScreenPosition);
                }
                else if (this.inInitialGrindSection && this.taggedPoints.Count == 0)
                {
                    //Tag the first node...
                    startNewEdgeGrind();
                }
            }
            #region Draw Energy Orbit
            if (this.orbitingEnergyBallList.Count > 0)
            {
                int len = this.orbitingEnergyBallList.Count;
                // Walks backwards so EndEnergyAbsorb can remove the current ball without shifting
                // the balls still to be visited.
                for (int i = (len - 1); i >= 0; i--)
                {
                    OrbitingEnergyBall ball = this.orbitingEnergyBallList[i];

                    ball.energyOrbitAngle += this.energyOrbitStepSizeRad * GlobalSettings.boardScale;
                    MathHelper.WrapAngle(ball.energyOrbitAngle);
                    // After energyOrbitTimeTilDecay runs out, the ball switches to decaying and
                    // stays so.
                    ball.orbitDecayTimer -= gameTime.ElapsedGameTime.TotalSeconds;
                    if (ball.orbitDecayTimer < 0)
                    {
                        ball.orbitDecayTimer = 0;
                        ball.isOrbitDecaying = true;
                    }

                    ball.energyPaticleCurrentPosition = this.centerPosition;
                    // Rotating UnitY by the signed angle places the ball: angle 0 lies below the
                    // center and 180 degrees above it, and the direction factor picks the sense of
                    // rotation.
                    Vector2 rotationOffset = Vector2.Transform(Vector2.UnitY, Matrix.CreateRotationZ(ball.energyOrbitDirectionFactor * ball.energyOrbitAngle));
                    if (ball.isOrbitDecaying)
                    {
                        // Once decaying, the radius shrinks by 20% per frame. From 100 px it is
                        // inside the 10 px absorb distance after 11 frames (100 × 0.8^11 ≈ 8.6).
                        ball.energyOrbitCurrentRadius *= this.energyOrbitDecayFactor;
                    }
                    rotationOffset *= ball.energyOrbitCurrentRadius;

                    ball.energyPaticleCurrentPosition += rotationOffset;

                    Vector2 BallLookAt = this.screenPosition - ball.energyPaticleCurrentPosition;
                    // Adding PI points the sprite along the line from the creature's center out to
                    // the ball.
                    ball.energyOrbitAssetAngle = (float)(Math.Atan2(BallLookAt.Y, BallLookAt.X) + Math.PI);

                    bool skipReplace = false;

                    if (ball.isOrbitDecaying)
                    {
                        if (Vector2.Distance(this.centerPosition, ball.energyPaticleCurrentPosition) <= this.energyOrbitCollisionDistance)
                        {
                            // The ball passed here is the unchanged stored copy, so List.Remove
                            // finds it through field-by-field struct equality, and the modified
                            // copy is not written back.
                            this.EndEnergyAbsorb(this.orbitingEnergyBallList[i]);
                            skipReplace = true;
                        }
                    }

                    if (!skipReplace)
                    {
                        // Stores the advanced copy, since the list holds struct values.
                        this.orbitingEnergyBallList[i] = ball;
                    }
                }
            }
            #endregion
        }

        public void Draw( SpriteBatch spriteBatch, GameTime gameTime, Matrix screenMatrix )
        {
            #region Draws Trails
            // Draw order sets the layering: trail, pellets and barrier animation first, then the
            // body, then the respawn or pellet-hit effect, and the orbiting energy on top.
            if (trailParticles != null) { trailParticles.Draw(spriteBatch); }
            #endregion
            #region Draw Sticky Pellets
            if (pellets != null)
            {
                foreach (StickyPellet pellet in pellets)
                {
                    pellet.Draw(spriteBatch, gameTime);
                }
            }
            #endregion
            #region Draw barrier animation
            if (this.isShowingPullbackAnimation)
            {
                // The pullback animation is drawn at the barrier hit spot, not at the creature.
                spriteBatch.Draw( this.barrierPullbackAnimSprite.currentTexture, this.barrierHitPosition, new Rectangle?( this.barrierPullbackAnimSprite.SourceRect ), this.barrierPullbackAnimationTint, this.barrierPullbackAnimationAngle, this.barrierPullbackAnimSprite.Origin, this.segmentScale, this.FacingSpriteEffect, 0 );
            }
            #endregion
            // Reads as (enabled and no respawn animation) or fading back in, so the body reappears
            // during the tail of the respawn animation.
            if( enabled && !isShowingRespawnAnimation || this.fadingCreatureBackIn )
            { 
                #region Draw Tom
                if ( currentSegmentTexture != null )
                {
                    SpriteEffects eyeEffects = SpriteEffects.None;
                    Vector2 position = screenPosition;

                    float scaleFactorTom = 0;
                    // Board creatures multiply boardScale by segmentScale, while menu creatures
                    // use boardScale alone.
                    if ( IsBoardCreature ) { scaleFactorTom = GlobalSettings.boardScale * segmentScale; }
                    else { scaleFactorTom = GlobalSettings.boardScale; }

                    #region Draw with or without glitch effect
                    // A trapped creature draws every layer through the shared glitch effect, with
                    // the body and emotion layers taking the trap color instead of white.
                    if ( trapped )
                    {
                        glitchyness = trappedTimeLeft / GlobalSettings.stickyDuration;
                        glitchEffect.Draw( spriteBatch, currentSegmentTexture, currentOffsetPosition + screenPosition, origin, glitchyness, leanRotation, scaleFactorTom, FacingSpriteEffect, trappedColor, gameTime, screenMatrix );
                        glitchEffect.Draw( spriteBatch, currentColorLayerTexture, currentOffsetPosition + screenPosition, origin, glitchyness, leanRotation, scaleFactorTom, FacingSpriteEffect, segmentColor, gameTime, screenMatrix );
                        glitchEffect.Draw( spriteBatch, currentEmotionColorLayerTexture, currentOffsetPosition + eyePositionWhite, eyeWhiteOrigin, glitchyness, leanRotation, scaleFactorTom, eyeEffects, segmentColor, gameTime, screenMatrix );
                        glitchEffect.Draw( spriteBatch, currentEmotionColorLayerTexture2, currentOffsetPosition + eyePositionIris, eyeIrisOrigin, glitchyness, leanRotation, scaleFactorTom, eyeEffects, segmentColor, gameTime, screenMatrix );
                        glitchEffect.Draw( spriteBatch, currentEmotionColorLayerTexture3, currentOffsetPosition + eyePositionPupil, eyePupilOrigin, glitchyness, leanRotation, scaleFactorTom, eyeEffects, segmentColor, gameTime, screenMatrix );
                        glitchEffect.Draw( spriteBatch, currentEmotionLayerTexture, currentOffsetPosition + screenPosition, origin, glitchyness, leanRotation, scaleFactorTom, FacingSpriteEffect, trappedColor, gameTime, screenMatrix );
                    }
                    else
                    {
                        // Layer order: white body, tinted color layer, then the tinted sclera,
                        // iris and pupil at their own positions and origins, and the untinted
                        // emotion layer on top. The eye layers use no flip; facing shifts them
                        // only through GetCenteredEye.
                        spriteBatch.Draw( currentSegmentTexture, currentOffsetPosition + screenPosition, null, Color.White, leanRotation, origin, scaleFactorTom, FacingSpriteEffect, 0 );
                        spriteBatch.Draw( currentColorLayerTexture, currentOffsetPosition + screenPosition, null, segmentColor, leanRotation, origin, scaleFactorTom, FacingSpriteEffect, 0 );
                        spriteBatch.Draw( currentEmotionColorLayerTexture, currentOffsetPosition + eyePositionWhite, null, segmentColor, leanRotation, eyeWhiteOrigin, scaleFactorTom, eyeEffects, 0 );
                        spriteBatch.Draw( currentEmotionColorLayerTexture2, currentOffsetPosition + eyePositionIris, null, segmentColor, leanRotation, eyeIrisOrigin, scaleFactorTom, eyeEffects, 0 );
                        spriteBatch.Draw( currentEmotionColorLayerTexture3, currentOffsetPosition + eyePositionPupil, null, segmentColor, leanRotation, eyePupilOrigin, scaleFactorTom, eyeEffects, 0 );
                        spriteBatch.Draw( currentEmotionLayerTexture, currentOffsetPosition + screenPosition, null, Color.White, leanRotation, origin, scaleFactorTom, FacingSpriteEffect, 0 );
                    }
                    #endregion
                }
                #endregion
            } 
            #region Draw explosion/bloom
            if ( this.isShowingRespawnAnimation )
            {
                Vector2 destination = Vector2.Zero;
                // The respawn sprite is drawn from the slide goal shifted left 24 and up 65 scaled
                // pixels. At boardScale 1 and segmentScale 0.78 that is (-18.72, -50.7), plus the
                // same offset the body uses.
                destination.X = this.moveGoalScreenPosition.X - (24f * global::CircuitGame.GlobalSettings.boardScale) * this.segmentScale;
                destination.Y = this.moveGoalScreenPosition.Y - (65f * global::CircuitGame.GlobalSettings.boardScale) * this.segmentScale;

                destination += this.currentOffsetPosition;

                spriteBatch.Draw(this.respawnAnimSprite.currentTexture, destination, new Rectangle?(this.respawnAnimSprite.SourceRect), this.respawnAnimationColor, 0, origin, GlobalSettings.boardScale * this.segmentScale, this.FacingSpriteEffect, 0);
            }
            else if (this.isShowingEnergyOrbHitAnimation)
            {
                spriteBatch.Draw(this.pelletHitAnimSprite.currentTexture, currentOffsetPosition + this.screenPosition, new Rectangle?(this.pelletHitAnimSprite.SourceRect), this.pelletHitAnimationColor, 0, this.pelletHitAnimSprite.Origin, GlobalSettings.boardScale * this.segmentScale, this.FacingSpriteEffect, 0);
            }
            #endregion

            #region Draw orbiting Energy Pellet
            int energyQty = this.orbitingEnergyBallList.Count;
            if (energyQty > 0)
            {
                for (int i = 0; i < energyQty; i++)
                {
                    // Each ball is drawn at its own position and angle, at the drone's scale times
                    // boardScale.
                    spriteBatch.Draw(SearchLine.energyParticleTexture, this.orbitingEnergyBallList[i].energyPaticleCurrentPosition, null, Color.White, this.orbitingEnergyBallList[i].energyOrbitAssetAngle, new Vector2(SearchLine.energyParticleTexture.Width / 2, SearchLine.energyParticleTexture.Height / 2), GlobalSettings.boardScale * this.orbitingEnergyBallList[i].energyOrbitScale, SpriteEffects.None, 0.05f);
                }
            }
            #endregion
        }
        #endregion

        #region Events
            #region FlashEvent
            public void FireOffFlashEvent()
            {
                // Fires Flashed only on the first call after flashEventFired was cleared. The
                // handler is copied to a local first so it cannot become null between the check
                // and the call.
                if ( flashEventFired == false ) { flashEventFired = true; EventHandler card = this.Flashed; if ( card != null ) { card( this, null ); } }
            }

            #endregion
        #endregion

        #region Event handlers
		public float getNormalizedDistTraveled()
		{
			//If our taggedPoints is greater than 0 {ie we are grinding} we have to
			//use the slower times with which to calculate our normalized distance 
			if (taggedPoints.Count > 0)
			{
				// moveTimeGrinding 0.225 s with moveTimeCounter 0.09 s gives 0.4, while the same
				// time on a normal 0.15 s step gives 0.6.
				return moveTimeCounter / moveTimeGrinding;
			}
			else
			{
				return moveTimeCounter / moveTime;
			}
		}

        private void UpdateTomBot(GameTime gameTime)
        {
            // Counts down to the next bot step. The timer runs only while the bot is at rest,
            // because Update calls this from its at-rest branch.
            tomBotNextMoveTimer -= gameTime.ElapsedGameTime.TotalSeconds;
            if(tomBotNextMoveTimer <= 0)
                {//time to move
                Random rand = new Random();
            
                double diff = tomBotMoveDelayMax - tomBotMoveDelayMin;
                // The next delay is diff plus a random share of diff, where diff is 0.12 - 0.033 ≈
                // 0.087 s, giving about 0.087 to 0.173 s.
                tomBotNextMoveTimer = (rand.NextDouble() * diff) + diff;

                //find out where the player currently is...
                Vector2 tomDiff = Vector2.Subtract(this.BoardPosition, tomBotNemisis.BoardPosition);
                tomDiff.Normalize();

                // Steps one node along the dominant axis toward the nemesis. With this creature at
                // (2, 5) and the nemesis at (6, 4), the difference (-4, 1) is X-dominant and
                // negative, so the bot moves (1, 0). Grinding bots do not move.
                if (tomDiff != Vector2.Zero && !this.grinding)
                {
                    if (Math.Abs(tomDiff.X) >= Math.Abs(tomDiff.Y))
                    {
                        //move x axis
                        if (tomDiff.X < 0) { tomDiff.X = 1; }
                        else { tomDiff.X = -1; }
                        tomDiff.Y = 0;
                    }
                    else
                    {
                        //move y axis
                        tomDiff.X = 0;
                        if (tomDiff.Y < 0) { tomDiff.Y = 1; }
                        else { tomDiff.Y = -1; }
                    }
                    move(tomDiff);
                }
            }
        }

        public void InitializeTomBot(Tom nemisisWorm)
        {
            // UpdateTomBot reads the nemesis's BoardPosition, so nemisisWorm must not be null.
            tomBotNemisis = nemisisWorm;
            isTomBot = true;
        }

        public void InteractionMessage( MessageTypeEnum MessageType )
        {
            try
            {
            // Sends no data. IHitYou unboxes its data to a Vector2, so that type needs the
            // two-argument form.
            InteractionMessage( MessageType, null );
			}
			catch(Exception e){ throw; }
        }

        public void InteractionMessage( MessageTypeEnum MessageType, object DataMessage )
        {
			try
			{
            // Sounds are muted only on the main menu, and only when emotion sounds are disabled
            // there.
            bool PlaySoundFX = (GlobalSettings.onMainMenu && !global::CircuitGame.GlobalSettings.enableEmotionSoundsOnMainMenu ? false : true);

            Random rand = new Random();
            int tmp = 0;
            switch ( MessageType )
            {
                case MessageTypeEnum.IHitYou:
                    // IHitYou expects the hitter's position as a boxed Vector2 and makes the
                    // creature Angry. One crash in three chains a follow-up sound.
                    SetCurrentEmotion( EmotionEnum.Angry, ( Vector2 )DataMessage );
                    if ( PlaySoundFX )
                    {
                        tmp = rand.Next(0, 3);
                        if ( tmp == 0 ) { GameAudio.PlayChainedSFXs( new List<SFXtracks>{SFXtracks.PlayerCrash,SFXtracks.PostPlayerCrash}, 0.0f, _tomCoreInfo.playerIndex.ToString() ); }
						else { GameAudio.PlaySFXCue( SFXtracks.PlayerCrash, _tomCoreInfo.playerIndex.ToString() ); }
                    }
                    break;
                case MessageTypeEnum.EnemyDestroyed:
                    // EnemyDestroyed makes the creature Thrilled, shown as Happy, and counts a
                    // destroyer entry in Puzzle.
                    SetCurrentEmotion( EmotionEnum.Thrilled );
                    if( GlobalSettings.gameMode == GameMode.Puzzle )
                    {
                        RoleAccList[(int)RoleTypes.Puzzle_Destroyer].Count++;
                    }
                    if ( PlaySoundFX )
                    {
                        tmp = rand.Next(0, 2);
                        switch ( tmp )
                        {
                            case 0:
                                GameAudio.PlaySFXCue( SFXtracks.TomLaugh, _tomCoreInfo.playerIndex.ToString() );
                                break;
                            case 1:
                                GameAudio.PlaySFXCue( SFXtracks.DronesCollidedSnarky4, _tomCoreInfo.playerIndex.ToString() );
                                break;
                        }
                    }
                    break;
                case MessageTypeEnum.EnemyGotStuck:
                    SetCurrentEmotion( EmotionEnum.Happy );
                    break;
                case MessageTypeEnum.EnergyStolen:
                    SetCurrentEmotion( EmotionEnum.Happy );
                    break;
                case MessageTypeEnum.EnergyStolenChained:
                    SetCurrentEmotion( EmotionEnum.Thrilled );
                    // The data is converted to the chain length, and sounds play only for even
                    // values, so a chain of 2 or 4 speaks and 3 does not.
                    int BoardEnergyChain = Convert.ToInt32(DataMessage);
                    if ( PlaySoundFX && BoardEnergyChain % 2 == 0 )
                    {
                        tmp = rand.Next(0, 2);
                        switch ( tmp )
                        {
                            case 0:
                                GameAudio.PlaySFXCue( SFXtracks.EnergyStolenOoh2, _tomCoreInfo.playerIndex.ToString() );
                                break;
                            case 1:
                                GameAudio.PlaySFXCue( SFXtracks.EnergyStolenOoh6, _tomCoreInfo.playerIndex.ToString() );
                                break;
                        }
                    }
                    break;
                default:
                    break;
            }
			}
			catch(Exception e){ throw; }
        }  //End of InteractionMessage

        public void ProximetyNotification(Vector2 enemyPosition, Vector2 enemyVector, Vector2 enemyCenterPosition, SearchLine searcher)
        {
			try
			{
			// enemyVectorFuture projects the enemy ahead by enemyVector/60. The creature's
			// reference point is its screen position plus half the body texture size.
			Vector2 enemyVectorFuture = enemyPosition + ( enemyVector * ( 1.0f / 60 ) );
            Vector2 iPosition = screenPosition;
            iPosition.X += bodyLayerTexture.Width / 2;
            iPosition.Y += bodyLayerTexture.Height / 2;
            float proximityDist = 200;
            // A horizontally moving enemy within 20 px of the same row, closing in, whose
            // projected X is within 200 px, scares the creature toward the enemy.
            if(enemyVector.X != 0)
            {
                if( Math.Abs( enemyPosition.Y - iPosition.Y ) <= 20)
                {
                    if( enemyPosition.X > iPosition.X)
                    {
                        if ( enemyVector.X < 0 )
                        {
                            if ( (enemyVectorFuture.X - iPosition.X) <= proximityDist ) { SetCurrentEmotion( EmotionEnum.Scared, enemyPosition ); }
                        }
                    }
                    else if( enemyPosition.X < iPosition.X)
                    {
                        if ( enemyVector.X > 0 )
                        {
                            if ( (iPosition.X - enemyVectorFuture.X) <= proximityDist ) { SetCurrentEmotion( EmotionEnum.Scared, enemyPosition ); }
                        }
                    }
                }
                else if ( this.openToTrackingDrone )
                {
                    // Off that row, a creature open to tracking follows the drone with its eyes
                    // when their centers are within 300 × boardScale if the drone is below, or 250
                    // × boardScale otherwise. At boardScale 1, a drone 280 px below is tracked and
                    // one 280 px above is not.
                    float trackingDist = 0;
                    if ( this.centerPosition.Y < enemyCenterPosition.Y ) 
                    { 
                        trackingDist = 300 * GlobalSettings.boardScale; 
                    }
                    else 
                    { 
                        trackingDist = 250 * GlobalSettings.boardScale; 
                    }

                    if ( Vector2.Distance( this.centerPosition, enemyCenterPosition ) <= trackingDist ) 
                    { 
                        SetCurrentEyeMovement( EyeMovementTypeEnum.LookAtTrack, enemyPosition, searcher ); 
                    }
                }
            }
            else if( enemyVector.Y != 0)
            {
                // Vertical enemies use the same tests with the axes swapped; the longer 300 range
                // applies when the drone is to the right.
                if( Math.Abs( enemyPosition.X - iPosition.X ) <= 20)
                {
                    if( enemyPosition.Y > iPosition.Y)
                    {
                        if ( enemyVector.Y < 0 )
                        {
                            if ( (enemyVectorFuture.Y - iPosition.Y) <= proximityDist ) { SetCurrentEmotion( EmotionEnum.Scared, enemyPosition ); }
                        }
                    }
                    else if( enemyPosition.Y < iPosition.Y)
                    {
                        if ( enemyVector.Y > 0 )
                        {
                            if ( (iPosition.Y - enemyVectorFuture.Y) <= proximityDist ) { SetCurrentEmotion( EmotionEnum.Scared, enemyPosition ); }
                        }
                    }
                }
                else if ( this.openToTrackingDrone )
                {
					float trackingDist = 0;
                    if ( this.centerPosition.X < enemyCenterPosition.X ) 
                    { 
                        trackingDist = 300 * GlobalSettings.boardScale; 
                    }
                    else 
                    { 
                        trackingDist = 250 * GlobalSettings.boardScale; 
                    }

                    if ( Vector2.Distance( this.centerPosition, enemyCenterPosition ) <= trackingDist ) 
                    { 
                        SetCurrentEyeMovement( EyeMovementTypeEnum.LookAtTrack, enemyPosition, searcher ); 
                    }
                }
            }
			}
			catch(Exception e){ throw; }
        }

        public void respawn( float delay )
        {
            // Takes the creature out of play: it is disabled, its grind stopped, its occupancy
            // moved to the start node and its position reset there. respawnDelay then lets Update
            // fire the respawn animation, whose end callback enables the creature again.
            this.bounceBackFromBarrier = false;

            enabled = false;

            stopGrinding();
			
			setCurrentGraphComponent(board.getNode(startPosition));

			RespawnInitialize();
            
            respawnDelay = delay;

			trapped = false;

			// Any pellet holding the creature is destroyed along with the trap.
			if (trapper != null)
                { trapper.Destroy(); }

			trapper = null;

            if (this.playingMovementSound)
            {
                GameAudio.StopSFX(SFXtracks.PlayerMovementMachinery);
                this.playingMovementSound = false;
                this.detectEndOfMovementTimerEnabled = false;
            }
        }

        public void respawn( float delay, Node spawnNode )
        {
            // Death path: plays the explosion, counts the board death and moves the start position
            // to spawnNode before respawn(delay), so the creature reappears there.
            GameAudio.PlaySFXCue(SFXtracks.TomExplode, _tomCoreInfo.playerIndex.ToString());
			if (IsBoardCreature) { board.deathCount++; }

            this.setStartPosition(spawnNode.boardPosition);
            SafeNodeTime = 0;

            this.respawn(delay);

            #region Reset orbiting energy drones
            // Pending energy balls are dropped without being credited.
            if (this.orbitingEnergyBallList.Count > 0)
            {
                int len = this.orbitingEnergyBallList.Count;
                for (int i = (len - 1); i >= 0; i--)
                {
                    this.orbitingEnergyBallList.RemoveAt(i);
                }
            }

            if (this.isShowingEnergyOrbHitAnimation) { this.isShowingEnergyOrbHitAnimation = false; }
            #endregion
            #region Award friendly debris collision achievement if appicable
            // A death while the bounce marker or the 0.1 s window after bouncing off a teammate is
            // active awards FriendBlock, and only in a multiplayer puzzle campaign.
            if (GlobalSettings.gameMode == GameMode.Puzzle && GlobalSettings.currentCampaignType == CampaignTypeEnum.MultiPlayerCampaign)
            {
                if (this.bouncedOffOtherTOM || this.detectingBounceInitiatedDeath)
                {
                    AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.FriendBlock);
                }
            }
            #endregion
        }

        public void RespawnInitialize()
        {
            // respawning stays true until a later slide reaches its goal.
            respawning = true;

            segmentColor = tomCoreInfo.playerColor;
			BoardPosition = startPosition;
			centerPosition.X = screenPosition.X;
			centerPosition.Y = screenPosition.Y;
			// Starts a slide to the start node marked as instant, so the first enabled Update
			// jumps there; the respawn key frame also moves screenPosition to the goal.
			updateScreenPosition(true);
			moveInstantlyToDestination = true;
							
			SetCurrentEmotion(EmotionEnum.Angry);
			
            Random rand = new Random();
            // Picks one of two death lines at random, unless main-menu emotion sounds are off.
            if (!GlobalSettings.onMainMenu || GlobalSettings.enableEmotionSoundsOnMainMenu)
            {
                SFXtracks todWhat = SFXtracks.None;
                int alt = rand.Next(0, 2);
                switch (alt)
                {
                    case 0 : todWhat = SFXtracks.JustDied2; break;
                    case 1 : todWhat = SFXtracks.JustDied3; break;
                }
                GameAudio.PlaySFXCue(todWhat, _tomCoreInfo.playerIndex.ToString());
            }
        }

        public void tagNode( Node node )
        {
            // Tags the node and records its position, keeping taggedPoints in index step with
            // taggedEdges.
            node.addTag( tomCoreInfo );
            taggedPoints.Add( node.boardPosition );

        }
        public void tagEdge( Edge edge )
        {
            // Tags the edge and appends it, pairing it with the point recorded when the move
            // began.
            edge.addTag( tomCoreInfo );
            taggedEdges.Add( edge );
        }

        public virtual void arrivedAtPosition( Vector2 newBoardPosition, Vector2 prevBoardPosition )
        {
            //restet the rotating tile so another tom can rotate it after finishing this current one
            if( rotatingTile != null )
            {
                // rotatingTile is released on every arrival, bounced or not, so other creatures
                // can rotate the tile next.
                rotatingTile = null;
            }

            // Bounce-backs arrive with moveSuccess false and stop here.
            if( !moveSuccess ) { return; }

            if( IsBoardCreature )
            {
                setCurrentGraphComponent(board.getNode(BoardPosition));
                
                // Holding drop (dropping) or a pending one-shot request (drop) forces a pellet
                // drop at each arrival.
                if( dropping || drop ) { dropPellet( true ); }

                if( grinding && this.taggedPoints.Count > 0 )
                {
                    // The edge just travelled is appended, pairing with the node tagged when the
                    // move began.
                    Edge currentEdge = board.getEdge( newBoardPosition, prevBoardPosition ); 
                    if( currentEdge != null )
                    {
                        tagEdge( currentEdge );
                    }

                    if ( GlobalSettings.gameMode == GameMode.Territory )
                    {
                        //Check for a circle
                        bool circleDetected = false;
                        int circleStart = -1;
                        // Stepping back onto the second-to-last tagged point undoes the last
                        // segment. After A→B→C→B, with points [A, B, C] and edges [AB, BC, CB],
                        // clearTagsFrom(1) leaves points [A] and edges [AB].
                        if (taggedPoints.Count >= 2 && newBoardPosition == taggedPoints[taggedPoints.Count - 2])
                        {
                            clearTagsFrom(taggedPoints.Count - 2, 0);
                        }
                        else
                        {
                            // Otherwise, returning to any earlier tagged point closes a loop. Tags
                            // before that point fade out, so only the loop remains, starting at
                            // index 0.
                            for (int i = 0; i < taggedPoints.Count; i++)
                            {
                                if (taggedPoints[i] == newBoardPosition)
                                {
                                    circleDetected = true;
                                    circleStart = i;
                                    break;
                                }
                            }
                            if (circleDetected) { clearTagsBefore(circleStart, 0.5f); }
                            if (circleDetected)
                            {
                                //Incorporate True sort directions verticle
                                List<Edge> verticles = getSortedVerticleTaggedEdges();
                                // A loop needs an even number of vertical edges to pair into row
                                // spans; an odd count abandons the capture but keeps the tags.
                                if (verticles.Count % 2 != 0) { circleDetected = false; }
                            }
                            if (circleDetected)
                            {
                                List<Edge> verticles = getSortedVerticleTaggedEdges();
                                List<Tile> ownedGroupsToCheck = new List<Tile>();
                                List<Tile> homogenizedGroups = new List<Tile>();
                                List<TerritoryTile> groupCollection = new List<TerritoryTile>();
                                bool captureSomething = false;

                                // Sorted by node1 row and then column, consecutive vertical edges
                                // pair into a row span. Edges at (1, 4) and (4, 4) cover the tiles
                                // at X 1, 2 and 3 on row 4, the end column excluded.
                                for (int i = 0; i < verticles.Count; i += 2)
                                {
                                    int verticleStart = (int)verticles[i].node1.boardPosition.X;
                                    int verticleEnd = (int)verticles[i + 1].node1.boardPosition.X;
                                    int verticleFixed = (int)verticles[i].node1.boardPosition.Y;
                                    for (int v = verticleStart; v < verticleEnd; v++)
                                    {
                                        TerritoryTile tTile = board.getNode(new Vector2(v, verticleFixed)).territoryTile;
                                        // Unlocked tiles not owned by this creature are collected.
                                        // Taking one from another owner counts a HelperPunisher
                                        // entry, and the tile loses its energy and restarts its
                                        // animation.
                                        if (!tTile.locked && tTile.Owner != this)
                                        {
                                            if (tTile.Owner != null) { RoleAccList[(int)RoleTypes.Territory_HelperPunisher].Count++; }
                                            groupCollection.Add(tTile);
                                            tTile.energized = false;
                                            tTile.ResetAnimation();
                                        }
                                        // Ungrouped tiles change owner at once, locked ones too,
                                        // while grouped tiles are resolved afterwards through
                                        // getClaimedGroupTiles.
                                        if (tTile.territoryGroup == null)
                                        {
                                            if (!tTile.locked) { captureSomething = true; }
                                            tTile.Owner = this;
                                        }//then it's an individual and it can be set directly
                                        else
                                        {
                                            ownedGroupsToCheck.Add(tTile);
                                        }
                                    }//per tile along verticle
                                }//per verticle

                                foreach (Tile territGroup in board.getClaimedGroupTiles(ownedGroupsToCheck))
                                {
                                    TerritoryTile tTile = (TerritoryTile)(territGroup);
                                    if (!tTile.locked) { captureSomething = true; }
                                    tTile.Owner = this;
                                }

                                // The loop's nodes and edges become owned by this creature before
                                // the tags are cleared with a 2 s fade.
                                foreach (Vector2 point in taggedPoints)
                                {
                                    board.getNode(point).addOwner(tomCoreInfo);
                                }
                                foreach (Edge edge in taggedEdges)
                                {
                                    edge.addOwner(tomCoreInfo);
                                }
                                clearTags(2f);

                                // Re-energizing first strips energy from tiles of non-novice
                                // rivals, then re-energizes energy sources not owned by this
                                // creature, resetting every walked flag before each spread.
                                foreach (TerritoryTile tile in board.TerritoryTiles)
                                {
                                    if (tile.Owner != null && !tile.Owner.isNovice) { if (tile.Owner != this) { tile.energized = false; } }
                                }

                                foreach (TerritoryTile tile in board.energySourceTerritoryTiles)
                                {
                                    if (tile.Owner != this)
                                    {
                                        foreach (TerritoryTile resetTile in board.TerritoryTiles) { resetTile.walked = false; }
                                        tile.energize();
                                    }
                                }

                                // Then this creature's own tiles spread energy: a novice's tiles
                                // are energized outright, while others spread breadth-first from
                                // energized or source tiles.
                                foreach (TerritoryTile tile in board.TerritoryTiles)
                                {
                                    if (this.isNovice)
                                    {
                                        if (tile.Owner == this)
                                        {
                                            foreach (TerritoryTile resetTile in board.TerritoryTiles) { resetTile.walked = false; }
                                            tile.energized = true;
                                        }
                                    }
                                    else
                                    {
                                        if (tile.Owner == this)
                                        {
                                            if (tile.energized || tile.energySource)
                                            {
                                                foreach (TerritoryTile resetTile in board.TerritoryTiles) { resetTile.walked = false; }
                                                tile.energizeBreadthFirst();
                                            }
                                        }
                                    }
                                }
                                // Plays the energize cue if any newly collected tile is now
                                // energized, or energizing for this creature; otherwise plays the
                                // capture cue if anything unlocked was taken.
                                bool capturedAny = false;
                                foreach (TerritoryTile tile in groupCollection)
                                {
                                    if (tile.energized || (tile.energizing && tile.Owner == this)) { capturedAny = true; break; }
                                }
                                if (capturedAny) { GameAudio.PlaySFXCue(SFXtracks.EnergizeTerrority, _tomCoreInfo.playerIndex.ToString()); }
                                else if (captureSomething) { GameAudio.PlaySFXCue(SFXtracks.Capture, _tomCoreInfo.playerIndex.ToString()); }

                                taggedPoints.Clear();
                                taggedEdges.Clear();

                                //Summary...
                                board.updateTerritoryCount();
                                // Territory counts are refreshed just before the victory check
                                // reads them.
                                board.wormGame.checkVictoryCondition();
                                if (captureSomething)
                                {
                                    SetCurrentEmotion(EmotionEnum.Happy);
                                }
                            }//Done with new circle algorithm
                        }//Done here is the new algorithm
                    }//Done with territory specific circle code...

                    // A stop requested while stunned (delayStopGrind) takes effect only after this
                    // arrival's tagging.
                    if ( this.delayStopGrind )
                    {
                        stopGrinding();
                    }
                }
            }
        }

        public List<Edge> getSortedVerticleTaggedEdges()
        {
            // Collects the trail's vertical edges for pairing into row spans in arrivedAtPosition.
            List<Edge> edges = new List<Edge>();
            
            foreach (Edge edge in taggedEdges)
            {
                if (edge.isVerticle()) { edges.Add(edge); }
            }
            
            return quicksort(edges);
        }
        private List<Edge> quicksort(List<Edge> edgesToSort)
        {
            // Recursive quicksort on a middle pivot, ordered by node1 Y and then X. It removes the
            // pivot from the list it is given, so the argument is consumed. Positions (3, 1), (1,
            // 1), (2, 0) take (1, 1) as pivot and return (2, 0), (1, 1), (3, 1).
            if (edgesToSort.Count <= 1) { return edgesToSort; }

            List<Edge> left = new List<Edge>();
            List<Edge> right = new List<Edge>();
            List<Edge> newList = new List<Edge>();

            int pivotIndex = edgesToSort.Count / 2;
            Edge pivot = edgesToSort[pivotIndex];

            edgesToSort.RemoveAt(pivotIndex);
            foreach (Edge edge in edgesToSort)
            {
                if (edge.node1.boardPosition.Y < pivot.node1.boardPosition.Y) { left.Add(edge); }
                else if (edge.node1.boardPosition.Y == pivot.node1.boardPosition.Y && edge.node1.boardPosition.X < pivot.node1.boardPosition.X) { left.Add(edge); }
                else { right.Add(edge); }
            }

            newList.AddRange(quicksort(left));
            newList.Add(pivot);
            newList.AddRange(quicksort(right));
            return newList;
        }

        public virtual void startGrinding()
        {
            // Starting a grind also cancels any stop that was waiting for the next arrival.
            grinding = true;
            this.delayStopGrind = false;
        }

        public virtual void stopGrinding()
        {
            // Clears the whole trail with a 0.5 s fade, and in Puzzle also releases tile ownership
            // and drops the destination constraint. At rest, ProcessPostMove runs now; otherwise
            // it runs on arrival.
            grinding = false;
            this.delayStopGrind = false;
            clearTags( 0.5f );
            if (GlobalSettings.gameMode == GameMode.Puzzle)
            {
                foreach (PuzzleTile tile in selectedTiles) { tile.clearThisOwner(this); }
                selectedTiles.Clear();
                constrainedDestinations.Clear();
            }
            if (!this.isMoving()) { this.ProcessPostMove(); }
        }


        /// <summary>
        /// clear all tags 0 - taggedPoints.Count
        /// </summary>
        public void clearTags( float fadeTime )
        {
            // Clears every index, with the given fade time.
            clearTagsBefore( taggedPoints.Count, fadeTime );
        }

        /// <summary>
        /// clears all tags 0 - BUT NOT inclusive of clearIndex
        /// this means clear all tags from 0 - (clearIndex - 1)
        /// </summary>
        public void clearTagsBefore( int clearIndex, float fadeTime )
        {
            // Points [A, B, C, D] with clearIndex 2 untag A, B and edges 0 and 1, leaving [C, D].
            // When fewer edges than clearIndex exist, every edge is removed.
            for( int i = 0; i < clearIndex; i++ )
            {
                Node node = board.getNode( taggedPoints[i] );
                node.removeTag( tomCoreInfo, fadeTime );
                if( i < taggedEdges.Count )
                {
                    Edge edge = taggedEdges[i];
                    if( edge != null )
                    {
                        edge.removeTag( tomCoreInfo, fadeTime );
                    }
                }
            }
            if( clearIndex > 0 )
            {
                if( clearIndex <= taggedPoints.Count )
                    taggedPoints.RemoveRange( 0, clearIndex );
                if( clearIndex <= taggedEdges.Count )
                    taggedEdges.RemoveRange( 0, clearIndex );
                else
                    taggedEdges.Clear();
            }
        }

        public void clearTagsFrom( int clearIndex, float fadeTime )
        {
            // Removes entries from clearIndex to the end, walking backwards; a clearIndex past the
            // end removes nothing.
            for ( int i = taggedPoints.Count - 1; i >= clearIndex; i-- )
            {
                Node node = board.getNode( taggedPoints[i] );
                node.removeTag( tomCoreInfo, fadeTime );
                if ( i >= 0 && i < taggedEdges.Count )
                {
                    Edge edge = taggedEdges[i];
                    if ( edge != null )
                    {
                        edge.removeTag( tomCoreInfo, fadeTime );
                    }
                }
            }
            if ( clearIndex <= taggedPoints.Count - 1 ) { taggedPoints.RemoveRange( clearIndex, taggedPoints.Count - clearIndex ); }
            if ( clearIndex <= taggedEdges.Count - 1 ) { taggedEdges.RemoveRange( clearIndex, taggedEdges.Count - clearIndex ); }
        }

        public void clearTagsBeyond( int clearIndex, float fadeTime )
        {
            // Keeps indexes 0 through clearIndex. With 5 points and clearIndex 1, indexes 2 to 4
            // are untagged and RemoveRange(2, 3) drops them.
            for ( int i = taggedPoints.Count - 1; i > clearIndex; i-- )
            {
                Node node = board.getNode( taggedPoints[i] );
                node.removeTag( tomCoreInfo, fadeTime );
                if ( i > 0 && i < taggedEdges.Count )
                {
                    Edge edge = taggedEdges[i];
                    if ( edge != null )
                    {
                        edge.removeTag( tomCoreInfo, fadeTime );
                    }
                }
            }
            if ( clearIndex < taggedPoints.Count - 1 ) { taggedPoints.RemoveRange( clearIndex + 1, taggedPoints.Count - 1 - clearIndex ); }
            if ( clearIndex < taggedEdges.Count - 1 ) { taggedEdges.RemoveRange( clearIndex + 1, taggedEdges.Count - 1 - clearIndex ); }
        }

        public Vector2 getStartPosition()
        {
            return startPosition;
        }

        public void setStartPosition( Vector2 startPosition )
        {
            this.startPosition = startPosition;
            // The facing is re-derived, so a creature respawning at a new node faces according to
            // that node.
            SetFacingDirectionFromSafeNode(startPosition);
        }

        public bool dropPellet( bool force )
        {
            bool dropped = false;
            // Unforced drops happen only at rest; forced ones come from arrivedAtPosition. The
            // first disabled pellet is used, and no pellet drops while standing on a safe node.
            if( force || !Moving )
            {
				foreach( StickyPellet pellet in pellets )//check
				{
					if( !pellet.enabled && !getCurrentNode().isSafe() ) //if it isnt activated, and we are not on a gather tile
					{
						// The pellet is activated with the drones whose paths pass through the
						// current node.
						pellet.activate(board.getSearchersThatPass(board.getNode(BoardPosition)));
						drop = false;
						dropped = true;
                        if (GlobalSettings.gameMode == GameMode.Territory)
                        {
                            RoleAccList[(int)RoleTypes.Territory_Glitcher].Count++;
                        }
                        else
                        {
                            RoleAccList[(int)RoleTypes.Puzzle_Shocktrooper].Count++;
                        }
                        if (IsBoardCreature)
                        {
                            // The board-wide count later feeds other creatures' PacktoMan tally in
                            // CalculateRoleAwarded.
                            board.glitchesDropped++;
                        }
						//play sound effect
                        GameAudio.PlaySFX(SFXtracks.GlitchDrop);
						break;                    
					}
				}                
            }
            return dropped;
        }

        public void startDropping()
        {
            // Sets both the held flag and a one-shot request, so the next arrival drops even if
            // dropping is released first.
            dropping = true;
            drop = true;
        }

        public void stopDropping()
        {
            dropping = false;
        }

        public void trap( StickyPellet pellet, Color color )
        {
            // Trapping blocks movement until unTrap. trappedTimeLeft starts at trappedDurration /
            // 2, which is 1 s, and drives the glitch strength in Draw.
            trapped = true;
            trapper = pellet;
            trappedTimeLeft = trappedDurration / 2;
            trappedColor = color;
            
            GameAudio.PlaySFXCue(SFXtracks.GlitchTriggered, _tomCoreInfo.playerIndex.ToString());
        }

        public void unTrap()
        {
            trapped = false;
            trapper = null;
        }

        public void BeginEnergyAbsorb(Vector2 DronePosition, Vector2 DroneVelocity, float DroneScale)
        {
            // Each absorb adds one orbiting ball, and several can orbit at once.
            GameAudio.PlaySFX(SFXtracks.EnergySteal);

            OrbitingEnergyBall energyBall = new OrbitingEnergyBall(DroneScale);
            // Normalising the drone velocity keeps only its direction.
            DroneVelocity.Normalize();

            Vector2 droneVectorDir = DroneVelocity;
            droneVectorDir.Normalize();

            // While moving horizontally past a vertical drone, moving right gives +1 and left -1.
            // Otherwise, past a horizontal drone, Y < 0 gives +1 and any other Y -1. Other moving
            // combinations use +1, and at rest the constructor's +1 stays.
            if (moving)
            {
                if (currentMoveVector.X != 0)
                {
                    if (droneVectorDir.X == 0)
                    {
                        if (currentMoveVector.X > 0) { energyBall.energyOrbitDirectionFactor = 1; }
                        else { energyBall.energyOrbitDirectionFactor = -1; }
                    }
                    else
                    {
                        energyBall.energyOrbitDirectionFactor = 1;
                    }
                }
                else if (droneVectorDir.Y == 0)
                {
                    if (currentMoveVector.Y < 0) { energyBall.energyOrbitDirectionFactor = 1; }
                    else { energyBall.energyOrbitDirectionFactor = -1; }
                }
                else
                {
                    energyBall.energyOrbitDirectionFactor = 1;
                }
            }
            
            // A vertical drone above starts the ball at 180 degrees, above the center, and
            // reverses the sense; one below starts at 0. For horizontal drones the start is 90
            // degrees when the creature moves with Y > 0 and 270 otherwise, and a drone to the
            // left reverses the sense.
            if (DroneVelocity.X != 0)
            {
                if (DronePosition.X < this.ScreenPosition.X)
                {
                    energyBall.energyOrbitDirectionFactor *= -1;
                    if (currentMoveVector.Y > 0) { energyBall.energyOrbitAngle = MathHelper.ToRadians(90); }
                    else { energyBall.energyOrbitAngle = MathHelper.ToRadians(270); }
                }
                else
                {
                    if (currentMoveVector.Y > 0) { energyBall.energyOrbitAngle = MathHelper.ToRadians(90); }
                    else { energyBall.energyOrbitAngle = MathHelper.ToRadians(270); }
                }
            }
            else if (DroneVelocity.Y != 0)
            {
                if (DronePosition.Y < this.ScreenPosition.Y)
                {
                    energyBall.energyOrbitDirectionFactor *= -1;
                    energyBall.energyOrbitAngle = MathHelper.ToRadians(180);
                }
                else
                {
                    energyBall.energyOrbitAngle = MathHelper.ToRadians(0);
                }
            }
            
            // Each ball orbits for 0.5 s at the full radius of 100 × boardScale px before
            // decaying.
            energyBall.orbitDecayTimer = energyOrbitTimeTilDecay;
            energyBall.energyOrbitCurrentRadius = this.energyOrbitRadiusBase * GlobalSettings.boardScale;
            orbitingEnergyBallList.Add(energyBall);

            // The orbit achievements are checked only while one is still unearned, and only in
            // areas three to six. Having 2, 3 or 4 balls orbiting at once earns the matching
            // achievement.
            if (!AchievementManagement.HasEarnedAchievement(AchievementManagement.AchievementTypeEnum.OrbitingEnergy2) ||
                !AchievementManagement.HasEarnedAchievement(AchievementManagement.AchievementTypeEnum.OrbitingEnergy3) ||
                !AchievementManagement.HasEarnedAchievement(AchievementManagement.AchievementTypeEnum.OrbitingEnergy4))
            {
                Area? currArea = AreaMapData.GetInstance().activatedNode?.nodeArea;
                if (currArea == Area.AreaThree || currArea == Area.AreaFour || currArea == Area.AreaFive || currArea == Area.AreaSix)
                {
                    if (orbitingEnergyBallList.Count >= 4)
                        AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.OrbitingEnergy4);
                    if (orbitingEnergyBallList.Count >= 3)
                        AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.OrbitingEnergy3);
                    if (orbitingEnergyBallList.Count >= 2)
                        AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.OrbitingEnergy2);
                }
            }
        }

        /// <summary>
        /// Called when an orbiting energy ball reaches the creature: credits the energy,
        /// removes the ball and plays the hit animation.
        /// </summary>
        private void EndEnergyAbsorb(OrbitingEnergyBall energyBall)
        {
            GameAudio.PlaySFX(SFXtracks.EnergyAbsorb);
            // The energy credit uses the chain before IncrementEnergyChain runs: with energyChain
            // 2 the bar gains 30 + 3 × 2 = 36, and the message that follows reports the new chain
            // value.
            if (IsBoardCreature) { board.energyPelletsStolen++; }
            //Increment for energy, score, and notification
            board.CurrentEnergyBarAmount += 30f + (3 * board.energyChain);
            RoleAccList[(int)RoleTypes.Puzzle_Speedster].Count++;
            board.IncrementEnergyChain();
            if (board.energyChain == 1)
                InteractionMessage(MessageTypeEnum.EnergyStolen);
            else if (board.energyChain > 1)
            {
                InteractionMessage(MessageTypeEnum.EnergyStolenChained, board.energyChain);
            }

            // Removal relies on struct equality (see Update). The pellet-hit animation then plays,
            // and its end callback, RespawnAnimationDone, also sets enabled.
            orbitingEnergyBallList.Remove(energyBall);
            isShowingEnergyOrbHitAnimation = true;
            pelletHitAnimationColor = this.segmentColor;
            pelletHitAnimSprite.PlayOnce(RespawnAnimationDone);
            board.wormGame.StartHudEnergize(this.tomCoreInfo.playerColor);
        }
        #endregion

        #region Methods

        public Node getCurrentNode()
        {
            // Looks up the node at BoardPosition; dropPellet and the collision loop test its
            // isSafe flag.
            return board.getNode( BoardPosition );
        }

        public float getCollisionRadius()
        {
			// Half the average of the body texture's sides, scaled. A 100×80 body gives (180 / 2)
			// / 2 = 45, times segmentScale 0.78 ≈ 35. The sum is halved with integer division, so
			// an odd sum loses 0.5.
			float currentHitbox = (bodyLayerTexture.Width + bodyLayerTexture.Height) / 2;
            return (currentHitbox / 2) * segmentScale;
        }

        //Event executed when the game is paused, kills the spatial relationships
        public void Kill()
        {
            // Pausing stops every sound, ends any grind and, in Territory, disables each bomb.
            GameAudio.StopAllSFX();
            if( grinding ) { stopGrinding(); }

			if (GlobalSettings.gameMode == GameMode.Territory)
			{
				if( pellets != null  )
				{
					foreach (StickyBomb pellet in pellets)
					{
						pellet.enabled = false;
					}                
				}
			}

		}

        public bool isTrapped(){ return trapped; }

        internal bool HasAFreePellet()
        {
			try
			{
            // True when any pellet is disabled, which means dropPellet has one to use.
            if( pellets != null )
            {
                foreach( StickyPellet pellet in pellets )
                {
                    if( !pellet.enabled ) { return true; }
                }
            }

            return false;
			}
			catch(Exception e){ throw; }
        }        

        public void EnteredPostActivity(object Sender, EventArgs eArgs)
        {
            // Role scoring runs when the elimination game raises its post event.
            CalculateRoleAwarded();
        }

        //This event is used for when they gain extra chances
        public void FireRespawnAnimation( bool UseSegmentPosition, float respawnAnimationDurration, double playDelay )
        {
            FireRespawnAnimation(UseSegmentPosition, respawnAnimationDurration, playDelay, true);
        }
                
        public void FireRespawnAnimation(bool UseSegmentPosition, float respawnAnimationDurration, double playDelay, bool AllowSecondaryRespawnSounds)
        {
            if ( !UseSegmentPosition ) { frameTimerStep = 0.0333333; }//Long way so the main board tom, moves down the track....
            else { frameTimerStep = 0.01; }
            frameTimerStep = 0.01;
            frameTimer = frameTimerStep;
            // Shows the respawn animation for the given duration. Key frames drive
            // RespawnAnimationKeyFrameHit and the end calls RespawnAnimationDone; a delayed start
            // plays the sound through the FireRespawnSound callback instead of now.
            isShowingRespawnAnimation = true;
            respawnAnimSprite.animDuration = respawnAnimationDurration;
            respawnAnimSprite.PlayOnce(RespawnAnimationDone, null, RespawnAnimationKeyFrameHit, FireRespawnSound, 0, playDelay);
            if(playDelay == 0) { FireRespawnSound(AllowSecondaryRespawnSounds); }
            respawnAnimationColor = this.segmentColor;

			// With UseSegmentPosition, the animation anchors at the current spot instead of the
			// last slide's goal, and key frame 1 leaves the creature where it is.
			if (UseSegmentPosition) { this.moveGoalScreenPosition = this.screenPosition; }
        }

        private void FireRespawnSound() { FireRespawnSound(false); }

        private void FireRespawnSound(bool AllowSecondaryRespawnSounds)
        {
            Random rand = new Random();
            // With secondary sounds allowed, half the time one of three grumbles is chained 0.5 s
            // after the respawn sound. The callback overload passes false and plays only the
            // respawn sound.
            if (!GlobalSettings.onMainMenu || GlobalSettings.enableEmotionSoundsOnMainMenu)
            {
                SFXtracks repspawnSFX = SFXtracks.PlayerRespawn;

                if (AllowSecondaryRespawnSounds)
                {
                    int val = rand.Next(0, 2);
                    if (val == 0)
                    {
                        int grumbleSFX = rand.Next(0, 3);
                        SFXtracks GrumbleSound = SFXtracks.None;
                        switch (grumbleSFX)
                        {
                            case 0: GrumbleSound = SFXtracks.RespawnGrumble1; break;
                            case 1: GrumbleSound = SFXtracks.RespawnGrumble2; break;
                            case 2: GrumbleSound = SFXtracks.RespawnGrumble3; break;
                        }
                        GameAudio.PlayChainedSFXs(new List<SFXtracks> { repspawnSFX, GrumbleSound }, 0.5f, "0");
                    }//Play a grumble after the respawn...
                    else { GameAudio.PlaySFX(repspawnSFX); }
                }
                else 
                { 
                    GameAudio.PlaySFX(repspawnSFX); 
                }
            }
        }

        public void RespawnAnimationDone() 
        { 
            // Shared end callback for the respawn and pellet-hit animations; either way it clears
            // both flags and re-enables the creature.
            isShowingRespawnAnimation = false; 
            isShowingEnergyOrbHitAnimation = false;
            enabled = true;
            this.fadingCreatureBackIn = false;
        }
        public void RespawnAnimationKeyFrameHit(int KeyFrameIndex, float animationScale) 
        { 
            // Key frame 0 pulls the color 75% toward white and premultiplies alpha, so an R of 50
            // becomes 50 + 0.75 × 205 = 203.75, stored as 203. Key frame 1 switches to white,
            // shows the body again and moves the creature to the slide goal.
            switch( KeyFrameIndex )
            {
                case 0:
                    respawnAnimationColor.R = (byte)MathHelper.Lerp((float)respawnAnimationColor.R, (float)255, 0.75f);
                    respawnAnimationColor.G = (byte)MathHelper.Lerp((float)respawnAnimationColor.G, (float)255, 0.75f);
                    respawnAnimationColor.B = (byte)MathHelper.Lerp((float)respawnAnimationColor.B, (float)255, 0.75f);
                    respawnAnimationColor = CommonGraphicRoutines.PreMultiplyAlpha(respawnAnimationColor);
                    break;
                case 1:
                    respawnAnimationColor = Color.White;
                    this.fadingCreatureBackIn = true;
                    screenPosition = this.moveGoalScreenPosition;
                    break;
            }
        }
        public void BarrierPullBackAnimationDone() { isShowingPullbackAnimation = false; }

        public void disable(){ enabled = false; }

        public bool isEnabled(){ return enabled; }

        public bool IsBlended()
        {
            // Reports only the invincible flag.
            if( invincible ){ return true; }
            return false;
        }

        public void Highlight()
        {
            // Sets black as the tint. On a board creature in Puzzle, or in a Territory elimination
            // game, the next Update overwrites segmentColor again.
            highlighted = true;
            segmentColor = Color.Black;
        }

                       
        
        private void updateScreenPositionInstant()
        {
            // Setting the counter to a full step after the reset means that, with delay 0 and
            // outside a grind, the next Update's fraction reaches 1 and the creature arrives at
            // once.
            updateScreenPosition(0, true);
            moveTimeCounter = moveTime;
        }
        
        private void updateScreenPosition( bool SetAsMoving )
        {
            updateScreenPosition( 0, SetAsMoving );
        }
        
        private void updateScreenPosition( float delay )
        {
            updateScreenPosition( delay, true );
        }

        private void updateScreenPosition( float delay, bool SetAsMoving )
        {
            // These overloads fill in delay 0, moving true, unit factors and zero vectors.
            updateScreenPosition( delay, SetAsMoving, 1f, 1f, Vector2.Zero, Vector2.Zero );
        }

        public void updateScreenPosition( float delay, bool SetAsMoving, float MoveSpeedFactor, float MoveBandFactor,
			Vector2 addVec, Vector2 MoveFactorVector )
		{
            // Starts a slide from the current screen position. Board creatures recompute the goal
            // from their node, menu creatures keep the existing goal, and both pass through
            // ScreenSafe.
            moveSpeedFactor = MoveSpeedFactor;

            currentMoveVector = addVec;

			moveDelay = delay;
			moveStartScreenPosition = screenPosition;
			if(IsBoardCreature)
			{ moveGoalScreenPosition = board.getNode( BoardPosition ).screenPositionC; }

			moveGoalScreenPosition = ScreenSafe.MakeScreenSafe( moveGoalScreenPosition );

			moveBandFactor = MoveBandFactor;

			moving = SetAsMoving;
			// The distance is measured from the pre-slide screen position and is scaled later for
			// pullbacks.
			moveDistanceTotal = moveGoalScreenPosition - screenPosition;

            // Every move waits the post-arrival delay again.
            moveDelayPostCounter = moveDelayPost;

            #region Do Eye Stuff
            
            // The gaze jumps toward horizontal motion unless a drone is being tracked. X < 0 looks
            // left; anything else, vertical moves included, looks right.
            eyeIrisCurrentLookOffset = Vector2.Zero;
            eyePupilCurrentLookOffset = Vector2.Zero;
            
            if ( currentEyeMovementType != EyeMovementTypeEnum.LookAtTrack )
            {
                if ( addVec.X < 0 )
                {
                    eyeIrisCurrentLookOffset.X = eyeIrisLookLeftMaxOffset.X;
                    eyePupilCurrentLookOffset.X = eyePupilLookLeftMaxOffset.X;
                }
                else
                {
                    eyeIrisCurrentLookOffset.X = eyeIrisLookRightMaxOffset.X;
                    eyePupilCurrentLookOffset.X = eyePupilLookRightMaxOffset.X;
                }
            }

            #endregion

            #region Testing For Barrier hit detection
            
			// A non-zero MoveFactorVector turns the slide into a barrier pullback. Its first
			// non-zero axis scales the whole distance, the starting step is a tenth of that axis's
			// shortened distance, and the goal moves to match: 80 px left becomes -60 px, with a
			// starting step of -6 px per frame.
			if( MoveFactorVector != Vector2.Zero )
			{
				float bouncingForce = 0;

                barrierMoveDirection = addVec;
                barrierMoveDirection.X = Math.Abs(barrierMoveDirection.X);
                barrierMoveDirection.Y = Math.Abs(barrierMoveDirection.Y);

                moveBandStartingVelocity = Vector2.Zero;

					if (MoveFactorVector.X != 0) 
					{ 
					    moveDistanceTotal *= MoveFactorVector.X;
                        moveBandStartingVelocity.X = this.barrierStartingVelocity;
                        bouncingForce = moveDistanceTotal.X;
					}
					else if (MoveFactorVector.Y != 0) 
					{ 
                        moveDistanceTotal *= MoveFactorVector.Y;
                        moveBandStartingVelocity.Y = this.barrierStartingVelocity;
                        bouncingForce = moveDistanceTotal.Y;
					}

                barrierStartingVelocity = bouncingForce / 100 * 10;

				moveGoalScreenPosition = this.screenPosition + moveDistanceTotal;

                transitionTime = 0;

				moveTillEndOfBand = true;		
				
                GameAudio.PlaySFXCue(SFXtracks.BarrierPullback, _tomCoreInfo.playerIndex.ToString());
			}
			else{ moveTillEndOfBand = false; }
            #endregion

			// The slide clock restarts on every call.
			moveTimeCounter = 0;
		}
        #endregion
    }
}
