using System;
using System.Linq;
using System.Reflection;
using CircuitGame.GameScreens.BillboardScreens;
using CircuitGame.HelperRoutines;
using CircuitGame.OtherScreens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static CircuitGame.HelperRoutines.CommonFileRoutines;

namespace CircuitGame.Tests
{
    /// <summary>
    /// vs. Battle and the Cooperative Story lobby, two players on one keyboard.
    /// </summary>
    [Collection("Game")]
    public class VersusTests
    {
        private readonly GameRunner runner;

        public VersusTests(GameRunner runner)
        {
            this.runner = runner;
        }

        /// <summary>One new press of the keys, handled by the top screen, then two frames.</summary>
        private void Press(params Keys[] keys)
        {
            runner.Press(runner.Top, keys);
            runner.RunFrames(2);
        }

        private bool TopIs<T>() where T : GameScreen
        {
            return runner.Top is T && !runner.Top.IsExiting;
        }

        private void ToMainMenu()
        {
            Assert.True(runner.RunUntil(() => TopIs<MainMenuScreen>() && runner.Top.ScreenState == ScreenState.Active, 900));
        }

        private void SelectMainMenuEntry(string text)
        {
            runner.Do(() => ((MainMenuScreen)runner.Top).MenuEntries.First(e => e.Text == text).OnSelectEntry(PlayerIndex.One));
        }

        /// <summary>Steps a Tom one node the way the game's input handler and the tutorial replay do.</summary>
        private void Move(EliminationRoomGame game, Tom tom, Direction direction)
        {
            runner.Do(() => game.PlayerMoveDirection(tom, direction));
            Assert.True(runner.RunUntil(() => !tom.isMoving(), 120));
        }

        private EliminationRoomGame WaitForRound()
        {
            Assert.True(runner.RunUntil(() => runner.Screens.OfType<EliminationRoomGame>().Any(g => g.ScreenState == ScreenState.Active && !g.IsExiting), 900));
            EliminationRoomGame game = runner.Screens.OfType<EliminationRoomGame>().First(g => !g.IsExiting);
            Assert.True(runner.RunUntil(() => game.worms.All(w => w.isEnabled()), 300));
            return game;
        }

        private ElimRoomMenuScreen WaitForSettings()
        {
            Assert.True(runner.RunUntil(() => TopIs<ElimRoomMenuScreen>() && runner.Top.ScreenState == ScreenState.Active, 600));
            return (ElimRoomMenuScreen)runner.Top;
        }

        private string[] Values(ElimRoomMenuScreen settings)
        {
            return runner.Do(() => settings.MenuEntries.Select(e => e.Value).ToArray());
        }

        [Fact]
        public void TwoKeyboardPlayersPlayABattleWithChangedSettingsThenOptionsRematchAndQuit()
        {
            ToMainMenu();
            GlobalSettings.currentPreset = TerritoryPresets.VanillaBean; // as on a fresh start
            SelectMainMenuEntry("vs. Battle");
            Assert.True(runner.RunUntil(() => TopIs<PlayersScreen>(), 300));

            // 2 seats two keyboard players, 2 again marks them ready; with two keyboards the
            // territory intro with the key overlays comes first.
            Press(Keys.D2);
            runner.RunFrames(40);
            Press(Keys.D2);
            Assert.True(runner.RunUntil(() => TopIs<LevelDescriptionScreen>(), 300));
            Assert.Equal(2, GlobalSettings.numPlayers);
            Assert.Equal(new[] { InputTypeEnum.Keyboard, InputTypeEnum.Keyboard }, InputState.GetInstance().inputTypes.Take(2));
            Assert.Equal(Keys.Enter, PlayerInputMaps.keyboardMap[0][PlayerActions.Confirm]);
            Assert.Equal(Keys.F, PlayerInputMaps.keyboardMap[1][PlayerActions.Confirm]);

            for (int i = 0; i < 10 && !TopIs<ElimRoomMenuScreen>(); i++)
            {
                Press(Keys.Enter);
                runner.RunFrames(30);
            }
            ElimRoomMenuScreen settings = WaitForSettings();

            // Panic Room, then a shorter round, one glitch bomb less and slower shrapnel.
            Press(Keys.Right);
            Assert.Equal(new[] { "Panic Room", "0:30", "Tiny", "4", "Fast" }, Values(settings));
            Press(Keys.Down); Press(Keys.Left);
            Press(Keys.Down); Press(Keys.Down); Press(Keys.Left);
            Press(Keys.Down); Press(Keys.Left);
            Assert.Equal(new[] { "Custom", "0:15", "Tiny", "3", "Normal" }, Values(settings));

            // The territory tutorial replays its script; its first message is read, then at the
            // next one the rest is skipped.
            Press(Keys.Enter);
            Assert.True(runner.RunUntil(() => TopIs<ExampleGame>(), 300));
            runner.RunFrames(40);
            Press(Keys.Enter);
            for (int i = 0; i < 20 && TopIs<ExampleGame>(); i++)
            {
                runner.RunFrames(30);
                Press(Keys.X);
            }

            // Round one: player 1 leaves its corner and closes a loop; player 2 camps at its start.
            EliminationRoomGame game = WaitForRound();
            Assert.Equal(15, GlobalSettings.roundDurationInSeconds);
            Assert.Equal(3, GlobalSettings.stickyMax);
            Assert.Equal(new Vector2(10, 6), GlobalSettings.GetInstance().territoryGameBoardDim);
            Tom one = game.worms[0];
            Move(game, one, Direction.Down);
            runner.Do(() => game.PlayerGrinding(one, true));
            foreach (Direction d in new[] { Direction.Right, Direction.Right, Direction.Down, Direction.Down, Direction.Left, Direction.Left, Direction.Up, Direction.Up })
                Move(game, one, d);
            runner.Do(() => game.PlayerGrinding(one, false));
            // The loop's outline is marked as player 1's.
            FieldInfo owners = typeof(GraphComponent).GetField("owners", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.Equal(8, runner.Do(() => one.board.edges.Count(e => ((System.Collections.Generic.List<TomCore>)owners.GetValue(e)).Contains(one.tomCoreInfo))));

            Assert.True(runner.RunUntil(() => TopIs<TerritoryVictoryScreen>(), 1500));
            Board board = one.board;
            // The round ended on the clock; the shares are of the claimable tiles, source tiles
            // left out, as at a domination ending.
            Assert.NotEmpty(board.energySourceTerritoryTiles);
            Assert.Equal((short)(board.getTileCount() - board.energySourceTerritoryTiles.Count),
                typeof(TerritoryVictoryScreen).GetField("territoryTotal", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(runner.Top));
            Assert.True(board.getTerritoryCount()[0] > 0);
            Assert.Equal(0, board.getTerritoryCount()[1]);
            Assert.Equal(0, board.getTerritoryLeader());
            Assert.Equal(new[] { 1, 0 }, EliminationRoomGame.PlayerWinCount.Take(2));

            // Results: both players with their roles; the camper is the wuss factory.
            Press(Keys.Enter);
            Assert.True(runner.RunUntil(() => TopIs<RoleResultScreen>(), 120));
            RoleDistributor roles = RoleDistributor.Instance;
            Assert.Equal(2, roles.PlayerCount());
            Assert.Equal(new[] { RoleTypes.RoleNone, RoleTypes.Territory_WussFactory }, roles.awardedRoles);
            Assert.True(roles.AchievedValue(1, (int)RoleTypes.Territory_WussFactory) >= 7);

            // vs. options (X) keeps the custom settings and starts the next round without the tutorial.
            Press(Keys.X);
            settings = WaitForSettings();
            Assert.Equal(new[] { "Custom", "0:15", "Tiny", "3", "Normal" }, Values(settings));
            Press(Keys.Enter);

            // Round two: nobody claims, so it is a tie and no win is counted.
            game = WaitForRound();
            Assert.True(runner.RunUntil(() => TopIs<TerritoryVictoryScreen>(), 1500));
            Assert.Equal(-1, game.worms[0].board.getTerritoryLeader());
            Assert.Equal(new[] { 1, 0 }, EliminationRoomGame.PlayerWinCount.Take(2));
            Press(Keys.Enter);
            Assert.True(runner.RunUntil(() => TopIs<RoleResultScreen>(), 120));

            // Rematch (Enter) starts a new round on the same settings.
            Press(Keys.Enter);
            EliminationRoomGame rematch = WaitForRound();
            Assert.NotSame(game, rematch);
            Assert.Equal(2, rematch.worms.Count);
            Assert.True(runner.RunUntil(() => TopIs<TerritoryVictoryScreen>(), 1500));
            Press(Keys.Enter);
            Assert.True(runner.RunUntil(() => TopIs<RoleResultScreen>(), 120));

            // Quit (Escape) goes back to the main menu and clears the win count.
            Press(Keys.Escape);
            ToMainMenu();
            Assert.Equal(new[] { 0, 0 }, EliminationRoomGame.PlayerWinCount.Take(2));
        }

        [Fact]
        public void CooperativeStoryWithOnePlayerOffersTheSinglePlayerStory()
        {
            ToMainMenu();
            SelectMainMenuEntry("Cooperative Story");
            Assert.True(runner.RunUntil(() => TopIs<PlayersScreen>(), 300));
            Press(Keys.D1);
            runner.RunFrames(40);
            Press(Keys.D1);
            Assert.True(runner.RunUntil(() => TopIs<MessageBoxScreen>(), 120));
            Assert.StartsWith("Cooperative Story can only be played with 2 or more players.", ((MessageBoxScreen)runner.Top).message);

            // Back returns to the lobby; taking the player off and backing out reaches the menu.
            Press(Keys.Escape);
            Assert.True(runner.RunUntil(() => TopIs<PlayersScreen>(), 120));
            Press(Keys.Escape);
            runner.RunFrames(40);
            Press(Keys.Escape);
            ToMainMenu();
        }

        [Fact]
        public void CooperativeStoryWithTwoPlayersSkipsTheIntroBothMoveOnTheMapAndTheSecondLevelsBarrierBouncesAPlayerBack()
        {
            ToMainMenu();
            runner.Do(GameRunner.NewProfile);
            SelectMainMenuEntry("Cooperative Story");
            Assert.True(runner.RunUntil(() => TopIs<PlayersScreen>(), 300));
            Press(Keys.D2);
            runner.RunFrames(40);
            Press(Keys.D2);

            // The intro with the key overlays treats cancel as a skip: cancel (Escape with a
            // modifier; Escape alone is a skip, which the overlay refuses) goes on to the co-op
            // world map, not back to the main menu.
            Assert.True(runner.RunUntil(() => TopIs<LevelDescriptionScreen>() && runner.Top.ScreenState == ScreenState.Active, 300));
            runner.RunFrames(30);
            Press(Keys.LeftControl, Keys.Escape);
            Assert.True(runner.RunUntil(() => TopIs<BillboardManager>(), 900));
            Assert.Equal(CampaignTypeEnum.MultiPlayerCampaign, GlobalSettings.currentCampaignType);

            // Area one's schematic with both avatars; the first level counts as won, so the
            // avatars step down to 01.02 and start it.
            BillboardManager manager = (BillboardManager)runner.Top;
            runner.RunFrames(30);
            runner.Hold(Keys.Enter, 3);
            Assert.True(runner.RunUntil(() => GameRunner.ManagerState(manager) == "ManagingBillboardMap", 1200));
            AreaMapData map = runner.Do(() => AreaMapData.GetInstance());
            Assert.True(runner.RunUntil(() => map.playerAvatars.Count == 2 && map.playerAvatars.Values.All(a => !a.isSpawning()), 600));
            runner.Do(() => map.TriggerEventsOnCompletion(map.areaNodes[Area.AreaOne][0], false));
            // Player 2's down (S) moves its own avatar, and the other with it, to 01.02.
            MapCreature second = map.playerAvatars.ElementAt(1).Value;
            runner.Hold(Keys.S, 3);
            Assert.True(runner.RunUntil(() => second.currentMapNode == map.areaNodes[Area.AreaOne][1], 300));
            runner.RunFrames(60);
            runner.Hold(Keys.Enter, 3);
            Assert.True(runner.RunUntil(() => TopIs<EliminationRoomGame>(), 900));
            EliminationRoomGame game = (EliminationRoomGame)runner.Top;
            Assert.Same(map.areaNodes[Area.AreaOne][1], map.activatedNode);

            // Its vertical barrier stands on the middle column.
            Board board = game.getBoard();
            Assert.Equal(BoardBarrierLayoutEnum.Vert, board.BoardBarrierLayout);
            Assert.NotEmpty(board.barrierEdges);
            Assert.All(board.barrierEdges, e => Assert.Equal((e.node1.boardPosition.X, e.node2.boardPosition.X), (board.barrierIndexHorz, board.barrierIndexHorz)));

            // Player 1 runs right: on the barrier's column it is sent back every time.
            Assert.True(runner.RunUntil(() => game.worms.All(w => w.isEnabled()), 600));
            Tom one = game.worms[0];
            for (int i = 0; i < board.barrierIndexHorz + 2; i++)
                Move(game, one, Direction.Right);
            Assert.Equal(board.barrierIndexHorz, one.BoardPosition.X);
            // A Block Before barrier stops the step onto the barrier's column, from the one before it.
            runner.Do(() => board.BoardBarrierStyle = BoardBarrierStyleEnum.BlockBefore);
            Move(game, one, Direction.Left);
            Move(game, one, Direction.Right);
            Assert.Equal(board.barrierIndexHorz - 1, one.BoardPosition.X);

            runner.Do(() => CommonScreenLoads.LoadMainMenu(ScreenManager.GetInstance()));
            ToMainMenu();
            runner.Do(GameRunner.NewProfile);
        }

        [Fact]
        public void APresetSetsItsValuesAndAChangedValueKeepsTheRestUnderCustom()
        {
            runner.Do(() =>
            {
                GlobalSettings settings = GlobalSettings.GetInstance();
                GameMode mode = GlobalSettings.gameMode;
                TerritoryPresets preset = GlobalSettings.currentPreset;
                ModeSettings active = settings.localSettings;
                try
                {
                    GlobalSettings.gameMode = GameMode.Territory;
                    GlobalSettings.currentPreset = TerritoryPresets.LandGrab;
                    ElimRoomMenuScreen menu = new ElimRoomMenuScreen();
                    MenuEntry presetEntry = menu.MenuEntries[0];

                    // Land Grab -> Mine Field through the preset entry.
                    presetEntry.OnIncrement(PlayerIndex.One);
                    Assert.Equal(TerritoryPresets.MineField, GlobalSettings.currentPreset);
                    Assert.Equal("Mine Field", presetEntry.Value);
                    Assert.Equal(90, GlobalSettings.roundDurationInSeconds);
                    Assert.Equal(8, GlobalSettings.stickyMax);
                    Assert.Equal(new Vector2(20, 12), settings.territoryGameBoardDim);
                    Assert.Equal(GlobalSettings.shrapnelSpeedlist[0], GlobalSettings.shrapnelVelocity);

                    // A longer round: the preset becomes Custom, the rest of Mine Field stays.
                    menu.MenuEntries[1].OnIncrement(PlayerIndex.One);
                    Assert.Equal(TerritoryPresets.Custom, GlobalSettings.currentPreset);
                    Assert.Equal("Custom", presetEntry.Value);
                    Assert.Equal(120, GlobalSettings.roundDurationInSeconds);
                    Assert.Equal(8, GlobalSettings.stickyMax);
                    Assert.Equal(new Vector2(20, 12), settings.territoryGameBoardDim);
                    Assert.Equal(ShrapnelSpeeds.VerySlow, settings.localSettings.shrapnelSpeedMode);

                    // Going down from the first preset wraps to Custom, which still holds the change.
                    GlobalSettings.currentPreset = TerritoryPresets.VanillaBean;
                    presetEntry.OnDecrement(PlayerIndex.One);
                    Assert.Equal(TerritoryPresets.Custom, GlobalSettings.currentPreset);
                    Assert.Equal(120, GlobalSettings.roundDurationInSeconds);

                    // A copy of the custom settings put back as the tutorial does on its way out is
                    // what the game then plays with.
                    ModeSettings saved = settings.localSettings.Copy();
                    saved.roundDuration = 90;
                    settings.localSettings = saved.Copy();
                    settings.SyncGlobalWithModeSettings(GameSettingsMode.Local);
                    settings.SaveToCustom(GameSettingsMode.Local);
                    settings.SetCustomMode(GameSettingsMode.Local);
                    Assert.Equal(90, GlobalSettings.roundDurationInSeconds);
                }
                finally
                {
                    GlobalSettings.gameMode = mode;
                    GlobalSettings.currentPreset = preset;
                    settings.localSettings = active;
                }
            });
        }

        private static Tom TomWith(PlayerIndex index, params (RoleTypes role, int count)[] counts)
        {
            Tom tom = new Tom(index);
            typeof(Tom).GetMethod("InitializeRoleArray", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tom, null);
            foreach (var (role, count) in counts)
            {
                tom.RoleAccList[(int)role].Count = count;
                tom.RoleAccList[(int)role].CalculateRoleScore();
            }
            return tom;
        }

        [Fact]
        public void RolesAreHandedOutOnePerPlayerAndTheHigherScoreKeepsASharedRole()
        {
            runner.Do(() =>
            {
                // Both camped, player 2 longer; player 1 also stole tiles.
                Tom one = TomWith(PlayerIndex.One, (RoleTypes.Territory_WussFactory, 10), (RoleTypes.Territory_Thief, 6));
                Tom two = TomWith(PlayerIndex.Two, (RoleTypes.Territory_WussFactory, 20));
                Tom three = TomWith(PlayerIndex.Three, (RoleTypes.Territory_Thief, 3));
                RoleDistributor roles = RoleDistributor.Instance;
                roles.SetWormList(new[] { one, two, three }.ToList());
                roles.CalculateRoles();

                // Thief needs 5 tiles: player 3 has no role left.
                Assert.Equal(new[] { RoleTypes.Territory_Thief, RoleTypes.Territory_WussFactory, RoleTypes.RoleNone }, roles.awardedRoles);
                Assert.Equal(20, roles.AchievedValue(1, (int)RoleTypes.Territory_WussFactory));
            });
        }

        [Fact]
        public void EveryRoleTheGameAwardsHasItsSlotAndADescriptor()
        {
            runner.Do(() =>
            {
                foreach (string name in RoleDescriptor.GetAssetNameList())
                    BackgroundAssetLoader.GetOrLoadTexture(name);

                Tom tom = TomWith(PlayerIndex.One);
                Assert.Equal((int)RoleTypes.NumberOfRoles, tom.RoleAccList.Length);

                // The roles Tom fills in (REL_VALUE set) can be awarded, and RoleNone when none wins.
                int[] awarded = Enumerable.Range(0, tom.RoleAccList.Length).Where(i => i == 0 || tom.RoleAccList[i].REL_VALUE != 0).ToArray();
                Assert.True(awarded.Length > 1);
                foreach (int role in awarded)
                {
                    RoleDescriptor descriptor = new RoleDescriptor(role, null);
                    Assert.True(descriptor.RoleLabel != null && descriptor.RoleDescription != null && descriptor.RoleIcon != null, "no descriptor for role " + (RoleTypes)role);
                }
            });
        }
    }
}
