/*
 * Runs the game loop. The constructor sizes the back buffer, reads command-line switches, hooks
 * exit and window-resize handling and adds the ScreenManager component that runs the screens.
 * Initialize sets samplers and the viewport, fetches the singletons and tries to start Steam;
 * LoadContent loads shared audio and textures and queues the splash story screen. Update waits for
 * a save slot, loads saved data once, then keeps the asset loader and host interface running and
 * handles the fullscreen and leaderboard keys. Draw shows a pause image while unfocused during
 * video, otherwise the screens plus an optional FPS readout; exit stops audio and saves.
 */
#define TRIAL

using System;
using System.Reflection;
using System.Text;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Linq;
using CircuitGame.HelperRoutines;

namespace CircuitGame
{
    /// <summary>
    /// The main game implementation.
    /// </summary>
    public class GameStateManagementGame : Game
    {
        #region Fields

        /// <summary>
        /// Created in the constructor; the maximize handler toggles it and the fullscreen confirm
        /// dialog passes it by ref to RefreshDisplayProperties.
        /// </summary>
        GraphicsDeviceManager graphics;
        ScreenManager screenManager;

        SpriteBatch spriteBatch; //can be accessed with screenManager.spriteBatch if needed

        /// <summary>
        /// Found by reflection in Initialize; GetMethod returns null when Game has no such
        /// non-public instance method, and any exception from the lookup is ignored.
        /// </summary>
        MethodInfo gameHostActivateMethod;


        //stuff for fps display
        float fpsCalculated = 0;					// it is the counter for fps
        /// <summary>
        /// fpsDisplay holds the frame count of the last full second; fpsTotalTime adds up seconds
        /// toward the next rollover.
        /// </summary>
        float fpsDisplay = 0;
        double fpsTotalTime = 0;
        /// <summary>
        /// Set by the /stats switch; it also decides whether Initialize creates fpsMessageSB, which
        /// Draw then uses under the same check.
        /// </summary>
        bool enableFPSDraw = false;

        long changeInMemoryUsage = 0;
        long currentMemoryUsage = 0;
        long previousMemoryUsage = 0;
        long previousStatDrawMemUsed = 0;

        Vector2 memoryPosition = new Vector2(0, 50);


        StringBuilder fpsMessageSB;
        Viewport screenVP;
        GlobalSettings globalSettings;
        InputState input;

        /// <summary>
        /// True while this class changes the window size itself, so Window_ClientSizeChanged
        /// returns early for the size events that change raises.
        /// </summary>
        bool systemInitiatedScreenSizeChange = false;
        GameScreen appFailureScreen = null;

        /// <summary>
        /// Filled from the /host switch in ReadSwitches.
        /// </summary>
        GameHostTypeEnum hostTypeOverride = GameHostTypeEnum.None;
        bool isHostTypeOverriden = false;

        /// <summary>
        /// Set by /console and passed to the Steam initialization in Initialize.
        /// </summary>
        bool showDebugConsoleWindow = false;

        string messageException = string.Empty;
        Texture2D lostFocusOnVideoImage = null;

        /// <summary>
        /// Stays true until saved data loads; Update sets it back to true while the save slot is
        /// -1.
        /// </summary>
        bool firstUpdate = true;
        #endregion


        #region - Steam Overrides -
        /// <summary>
        /// Defaults that ReadSwitches may turn off: the loading-screen choice copied into
        /// GlobalSettings in Initialize, save-data sending, and the launch version check that
        /// Update also gates on the saved checkVersion option.
        /// </summary>
        bool showLoadingScreenOverride = true;
        bool sendSaveDataOverride = true;
        bool checkForUpdateOverride = true;
        #endregion

        #region Initialization
        bool systemClose = false;
        bool showingCloseDialog = false;
        MessageBoxScreen closeWarning;

        public GameStateManagementGame()
        {
            // The back buffer size comes from the shared screen constants and is applied right
            // away.
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = CommonGraphicRoutines.SCREEN_WIDTH;
            graphics.PreferredBackBufferHeight = CommonGraphicRoutines.SCREEN_HEIGHT;
            graphics.ApplyChanges();


            Content.RootDirectory = "Content";
            // Read here, before Initialize and Update run, so every override is in place before it
            // is used.
            ReadSwitches(Environment.GetCommandLineArgs());

            #region - Exit -

            Exiting += new EventHandler<ExitingEventArgs>(GameStateManagementGame_Exiting);

            #endregion

            // Covers the full preferred back buffer; Initialize applies it to the device.
            screenVP = new Viewport(0, 0, graphics.PreferredBackBufferWidth, graphics.PreferredBackBufferHeight);

            // create the screen manager component.
            screenManager = new ScreenManager(this);
            screenManager.graphics = graphics;
            // Added as a game component so the framework runs it along with the game loop.
            Components.Add(screenManager);


            #region - Window Properties -
            // A maximize request is turned into a fullscreen toggle in Window_ClientSizeChanged.
            // The SDL window shows its maximize box only when it can be resized.
            Window.AllowUserResizing = true;

            Window.ClientSizeChanged += new EventHandler<EventArgs>(Window_ClientSizeChanged);
            #endregion
        }

        /// <summary>
        /// Reads the command-line switches; the program's own name comes first and is skipped.
        /// </summary>
        internal void ReadSwitches(string[] cmdLineArgs)
        {
            if ((cmdLineArgs != null) && (cmdLineArgs.Length > 1))
            {
                // Switches come in name and value pairs, so the index steps by two: for "/s on /h
                // steam", i is 1 for /s with value "on", then 3 for /h with value "steam". Names
                // are matched after lowering their case.
                for (int i = 1; i < cmdLineArgs.Length; i += 2)
                {
                    if (!string.IsNullOrEmpty(cmdLineArgs[i]))
                    {
                        switch (cmdLineArgs[i].ToLower())
                        {
                            case "/host":
                            case "/h":
                                {
                                    try
                                    {
                                        // Enum.Parse is told to ignore case; a value that names no
                                        // member throws, the exception is swallowed and the
                                        // override stays unset.
                                        hostTypeOverride = (GameHostTypeEnum)Enum.Parse(typeof(GameHostTypeEnum), cmdLineArgs[i + 1], true);
                                        isHostTypeOverriden = true;
                                    }
                                    catch (Exception)
                                    {
                                        //ignored cmdline arguement

                                    }
                                    break;
                                }

                            case "/console":
                            case "/c":
                                {
                                    // Any value other than "on", in any case, turns the option
                                    // off; the switches below follow the same rule.
                                    if (cmdLineArgs[i + 1].ToLower() == "on")
                                        showDebugConsoleWindow = true;
                                    else //disable it
                                        showDebugConsoleWindow = false;
                                    break;
                                }

                            case "/loadscreen":
                            case "/ls":
                                {
                                    //show loads for assets - == NoAssetLoads
                                    if (cmdLineArgs[i + 1].ToLower() == "on")
                                        showLoadingScreenOverride = true;
                                    else //disable it
                                        showLoadingScreenOverride = false;
                                    break;
                                }
                            case "/savedata":
                            case "/sd":
                                {
                                    if (cmdLineArgs[i + 1].ToLower() == "on")
                                        sendSaveDataOverride = true;
                                    else //disable it
                                        sendSaveDataOverride = false;
                                    break;
                                }
                            case "/stats":
                            case "/s":
                                {
                                    if (cmdLineArgs[i + 1].ToLower() == "on")
                                        enableFPSDraw = true;
                                    else //disable it
                                        enableFPSDraw = false;
                                    break;
                                }
                            case "/checkupdate":
                            case "/cu":
                                {
                                    if (cmdLineArgs[i + 1].ToLower() == "on")
                                        checkForUpdateOverride = true;
                                    else //disable it
                                        checkForUpdateOverride = false;
                                    break;
                                }
                            case "/out":
                                {
                                    if (cmdLineArgs.Length > (i + 1))
                                    {
                                        // The value is a '|'-separated list, e.g.
                                        // "lbscoresent|lbscorerequest" turns on both leaderboard
                                        // messages; unknown entries are skipped.
                                        string[] options = cmdLineArgs[i + 1].ToLower().Split(new char[] { '|' });
                                        for (int op = 0; op < options.Length; op++)
                                        {
                                            string cmdline = options[op];
                                            switch (cmdline)
                                            {
                                                case "lbscoresent":
                                                    {
                                                        GameStateData.HostInterface.cmdEnableLBScoreSentMsg = true;
                                                        break;
                                                    }
                                                case "lbscorerequest":
                                                    {
                                                        GameStateData.HostInterface.cmdEnableLBScoreRequestMsg = true;
                                                        break;
                                                    }
                                            }
                                        }

                                    }
                                    break;
                                }
                            default:
                                break;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Load your graphics content.
        /// </summary>
        protected override void Initialize()
        {

            // The builder exists only when /stats was on, which matches the check in Draw.
            if (enableFPSDraw)
                fpsMessageSB = new StringBuilder();


            // Both of the first two sampler slots use linear filtering with clamped texture
            // addressing.
            GraphicsDevice.SamplerStates[0] = SamplerState.LinearClamp;
            GraphicsDevice.SamplerStates[1] = SamplerState.LinearClamp;

            graphics.GraphicsDevice.Viewport = screenVP;

            // base.Initialize also runs LoadContent, so content loading happens before the
            // settings, messages and Steam setup below.
            base.Initialize();

                        globalSettings = GlobalSettings.GetInstance();
            input = InputState.GetInstance();

            HelperRoutines.CommonScreenLoads.Messages.Initalize();

            #region check for services, and fallback to NONE
            // Copies the /loadscreen choice into the global settings.
            GlobalSettings.showLoadingScreen = showLoadingScreenOverride;
            
            try
            {
                // Steam start-up gets the console flag; its result is discarded, and once it
                // returns without throwing the host type is set to None, while a throw leaves the
                // host type as it was.
                bool steamCommunityUsed = GameStateData.HostInterface.InitalizeSteam(showDebugConsoleWindow);
                GlobalSettings.gameHostType = GameHostTypeEnum.None;
            }
            catch (Exception)
            {
            }
            #endregion

            #region get hidden methods

            try
            {
                gameHostActivateMethod = typeof(Game).GetMethod("HostActivated", BindingFlags.NonPublic | BindingFlags.Instance);
            }
            catch (Exception exp)
            {
                //ignore
            }

            #endregion
        }



        /// <summary>
        /// Load your graphics content.
        /// </summary>
        protected override void LoadContent()
        {

            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);

            //load our tha tbasic ASSETS
            GameAudio.LCG(Content);
            
            Board.SetBoardData();

            SharedTextureContent.LGC(Content);
            GameAudio.Initialize();

            // Starts on the splash story screen with save slot 0, so Update's waiting branch is
            // skipped until other code sets the slot back to -1.
            StorySequence myStory = LevelDescription.GetInstance().splashScreenStory;
            screenManager.AddScreen(new LevelDescriptionScreen(myStory,false), PlayerIndex.One);
            GlobalSettings.saveSlotNumber = 0;
            // Image that Draw shows while the window is unfocused during video.
            lostFocusOnVideoImage = Content.Load<Texture2D>("video/pause_video") ;
            base.LoadContent();
        }



        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            // While the save slot is -1 only the asset loader and components run, and firstUpdate
            // is set again so saved data loads on the first update after a slot is chosen.
            if (GlobalSettings.saveSlotNumber == -1)
            {
                firstUpdate = true;
                HelperRoutines.CommonFileRoutines.BackgroundAssetLoader.Update(gameTime); //make sure we keep loading assets

                // The real update stuffs

                base.Update(gameTime);
                return;
            }

            // Update our data access
            if (firstUpdate)
            {

                // Loading is skipped while a Steam cloud conflict or failure is flagged;
                // firstUpdate stays true, so it is tried again on each update once both flags are
                // clear.
                if (!GlobalSettings.inSteamCloudConflictState && !GlobalSettings.inSteamCloudFailedState)
                {
                    // The Steam disconnected state is passed for both arguments.
                    bool gameDataSuccessfulLoad = DataManagement.Initialize(GlobalSettings.inSteamDisconnectedState, GlobalSettings.inSteamDisconnectedState);
                    if (gameDataSuccessfulLoad)
                    {
                        bool failedOnFullscreen = false;

                        if (!GlobalSettings.isNewData)
                        {
                            bool originalRequest = DataManagement.GetGameOptionBool("fullScreenEnabled",false);
                        }
                        // Applies the display settings stored in the loaded data.
                        CommonGraphicRoutines.RefreshDisplayPropertiesFromData(out failedOnFullscreen);
                        
                        #region Check for updates - (on launch)

                        // Check for updates
                        if (GlobalSettings.gameHostType == GameHostTypeEnum.None)
                        {

                            // The saved checkVersion option, default true, can only narrow the
                            // command-line choice: with /cu off neither the option read nor the
                            // check happens.
                            if (checkForUpdateOverride)
                                checkForUpdateOverride = DataManagement.GetGameOptionBool("checkVersion", true);

                            if (checkForUpdateOverride)
                                CommonDatabaseRoutines.BeginCheckIsVersionLatest();

                        }


                        #endregion


                        // Only a successful load clears firstUpdate and both Steam cloud flags.
                        firstUpdate = false;
                        GlobalSettings.inSteamCloudConflictState = false;
                        GlobalSettings.inSteamCloudFailedState = false;
                    }
                    else
                    {
                        //display a message that they failed to upgrade their save file.
                        //this is only if the upcaleOptions is enabled.
                        if (!GlobalSettings.inSteamCloudFailedState)
                            GlobalSettings.inSteamCloudConflictState = true;

                    }
                }
            }
            // Runs on every update after the slot check, whether or not data has loaded.
            HelperRoutines.CommonFileRoutines.BackgroundAssetLoader.Update(gameTime); //make sure we keep loading assets

            // The host interface is updated only when a host other than None is set.
            if (GlobalSettings.gameHostType != GameHostTypeEnum.None)
            {
                // Update our host interface
                GameStateData.HostInterface.Update(gameTime); //steam crap
            }

            // The game does nothing when it loses focus ...
            if (!this.IsActive && GlobalSettings.OptimizationSettings.inLostFocusStateOnVideo)
                return;
            
            // Reached with the flag set only when the window is active again, so the flag is
            // cleared and normal updating resumes.
            if (GlobalSettings.OptimizationSettings.inLostFocusStateOnVideo)
                GlobalSettings.OptimizationSettings.inLostFocusStateOnVideo = false;


            // Input is read only while the window has focus.
            if (this.IsActive)
                HandleInput(gameTime);

            base.Update(gameTime);
        }


        void HandleInput(GameTime gameTime)
        {
            PlayerIndex playerIndex;

            // Alt+Enter toggles fullscreen.
            if ((input.CurrentKeyboardStates[0].IsKeyDown(Keys.LeftAlt) || input.CurrentKeyboardStates[0].IsKeyDown(Keys.RightAlt)) && (input.CurrentKeyboardStates[0].IsKeyDown(Keys.Enter) && input.LastKeyboardStates[0].IsKeyUp(Keys.Enter)))
            {
                // Alt+Enter counts only on the frame Enter goes down, so holding it does not
                // repeat the toggle. The flag marks the resize as made here, so
                // Window_ClientSizeChanged ignores it until the flag is cleared at the end of this
                // block.
                systemInitiatedScreenSizeChange = true;

                // An existing option is toggled in place; without one, fullscreen is set on and
                // saved at once.
                if (DataManagement.CurrentGameData.Options.HasEntry("fullScreenEnabled"))
                    DataManagement.CurrentGameData.Options.ToggleBoolValue("fullScreenEnabled");
                else
                {
                    DataManagement.CurrentGameData.Options.SetValue("fullScreenEnabled", true);
                    DataManagement.Save(false);
                }


                bool failedOnFS = false;
                // When the refresh fails because of fullscreen, a confirm box is shown; accepting
                // sets the option on, forces the display refresh with true and saves.
                if (!CommonGraphicRoutines.RefreshDisplayPropertiesFromData(out failedOnFS))
                {
                    if (failedOnFS)
                    {
                        // ask the user if they want to try again to go to full screen.

                        MessageBoxScreen confirmGoFullScreen = new MessageBoxScreen("Your computer may not support playing this game in fullscreen.\r\n\r\nWould you like to continue with setting to fullscreen, anyway?", true);
                        ScreenManager.GetInstance().AddScreen(confirmGoFullScreen, null);

                        confirmGoFullScreen.Accepted += delegate {
                            // need to go to full screen
                            // Check Settings and Toggle fullscreen property
                            DataManagement.CurrentGameData.Options.SetValue("fullScreenEnabled", true);

                            //needs to here so that it's change is after it has been succesfully changed
                            CommonGraphicRoutines.RefreshDisplayProperties(true, ref graphics, out failedOnFS);
                            DataManagement.Save(false);

                        };

                    }
                }


                systemInitiatedScreenSizeChange = false;
                // Returns so the Steam key checks are skipped on the frame that toggled
                // fullscreen.
                return;
            }

            // Under Steam, when both key checks pass, Shift and then F, leaderboard scores start
            // downloading.
            if (GlobalSettings.gameHostType == GameHostTypeEnum.Steam)
            {
                if ((input.IsKeyPress(false, Keys.LeftShift, null, out playerIndex) ||
                                    input.IsKeyPress(false, Keys.RightShift, null, out playerIndex))
                                )
                {
                    if (input.IsKeyPress(true, Keys.F, null, out playerIndex))
                    {
                        GameStateData.HostInterface.LeaderboardObjects.StartDownloadingScores();
                    }
                }

                // This is here to force the overlay to pause the game - requires more work
                GameStateData.HostInterface.Steam.AVNTIsOverlayEnabled();
            }


        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            // Cleared to black every frame before anything is drawn.
            graphics.GraphicsDevice.Clear(Color.Black);

            // While unfocused during video only the pause image is drawn; the screens and the FPS
            // readout are skipped.
            if (!this.IsActive && GlobalSettings.OptimizationSettings.inLostFocusStateOnVideo)
            {
                if (GlobalSettings.OptimizationSettings.inLostFocusStateOnVideo)
                {
                    spriteBatch.Begin();
                    spriteBatch.Draw(lostFocusOnVideoImage, Vector2.Zero, Color.White);
                    spriteBatch.End();
                }
                return;
            }


            // Draws the components first, so the FPS text lands on top of them.
            base.Draw(gameTime);

            if (enableFPSDraw)
            {
                fpsMessageSB.Clear();

                // Counts draws per second: once the summed time reaches 1 the count is shown and
                // restarted, e.g. at 60 draws per second it settles near 60; time beyond the
                // second is dropped when the total resets to zero.
                fpsTotalTime += gameTime.ElapsedGameTime.TotalSeconds;
                if (fpsTotalTime >= 1)
                {
                    fpsTotalTime = 0;
                    fpsDisplay = fpsCalculated;
                    fpsCalculated = 0;
                }
                fpsCalculated++;

                fpsMessageSB.Append("FPS: ");
                fpsMessageSB.Append(fpsDisplay);

                // Nothing shows until the first second has passed and fpsDisplay has been set.
                if (fpsDisplay > 0)
                {
                    GC.GetTotalMemory(false);

                    spriteBatch.Begin();
                    // Drawn at the top-left corner at half scale in the screen manager's terminal
                    // font.
                    spriteBatch.DrawString(screenManager.terminalFont, fpsMessageSB.ToString(),
                        Vector2.Zero, Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                    spriteBatch.End();
                }
            }

        }

        /// <summary>
        /// Puts the Steam cloud offline screen on top and keeps it in appFailureScreen.
        /// </summary>
        private void DataManagement_SteamCloudVsLocalConflict(object sender, EventArgs e)
        {
            appFailureScreen = new IssueResolutionScreens.SteamCloudOfflineScreen();
            screenManager.AddScreen(appFailureScreen, null);
        }

        /// <summary>
        /// Puts the Steam file-in-use screen on top and keeps it in appFailureScreen.
        /// </summary>
        private void DataManagement_SteamLocalFileInUse(object sender, EventArgs e)
        {
            appFailureScreen = new IssueResolutionScreens.SteamFileInUseFailureScreen();
            screenManager.AddScreen(appFailureScreen, null);
        }
        /// <summary>
        /// Stops all audio first. Then, unless a Steam cloud conflict or failure is flagged, and
        /// only when a current or previous save slot exists, it records whether the close was
        /// normal and saves. Exceptions are swallowed so exiting goes on.
        /// </summary>
        void GameStateManagementGame_Exiting(object sender, EventArgs e)
        {
            try
            {
                GameAudio.StopAllSFX();
                GameAudio.StopCurrentBGM();
                GameAudio.StopWorldMapBGM();

                if (!GlobalSettings.inSteamCloudConflictState && !GlobalSettings.inSteamCloudFailedState)
                {
                    if (GlobalSettings.saveSlotNumber > -1 || GlobalSettings.saveSlotNumberPrevious > -1)
                    {
                        try
                        {
                            //flag this as an un-normal termination for until the game is saved.
                            if (!GlobalSettings.gameClosingOnHandledError && GlobalSettings.gameStartupComplete && !GlobalSettings.isStoryMode)
                                DataManagement.CurrentGameData.GameClosedNormally = true;
                            else
                                DataManagement.CurrentGameData.GameClosedNormally = false;

                            // The close counts as normal only when no handled error closed the
                            // game, startup had completed and story mode is off; Program sets the
                            // handled-error flag when Run throws.
                            DataManagement.Save(false);
                        }
                        catch (Exception dataAccessSaveException)
                        {
                            //cant save antyhing
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }

        }
        #endregion

        #region Full Screen with Locking Aspect Ratio
        /// <summary>
        /// Only size changes this class did not start are handled. A maximized window is restored
        /// through SDL, then fullscreen is toggled with the guard flag set, so the resize events
        /// raised by the toggle return early.
        /// </summary>
        private void Window_ClientSizeChanged(object sender, EventArgs e)
        {
            try
            {
            if (systemInitiatedScreenSizeChange)
                return;

            // Tests the maximized bit in the SDL window flags.
            if ((InteropWrappers.SDL_GetWindowFlags(Window.Handle) & InteropWrappers.SDL_WINDOW_MAXIMIZED) != 0)
            {
                InteropWrappers.SDL_RestoreWindow(Window.Handle);
                systemInitiatedScreenSizeChange = true;
                graphics.ToggleFullScreen();
                systemInitiatedScreenSizeChange = false;
            }

            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion

        void steam_SteamOverlayOn(object sender, EventArgs e)
        {
        }
        void steam_SteamOverlayOff(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Shuts Steam down only when Steam is the host type, then lets the base class dispose the
        /// game.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (GlobalSettings.gameHostType == GameHostTypeEnum.Steam)
            {
                AVNTSteamWrapper.Steam.Shutdown();
            }
            base.Dispose(disposing);
        }
    }
}
