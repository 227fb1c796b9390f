/*
 * Runs one round of the board game, in either puzzle or territory mode, on top of the CircuitGame
 * base screen. Initialize builds the board, gives each active player a worm at a board corner and
 * sets up the search lines; AddEventHandlers then hooks the static countdown and post events to
 * this instance. In territory mode, EnterCountdownState and UpdateCountDown run a 3-2-1-go
 * countdown, and the event raised at its end starts the round clock. The round then ends either
 * when the clock runs out or when checkVictoryCondition finds a winner, and either path shows a
 * result screen and updates the static win tally. In puzzle mode, worm deaths drain the shared
 * energy bar; a fully energized circuit leads to a two-step victory lap and then the victory
 * screen, while SetGameOver shows the failure screen once per round.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using CircuitGame.GameStateData;
using QuabeTo;

using CircuitGame.OtherScreens;
using CircuitGame;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;
using CircuitGame.CGInterfaces;
using CircuitGame.Transitions;
using System.Collections;
using System.Globalization;

#endregion

namespace CircuitGame
{
    /// <summary>
    /// Depends on board, worms, playerIndexToArrayIndexDict, areaMapData and other state inherited
    /// from CircuitGame. Subclasses can override GetNewTomInstance, UpdateClock, UpdateScoreBoard,
    /// ClockFinished and LoadTerritoryVictoryScreen to change how worms are created and how rounds
    /// end.
    /// </summary>
    public class EliminationRoomGame : CircuitGame
    {
        #region Fields

        /// <summary>
        /// Created only in ActivityStarted, when the territory countdown ends. UpdateClock and Draw
        /// skip it while it is null, so puzzle rounds that never start a countdown run without a
        /// clock.
        /// </summary>
        protected Clock roundClock;
        /// <summary>
        /// Built only for territory rounds in Initialize. UpdateScoreBoard and Draw check for null,
        /// so puzzle rounds need no scoreboard.
        /// </summary>
        protected Scoreboard scoreboard;
        /// <summary>
        /// Set once a result screen has been queued, so later calls to checkVictoryCondition do
        /// nothing. Reset clears it.
        /// </summary>
        protected bool levelComplete = false;
        /// <summary>
        /// Latched true the first time the clock shows less than hurryUpTime seconds. From then on,
        /// the clock text blinks between red and white.
        /// </summary>
        public bool hurryUp = false;
        public bool hurryUpColorOn = false;
        /// <summary>
        /// Threshold in seconds of remaining round time for the hurry-up sound, vibration and
        /// blinking.
        /// </summary>
        protected float hurryUpTime = 10;
        /// <summary>
        /// Recomputed every countdown frame as 8 × countDownElapsed, so each number grows from
        /// scale 0 to about 4 during its half second.
        /// </summary>
        protected float coutDownScaleFactor = 1.0f;
        protected Color countdownColor = Color.White;
        /// <summary>
        /// The number currently shown. EnterCountdownState sets it to 3 and UpdateCountDown lowers
        /// it by one every half second. Once it drops below zero, the countdown-finished event
        /// fires. Only EnterCountdownState sets a start value.
        /// </summary>
        protected float CountdownBegin;
        /// <summary>
        /// Seconds spent on the current countdown number, kept in the range 0 to 0.5 by
        /// UpdateCountDown.
        /// </summary>
        protected float countDownElapsed;
        private const string COUNTDOWN_GO = "go!!";

        /// <summary>
        /// Screen centre, set in Initialize. The countdown text is drawn around this point.
        /// </summary>
        private Vector2 CountdownPosition = Vector2.Zero;

        /// <summary>
        /// Both events are static, so they are shared by every instance. Each instance must remove
        /// its handlers in RemoveEventHandlers; otherwise an old screen keeps receiving countdown
        /// and post notifications.
        /// </summary>
        public static event EnterPost EnterPostEvent;
        public static event CountdownFinished CountdownFinishedEvent;
        #endregion

        #region Properties
        /// <summary>
        /// Owner of the tile rotated most recently, as recorded by OnTileRotate. It may be null if
        /// no owned tile has been rotated yet.
        /// </summary>
        public Tom GloryWorm
        {
            get { return gloryWorm; }
        }
        #endregion

        #region privateFields
        /// <summary>
        /// Emptied on every Reset.
        /// </summary>
        private List<Tom> deadWorms = new List<Tom>();

        private Texture2D bgTexture;
        private Texture2D fgTexture;
        /// <summary>
        /// Screen position where the puzzle HUD draws the energy bar number.
        /// </summary>
        private readonly Vector2 EnergyBarValuePosition = new Vector2(750.0f, 75.0f);

        /// <summary>
        /// Holds the countdown digit or COUNTDOWN_GO. UpdateCountDown re-measures it every frame so
        /// the text stays centred.
        /// </summary>
        private string countdownMessage = COUNTDOWN_GO;
        private Vector2 countdownMessageOrigin = Vector2.Zero;

        /// <summary>
        /// A fixed en-US culture, so the energy amount is always formatted with comma group
        /// separators, whatever the device's culture is.
        /// </summary>
        private CultureInfo culture = CultureInfo.CreateSpecificCulture("en-US");

        /// <summary>
        /// Both rectangles are computed in LoadContent from the viewport and texture sizes.
        /// </summary>
        private Rectangle puzzleHudRect = Rectangle.Empty;
        private Rectangle territoryRect = Rectangle.Empty;

        private Texture2D puzzleHudTexture;
        private Texture2D territoryHudTexture;

        private List<QuabeTo.Level> territoryLevels = new List<QuabeTo.Level>();

        /// <summary>
        /// Left and vertical anchor of the row of ten capsule glow rectangles built in
        /// StartHudEnergize.
        /// </summary>
        private readonly Vector2 CapsuleBasePosition = new Vector2(370.0f, 85.0f);

        private Tom gloryWorm;

        /// <summary>
        /// Stays true until a PlayerLocationScreen has been added once, so the locator screen
        /// appears at most once per instance.
        /// </summary>
        private bool displayLocators = true;
        PlayerLocationScreen PLScreen = null;

        LevelDescriptionScreen LDS;

        private Rectangle sourceRect;
        #endregion

        #region PuzzletransitionFligger
        /// <summary>
        /// Created by StartHudEnergize, advanced in Update and drawn in Draw (puzzle mode only),
        /// then set back to null once they report done.
        /// </summary>
        private ITransitionFixedLength hudFlickerTransition1;
        private ITransitionFixedLength hudFlickerTransition2;

        /// <summary>
        /// Ten transitions each, one per capsule position. A whole list is dropped as soon as any
        /// of its transitions reports done.
        /// </summary>
        private List<ITransitionFixedLength> hudCapsuleFlickerTransition1List;
        private List<ITransitionFixedLength> hudCapsuleFlickerTransition2List;
        #endregion



        /// <summary>
        /// Static, so wins add up across rounds and screen instances until ResetWinCount runs.
        /// Slots are indexed by worm-array index, not by player index.
        /// </summary>
        public static int[] PlayerWinCount = new int[GlobalSettings.maxPlayers];

        #region Initialization Methods

        /// <summary>
        /// The base is built with null. The AreaMapData singleton is fetched only if the base
        /// constructor left areaMapData unset.
        /// </summary>
        public EliminationRoomGame()
            : base(null)
        {
            if (areaMapData == null)
            {
                areaMapData = AreaMapData.GetInstance();
            }
        }

        /// <summary>
        /// Clears the first four slots of the static win tally. It needs to be called before a new
        /// match, because the tally survives across screen instances.
        /// </summary>
        public static void ResetWinCount()
        {
            PlayerWinCount[0] = 0;
            PlayerWinCount[1] = 0;
            PlayerWinCount[2] = 0;
            PlayerWinCount[3] = 0;
        }

        /// <summary>
        /// Order matters here. The board must be initialized before InitializePlayers, because the
        /// players' starting corners come from board.boardDimension and their safe tiles from
        /// board.nodes. Slugs and search lines come after the players, and the energy-source count
        /// chosen at board set-up decides the worm and drone respawn timings.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            screenMatrix = Matrix.Identity;

            // For a 1280×720 viewport, the countdown sits at (640, 360).
            CountdownPosition = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width * 0.5f, ScreenManager.GraphicsDevice.Viewport.Height * 0.5f);

            if (GlobalSettings.gameMode == GameMode.Puzzle)
            {
                //if on a story map then load the model for the board before initializing it....

                if (areaMapData.activatedNode != null)
                {
                    // Barrier style, layout and side bias are copied from the story node only when
                    // there is more than one player avatar; otherwise the board keeps its own
                    // barrier settings.
                    if (areaMapData.playerAvatars.Count > 1)
                    {
                        board.BoardBarrierStyle = areaMapData.activatedNode.barrierStyle;
                        board.BoardBarrierLayout = areaMapData.activatedNode.barrierLayout;
                        board.BoardBarrierSideBias = areaMapData.activatedNode.barrierSideBias;
                    }
                }
                else
                {
                    // Without an activated story node, puzzle boards get no barriers.
                    board.BoardBarrierStyle = BoardBarrierStyleEnum.NoneOrIgnore;
                }

                board.Initialize((int)globalSettings.puzzleGameBoardDim.X,
                                 (int)globalSettings.puzzleGameBoardDim.Y,
                                 areaMapData.activatedNode);

                // The sources-initialized handler is attached only after board.Initialize, and
                // only when that call produced at least one energy source tile.
                if (board.energySourceTiles.Count > 0)
                {
                    board.SourcesInitializedEvent += new EventHandler(board_SourcesInitializedEvent);
                }
            }
            else
            {
                board.Initialize((int)globalSettings.territoryGameBoardDim.X,
                                 (int)globalSettings.territoryGameBoardDim.Y);
            }

            InitializePlayers();

            // Territory boards and puzzle boards without sources use a quick 0.5 s respawn
            // animation with no delay. Puzzle boards with sources use a 1.0 s animation delayed by
            // 0.5 s.
            if (board.energySourceTiles.Count == 0 ||
                GlobalSettings.gameMode == GameMode.Territory)
            {
                ActivateWorms(0.5f, 0.0);
            }
            else
            {
                ActivateWorms(1.0f, 0.5);
            }

            if (GlobalSettings.gameMode == GameMode.Territory)
            {
                // The scoreboard is anchored 140 px in from the right edge at y = 200; for
                // example, x = 1140 on a 1280-wide viewport.
                scoreboard = new Scoreboard(board, new Vector2(ScreenManager.GraphicsDevice.Viewport.Width - 140, 200.0f), ref playerIndexToArrayIndexDict);
                scoreboard.Initialize();
                board.createTerritoryEnergySources();
                board.updateTerritoryCount();
            }

            IEnumerable<Node> enemyNodesEnum = board.enemyNodes;
            // The slug count is the enemy node count times percentSlugs, truncated. For example,
            // 10 enemy nodes at 0.25 gives 2 slugs.
            board.spawnSlugs((int)(enemyNodesEnum.Count() * GlobalSettings.percentSlugs));

            foreach (SearchLine searchLine in board.searchLines)
            {
                SFXtracks spawnTrack;
                if (GlobalSettings.gameMode == GameMode.Puzzle)
                {
                    spawnTrack = SFXtracks.DroneRespawn1Sec;
                    searchLine.Initialize(false);
                    // Drones wait 4.5 s minus an adjustment: 3.0 s with the 1.5 s track when
                    // energy sources exist, and 4.0 s with the 1 s track when they don't.
                    float spawnTime = 4.5f;
                    if (board.energySourceTiles.Count > 0)
                    {
                        spawnTime -= 1.5f;
                        spawnTrack = SFXtracks.DroneRespawn1pt5Sec;
                    }
                    else
                    {
                        spawnTime -= 0.5f;
                        spawnTrack = SFXtracks.DroneRespawn1Sec;
                    }
                    searchLine.FireRespawnAnimation(spawnTime, 0.0, spawnTrack);
                }
                else
                {
                    // Territory search lines are initialized with true and fire no respawn
                    // animation here.
                    searchLine.Initialize(true);
                }
            }

            board.RedTileActivated += new EventHandler(board_RedTileActivated);

            // Clearing inPost lets Update start adding to the activated node's play time again.
            inPost = false;
        }

        ///<summary>
        ///Use this method to initialize the worms/players based upon the active players
        ///in the global settings.
        ///</summary>
        protected void InitializePlayers()
        {
            // One corner per player index, in this order: top-left, top-right, bottom-left,
            // bottom-right. On a 10×8 board these are (0,0), (9,0), (0,7) and (9,7).
            Vector2[] startingPositions =
                {
                    new Vector2(0, 0),
                    new Vector2(board.boardDimension.X - 1, 0),
                    new Vector2(0, board.boardDimension.Y - 1),
                    new Vector2(board.boardDimension.X - 1, board.boardDimension.Y - 1)
                };

            List<byte> activePlayersList = globalSettings.activePlayers.GetPlayers();

            // The worm list index is the position in the active-player list, while corner, colour
            // and safe-tile tag use the player index. For example, with active players {1, 3},
            // worms[0] is player 1 at (9,0), worms[1] is player 3 at (9,7), and the dictionary
            // maps 1→0 and 3→1.
            for (short index = 0; index < activePlayersList.Count; index++)
            {
                worms.Add(GetNewTomInstance((PlayerIndex)index));
                byte playerIndex = activePlayersList[index];
                playerIndexToArrayIndexDict.Add((PlayerIndex)playerIndex, index);

                worms[index].InitializeForBoard(board, GlobalSettings.wormLength,
                                                startingPositions[playerIndex], Tom.playerColors[playerIndex], playerIndex);
                // Tags the starting corner's safe tile with the player index, so the worm's home
                // tile is marked as its own.
                board.nodes[(int)startingPositions[playerIndex].X,
                    (int)startingPositions[playerIndex].Y].safeNodeTile.playerIndex = playerIndex;
            }

        }

        /// <summary>
        /// Overridable factory for worms. It receives the worm's list position cast to PlayerIndex,
        /// not the active player's index.
        /// </summary>
        protected virtual Tom GetNewTomInstance(PlayerIndex playerIndex)
        {
            return new Tom(playerIndex);
        }

        /// <summary>
        /// Starts every worm's respawn animation with the given duration and start delay; the
        /// remaining two flags are passed as true and false.
        /// </summary>
        private void ActivateWorms(float respawnAnimationDurration, double playDelay)
        {
            for (int index = 0; index < worms.Count; index++)
            {
                worms[index].FireRespawnAnimation(true, respawnAnimationDurration, playDelay, false);
            }
        }

        /// <summary>
        /// Attached only in puzzle mode, and only to worms[0] of the board's game, in
        /// AddEventHandlers. It plays the low-energy sound each time that worm flashes.
        /// </summary>
        public void OnWormFlash(Object sender, System.EventArgs args)
        {
            GameAudio.PlaySFX(SFXtracks.EnergyLow);
        }

        /// <summary>
        /// In puzzle mode the board's energy is cleared and energy flow restarted after the base
        /// reset. The dead-worm list and the completion and game-over flags are also cleared, so
        /// checkVictoryCondition and SetGameOver can run again.
        /// </summary>
        public override void Reset(bool sameInitialState)
        {
            // The base reset runs first, so the puzzle energy is cleared and restarted on the
            // freshly reset board.
            base.Reset(sameInitialState);
            if (GlobalSettings.gameMode == GameMode.Puzzle)
            {
                board.clearEnergy(false);
                board.TryStartEnergyFlow();
            }
            levelComplete = false;
            gameOver = false;

            deadWorms.Clear();
        }

        /// <summary>
        /// Performs only the base reset. levelComplete, gameOver, deadWorms and the puzzle energy
        /// flow are all left as they were.
        /// </summary>
        protected void ResetNewRound(bool sameInitialState)
        {
            base.Reset(sameInitialState);
        }

        ///<summary>
        ///Loads graphics content for this screen.
        ///</summary>
        public override void LoadContent()
        {
            base.LoadContent();

            //Load the background
            if (GlobalSettings.gameMode == GameMode.Puzzle)
            {
                // Puzzle rounds take their background from the current level; territory rounds
                // always use the territory background.
                QuabeTo.Level currentLevel = GlobalSettings.GetInstance().getCurrentLevel();
                GameStateData.BackgroundManagement.SetBackground(currentLevel.backgroundItem);
            }
            else
            {
                GameStateData.BackgroundManagement.SetBackground(QuabeTo.BackgroundItemEnum.Territory);
            }

            puzzleHudTexture = BackgroundAssetLoader.GetTexture("board/hud/hud_bg");
            territoryHudTexture = BackgroundAssetLoader.GetTexture("board/hud/hud_territory_timer");
            fgTexture = null;

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            // Centres the HUD horizontally at the top of the screen. For example, an 800-px
            // texture on a 1280-px viewport starts at x = 240.
            puzzleHudRect = new Rectangle((viewport.Width - puzzleHudTexture.Width) / 2, 0,
                                          puzzleHudTexture.Width, puzzleHudTexture.Height);

            puzzleGlowHudRect = new Rectangle((viewport.Width - hudGlowTexture2.Width) / 2, 0,
                                    hudGlowTexture2.Width, hudGlowTexture2.Height);

            // The territory HUD is scaled by ScreenScale and also centred. A 600-px texture at
            // scale 1.5 becomes 900 px wide and starts at x = 190 on a 1280-px viewport. The y of
            // -30 lifts its top edge above the screen.
            territoryRect = new Rectangle((viewport.Width - (int)(territoryHudTexture.Width * GlobalSettings.ScreenScale)) / 2,
                                          -30,
                                          (int)(territoryHudTexture.Width * GlobalSettings.ScreenScale),
                                          (int)(territoryHudTexture.Height * GlobalSettings.ScreenScale));
            board.setEnvirTextures(fgTexture, bgTexture);
        }

        ///<summary>
        ///Unloads graphics content for this screen.
        ///</summary>		
        public override void UnloadContent()
        {
            // Empties the worm list and, if a locator screen was created, tells it to stop
            // drawing.
            base.UnloadContent();
            worms.Clear();
            if (PLScreen != null)
            {
                PLScreen.StopDrawing();
            }
        }
        #endregion

        ///<summary>
        ///This figures out what share of the owned tiles each player holds and stores it
        ///as a percentage in RoleAccList[3].
        ///</summary>
        private void TileCount()
        {
            // Counts are made per worm. Tiles whose variant is EnergySource or TerritorySource are
            // skipped; num counts every remaining tile with an owner, and the worm's slot 3
            // counter is raised for each tile it owns. The total is reset to zero for each worm.
            int num = 0;
            foreach (var tom in worms)
            {
                foreach (var arr in board.nodes)
                {
                    Node node = arr as Node;
                    if (node.puzzleTile != null &&
                        node.puzzleTile.variant != PuzzleTileVariant.EnergySource &&
                        node.puzzleTile.variant != PuzzleTileVariant.TerritorySource)
                    {
                        if (node.puzzleTile._owner == tom)
                            tom.RoleAccList[3].Count++;

                        if (node.puzzleTile._owner != null)
                            num++;
                    }
                }

                // Converts the owned count to a truncated percentage of all owned tiles; 6 of 24
                // owned tiles gives 25. If no tile is owned, the result is 0, which avoids
                // dividing by zero.
                float precent = num > 0 ? (float)tom.RoleAccList[3].Count / num * 100f : 0f;

                tom.RoleAccList[3].Count = (int)precent;
                num = 0;
            }
        }
        #region Core Game Methods
        /// <summary>
        /// Only territory rounds have a countdown. This clears inPost, restarts at 3 and switches
        /// the screen into the CountDown state that Update drives.
        /// </summary>
        public void EnterCountdownState()
        {
            if (GlobalSettings.gameMode == GameMode.Territory)
            {
                inPost = false;
                CountdownBegin = 3;
                base.ScreenState = ScreenState.CountDown;
            }
        }

        /// <summary>
        /// Handler for the countdown-finished event. It places the round clock at the territory
        /// HUD's centre, 32 × ScreenScale px lower, with ClockFinished as its expiry callback, then
        /// starts it and makes the screen active. Clearing preState means the clock then updates
        /// only while the screen is active or the game scope is Puzzle.
        /// </summary>
        private void ActivityStarted(Object sender, System.EventArgs e)
        {
            Vector2 pos = new Vector2(territoryRect.X + territoryRect.Width / 2,
                territoryRect.Y + territoryRect.Height / 2 + (32.0f * GlobalSettings.ScreenScale));
            roundClock = new Clock(GlobalSettings.roundDurationInSeconds, pos, ClockFinished);
            roundClock.Start();

            base.ScreenState = ScreenState.Active;
            preState = false;
        }

        /// <summary>
        /// Called each frame while counting down. It advances the timer, steps the number every
        /// half second, and recomputes the text, its scale, its centre origin and its fading
        /// colour. The finish event is raised once the number goes below zero.
        /// </summary>
        public void UpdateCountDown(GameTime gameTime)
        {
            // Uses only the millisecond component of the frame time, so a frame longer than one
            // second adds just its leftover milliseconds.
            float el = gameTime.ElapsedGameTime.Milliseconds / 1000.0f; // we convert to seconds
            countDownElapsed += el;
            if (countDownElapsed >= 0.5f)
            {
                countDownElapsed = 0.0f;
                CountdownBegin--;
            }

            // For example, 0.25 s into a number gives scale 2, and just before 0.5 s the scale
            // nears 4.
            coutDownScaleFactor = 8 * countDownElapsed;

            countdownMessage = ((int)CountdownBegin).ToString();
            // preState lets UpdateClock run during the countdown, before the screen becomes
            // active.
            if (CountdownBegin <= 3)
            {
                preState = true;
            }
            // At zero, "go!!" is shown. The first frame whose scale passes 1 snaps it back to 0.
            // Because WTF is static and not cleared in this class, that snap happens only on the
            // first countdown to reach zero since the type was loaded.
            if (CountdownBegin == 0)
            {
                if (!WTF)
                {
                    if (coutDownScaleFactor > 1)
                    {
                        coutDownScaleFactor = 0;
                        WTF = true;
                    }
                }
                countdownMessage = COUNTDOWN_GO;
            }

            Vector2 messageSize = ScreenManager.textFont.MeasureString(countdownMessage);
            countdownMessageOrigin = messageSize * 0.5f;


            countdownColor = Color.White;
            // Alpha falls as time passes within a number. At 0.25 s, comp is 64 and alpha is 191;
            // near 0.5 s, alpha nears 0. The colour is then premultiplied to match the AlphaBlend
            // state used in Draw.
            float comp = countDownElapsed == 0.5f ? 255 : countDownElapsed * 256;
            comp = (float)Math.Floor(comp);

            countdownColor.A = (byte)(255 - (int)comp);
            countdownColor = CommonGraphicRoutines.PreMultiplyAlpha(countdownColor);

            // After "go!!" has shown for half a second, CountdownBegin reaches -1 and the static
            // event is raised. ActivityStarted is its handler once AddEventHandlers has run.
            if (CountdownBegin < 0)
            {
                CountdownFinishedEvent(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Updates the state of the game.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The base update runs first. After it, the countdown runs while another screen
            // doesn't have focus, and puzzle play time builds up while not in post. The locator
            // screen is added at most once. Then the clock and scoreboard update, and in puzzle
            // mode the failure timer and HUD pulse transitions advance.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // An Active screen whose countdown number is still above zero is forced back into
            // CountDown. After the countdown ends, CountdownBegin is -1, so this no longer
            // happens.
            if (ScreenState == ScreenState.CountDown ||
                (ScreenState == ScreenState.Active && CountdownBegin > 0))
            {
                // While another screen has focus, the countdown is frozen and the locator screen
                // is told it isn't playing.
                if (!this.otherScreenHasFocus)
                {
                    ScreenState = ScreenState.CountDown;
                    if (PLScreen != null)
                    {
                        PLScreen.isPlaying = true;
                    }
                    UpdateCountDown(gameTime);
                }
                else
                {
                    if (PLScreen != null)
                    {
                        PLScreen.isPlaying = false;
                    }
                }
            }
            else if (!inPost && (GlobalSettings.gameMode == GameMode.Puzzle) &&
                     (areaMapData.activatedNode != null) && (areaMapData.activatedNode != null))
            {
                areaMapData.activatedNode.timeLevelPlayed += gameTime.ElapsedGameTime.TotalSeconds;
            }

            if (displayLocators)
            {
                // The locator screen appears on puzzle level 1, or on the first territory round
                // since territoryPlayed was cleared; that flag is set here so later territory
                // rounds skip it.
                if (GlobalSettings.gameMode == GameMode.Puzzle &&
                    (globalSettings.currentLevel[(int)(GlobalSettings.gameMode)] == 1))
                {
                    PLScreen = new PlayerLocationScreen(worms);
                    ScreenManager.AddScreen(PLScreen, ControllingPlayer);
                    displayLocators = false;
                } 
                else if (GlobalSettings.gameMode == GameMode.Territory &&
                         !globalSettings.territoryPlayed)
                {
                     globalSettings.territoryPlayed = true;
                    PLScreen = new PlayerLocationScreen(worms);
                    ScreenManager.AddScreen(PLScreen, ControllingPlayer);
                    displayLocators = false;
                }
            }
            UpdateClock(gameTime);
            UpdateScoreBoard(gameTime);
            if (GlobalSettings.gameMode == GameMode.Puzzle)
            {
                // After a failure is flagged, gameEndFailureTimer counts down in real seconds; at
                // zero, the flag is cleared and GameEndedOnFailure runs once.
                if (failureOnDirectRTHit == true)
                {
                    gameEndFailureTimer -= gameTime.ElapsedGameTime.TotalSeconds;
                    if (gameEndFailureTimer <= 0)
                    {
                        failureOnDirectRTHit = false;
                        GameEndedOnFailure();
                    }
                }
                // Each transition is advanced only between starting and finishing, and the field
                // is released once it reports done, so Draw stops drawing it.
                if (hudFlickerTransition1 != null)
                {
                    if (hudFlickerTransition1.hasStarted && !hudFlickerTransition1.isDone)
                    {
                        hudFlickerTransition1.Update(gameTime);
                    }
                    else if (hudFlickerTransition1.isDone)
                    {
                        hudFlickerTransition1 = null;
                    }
                }

                if (hudFlickerTransition2 != null)
                {
                    if (hudFlickerTransition2.hasStarted && !hudFlickerTransition2.isDone)
                    {
                        hudFlickerTransition2.Update(gameTime);
                    }
                    else if (hudFlickerTransition2.isDone)
                    {
                        hudFlickerTransition2 = null;
                    }
                }

               
                // The capsule list is walked in order and the whole list is dropped at the first
                // transition found done; transitions after it in the list are not advanced on that
                // frame.
                if (hudCapsuleFlickerTransition1List != null)
                {
                    bool deleteList = false;
                    foreach (ITransitionFixedLength transition in hudCapsuleFlickerTransition1List)
                    {
                        if (transition != null)
                        {
                            if (transition.hasStarted && !transition.isDone)
                            {
                                transition.Update(gameTime);
                            }
                            else if (transition.isDone)
                            {
                                deleteList = true;
                                break;
                            }
                        }
                    }

                    if (deleteList)
                    {
                        hudCapsuleFlickerTransition1List = null;
                    }
                }

                if (hudCapsuleFlickerTransition2List != null)
                {
                    bool deleteList = false;
                    foreach (ITransitionFixedLength transition in hudCapsuleFlickerTransition2List)
                    {
                        if (transition != null)
                        {
                            if (transition.hasStarted && !transition.isDone)
                            {
                                transition.Update(gameTime);
                            }
                            else if (transition.isDone)
                            {
                                deleteList = true;
                                break;
                            }
                        }
                    }

                    if (deleteList)
                    {
                        hudCapsuleFlickerTransition2List = null;
                    }
                }
            }
        }

        /// <summary>
        /// State for the three-pulse controller vibration that starts with the hurry-up warning.
        /// </summary>
        private int warningVibCount = 0;
        private double warningVibSpacingTimer = 0.0;
        private bool isWarningVibPlaying = false;

        /// <summary>
        /// Runs while the screen is active, during the countdown (preState), or whenever the game
        /// scope is Puzzle. Nothing happens until ActivityStarted has created the clock.
        /// </summary>
        protected virtual void UpdateClock(GameTime gameTime)
        {
            if (IsScreenActive || preState || GlobalSettings.currentGameScope == global::CircuitGame.GameScope.Puzzle)
            {
                if (roundClock != null)
                {
                    roundClock.Update(gameTime);
                    // hurryUp latches, so the countdown sound starts only once per round even
                    // though time left stays under the threshold.
                    if (!hurryUp && roundClock.getTimeLeft() < hurryUpTime)
                    {
                        hurryUp = true;
                        GameAudio.PlayStatefulSFX(SFXtracks.TerritoryCountdown);
                        isWarningVibPlaying = true;
                    }

                    if (isWarningVibPlaying)
                    {
                        // Gives three vibration pulses: the first on the frame the warning starts
                        // (count 0), then one each time the 0.15 s spacing timer runs out. Pulses
                        // therefore land at about 0, 0.15 and 0.30 s, sent to every worm's
                        // controller.
                        if (warningVibCount < 3)
                        {
                            warningVibSpacingTimer -= gameTime.ElapsedGameTime.TotalSeconds;
                            if (warningVibCount == 0 || (warningVibSpacingTimer <= 0.0))
                            {
                                int numWorms = worms.Count;
                                for (int i = 0; i < numWorms; i++)
                                {
                                    InputState.GetInstance().FireVibration((PlayerIndex)worms[i].creatureNum, 1.0f,
                                        0.1f); // Vibrates all connected controllers;
                                }
                                warningVibSpacingTimer = 0.15f;
                                warningVibCount++;
                            }
                        }
                    }
                    
                    
                    // At zero time left, the energy danger loop is stopped.
                    if (roundClock.getTimeLeft() <= 0.0f)
                    {
                        GameAudio.StopSFX(SFXtracks.EnergyDanger);
                    }
                    if (hurryUp)
                    {
                        // Odd whole seconds of total game time turn the colour on, so after
                        // hurry-up the clock turns red and white each second. Before hurry-up,
                        // hurryUpColorOn keeps its value of false, so the clock is white.
                        hurryUpColorOn = gameTime.TotalGameTime.Seconds % 2 == 1;
                    }
                    roundClock.Color = hurryUpColorOn ? Color.Red : Color.White;
                }
            }
        }

        ///<summary>
        ///Updates the action of the scoreboard
        ///</summary>

        protected virtual void UpdateScoreBoard(GameTime gameTime)
        {
            // Only territory rounds build a scoreboard, so this does nothing in puzzle mode.
            if (scoreboard != null)
            {
                scoreboard.Update(gameTime);
            }
        }
        ///<summary>
        ///This draws the boards, the tiles, and the HUD stuff.
        ///</summary>
        public override void Draw(GameTime gameTime)
        {
            // The base board and the level description screen, if any, are drawn before the HUD,
            // so the HUD is drawn over them.
            base.Draw(gameTime);

            if (LDS != null)
            {
                LDS.Draw(gameTime);
            }

            // Immediate mode draws each call in order, so later items (pulses, clock, countdown
            // text) are drawn over the HUD textures.
            ScreenManager.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

            if (GlobalSettings.gameMode == GameMode.Puzzle)
            {
                ScreenManager.SpriteBatch.Draw(puzzleHudTexture, puzzleHudRect, Color.White);
                // Formats the energy amount with en-US grouping and no decimals; for example,
                // 12345.6 is shown as "12,346".
                string displayAmt = board.CurrentEnergyBarAmount.ToString("#,##0", culture);
                ScreenManager.SpriteBatch.DrawString(ScreenManager.nuMilitia18Font, displayAmt, EnergyBarValuePosition, Color.SkyBlue);

                // The second HUD pulse is drawn before the first, so the first one is drawn over
                // it. Each transition is given the current sprite batch before drawing.
                if (hudFlickerTransition2 != null && hudFlickerTransition2.hasStarted && !hudFlickerTransition2.isDone)
                {
                    hudFlickerTransition2.spriteBatch = ScreenManager.SpriteBatch;
                    hudFlickerTransition2.Draw(gameTime, 1.0f);
                }

                if (hudFlickerTransition1 != null && hudFlickerTransition1.hasStarted && !hudFlickerTransition1.isDone)
                {
                    hudFlickerTransition1.spriteBatch = ScreenManager.SpriteBatch;
                    hudFlickerTransition1.Draw(gameTime, 1.0f);
                }

                if (hudCapsuleFlickerTransition1List != null)
                {
                    foreach (ITransitionFixedLength transition in hudCapsuleFlickerTransition1List)
                    {
                        if (transition != null && transition.hasStarted && !transition.isDone)
                        {
                            transition.spriteBatch = ScreenManager.SpriteBatch;
                            transition.Draw(gameTime, 1.0f);
                        }
                    }
                }

                if (hudCapsuleFlickerTransition2List != null)
                {
                    foreach (ITransitionFixedLength transition in hudCapsuleFlickerTransition2List)
                    {
                        if (transition != null && transition.hasStarted && !transition.isDone)
                        {
                            transition.spriteBatch = ScreenManager.SpriteBatch;
                            transition.Draw(gameTime, 1.0f);
                        }
                    }
                }
            }
            else
            {
                // Territory HUD order is background, then clock, then scoreboard, each drawn only
                // if it exists.
                ScreenManager.SpriteBatch.Draw(territoryHudTexture, territoryRect, Color.White);
            if (roundClock != null)
            {
                roundClock.Draw(ScreenManager.SpriteBatch);
            }
                if (scoreboard != null)
                {
                    scoreboard.Draw(ScreenManager.SpriteBatch);
                }
            }
            // The countdown text is drawn with its origin at half its measured size, so it scales
            // and fades around the screen centre.
            if (ScreenState == ScreenState.CountDown)
            {
                ScreenManager.SpriteBatch.DrawString(ScreenManager.textFont, "" + countdownMessage, CountdownPosition, countdownColor, 0.0f, countdownMessageOrigin, coutDownScaleFactor, SpriteEffects.None, 0);
            }
            ScreenManager.SpriteBatch.End();
        }
        #endregion

        #region Collision Management

        ///<summary>
        ///Handles the death of a worm: applies the penalties, respawns it at the
        ///closest safe node and plays the death effect.
        ///</summary>
        public override void wormDied(Tom deadWorm, Vector2 speed)
        {
            // In testing mode a death does nothing here: no penalty, no respawn, no effects.
            if (!globalSettings.testing)
            {
                if (GlobalSettings.gameMode == GameMode.Puzzle)
                {
                    if (!deadWorm.isNovice)
                    {
                        // A non-novice death costs 100 / numPlayers energy, using integer
                        // division: 50 for 2 players, 33 for 3 and 25 for 4. It also cancels the
                        // level's no-deaths bonus.
                        board.CurrentEnergyBarAmount -= (100 / GlobalSettings.numPlayers);
                        globalSettings.getCurrentLevel(GameMode.Puzzle).noDeathsBonusAmt = 0;

                        // A chain of two or more is shown as the last chain for
                        // showlastChainDuration before the chain and its countdown are reset.
                        if (board.energyChain >= 2)
                        {
                            board.isShowingLastChain = true;
                            board.showlastChainTimer = board.showlastChainDuration;
                        }
                        board.energyChain = 0;
                        board.energyChainCountdown = 0;
                    }
                }
                else if (GlobalSettings.gameMode == GameMode.Territory)

                {
                    // In territory mode, unlockTerritories is called with the dead worm.
                    board.unlockTerritories(deadWorm);
                }
                
                // The worm respawns after 2 s at the nearest safe node the board finds. That
                // node's safe tile is turned on and tagged with the worm's number, unless no node
                // is returned, in which case the worm doesn't respawn here.
                Node closestSafeSpawnNode = board.getClosestSafeSpawnNode(deadWorm, speed, 2.0f, 100.0f);
                if (closestSafeSpawnNode != null)
                {
                    if (closestSafeSpawnNode.safeNodeTile != null)
                    {
                        closestSafeSpawnNode.safeNodeTile.isTurnedOn = true;
                        closestSafeSpawnNode.safeNodeTile.playerIndex = deadWorm.creatureNum;
                    }
                    deadWorm.respawn(2.0f, closestSafeSpawnNode);
                }
                
                
                // With four players, the achievement is awarded when none of the four worms is
                // enabled at the time of this death, and only if it hasn't already been earned.
                if (GlobalSettings.numPlayers == 4 &&
                    !AchievementManagement.HasEarnedAchievement(AchievementManagement.AchievementTypeEnum.TerritorySuicidal))
                {
                    bool allWormsDisabledOrDead = true;
                    for (int i = 0; i < GlobalSettings.numPlayers; i++)
                    {
                        if (worms[i].enabled)
                        {
                            allWormsDisabledOrDead = false;
                            break;
                        }
                    }
                    if (allWormsDisabledOrDead)
                    {
                        AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.TerritorySuicidal);
                    }
                }

                // The death effect runs from the worm's screen position towards the screen centre
                // of its starting node, using the player's colour.
                particleEffectManager.addParticleEffect(new PlayerDeadEffect(speed, deadWorm.ScreenPosition,
                                  board.getNode(deadWorm.getStartPosition()).screenPositionC,
                                  deadWorm.tomCoreInfo.playerColor));
                // Clears this worm's current and previous absorption-radius flags on every energy
                // bumper particle of every search line, so no particle still counts the dead worm
                // as within its radius.
                if ((board != null) && (board.searchLines != null))
                {
                    int numSearchLines = board.searchLines.Count;
                    for (int i = 0; i < numSearchLines; i++)
                    {
                        SearchLine searchLine = board.searchLines[i];
                        if ((searchLine.energyBumper.particles != null) &&
                            (searchLine.energyBumper.particles.Count > 0))
                        {
                            foreach (EnergyBumperParticle particle in searchLine.energyBumper.particles)
                            {
                                if (particle.withinAbsorbtionRadius[deadWorm.creatureNum])
                                {
                                    particle.withinAbsorbtionRadius[deadWorm.creatureNum] = false;
                                    particle.withinAbsorbtionRadiusLast[deadWorm.creatureNum] = false;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handler for the static tile-rotated event. The rotated tile's owner becomes the glory
        /// worm whether or not the screen is active; the sound plays only while it is active.
        /// </summary>
        private void OnTileRotate(Object sender, System.EventArgs evt)
        {
            PuzzleTile tile = (PuzzleTile)sender;

            gloryWorm = tile._owner;

            if (IsScreenActive)
            {
                PlayTileRotationSound();
            }
        }
        #endregion


        /// <summary>
        /// Subscribes fresh delegates to the static events and the worm events. This must be paired
        /// with RemoveEventHandlers before the screen goes away, or the static events keep calling
        /// this instance.
        /// </summary>
        public override void AddEventHandlers()
        {
            base.AddEventHandlers();
            CountdownFinishedEvent += new CountdownFinished(ActivityStarted);
            EnterPostEvent += new EnterPost(EnteredPostActivity);
            Tile.TileRotatedEvent += new TileRotateHandler(OnTileRotate);
            if (GlobalSettings.gameMode == GameMode.Puzzle)
            {
                // Only the first worm of the board's game is watched for low-energy flashes.
                board.wormGame.worms[0].Flashed += new EventHandler(OnWormFlash);
            }

            foreach (Tom worm in worms)
            {
                worm.AddEventHandlers();
            }
        }

        /// <summary>
        /// Removal builds new delegates with the same target and method; delegate equality in C#
        /// makes these match the ones added earlier.
        /// </summary>
        public override void RemoveEventHandlers()
        {
            base.RemoveEventHandlers();
            CountdownFinishedEvent -= new CountdownFinished(ActivityStarted);
            EnterPostEvent -= new EnterPost(EnteredPostActivity);
            Tile.TileRotatedEvent -= new TileRotateHandler(OnTileRotate);
            // The extra checks let teardown run even when the board or its worm list is gone or
            // empty.
            if (GlobalSettings.gameMode == GameMode.Puzzle &&
                board != null &&
                board.wormGame != null &&
                board.wormGame.worms.Count > 0)
            {
                board.wormGame.worms[0].Flashed -= new EventHandler(OnWormFlash);
            }
            foreach (Tom worm in worms)
            {
                worm.RemoveEventHandlers();
            }
        }

        private bool gameOver;
        public override void SetGameOver(string gameOverMessage)
        {
            // Game over runs only once per round (Reset clears it), so calls from both the clock
            // and a failure path do not stack failure screens.
            if (gameOver)
            {
                return;
            }
            gameOver = true;

            // Every worm is killed and all particle effects cleared before the failure screen is
            // queued.
            foreach (Tom worm in worms)
            {
                worm.Kill();
            }
            particleEffectManager.clearAllParticleEffects();
            ScreenManager.AddScreen(new PuzzleFailureScreen(this), ControllingPlayer);
            // The skip reminder is considered only on an unsolved, unskipped story node, with skip
            // tokens left, when story data exists for the current campaign and the reminder hasn't
            // been shown before.
            if ((areaMapData.activatedNode != null) &&
                !areaMapData.activatedNode.isSolved &&
                !areaMapData.activatedNode.isSkipped &&
                (areaMapData.SkipTokens > 0) &&
                DataManagement.CurrentGameData.StoryDataDict != null &&
                DataManagement.CurrentGameData.StoryDataDict.ContainsKey(GlobalSettings.currentCampaignType))
            {
                NameValuePairData options = DataManagement.CurrentGameData.StoryDataDict[GlobalSettings.currentCampaignType].Options;
                if (!options.GetValueAsBool("SkipReminderMessageShown"))
                {
                    Billboards storyTempBillBoards = DataManagement.CurrentGameData.StoryDataDict[GlobalSettings.currentCampaignType].Billboards;
                    var mapDict = storyTempBillBoards.MapDict;
                    // The play count and time are read from the saved billboard record for this
                    // area and level. If there is no record, no reminder is shown.
                    if (mapDict.ContainsKey(areaMapData.activatedNode.nodeArea))
                    {
                        var mapNodes = storyTempBillBoards.MapDict[areaMapData.activatedNode.nodeArea].MapNodes;
                        if (mapNodes.ContainsKey(areaMapData.activatedNode.levelNumberToLoad))
                        {
                            int numPlays = storyTempBillBoards.MapDict[areaMapData.activatedNode.nodeArea].MapNodes[areaMapData.activatedNode.levelNumberToLoad].numberOfPlays;
                            double timelvplayed = storyTempBillBoards.MapDict[areaMapData.activatedNode.nodeArea].MapNodes[areaMapData.activatedNode.levelNumberToLoad].timeLevelPlayed;
                            // More than one play is needed, plus either at least four plays or at
                            // least 120 s of play. For example, 2 plays and 150 s shows the
                            // reminder; 3 plays and 60 s doesn't.
                            if (numPlays > 1)
                            {
                                if ((numPlays >= 4) || (timelvplayed >= 120.0))
                                {
                                    var messageBox =
                                        new MessageBoxScreen("Don't forget: You have " + areaMapData.SkipTokens + " skips available!\r\n\r\n" +
                                                             "If you'd like to take a break from this level, use one of your skips\r\n" +
                                                             "and you can come back later.", false);
                                    // Storing the option before queuing the message means the
                                    // reminder appears at most once per campaign.
                                    DataManagement.SetStoryOption(GlobalSettings.currentCampaignType, "SkipReminderMessageShown", true);
                                    ScreenManager.AddScreen(messageBox, ControllingPlayer);
                                }
                            }
                        }
                    }
                }
            }
            GameAudio.PlaySFX(SFXtracks.LevelFail);
        }
        #region Status Methods

        /// <summary>
        /// Puzzle rounds finish in two calls. The first call after the circuit is fully energized
        /// starts the victory lap: it raises the post event, checks the achievements and kills the
        /// worms. A later call, while still on the lap, queues the victory screen. Territory rounds
        /// end when the claimable tiles are all held (free-for-all) or held by one leader (battle).
        /// </summary>
        public override void checkVictoryCondition()
        {
            short numOfTerritoryOrSourceTiles = 0;
            if (!levelComplete)
            {
                if (GlobalSettings.gameMode == GameMode.Puzzle)
                {
                    // Once onVictoryLap is set, this branch is taken on every call even if the
                    // circuit is no longer energized, so the lap always ends with the victory
                    // screen. In testing mode, neither step runs.
                    if (onVictoryLap || board.circuitCompletelyEnergized())
                    {
                        if (!globalSettings.testing)
                        {
                            if (!onVictoryLap)
                            {
                                onVictoryLap = true;

                                EnterPostEvent(this, System.EventArgs.Empty);

                                // Each achievement is tied to one area and one relative level
                                // index in the current campaign. The no-energy-stolen award for
                                // area six also requires the single-player campaign.
                                if ((board.glitchesDropped == 0) &&
                                    (AreaMapData.GetInstance().activatedNode != null) &&
                                    (AreaMapData.GetInstance().activatedNode.nodeArea == Area.AreaTwo) &&
                                    AreaMapData.AreaLevels.GetRelativeIndex(AreaMapData.GetInstance().activatedNode.nodeArea, GlobalSettings.currentCampaignType, AreaMapData.GetInstance().activatedNode.levelNumberToLoad) == 4)
                                {
                                    AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.NoGlitchesDropped2_05);
                                }

                                if ((board.energyPelletsStolen == 0) && (AreaMapData.GetInstance().activatedNode != null))
                                {
                                    if ((AreaMapData.GetInstance().activatedNode.nodeArea == Area.AreaThree) &&
                                        AreaMapData.AreaLevels.GetRelativeIndex(AreaMapData.GetInstance().activatedNode.nodeArea, GlobalSettings.currentCampaignType, AreaMapData.GetInstance().activatedNode.levelNumberToLoad) == 3)
                                    {
                                        AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.NoEnergyStolen3_04);
                                    }
                                    if ((AreaMapData.GetInstance().activatedNode.nodeArea == Area.AreaFour) &&
                                        AreaMapData.AreaLevels.GetRelativeIndex(AreaMapData.GetInstance().activatedNode.nodeArea, GlobalSettings.currentCampaignType, AreaMapData.GetInstance().activatedNode.levelNumberToLoad) == 4)
                                    {
                                        AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.NoEnergyStolen4_05);
                                    }
                                    if ((GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayerCampaign) && (AreaMapData.GetInstance().activatedNode.nodeArea == Area.AreaSix) &&
                                        AreaMapData.AreaLevels.GetRelativeIndex(AreaMapData.GetInstance().activatedNode.nodeArea, GlobalSettings.currentCampaignType, AreaMapData.GetInstance().activatedNode.levelNumberToLoad) == 4)
                                    {
                                        AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.NoEnergyStolen6_05);
                                    }
                                }

                                if ((board.deathCount == 0) &&
                                    (AreaMapData.GetInstance().activatedNode != null) &&
                                    (AreaMapData.GetInstance().activatedNode.nodeArea == Area.AreaSix) &&
                                    AreaMapData.AreaLevels.GetRelativeIndex(AreaMapData.GetInstance().activatedNode.nodeArea, GlobalSettings.currentCampaignType, AreaMapData.GetInstance().activatedNode.levelNumberToLoad) == 9)
                                {
                                    AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.NoDeaths6_10);
                                }
                                // Killing the worms starts the victory lap; levelComplete stays
                                // false so the next call can reach the else branch.
                                foreach (Tom worm in worms)
                                {
                                    worm.Kill();
                                }
                            }
                            else
                            {
                                // Second step: the pulse sound stops, the worms are handed to the
                                // role distributor, and the victory screen is queued over this
                                // board. levelComplete then blocks any further checks.
                                GameAudio.StopPulse();
                                RoleDistributor.Instance.SetWormList(worms);
                                CircuitVictoryScreen victory = new CircuitVictoryScreen(this);
                                victory.setBgBoard(board);
                                ScreenManager.AddScreen(victory, ControllingPlayer);
                                levelComplete = true;
                                onVictoryLap = false;
                            }
                            return;
                        }
                    }
                    else if (onVictoryLap)
                    {
                        return;
                    }
                }
                else if (GlobalSettings.gameMode == GameMode.Territory)
                {
                    // Claimable tiles are all tiles minus territory energy-source tiles. For
                    // example, 40 tiles with 4 sources gives 36 to claim.
                    numOfTerritoryOrSourceTiles = (short)(board.getTileCount() - board.energySourceTerritoryTiles.Count);
                    short[] territoryCount = board.getTerritoryCount();
                    if (globalSettings.territoryMode == TerritoryMode.FreeForAll)
                    {
                        int territoryCountTotal = 0;
                        int numOfTerrCount = territoryCount.Length;
                        for (int i = 0; i < numOfTerrCount; i++)
                        {
                            territoryCountTotal += territoryCount[i];
                        }
                        // In free-for-all, the round ends once every claimable tile is held by
                        // someone. A leader goes through playerIndexToArrayIndexDict; a tie (-1)
                        // is passed on as it is, as in ClockFinished.
                        if (territoryCountTotal == numOfTerritoryOrSourceTiles)
                        {
                            RoleDistributor.Instance.SetWormList(worms);
                            GameAudio.StopSFX(SFXtracks.EnergyDanger);
                            short leader = board.getTerritoryLeader();
                            ScreenManager.AddScreen(new UberClaimScreen(
                                new ElimResultMenuScreen(leader >= 0 ? playerIndexToArrayIndexDict[(PlayerIndex)leader] : leader,
                                                         board.getTerritoryCount(), board.getTerritoryPlaces(),
                                                         numOfTerritoryOrSourceTiles,this), 
                                                         "Infection Domination"),
                                ControllingPlayer);
                            levelComplete = true;

                            EnterPostEvent(this, System.EventArgs.Empty);
                        }
                    }
                    else if (globalSettings.territoryMode == TerritoryMode.Battle)
                    {
                        // In battle mode a round ends early only when a single leader (index ≥ 0)
                        // holds every claimable tile. The clock is stopped first, so ClockFinished
                        // won't run for this round.
                        int territoryLeader = board.getTerritoryLeader();
                        if (territoryLeader >= 0)
                        {
                            if (territoryCount[territoryLeader] == numOfTerritoryOrSourceTiles)
                            {
                                roundClock.Stop();
                                GameAudio.StopSFX(SFXtracks.EnergyDanger);
                                short gloryPlayerArrayIndex = playerIndexToArrayIndexDict[(PlayerIndex)board.getTerritoryLeader()];
                                // The domination winner's slot 17 counter is set to 100 and their
                                // win tally raised, using the worm-array index mapped from the
                                // leader's player index.
                                worms[gloryPlayerArrayIndex].RoleAccList[17].Count = 100;
                                PlayerWinCount[gloryPlayerArrayIndex]++;
                                RoleDistributor.Instance.SetWormList(worms);
                                LoadTerritoryVictoryScreen(gloryPlayerArrayIndex, board.getTerritoryCount(),
                                    board.getTerritoryPlaces(), numOfTerritoryOrSourceTiles, true);
                                levelComplete = true;
                                foreach (Tom worm in worms)
                                {
                                    worm.Kill();
                                }
                                EnterPostEvent(this, System.EventArgs.Empty);
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Callback from the round clock. In territory mode it counts the tiles, records the
        /// leader's win and shows the result screen. In other modes outside testing it calls
        /// SetGameOver. In every case all worms are killed afterwards.
        /// </summary>
        public virtual void ClockFinished()
        {
            if (GlobalSettings.gameMode == GameMode.Territory)
            {
                RoleDistributor.Instance.SetWormList(worms);
                board.updateTerritoryCount();

                // The leader is turned from a player index into a worm-array index before counting
                // a win. A negative leader is passed on unchanged to the victory screen. The total
                // tile count given here leaves out source tiles, as in checkVictoryCondition.
                short gloryPlayer = board.getTerritoryLeader();
                if (gloryPlayer >= 0)
                {
                    gloryPlayer = playerIndexToArrayIndexDict[(PlayerIndex)board.getTerritoryLeader()];
                    PlayerWinCount[gloryPlayer]++;
                }

                // The post event is raised before the result screen is queued, so inPost is
                // already set when that screen appears.
                EnterPostEvent(this, System.EventArgs.Empty);
                LoadTerritoryVictoryScreen(gloryPlayer, board.getTerritoryCount(), board.getTerritoryPlaces(), (short)(board.getTileCount() - board.energySourceTerritoryTiles.Count), false);
            }
            else if (!globalSettings.testing)
            {
                SetGameOver("Out Of Time! Try Again.");
            }

            foreach (Tom worm in worms)
            {
                worm.Kill();
            }
        }

        public virtual void LoadTerritoryVictoryScreen(short winningPlayer, short[] territoryCount,
            short[] territoryPlaces, short tileCount, bool isDominationWin)
        {
            // The result screen is opened for the controlling player given by the active-player
            // settings, not for the screen's ControllingPlayer.
            PlayerIndex controllingPlayer = (PlayerIndex)globalSettings.activePlayers.GetControllingPlayer();

            GameScreen result = new TerritoryVictoryScreen(winningPlayer,
                    territoryCount, territoryPlaces, tileCount,this);
            // A domination win wraps the result screen in an UberClaimScreen. The
            // InfectionDomination achievement is awarded only when more than one player is active.
            if (isDominationWin)
            {
                if (globalSettings.activePlayers.Count > 1)
                {
                    AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.InfectionDomination);

                }
                result = new UberClaimScreen(result, "Infection Domination", winningPlayer);
            }
            ScreenManager.AddScreen(result, controllingPlayer);
        }

        /// <summary>
        /// Adds up each worm's counter at slot 1 in puzzle mode, or slot 10 in territory mode, and
        /// returns the sum.
        /// </summary>
        public int TallyDeaths()
        {
            int rtn = 0;
            int idx = GlobalSettings.gameMode == GameMode.Puzzle ? 1 : 10;
            foreach (Tom worm in worms)
            {
                rtn += worm.RoleAccList[idx].Count;
            }

            return rtn;
        }

        /// <summary>
        /// Handler for the post event. It sets inPost, which stops play-time building up in Update.
        /// On a puzzle story node it also counts the play, counts a play before the win while the
        /// node is unsolved, and saves.
        /// </summary>
        public void EnteredPostActivity(Object sender, System.EventArgs eventArgs)
        {
            inPost = true;
            if ((GlobalSettings.gameMode == GameMode.Puzzle) && (areaMapData.activatedNode != null))
            {
                areaMapData.activatedNode.numberOfPlays += 1;
                if (!areaMapData.activatedNode.isSolved)
                {
                    areaMapData.activatedNode.playsBeforeWin += 1;
                }

                DataManagement.Save();

                // In multiplayer, slot 3 becomes each worm's share of owned tiles, and the last
                // rotator (if any) gets a 1 in slot 4.
                if (IsMultiplayer)
                {
                    TileCount();
                    TallyDeaths();
                    if (gloryWorm != null) gloryWorm.RoleAccList[4].Count = 1;
                }
            }
        }

        /// <summary>
        /// Builds and starts two HUD-wide pulses and ten pairs of capsule pulses, all with the same
        /// timing values and the given glow colour. Update and Draw process them only in puzzle
        /// mode.
        /// </summary>
        public override void StartHudEnergize(Color GlowColor)
        {
            hudFlickerTransition1 = new PulseTransition(ScreenManager.SpriteBatch, puzzleHudRect, puzzleGlowHudRect, puzzleHudTexture, hudGlowTexture1,
                                            2, 0.025f, 0.025f, 0.05f, 0.4f, Color.White, GlowColor);
            hudFlickerTransition2 = new PulseTransition(ScreenManager.SpriteBatch, Rectangle.Empty, puzzleGlowHudRect, null, hudGlowTexture2,
                                            2, 0.025f, 0.025f, 0.05f, 0.4f, Color.White, GlowColor, true);

            hudCapsuleFlickerTransition1List = new List<ITransitionFixedLength>();
            hudCapsuleFlickerTransition2List = new List<ITransitionFixedLength>();

            Vector2 capsuleModifier = Vector2.Zero;
            // Capsules step right by half the glow width minus one. With a 30-px texture the step
            // is 14, so the ten capsules start at x = 370, 384, …, 496, all at y = 85 minus half
            // the texture height.
            capsuleModifier.X = capsuleGlowTexture1.Width / 2 - 1;

            for (int i = 0; i <= 9; i++)
            {
                int offsetX = (int)(i * capsuleModifier.X);
                int offsetY = (int)(capsuleGlowTexture1.Height / 2);

                Rectangle hudCapsuleDestRect = new Rectangle((int)CapsuleBasePosition.X + offsetX, (int)CapsuleBasePosition.Y - offsetY, currentGlowEnergyRectangle.Width,
                                                currentGlowEnergyRectangle.Height);
                hudCapsuleFlickerTransition1List.Add(new PulseTransition(ScreenManager.SpriteBatch, Rectangle.Empty, hudCapsuleDestRect, null, capsuleGlowTexture1,
                                                                         2, 0.025f, 0.025f, 0.05f, 0.4f, Color.White, GlowColor, true));
                hudCapsuleFlickerTransition2List.Add(new PulseTransition(ScreenManager.SpriteBatch, Rectangle.Empty, hudCapsuleDestRect, null, capsuleGlowTexture2,
                                                                         2, 0.025f, 0.025f, 0.05f, 0.4f, Color.White, GlowColor, true));
            }

            // Everything is started here, because Update and Draw only handle transitions that
            // have started.
            hudFlickerTransition1.Start();
            hudFlickerTransition2.Start();

            foreach (ITransitionFixedLength transition in hudCapsuleFlickerTransition1List)
            {
                transition.Start();
            }

            foreach (ITransitionFixedLength transition in hudCapsuleFlickerTransition2List)
            {
                transition.Start();
            }
        }

        private void board_SourcesInitializedEvent(Object sender, System.EventArgs e)
        {
        }

        private void board_RedTileActivated(Object sender, System.EventArgs e)
        {
        }

        private static bool WTF = false;
        #endregion

    }
}
