/*
 * Drives the running game's menus through the shared GameRunner. Each test first brings the main
 * menu back, keeps the profile values and global settings it is about to change, and changes them
 * on the game's thread. It then asserts on menu entries, lock states, the screens on the stack and
 * what reaches the saved profile file, and puts back what it kept in a finally block. Menu actions
 * are triggered by calling entries' select, increment and decrement handlers directly, or private
 * handlers by reflection. Frames are then stepped with RunUntil until the expected screen is on
 * top or a saved value shows up in the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using CircuitGame.GameScreens.BillboardScreens;
using CircuitGame.HelperRoutines;
using CircuitGame.OtherScreens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace CircuitGame.Tests
{
    /// <summary>
    /// The collection gives these tests one game between them and runs them one at a time, so state
    /// left by one test is what the next one starts from; that is why every test begins with
    /// BackToMainMenu and ends by restoring what it changed.
    /// </summary>
    [Collection("Game")]
    public class MenuTests
    {
        /// <summary>
        /// The collection fixture, handed in by xUnit: the same runner, and the same game, for
        /// every test in the collection.
        /// </summary>
        private readonly GameRunner runner;

        public MenuTests(GameRunner runner)
        {
            this.runner = runner;
        }

        [Fact]
        public void OptionsFromTheMainMenuSaveALoweredMusicVolumeInTheProfile()
        {
            MainMenuScreen menu = BackToMainMenu();
            // Selects Options as player one would; the new screen is only on top after frames have
            // run, hence the RunUntil that follows.
            runner.Do(() => menu.MenuEntries.First(e => e.Text == "Options").OnSelectEntry(PlayerIndex.One));
            Assert.True(runner.RunUntil(() => runner.Top is OptionsMenuScreen, 300));
            OptionsMenuScreen options = (OptionsMenuScreen)runner.Top;
            // Opened from the main menu, the options offer the update check and the reset as well.
            Assert.Equal(new[] { "Music Volume", "Sound Volume", "Controls...", "Display...", "Check For Updates", "Reset Settings and User Data" },
                runner.Do(() => options.MenuEntries.Select(e => e.Text).ToArray()));

            // Read before any change so the finally block can restore and save it whatever the
            // assertions do.
            float before = runner.Do(() => DataManagement.GetGameOptionFloat("musicVolume"));
            try
            {
                // Entry 0 is Music Volume, per the list just asserted; one decrement is expected
                // to take 0.1 off, e.g. 0.5 becomes 0.4.
                runner.Do(() => options.MenuEntries[0].OnDecrement(PlayerIndex.One));
                // The Music category plays at the new volume at once.
                float[] music = runner.Do(() => (float[])typeof(AudioCategory).GetField("_volume", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(GameAudio.engine.GetCategory("Music")));
                // The Music category's private _volume array is read by reflection; its first
                // element is compared to three decimal places.
                Assert.Equal(before - 0.1f, music[0], 3);
                // The sound volume next: its step plays the menu's select sound again (a repeat within
                // 1/30 s is dropped) and sets the master volume in the same frame.
                Thread.Sleep(50);
                // A decrement and then an increment leave the sound volume where it started while
                // still going through both steps.
                runner.Do(() => options.MenuEntries[1].OnDecrement(PlayerIndex.One));
                runner.Do(() => options.MenuEntries[1].OnIncrement(PlayerIndex.One));
                // Cancelling closes the options screen; the profile file is only polled after
                // that.
                runner.Do(() => Cancel(options));
                Assert.True(runner.RunUntil(() => !runner.Screens.OfType<OptionsMenuScreen>().Any(), 300));
                // SavedOption gives null while the file can't be read, so the pattern fails and
                // polling goes on; the 0.001 tolerance allows for the float subtraction.
                Assert.True(runner.RunUntil(() => SavedOption("musicVolume") is float saved && Math.Abs(saved - (before - 0.1f)) < 0.001f, 300),
                    "the lowered volume never reached the profile");
            }
            finally
            {
                // Restores and saves the starting volume so later tests and the profile on disk
                // see it unchanged.
                runner.Do(() => { DataManagement.SetGameOption("musicVolume", before); DataManagement.Save(false); });
            }
        }

        [Fact]
        public void VibrationAndVideoTogglesFlipTheirOptionsAndAreSaved()
        {
            BackToMainMenu();
            // Both starting values are kept for the finally block, which writes them back and
            // saves.
            bool vibration = runner.Do(() => DataManagement.GetGameOptionBool("vibrationEnabled", true));
            bool videos = runner.Do(() => DataManagement.GetGameOptionBool("multiplePlaysEnabled", true));
            try
            {
                // Built on the test's thread but added on the game's thread; two frames then run
                // before its entries are read.
                ControlMenuScreen controls = new ControlMenuScreen();
                runner.Do(() => ScreenManager.GetInstance().AddScreen(controls, null));
                runner.RunFrames(2);
                MenuEntry vibrationEntry = runner.Do(() => controls.MenuEntries[0]);
                // The shown value follows the stored option: "on" when vibration is enabled, "off"
                // when it isn't.
                Assert.Equal(vibration ? "on" : "off", vibrationEntry.Value);
                // Selecting flips the shown value at once; the file is only checked after the
                // screen is cancelled.
                runner.Do(() => vibrationEntry.OnSelectEntry(PlayerIndex.One));
                Assert.Equal(vibration ? "off" : "on", vibrationEntry.Value);
                runner.Do(() => Cancel(controls));
                // Equals compares the boxed value from the file with the negated flag; a null from
                // an unreadable file never matches, so polling continues.
                Assert.True(runner.RunUntil(() => Equals(SavedOption("vibrationEnabled"), !vibration), 300), "vibration was not saved");

                // The first toggle with no stored entry writes false, to match the "Everytime"
                // the menu shows by default; the toggle saves at once.
                runner.Do(() => DataManagement.CurrentGameData.Options.RemoveEntry("multiplePlaysEnabled"));
                // Opened after the stored entry was removed, so the video toggle starts from its
                // default.
                DisplayMenuScreen display = new DisplayMenuScreen();
                runner.Do(() => ScreenManager.GetInstance().AddScreen(display, null));
                runner.RunFrames(2);
                // Found by its text rather than its position in the list.
                MenuEntry videoEntry = runner.Do(() => display.MenuEntries.First(e => e.Text == "Play Videos/Cutscenes:"));
                Assert.Equal("Everytime", videoEntry.Value);
                runner.Do(() => videoEntry.OnSelectEntry(PlayerIndex.One));
                Assert.Equal("One-Time", videoEntry.Value);
                // The file is polled here without cancelling the screen first, which shows the
                // toggle writes the profile on its own.
                Assert.True(runner.RunUntil(() => Equals(SavedOption("multiplePlaysEnabled"), false), 300), "the video toggle was not saved");
                // A second select brings the value back to "Everytime"; only the shown text is
                // checked for it.
                runner.Do(() => videoEntry.OnSelectEntry(PlayerIndex.One));
                Assert.Equal("Everytime", videoEntry.Value);
                runner.Do(() => Cancel(display));
            }
            finally
            {
                // Writes back both starting values and saves, even when an assertion above failed.
                runner.Do(() =>
                {
                    DataManagement.SetGameOption("vibrationEnabled", vibration);
                    DataManagement.SetGameOption("multiplePlaysEnabled", videos);
                    DataManagement.Save(false);
                });
                // Closes the controls or display screen if a failed assertion left one open.
                BackToMainMenu();
            }
        }

        [Fact]
        public void CreditsAndAreaVideosStayLockedUntilTheirFlagsAreSet()
        {
            BackToMainMenu();
            // The dictionary itself is kept, since the test swaps in a new one rather than editing
            // the old.
            Dictionary<CampaignTypeEnum, StoryData> story = runner.Do(() => DataManagement.CurrentGameData.StoryDataDict);
            // A null here is treated by the finally block as no stored entry, which it removes
            // again.
            object credits = runner.Do(() => DataManagement.CurrentGameData.Options["creditsShown"]);
            try
            {
                // A story that has reached area one, its video not yet played.
                StoryData sp = new StoryData();
                // A map for area one is put into the story's map dictionary; its States hold that
                // area's video flag.
                BillboardMap areaOne = new BillboardMap(Area.AreaOne);
                sp.Billboards.MapDict[Area.AreaOne] = areaOne;
                runner.Do(() =>
                {
                    // The profile now has only the single-player story, with area one reached.
                    DataManagement.CurrentGameData.StoryDataDict = new Dictionary<CampaignTypeEnum, StoryData> { { CampaignTypeEnum.SinglePlayerCampaign, sp } };
                    DataManagement.SetGameOption("creditsShown", false);
                });
                // A new screen goes into each check, so each one reads the flags as they stand at
                // that moment.
                Assert.True(IsLocked(new ExtrasMenuScreen(), "Credits"));
                // The intro video needs no flag and is open from the start.
                Assert.False(IsLocked(new ExtrasVideoMenuScreen(), "Intro"));
                Assert.True(IsLocked(new ExtrasVideoMenuScreen(), "Pet of Tomorrow"));

                runner.Do(() =>
                {
                    DataManagement.SetGameOption("creditsShown", true);
                    // Only area one's flag is set; the Teleporter check below stays locked because
                    // its own area has no flag.
                    areaOne.States.SetValue("dofVideoPlayed", true);
                });
                Assert.False(IsLocked(new ExtrasMenuScreen(), "Credits"));
                Assert.False(IsLocked(new ExtrasVideoMenuScreen(), "Pet of Tomorrow"));
                // Each area has its own flag.
                Assert.True(IsLocked(new ExtrasVideoMenuScreen(), "Teleporter"));
            }
            finally
            {
                runner.Do(() =>
                {
                    // Puts back the original story dictionary and either restores or removes the
                    // credits flag.
                    DataManagement.CurrentGameData.StoryDataDict = story;
                    if (credits == null)
                        DataManagement.CurrentGameData.Options.RemoveEntry("creditsShown");
                    else
                        DataManagement.SetGameOption("creditsShown", credits);
                });
            }
        }

        [Fact]
        public void SkipLevelIsLockedWithoutSkipTokensAndTheVersusPauseHasItsOwnEntries()
        {
            BackToMainMenu();
            Dictionary<CampaignTypeEnum, StoryData> story = runner.Do(() => DataManagement.CurrentGameData.StoryDataDict);
            // The campaign type is a static global, restored in the finally block.
            CampaignTypeEnum campaign = GlobalSettings.currentCampaignType;
            try
            {
                StoryData sp = new StoryData();
                // As the main menu's G does: the level needs a player.
                runner.Do(() => { if (GlobalSettings.GetInstance().activePlayers.Count < 1) GlobalSettings.GetInstance().activePlayers.AddPlayer(0); });
                // Built on the game's thread but never added to the screen manager; it only serves
                // as the pause menu's level.
                EliminationRoomGame level = runner.Do(() => new EliminationRoomGame());
                runner.Do(() =>
                {
                    DataManagement.CurrentGameData.StoryDataDict = new Dictionary<CampaignTypeEnum, StoryData> { { CampaignTypeEnum.SinglePlayerCampaign, sp } };
                    GlobalSettings.currentCampaignType = CampaignTypeEnum.SinglePlayerCampaign;
                    GlobalSettings.isStoryMode = true;
                });

                // Story mode with no skip tokens: the skip entry shows a count of 0 and is locked.
                PauseMenuScreen pause = runner.Do(() => new PauseMenuScreen(level, PlayerIndex.One));
                Assert.Equal(new[] { "Continue", "Restart", "Return To Schematic", "Options", "Skip Level (0)", "Quit" },
                    pause.MenuEntries.Select(e => e.Text).ToArray());
                // Index 4 is the skip entry, per the list above.
                Assert.True(pause.MenuEntries[4].Locked);

                // The tokens go on the StoryData in the swapped-in dictionary; a new pause menu is
                // then built to read the new count.
                runner.Do(() => sp.SkipTokens = 2);
                pause = runner.Do(() => new PauseMenuScreen(level, PlayerIndex.One));
                Assert.Equal("Skip Level (2)", pause.MenuEntries[4].Text);
                Assert.False(pause.MenuEntries[4].Locked);

                // With story mode off, the same level gets the versus pause menu with its four
                // entries.
                runner.Do(() => GlobalSettings.isStoryMode = false);
                pause = runner.Do(() => new PauseMenuScreen(level, PlayerIndex.One));
                Assert.Equal(new[] { "Continue", "Versus Options", "Global Options", "Quit" },
                    pause.MenuEntries.Select(e => e.Text).ToArray());
            }
            finally
            {
                runner.Do(() =>
                {
                    GlobalSettings.isStoryMode = false;
                    GlobalSettings.currentCampaignType = campaign;
                    DataManagement.CurrentGameData.StoryDataDict = story;
                    // Building pause menus can leave the music dimmed, so it is undimmed along
                    // with the other restores.
                    GameAudio.undimVoulme();
                });
            }
        }

        [Fact]
        public void PauseInAStoryLevelRestartsTheLevelAndQuitsToTheMainMenu()
        {
            BackToMainMenu();
            Dictionary<CampaignTypeEnum, StoryData> story = runner.Do(() => DataManagement.CurrentGameData.StoryDataDict);
            CampaignTypeEnum campaign = GlobalSettings.currentCampaignType;
            try
            {
                // The level the main menu's G starts, played as a story level.
                runner.Do(() =>
                {
                    // A fresh story for the single-player campaign, with story mode on, so the
                    // level runs as a story level.
                    DataManagement.CurrentGameData.StoryDataDict = new Dictionary<CampaignTypeEnum, StoryData> { { CampaignTypeEnum.SinglePlayerCampaign, new StoryData() } };
                    GlobalSettings.currentCampaignType = CampaignTypeEnum.SinglePlayerCampaign;
                    GlobalSettings.isStoryMode = true;
                    if (GlobalSettings.GetInstance().activePlayers.Count < 1)
                        GlobalSettings.GetInstance().activePlayers.AddPlayer(0);
                    GlobalSettings.GetInstance().updateLevelSettings(74, GlobalSettings.gameMode);
                    // The level comes up through the loading screen, so it is on top only after
                    // many frames; the wait below allows up to 3000.
                    LoadingScreen.Load(ScreenManager.GetInstance(), true, PlayerIndex.One, new EliminationRoomGame());
                });
                Assert.True(runner.RunUntil(() => runner.Top is EliminationRoomGame, 3000), "the level never started");
                // Kept so the restart can be shown to build a new level instance.
                EliminationRoomGame first = (EliminationRoomGame)runner.Top;

                // Player 2 pauses: the level starts again for player 2.
                PauseMenuScreen pause = Pause(first, PlayerIndex.Two);
                // Restart is chosen by player two, the same player who paused.
                runner.Do(() => pause.MenuEntries.First(e => e.Text == "Restart").OnSelectEntry(PlayerIndex.Two));
                // A level other than the first must come to the top; the old instance must also be
                // gone from the stack.
                Assert.True(runner.RunUntil(() => runner.Top is EliminationRoomGame level && level != first, 3000), "restart started no new level");
                Assert.DoesNotContain(first, runner.Screens);
                Assert.Equal(PlayerIndex.Two, runner.Top.ControllingPlayer);

                // The second pause uses the default player, player one.
                pause = Pause((EliminationRoomGame)runner.Top);
                runner.Do(() => pause.MenuEntries.First(e => e.Text == "Quit").OnSelectEntry(PlayerIndex.One));
                Assert.True(runner.RunUntil(() => runner.Top is MainMenuScreen, 600), "quit did not return to the main menu");
                // Quitting from the pause also clears the global paused flag.
                Assert.False(GlobalSettings.isShowingPauseMenu);
            }
            finally
            {
                runner.Do(() =>
                {
                    GlobalSettings.isStoryMode = false;
                    GlobalSettings.currentCampaignType = campaign;
                    DataManagement.CurrentGameData.StoryDataDict = story;
                });
                // Brings the main menu back even if the test stopped inside the level.
                BackToMainMenu();
            }
        }

        [Fact]
        public void SkipLevelInThePauseSkipsTheLevelSpendsTheTokenAndUndimsTheMusic()
        {
            BackToMainMenu();
            CampaignTypeEnum campaign = GlobalSettings.currentCampaignType;
            // Assigned inside the lambda on the game's thread and read by the assertions after it.
            AreaMapData map = null;
            try
            {
                // A new profile with a token earned, area one's first level started as its schematic starts it.
                runner.Do(() =>
                {
                    // The profile is wiped and rebuilt, so this test's changes are thrown away by
                    // a second NewProfile in finally rather than restored value by value.
                    GameRunner.NewProfile();
                    // Exactly one active player, player 0.
                    GlobalSettings.GetInstance().activePlayers.Clear();
                    GlobalSettings.GetInstance().activePlayers.AddPlayer(0);
                    GlobalSettings.currentCampaignType = CampaignTypeEnum.SinglePlayerCampaign;
                    GlobalSettings.isStoryMode = true;
                    map = AreaMapData.GetInstance();
                    map.InitializeWorldMap();
                    // The area one schematic is built and loaded but not added to the screen
                    // manager.
                    new DOFBillboardMap(ScreenManager.GetInstance(), Area.AreaOne).LoadContent();
                    map.activatedNode = map.areaNodes[Area.AreaOne][0];
                    // One token, so the pause entry reads "Skip Level (1)".
                    map.awardSkipTokens(1);
                    // The level number to load comes from the activated node.
                    GlobalSettings.GetInstance().updateLevelSettings(map.activatedNode.levelNumberToLoad, GlobalSettings.gameMode);
                    LoadingScreen.Load(ScreenManager.GetInstance(), true, PlayerIndex.One, new EliminationRoomGame());
                });
                Assert.True(runner.RunUntil(() => runner.Top is EliminationRoomGame, 3000), "the level never started");

                PauseMenuScreen pause = Pause((EliminationRoomGame)runner.Top);
                // Opening the pause dims the music.
                Assert.True(GameAudio.volumeDimmed);
                runner.Do(() => pause.MenuEntries.First(e => e.Text == "Skip Level (1)").OnSelectEntry(PlayerIndex.One));
                // Skipping asks for confirmation in a message box before anything changes.
                Assert.True(runner.RunUntil(() => runner.Top is MessageBoxScreen, 300));
                MessageBoxScreen box = (MessageBoxScreen)runner.Top;
                // Enter on the box, as InputState reads it.
                runner.Press(box, Keys.Enter);
                // Waits for the schematic on top and for no level anywhere on the stack.
                Assert.True(runner.RunUntil(() => runner.Top is BillboardManager && !runner.Screens.OfType<CircuitGame>().Any(), 3000), "no schematic after the skip");
                // The one token is spent: 1 becomes 0.
                Assert.Equal(0, runner.Do(() => map.SkipTokens));
                // The first node is marked skipped and the second is unlocked.
                Assert.True(runner.Do(() => map.areaNodes[Area.AreaOne][0].isSkipped && !map.areaNodes[Area.AreaOne][1].isLocked));
                // The music comes back to its full volume, as on the pause's other ways out.
                Assert.False(GameAudio.volumeDimmed);
            }
            finally
            {
                runner.Do(() =>
                {
                    GlobalSettings.isStoryMode = false;
                    GlobalSettings.currentCampaignType = campaign;
                    GameAudio.undimVoulme();
                    GameRunner.NewProfile();
                    // Reloads the main menu whatever screen the test was left on.
                    CommonScreenLoads.LoadMainMenu(ScreenManager.GetInstance());
                });
                BackToMainMenu();
            }
        }

        /// <summary>What P, Start or Escape does in a level.</summary>
        private PauseMenuScreen Pause(CircuitGame level, PlayerIndex player = PlayerIndex.One)
        {
            // ShowPauseMenu is private and takes a nullable PlayerIndex, so the argument is cast
            // to match.
            runner.Do(() => typeof(CircuitGame).GetMethod("ShowPauseMenu", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(level, new object[] { (PlayerIndex?)player }));
            // Up to 300 frames for the pause screen to reach the top.
            Assert.True(runner.RunUntil(() => runner.Top is PauseMenuScreen, 300));
            return (PauseMenuScreen)runner.Top;
        }

        private MainMenuScreen BackToMainMenu()
        {
            // Two frames first, so screen changes still pending from earlier work take effect.
            runner.RunFrames(2);
            // A test that failed in a level leaves it there.
            if (runner.Do(() => runner.Screens.OfType<CircuitGame>().Any()))
                runner.Do(() => CommonScreenLoads.LoadMainMenu(ScreenManager.GetInstance()));
            // Up to 600 frames, enough for the main menu load triggered just above.
            Assert.True(runner.RunUntil(() => runner.Top is MainMenuScreen, 600));
            return (MainMenuScreen)runner.Top;
        }

        /// <summary>What the player's cancel (Escape) does on a menu.</summary>
        private static void Cancel(MenuScreen screen)
        {
            // The parameter types pick out the OnCancel overload that takes a PlayerIndex.
            typeof(MenuScreen).GetMethod("OnCancel", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(PlayerIndex) }, null)
                .Invoke(screen, new object[] { PlayerIndex.One });
        }

        /// <summary>Opens the screen over the main menu, reads whether the entry is locked, closes it.</summary>
        private bool IsLocked(MenuScreen screen, string entry)
        {
            // Added with no controlling player.
            runner.Do(() => ScreenManager.GetInstance().AddScreen(screen, null));
            bool locked = runner.Do(() => screen.MenuEntries.First(e => e.Text == entry).Locked);
            // Removed straight away, so no frame runs with the screen open.
            runner.Do(() => ScreenManager.GetInstance().RemoveScreen(screen));
            return locked;
        }

        /// <summary>An option as the profile file holds it (null while it can't be read).</summary>
        private object SavedOption(string name)
        {
            try
            {
                // Despite the .xml name, the file is read as BinaryFormatter data below.
                string file = Path.Combine(runner.SaveRoot, "CircuitGameData", "PlayerData", "UserSlot0.xml");
#pragma warning disable SYSLIB0011
                // Opened with FileShare.ReadWrite so the read can happen while the game has the
                // file open for writing.
                using (FileStream stream = File.Open(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    return ((GameData)new BinaryFormatter().Deserialize(stream)).Options[name];
#pragma warning restore SYSLIB0011
            }
            catch (Exception)
            {
                // Any failure, such as a missing or half-written file, gives null, so a polling
                // caller just tries again on the next frame.
                return null;
            }
        }
    }
}
