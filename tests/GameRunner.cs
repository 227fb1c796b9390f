using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using CircuitGame.GameScreens.BillboardScreens;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace CircuitGame.Tests
{
    // Every test that needs the running game is in this collection: one game for the whole test
    // run, never two at once.
    [CollectionDefinition("Game", DisableParallelization = true)]
    public class GameCollection : ICollectionFixture<GameRunner>
    {
    }

    /// <summary>
    /// Starts the game in the test process as Program.Main does (needs a display: run under
    /// xvfb-run) and steps it frame by frame. SDL and OpenGL want one thread, so all the game's
    /// work, the tests' calls into it included, runs on one thread of its own through Do.
    /// The profile is kept in a folder of the test run's own.
    /// </summary>
    public class GameRunner : IDisposable
    {
        public readonly string SaveRoot = Path.Combine(Path.GetTempPath(), "circuitgame-tests-" + Guid.NewGuid().ToString("N"));
        public GameStateManagementGame Game;

        private readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        private readonly Thread thread;

        public GameRunner()
        {
            StorageDevice.RootPath = SaveRoot;
            // The tutorials and filler scores are read relative to the working directory.
            Environment.CurrentDirectory = AppContext.BaseDirectory;
            thread = new Thread(() => { foreach (Action a in work.GetConsumingEnumerable()) a(); });
            thread.IsBackground = true;
            thread.Start();
            Do(() => Game = new GameStateManagementGame());
            Assert.True(RunUntil(() => Screens.OfType<MainMenuScreen>().Any(), 3000), "the main menu never came up");
        }

        public GameScreen[] Screens => ScreenManager.GetInstance().GetScreens();

        public GameScreen Top => Screens[Screens.Length - 1];

        /// <summary>Runs the action on the game's thread and waits for it.</summary>
        public void Do(Action action)
        {
            Exception failure = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                work.Add(() => { try { action(); } catch (Exception e) { failure = e; } done.Set(); });
                done.Wait();
            }
            if (failure != null)
                throw new Exception("on the game's thread", failure);
        }

        public T Do<T>(Func<T> func)
        {
            T result = default(T);
            Do(() => { result = func(); });
            return result;
        }

        /// <summary>Runs frames until the condition holds (checked on the game's thread) or maxFrames pass.</summary>
        public bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (Do(condition))
                    return true;
                Do(() => Game.RunOneFrame());
            }
            return Do(condition);
        }

        /// <summary>
        /// One new press of the keys on every keyboard slot, handled by the screen's own input
        /// handler as ScreenManager does (ScreenManager re-reads the real keyboard every frame);
        /// the states are left released for the next frame.
        /// </summary>
        public void Press(GameScreen screen, params Keys[] keys)
        {
            Do(() =>
            {
                InputState input = InputState.GetInstance();
                for (int i = 0; i < input.CurrentKeyboardStates.Length; i++)
                {
                    input.LastKeyboardStates[i] = new KeyboardState();
                    input.CurrentKeyboardStates[i] = new KeyboardState(keys);
                }
                screen.HandleInput(input);
                for (int i = 0; i < input.CurrentKeyboardStates.Length; i++)
                {
                    input.LastKeyboardStates[i] = new KeyboardState(keys);
                    input.CurrentKeyboardStates[i] = new KeyboardState();
                }
            });
        }

        /// <summary>
        /// Deletes the save slot and builds a new profile, as the main menu's wipe combination
        /// does. Call it on the game's thread.
        /// </summary>
        public static void NewProfile()
        {
            StoredData.DeleteSlotData(GlobalSettings.saveSlotNumber);
            DataManagement.Initialize(true);
        }

        // The keys MonoGame's keyboard reports as held (the list its SDL key events fill), so a
        // key held here goes through InputState and the screens as a real key press would.
        public static List<Keys> HeldKeys => (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        /// <summary>Holds the key for that many frames, then lets it go for ten.</summary>
        public void Hold(Keys key, int frames)
        {
            Do(() => HeldKeys.Add(key));
            RunFrames(frames);
            Do(() => HeldKeys.Remove(key));
            RunFrames(10);
        }

        /// <summary>What the story's world map screen is doing (its schematic, a tutorial...).</summary>
        public static string ManagerState(BillboardManager manager)
        {
            return typeof(BillboardManager).GetField("_currentManagerState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager).ToString();
        }

        public void RunFrames(int frames)
        {
            for (int i = 0; i < frames; i++)
                Do(() => Game.RunOneFrame());
        }

        public void Dispose()
        {
            Do(() => Game.Dispose());
            work.CompleteAdding();
        }
    }
}
