/*
 * Victory screen for networked territory games. When the host reaches the role result step, it
 * reads each worm in the networked elimination room and packs its player index, role award and
 * achieved role value into a list. It serializes that list, broadcasts it to the clients as a
 * load-result-screen event, and then loads the result screen locally like the single-machine
 * screen. Instances that are not the host skip the broadcast and only run the base behaviour.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CircuitGame.HelperRoutines;

namespace CircuitGame.OtherScreens
{
    public class TerritoryVictoryScreenNetworked : TerritoryVictoryScreen
    {
        /// <summary>
        /// The broadcast in LoadRoleResultScreen is sent only when this is true.
        /// </summary>
        bool isHost;
        PlayerIndex myPlayerIndex;
        public TerritoryVictoryScreenNetworked(bool isHost, PlayerIndex myPlayerIndex, short playerNum, short[] territoryCount, short[] territoryPlaces, short territoryTotal, CircuitGame circuitGame) :
            base(playerNum, territoryCount, territoryPlaces, territoryTotal, circuitGame)
        {
            this.isHost = isHost;
            this.myPlayerIndex = myPlayerIndex;
        }
        
        protected override void LoadRoleResultScreen()
        {
            if (isHost)
            {
                int len = CommonScreenLoads.EliminationRoomGameNetworkedInstance.worms.Count;
                List<NetworkingClientServerConfigurationScreen.RollResultsData> rollResultsData = 
                    new List<NetworkingClientServerConfigurationScreen.RollResultsData>();
                // Adds one entry per worm, in worm-list order.
                for (int i = 0; i < len; i++)
                {
                    rollResultsData.Add(new NetworkingClientServerConfigurationScreen.RollResultsData(CommonScreenLoads.EliminationRoomGameNetworkedInstance.worms[i].tomCoreInfo.playerIndex,
                        CommonScreenLoads.EliminationRoomGameNetworkedInstance.worms[i].RoleAward, CommonScreenLoads.EliminationRoomGameNetworkedInstance.worms[i].AchievedRoleValue));
                }

                CommonScreenLoads.NetworkingClientServerConfigurationScreenInstance.BroadcastMessageToClients(
                    NetworkingClientServerConfigurationScreen.MessageTypeEnum.Event,
                    NetworkingClientServerConfigurationScreen.SubMessageTypeEnum.EventLoadResultScreen, NetworkingClientServerConfigurationScreen.SerializeObject(rollResultsData), null, PlayerIndex.One);

                
            }
            // Runs after the broadcast on the host, and straight away on clients.
            base.LoadRoleResultScreen();
        }
        protected override void ReturnToMainMenu()
        {
            base.ReturnToMainMenu();
        }
        
    }

   
}
