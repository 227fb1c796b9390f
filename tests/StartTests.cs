/*
 * Checks the game as it starts and as it saves and loads: the main menu with audio working, an
 * option written to slot 0 and read back from a fresh load, an XML profile accepted at start, and
 * the command-line switch reader. Save and load tests change the music volume to a value other
 * than the current one and restore it in finally. The switch tests run the game's reader on bare
 * instances that never go through the constructor, so they need no game thread for that part.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using CircuitGame.GameStateData;
using Xunit;

namespace CircuitGame.Tests
{
    /// <summary>
    /// Shares the one running game with the other game tests.
    /// </summary>
    [Collection("Game")]
    public class StartTests
    {
        private readonly GameRunner runner;

        public StartTests(GameRunner runner)
        {
            this.runner = runner;
        }

        [Fact]
        public void TheGameStartsOnTheMainMenuWithItsFiveEntries()
        {
            // The XACT placeholders load, so audio stays on and no sound box comes up over the menu.
            Assert.True(runner.RunUntil(() => runner.Top is MainMenuScreen, 600));
            // Audio must be both enabled and initialized.
            Assert.True(runner.Do(() => GameAudio.AudioEnabled && GameAudio.IsInitialized()));
            // No message box may sit anywhere on the stack.
            Assert.Empty(runner.Do(() => runner.Screens.OfType<MessageBoxScreen>().ToArray()));

            string[] entries = runner.Do(() => ((MainMenuScreen)runner.Top).MenuEntries.Select(e => e.Text).ToArray());
            Assert.Equal(new[] { "Single Player Story", "Cooperative Story", "vs. Battle", "Options", "Extras" }, entries);
        }

        [Fact]
        public void AnOptionChangedAndSavedIsInAFreshLoadOfSlotZero()
        {
            float before = runner.Do(() => DataManagement.GetGameOptionFloat("musicVolume"));
            // Picks 0.3 unless the volume is already 0.3, so the value always changes: 0.5 becomes
            // 0.3, 0.3 becomes 0.4.
            float changed = before == 0.3f ? 0.4f : 0.3f;
            try
            {
                // The change is only in memory until the save.
                runner.Do(() => { DataManagement.SetGameOption("musicVolume", changed); DataManagement.Save(false); });

                // The save is written on a thread of its own.
                GameData loaded = null;
                // Polls for up to ten seconds off the game's thread; each try loads slot 0 anew.
                Assert.True(SpinWait.SpinUntil(() => DataManagement.TryGetGameData(0, out loaded) && Equals(loaded.Options["musicVolume"], changed), 10000));
                // The loaded data must be a separate object, not the one in memory.
                Assert.NotSame(DataManagement.CurrentGameData, loaded);
            }
            finally
            {
                runner.Do(() => { DataManagement.SetGameOption("musicVolume", before); DataManagement.Save(false); });
            }
        }

        [Fact]
        public void AProfileKeptAsXmlIsLoadedAtStartInsteadOfANewOne()
        {
            float before = runner.Do(() => DataManagement.GetGameOptionFloat("musicVolume"));
            float changed = before == 0.3f ? 0.4f : 0.3f;
            try
            {
                runner.Do(() =>
                {
                    // Slot 0 holds the profile as XML, which the binary reader turns down.
                    DataManagement.SetGameOption("musicVolume", changed);
                    // Stores the profile's text form, which holds the changed volume, in slot 0.
                    Assert.True(StoredData.UpdateData(0, DataManagement.CurrentGameData.ToString()));
                    // The value in memory goes back, so only a load of slot 0 can bring the
                    // changed value.
                    DataManagement.SetGameOption("musicVolume", before);
                    // Runs the load done at start, which takes the XML profile.
                    DataManagement.DeviceCreated();
                });
                Assert.Equal(changed, runner.Do(() => DataManagement.GetGameOptionFloat("musicVolume")));
            }
            finally
            {
                runner.Do(() => { DataManagement.SetGameOption("musicVolume", before); DataManagement.Save(false); });
            }
        }

        [Fact]
        public void SwitchesAreReadAsPairsAndAnUnknownSwitchIsSkippedWithItsValue()
        {
            // Each switch is followed by its value; the program's name is added in front.
            GameStateManagementGame game = ReadSwitches("/s", "on", "/LS", "off", "/cu", "off", "/c", "on", "/h", "steam");
            // isHostTypeOverriden is true because /h named a known host.
            Assert.Equal(new object[] { true, false, false, true, GameHostTypeEnum.Steam, true },
                Fields(game, "enableFPSDraw", "showLoadingScreenOverride", "checkForUpdateOverride", "showDebugConsoleWindow", "hostTypeOverride", "isHostTypeOverriden"));

            // "/s" is the unknown switch's value and "on" the next switch, so nothing is turned on.
            Assert.Equal(false, Fields(ReadSwitches("/zz", "/s", "on"), "enableFPSDraw")[0]);
            // With "on" as the unknown switch's value, /s is read as a switch.
            Assert.Equal(true, Fields(ReadSwitches("/zz", "on", "/s", "on"), "enableFPSDraw")[0]);
            // Any value but "on" turns a switch off; an unknown host leaves the override unset.
            Assert.Equal(new object[] { false, false }, Fields(ReadSwitches("/c", "on", "/c", "yes", "/h", "xbox"), "showDebugConsoleWindow", "isHostTypeOverriden"));

            try
            {
                // The value is split on '|'; both known names turn on their flags whatever their
                // letter case, and "nothing" is ignored.
                ReadSwitches("/out", "LBScoreSent|nothing|lbscorerequest");
                Assert.True(HostInterface.cmdEnableLBScoreSentMsg && HostInterface.cmdEnableLBScoreRequestMsg);
            }
            finally
            {
                // These flags are static, so they are reset for the other tests.
                HostInterface.cmdEnableLBScoreSentMsg = HostInterface.cmdEnableLBScoreRequestMsg = false;
            }
        }

        // The game's own switch reading, on an instance made without its constructor (so no second
        // window or device); the program's name comes first as in Environment.GetCommandLineArgs.
        private static GameStateManagementGame ReadSwitches(params string[] args)
        {
            // Created without running the constructor, so no window or device is made.
            GameStateManagementGame game = (GameStateManagementGame)RuntimeHelpers.GetUninitializedObject(typeof(GameStateManagementGame));
            // Keeps the finalizer from running on an object whose constructor never ran.
            GC.SuppressFinalize(game);
            // Prepends the program name so the switches start at the second argument.
            game.ReadSwitches(new[] { "CircuitGame" }.Concat(args).ToArray());
            return game;
        }

        private static object[] Fields(GameStateManagementGame game, params string[] names)
        {
            // Reads the private instance fields by name, in the order given.
            return names.Select(n => typeof(GameStateManagementGame).GetField(n, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game)).ToArray();
        }
    }
}
