/*
 * Static entry points that load menus, territory and networked screens, and shared overlays
 * through the ScreenManager singleton. One BackgroundScreen, one saving icon, one refreshing icon
 * and one picture viewer are created lazily and reused; later calls just toggle Enabled and
 * Visible. The networked screens are kept in public static fields, so other code can reach the
 * current instance, and each load replaces the one before. The nested Messages class keeps two
 * reusable controller-disconnect boxes whose cancel handlers are attached by Initalize.
 */
using System;
using System.Collections.Generic;
using CircuitGame.GameScreens.BillboardScreens;
using CircuitGame.GameStateData;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;
using CircuitGame.OtherScreens;
using Microsoft.Xna.Framework;

namespace CircuitGame.HelperRoutines
{
    public static class CommonScreenLoads
    {       
        private static RefreshingIcon RefreshingIcon;
        public static PictureViewerComponent PictureViewer;
        private static BackgroundScreen backgroundScreen;
        public static NetworkingClientServerConfigurationScreen NetworkingClientServerConfigurationScreenInstance = null;
        public static PlayersScreenNetworked PlayersScreenNetworkedInstance = null;
        public static ElimRoomMenuScreenNetworked ElimRoomMenuScreenNetworkedInstance = null;
        public static EliminationRoomGameNetworked EliminationRoomGameNetworkedInstance = null;
        public static TerritoryVictoryScreenNetworked TerritoryVictoryScreenNetworkedInstance = null;
        public static RoleResultScreenNetworked RoleResultScreenNetworkedInstance = null;
        #region Menu
        /// <summary>
        /// Uses the embedded picture viewer as the default background.
        /// </summary>
        public static void LoadMainMenu(ScreenManager ScreenManager)
        {
            LoadMainMenu(ScreenManager, BackgroundScreenTypeEnum.EmbededPictureViewer);
        }

        public static void LoadMainMenu(ScreenManager ScreenManager, BackgroundScreenTypeEnum backgroundType)
        {
            try
            {
                // Stops the pulse and the world map music before the menu loads, so neither
                // carries over into the menu.
                GameAudio.StopPulse();

                if (GameAudio.WorldMapBGMIsPlaying())
                {
                    GameAudio.StopWorldMapBGM();
                }

                // The same background screen is reused across loads; only its type changes.
                if (backgroundScreen == null)
                {
                    backgroundScreen = new BackgroundScreen();
                }

                backgroundScreen.backgroundType = backgroundType;
                // The background screen and the main menu are both handed to the loading screen.
                LoadingScreen.Load(ScreenManager, false, null, backgroundScreen, new MainMenuScreen());
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Shows the backdrop screen, creating it if needed.
        /// </summary>
        public static void ShowBackgroundScreen(BackgroundScreenTypeEnum backgroundScreenType)
        {
            // A newly created screen is not added to a manager here, and IsVisible is set only on
            // one that already exists.
            if (backgroundScreen == null)
            {
                backgroundScreen = new BackgroundScreen();
            }
            else
            {
                backgroundScreen.IsVisible = true;
            }

            backgroundScreen.backgroundType = backgroundScreenType;            
        }

        /// <summary>
        /// Hide the BackgroundScreen
        /// </summary>
        public static void HideBackgroundScreen()
        {
            // Does nothing if the background screen has never been created.
            if (backgroundScreen != null)
            {
                backgroundScreen.IsVisible = false;
            }
        }
         #endregion
        #region Multiplayer
        public static void LoadNetworkingClientServerConfigurationScreen()
        {
            NetworkingClientServerConfigurationScreenInstance = new NetworkingClientServerConfigurationScreen();
            ScreenManager.GetInstance().AddScreen(NetworkingClientServerConfigurationScreenInstance, null);
        }
        #endregion
        #region Level Loading

        public static void StartTerritoryGame(PlayerIndex? playerIndex, TerritoryMode territoryMode, bool allowNetworkedPlayers)
        {
            StartTerritoryGame(playerIndex, territoryMode, allowNetworkedPlayers, false, null);
        }

        /// <summary>
        /// When allowNetworkedPlayers is true, networkPlayerIndex must have a value, because the
        /// cast to PlayerIndex throws on null.
        /// </summary>
        public static void StartTerritoryGame(PlayerIndex? playerIndex, TerritoryMode territoryMode, bool allowNetworkedPlayers, bool isHost, PlayerIndex? networkPlayerIndex)
        {
            GlobalSettings globalSettings = GlobalSettings.GetInstance();
            ScreenManager screenManager = ScreenManager.GetInstance();

            // The game mode is set on the static field and the territory mode on the instance
            // before any screen is added.
            GlobalSettings.gameMode = GameMode.Territory;
            globalSettings.territoryMode = territoryMode;

            switch (territoryMode)
            {
                case TerritoryMode.Campaign:
                    globalSettings.useRandomLevels = true;
                    screenManager.AddScreen(new CampaignMenuScreen("Territory"), playerIndex);
                    break;
                case TerritoryMode.Battle:
                    globalSettings.useRandomLevels = true;

                    // Battle mode always turns on infinite lives in the current game options, then
                    // applies the local difficulty again.
                    DataManagement.CurrentGameData.Options["infiniteLives"] = true;
                    globalSettings.SetDifficulty(globalSettings.localSettings.difficultyMode, GameSettingsMode.Local);

                    if (allowNetworkedPlayers)
                    {
                        PlayersScreenNetworkedInstance = new PlayersScreenNetworked(false, isHost, (PlayerIndex)networkPlayerIndex);
                        screenManager.AddScreen(PlayersScreenNetworkedInstance, null);
                    }
                    else
                    {
                        screenManager.AddScreen(new PlayersScreen(), null);
                    }
                    // For TerritoryMode values other than these two, the modes are set but no
                    // screen is added.
                    break;
            }
        }

        public static void LoadElimRoomMenuScreenNetworked(bool isHost, PlayerIndex myPlayerIndex)
        {
            if (isHost)
            {
                ElimRoomMenuScreenNetworkedInstance = new ElimRoomMenuScreenNetworked(true, myPlayerIndex);
            }
            else
            {
                ElimRoomMenuScreenNetworkedInstance = new ElimRoomMenuScreenNetworked(false, myPlayerIndex);
            }

            ScreenManager.GetInstance().AddScreen(ElimRoomMenuScreenNetworkedInstance, null);
        }

        public static void LoadEliminationRoomGameNetworked(bool isHost, PlayerIndex playerIndex)
        {
            EliminationRoomGameNetworkedInstance = 
                new EliminationRoomGameNetworked(isHost, playerIndex);

            // Unlike the room menu, the networked game is shown through the loading screen.
            LoadingScreen.Load(ScreenManager.GetInstance(), true, null, EliminationRoomGameNetworkedInstance);
        }

        public static void LoadTerritoryVictoryScreenNetworked(bool isHost, PlayerIndex myPlayerIndex, short winningPlayer, short[] territoryCount, short[] territoryPlaces, short tileCount,
            bool isDominationWin, CircuitGame CircuitGame)
        {
            // The victory screen is always built; a domination win shows it wrapped in an
            // UberClaimScreen, passed as its first argument.
            TerritoryVictoryScreenNetworkedInstance = new TerritoryVictoryScreenNetworked(isHost, myPlayerIndex, winningPlayer,
                territoryCount, territoryPlaces, tileCount, CircuitGame);
            if (isDominationWin)
            {
                UberClaimScreen ubc = new UberClaimScreen(TerritoryVictoryScreenNetworkedInstance, "Infection Domination",
                (int)(winningPlayer));
                ScreenManager.GetInstance().AddScreen(ubc,
                                                        (PlayerIndex)GlobalSettings.GetInstance().activePlayers.GetControllingPlayer());
            }
            else
            {
                ScreenManager.GetInstance().AddScreen(TerritoryVictoryScreenNetworkedInstance,
                                                      (PlayerIndex)GlobalSettings.GetInstance().
                                                        activePlayers.GetControllingPlayer());
            }
        }

        public static void LoadRoleResultScreenNetworked(List<NetworkingClientServerConfigurationScreen.RollResultsData> roleResultDataList)
        {
            // A new CircuitGame built with null is passed by ref to the result screen.
            CircuitGame CircuitGame = new CircuitGame(null);
            RoleResultScreenNetworkedInstance = new RoleResultScreenNetworked(ref CircuitGame);

            // Set the role results in the manager based on the result server info list
            // This is a bit clunky, due to the fact that the PlayerInfo which is accepted into the result
            // Screen is client dependant, but if correctly done on each client, the results will show the
            // proper information per client.
            foreach (NetworkingClientServerConfigurationScreen.RollResultsData roleResult in roleResultDataList)
            {
                RoleResultScreenNetworkedInstance.RDistributor.SetRoleAward((int)(roleResult.playerIndex),
                    roleResult.roleType, roleResult.achievedRoleValue);
            }

            ScreenManager.GetInstance().AddScreen(RoleResultScreenNetworkedInstance,
                                            (PlayerIndex)GlobalSettings.GetInstance()
                                                                .activePlayers.GetControllingPlayer());
        }

        #endregion
        #region Special Screens
        private static SavingIcon SavingIcon;
        /// <summary>
        /// The first call creates the icon and adds it to Game.Components; later calls enable it
        /// again. Reset runs every time.
        /// </summary>
        public static void ShowSavingIcon()
        {
            ScreenManager screenManager = ScreenManager.GetInstance();
            if (SavingIcon == null)
            {
                SavingIcon = new SavingIcon(screenManager);
                screenManager.Game.Components.Add(SavingIcon);
            }
            else
            {
                SavingIcon.Enabled = true;
                SavingIcon.Visible = true;
            }
            SavingIcon.Reset();
        }

        /// <summary>
        /// Only disables and hides the icon; it stays in Game.Components for reuse.
        /// </summary>
        public static void HideSavingIcon()
        {
            if (SavingIcon != null)
            {
                SavingIcon.Enabled = false;
                SavingIcon.Visible = false;
            }
        }

        public static void ShowRefreshingIcon()
        {
            ScreenManager screenManager = ScreenManager.GetInstance();
            if (RefreshingIcon == null)
            {
                // Created with auto-kill on and a duration of 5, at a fixed screen position.
                RefreshingIcon = new RefreshingIcon(new Vector2(1085, 325)) { autoKillIcon = true, autoKillDuration = 5 };
                screenManager.Game.Components.Add(RefreshingIcon);
            }

            else
            {
                RefreshingIcon.Enabled = true;
                RefreshingIcon.Visible = true;
            }

            RefreshingIcon.Reset();

            
        }
        
        public static void HideRefreshingIcon()
        {            
                
            if (RefreshingIcon != null)
            {
                RefreshingIcon.Enabled = false;
                RefreshingIcon.Visible = false;
            }            
        }
        #endregion

        #region Picture Viewer
        /// <summary>
        /// Creates the viewer hidden and disabled, or only updates the width on later calls; it
        /// must run before ShowPictureViewer.
        /// </summary>
        public static void InitalizePictureViewer(int width)
        {
            if (PictureViewer == null)
            {
                ScreenManager screenManager = ScreenManager.GetInstance();

                PictureViewer = new PictureViewerComponent(Direction.Left, ViewerImageStyleEnum.Scripted)
                {
                    showBounds = false,
                    width = width,
                };
                PictureViewer.Enabled = false;
                PictureViewer.Visible = false;
            }
            else
            {
                PictureViewer.width = width;
            }
        }

        public static void ShowPictureViewer(Direction direction)
        {
            ShowPictureViewer(direction, false, null);
        }

        /// <summary>
        /// If nothing is playing, the given script starts, and it may be null in the two-argument
        /// overload. If a script is playing, it continues unless restartIfPlaying is set; in that
        /// case a non-null script replaces it, and otherwise the current script restarts.
        /// </summary>
        public static void ShowPictureViewer(Direction direction, bool restartIfPlaying, ViewerScript script)
        {
            if (PictureViewer == null)
            {
                throw new Exception("Call InitalizePictureViewer() before the first call to ShowPictureViewer()");
            }

            PictureViewer.RefreshFrameBounds();
            if (!PictureViewer.isPlaying)
            {
                PictureViewer.StartScript(script);
            }
            else if (restartIfPlaying)
            {
                if (script != null)
                {
                    PictureViewer.StartScript(script);
                }
                else
                {
                    PictureViewer.RestartScript();
                }
            }

            PictureViewer.screenSide = direction;
            // The overlay texture is loaded only once, on the first show.
            if (PictureViewer.overlayTexture == null)
            {
                PictureViewer.overlayTexture = BackgroundAssetLoader.GetTexture("menus/main/main_menu_bg_frame");
            }
            PictureViewer.Enabled = true;
            PictureViewer.Visible = true;            
        }

        public static void HidePictureViewer()
        {
            if (PictureViewer != null)
            {
                PictureViewer.Enabled = false;
                PictureViewer.Visible = false;
            }
        }
        #endregion

        /// <summary>
        /// Both message boxes are built once, when the class initializes, and are reused for every
        /// disconnect.
        /// </summary>
        public static class Messages
        {
            #region Static Debug Routines
            public static PlayerIndex? disconnectedPlayerIndex = null;
            public static bool isControllerDisconectedWarningShowing = false;
            private static MessageBoxScreen ctrlDisconnectedMB = new MessageBoxScreen(string.Empty, true, "resume", "quit game");
            private static MessageBoxScreen ctrlDisconnectedIgnoreMB = new MessageBoxScreen(string.Empty, true, "resume", "ignore");

            /// <summary>
            /// Must be called before a disconnect box is cancelled, or cancelling runs no handler;
            /// each call adds the handlers again.
            /// </summary>
            public static void Initalize()
            {//set the event handlers--because this class is static, need to do it by call
                ctrlDisconnectedMB.Cancelled += delegate(object sender, PlayerIndexEventArgs e)
                {
                    disconnectedPlayerIndex = null;
                    isControllerDisconectedWarningShowing = false;
                    GameAudio.StopAllSFX();
                    GameAudio.undimVoulme();
                    ScreenManager screenManager = ScreenManager.GetInstance();

                    // Cancelling "quit game" clears every screen and goes back to the main menu.
                    screenManager.RemoveAllScreens();
                    CommonScreenLoads.LoadMainMenu(screenManager);
                };

                ctrlDisconnectedIgnoreMB.Cancelled += delegate(object sender, PlayerIndexEventArgs e)
                {
                    disconnectedPlayerIndex = null;
                    isControllerDisconectedWarningShowing = false;
                    // Cancelling "ignore" tells the input state to ignore disconnects for the
                    // player stored in controllingPlayerConfirm.
                    InputState.GetInstance().IgnoreControllerDisconnect((int)(ctrlDisconnectedIgnoreMB.controllingPlayerConfirm));
                };
            }

            public static void ShowControllerDisconnectedMessage(PlayerIndex inputPlayerIndex, InputTypeEnum inputType)
            {
                string inputPlayerMessage = "Player " + inputPlayerIndex + "'s controller has disconnected!\r\n\r\n" +
                    "Please reconnect it to resume playing.";

                disconnectedPlayerIndex = inputPlayerIndex;
                // In a single-player campaign, or when player one disconnects, the resume/quit box
                // is shown; other players get the resume/ignore box.
                if (GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayerCampaign || inputPlayerIndex == PlayerIndex.One)
                {
                    ctrlDisconnectedMB.controllingPlayerConfirm = inputPlayerIndex;
                    // The message is reassigned in full on each call, so the keyboard note below
                    // is never added twice.
                    ctrlDisconnectedMB.message = inputPlayerMessage;

                    if (inputType == InputTypeEnum.ControllerAndAllKeyboard)
                    {
                        ctrlDisconnectedMB.message += "\r\n\r\nYou may also continue playing using just the keyboard.";
                    }
                    ScreenManager.GetInstance().AddScreen(ctrlDisconnectedMB, null);
                }

                else
                {
                    ctrlDisconnectedIgnoreMB.controllingPlayerConfirm = inputPlayerIndex;
                    ctrlDisconnectedIgnoreMB.message = inputPlayerMessage;
                    ScreenManager.GetInstance().AddScreen(ctrlDisconnectedIgnoreMB, null);
                }

                isControllerDisconectedWarningShowing = true;
            }

            /// <summary>
            /// Removes both boxes, because the caller does not know which one was shown.
            /// </summary>
            public static void HideControllerDisconnectedMessage()
            {
                isControllerDisconectedWarningShowing = false;
                ScreenManager.GetInstance().RemoveScreen(ctrlDisconnectedMB);
                ScreenManager.GetInstance().RemoveScreen(ctrlDisconnectedIgnoreMB);
            }
            #endregion
        }
    }
}
