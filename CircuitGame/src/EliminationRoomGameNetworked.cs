/*
 * The host runs the game and broadcasts its state, and clients apply the host's values and forward
 * their grind input. The constructor and GetNewTomInstance pick host or client versions of the
 * board and worms by role, and the clock and scoreboard only tick on the host. Once
 * allClientsReady is set, each host Update flushes queued events, then packs worms, pellets,
 * shrapnel, changed edges, changed tiles, clock and scores into one GameMessageData and broadcasts
 * it. The change flags tagStatusChanged and dataChanged are cleared as items are packed, so each
 * change is sent once.
 */
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CircuitGame.HelperRoutines;
using CircuitGame.OtherScreens;
using System.Xml.Serialization;

namespace CircuitGame {
    /// <summary>
    /// The role is fixed at construction, and every override below branches on isHost.
    /// </summary>
    public class EliminationRoomGameNetworked : EliminationRoomGame {
        private bool isHost;
        /// <summary>
        /// The host's Update does no game work and sends no sync data until this is true. Clients
        /// never check it.
        /// </summary>
        public bool allClientsReady;
        /// <summary>
        /// The local player's index, sent with the client's initialization message and passed to
        /// the networked victory screen.
        /// </summary>
        private PlayerIndex myPlayerIndex;

        /// <summary>
        /// The host gets a Board and a client gets a BoardClient, so board behaviour matches the
        /// role from the start.
        /// </summary>
        public EliminationRoomGameNetworked(bool isHost, PlayerIndex myPlayerIndex) {
            this.isHost = isHost;
            if (this.isHost)
                board = new Board(this);
            else
                board = new BoardClient(this);
            this.myPlayerIndex = myPlayerIndex;
        }

        public override void Initialize() {
            base.Initialize();

            // A client tells the host it has initialized only after base initialization has run.
            // The host sends nothing here.
            if (!isHost)
                CommonScreenLoads.NetworkingClientServerConfigurationScreenInstance.SendMessageToHost(NetworkingClientServerConfigurationScreen.MessageTypeEnum.System, NetworkingClientServerConfigurationScreen.SubMessageTypeEnum.ClientGameInitalized, null, myPlayerIndex);
        }

        /// <summary>
        /// Returns a TomServer on the host and a TomClient on a client, matching the board chosen
        /// in the constructor.
        /// </summary>
        protected override Tom GetNewTomInstance(PlayerIndex playerIndex) {
            Tom playerWorm = null;

            if (isHost)
                playerWorm = new TomServer(playerIndex);
            else
                playerWorm = new TomClient(playerIndex);

            return playerWorm;
        }

        /// <summary>
        /// Clients skip the clock tick, because their clock value arrives through SyncClock
        /// instead.
        /// </summary>
        protected override void UpdateClock(GameTime gameTime) {
            if (isHost)
                base.UpdateClock(gameTime);
        }

        /// <summary>
        /// Clients skip scoreboard updates, because their positions and territory counts arrive
        /// through SyncScoreboard.
        /// </summary>
        protected override void UpdateScoreBoard(GameTime gameTime) {
            if (isHost)
                base.UpdateScoreBoard(gameTime);
        }
        
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen) {
            // A client runs the base update every frame. The host waits until every client is
            // ready.
            if (!isHost || allClientsReady)
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Sync data is only built on the host, after all clients are ready, and never while
            // inPost is set.
            if (isHost && allClientsReady && !inPost) {
                // Queued messages, such as death events queued in wormDied, are flushed before
                // this frame's snapshot is built.
                CommonScreenLoads.NetworkingClientServerConfigurationScreenInstance.FlushQueuedMessages();

                List<NetworkingClientServerConfigurationScreen.TomMessageData> tomData = new List<NetworkingClientServerConfigurationScreen.TomMessageData>();
                
                // With no worms, tomData is still sent, as an empty list rather than null.
                if (worms != null && worms.Count > 0) {
                    foreach (Tom worm in worms) {
                        List<NetworkingClientServerConfigurationScreen.StickyMessageData> stickyData = new List<NetworkingClientServerConfigurationScreen.StickyMessageData>();

                        if (worm.pellets.Count > 0) {
                            int pelletCount = worm.pellets.Count;
                            // The short index s is sent with each pellet to identify its slot.
                            // Enabled pellets carry a null shrapnel list.
                            for (short s = 0; s < pelletCount; s++) {
                                StickyPellet sp = worm.pellets[s];
                                if (sp.enabled)
                                    stickyData.Add(new NetworkingClientServerConfigurationScreen.StickyMessageData(s, sp.enabled, sp.color, sp.screenPosition, sp.boardPosition, null));
                                else {
                                    List<NetworkingClientServerConfigurationScreen.ShrapnelMessageData> shrapnelData = new List<NetworkingClientServerConfigurationScreen.ShrapnelMessageData>();
                                    
                                    // A disabled pellet is cast to StickyBomb, so every disabled
                                    // entry in pellets must be a StickyBomb or the cast throws.
                                    StickyBomb sb = (StickyBomb)sp;

                                    int searcherCount = sb.shrapnelSearchers.Count;
                                    // Every searcher is sent with its short index, whether or not
                                    // it is enabled.
                                    for (short s2 = 0; s2 < searcherCount; s2++) {
                                        StickyBombSearcher sbs = sb.shrapnelSearchers[s2];
                                        shrapnelData.Add(new NetworkingClientServerConfigurationScreen.ShrapnelMessageData(s2, sbs.enabled, sbs.color, sbs.screenPosition, sbs.boardPosition));
                                    }

                                    stickyData.Add(new NetworkingClientServerConfigurationScreen.StickyMessageData(s, sp.enabled, sp.color, sp.screenPosition, sp.boardPosition, shrapnelData));
                                }
                            }
                        }

                        NetworkingClientServerConfigurationScreen.TomMessageData wormData = new NetworkingClientServerConfigurationScreen.TomMessageData(worm.tomCoreInfo.playerIndex, worm.screenPosition, worm.BoardPosition, worm.prevBoardPosition, worm.grinding, worm.moving, worm.taggedPoints, stickyData, worm.trapped, worm.trappedTimeLeft, worm.trappedColor);
                        tomData.Add(wormData);
                    }
                }

                // When there is no roundClock, the time sent is 0.
                float currentClock = 0;

                if (roundClock != null) {
                    currentClock = roundClock.getTimeLeft();
                }

                // These stay null in the message when there is no scoreboard or no territory
                // count.
                Vector2[] scorePositions = null;
                short[] territoryCount = null;

                if (scoreboard != null)
                    scorePositions = scoreboard.scorePositions;

                if (board.territoryCount != null)
                    territoryCount = board.territoryCount;

                // Both lists stay null when there are no edges. Otherwise they grow in step, so
                // entry k of each describes the same edge.
                List<short> edgeIndex = null;
                List<GraphComponentCore> graphCore = null;
                
                if (board.edges != null) {
                    int edgeCount = board.edges.Count;

                    if (edgeCount > 0) {
                        edgeIndex = new List<short>();
                        graphCore = new List<GraphComponentCore>();

                        for (int i = 0; i < edgeCount; i++) {
                            // Only edges whose tag status changed are sent, and the flag is
                            // cleared here. For example, with three edges flagged false, true,
                            // false, one entry is sent and the next frame sends none.
                            if (board.edges[i].tagStatusChanged) {
                                board.edges[i].tagStatusChanged = false;
                                edgeIndex.Add(board.edges[i].edgeIndex);
                                graphCore.Add(board.edges[i].graphCore);
                            }
                        }
                    }
                }

                List<NetworkingClientServerConfigurationScreen.TileMessageData> tileData = new List<NetworkingClientServerConfigurationScreen.TileMessageData>();
                // GetUpperBound gives the last index, which is why the loops use <=. A 10 by 8
                // grid gives 9 and 7, and all 80 nodes are visited.
                int maxX = board.nodes.GetUpperBound(0);
                int maxY = board.nodes.GetUpperBound(1);

                for (int i = 0; i <= maxX; i++) {
                    for (int j = 0; j <= maxY; j++) {
                        Node node = board.nodes[i, j];
                        TerritoryTile tile = node.territoryTile;

                        // Nodes without a tile are skipped. A changed tile has its flag cleared so
                        // it is only resent after it changes again.
                        if (tile != null && tile.dataChanged) {
                            tile.dataChanged = false;
                            // A tile without an owner is sent with a null owner index.
                            PlayerIndex? owner = null;

                            if (tile.Owner != null)
                                owner = tile.Owner.tomCoreInfo.playerIndex;
                            else
                                owner = null;

                            tileData.Add(new NetworkingClientServerConfigurationScreen.TileMessageData(node.nodeIndexX, node.nodeIndexY, tile.energySource, tile.energized, tile.energizing, tile.locked, owner));
                        }
                    }
                }

                // Everything for the frame goes into one message, serialized with GetBytes and
                // broadcast as CurrentGameData.
                NetworkingClientServerConfigurationScreen.GameMessageData gameData = new NetworkingClientServerConfigurationScreen.GameMessageData(hurryUp, hurryUpColorOn, currentClock, scorePositions, territoryCount, tileData, edgeIndex, graphCore, tomData);
                byte[] gameDataBytes = gameData.GetBytes();

                CommonScreenLoads.NetworkingClientServerConfigurationScreenInstance.BroadcastMessageToClients(NetworkingClientServerConfigurationScreen.MessageTypeEnum.SyncData, NetworkingClientServerConfigurationScreen.SubMessageTypeEnum.CurrentGameData, gameDataBytes);
            }
        }

        /// <summary>
        /// The host applies grinding directly. A client only sends a start or stop request, tagged
        /// with the worm's player index.
        /// </summary>
        public override void PlayerGrinding(Tom playerWorm, bool isGrinding) {
            if (isHost)
                base.PlayerGrinding(playerWorm, isGrinding);
            else
                CommonScreenLoads.NetworkingClientServerConfigurationScreenInstance.SendMessageToHost(NetworkingClientServerConfigurationScreen.MessageTypeEnum.Grind, isGrinding ? NetworkingClientServerConfigurationScreen.SubMessageTypeEnum.GrindPlayerPressStart : NetworkingClientServerConfigurationScreen.SubMessageTypeEnum.GrindPlayerPressStop, null, playerWorm.tomCoreInfo.playerIndex);
        }

        /// <summary>
        /// Applies a grind change to the given worm without any network send, and records it when
        /// input recording is on.
        /// </summary>
        public void PlayerGrindingRemote(Tom playerWorm, bool isGrinding) {
            AutoInput tmpInput = new AutoInput();
            tmpInput.inputTimeMilliseconds = inputTimeMilliseconds;

            if (isGrinding) {
                // Grinding starts only when the worm's current graph component is not safe.
                if (!playerWorm.currentGraphComp.isSafe()) {
                    playerWorm.startGrinding();
                    tmpInput.inputType = InputType.StartGrind;
                }

                // Recording skips a repeat of the last input, so a held start is stored once.
                // lastInput is updated either way.
                if (globalSettings.recordInput && lastInput != InputType.StartGrind)
                    inputList.Add(tmpInput);

                lastInput = InputType.StartGrind;
            } else {
                // In Elimination the stop is immediate. In Territory a moving worm gets
                // delayStopGrind instead. Other modes do not stop grinding here.
                if (GlobalSettings.gameMode == GameMode.Elimination)
                    playerWorm.stopGrinding();
                else if (GlobalSettings.gameMode == GameMode.Territory) {
                    if (playerWorm.isMoving()) {
                        playerWorm.delayStopGrind = true;
                    } else
                        playerWorm.stopGrinding();
                }

                tmpInput.inputType = InputType.StopGrind;

                if (globalSettings.recordInput && lastInput != InputType.StopGrind)
                    inputList.Add(tmpInput);

                lastInput = InputType.StopGrind;
            }
        }

        /// <summary>
        /// Deaths are handled only on the host. The event is queued before the base handling and
        /// goes out at the next Update flush. On a client this does nothing.
        /// </summary>
        public override void wormDied(Tom deadWorm, Vector2 speed) {
            if (isHost) {
                CommonScreenLoads.NetworkingClientServerConfigurationScreenInstance.QueueMessage(NetworkingClientServerConfigurationScreen.SubMessageTypeEnum.EventPlayerDied, deadWorm.tomCoreInfo.playerIndex);
                base.wormDied(deadWorm, speed);
            }
        }

        public override void LoadTerritoryVictoryScreen(short winningPlayer, short[] territoryCount, short[] territoryPlaces, short tileCount, bool isDominationWin) {
            if (isHost) {
                // The broadcast end data is taken from the host's board, not from the parameters,
                // and is serialized for the clients.
                NetworkingClientServerConfigurationScreen.TerritoryEndGameData tData = new NetworkingClientServerConfigurationScreen.TerritoryEndGameData(winningPlayer, board.getTerritoryCount(), board.getTerritoryPlaces(), board.getTileCount(), isDominationWin);
                CommonScreenLoads.NetworkingClientServerConfigurationScreenInstance.BroadcastMessageToClients(NetworkingClientServerConfigurationScreen.MessageTypeEnum.Event, NetworkingClientServerConfigurationScreen.SubMessageTypeEnum.EventGameEnded, NetworkingClientServerConfigurationScreen.SerializeObject(tData));
            }

            // Both roles load the networked victory screen using the values passed in.
            CommonScreenLoads.LoadTerritoryVictoryScreenNetworked(isHost, myPlayerIndex, winningPlayer, territoryCount, territoryPlaces, tileCount, isDominationWin, this);
        }

        public void SyncClock(bool hurryUp, bool hurryUpColorOn, float clockValue) {
            // This is ignored on the host, whose clock is authoritative.
            if (!isHost) {
                this.hurryUp = hurryUp;
                this.hurryUpColorOn = hurryUpColorOn;

                if (roundClock != null) {
                    roundClock.SetClockValue(clockValue);
                    // The clock shows red while hurryUpColorOn is set and white otherwise.
                    roundClock.Color = (hurryUpColorOn) == true ? Color.Red : Color.White;
                }
            }
        }

        /// <summary>
        /// On a client this replaces the scoreboard positions and board territory counts with the
        /// received arrays. On the host it is ignored.
        /// </summary>
        public void SyncScoreboard(Vector2[] scorePositions, short[] territoryCount) {
            if (!isHost) {
                if (scoreboard != null)
                    scoreboard.scorePositions = scorePositions;

                if (board != null)
                    board.territoryCount = territoryCount;
            }
        }
    }
}
