using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;


using CircuitGame.HelperRoutines;


namespace CircuitGame.OtherScreens
{
    /// <summary>
    /// If it's the host's version of the screen, it submits the selections picked. 
    /// 
    /// If it's the client's version, it listens for communications from the host. 
    /// </summary>
    public class ElimRoomMenuScreenNetworked : ElimRoomMenuScreen
    {
        /// <summary>
        /// Decides whether this instance broadcasts the start (host) or only shows the waiting text
        /// (client).
        /// </summary>
        private bool isHost;
        private PlayerIndex myPlayerIndex;

        public ElimRoomMenuScreenNetworked(bool isHost, PlayerIndex myPlayerIndex)
            : base(MenuScreen.ActionOnCancelEnum.ReturnToPreviousScreen)
        {
            this.isHost = isHost;
            this.myPlayerIndex = myPlayerIndex;
        }

        public override void Draw(GameTime gameTime)
        {
            // Clients draw only the waiting text and return, so the base menu is never drawn for
            // them.
            if (!isHost)
            {
                ScreenManager.SpriteBatch.Begin();
                ScreenManager.SpriteBatch.DrawString(ScreenManager.terminalFont, 
                    "Wait for the Host to start, yo", Vector2.Zero, Color.White);
                ScreenManager.SpriteBatch.End();
                return;
            }
            else
            {
                base.Draw(gameTime);
            }
            
        }

        /// <summary>
        /// Instead of starting the game, it sends a message to all the clients to launch it.
        /// </summary>
        protected override void startGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The host broadcasts the start before loading its own game, so the clients are told
            // before the host leaves this screen.
            if (isHost)
            {
                CommonScreenLoads.NetworkingClientServerConfigurationScreenInstance.BroadcastMessageToClients(NetworkingClientServerConfigurationScreen.MessageTypeEnum.System,
                    NetworkingClientServerConfigurationScreen.SubMessageTypeEnum.HostStartGame,
                    null);
            }
            GameAudio.StopAllSFX();
            GameAudio.AdjustMusicVolume(DataManagement.GetGameOptionFloat("musicVolume", GlobalSettings.defaultMusicVolume));

            // Loads the networked elimination room instead of the demo game started by the base
            // class.
            CommonScreenLoads.LoadEliminationRoomGameNetworked(isHost, myPlayerIndex);
        }

        /// <summary>
        /// Called on clients when the host's start message arrives. The null arguments are
        /// acceptable because the override never reads sender or e.
        /// </summary>
        public void HostStartedGame()
        {
            startGameMenuEntrySelected(null, null);
        }

    }
}
