using System.Linq;
using Xunit;

namespace CircuitGame.Tests
{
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
            // The missing XACT files switch audio off, and the game says so in a box over the menu.
            runner.Do(() => { foreach (MessageBoxScreen box in runner.Screens.OfType<MessageBoxScreen>()) box.ExitScreen(); });
            Assert.True(runner.RunUntil(() => runner.Top is MainMenuScreen, 600));

            string[] entries = runner.Do(() => ((MainMenuScreen)runner.Top).MenuEntries.Select(e => e.Text).ToArray());
            Assert.Equal(new[] { "Single Player Story", "Cooperative Story", "vs. Battle", "Options", "Extras" }, entries);
        }
    }
}
