/*
 * A message box is put over the active main menu and followed through its whole life: transition
 * on, active, accepted with Enter, transition off, and removed. After that the menu gets its focus
 * back. Screen states are read through `runner.Do` between frames.
 */
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace CircuitGame.Tests
{
    [Collection("Game")]
    public class ScreenTests
    {
        private readonly GameRunner runner;

        public ScreenTests(GameRunner runner)
        {
            this.runner = runner;
        }

        [Fact]
        public void AMessageBoxOverTheMenuTransitionsOnTakesEnterExitsAndIsRemoved()
        {
            Assert.True(runner.RunUntil(() => runner.Top is MainMenuScreen && runner.Top.ScreenState == ScreenState.Active, 600));
            GameScreen menu = runner.Top;

            MessageBoxScreen box = new MessageBoxScreen("Test", true);
            bool accepted = false, removed = false;
            // Both handlers are attached before the box is added, so neither event can fire
            // unseen.
            box.Accepted += delegate { accepted = true; };
            box.PopupScreenRemoved += delegate { removed = true; };
            runner.Do(() => ScreenManager.GetInstance().AddScreen(box));
            runner.RunFrames(1);
            Assert.Equal(ScreenState.TransitionOn, runner.Do(() => box.ScreenState));

            Assert.True(runner.RunUntil(() => box.ScreenState == ScreenState.Active, 120));
            // A popup leaves the menu drawn but takes its focus.
            Assert.Equal(ScreenState.Active, runner.Do(() => menu.ScreenState));
            Assert.False(runner.Do(() => menu.IsScreenActive));

            // Enter, newly pressed on the keyboards, as InputState has read it this frame.

            runner.Press(box, Keys.Enter);
            Assert.True(accepted);
            // Right after the press, the box is marked as exiting but is still in the screen list.
            // It leaves only after its transition off.
            Assert.True(runner.Do(() => box.IsExiting && runner.Screens.Contains(box)));
            runner.RunFrames(1);
            Assert.Equal(ScreenState.TransitionOff, runner.Do(() => box.ScreenState));

            Assert.True(runner.RunUntil(() => !runner.Screens.Contains(box), 120));
            Assert.True(removed);
            // One more frame lets the menu's update see that it is on top again before its focus
            // is checked.
            runner.RunFrames(1);
            Assert.Same(menu, runner.Top);
            Assert.True(runner.Do(() => menu.IsScreenActive));
        }
    }
}
