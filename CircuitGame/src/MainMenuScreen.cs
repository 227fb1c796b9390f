/*
 * Builds the game's main menu and resets shared game state each time the menu is created. The
 * constructor adds the menu entries in display order, wires their handlers, clears story and
 * testing flags, starts or keeps the menu music, and resets game state, controller objects and
 * input mappings. LoadContent loads the title texture and a scripted picture viewer. The first
 * Update shows the background and one-time audio-warning and upgrade messages. The handlers write
 * global mode settings, push or load the next screen, mark the menu as left and hide the picture
 * viewer; cancelling exits the game.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CircuitGame.GameScreens.BillboardScreens;
using CircuitGame.HelperRoutines;
using static CircuitGame.Players;
using CircuitGame.OtherScreens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using static CircuitGame.HelperRoutines.CommonFileRoutines;

namespace CircuitGame
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    internal class MainMenuScreen : MenuScreen
    {
        #region static properties

        /// <summary>
        /// Names the one texture this screen reads; the same path is loaded through
        /// BackgroundAssetLoader in LoadContent.
        /// </summary>
        public static List<String> GetAssetNameList()
        {
            List<String> tempList = new List<String>();
            tempList.Add("menus/main/title_avnt");
            return tempList;
        }

        #endregion

        #region private properties

        /// <summary>
        /// Shared settings object; the constructor, Initialize and most handlers write game mode,
        /// level and player settings into it.
        /// </summary>
        private GlobalSettings globalSettings = GlobalSettings.GetInstance();

        /// <summary>
        /// Created in the constructor, but its content is loaded only in LoadContent, after
        /// ScreenManager has been handed to it.
        /// </summary>
        private ExampleGame exampleGame; 

        private Texture2D title;
        private Texture2D betaTag;

        /// <summary>
        /// Makes the one-time block in Update run on the first call for this screen instance only.
        /// </summary>
        private bool firstUpdateCall = true;
        /// <summary>
        /// Set by the data-wipe key combination in HandleInput; once set, Draw shows two notice
        /// lines on every frame.
        /// </summary>
        private bool debugUserDataDeleted = false;

        #endregion

        #region constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public MainMenuScreen()
            : base(string.Empty)
        {
            // Selects the highlight bar style the base menu uses for the selected entry.
            highlightBarType = HighlightBarTypeEnum.MainMenuBar;


            // Create our menu entries.
            MenuEntry battleGameMenuEntry = new MenuEntry("Territory Battle");
            MenuEntry optionsMenuEntry = new MenuEntry("Options");
            MenuEntry extrasMenuEntry = new MenuEntry("Extras");

            // Hook up menu event handlers.
            battleGameMenuEntry.Selected += BattleGameMenuEntrySelected;
            optionsMenuEntry.Selected += OptionsMenuEntrySelected;
            extrasMenuEntry.Selected += extrasMenuEntry_Selected;

            // The story entries are created after the others but added first, so the order of the
            // Add calls gives the display order: Single Player Story, Cooperative Story, vs.
            // Battle, Options, Extras, then the optional upgrade entry.
            MenuEntry singlePlayerGameMenuEntry = new MenuEntry("Single Player Story");
            MenuEntry coopGameMenuEntry = new MenuEntry("Cooperative Story");

            singlePlayerGameMenuEntry.Selected += SinglePlayerGameMenuEntrySelected; 
            coopGameMenuEntry.Selected += CoopGameMenuEntrySelected; 

            MenuEntries.Add(singlePlayerGameMenuEntry);
            MenuEntries.Add(coopGameMenuEntry);
            battleGameMenuEntry.Text = "vs. Battle"; //added here so that it appears after the two story modes
            MenuEntries.Add(battleGameMenuEntry);
            MenuEntries.Add(optionsMenuEntry);
            MenuEntries.Add(extrasMenuEntry);

            // Only the None host type can add an upgrade entry, and only when an update has been
            // flagged; every other host type adds nothing here.
            switch (GlobalSettings.gameHostType)
            {
                case GameHostTypeEnum.None:
                    if (GlobalSettings.UpgradeSettings.PCUpdateAvailable)
                    {
                        MenuEntry menuUpdateAvailable = new MenuEntry("Upgrade Available!");
                        // Each selection opens a confirmation box, and accepting it opens the
                        // support website in the browser.
                        menuUpdateAvailable.Selected += (e, i) =>
                        {
                            MessageBoxScreen updateMessageBox = new MessageBoxScreen("Open a website with more information on how to get the update?", true, "open website", "cancel");
                            updateMessageBox.Accepted += (@as, bg) =>
                            {
                                CommonNetworkRoutines.OpenWebsite("http://www.game-support.example/support.html");
                            };
                            ScreenManager.AddScreen(updateMessageBox, null);
                        };
                        MenuEntries.Add(menuUpdateAvailable);
                    }
                    break;
                case GameHostTypeEnum.Steam:
                    break;
            }

            // Clears testing and story mode when the menu is built, since the story handlers set
            // isStoryMode to true before leaving the menu.
            globalSettings.testing = false;

            GlobalSettings.isStoryMode = false;
            // When audio is on, the first construction initializes audio. Later constructions stop
            // the pulse sound and restart the menu track only if it is not already playing, so
            // coming back to the menu does not restart music that is still running.
            if (GameAudio.AudioEnabled)
            {
                if (!GameAudio.IsInitialized())
                {
                    GameAudio.Initialize();
                }
                else
                {
                    GameAudio.StopPulse();
                    if (!GameAudio.IsBGMPlaying(BGMtracks.BGMstage_dexterity2))
                    {
                        GameAudio.StopCurrentBGM();
                        GameAudio.PlayBGM(BGMtracks.BGMstage_dexterity2);
                    }
                }
            }

            GlobalSettings.enableEmotionSoundsOnMainMenu = false;
            // The menu sets onMainMenu to true here, and each handler that leaves the menu for a
            // game or lobby sets it back to false.
            GlobalSettings.onMainMenu = true;

            // A demo game instance of the LastPlayed1 kind; its content is loaded alongside the
            // menu in LoadContent.
            exampleGame = new ExampleGame(ExampleGameType.LastPlayed1);

            GlobalSettings.currentGameScope = GameScope.Local;
            // Entries start 300 pixels down; Refresh sets this again after base.Refresh so the
            // position holds after a refresh.
            menuItemStartingPosition.Y = 300;

            // Clears shared game state and the input controller objects before the mapping resets
            // below, so the menu's input starts from default objects and mappings.
            GameState.ClearStateData();

            InputState.GetInstance().ResetControllerObjects();

            //reset all keyboard and controller mapping in-case we're coming back from a game
            PlayerInputMaps.ResetPlayerMappings();
            PlayerInputMaps.ResetKeyboardMapping();
        }

        #endregion

        #region public methods

        public override void LoadContent()
        {
            // ScreenManager is assigned only here, so it must be set before the example game loads
            // its content.
            exampleGame.ScreenManager = ScreenManager;
            exampleGame.LoadContent();
            title = BackgroundAssetLoader.GetTexture("menus/main/title_avnt");

            // Slides the picture viewer in from the right with the main menu script; the style is
            // switched to Scripted after the viewer is shown.
            CommonScreenLoads.ShowPictureViewer(Direction.Right, true, PictureViewerScriptBuilder.MainMenuScript);
            CommonScreenLoads.PictureViewer.currentViewerImageStyle = ViewerImageStyleEnum.Scripted;

            base.LoadContent();
        }

        public override void Initialize()
        {
            GlobalSettings.gameMode = GameMode.Puzzle;
            globalSettings.useRandomLevels = false;

            // Clamps the level count: a stored value of 0, or one above the number of puzzle
            // levels, is replaced by that number. Example: with 20 puzzle levels, 0 becomes 20, 5
            // stays 5 and 25 becomes 20.
            int maxLevels = globalSettings.currentLevel[0]; //current campaign total number of levels

            if (maxLevels < 1 || maxLevels > globalSettings.puzzleLevels.Count)
                maxLevels = globalSettings.puzzleLevels.Count;
            globalSettings.updateLevelSettings(maxLevels, GlobalSettings.gameMode);

            base.Initialize();
        }

        public override void Refresh()
        {
            base.Refresh();
            menuItemStartingPosition.Y = 300;
        }

        /// <summary>
        /// Updates the menu. On the first call it shows the background screen
        /// and any pending audio warning or update messages.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (firstUpdateCall)
            {
                bool eyeTest = false;
                // The flag is cleared before any screen is added, so none of these messages is
                // queued a second time.
                firstUpdateCall = false;

                // The background holds the embedded picture viewer that LoadContent set up.
                CommonScreenLoads.ShowBackgroundScreen(BackgroundScreenTypeEnum.EmbededPictureViewer);

                if (eyeTest == false)
                {
                    if (GlobalSettings.showAudioWarningMessage)
                    {
                        // The warning flag is cleared first, so the warning appears at most once
                        // even if this menu is built again.
                        GlobalSettings.showAudioWarningMessage = false;

                        var messageBox = new MessageBoxScreen(
                            "Oops!\r\n\r\n" +
                            "We encountered an error while attempting to initalize the game's sound.\r\n\r\n" +
                            "This might be an issue with your audio device, and you may wish to check that it is\r\n" +
                            "functioning properly. A reboot of your computer might also resolve the problem.\r\n\r\n" +
                            "You may continue playing, but all sound will be turned off until the next time\r\n" +
                            "the game is started." 
                        , false);
                        ScreenManager.AddScreen(messageBox, ControllingPlayer);
                    }

                    if (GlobalSettings.gameHostType == GameHostTypeEnum.None)
                    {
                        if (GlobalSettings.UpgradeSettings.PCUpdateAvailable)
                        {
                            bool showUpgradeMessage = false;

                            // Shows the upgrade message once per new version. With no stored
                            // value, or a stored version that differs from the new one, the new
                            // version is stored and saved and the message shown. Example: stored A
                            // and new B shows it and stores B; on the next start B equals B and
                            // nothing is shown.
                            object o = null;
                            // check whether the current options file contains the last version number we showed
                            if (DataManagement.CurrentGameData.Options.TryGetValue("lastShownUpdateMessage", out o))
                            {
                                // if for some reason it doesn't match, show the message again
                                string lastShownVersion = o.ToString();
                                if (!String.Equals(lastShownVersion, GlobalSettings.UpgradeSettings.NewAssemblyVersion))
                                {
                                    showUpgradeMessage = true;
                                    DataManagement.CurrentGameData.Options.SetValue("lastShownUpdateMessage", GlobalSettings.UpgradeSettings.NewAssemblyVersion);
                                    DataManagement.Save();
                                }
                            }
                            // otherwise, option shouldn't exist yet, so show the message!
                            else
                            {
                                showUpgradeMessage = true;
                                DataManagement.CurrentGameData.Options["lastShownUpdateMessage"] = GlobalSettings.UpgradeSettings.NewAssemblyVersion;
                                DataManagement.Save();
                            }

                            if (showUpgradeMessage)
                            {
                                var updateAvailableMessage = new MessageBoxScreen(
                                    "A newer version is available!"
                                + "\r\n" + "  - Current Version: " + GlobalSettings.UpgradeSettings.CurrentAssemblyVersion
                                + "\r\n" + "  - New Version: " + GlobalSettings.UpgradeSettings.NewAssemblyVersion
                                + "\r\n\r\n" +
                                    "Would you like to open a website for more information on how to get the update?\r\n\r\n" +
                                    "(you can also open the website from the main menu at a later time)"
                                    , true, "open website", "cancel");
                                // Accepting opens the same support website as the upgrade menu
                                // entry.
                                updateAvailableMessage.Accepted += (e, i) =>
                                {
                                    CommonNetworkRoutines.OpenWebsite("http://www.game-support.example/support.html");
                                };
                                ScreenManager.AddScreen(updateAvailableMessage, null);
                            }
                        }
                    }
                }
            }
        }

        public override void HandleInput(InputState input)
        {
            // pass input to the base first, as it now stores the current input state
            base.HandleInput(input);

            PlayerIndex playerIndex; //unused player index for input helper methods

            // Only the first keyboard state is read for the G shortcut.
            KeyboardState keyboardState = input.CurrentKeyboardStates[0];
            KeyboardState lastKeyboardState = input.LastKeyboardStates[0];

            // Edge-triggered: it fires only on the frame G goes down. It adds player 0 if there
            // are no active players, applies level settings for level number 74 in the current
            // mode, and loads an elimination room game.
            if (keyboardState.IsKeyDown(Keys.G) && !lastKeyboardState.IsKeyDown(Keys.G))
            {
                if (globalSettings.activePlayers.Count < 1)
                    globalSettings.activePlayers.AddPlayer(0);
                globalSettings.updateLevelSettings(74, GlobalSettings.gameMode);

                LoadingScreen.Load(ScreenManager, true, 0, new EliminationRoomGame());
            }

            // DEBUG FUNCTION : wipe all your player data
            if ((input.IsKeyPress(false, Keys.LeftControl, null, out playerIndex) || input.IsKeyPress(false, Keys.RightControl, null, out playerIndex)) &&
                (input.IsKeyPress(false, Keys.LeftAlt, null, out playerIndex) || input.IsKeyPress(false, Keys.RightAlt, null, out playerIndex)) && 
                input.IsKeyPress(true, Keys.Escape, null, out playerIndex) || //       keyboard override : Control + Alt + Escape
                
                input.IsButtonPress(false, Buttons.LeftTrigger, null, out playerIndex) &&
                input.IsButtonPress(false, Buttons.RightTrigger, null, out playerIndex) &&
                input.IsButtonPress(false, Buttons.LeftStick, null, out playerIndex) &&
                input.IsButtonPress(false, Buttons.RightStick, null, out playerIndex))
                //--------- controller override------------                
            {
                // Reached when Control and Alt are held as Escape is pressed, or when both
                // triggers and both stick buttons are pressed together; && binds tighter than ||,
                // so the keyboard group and the controller group are separate alternatives. The
                // save slot is deleted, data is reinitialized after a one-second pause, and the
                // Draw notice is switched on.
                StoredData.DeleteSlotData(GlobalSettings.saveSlotNumber);
                Thread.Sleep(1000);
                DataManagement.Initialize(true);
                debugUserDataDeleted = true;
            }
        }

        #endregion

        #region screen events

        /// <summary>
        /// Event handler for when the Single Player Game menu entry is selected.
        /// </summary>
        private void SinglePlayerGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Sets up a one-player puzzle story: fixed levels, news feed 0, player 0 as the only
            // active player and the single-player campaign type.
            GlobalSettings.gameMode = GameMode.Puzzle;
            globalSettings.useRandomLevels = false;

            GlobalSettings.isStoryMode = true;
            globalSettings.mapNews.setNewsFeed(0);

            globalSettings.activePlayers.Clear();
            globalSettings.activePlayers.AddPlayer(0);

            GlobalSettings.numPlayers = 1;
            GlobalSettings.currentCampaignType = CampaignTypeEnum.SinglePlayerCampaign;

            // The world map and characters are reset only when an area map instance already
            // exists; otherwise this step is skipped.
            if (AreaMapData.instanceExists())
            {
                AreaMapData areaMap = AreaMapData.GetInstance();
                areaMap.InitializeWorldMap();
                areaMap.InitializeCharacters();
            }

            // because our game mode is storyline, let's change our input mapping from default => all for player0 so the player can press any key, button to start
            InputState inputState = InputState.GetInstance();
            int resultIndex = -1;
            // Slot 0 is moved to PlayerIndex.Four and set to accept controller and all keyboard
            // input, and the controller that made the selection is then given PlayerIndex.One; if
            // no controller matches that real index, none is given One.
            inputState.controllerObjects[0].inputPlayerIndex = PlayerIndex.Four;
            inputState.inputTypes[0] = InputTypeEnum.ControllerAndAllKeyboard;
            if (inputState.TryGetControllerObjectByRealIndex(e.PlayerIndex, out resultIndex))
                inputState.controllerObjects[resultIndex].inputPlayerIndex = PlayerIndex.One;

            // The intro plays whenever multiplePlaysEnabled is true, which is the default.
            // Otherwise it plays only while playedIntroSP is false. Example: multiple plays off
            // and intro already played means the billboard screen loads directly.
            bool invokeIntroSequence = DataManagement.GetGameOptionBool("multiplePlaysEnabled",true);
            if (invokeIntroSequence == false)
            {
                invokeIntroSequence = !DataManagement.GetGameOptionBool("playedIntroSP",false);
            }

            // Every screen is removed before the next one is added, so the story or loading screen
            // starts with nothing beneath it.
            ScreenManager.RemoveAllScreens();
            if (invokeIntroSequence)
            {
                // start the opening sequence of the climax level - it has a scripted story defined
                StorySequence openingStory = LevelDescription.GetInstance().openingStory;
                ScreenManager.AddScreen(new LevelDescriptionScreen(openingStory, false), PlayerIndex.One);

                // The intro is marked as played and saved right away, so with multiple plays off
                // it is skipped from the next start on.
                DataManagement.SetGameOption("playedIntroSP", true);
                DataManagement.Save(false);
            }
            else
            {
                LoadingScreen.Load(ScreenManager, true, null, BillboardManager.GetInstance(true,true));
            }

            // ExitScreen is overridden below to hide the picture viewer before the base exit runs.
            ExitScreen();

            GlobalSettings.onMainMenu = false;
            CommonScreenLoads.HidePictureViewer();
        }

        private void SubmitFeedbackMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen("This will open a window in your browser.  Continue?",true);
            ScreenManager.AddScreen(confirmExitMessageBox,ControllingPlayer);
            confirmExitMessageBox.Accepted += (@as, i) =>
            RemoteDataScreen.OpenWebsite();

        }

        private void CoopGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Unlike the single-player path, this keeps the screen stack and pushes a players
            // screen on top, switching to the simple background and hiding the viewer first.
            CommonScreenLoads.ShowBackgroundScreen(BackgroundScreenTypeEnum.Simple);
            CommonScreenLoads.HidePictureViewer();
            GlobalSettings.gameMode = GameMode.Puzzle;
            globalSettings.useRandomLevels = false;

            GlobalSettings.isStoryMode = true;
            globalSettings.mapNews.setNewsFeed(0);

            ScreenManager.AddScreen(new PlayersScreen(false, true), null);
            GlobalSettings.onMainMenu = false;
        }

        void extrasMenuEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            // The extras assets are loaded before the extras screen is pushed, so they are in
            // memory when that screen draws.
            SharedTextureContent.LoadExtraMenuAssets();
            CommonScreenLoads.ShowBackgroundScreen(BackgroundScreenTypeEnum.Simple);
            CommonScreenLoads.HidePictureViewer();
            ScreenManager.AddScreen(new ExtrasMenuScreen(), e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the Online Play menu entry is selected.
        /// </summary>
        private void OnlineMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            GlobalSettings.gameMode = GameMode.Territory;

            GlobalSettings.currentGameScope = GameScope.Online;
            globalSettings.territoryMode = TerritoryMode.Campaign;
            globalSettings.useRandomLevels = true;
            globalSettings.SetDifficulty(globalSettings.localSettings.difficultyMode, GameSettingsMode.Local);
            CommonScreenLoads.LoadNetworkingClientServerConfigurationScreen();

            GlobalSettings.onMainMenu = false;
            CommonScreenLoads.HidePictureViewer();
        }

        /// <summary>
        /// Event handler for when the Send Data menu entry is selected.
        /// </summary>
        private void SendDataMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new RemoteDataScreen(), null);
            CommonScreenLoads.HidePictureViewer();
        }

        /// <summary>
        /// Event handler for when the Battle Game menu entry is selected.
        /// </summary>
        private void BattleGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {      
            //debugOnly limited to local play and AI
            GlobalSettings.gameMode = GameMode.Territory;
            // Sets territory battle mode in the settings before StartTerritoryGame receives the
            // selecting player and the same mode.
            globalSettings.territoryMode = TerritoryMode.Battle;

            CommonScreenLoads.StartTerritoryGame(e.PlayerIndex, TerritoryMode.Battle, false);

            GlobalSettings.onMainMenu = false;
            CommonScreenLoads.HidePictureViewer();
        }

        /// <summary>
        /// Event handler for when the Options menu entry is selected.
        /// </summary>
        private void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The simple background replaces the picture viewer background while the options
            // screen is shown.
            CommonScreenLoads.ShowBackgroundScreen(BackgroundScreenTypeEnum.Simple);
            CommonScreenLoads.HidePictureViewer();
            
            ScreenManager.AddScreen(new OptionsMenuScreen(true), null);
        }

        void steamMenuEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new HostConfigMenuScreen(), e.PlayerIndex);
            CommonScreenLoads.HidePictureViewer();
        }

        /// <summary>
        /// Event handler for when the puzzle debug menu entry is selected.
        /// </summary>
        private void PuzzleDebugMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            SharedTextureContent.LoadMPAssets();

            GlobalSettings.gameMode = GameMode.Puzzle;
            globalSettings.useRandomLevels = true;

            globalSettings.testing = true;

            globalSettings.SetDifficulty(globalSettings.localSettings.difficultyMode, GameSettingsMode.Local);

            ScreenManager.AddScreen(new ElimRoomMenuScreen(), e.PlayerIndex);

            GlobalSettings.onMainMenu = false;
            CommonScreenLoads.HidePictureViewer();
        }

        /// <summary>
        /// Event handler for when the Story Game menu entry is selected.
        /// </summary>
        private void StoryGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            GlobalSettings.gameMode = GameMode.Puzzle;
            globalSettings.useRandomLevels = false;

            GlobalSettings.isStoryMode = true;
            globalSettings.mapNews.setNewsFeed(0);
            ScreenManager.AddScreen(new PlayersScreen(), null);

            GlobalSettings.onMainMenu = false;
            CommonScreenLoads.HidePictureViewer();
        }

        /// <summary>
        /// Event handler for when the Play Game menu entry is selected.
        /// </summary>
        private void PlayGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            SharedTextureContent.LoadMPAssets();

            GlobalSettings.gameMode = GameMode.Puzzle;
            globalSettings.useRandomLevels = false;

            // because our game mode is storyline, let's change our input mapping from default => all for player0 so the player can press any key, button to start
            InputState inputState = InputState.GetInstance();
            int resultIndex = -1;
            inputState.controllerObjects[0].inputPlayerIndex = PlayerIndex.Four;
            inputState.inputTypes[0] = InputTypeEnum.ControllerAndAllKeyboard;
            if (inputState.TryGetControllerObjectByRealIndex(e.PlayerIndex, out resultIndex))
                inputState.controllerObjects[resultIndex].inputPlayerIndex = PlayerIndex.One;

            ScreenManager.AddScreen(new CampaignMenuScreen("Puzzle"), e.PlayerIndex);

            GlobalSettings.onMainMenu = false;
            CommonScreenLoads.HidePictureViewer();
        }

        /// <summary>
        /// Event handler for when the Tutorial menu entry is selected.
        /// </summary>
        private void TutorialMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            SharedTextureContent.LoadMPAssets();
            SharedTextureContent.LoadTerritoryAssets();

            GlobalSettings.gameMode = GameMode.Puzzle;
            globalSettings.useRandomLevels = false;
            globalSettings.updateLevelSettings(53, GlobalSettings.gameMode);

            ScreenManager.AddScreen(new ExampleGame(ExampleGameType.DemoTutorial), e.PlayerIndex);

            GlobalSettings.onMainMenu = false;
            CommonScreenLoads.HidePictureViewer();
        }

        /// <summary>
        /// When the user cancels the main menu, exit the game.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // Cancelling the main menu exits the game straight away, with no confirmation.
            ScreenManager.Game.Exit();
            CommonScreenLoads.HidePictureViewer();
        }

        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to exit" message box.
        /// </summary>
        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.Game.Exit();
            CommonScreenLoads.HidePictureViewer();
        }
        #endregion

        #region draw

        /// <summary>
        /// Draws the main menu title image, which isn't part of the transitions.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Draw the title image.
            ScreenManager.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            Color tintColor = Color.White;
            // The title's alpha follows TransitionAlpha and is premultiplied for the AlphaBlend
            // state, so the title fades in and out with the screen; it is drawn at its native size
            // at a fixed pixel position.
            tintColor.A = TransitionAlpha;
            tintColor = CommonGraphicRoutines.PreMultiplyAlpha(tintColor);
            ScreenManager.SpriteBatch.Draw(title, new Rectangle(94, 52, title.Width, title.Height), tintColor);

            if (debugUserDataDeleted)
            {
                // The notice is drawn at half scale in the top-left corner for as long as
                // debugUserDataDeleted stays set.
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, "PlayerData/UserSlot0.xml Deleted - Not all options can be applied mid-game, and a restart is recommended.", new Vector2(0,0), Color.White, 0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0f);
                ScreenManager.SpriteBatch.DrawString(ScreenManager.Font, "(not required for game settings, just for those options that are applied when the game starts, such as audio)", new Vector2(10,25), Color.White, 0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0f);
            }
            ScreenManager.SpriteBatch.End();

            // The base menu is drawn after this batch ends, so the menu entries appear over the
            // title.
            base.Draw(gameTime);
        }
        
        public override void ExitScreen()
        {
            // The picture viewer is hidden before the base exit runs, so it never stays on screen
            // once the menu leaves.
            CommonScreenLoads.HidePictureViewer();
          
            base.ExitScreen();
        }
        

        #endregion
        #region static methods

        /// <summary>
        /// this starts the bgm for the main menu
        /// </summary>
        public static void StartBGM()
        {
            // Plays the same track the constructor starts or keeps running.
            GameAudio.PlayBGM(BGMtracks.BGMstage_dexterity2);
        } 

        #endregion
    }
}
