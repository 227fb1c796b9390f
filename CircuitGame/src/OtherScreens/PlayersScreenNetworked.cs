/*
 * Networked form of the player-selection screen. Each local join, leave, difficulty or ready
 * change is sent over the network before the base class applies it: the host broadcasts to clients
 * and a client sends to the host. The public Remote methods apply changes received from peers
 * through the same overrides. Only the host can pass the all-ready check, and it broadcasts the
 * active player list when starting. A client starts from HostStartedGame. Draw overlays the role,
 * own player index and LAN/WAN address text.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using CircuitGame.HelperRoutines;

namespace CircuitGame.OtherScreens
{
    public class PlayersScreenNetworked : PlayersScreen
    {
        #region Fields

        ScreenManager screenManager;

        bool isHost;

        string clientHostTitle = string.Empty;

        string infoLanIP = string.Empty;
        string infoWanIP = string.Empty;

        Vector2 infoPositionLan = new Vector2(0f, 20f);
        Vector2 infoPositionWan = new Vector2(0f, 40f);

        PlayerIndex myPlayerIndex;

        #endregion
        #region Constructors

        /// <summary>
        /// By default the screen keeps no existing players and acts as a client for
        /// PlayerIndex.One.
        /// </summary>
        public PlayersScreenNetworked()
            : this(false, false)
        {
        }

        public PlayersScreenNetworked(bool keepExistingPlayers, bool isHost)
            : this(keepExistingPlayers, isHost, PlayerIndex.One)
        {

        }

        public PlayersScreenNetworked(bool keepExistingPlayers, bool isHost, PlayerIndex playerIndex)
            : base(keepExistingPlayers, false)
        {
            this.isHost = isHost;
            this.myPlayerIndex = playerIndex;

            this.screenManager = ScreenManager.GetInstance();

            if (this.isHost)
            {
                clientHostTitle = "HOST";
            }
            else
            {
                clientHostTitle = "CLIENT";
            }
            IPAddress localIP = null;

            if (!CommonNetworkRoutines.TryGetLocalIP(out localIP))
            {
                infoLanIP = "ERROR - Couldn't Retrive";
            }
            else
            {
                infoLanIP = localIP.ToString();
            }

            // The out argument writes straight into infoWanIP; on failure that value is replaced
            // by the error text.
            if (!CommonNetworkRoutines.TryGetExternalIP(out this.infoWanIP))
            {
                infoWanIP = "ERROR - Couldn't Retrive";
            }
        }
        #endregion

        #region 1) DrawsA and Overrides

        public override void LoadContent()
        {
            base.LoadContent();

            // Player One is added on host and client alike. On the host this broadcasts a join. A
            // client sends a join here only when its own index is One.
            AddCharacter((byte)PlayerIndex.One);

            // For example, a client playing as Three adds One, which sends nothing, then Three,
            // which sends ClientStatusJoin to the host.
            if (!this.isHost && this.myPlayerIndex != PlayerIndex.One)
            {
                AddCharacter((byte)this.myPlayerIndex);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // Begin throws if the batch is still open, so base.Draw has to end any batch it began.
            screenManager.SpriteBatch.Begin();

            // The three info lines are drawn at y = 0, 20 and 40 at half scale.
            screenManager.SpriteBatch.DrawString(screenManager.terminalFont, this.clientHostTitle + ": " + this.myPlayerIndex.ToString(), Vector2.Zero, Color.LightGray, 0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0f);
            screenManager.SpriteBatch.DrawString(screenManager.terminalFont, "LAN: " + this.infoLanIP, this.infoPositionLan, Color.LightGray, 0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0f);
            screenManager.SpriteBatch.DrawString(screenManager.terminalFont, "WAN: " + this.infoWanIP, this.infoPositionWan, Color.LightGray, 0f, Vector2.Zero, 0.5f, SpriteEffects.None, 0f);

            screenManager.SpriteBatch.End();
        }
        #endregion

        #region In-Game and Input Handlers

        /// <summary>
        /// The AddCharacter override sends nothing for an index that is neither the host's One nor
        /// myPlayerIndex, so applying a peer's join does not send it out again.
        /// </summary>
        public void AddRemotePlayer(PlayerIndex playerIndex)
        {
            this.AddCharacter((byte)playerIndex);
        }

        public void RemoveRemotePlayer(PlayerIndex playerIndex)
        {
            this.RemoveCharacter((byte)playerIndex);
        }

        /// <summary>
        /// SetDifficulty sends for any index, so applying a peer's difficulty here also sends a
        /// message.
        /// </summary>
        public void SetRemotePlayerDifficulty(int playerIndex, bool isNovice)
        {
            this.SetDifficulty(playerIndex, isNovice);
        }

        public void SetRemotePlayerReady(int playerIndex)
        {
            this.SetPlayerReady(playerIndex);
        }

        public void SetRemotePlayerNotReady(int playerIndex)
        {
            this.SetPlayerNotReady(playerIndex);
        }

        /// <summary>
        /// The client side of the start adds every index from the host's list that activePlayers
        /// lacks, then advances with the host's count. The add loop runs only when the local list
        /// is shorter: local {0,1} and host {0,1,2} adds 2, while equal counts add nothing.
        /// </summary>
        public void HostStartedGame(List<byte> playerIndexList)
        {
            var activePlayers = GlobalSettings.GetInstance().activePlayers.GetPlayers();

            if (activePlayers.Count < playerIndexList.Count)
            {
                foreach (var p in playerIndexList)
                {
                    var playerIndex = (PlayerIndex)p;

                    if (!activePlayers.Contains((byte)playerIndex))
                    {
                        GlobalSettings.GetInstance().activePlayers.AddPlayer((byte)playerIndex);
                    }
                }
            }

            // This calls the four-argument base overload, not the one-argument override, so no
            // HostAllPlayersReady broadcast is sent from here.
            this.TryStartAdvance(playerIndexList.Count, true, false, this.myPlayerIndex);
        }
        #endregion

        #region Overrideable game play functions

        /// <summary>
        /// The host acting for PlayerIndex.One broadcasts the join to clients. A peer whose own
        /// index is playerIndex sends it to the host. Any other index sends nothing. The base add
        /// runs in every case.
        /// </summary>
        protected override void AddCharacter(byte playerIndex)
        {
            if (this.isHost && playerIndex == (byte)PlayerIndex.One)
            {
                CommonScreenLoads.NetworkingClientServerConfigurationScreenInstance.BroadcastMessageToClients(
                    NetworkingClientServerConfigurationScreen.MessageTypeEnum.System,
                    NetworkingClientServerConfigurationScreen.SubMessageTypeEnum.ClientStatusJoin,
                    null, (PlayerIndex)playerIndex, (PlayerIndex)playerIndex);
            }
            else if (playerIndex == (byte)myPlayerIndex)
            {
                CommonScreenLoads.NetworkingClientServerConfigurationScreenInstance.SendMessageToHost(
                    NetworkingClientServerConfigurationScreen.MessageTypeEnum.System,
                    NetworkingClientServerConfigurationScreen.SubMessageTypeEnum.ClientStatusJoin,
                    null, (PlayerIndex)playerIndex);
            }

            base.AddCharacter(playerIndex);
        }

        /// <summary>
        /// The host first broadcasts HostAllPlayersReady carrying the serialized active player
        /// list, then both roles advance with isHost passed through.
        /// </summary>
        protected override void TryStartAdvance(int playerCount)
        {
            if (this.isHost)
            {
                var playerList = GlobalSettings.GetInstance().activePlayers.GetPlayers();

                CommonScreenLoads.NetworkingClientServerConfigurationScreenInstance.BroadcastMessageToClients(
                    NetworkingClientServerConfigurationScreen.MessageTypeEnum.System,
                    NetworkingClientServerConfigurationScreen.SubMessageTypeEnum.HostAllPlayersReady,
                    NetworkingClientServerConfigurationScreen.SerializeObject(playerList), null, PlayerIndex.One);
            }

            base.TryStartAdvance(playerCount, true, this.isHost, this.myPlayerIndex);
        }

        /// <summary>
        /// A client always reports not ready with a count of 0, so the base readiness check can
        /// only succeed on the host.
        /// </summary>
        protected override bool AllPlayersReady(out int initializedCount)
        {
            initializedCount = 0;

            if (!this.isHost)
                return false;

            return base.AllPlayersReady(out initializedCount);
        }

        /// <summary>
        /// Routing follows AddCharacter: the host's One broadcasts a leave, the own index sends it
        /// to the host, and other indexes only run the base removal.
        /// </summary>
        protected override void RemoveCharacter(byte playerIndex)
        {
            if (this.isHost && playerIndex == (byte)PlayerIndex.One)
            {
                CommonScreenLoads.NetworkingClientServerConfigurationScreenInstance.BroadcastMessageToClients(
                    NetworkingClientServerConfigurationScreen.MessageTypeEnum.System,
                    NetworkingClientServerConfigurationScreen.SubMessageTypeEnum.ClientStatusLeave,
                    null, null, (PlayerIndex)playerIndex);
            }
            else if (playerIndex == (byte)myPlayerIndex)
            {
                CommonScreenLoads.NetworkingClientServerConfigurationScreenInstance.SendMessageToHost(
                    NetworkingClientServerConfigurationScreen.MessageTypeEnum.System,
                    NetworkingClientServerConfigurationScreen.SubMessageTypeEnum.ClientStatusLeave,
                    null, (PlayerIndex)playerIndex);
            }

            base.RemoveCharacter(playerIndex);
        }

        /// <summary>
        /// Unlike join and ready, this sends for every index: the host broadcasts and a client
        /// sends to the host. The message is Noob for novice and Stud otherwise, so the None start
        /// value is always replaced.
        /// </summary>
        protected override void SetDifficulty(int playerIndex, bool isNovice)
        {
            NetworkingClientServerConfigurationScreen.SubMessageTypeEnum message = NetworkingClientServerConfigurationScreen.SubMessageTypeEnum.None;

            if (isNovice)
            {
                message = NetworkingClientServerConfigurationScreen.SubMessageTypeEnum.ClientSetDifficultyNoob;
            }
            else
            {
                message = NetworkingClientServerConfigurationScreen.SubMessageTypeEnum.ClientSetDifficultyStud;
            }

            if (this.isHost)
            {
                CommonScreenLoads.NetworkingClientServerConfigurationScreenInstance.BroadcastMessageToClients(
                    NetworkingClientServerConfigurationScreen.MessageTypeEnum.System,
                    message,
                    null, null, (PlayerIndex)playerIndex);
            }
            else
            {
                CommonScreenLoads.NetworkingClientServerConfigurationScreenInstance.SendMessageToHost(
                    NetworkingClientServerConfigurationScreen.MessageTypeEnum.System,
                    message,
                    null, (PlayerIndex)playerIndex);
            }

            base.SetDifficulty(playerIndex, isNovice);
        }

        /// <summary>
        /// playerIndex is an int compared with a PlayerIndex cast to byte. A host passing 0 (One)
        /// broadcasts ready, and a client whose myPlayerIndex is Two sends only for 1.
        /// </summary>
        protected override void SetPlayerReady(int playerIndex)
        {
            if (this.isHost && playerIndex == (byte)PlayerIndex.One)
            {
                CommonScreenLoads.NetworkingClientServerConfigurationScreenInstance.BroadcastMessageToClients(
                    NetworkingClientServerConfigurationScreen.MessageTypeEnum.System,
                    NetworkingClientServerConfigurationScreen.SubMessageTypeEnum.ClientStatusReady,
                    null, null, (PlayerIndex)playerIndex);
            }
            else if (playerIndex == (byte)myPlayerIndex)
            {
                CommonScreenLoads.NetworkingClientServerConfigurationScreenInstance.SendMessageToHost(
                    NetworkingClientServerConfigurationScreen.MessageTypeEnum.System,
                    NetworkingClientServerConfigurationScreen.SubMessageTypeEnum.ClientStatusReady,
                    null, (PlayerIndex)playerIndex);
            }

            base.SetPlayerReady(playerIndex);
        }

        /// <summary>
        /// The same routing as SetPlayerReady applies, with the not-ready message.
        /// </summary>
        protected override void SetPlayerNotReady(int playerIndex)
        {
            if (this.isHost && playerIndex == (byte)PlayerIndex.One)
            {
                CommonScreenLoads.NetworkingClientServerConfigurationScreenInstance.BroadcastMessageToClients(
                    NetworkingClientServerConfigurationScreen.MessageTypeEnum.System,
                    NetworkingClientServerConfigurationScreen.SubMessageTypeEnum.ClientStatusNotReady,
                    null, null, (PlayerIndex)playerIndex);
            }
            else if (playerIndex == (byte)myPlayerIndex)
            {
                CommonScreenLoads.NetworkingClientServerConfigurationScreenInstance.SendMessageToHost(
                    NetworkingClientServerConfigurationScreen.MessageTypeEnum.System,
                    NetworkingClientServerConfigurationScreen.SubMessageTypeEnum.ClientStatusNotReady,
                    null, (PlayerIndex)playerIndex);
            }

            base.SetPlayerNotReady(playerIndex);
        }
        #endregion
    }
}
