/*
 * Builds the popup pause menu shown over gameplay or an area map, choosing its entries from story
 * mode, whether a game was supplied and the area, and wiring each entry to a handler. Every
 * constructor pauses the playing sound effects and dims the volume. Continue and cancel resume and
 * undim them, while Restart, Return To Schematic, Skip Level and Quit stop all effects and undim
 * before loading another screen. The title textures are static fields loaded once in Initialize,
 * which also picks the per-player title and raises the global pause flag that UnloadContent
 * clears.
 */
using System.Linq;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;
using CircuitGame.GameScreens;
using CircuitGame.GameScreens.BillboardScreens;


namespace CircuitGame
{
    /// <summary>
    /// Represents the pause menu.
    /// </summary>
    class PauseMenuScreen : MenuScreen
    {
        #region Fields

        /// <summary>
        /// Shared by every instance and loaded together on the first Initialize, so a null check on
        /// the player 1 texture covers all five.
        /// </summary>
        static Texture2D titleImagePlayer1, titleImagePlayer2, titleImagePlayer3, titleImagePlayer4;
        static Texture2D backgroundFrame;

        /// <summary>
        /// Selects which title texture Initialize shows; the parameterless constructor leaves it at
        /// its default, PlayerIndex.One.
        /// </summary>
        PlayerIndex playerIndex;

        /// <summary>
        /// Set only by the game constructor; setupMenus offers Restart, Return To Schematic and
        /// Skip Level only when it is non-null in story mode.
        /// </summary>
        CircuitGame circuitGame;

        /// <summary>
        /// Read by setupMenus when no game is supplied; in story mode AreaBillboard adds a Return
        /// To Billboard entry.
        /// </summary>
        public Area areaMap = Area.None;

        #endregion


        #region Initialization

        /// <summary>
        /// Gets a list of all the assets used by this component.
        /// </summary>
        public static List<string> GetAssetNameList()
        {
            // Holds the same five texture paths that Initialize requests from
            // BackgroundAssetLoader.
            List<string> list = new List<string>();
            list.Add("Menus/pause/title_pause_player_1");
            list.Add("Menus/pause/title_pause_player_2");
            list.Add("Menus/pause/title_pause_player_3");
            list.Add("Menus/pause/title_pause_player_4");
            list.Add("Menus/menus_decoration");

            return list;
        }

        /// <summary>
        /// This is a debug project only
        /// </summary>
        public PauseMenuScreen() : base("Paused")
        {
            // With no game and areaMap still None, story mode yields only Continue, Options and
            // Quit here.
            setupMenus();

            circuitGame = null;

            isPauseInputLikeCancel = true;

            GameAudio.PauseAllSFX();
            GameAudio.dimVolume();
        }

        public PauseMenuScreen(CircuitGame circuitGame, PlayerIndex playerIndex)
            : base("")
        {
            this.highlightBarType = HighlightBarTypeEnum.DefaultBar;
            this.circuitGame = circuitGame;

            areaMap = Area.None;

            isPauseInputLikeCancel = true;

            this.playerIndex = playerIndex;

            // setupMenus reads circuitGame, so it has to be assigned before this call.
            setupMenus();

            //check for currently playing pulse and pause it
            if ((GameAudio.currentlevelPulseSFX != null) && (GameAudio.currentlevelPulseSFX.IsPlaying == true))
                GameAudio.PausePulse();

            //pause currently playing audio
            GameAudio.PauseAllSFX();
            GameAudio.dimVolume();
        }

        public PauseMenuScreen(Area AreaMap, PlayerIndex playerIndex)
            : base(string.Empty)
        {
            this.highlightBarType = HighlightBarTypeEnum.DefaultBar;
            areaMap = AreaMap;
            circuitGame = null;

            isPauseInputLikeCancel = true;

            this.playerIndex = playerIndex;

            // areaMap must already be set, since setupMenus checks it for the billboard entry.
            setupMenus();

            //pause currently playing audio
            GameAudio.PauseAllSFX();
            GameAudio.dimVolume();
        }

        


        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Adds nothing beyond the base screen update.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            
        }


        public override void Initialize()
        {
            // Only the player 1 texture is tested because all five are loaded together inside this
            // block.
            if (titleImagePlayer1 == null)
            {
                titleImagePlayer1 = BackgroundAssetLoader.GetTexture("Menus/pause/title_pause_player_1");
                titleImagePlayer2 = BackgroundAssetLoader.GetTexture("Menus/pause/title_pause_player_2");
                titleImagePlayer3 = BackgroundAssetLoader.GetTexture("Menus/pause/title_pause_player_3");
                titleImagePlayer4 = BackgroundAssetLoader.GetTexture("Menus/pause/title_pause_player_4");

                backgroundFrame = BackgroundAssetLoader.GetTexture("Menus/menus_decoration");

                
            }

            // Any index outside One to Four leaves the screen with no title image.
            switch (playerIndex)
            {
                case PlayerIndex.One:
                    titleImage = titleImagePlayer1;
                    break;
                case PlayerIndex.Two:
                    titleImage = titleImagePlayer2;
                    break;
                case PlayerIndex.Three:
                    titleImage = titleImagePlayer3;
                    break;
                case PlayerIndex.Four:
                    titleImage = titleImagePlayer4;
                    break;
                default:
                    titleImage = null;
                    break;
            }

            // Raised here and cleared in UnloadContent, so it stays true while the pause menu is
            // loaded.
            GlobalSettings.isShowingPauseMenu = true;

            base.Initialize();
        }


        void setupMenus()
        {
            IsPopup = true;

            MenuEntry continueGameMenuEntry = new MenuEntry("Continue");
            MenuEntry optionsMenuEntry = null;

            // Continue is wired to the cancel handler, so it takes the same path that resumes and
            // undims the paused audio.
            continueGameMenuEntry.Selected += OnCancel;

            MenuEntries.Add(continueGameMenuEntry);


            // Story mode with a game gives Continue, Restart, Return To Schematic, Options, Skip
            // Level, Quit; outside story mode the order is Continue, Versus Options, Global
            // Options, Quit.
            bool isSinglePlayer = GlobalSettings.isStoryMode;
            bool isValidSPGame = false;
            if (isSinglePlayer == true)
            {
                if (circuitGame != null)
                {
                    // Restart menu item to restart a level of any mode.
                    MenuEntry restartGameMenuEntry = new MenuEntry("Restart");
                    MenuEntries.Add(restartGameMenuEntry);
                    restartGameMenuEntry.Selected += RestartGameMenuEntrySelected;

                    //return to schematic
                    MenuEntry returnToMenuMenuEntry = new MenuEntry("Return To Schematic");
                    MenuEntries.Add(returnToMenuMenuEntry);
                    returnToMenuMenuEntry.Selected += returnToWorldMapMenuEntrySelected;

                    // Only this branch adds the Skip Level entry further down.
                    isValidSPGame = true;
                }
                else if (areaMap == Area.AreaBillboard)
                {
                    //returm to menu item
                    MenuEntry returnToMenuMenuEntry = new MenuEntry("Return To Billboard");
                    MenuEntries.Add(returnToMenuMenuEntry);
                }

                optionsMenuEntry = new MenuEntry("Options");
            }
            else
            {
                MenuEntry territoryOptionsGameMenuEntry = new MenuEntry("Versus Options");
                MenuEntries.Add(territoryOptionsGameMenuEntry);
                territoryOptionsGameMenuEntry.Selected += TerritoryOptionsGameMenuEntrySelected;

                optionsMenuEntry = new MenuEntry("Global Options");
            }


            
            // Added at this point so the options entry follows the mode-specific entries and
            // precedes Skip Level and Quit.
            MenuEntries.Add(optionsMenuEntry);
            optionsMenuEntry.Selected += OptionsMenuEntrySelected;
 

            //skip option
            if (isValidSPGame == true)
            {
                // The label shows the token count at the time the menu is built, for example Skip
                // Level (2).
                MenuEntry skipLevelGameMenuEntry = new MenuEntry(string.Format("Skip Level ({0})",
                                                                              AreaMapData.GetInstance().SkipTokens));

                // With zero tokens the entry is locked; a count such as 3 leaves it selectable.
                skipLevelGameMenuEntry.Locked = (AreaMapData.GetInstance().SkipTokens == 0) ? true : false;

                MenuEntries.Add(skipLevelGameMenuEntry);
                skipLevelGameMenuEntry.Selected += useSkipMenuEntrySelected; 
            }




            //quit
            MenuEntry quitGameMenuEntry = new MenuEntry("Quit");
            MenuEntries.Add(quitGameMenuEntry);
            quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;
        }

        #endregion


        #region Handle Input

        private void useSkipMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            AreaMapData mapData = AreaMapData.GetInstance();

            // The attempt returns a message and a success flag. The box shows the message either
            // way, and only on success does it get Cancel and an Accepted handler.
            ReturnMessage rtn = mapData.skipAreaNodeAttempt(mapData.activatedNode);
            MessageBoxScreen confirmOkMessageBox = new MessageBoxScreen(rtn.message, false);
            if (rtn.success) 
            {
                confirmOkMessageBox.SetIncludeCancel(true);
                confirmOkMessageBox.Accepted += delegate(object reference, PlayerIndexEventArgs eventSpecific)
                {
                    // The skip is applied only once the player accepts the confirmation; audio is
                    // then stopped and the billboard manager is loaded.
                    mapData.skipAreaNode(mapData.activatedNode);
                    GameAudio.StopAllSFX();
                    GameAudio.undimVoulme();
                    LoadingScreen.Load(ScreenManager, true, null, BillboardManager.GetInstance());
                };
            }

            ScreenManager.AddScreen(confirmOkMessageBox, null);
        }

        /// <summary>
        /// Event handler for when the Return To Schematic menu entry is selected.
        /// </summary>
        void returnToWorldMapMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Sounds are stopped rather than resumed because play does not return to this level.
            GameAudio.StopAllSFX();
            GameAudio.undimVoulme();

            AreaMapData mapData = AreaMapData.GetInstance();
            // Map data is updated before the billboard manager is loaded.
            mapData.UpdateMapData();
            LoadingScreen.Load(ScreenManager, true, null, BillboardManager.GetInstance());
        }

        void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Opens on top of the pause menu for the player who made the selection.
            ScreenManager.AddScreen(new OptionsMenuScreen(), e.PlayerIndex);
        }

        /// <summary>
        /// Event handler for when the Quit Level menu entry is selected.
        /// </summary>
        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            GameAudio.StopAllSFX();
            GameAudio.undimVoulme();
            // Audio is stopped and undimmed first because the main menu is loaded at once, with no
            // confirmation step.
            CommonScreenLoads.LoadMainMenu(ScreenManager);
        }


        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to quit" message box. This uses the loading screen to
        /// transition from the game back to the main menu screen.
        /// </summary>
        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            CommonScreenLoads.LoadMainMenu(ScreenManager);
        }


        /// <summary>
        /// Event handler for when the Restart Level menu entry is selected.
        /// </summary>
        void RestartGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            GameAudio.StopAllSFX();
            GameAudio.undimVoulme();
            // The pause screen exits before the loading screen starts the new game.
            ExitScreen();
            // The restart builds a new EliminationRoomGame of the same level for the player who
            // paused.
            LoadingScreen.Load(ScreenManager, true, playerIndex,  new EliminationRoomGame());
            
        }

        

        void TerritoryOptionsGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
             // The options screen is given ActionOnCancelEnum.Close and is added for
             // ControllingPlayer rather than the selecting player in e.
             ScreenManager.AddScreen(new ElimRoomMenuScreen(ActionOnCancelEnum.Close), ControllingPlayer);
        }

        /// <summary>
        /// When the user cancels the pause menu, return directly to the game.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            //resume playing all sfx
            GameAudio.ResumeAllSFX();
            // Audio is restored before the base handler closes the screen.
            GameAudio.undimVoulme();

            base.OnCancel(playerIndex);
        }

        #endregion

        #region Update and Draw


        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(200 + 15);


            Color shade = Color.White;
            // Tying alpha to TransitionAlpha lets the frame fade in and out with the screen;
            // premultiplying matches SpriteBatch's default premultiplied alpha blending.
            shade.A = TransitionAlpha;
            shade = CommonGraphicRoutines.PreMultiplyAlpha(shade);

            ScreenManager.SpriteBatch.Begin();
            // Drawn at the origin before base.Draw, so the menu entries appear on top of the
            // frame.
            ScreenManager.SpriteBatch.Draw(backgroundFrame, new Vector2(0, 0), shade);
            ScreenManager.SpriteBatch.End();
                


            base.Draw(gameTime);
        }


        public override void UnloadContent()
        {
            // Ends the flag that Initialize raised.
            GlobalSettings.isShowingPauseMenu = false;

            base.UnloadContent();
        }
        #endregion
    }
}
