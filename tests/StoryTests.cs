using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CircuitGame.CGInterfaces;
using CircuitGame.GameScreens.BillboardScreens;
using CircuitGame.HelperRoutines;
using CircuitGame.OtherScreens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace CircuitGame.Tests
{
    [Collection("Game")]
    public class StoryTests
    {
        private readonly GameRunner runner;

        public StoryTests(GameRunner runner)
        {
            this.runner = runner;
        }

        // A new profile, as the main menu's delete-save combination makes it.
        private void NewProfile()
        {
            Assert.True(runner.RunUntil(() => runner.Top is MainMenuScreen, 600));
            runner.Do(GameRunner.NewProfile);
        }

        private NodeState Node(int index)
        {
            return runner.Do(() => new NodeState(AreaMapData.GetInstance().areaNodes[Area.AreaOne][index]));
        }

        private struct NodeState
        {
            public bool Locked, Solved, Skipped, Gold, Silver, Bronze;
            public int Best;

            public NodeState(MapNode node)
            {
                Locked = node.isLocked; Solved = node.isSolved; Skipped = node.isSkipped;
                Gold = node.goldenEnergyObtained; Silver = node.silverEnergyObtained; Bronze = node.bronzeEnergyObtained;
                Best = (int)node.previousBest;
            }
        }

        // Plays the placeholder level as a player would: Tom runs to the bottom right corner of
        // the tiles and grinds around the dead end (left, up, right), turning it twice until it
        // points back into the circuit.
        private void TurnTheDeadEndBack()
        {
            runner.Hold(Keys.Right, 120);
            runner.Hold(Keys.Down, 120);
            runner.Do(() => GameRunner.HeldKeys.Add(Keys.Space));
            foreach (Keys key in new[] { Keys.Left, Keys.Up, Keys.Right })
            {
                runner.Hold(key, 1);
                runner.RunFrames(20);
            }
            runner.Do(() => GameRunner.HeldKeys.Remove(Keys.Space));
        }

        [Fact]
        public void ANewProfileLosesRetriesAndWinsTheFirstLevelAndTheProgressIsSaved()
        {
            NewProfile();
            Assert.False(runner.Do(() => DataManagement.GetGameOptionBool("playedIntroSP", false)));

            // main menu: Single Player Story; the intro plays once and is saved as played
            runner.Do(() => ((MainMenuScreen)runner.Top).MenuEntries[0].OnSelectEntry(PlayerIndex.One));
            Assert.IsType<LevelDescriptionScreen>(runner.Top);
            Assert.True(runner.Do(() => DataManagement.GetGameOptionBool("playedIntroSP", false)));

            // the world map: six areas, only the first open
            Assert.True(runner.RunUntil(() => runner.Top is BillboardManager, 1200));
            BillboardManager manager = (BillboardManager)runner.Top;
            bool[] enabled = runner.Do(() => Enumerable.Range(1, 6).Select(a => DataManagement.CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards[(Area)a].IsEnabled).ToArray());
            Assert.Equal(new[] { true, false, false, false, false, false }, enabled);

            // area one's schematic: only the first node open
            runner.RunFrames(30);
            runner.Hold(Keys.Enter, 3);
            Assert.True(runner.RunUntil(() => GameRunner.ManagerState(manager) == "ManagingBillboardMap", 1200));
            Assert.Equal(new[] { false, true, true, true }, Enumerable.Range(0, 4).Select(i => Node(i).Locked).ToArray());
            Assert.True(runner.RunUntil(() => !AreaMapData.GetInstance().playerAvatars.First().Value.isSpawning(), 600));

            // the first node: its tutorial video (continue at every stop), then the level
            runner.Hold(Keys.Enter, 3);
            for (int i = 0; i < 30 && !(runner.Top is EliminationRoomGame); i++)
            {
                runner.RunFrames(30);
                if (GameRunner.ManagerState(manager) == "PlayingTutorial")
                {
                    runner.Hold(Keys.Enter, 3);
                }
            }
            Assert.True(runner.RunUntil(() => runner.Top is EliminationRoomGame, 600));
            // its music loops: one of the tracks the node's music category picks from is still playing
            runner.RunFrames(60);
            BGMtracks[] levelTracks = { BGMtracks.BGMstage_puzzle1, BGMtracks.BGMstage_puzzle2, BGMtracks.BGMMindGames, BGMtracks.BGMBadvoca,
                BGMtracks.BGM130LittleViruses, BGMtracks.BGMstage_dexterity1, BGMtracks.BGMstage_dexterity2 };
            Assert.True(runner.Do(() => levelTracks.Any(GameAudio.IsBGMPlaying)), "the level's music is not playing");

            // losing: the energy runs out, the failure screen comes up, and retry starts the level again
            EliminationRoomGame lost = (EliminationRoomGame)runner.Top;
            runner.RunFrames(60);
            runner.Do(() => lost.getBoard().CurrentEnergyBarAmount = 1);
            Assert.True(runner.RunUntil(() => runner.Top is PuzzleFailureScreen, 600));
            runner.Hold(Keys.Enter, 3);
            Assert.True(runner.RunUntil(() => runner.Top is EliminationRoomGame && runner.Top != lost, 600));
            Assert.False(Node(0).Solved);

            // winning: the victory screens, a score and its medal
            EliminationRoomGame game = (EliminationRoomGame)runner.Top;
            runner.RunFrames(60);
            TurnTheDeadEndBack();
            Assert.True(runner.RunUntil(() => runner.Screens.OfType<CircuitVictoryScreen>().Any(), 300));
            Assert.True(runner.RunUntil(() => runner.Top is CircuitVictoryResultScreen, 1200));
            int score = runner.Do(() => (int)Math.Round(game.BoardEnergy(), MidpointRounding.AwayFromZero));
            int gold = runner.Do(() => game.getBoard().GoldenEnergyAmount);
            int silver = runner.Do(() => game.getBoard().SilverEnergyAmount);
            Assert.Equal((200, 150), (gold, silver));
            NodeState won = Node(0);
            Assert.True(won.Solved);
            Assert.Equal(score, won.Best);
            Assert.Equal((score >= gold, score < gold && score >= silver, score < silver), (won.Gold, won.Silver, won.Bronze));

            // back on the schematic: the node solved, the next one open
            runner.Hold(Keys.Enter, 3);
            Assert.True(runner.RunUntil(() => runner.Top is BillboardManager && GameRunner.ManagerState((BillboardManager)runner.Top) == "ManagingBillboardMap", 1200),
                string.Join(",", runner.Do(() => runner.Screens.Select(s => s.GetType().Name + (s is BillboardManager ? GameRunner.ManagerState((BillboardManager)s) : "")))));
            Assert.False(Node(1).Locked);
            Assert.True(Node(2).Locked);

            // the saved profile, read back as at the next start, holds the same
            runner.Do(() => DataManagement.Initialize(true));
            IBillboardMap saved = runner.Do(() => DataManagement.CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards[Area.AreaOne]);
            int[] levels = AreaMapData.AreaLevels.GetLevelsByArea(Area.AreaOne, CampaignTypeEnum.SinglePlayerCampaign);
            Assert.True(saved[levels[0]].isSolved);
            Assert.Equal(score, saved[levels[0]].previousBest);
            Assert.Equal(2, saved[levels[0]].numberOfPlays);
            Assert.False(saved[levels[1]].isLocked);
            Assert.True(saved[levels[2]].isLocked);
            Assert.True(runner.Do(() => DataManagement.GetGameOptionBool("playedIntroSP", false)));

            runner.Do(() => CommonScreenLoads.LoadMainMenu(ScreenManager.GetInstance()));
            Assert.True(runner.RunUntil(() => runner.Top is MainMenuScreen, 600));
        }

        [Fact]
        public void ASkipTokenSkipsAnOpenLevelUnlocksTheNextAndComesBackWhenTheLevelIsSolved()
        {
            NewProfile();
            runner.Do(() =>
            {
                // as the main menu's Single Player Story entry sets the story up
                GlobalSettings.GetInstance().activePlayers.Clear();
                GlobalSettings.GetInstance().activePlayers.AddPlayer(0);
                GlobalSettings.currentCampaignType = CampaignTypeEnum.SinglePlayerCampaign;
                AreaMapData.GetInstance().InitializeWorldMap();
                // area one's schematic, as its billboard opens it (it gives the nodes their state pictures)
                new DOFBillboardMap(ScreenManager.GetInstance(), Area.AreaOne).LoadContent();
            });
            AreaMapData map = runner.Do(() => AreaMapData.GetInstance());
            MapNode first = runner.Do(() => map.areaNodes[Area.AreaOne][0]);
            MapNode second = runner.Do(() => map.areaNodes[Area.AreaOne][1]);

            Assert.Equal(0, runner.Do(() => map.SkipTokens));
            Assert.False(runner.Do(() => map.skipAreaNodeAttempt(first).success));
            runner.Do(() => map.SkipTokens = 1);
            Assert.Equal("Locked levels can not be skipped.", runner.Do(() => map.skipAreaNodeAttempt(second).message));
            Assert.True(runner.Do(() => map.skipAreaNodeAttempt(first).success));

            runner.Do(() => map.skipAreaNode(first));
            Assert.Equal(0, runner.Do(() => map.SkipTokens));
            Assert.True(runner.Do(() => first.isSkipped && !first.isSolved && !second.isLocked));
            Assert.Equal("This level is already skipped", runner.Do(() => map.skipAreaNodeAttempt(first).message));
            Assert.False(runner.Do(() => map.areaCompletelyEnergized(Area.AreaOne)));

            // solving the skipped level later gives the token back, and only once
            runner.Do(() => map.TriggerEventsOnCompletion(first, false));
            Assert.True(runner.Do(() => first.isSolved && !first.isSkipped));
            Assert.Equal(1, runner.Do(() => map.SkipTokens));
            Assert.True(runner.Do(() => map.skipTokenEarnedBackMessageReady));
            runner.Do(() => map.TriggerEventsOnCompletion(first, false));
            Assert.Equal(1, runner.Do(() => map.SkipTokens));

            // what the profile keeps
            IBillboardMapNode saved = runner.Do(() => DataManagement.CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards[Area.AreaOne][first.levelNumberToLoad]);
            Assert.True(saved.isSolved && !saved.isSkipped);
            Assert.Equal(1, runner.Do(() => DataManagement.CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].SkipTokens));

            // the schematic would tell of the token next; this test never opens it
            runner.Do(() => { map.skipTokenEarnedMessageReady = map.skipTokenEarnedBackMessageReady = false; });
            runner.Do(GameRunner.NewProfile);
        }
    }
}
