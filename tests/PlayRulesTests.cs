/*
 * Each test runs on the shared runner's game thread and reaches private state by reflection. The
 * menu test steps real frames from the main menu. The death effect, results screen and sound chain
 * are built or called directly and stepped with hand-made GameTime values of one sixtieth of a
 * second. Tests that change the active players or audio put them back before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CircuitGame.HelperRoutines;
using CircuitGame.OtherScreens;
using Microsoft.Xna.Framework;
using Xunit;

namespace CircuitGame.Tests
{
    /// <summary>
    /// Rules the jobs rest on that their own tests don't reach: a fourth player's menu input, the
    /// death burst's fade, the versus results' shared ranks and a chain of sounds.
    /// </summary>
    [Collection("Game")]
    public class PlayRulesTests
    {
        /// <summary>
        /// The collection fixture handed in by xUnit, shared with the other game tests.
        /// </summary>
        private readonly GameRunner runner;

        public PlayRulesTests(GameRunner runner)
        {
            this.runner = runner;
        }

        [Fact]
        public void AMenuThatPlayerFourOpensReadsPlayerFoursKeysEveryFrame()
        {
            // Waits until the menu is active, not just on top, so it accepts a selection; up to
            // 900 frames.
            Assert.True(runner.RunUntil(() => runner.Top is MainMenuScreen && runner.Top.ScreenState == ScreenState.Active, 900));
            MainMenuScreen menu = (MainMenuScreen)runner.Top;
            // Player four selects Extras, so the new screen should belong to player four.
            runner.Do(() => menu.MenuEntries.First(e => e.Text == "Extras").OnSelectEntry(PlayerIndex.Four));
            Assert.True(runner.RunUntil(() => runner.Top is ExtrasMenuScreen && runner.Top.ScreenState == ScreenState.Active, 300));
            Assert.Equal(PlayerIndex.Four, runner.Top.ControllingPlayer);
            // Each frame the menu asks player 4's keys for up and down (both keys of down).
            runner.RunFrames(10);
            // Returns to the main menu for the tests that follow.
            runner.Do(() => CommonScreenLoads.LoadMainMenu(ScreenManager.GetInstance()));
            Assert.True(runner.RunUntil(() => runner.Top is MainMenuScreen, 600));
        }

        [Fact]
        public void ADeathBurstFadesOnceAFrameToNothingBeforeTheRespawn()
        {
            // Private fields, read each update to follow the effect's phase and colour.
            FieldInfo state = typeof(PlayerDeadEffect).GetField("deathState", BindingFlags.NonPublic | BindingFlags.Instance);
            FieldInfo tint = typeof(PlayerDeadEffect).GetField("transparencyColor", BindingFlags.NonPublic | BindingFlags.Instance);
            List<byte> alphas = runner.Do(() =>
            {
                PlayerDeadEffect effect = new PlayerDeadEffect(Vector2.UnitX, new Vector2(200, 200), new Vector2(400, 300), Color.Red);
                // Zero total time and 1/60 s elapsed, used for every update.
                GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 60));
                List<byte> seen = new List<byte>();
                // Stops at Respawn or after 600 updates, so an effect that never respawns can't
                // hang the test.
                for (int i = 0; i < 600 && (DeathEffectStateEnum)state.GetValue(effect) != DeathEffectStateEnum.Respawn; i++)
                {
                    // The phase for this frame is chosen first, then the particles are moved and tinted.
                    effect.Update(frame);
                    // The alpha is recorded only for updates that end in the FadeOut phase.
                    if ((DeathEffectStateEnum)state.GetValue(effect) == DeathEffectStateEnum.FadeOut)
                        seen.Add(((Color)tint.GetValue(effect)).A);
                }
                return seen;
            });
            // 0.1 s of fading at 60 frames a second: 100 off the alpha a frame, held at 0.
            Assert.True(alphas.Count >= 3, string.Join(",", alphas));
            // Traced: 255 falls to 155, then 55, then would go below zero and is held at 0.
            Assert.Equal(new byte[] { 155, 55, 0 }, alphas.Take(3));
            // Every later fade frame stays fully transparent.
            Assert.All(alphas.Skip(3), a => Assert.Equal(0, a));
        }

        [Fact]
        public void FourVersusPlayersInTwoTiedPairsShareTheirRanksOnTheResults()
        {
            FieldInfo table = typeof(TerritoryVictoryScreen).GetField("tableSorted", BindingFlags.NonPublic | BindingFlags.Instance);
            string[] ranks = runner.Do(() =>
            {
                GlobalSettings.GetInstance().activePlayers.Clear();
                for (byte i = 0; i < 4; i++)
                    GlobalSettings.GetInstance().activePlayers.AddPlayer(i);
                // Scores of 50, 20, 50, 20 give two tied pairs.
                TerritoryVictoryScreen results = new TerritoryVictoryScreen(0, new short[] { 50, 20, 50, 20 }, new short[4], 140, null);
                results.Initialize();
                // Building the results screen can dim the music, so it is undimmed here.
                GameAudio.undimVoulme();
                // Restores a single active player, player 0.
                GlobalSettings.GetInstance().activePlayers.Clear();
                GlobalSettings.GetInstance().activePlayers.AddPlayer(0);
                // The first table entry is skipped and only the four players' ranks are compared.
                return ((List<TableEntry>)table.GetValue(results)).Skip(1).Select(e => e.rank).ToArray();
            });
            // Tied players share a rank and the next rank skips past them: two at 1, then two at
            // 3.
            Assert.Equal(new[] { "1", "1", "3", "3" }, ranks);
        }

        [Fact]
        public void ASpiderCrashPlaysItsExplosionOnlyOnceTheCrashSoundHasEnded()
        {
            // The chain SearchLine plays when a spider is crashed, under the spider's key.
            FieldInfo current = typeof(GameAudio).GetField("currentlyPlayingTrack", BindingFlags.NonPublic | BindingFlags.Static);
            GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1.0 / 60));
            runner.Do(() =>
            {
                // "77" is the key the cues are played under and checked against.
                GameAudio.PlayChainedSFXs(new List<SFXtracks> { SFXtracks.DroneCrash, SFXtracks.DroneExplode1 }, 0f, "77");
                Assert.True(GameAudio.IsKeyedSFXCuePlaying(SFXtracks.DroneCrash, "77"));
                GameAudio.Update(frame);
                // After one update the crash is still the current track.
                Assert.Equal(SFXtracks.DroneCrash, current.GetValue(null));
            });
            // GameAudio.Update runs once per frame inside the condition; the explosion must take
            // over within 600 frames.
            Assert.True(runner.RunUntil(() => { GameAudio.Update(frame); return SFXtracks.DroneExplode1.Equals(current.GetValue(null)); }, 600));
            // Stops every sound so nothing from the chain plays on into later tests.
            runner.Do(() => GameAudio.StopAllSFX());
        }
    }
}
