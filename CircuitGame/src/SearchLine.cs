/*
 * SearchLine drives one enemy drone on the board. It moves the drone between screen bounds taken
 * from the board's edge nodes and bounces it off them, and each frame it checks local worms either
 * for a lethal hit or for energy absorption. LGC must run once before any instance is used,
 * because setVariant, destroy and FireRespawnAnimation index the static per-variant texture and
 * colour tables that LGC fills. The usual order is construct, setVariant, Initialize, then Update
 * and Draw each frame. destroy disables the drone and starts respawnTimer; its callback respawn
 * raises the speed and reinitialises the drone disabled, and the end of the respawn animation
 * re-enables it.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using QuabeTo;
using CircuitGame.HelperRoutines;
using CircuitGame.GameStateData;
using BackgroundAssetLoader = CircuitGame.HelperRoutines.CommonFileRoutines.BackgroundAssetLoader;
using GL = Microsoft.Xna.Framework.Graphics.GraphicsDevice;

namespace CircuitGame
{
    /// <summary>
    /// One enemy drone. Board access, the texture, the colours, the enabled flag and origin are
    /// inherited from Searcher and are used throughout.
    /// </summary>
    public class SearchLine : Searcher
    {
        /// <summary>
        /// Stays -1 until the constructor assigns it. Its string form keys the drone's looping
        /// audio cues, so trap and destroy start and stop the same cue instance.
        /// </summary>
        private int _ID = -1;
        public int ID
        {
            get { return _ID; }
            private set { _ID = value; }
        }
        /// <summary>
        /// Effective draw and hit-box scale: the constructor sets it to board.relativeScale *
        /// requested scale * 0.4.
        /// </summary>
        public float scale;
        /// <summary>
        /// Set by bounceOccured and never cleared in this class.
        /// </summary>
        public bool bounce;

        private SpiderVariantEnum _variant;
        /// <summary>
        /// Setting the variant also rebuilds walkAnimation from that variant's walk sheet, using
        /// 115x133 frames. A variant without a case keeps the previous animation.
        /// </summary>
        public SpiderVariantEnum variant
        {
            get { return _variant; }
            set
            {
                _variant = value;

                // Frame time is inversely proportional to the current speed. For example, speed
                // 100 gives 2.5 and speed 250 gives 1. The speed setter recomputes the same value
                // later.
                float animTime = 250f / speed;
                switch (value)
                {
                    case SpiderVariantEnum.normal:
                        walkAnimation =
                            new AnimSprite(BackgroundAssetLoader.GetTexture("characters/Enemy/drone_walk_ss"), 115, 133,
                                animTime);
                        break;
                    case SpiderVariantEnum.chasing:
                        walkAnimation =
                            new AnimSprite(BackgroundAssetLoader.GetTexture("characters/Enemy/chasing_walk_ss"), 115, 133,
                                animTime);
                        break;
                    case SpiderVariantEnum.source:
                        walkAnimation =
                            new AnimSprite(BackgroundAssetLoader.GetTexture("characters/Enemy/source_walk_ss"), 115, 133,
                                animTime);
                        break;
                    case SpiderVariantEnum.indestructable:
                        walkAnimation =
                            new AnimSprite(BackgroundAssetLoader.GetTexture("characters/Enemy/indestructible_walk_ss"),
                                115, 133, animTime);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// boardPosition is not read or written anywhere in this class.
        /// </summary>
        public Vector2 boardPosition;
        /// <summary>
        /// Initialize uses this board cell to pick the starting direction from the board edge it
        /// lies on.
        /// </summary>
        public Vector2 startBoardPosition;
        /// <summary>
        /// Shared by all drones; LGC loads it once, and its centre is stored in particleOrigin.
        /// </summary>
        public static Texture2D energyParticleTexture;
        /// <summary>
        /// Guards the orbiting-particle list so that repeated Initialize calls, including those
        /// after each respawn, do not add the particles again.
        /// </summary>
        private bool energyParticlesInitialized = false;
        /// <summary>
        /// Orbiting energy particles used only when usingBumper is false. Update removes them from
        /// the end of the list.
        /// </summary>
        public List<EnergyParticle> energyParticles = new List<EnergyParticle>();

        public Vector2 screenPosition;
        /// <summary>
        /// The position the drone returns to on every Initialize. Nothing in this class changes it
        /// from Vector2.Zero.
        /// </summary>
        protected Vector2 startscreenPosition = Vector2.Zero;
        protected Vector2 endscreenPosition = Vector2.Zero;

        /// <summary>
        /// Half the texture width, recomputed on each Initialize.
        /// </summary>
        private float radius;

        /// <summary>
        /// Pixels per second. UpdatePosition flips each component's sign when the drone reaches a
        /// bound.
        /// </summary>
        public Vector2 velocity;

        private float _speed;

        /// <summary>
        /// Changing speed also rescales walkAnimation's frame duration to 250 / speed, so the walk
        /// cycle keeps pace with the movement. When no animation exists yet, only the value is
        /// stored.
        /// </summary>
        public float speed
        {
            set
            {
                this._speed = value;
                //speed the animation acc to speed
                if (walkAnimation != null)
                {
                    float timePerFrame = 250 / value;
                    walkAnimation.animDuration = timePerFrame;
                }
            }
            get { return this._speed; }
        }

        /// <summary>
        /// Top-left screenPosition plus half the texture size. It is recomputed after every move
        /// and broadcast to the worms.
        /// </summary>
        public Vector2 centerPosition;
        protected Color transparencyColor;
        protected GraphicsDevice graphics;
        /// <summary>
        /// The same worm list the caller passes in. This class only iterates it for proximity
        /// broadcasts and collision checks.
        /// </summary>
        protected List<Tom> worms;
        /// <summary>
        /// Static per-variant textures and tint colours, shared by all drones and filled once by
        /// LGC. A variant missing from them makes setVariant, destroy or FireRespawnAnimation
        /// throw.
        /// </summary>
        private static Dictionary<SpiderVariantEnum, Texture2D> EnemyTextures = new Dictionary<SpiderVariantEnum, Texture2D>();
        private static Dictionary<SpiderVariantEnum, Color> EnemyColors = new Dictionary<SpiderVariantEnum, Color>();

        /// <summary>
        /// Lists the texture paths that LGC, the variant setter and LoadRespawnAnimationFrames
        /// fetch from BackgroundAssetLoader, plus two more. A new texture requested by this class
        /// should be added here too.
        /// </summary>
        public static List<string> GetAssetNameList()
        {
            List<string> strAssetList = new List<string>();

            strAssetList.Add("characters/Enemy/enemy_basic");
            strAssetList.Add("characters/Enemy/enemy_chasing");
            strAssetList.Add("characters/Enemy/enemy_source");
            strAssetList.Add("characters/Enemy/enemy_indestructable");
            strAssetList.Add("characters/energy_ball");
            strAssetList.Add("Characters/Enemy/drone_spawnA_ss");
            strAssetList.Add("Characters/Enemy/drone_spawnB_ss");
            
            strAssetList.Add("characters/Enemy/drone_walk_ss");
            strAssetList.Add("characters/Enemy/chasing_walk_ss");
            strAssetList.Add("characters/Enemy/source_walk_ss");
            strAssetList.Add("characters/Enemy/indestructible_walk_ss");
            strAssetList.Add("territory_spider");
            strAssetList.Add("territory_spider_eye");

            return strAssetList;
        }

        /// <summary>
        /// One-time static setup. It is safe to call repeatedly, because the tables fill only while
        /// empty and the particle texture loads only while null; EnergyBumper.LGC runs on every
        /// call.
        /// </summary>
        public static void LGC(Microsoft.Xna.Framework.Content.ContentManager content, GraphicsDevice graphics)
        {
            // The Count check keeps a second call from throwing on duplicate keys in
            // Dictionary.Add.
            if (EnemyTextures.Count == 0)
            {
                EnemyTextures.Add(SpiderVariantEnum.normal, BackgroundAssetLoader.GetTexture("characters/Enemy/enemy_basic"));
                EnemyTextures.Add(SpiderVariantEnum.chasing, BackgroundAssetLoader.GetTexture("characters/Enemy/enemy_chasing"));
                EnemyTextures.Add(SpiderVariantEnum.source, BackgroundAssetLoader.GetTexture("characters/Enemy/enemy_source"));
                EnemyTextures.Add(SpiderVariantEnum.indestructable, BackgroundAssetLoader.GetTexture("characters/Enemy/enemy_indestructable"));

                EnemyColors.Add(SpiderVariantEnum.normal, Color.Yellow);
                EnemyColors.Add(SpiderVariantEnum.chasing, Color.Cyan);
                EnemyColors.Add(SpiderVariantEnum.source, Color.GreenYellow);
                EnemyColors.Add(SpiderVariantEnum.indestructable, Color.OrangeRed);
            }

            if (energyParticleTexture == null)
            {
                energyParticleTexture = BackgroundAssetLoader.GetTexture("characters/energy_ball");
                // Integer division rounds odd sizes down, so a 33x33 texture gets origin (16,16).
                particleOrigin = new Vector2(energyParticleTexture.Width / 2, energyParticleTexture.Height / 2);
            }

            EnergyBumper.LGC(content, graphics);
        }

        /// <summary>
        /// Energy count from the constructor. A value of zero means neither orbiting particles nor
        /// bumper pellets are set up in Initialize.
        /// </summary>
        protected int numEnergyParticles;

        private static Vector2 _particleOrigin = Vector2.Zero;
        public static Vector2 particleOrigin
        {
            get { return SearchLine._particleOrigin; }
            set { SearchLine._particleOrigin = value; }
        }

        /// <summary>
        /// When true, Initialize and each bounce recompute orientationAngle from the velocity.
        /// </summary>
        protected bool hasOrientation = true;
        public float orientationAngle;
        /// <summary>
        /// The reference direction for angle 0, pointing down the screen (+Y). reOrient measures
        /// the velocity against it.
        /// </summary>
        public Vector2 orientationDefault = new Vector2(0, 1);
        public EnergyBumper energyBumper;
        /// <summary>
        /// Selects between the EnergyBumper path and the orbiting EnergyParticle path in
        /// Initialize, Update and Search.
        /// </summary>
        public bool usingBumper = true;

        /// <summary>
        /// segmentInvincibleTime is not read anywhere in this class.
        /// </summary>
        protected float segmentInvincibleTime = 2.0f;

        public AnimSprite walkAnimation;

        /// <summary>
        /// Respawn animation built by LoadRespawnAnimationFrames, advanced in Update while
        /// isShowingRespawnAnimation is set, and drawn by Draw.
        /// </summary>
        protected AnimSprite respawnAnimSprite;
        /// <summary>
        /// True from FireRespawnAnimation until RespawnAnimationDone. While it is true, Draw
        /// renders the respawn frames.
        /// </summary>
        public bool isShowingRespawnAnimation = false;
        /// <summary>
        /// Set at the second respawn key frame and cleared when the animation finishes.
        /// </summary>
        protected bool fadingCreatureBackIn = false;
        protected int respawnAnimationFrame = 0;
        protected int respawnAnimationFrameCount = 30;
        protected int respawnAnimationCreatureShownFrame;
        protected Dictionary<int, Texture2D> respawnAnimationFrameDict;
        protected int respawnAnimationBloomStartFrame = 21;
        protected int respawnAnimationBloomEndFrame = 22;
        protected Color respawnAnimationColor = Color.White;
        /// <summary>
        /// frameTimer and frameTimerStep are reset by FireRespawnAnimation to 1/30 and are not read
        /// otherwise in this class.
        /// </summary>
        protected double frameTimer = 1.0;
        protected double frameTimerStep = (1.0 / 3.0);
        /// <summary>
        /// Shared singleton that receives the crash effect in destroy.
        /// </summary>
        protected ParticleEffectManager particleEffectManager = ParticleEffectManager.GetInstance();


        /// <summary>
        /// Needs a board whose nodes exist at the edge coordinates used below, because the movement
        /// bounds are read from them. Speed is assigned last among the fields, after the energy
        /// bumper exists.
        /// </summary>
        public SearchLine(Board gameBoard, List<Tom> worms, Vector2 startBoardPos, float speed, float scale, int numEnergy, int ID)
        {
            this.board = gameBoard;
            this.worms = worms;
            // The 0.4 factor applies only to the field. The parameter is rescaled separately on
            // the next lines and affects nothing stored.
            this.scale = this.board.relativeScale * scale * 0.4f;
            this.ID = ID;

            globalSettings = GlobalSettings.GetInstance();
            transparencyColor = new Color(255, 255, 255, 255);
            scale = scale * this.board.relativeScale;

            // After a destroy, respawn runs 20 seconds later, or 5 seconds for the source variant
            // (see setVariant). The timer only advances in Update's disabled branch.
            respawnTimer = new Timer(20f, this.respawn);
            // Calls startMoving after 2 seconds, which clears starting. UpdatePosition only ticks
            // this timer while starting is true.
            startTimer = new Timer(2.0f, this.startMoving);
            // One flag per worm, indexed by creatureNum, so creatureNum must stay in the range 0
            // to 3.
            withinEnergyAbsorbRadius = new bool[4];

            Vector2 minScreenPosition = Vector2.Zero;
            Vector2 maxScreenPosition = Vector2.Zero;

            // Bounds come from node centres one cell in from each edge. On a 10x8 board, max X is
            // node (9,6)'s X and max Y is node (8,7)'s Y.
            minScreenPosition.X = this.board.getNode(new Vector2(0, 1)).screenPositionC.X;
            minScreenPosition.Y = this.board.getNode(new Vector2(1, 0)).screenPositionC.Y;

            maxScreenPosition.X = this.board.getNode(new Vector2(this.board.boardDimension.X - 1, this.board.boardDimension.Y - 2)).screenPositionC.X;
            maxScreenPosition.Y = this.board.getNode(new Vector2(this.board.boardDimension.X - 2, this.board.boardDimension.Y - 1)).screenPositionC.Y;

            // Both bounds are passed through ScreenSafe before use, and UpdatePosition clamps
            // screenPosition to them.
            this.minScreenPosition = ScreenSafe.MakeScreenSafe(minScreenPosition);
            this.maxScreenPosition = ScreenSafe.MakeScreenSafe(maxScreenPosition);

            //get the boardPosition for spawning

            this.startBoardPosition = startBoardPos;
            this.numEnergyParticles = numEnergy;

            // The bumper is created before speed is set and before any Initialize, because
            // reOrient and Initialize read energyBumper.
            energyBumper = new EnergyBumper(this);
            
            this.speed = speed;

            // Builds the respawn sprite now so that FireRespawnAnimation can be called any time
            // after construction.
            LoadRespawnAnimationFrames();
        }

        /// <summary>
        /// Same as Initialize(true): the drone starts enabled.
        /// </summary>
        public virtual void Initialize()
        {
            Initialize(true);
        }

        /// <summary>
        /// Resets position, colour, bounce count, direction and trap state. It reads the texture
        /// size, so a texture must already be assigned, normally through setVariant. respawn calls
        /// it with false, and RespawnAnimationDone calls it with true.
        /// </summary>
        public virtual void Initialize(bool StartEnabled)
        {
            screenPosition = startscreenPosition;

            centerPosition.X = screenPosition.X + (texture.Width / 2);
            centerPosition.Y = screenPosition.Y + (texture.Height / 2);
            radius = texture.Width / 2;

            color = startColor;

            bounceCount = 0;

            // The direction points inward from the edge that holds the start cell. The left column
            // moves right and the top row moves down. On a corner, the column checks come first,
            // so (0,0) moves right.
            if (startBoardPosition.X == 0)
            {
                velocity = new Vector2(speed, 0);
            }
            else if (startBoardPosition.X == this.board.boardDimension.X - 1)
            {

                velocity = new Vector2(-speed, 0);
            }
            else if (startBoardPosition.Y == 0)
            {
                velocity = new Vector2(0, speed);
            }
            else if (startBoardPosition.Y == this.board.boardDimension.Y - 1)
            {
                //bottom side of the game board
                velocity = new Vector2(0, -speed);

            }
            else
            {
                // A start cell on no edge leaves the drone stationary.
                velocity = new Vector2(0, 0);
            }

            // Forgets which worms were inside the absorb radius, so a leftover flag cannot grant a
            // particle after the reset.
            for (int i = 0; i < withinEnergyAbsorbRadius.Length; i++)
            {
                withinEnergyAbsorbRadius[i] = false;
            }
            // Non-bumper path: create the orbiting particles once per drone lifetime.
            if (usingBumper == false)
            {
                #region init energy orbs
                if (numEnergyParticles > 0 && energyParticlesInitialized == false)
                {
                    // orbitTime is computed but not passed on.
                    float orbitTime = (1f / numEnergyParticles) * 2;
                    for (int i = 0; i < numEnergyParticles; i++)
                    {
                        Color particleColor = Color.SkyBlue;
                        // Each particle is fainter than the one before. With three particles the
                        // alpha is 255, 127 and 85, premultiplied into the colour.
                        particleColor.A = (byte)(255 / (i + 1));
                        particleColor = CommonGraphicRoutines.PreMultiplyAlpha(particleColor);

                        // Per-index arguments. For i=0 they are 0, 8, 0.35 and 5; for i=1 with
                        // three particles they are 3, 7, 0.7 and 6.
                        energyParticles.Add(
                            new EnergyParticle(
                                i * numEnergyParticles,
                                this,
                                8 - i,
                                (i * .35f) + .35f,
                                (i + 5),
                                particleColor
                            )
                        );
                    }
                    energyParticlesInitialized = true;
                }
            }
#endregion
            else
            {
                #region init energy bumper pelets
                // Pellets are set up only if the drone carries energy and the global energy-steal
                // flag is on. They get the field scale, not the constructor argument.
                if (numEnergyParticles > 0 && globalSettings.inventedEnergySteal)
                {
                    this.energyBumper.Initialize(scale);
                }
            }
            #endregion

            #region untrap?
            // Every reinitialisation clears the trap and resumes the walk animation.
            unTrap();
            #endregion 

            if (hasOrientation)
            {
                reOrient();
            }

            // The last step, so that everything above is in place before Update treats the drone
            // as active.
            enabled = StartEnabled;
        }

        /// <summary>
        /// The two sprite sheets feed one animation of 179x254 frames, the same size Draw centres
        /// on. RespawnAnimationKeyFrameHit handles key-frame indices 0 and 1.
        /// </summary>
        protected void LoadRespawnAnimationFrames()
        {
            int specialIndex = 114;
            int frameFrozenFrame = 115;

            ScreenManager scrManagerInstance = ScreenManager.GetInstance();
            respawnAnimSprite =
                new AnimSprite(
                    BackgroundAssetLoader.GetTexture("Characters/Enemy/drone_spawnA_ss"),
                    BackgroundAssetLoader.GetTexture("Characters/Enemy/drone_spawnB_ss"),
                    81, 179, 254,
                    4.5f,
                    new List<int> { frameFrozenFrame, specialIndex });
        }

        
        /// <summary>
        /// Walks from the last particle to the first. It returns true for an empty list, so a drone
        /// with no orbiting particles counts as fully drained.
        /// </summary>
        private bool allEnergyObtained()
        {
            for (int i = 1; i <= energyParticles.Count; i++)
            {
                if (energyParticles[energyParticles.Count - i].obtained == false)
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Stops the drone. UpdatePosition and Search both skip a trapped drone. Update only counts
        /// trappedTimeLeft down to zero; the trapped flag itself is cleared by unTrap or by the
        /// next Initialize.
        /// </summary>
        public void trap(Color color)
        {
            this.trapped = true;
            this.trappedTimeLeft = GlobalSettings.stickyDuration;
            this.glitchColor = color;

            // Clears each pellet's absorption state, so absorption in progress when the drone got
            // stuck is dropped.
            foreach (EnergyBumperParticle particle in energyBumper.particles)
            {
                particle.clearAbsorbtionState();
            }

            // Both cues are keyed by ID, which lets destroy stop the looping stuck-beats cue for
            // this drone alone.
            GameAudio.PlaySFXCue(SFXtracks.GlitchTriggered, this.ID.ToString());
            GameAudio.PlaySFXCue(SFXtracks.DroneStuckBeats, this.ID.ToString());

            if (walkAnimation != null)
            {
                walkAnimation.Pause();
            }
        }

        /// <summary>
        /// Resumes the walk cycle paused by trap.
        /// </summary>
        public void unTrap()
        {
            this.trapped = false;

            if (walkAnimation != null)
            {
                walkAnimation.Resume();
            }
        }

        /// <summary>
        /// Does nothing for the indestructable variant. For the others, it rewards the player,
        /// plays a random crash sound, disables the drone and starts its respawn countdown. A
        /// source drone also turns a nearby board tile into an energy source.
        /// </summary>
        public virtual void destroy(Vector2 boardPosition, SearchLine otherSearcher, Color stickyColor)
        {
            if (variant != SpiderVariantEnum.indestructable)
            {
                board.wormGame.StartHudEnergize(stickyColor);//broadcast the sticky interaction state
                // A destroyed drone adds 5 to the energy bar, with no upper limit applied here.
                board.CurrentEnergyBarAmount += 5f;
                if (GlobalSettings.gameMode == GameMode.Puzzle)
                {
                    globalSettings.getCurrentLevel(GameMode.Puzzle).spiderFriendBonusAmt = 0;
                }
                // Next(0, 2) returns 0 or 1, so each destruction picks one of the two explosion
                // cues with equal odds.
                Random rand = new Random();
                int boomSoundRand = rand.Next(0, 2);
                SFXtracks explosionSound = SFXtracks.None;
                switch (boomSoundRand)
                {
                    case 0: explosionSound = SFXtracks.DroneExplode1; break;
                    case 1: explosionSound = SFXtracks.DroneExplode2; break;
                }


                GameAudio.StopKeyedSFXCue(SFXtracks.DroneStuckBeats, this.ID.ToString());

                // The crash sound plays first, then the chosen explosion, keyed by ID like the
                // other drone cues.
                List<SFXtracks> explosionSounds = new List<SFXtracks>() { SFXtracks.DroneCrash, explosionSound };
                GameAudio.PlayChainedSFXs(explosionSounds, 0f, this.ID.ToString());

                // Disabling routes Update into its else branch, so respawnTimer starts advancing
                // from the next frame.
                enabled = false;//disable the enemy here
                // The effect is tinted from EnemyColors. The flag passed marks whether this is the
                // source variant.
                particleEffectManager.addParticleEffect(new CrashEffect(velocity, screenPosition, variant == SpiderVariantEnum.source, EnemyColors[variant]));

                if (variant == SpiderVariantEnum.source)
                {
                    // Uses the colliding drone's velocity as well as this one's to choose the
                    // tile.
                    Node targetNode = getEnergyTile(boardPosition, otherSearcher.velocity);

                    if (targetNode != null && targetNode.puzzleTile != null)
                    {
                        board.energySourceTiles.Add(targetNode.puzzleTile);
                        board.TryStartEnergyFlow();
                        board.fireCollisionEnergyBurst(targetNode, this.screenPosition);
                    }

                }

                // Started last, after the drone is already disabled.
                respawnTimer.StartTimer();


            }
        }

        /// <summary>
        /// Maps a collision cell to a node for the energy burst. It clamps the coordinates away
        /// from the far edges, then steps one cell back on an axis when either drone moves
        /// negatively along it.
        /// </summary>
        public Node getEnergyTile(Vector2 boardPosition, Vector2 otherSearcherVelocity)
        {
            float x = boardPosition.X;
            float y = boardPosition.Y;

            // Coordinates at dim-2 or beyond are pulled to dim-3. With puzzleGameBoardDim.X = 10,
            // x = 9 becomes 7; if either velocity.X is negative, the next step makes it 6.
            if (x >= this.board.globalSettings.puzzleGameBoardDim.X - 2)
            {
                x = this.board.globalSettings.puzzleGameBoardDim.X - 3;
            }
            if (y >= this.board.globalSettings.puzzleGameBoardDim.Y - 2)
            {
                y = board.globalSettings.puzzleGameBoardDim.Y - 3;
            }

            // The step back only applies above 1, so x never drops below 1 here.
            if (x > 1)
            {

                if (velocity.X < 0 || otherSearcherVelocity.X < 0)
                    x--;
            }
            if (y > 1)
            {

                if (velocity.Y < 0 || otherSearcherVelocity.Y < 0)
                {
                    y--;
                }
            }

            // The float coordinates are truncated to int to index board.nodes.
            return board.nodes[(int)x, (int)y];


        }

        /// <summary>
        /// Sets the variant through the property, which also rebuilds walkAnimation, then takes the
        /// static texture for that variant. It needs LGC to have run first.
        /// </summary>
        public void setVariant(SpiderVariantEnum variant)
        {
            this.variant = variant;

            //sets the textures
            this.Texture = EnemyTextures[variant];

            //Special variant Controls
            if (this.variant == SpiderVariantEnum.source)
            {
                // Source drones respawn after 5 seconds instead of 20.
                respawnTimer.setTimeTotal(5f);//seconds
            }

        }

        /// <summary>
        /// respawnTimer's callback. Each respawn is 12.5 pixels per second faster, which also
        /// shortens the walk frames. The drone stays disabled until RespawnAnimationDone.
        /// </summary>
        public virtual void respawn()
        {
            speed += 12.5f;
            // Passes false so the drone does not move or collide while the animation plays.
            Initialize(false);

            FireRespawnAnimation(0);
        }

        /// <summary>
        /// startTimer's callback. It lets UpdatePosition begin moving the drone.
        /// </summary>
        public void startMoving()
        {
            starting = false;
        }

        /// <summary>
        /// The centre of the unscaled texture after subtracting the origin. With the origin at
        /// (0,0) and a 100x100 texture, it is screenPosition + (50,50).
        /// </summary>
        public Vector2 ScreenPositionC
        {
            get { return new Vector2((screenPosition.X - origin.X) + ((texture.Width) / 2), (screenPosition.Y - origin.Y) + ((texture.Height) / 2)); }
        }

        /**
         *  Begin the editor usage calls
         * */
        public void SetDelay(float delay)
        {
            // Seconds to wait before moving. Update counts it down and calls neither
            // UpdatePosition nor Search while it is above zero.
            this.startDelay = delay;
        }

        public float GetDelay()
        {
            return this.startDelay;
        }
        /**
         * End Editor Usage calls
         * */

        public void FireRespawnAnimation(double playDelay)
        {
            FireRespawnAnimation(0, playDelay, SFXtracks.DroneRespawn);
        }

        /// <summary>
        /// Restarts the respawn sprite. RespawnAnimationDone runs at the end,
        /// RespawnAnimationKeyFrameHit runs on key frames, and FireRespawnSounds is passed as a
        /// further callback. With no delay the sound plays at once.
        /// </summary>
        public void FireRespawnAnimation(float startingElapsedTime, double playDelay, SFXtracks respawnSound)
        {
            // These frame counters are reset here but are not read elsewhere in this class.
            frameTimerStep = (1.0 / 30.0);
            frameTimer = frameTimerStep;

            respawnAnimationFrame = 0;
            isShowingRespawnAnimation = true;
            respawnAnimSprite.PlayOnce(RespawnAnimationDone, null, this.RespawnAnimationKeyFrameHit, FireRespawnSounds, 0, playDelay, startingElapsedTime);

            if (playDelay == 0)
            {
                FireRespawnSounds(respawnSound);
            }

            // The tint starts at the variant colour, which RespawnAnimationKeyFrameHit then moves
            // toward white. LGC must have run, or this lookup throws.
            respawnAnimationColor = EnemyColors[variant];

        }

        /// <summary>
        /// A parameterless overload, so the method matches the callback parameter of PlayOnce.
        /// </summary>
        private void FireRespawnSounds()
        {
            FireRespawnSounds(SFXtracks.DroneRespawn);
        }

        private void FireRespawnSounds(SFXtracks respawnSound)
        {
            // The cue is keyed "0" rather than by ID.
            GameAudio.PlaySFXCue(respawnSound, "0"); 
        }

        /// <summary>
        /// The respawn sprite advances whenever it is showing, even while the drone is disabled.
        /// Movement, particles, bumper, trap countdown and walk animation run only while enabled
        /// and not frozen. Otherwise respawnTimer is advanced.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            if (isShowingRespawnAnimation)
            {
                respawnAnimSprite.Update(gameTime);
            }

            if (this.enabled && !freezePosition)
            {
                #region update position
                // While startDelay is above zero the drone neither moves nor searches, but its
                // particles, bumper and animation still update below.
                if (startDelay > 0)
                {
                    startDelay -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                }
                else
                {
                    UpdatePosition(gameTime);

                    Search();
                }
                // Unobtained particles keep orbiting; obtained ones fly toward the energy bar.
                foreach (EnergyParticle particle in energyParticles)
                {
                    if (particle.obtained == false)
                    {
                        particle.Orbit();
                    }
                    else
                    {
                        particle.MoveToEnergyBar();
                    }
                }
                // Only the last particle is checked, so at most one particle is removed per frame,
                // and only once the one at the end is flagged.
                if (energyParticles.Count > 0)
                {
                    if (energyParticles[energyParticles.Count - 1].remove)
                    {

                        energyParticles.RemoveAt(energyParticles.Count - 1);
                    }
                }

                if (usingBumper)
                {
                    energyBumper.Update(gameTime);
                }

                // Counts down to zero but does not clear trapped.
                trappedTimeLeft -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (trappedTimeLeft <= 0)
                {
                    trappedTimeLeft = 0;
                }

                if (walkAnimation != null)
                {
                    walkAnimation.Update(gameTime);
                }

                #endregion
            }
            else
            {
                //not enabled updates
                #region respawn
                respawnTimer.Update(gameTime);
                #endregion

            }


        }

        /// <summary>
        /// Moves by velocity times frame seconds, then clamps each axis to the bounds and reverses
        /// that velocity component. The new centre is then broadcast to the worms. While starting,
        /// it only ticks startTimer.
        /// </summary>
        public virtual void UpdatePosition(GameTime gameTime)
        {
            if (!trapped && !starting)//not trapped
            {
                screenPosition += velocity * (float)gameTime.ElapsedGameTime.TotalSeconds;

                // X and Y are checked separately, so reaching a corner in one frame flips both
                // components and calls bounceOccured twice.
                if (screenPosition.X > maxScreenPosition.X)
                {
                    velocity.X *= -1;
                    screenPosition.X = maxScreenPosition.X;
                    this.bounceOccured();
                }
                else if (screenPosition.X < minScreenPosition.X)
                {
                    velocity.X *= -1;
                    screenPosition.X = minScreenPosition.X;
                    this.bounceOccured();
                }
                // Example: with maxScreenPosition.Y 500, screenPosition.Y 498 and velocity.Y 100
                // at 0.05 s, the drone reaches 503. It is clamped to 500 and velocity.Y becomes
                // -100.
                if (screenPosition.Y > maxScreenPosition.Y)
                {
                    velocity.Y *= -1;
                    screenPosition.Y = maxScreenPosition.Y;
                    this.bounceOccured();

                }
                else if (screenPosition.Y < minScreenPosition.Y)
                {
                    velocity.Y *= -1;
                    screenPosition.Y = minScreenPosition.Y;
                    this.bounceOccured();
                }
                // The centre is derived from the texture's full size, not from the scaled size
                // used by Search.
                centerPosition.X = screenPosition.X + (texture.Width / 2);
                centerPosition.Y = screenPosition.Y + (texture.Height / 2);
                this.BroadcastLocationAndVelocity(centerPosition, velocity);
            }
            else if (starting)
            {
                this.startTimer.Update(gameTime);
            }
        }

        /// <summary>
        /// Tells each enabled worm where the drone is and how it moves. The centre position passed
        /// on comes from the field, not from the first parameter.
        /// </summary>
        protected void BroadcastLocationAndVelocity(Vector2 vector2, Vector2 velocity)
        {
            //Update the worms' knowledge of the searcher's location in relation to the current worm
            try
            {
                foreach (Tom tom in worms)
                {
                    if (tom.isEnabled())//only need to update if the worm is enabled
                    {
                        tom.ProximetyNotification(centerPosition, velocity, centerPosition, this);
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Records the bounce and turns the sprite to face the new velocity.
        /// </summary>
        protected virtual void bounceOccured()
        {
            bounce = true;
            bounceCount++;

            if (hasOrientation)
            {
                reOrient();
            }
        }

        /// <summary>
        /// Computes the facing angle from the velocity. Acos of the dot product with the downward
        /// default gives 0 to pi, and the sign of velocity.X picks the side. Velocity (speed,0)
        /// gives -pi/2, and (-speed,0) gives +pi/2.
        /// </summary>
        protected void reOrient()
        {

            float dotProduct = Vector2.Dot(Vector2.Normalize(orientationDefault), Vector2.Normalize(velocity));
            double newOrientationAngle = Math.Acos(dotProduct);

            //left or right
            if (velocity.X < 0)
            {
                orientationAngle = (float)newOrientationAngle;
            }
            else
            {
                orientationAngle = -1.0f * (float)newOrientationAngle;
            }

            // Only orbiting pellets are re-aimed. Vertical movement keeps them unrotated and flips
            // them when moving up; horizontal movement copies the drone's angle.
            if (energyBumper.particles != null && energyBumper.particles.Count > 0)
            {
                int pCount = energyBumper.particles.Count;
                for (int i = 0; i < pCount; i++)
                {
                    EnergyBumperParticle currentParticle = energyBumper.particles[i];
                    int orientationAngleDestructive = 1;
                    if (currentParticle.state == EnergyParticleState.Orbiting)
                    {
                        if (velocity.Y != 0)
                        {
                            currentParticle.orientationAngle = 0;
                            currentParticle.orientationFlip = SpriteEffects.None;
                            if (velocity.Y < 0)
                            {
                                currentParticle.orientationFlip = SpriteEffects.FlipVertically;
                            }
                        }
                        else
                        {
                            currentParticle.orientationAngle = (float)(orientationAngleDestructive * orientationAngle);
                            currentParticle.orientationFlip = SpriteEffects.None;

                        }
                    }
                }
            }

        }


        /// <summary>
        /// Draws only the respawn animation. It rotates the frame about the centre of its 179x254
        /// size, tints it with respawnAnimationColor and scales it with the field scale.
        /// </summary>
        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch, Matrix screenMatrix)
        {
            if (isShowingRespawnAnimation)
            {
                Vector2 position = this.screenPosition;
                Vector2 origin = new Vector2(179 / 2f, 254 / 2f);
                position.X = this.screenPosition.X;
                position.Y = this.screenPosition.Y;
                spriteBatch.Draw(respawnAnimSprite.currentTexture, position, respawnAnimSprite.SourceRect, this.respawnAnimationColor, this.orientationAngle, origin, this.scale, SpriteEffects.None, 0);
            }
        }

        /// <summary>
        /// This function searches for contact with the initiating worm.
        /// When this occurs the worm will be killed, and the current level restarted.
        /// This function is broken into two main tasks, first it seeks to determine if
        /// contact has been made, and the next part works out what the results of this action is.
        /// IE worm dies, worm is running flash animation.
        /// </summary>
        public void Search()
        {
            if (!trapped)
            {
                foreach (Tom worm in worms)
                {
                    // Only enabled, local worms are tested, so worms that are not local never die
                    // or absorb through this check.
                    if (worm.isEnabled() && worm.isLocal)
                    {
                        //center
                        float height = texture.Height * scale;
                        float width = texture.Width * scale;

                        // The box works out to screenPosition - origin*scale up to that plus the
                        // scaled texture size. A 100x100 texture at scale 0.5 with origin (50,50)
                        // spans screenPosition ±25.
                        Vector2 offsetTL = new Vector2(origin.X * scale, origin.Y * scale);

                        Vector2 topLeft = new Vector2(screenPosition.X - (width - (width - offsetTL.X)), screenPosition.Y - (height - (height - offsetTL.Y)));
                        Vector2 bottomRight = new Vector2(screenPosition.X + (width - offsetTL.X), screenPosition.Y + (height - offsetTL.Y));

                        // The offset is applied outward on Y: a worm centre counts as inside up to
                        // 10 units above or below the box.
                        Vector2 wormCollisionShrink = new Vector2(0, 10);

                        // A worm standing on a safe node is ignored entirely, for both death and
                        // absorption.
                        if (!worm.getCurrentNode().isSafe())
                        {
                            if (worm.centerPosition.X + (wormCollisionShrink.X) > topLeft.X && worm.centerPosition.Y + (wormCollisionShrink.Y) > topLeft.Y &&
                                worm.centerPosition.X - (wormCollisionShrink.X) < bottomRight.X && worm.centerPosition.Y - (wormCollisionShrink.Y) < bottomRight.Y)
                            {
                                // A blended worm inside the box is neither harmed nor able to
                                // absorb energy, since absorption is handled in the else branch.
                                if (!worm.IsBlended())
                                {
                                    worm.Highlight();
                                    if (worm.isEnabled())
                                    {
                                        // A StickyBombSearcher also reports the kill to its owner
                                        // before the death is processed.
                                        if (this is StickyBombSearcher)
                                        {
                                            ((StickyBombSearcher)this).owner.InteractionMessage(Tom.MessageTypeEnum.EnemyDestroyed);
                                        }
                                        // The achievement is awarded when a moving worm dies after
                                        // stepping off a safe node.
                                        if (GlobalSettings.gameMode == GameMode.Puzzle && worm.moving && board.getNode(worm.prevBoardPosition).isSafe())
                                        {
                                            AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.DieOnEntry);
                                        }
                                        this.board.wormGame.wormDied(worm, this.velocity);//notify the game of the worm death
                                        DeathEventArgs args = new DeathEventArgs(worm);
                                        // The static death event is raised for every game except
                                        // ExampleGame.
                                        if (!(this.board.wormGame is ExampleGame))
                                        {
                                            _CreatureDeathEvent(this, args);//fire the event
                                        }
                                        // The dead worm's absorb state is cleared on both the
                                        // particle path and the bumper path, so it cannot resume
                                        // absorbing after respawning.
                                        withinEnergyAbsorbRadius[worm.creatureNum] = false;
                                        energyBumper.clearAbsorbtionRadiusState(worm.creatureNum);
                                    }
                                }
    
                            }
                            else//absorb energy
                            {
                                // Absorption is skipped for respawning worms and for novice worms.
                                if (!worm.respawning)
                                {
                                    if (worm.isEnabled())
                                    {
                                        if (!worm.isNovice)
                                        {
                                            if (usingBumper)
                                            {
                                                #region check for energy absorbtion with bumper particless
                                                foreach (EnergyBumperParticle abParticle in energyBumper.particles)
                                                {
                                                    // Each pellet updates its absorption state from the
                                                    // worm's position and collision radius.
                                                    // thresholdRadius is read but not used.
                                                    float thresholdDistance = worm.getCollisionRadius();
                                                    float thresholdRadius = abParticle.absorbtionRadius;
                                                    //check for possible absorbtion
                                                    abParticle.updateAbsorbtionState(worm.centerPosition, thresholdDistance, worm.creatureNum);

                                                    if (abParticle.energyAbosrptionOccurring(worm.creatureNum))
                                                    {
                                                        // Each frame in which a pellet reports absorption,
                                                        // one entry of the worm's RoleAccList is
                                                        // incremented; the index depends on the game mode.
                                                        if (GlobalSettings.gameMode == GameMode.Territory)
                                                        {
                                                            worm.RoleAccList[20].Count += 1;
                                                        }
                                                        else
                                                        {
                                                            worm.RoleAccList[8].Count += 1;
                                                        }
                                                    }

                                                    // A pellet is handed over only while it is still
                                                    // orbiting. The worm starts its absorb effect from
                                                    // the drone's position and velocity.
                                                    if (abParticle.state == EnergyParticleState.Orbiting && abParticle.energyAbosrptionOccurring(worm.creatureNum) == true)
                                                    {
                                                        //achivement tracking for ass grabs
                                                        if (variant == SpiderVariantEnum.chasing && abParticle.pelletSide == EnergyBumperParticle.PelletSideEnum.Back)
                                                        {
                                                            AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.ButtEnergyGrab);
                                                        }

                                                        worm.BeginEnergyAbsorb(screenPosition, velocity, worm.segmentScale);
                                                        abParticle.ObtainedBy(worm);
                                                    }

                                                }
                                                #endregion
                                            }
                                            // Orbiting-particle path. allEnergyObtained also
                                            // returns true for an empty list, so drones without
                                            // particles skip it.
                                            if (!allEnergyObtained())
                                            {
                                                //check if within absorbradius
                                                Vector2 halfDiagonal = bottomRight - topLeft;

                                                // The absorb radius is half the box diagonal plus 18
                                                // per remaining particle. A 50x50 box with two
                                                // particles gives about 35.4 + 36 = 71.4.
                                                halfDiagonal = (bottomRight - topLeft) / 2;
                                                // The centre of the sprite rectangle. The half-diagonal
                                                // above is the base absorb radius.
                                                Vector2 spriteCentre = topLeft + ((bottomRight - topLeft) / 2);
                                                Vector2 radiusBetweenCenters = worm.centerPosition - spriteCentre;

                                                float radiusBetweenCentersLength = (float)Math.Sqrt(((radiusBetweenCenters.X * radiusBetweenCenters.X) + (radiusBetweenCenters.Y * radiusBetweenCenters.Y)));
                                                float absorbLength = (float)Math.Sqrt(((halfDiagonal.X * halfDiagonal.X) + (halfDiagonal.Y * halfDiagonal.Y)));

                                                int energyFinAbsorbLength = 18;

                                                // Two states per worm: entering the radius only sets
                                                // the flag, and leaving it after having entered
                                                // grants a particle. A worm that stays inside, or
                                                // never enters, gets nothing.
                                                if (!withinEnergyAbsorbRadius[worm.creatureNum] && radiusBetweenCentersLength < absorbLength + (energyParticles.Count * energyFinAbsorbLength))
                                                {
                                                    withinEnergyAbsorbRadius[worm.creatureNum] = true;
                                                }
                                                else if (withinEnergyAbsorbRadius[worm.creatureNum] && radiusBetweenCentersLength > absorbLength + (energyParticles.Count * energyFinAbsorbLength))
                                                {
                                                    withinEnergyAbsorbRadius[worm.creatureNum] = false;
                                                    worm.BeginEnergyAbsorb(screenPosition, velocity, worm.segmentScale);

                                                    // Grants the last unobtained particle, searching
                                                    // from the end of the list, and only one per exit.
                                                    for (int i = 1; i <= energyParticles.Count; i++)
                                                    {
                                                        if (energyParticles[energyParticles.Count - i].obtained == false)
                                                        {
                                                            energyParticles[energyParticles.Count - i].ObtainedBy(worm, this);
                                                            break;
                                                        }
                                                    }

                                                }
                                            }
                                        }




                                    }

                                }
                            }
                        }
                    }
                }
            }
        }

        protected static GlitchEffect glitchEffect = null;

        /// <summary>
        /// The PlayOnce completion callback. It runs Initialize() again, which re-enables the
        /// drone, and clears both respawn display flags.
        /// </summary>
        public void RespawnAnimationDone()
        {
            isShowingRespawnAnimation = false;
            this.Initialize();
            enabled = true;
            fadingCreatureBackIn = false;
        }

        /// <summary>
        /// At key frame 0 each channel moves 75% of the way to 255; Cyan's R of 0 becomes 191, and
        /// the colour is then premultiplied. At key frame 1 the tint becomes pure white and fade-in
        /// is flagged.
        /// </summary>
        public void RespawnAnimationKeyFrameHit(int KeyFrameIndex, float animationScale)
        {
            if (KeyFrameIndex == 0)
            {
                respawnAnimationColor.R = (byte)MathHelper.Lerp(respawnAnimationColor.R, 255, .75f);
                respawnAnimationColor.G = (byte)MathHelper.Lerp(respawnAnimationColor.G, 255, .75f);
                respawnAnimationColor.B = (byte)MathHelper.Lerp(respawnAnimationColor.B, 255, .75f);
                respawnAnimationColor = CommonGraphicRoutines.PreMultiplyAlpha(respawnAnimationColor);
            }
            else if (KeyFrameIndex == 1)
            {
                respawnAnimationColor = Color.White;
                fadingCreatureBackIn = true;
            }
        }


        /// <summary>
        /// Fields shared by the movement, trap and respawn logic above.
        /// </summary>
        protected Timer startTimer;
        public bool trapped;
        /// <summary>
        /// While true, UpdatePosition only advances startTimer, and startMoving clears it.
        /// </summary>
        protected bool starting;
        public Timer respawnTimer;
        protected float startDelay;
        /// <summary>
        /// One flag per worm, indexed by creatureNum. Search and Initialize keep these in step with
        /// each worm's position relative to the absorb radius.
        /// </summary>
        private bool[] withinEnergyAbsorbRadius;
        public GlobalSettings globalSettings;
        /// <summary>
        /// Counts bounces since the last Initialize, which resets it to zero.
        /// </summary>
        protected int bounceCount;
        /// <summary>
        /// Screen-safe bounds fixed in the constructor. UpdatePosition clamps screenPosition
        /// between them.
        /// </summary>
        protected Vector2 maxScreenPosition;
        protected Vector2 minScreenPosition;

        /// <summary>
        /// Static, so every drone raises the same event; handlers receive the drone and the
        /// DeathEventArgs for the worm.
        /// </summary>
        public static event CreatureDeath _CreatureDeathEvent;
        protected double trapStart;
        /// <summary>
        /// Seconds of trap left, starting at GlobalSettings.stickyDuration in trap and stopping at
        /// zero in Update.
        /// </summary>
        protected float trappedTimeLeft;
        protected Color glitchColor;

    }
}
