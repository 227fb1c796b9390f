/*
 * Server-side tom that mirrors its actions to networked clients. Before it starts or stops a
 * grind, starts a new edge grind or moves, it broadcasts a matching message through the shared
 * networking configuration screen and then runs the base Tom behaviour. Grind messages carry no
 * payload, while Move sends the serialized target position. Each message passes this tom's player
 * index in both player arguments.
 */
using Microsoft.Xna.Framework;
using CircuitGame.HelperRoutines;
using CircuitGame.OtherScreens;

namespace CircuitGame
{
    //The following Class gets the position of the avatar in the server
    //We need to broadcast it when it does a Move Method.
    public class TomServer : Tom
    {
        public TomServer(PlayerIndex playerIndex)
            : base(playerIndex)
        {
        }
        /// <summary>
        /// Only forwards to the base class; arriving at a position sends no message.
        /// </summary>
        public override void arrivedAtPosition(Vector2 newBoardPosition, Vector2 prevBoardPosition)
        {
            base.arrivedAtPosition(newBoardPosition, prevBoardPosition);
        }
        public override void startGrinding()
        {
            // The broadcast goes out before the base call, so clients are told of the change
            // before the server applies it to itself.
            CommonScreenLoads.NetworkingClientServerConfigurationScreenInstance.BroadcastMessageToClients(
                NetworkingClientServerConfigurationScreen.MessageTypeEnum.Grind,
                    NetworkingClientServerConfigurationScreen.SubMessageTypeEnum.GrindStart, null, tomCoreInfo.playerIndex, tomCoreInfo.playerIndex);
            base.startGrinding();
        }
        public override void stopGrinding()
        {
            CommonScreenLoads.NetworkingClientServerConfigurationScreenInstance.BroadcastMessageToClients(
                NetworkingClientServerConfigurationScreen.MessageTypeEnum.Grind,
                    NetworkingClientServerConfigurationScreen.SubMessageTypeEnum.GrindEnd, null, tomCoreInfo.playerIndex, tomCoreInfo.playerIndex);
            base.stopGrinding();
        }
        public override void startNewEdgeGrind()
        {
            CommonScreenLoads.NetworkingClientServerConfigurationScreenInstance.BroadcastMessageToClients(
                NetworkingClientServerConfigurationScreen.MessageTypeEnum.Grind,
                    NetworkingClientServerConfigurationScreen.SubMessageTypeEnum.GrindStartNewEdge, null, tomCoreInfo.playerIndex, tomCoreInfo.playerIndex);
            base.startNewEdgeGrind();
        }
        public override void Move(Vector2 newPosition, float MoveSpeedFactor, Vector2 addVec)
        {
            // Only newPosition is sent; the speed factor and addVec stay local to the server.
            CommonScreenLoads.NetworkingClientServerConfigurationScreenInstance.BroadcastMessageToClients(
                NetworkingClientServerConfigurationScreen.MessageTypeEnum.Movement,
                    NetworkingClientServerConfigurationScreen.SubMessageTypeEnum.MoveStart, NetworkingClientServerConfigurationScreen.SerializeObject(newPosition), tomCoreInfo.playerIndex, tomCoreInfo.playerIndex);
                
            base.Move(newPosition, MoveSpeedFactor, addVec);
        }
    }
}
