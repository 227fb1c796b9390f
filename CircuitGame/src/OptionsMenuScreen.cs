/*
 * Shows a table-style options menu whose rows read and write the stored game options through
 * DataManagement. Selecting a row flips a boolean option and then calls SetMenuEntryText, which
 * rebuilds every row's label and value from the stored options. The music and sound rows instead
 * respond to increment and decrement, and Draw shows their levels as bars. The reset row chains a
 * two-choice dialog into a confirmation dialog, and PostDataReset then switches back to fullscreen
 * and saves. Opening a submenu sets enteredSubMenu so that Update refreshes the rows on return,
 * and OnCancel restores the dimmed volume and the default background and saves before the screen
 * closes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CircuitGame.HelperRoutines;
using CircuitGame.OtherScreens;

namespace CircuitGame
{
    /// <summary>
    /// The options screen is brought up over the top of the main menu
    /// screen, and gives the user a chance to configure the game
    /// in various hopefully useful ways.
    /// </summary>
    internal class OptionsMenuScreen : MenuScreen
    {
        #region Constants

        /// <summary>
        /// Drawn by Draw 50 pixels above the first volume bar, at half scale, whenever
        /// GameAudio.AudioEnabled is false.
        /// </summary>
        const string MSG_AUDIOWARNING = "Warning: Audio Disabled";

        #endregion

        #region Assets to Load

        /// <summary>
        /// Texture names fetched through the background asset loader in LoadContent; each name here
        /// must match one of those GetTexture calls.
        /// </summary>
        public static List<string> GetAssetNameList()
        {
            List<string> returnVal = new List<string>();
            returnVal.Add("energybar");
            returnVal.Add("energybar_bg");
            returnVal.Add("menus/options/title_options");
            returnVal.Add("menus/menu_bar");
            return returnVal;
        }
        #endregion

        #region Private Enums

        /// <summary>
        /// Each value is the worm length minus two: wormLengthMenuEntrySelected stores (int)value +
        /// 2, so five (3) gives a length of 5.
        /// </summary>
        private enum WormLength
        {
            two = 0 ,
            three = 1 ,
            four = 2 ,
            five = 3
        }

        #endregion

        #region Menu Entries

        /// <summary>
        /// Set in the constructor only when audio is enabled, and null otherwise; the volume
        /// handlers touch them only under the same check.
        /// </summary>
        Microsoft.Xna.Framework.Audio.AudioCategory music;
        Microsoft.Xna.Framework.Audio.AudioCategory sound;

        MenuEntry wormLengthMenuEntry;
        MenuEntry grindingMenuEntry;
        MenuEntry doubleKillMenuEntry;
        MenuEntry otpMenuEntry;
        MenuEntry wrapAroundMenuEntry;
        MenuEntry energyBarMenuEntry;
        MenuEntry energyBarPenaltyMenuEntry;
        MenuEntry infiniteLivesMenuEntry;
        MenuEntry sendPlayerDataMenuEntry;
        MenuEntry musicVolumeMenuEntry;
        MenuEntry soundVolumeMenuEntry;
        MenuEntry dataResetMenuEntry;
        MenuEntry checkUpdatesMenuEntry;
        MenuEntry controllerMenuEntry;
        MenuEntry displayMenuEntry;
        MenuEntry verifyDataMenuEntry;
        SpriteBatch spriteBatch;
        /// <summary>
        /// True when the constructor found the volume dimmed and undimmed it; OnCancel reads it to
        /// dim the volume again on exit.
        /// </summary>
        bool volumeDimmedOnEntry;

        #endregion

        #region Option Variables
        /// <summary>
        /// Static, so the chosen length carries over to later instances of this screen; it starts
        /// at two, the enum's zero value.
        /// </summary>
        private static WormLength currentWormLength;
        #endregion

        #region Initialization

        Texture2D energyBar;
        Texture2D energyBarBg;
        Texture2D menuBar;

        /// <summary>
        /// Decides whether the reset row is added and whether Draw fades the back buffer behind the
        /// menu.
        /// </summary>
        bool openedFromMainMenu;
        /// <summary>
        /// Set when the Controls or Display submenu opens; Update clears it after it refreshes the
        /// rows once this screen has focus again.
        /// </summary>
        bool enteredSubMenu;   

        /// <summary>
        /// Constructor.
        /// </summary>
        public OptionsMenuScreen() : this(false)
        {
        }

        /// <summary>
        /// The parameterless constructor passes false, so only callers that pass true get the reset
        /// row and the back-buffer fade.
        /// </summary>
        public OptionsMenuScreen(bool openedFromMainMenu) : base(string.Empty)
        {
            this.openedFromMainMenu = openedFromMainMenu;
            menuLayout = MenuLayoutEnum.Table;
            highlightBarType = HighlightBarTypeEnum.DefaultBar;

            // Both categories are fetched only here, so the volume handlers and OnCancel depend on
            // GameAudio.AudioEnabled not changing while the screen is open.
            if (GameAudio.AudioEnabled)
            {
                music = GameAudio.engine.GetCategory("Music");
                sound = GameAudio.engine.GetCategory("Sounds");
            }

            //description left empty, should get explained on chosen
            wormLengthMenuEntry = new MenuEntry(string.Empty);
            grindingMenuEntry = new MenuEntry(string.Empty);
            doubleKillMenuEntry = new MenuEntry(string.Empty);
            otpMenuEntry = new MenuEntry(string.Empty);
            wrapAroundMenuEntry = new MenuEntry(string.Empty);
            energyBarMenuEntry = new MenuEntry(string.Empty);
            energyBarPenaltyMenuEntry = new MenuEntry(string.Empty);
            infiniteLivesMenuEntry = new MenuEntry(string.Empty);
            musicVolumeMenuEntry = new MenuEntry(string.Empty);
            soundVolumeMenuEntry = new MenuEntry(string.Empty);
            dataResetMenuEntry = new MenuEntry(string.Empty);
            checkUpdatesMenuEntry = new MenuEntry(string.Empty);
            // The verify row keeps this fixed text, because SetMenuEntryText never rewrites it.
            verifyDataMenuEntry = new MenuEntry(string.Empty) { Text = "Verify Data Integrity" };

            wormLengthMenuEntry.Selected += wormLengthMenuEntrySelected;
            grindingMenuEntry.Selected += GrindingMenuEntrySelected;
            doubleKillMenuEntry.Selected += DoubleKillMenuEntrySelected;
            otpMenuEntry.Selected += OneTimePulseMenuEntrySelected;
            wrapAroundMenuEntry.Selected += WrapAroundMenuEntrySelected;
            energyBarMenuEntry.Selected += EnergyBarMenuEntrySelected;
            energyBarPenaltyMenuEntry.Selected += EnergyBarPenaltyMenuEntrySelected;
            infiniteLivesMenuEntry.Selected += InfiniteLivesMenuEntrySelected;
            // The same toggle handles select, increment and decrement, so pressing left or right
            // on this row also flips the option.
            checkUpdatesMenuEntry.Selected += CheckVersionSelected;
            checkUpdatesMenuEntry.Incremented += CheckVersionSelected;
            checkUpdatesMenuEntry.Decremented += CheckVersionSelected;
            dataResetMenuEntry.Selected += dataResetMenuEntry_Selected;
            verifyDataMenuEntry.Selected += VerifyDataSelected;

            // The volume rows have no Selected handler, so only left and right change them.
            musicVolumeMenuEntry.Incremented += MusicVolumeIncrease;
            musicVolumeMenuEntry.Decremented += MusicVolumeDecrease;
            soundVolumeMenuEntry.Incremented += SoundVolumeIncrease;
            soundVolumeMenuEntry.Decremented += SoundVolumeDecrease;

            // Rows are added in this order. Draw places the music bar at
            // menuItemStartingPosition.Y and the sound bar 55 pixels lower.
            MenuEntries.Add(musicVolumeMenuEntry);
            MenuEntries.Add(soundVolumeMenuEntry);

            controllerMenuEntry = new MenuEntry(string.Empty) { Text = "Controls...", ValueIsDesc = true };
            controllerMenuEntry.Selected += controllerMenuEntry_Selected;

            MenuEntries.Add(controllerMenuEntry);

            displayMenuEntry = new MenuEntry(string.Empty) { Text = "Display...", ValueIsDesc = true };
            displayMenuEntry.Selected += displayMenuEntry_Selected;

            MenuEntries.Add(displayMenuEntry);

            // The update check is offered only with no host service, where it runs.
            if (GlobalSettings.gameHostType == GameHostTypeEnum.None)
            {
                MenuEntries.Add(checkUpdatesMenuEntry);
            }
            // The reset row is added only when the screen was opened from the main menu.
            if (this.openedFromMainMenu)
            {
                MenuEntries.Add(dataResetMenuEntry);
            }

            // Undims the volume for as long as the screen is open, and records that it did so, so
            // that OnCancel can dim it again.
            if (GameAudio.volumeDimmed)
            {
                volumeDimmedOnEntry = true;
                GameAudio.undimVoulme();
            }

            // Fills in every label and value before the first Draw.
            SetMenuEntryText();
        }

        Vector2 audioWarningMessagePosition = Vector2.Zero;
        /// <summary>
        /// Loads the bar and title textures, then calls Refresh, which here only defers to the base
        /// class.
        /// </summary>
        public override void LoadContent()
        {
            energyBar = CommonFileRoutines.BackgroundAssetLoader.GetTexture("energybar");
            energyBarBg = CommonFileRoutines.BackgroundAssetLoader.GetTexture("energybar_bg");
            titleImage = CommonFileRoutines.BackgroundAssetLoader.GetTexture("menus/options/title_options");
            menuBar = CommonFileRoutines.BackgroundAssetLoader.GetTexture("menus/menu_bar");
            this.Refresh();
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Fills in the latest values for the options screen menu text.
        /// </summary>
        void SetMenuEntryText()
        {
            wormLengthMenuEntry.Text = "Worm Length";
            // Shows the enum name, for example "three", and not the numeric length.
            wormLengthMenuEntry.Value = currentWormLength.ToString();

            grindingMenuEntry.Text = "Grinding Slowdown";
            // Each boolean option is shown as "on" or "off", read again from the stored options on
            // every call, so the screen always reflects the latest toggle.
            grindingMenuEntry.Value = (bool)DataManagement.GetGameOptionBool("grindingSlowDown") ? "on" : "off";
            
            
            otpMenuEntry.Text = "Energy One-Time Pulse";
            otpMenuEntry.Value = (bool)DataManagement.GetGameOptionBool("onetimePulse") ? "on" : "off";
            
            wrapAroundMenuEntry.Text = "Energy Wrap-Around";
            wrapAroundMenuEntry.Value = (bool)DataManagement.GetGameOptionBool("wrapAround") ? "on" : "off";
            
            energyBarMenuEntry.Text = "Energy Bar Active";
            energyBarMenuEntry.Value = (bool)DataManagement.GetGameOptionBool("energyBarActive") ? "on" : "off";
            

            energyBarPenaltyMenuEntry.Text = "Energy Bar Penalty on Death";
            energyBarPenaltyMenuEntry.Value = (bool)DataManagement.GetGameOptionBool("energyBarPenalty") ? "on" : "off";
            

            infiniteLivesMenuEntry.Text = "Infinite Lives";
            infiniteLivesMenuEntry.Value = (bool)DataManagement.GetGameOptionBool("infiniteLives") ? "on" : "off";
            
            musicVolumeMenuEntry.Text = "Music Volume";
            // The volume rows show no value text, because their level is drawn as a bar in Draw.
            musicVolumeMenuEntry.Value = "";
            
            soundVolumeMenuEntry.Text = "Sound Volume";
            soundVolumeMenuEntry.Value = "";

            checkUpdatesMenuEntry.Text = "Check For Updates";
            // Unlike the other option reads, this one passes true as a second argument.
            checkUpdatesMenuEntry.Value = (bool)DataManagement.GetGameOptionBool("checkVersion", true) ? "on" : "off";

            dataResetMenuEntry.Text = "Reset Settings and User Data";
            dataResetMenuEntry.Value = "";
        }

        /// <summary>
        /// Cycles the length two, three, four, five and back to two. From five, the increment gives
        /// 4, which is greater than five (3), so it wraps to two and GlobalSettings.wormLength
        /// becomes 2.
        /// </summary>
        void wormLengthMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            currentWormLength++;
            if (currentWormLength > WormLength.five)
                currentWormLength = WormLength.two;

            SetMenuEntryText();

            // Converts the enum index into the real length, for example three (1) becomes 3.
            GlobalSettings.wormLength = (int)currentWormLength + 2;
        }

        /// <summary>
        /// Event handler for when the Grinding Slowdown menu entry is selected.
        /// </summary>
        void GrindingMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Toggles the option first, so the read below sees the new value: on sets the slowdown
            // percent to 1.35, off sets it to 1.0.
            DataManagement.CurrentGameData.Options.ToggleBoolValue("grindingSlowDown");
            this.SetMenuEntryText();

            if ((bool)DataManagement.GetGameOptionBool("grindingSlowDown"))
                DataManagement.CurrentGameData.Options["grindingSlowdownPercent"] = 1.35f;
            else
                DataManagement.CurrentGameData.Options["grindingSlowdownPercent"] = 1.0f;
        }

        void SendPlayerDataSelected(object sender, PlayerIndexEventArgs e)
        {
            DataManagement.CurrentGameData.Options.ToggleBoolValue("sendPlayerData");
            this.SetMenuEntryText();
        }

        /// <summary>
        /// Shared by the select, increment and decrement events of the update-check row, and each
        /// of them flips checkVersion once.
        /// </summary>
        void CheckVersionSelected(object sender, PlayerIndexEventArgs e)
        {
            DataManagement.CurrentGameData.Options.ToggleBoolValue("checkVersion");
            this.SetMenuEntryText();
        }

        /// <summary>
        /// Validation runs only if the user accepts the dialog, and a second notice follows it.
        /// SetMenuEntryText runs at once, before the user answers.
        /// </summary>
        void VerifyDataSelected(object sender, PlayerIndexEventArgs e)
        {
            MessageBoxScreen screen = new MessageBoxScreen("Verify the Game Data?\r\n\r\n" +
                "Run this if you are experiencing gameplay issues.\r\n\r\nIf any bad states are found, this process will attempt to fix them.", true, "verify", "cancel");
            screen.Accepted += delegate(object sender2, PlayerIndexEventArgs e2)
            {
                DataManagement.ValidateDataStates();
                MessageBoxScreen confirmScreen = new MessageBoxScreen("Your data has been reviewed, and " +
                    "any needed corrections applied.\r\n\r\nIf you continue to experience issues, please contact support: " +
                    "support@gamestudio.example", false);
                ScreenManager.AddScreen(confirmScreen);
            };
            ScreenManager.AddScreen(screen);
            this.SetMenuEntryText();
        }

        /// <summary>
        /// Each of the two choices opens its own confirmation, and only accepting that confirmation
        /// changes any data. Option 1 calls ResetData and keeps scores. Option 2 also clears
        /// achievements, rankings and save slot 0 and then reinitialises the data.
        /// </summary>
        void dataResetMenuEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            /*
             * do you want to remove the score data, too?
             */
            OptionMessageBoxScreen screen = new OptionMessageBoxScreen("You have the option to reset JUST the game settings and story progress, or to do a\r\nfull \"factory reset\" back to " +
                "the game's initial install state.\r\n\r\nPlease choose which type of reset to perform:\r\n",
                new string[] { "Reset Game Settings and Progress (Keep Scores)", "Reset Game Settings, Progress, AND Data (Scores, Achievements, etc)" });

            screen.Option1Selected += delegate(object sender2, EventArgs e2)
            {
                string scoreExplanation = string.Empty;
                // The extra reminder lines about leaderboards and achievements are added only
                // under the Steam host type.
                if (GlobalSettings.gameHostType == GameHostTypeEnum.Steam)
                    scoreExplanation = "\r\n- You will NOT lose your rank on the Steam Leaderboards\r\n- You will NOT lose any Achievements earned";


                MessageBoxScreen messageScreen = new MessageBoxScreen("Are you sure you want to reset the game settings back to their default?" +
                    "\r\n\r\nReminders:\r\n" +
                    "- You will NOT lose your scores\r\n" +
                    "- You will NOT lose any medals earned" + 
                    scoreExplanation + "\r\n\r\n" +
                    "- You WILL need to replay any previously completed levels\r\n" +
                    "- You WILL lose any upgrades you've unlocked\r\n" +
                    "- Settings such as volume and screen will revert to their default values", true, "confirm", "cancel");
                messageScreen.Accepted += delegate(object sender3, PlayerIndexEventArgs e3)
                {

                    //keep the scores and achievements and LB entries
                    DataManagement.ResetData();
                    // PostDataReset runs before SetMenuEntryText, so the rows show the reset
                    // values. Passing false leaves the score note out of the final message.
                    PostDataReset();
                    SetMenuEntryText();
                    ShowDataResetMessage(false);
                };
                ScreenManager.AddScreen(messageScreen);
            };
            screen.Option2Selected += delegate(object sender2, EventArgs e2)
            {
                string removeScores = string.Empty;
                if (GlobalSettings.gameHostType == GameHostTypeEnum.Steam)
                    removeScores = "\r\n- You WILL lose your position on the Steam Leaderboards\r\n- You WILL lose any Achievements earned";

                MessageBoxScreen messageScreen = new MessageBoxScreen("Are you sure you want to reset ALL of your data?" +
                    "\r\n\r\nWarnings:\r\n- The game will return to it's factory state\r\n" +
                    "- You WILL lose all Scores and Progress" + removeScores, true,
                    "confirm", "cancel");
                messageScreen.Accepted += delegate(object sender3, PlayerIndexEventArgs e3)
                {

                    //super clear!
                    if (GlobalSettings.gameHostType == GameHostTypeEnum.Steam)
                    {
                        GameStateData.HostInterface.LeaderboardObjects.ResetAllLBScores(false);
                        AVNTSteamWrapper.Steam.Stats.ResetStatsAndAchievements();
                    }
                    // Order matters: achievements, rankings and slot 0 are removed first, and then
                    // Initialize(true) rebuilds the game data from scratch.
                    GameStateData.AchievementManagement.Reset();
                    OtherScreens.LevelRanking.ClearThisPlayer(); //clear the scores for the ranking system
                    StoredData.DeleteSlotData(0); //deletes the savegame and scores
                    DataManagement.Initialize(true);
                    PostDataReset();
                    SetMenuEntryText();
                    ShowDataResetMessage(true);
                };
                ScreenManager.AddScreen(messageScreen);
            };
            ScreenManager.AddScreen(screen);


        }

        /// <summary>
        /// Sets enteredSubMenu so that Update refreshes the rows on return, and swaps in the simple
        /// background with the picture viewer hidden. OnCancel on this screen shows them again.
        /// </summary>
        void controllerMenuEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            enteredSubMenu = true;
            CommonScreenLoads.ShowBackgroundScreen(BackgroundScreenTypeEnum.Simple); //overlay on top of picture viewer
            CommonScreenLoads.HidePictureViewer();
            ScreenManager.AddScreen(new ControlMenuScreen(), e.PlayerIndex);
        }

        /// <summary>
        /// Follows the same steps as the Controls entry, but opens the display submenu.
        /// </summary>
        void displayMenuEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            enteredSubMenu = true;
            CommonScreenLoads.ShowBackgroundScreen(BackgroundScreenTypeEnum.Simple); //overlay on top of picture viewer
            CommonScreenLoads.HidePictureViewer();
            ScreenManager.AddScreen(new DisplayMenuScreen(), e.PlayerIndex);
        }


        /// <summary>
        /// The score note is added only after a full reset, and under the Steam host type it also
        /// mentions removal from the leaderboards.
        /// </summary>
        private void ShowDataResetMessage(bool includedScoreReset)
        {
            string note = string.Empty;

            if (includedScoreReset)
                note = "\r\n\r\nAlso, as requested, all scores have been reset" + (GlobalSettings.gameHostType == GameHostTypeEnum.Steam ? " and removed from the\r\nleaderboards." : ".");

            MessageBoxScreen confirmScreen = new MessageBoxScreen("Your data and settings have been successfully reset to their default values." + note, false);
            this.ScreenManager.AddScreen(confirmScreen, null);
        }

        /// <summary>
        /// When the game is windowed, this sets fullscreen back on and refreshes the display. If
        /// that refresh fails and reports failedOnFS, it asks the user, and accepting retries
        /// through the overload that takes true first and then saves with false. The Save at the
        /// end runs at once, before any answer.
        /// </summary>
        private void PostDataReset()
        {
            
            if (!ScreenManager.GraphicsDevice.PresentationParameters.IsFullScreen)
            {
                DataManagement.CurrentGameData.Options.SetValue("fullScreenEnabled", true);
                bool failedOnFS = false;
                if (!CommonGraphicRoutines.RefreshDisplayProperties(ref this.ScreenManager.graphics, out failedOnFS))
                {
                    if (failedOnFS)
                    {
                        MessageBoxScreen confirmScreen = new MessageBoxScreen("Your computer may not support playing this game in fullscreen.\r\n\r\nWould you like to continue with setting to fullscreen, anyway?",true);
                        global::CircuitGame.ScreenManager.GetInstance().AddScreen(confirmScreen,null);
                        confirmScreen.Accepted += delegate(object x , PlayerIndexEventArgs args)
                        {
                            DataManagement.CurrentGameData.Options.SetValue("fullScreenEnabled", true);
                            CommonGraphicRoutines.RefreshDisplayProperties(true, ref this.ScreenManager.graphics, out failedOnFS);
                            DataManagement.Save(false);
                        };
                    }
                }
            }
            DataManagement.Save();
        }

        void DoubleKillMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            this.SetMenuEntryText();
        }

        void OneTimePulseMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            DataManagement.CurrentGameData.Options.ToggleBoolValue("onetimePulse");
            this.SetMenuEntryText();
        }

        void WrapAroundMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            DataManagement.CurrentGameData.Options.ToggleBoolValue("wrapAround");
            this.SetMenuEntryText();
        }

        void EnergyBarMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            DataManagement.CurrentGameData.Options.ToggleBoolValue("energyBarActive");
            this.SetMenuEntryText();
        }

        void EnergyBarPenaltyMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            DataManagement.CurrentGameData.Options.ToggleBoolValue("energyBarPenalty");

            this.SetMenuEntryText();
        }

        void InfiniteLivesMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            DataManagement.CurrentGameData.Options.ToggleBoolValue("infiniteLives");

            this.SetMenuEntryText();
        }

        /// <summary>
        /// Raises the stored music volume by 0.1 and clamps it to the range 0 to 2, for example
        /// 1.95 becomes 2.0. The new level goes to the music category only when audio is enabled.
        /// </summary>
        void MusicVolumeIncrease(object sender, PlayerIndexEventArgs e)
        {
            DataManagement.SetGameOption("musicVolume",
                (float)MathHelper.Clamp((float)DataManagement.GetGameOptionFloat("musicVolume") + 0.1f, 0, 2));
            if (GameAudio.AudioEnabled)
                music.SetVolume((float)DataManagement.GetGameOptionFloat("musicVolume"));
        }

        /// <summary>
        /// Lowers the volume by 0.1 with the same clamp, so 0.05 becomes 0.
        /// </summary>
        void MusicVolumeDecrease(object sender, PlayerIndexEventArgs e)
        {
            DataManagement.SetGameOption("musicVolume",
                (float)MathHelper.Clamp((float)DataManagement.GetGameOptionFloat("musicVolume") - 0.1f, 0, 2));
            if (GameAudio.AudioEnabled)
                music.SetVolume((float)DataManagement.GetGameOptionFloat("musicVolume"));
        }

        /// <summary>
        /// Works like the music handler, but also passes the new sound level to
        /// GameAudio.AdjustAllMP3Volume.
        /// </summary>
        void SoundVolumeIncrease(object sender, PlayerIndexEventArgs e)
        {
            DataManagement.SetGameOption("soundVolume",
                (float)MathHelper.Clamp((float)DataManagement.GetGameOptionFloat("soundVolume") + 0.1f, 0, 2));
            if (GameAudio.AudioEnabled)
            {
                sound.SetVolume((float)DataManagement.GetGameOptionFloat("soundVolume"));
                GameAudio.AdjustAllMP3Volume((float)DataManagement.GetGameOptionFloat("soundVolume"));
            }
                
        }

        /// <summary>
        /// Lowers the sound level by 0.1 with the clamp and applies it to both the category and the
        /// MP3 volume.
        /// </summary>
        void SoundVolumeDecrease(object sender, PlayerIndexEventArgs e)
        {
            DataManagement.SetGameOption("soundVolume",
                (float)MathHelper.Clamp((float)DataManagement.GetGameOptionFloat("soundVolume") - 0.1f, 0, 2));
            if (GameAudio.AudioEnabled)
            {
                sound.SetVolume((float)DataManagement.GetGameOptionFloat("soundVolume"));
                GameAudio.AdjustAllMP3Volume((float)DataManagement.GetGameOptionFloat("soundVolume"));
            }
                
        }

        #endregion

        #region Override Routines

        /// <summary>
        /// Restores the dim if the constructor removed it, brings back the default background and
        /// picture viewer, and saves the options, all before the base class closes the screen.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            if (volumeDimmedOnEntry)
                GameAudio.dimVolume();

            CommonScreenLoads.ShowBackgroundScreen(BackgroundScreenTypeEnum.EmbededPictureViewer); //default background screen
            CommonScreenLoads.ShowPictureViewer(Direction.Right);
            DataManagement.Save();
            base.OnCancel(playerIndex);
        }

        public override void Refresh()
        {
            base.Refresh();
        }

        #endregion

        /// <summary>
        /// The check runs only once the screen has focus and is uncovered again, so the rows pick
        /// up any changes made in a submenu. Clearing the flag makes this happen once per return.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (!otherScreenHasFocus && !coveredByOtherScreen && enteredSubMenu)
            {
                //redraw on return
                SetMenuEntryText();
                enteredSubMenu = false;
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        #region Draw

        /// <summary>
        /// Draws the options screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Darkens what is behind the menu, with the value 215, only when the screen was opened
            // from the main menu, and does so before the base draw.
            if (openedFromMainMenu)
                this.ScreenManager.FadeBackBufferToBlack(215);

            base.Draw(gameTime);

            // Make the menu slide into place during transitions, using a
            // power curve to make things look more interesting (this makes
            // the movement slow down as it nears the end).
            float transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            float VARIABLE_WIDTH;
            float VARIABLE_HEIGHT;


            // The bars' x position comes from col2Position in table layout, from 440 in the
            // default layout, and from 0 otherwise.
            switch (menuLayout)
            {
                case MenuLayoutEnum.Default:
                    VARIABLE_WIDTH = 440f;
                    VARIABLE_HEIGHT = 135f;
                    break;
                case MenuLayoutEnum.Table:
                    VARIABLE_WIDTH = col2Position;
                    VARIABLE_HEIGHT = 135f;
                    break;
                default:
                    VARIABLE_WIDTH = 0f;
                    VARIABLE_HEIGHT = 135f;
                    break;
            }

            // We transition from the top of the screen, and we transition out to
            // the bottom.
            if (ScreenState == ScreenState.TransitionOn)  //getting into focus,come from top
            {
                // Sliding in moves the bars left by offset × 256, and any other state moves them
                // right by offset × 512. For example, an offset of 0.25 shifts them 64 pixels left
                // while sliding in.
                VARIABLE_WIDTH -= transitionOffset * 256;
                VARIABLE_HEIGHT -= transitionOffset * 256;
            }
            else                        //leaving focus, move out to bottom
            {
                VARIABLE_WIDTH += transitionOffset * 512;
                VARIABLE_HEIGHT += transitionOffset * 512;
            }

            // Draw the options screen
            spriteBatch = ScreenManager.SpriteBatch;

            
            spriteBatch.Begin();

            Microsoft.Xna.Framework.Color barColor = Color.Wheat;
            barColor.A = TransitionAlpha;
            barColor = CommonGraphicRoutines.PreMultiplyAlpha(barColor);
            // The vertical centre of the music bar, with the sound bar placed 55 pixels below it.
            int baseY = (int)menuItemStartingPosition.Y;
            if (!GameAudio.AudioEnabled)
            {
                spriteBatch.DrawString(ScreenManager.menuFont30, MSG_AUDIOWARNING, new Vector2(VARIABLE_WIDTH,
                    baseY - 50), Color.Gray, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
            }
            // The origin is at half the texture height, so each bar is centred vertically on
            // baseY. Layer depth 0.2 keeps the background bar separate from the fill at 0.21.
            spriteBatch.Draw(energyBarBg, new Vector2(
                  VARIABLE_WIDTH
                  , baseY), null, Color.White, 0,
                new Vector2(0, (int)(energyBarBg.Height / 2)), Vector2.One,
                SpriteEffects.None, 0.2f);
            // The fill starts 4 pixels right of the background and is scaled horizontally by
            // volume / 2. A volume of 1.0 draws it at half its width and 2.0 at its full width.
            spriteBatch.Draw(energyBar, new Vector2(
                  VARIABLE_WIDTH + 4, baseY), null, Color.LightBlue, 0,
                new Vector2(0, (int)(energyBar.Height / 2)), new Vector2((float)DataManagement.GetGameOptionFloat("musicVolume") / 2.0f, 1.0f),
                SpriteEffects.None, 0.21f);

            //second bar
            baseY += 55;
            // The second pair of bars, for the sound volume, uses the same layout as the first.
            spriteBatch.Draw(energyBarBg, new Vector2(
                  VARIABLE_WIDTH
                  , baseY), null, Color.White, 0,
                new Vector2(0, (int)(energyBarBg.Height / 2)), Vector2.One,
                SpriteEffects.None, 0.2f);
            spriteBatch.Draw(energyBar, new Vector2(
                  VARIABLE_WIDTH + 4, baseY), null, Color.LightBlue, 0,
                new Vector2(0, (int)(energyBar.Height / 2)), new Vector2((float)DataManagement.GetGameOptionFloat("soundVolume") / 2.0f, 1.0f),
                SpriteEffects.None, 0.21f);
            spriteBatch.End();

            
        }
        #endregion
    }
}
