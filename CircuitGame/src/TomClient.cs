using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using CircuitGame;

namespace CircuitGame
{
    /// <summary>
    /// Player object on a networked client whose moves are forwarded to the host instead of applied
    /// locally, while the Remote methods let the host apply them.
    /// </summary>
    public class TomClient : Tom
    {

        /// <summary>
        /// New TomClient to handle remote requests for Tom behavior
        /// </summary>
        /// <param name="playerIndex"></param>
        public TomClient(PlayerIndex playerIndex)
            : base(playerIndex)
        {
            //no other init needed
        }

        /// <summary>
        /// Overrides never move locally, so the board only changes when the host runs the matching
        /// Remote method.
        /// </summary>
        public override void moveDown()
        {
            //send command request to host to have remote player move
            HelperRoutines.CommonScreenLoads.NetworkingClientServerConfigurationScreenInstance.SendMessageToHost(OtherScreens.NetworkingClientServerConfigurationScreen.MessageTypeEnum.Movement, OtherScreens.NetworkingClientServerConfigurationScreen.SubMessageTypeEnum.MovementDown, null, tomCoreInfo.playerIndex);
        }

        public override void moveLeft()
        {
            //send command request to host to have remote player move
            HelperRoutines.CommonScreenLoads.NetworkingClientServerConfigurationScreenInstance.SendMessageToHost(OtherScreens.NetworkingClientServerConfigurationScreen.MessageTypeEnum.Movement, OtherScreens.NetworkingClientServerConfigurationScreen.SubMessageTypeEnum.MovementLeft, null, tomCoreInfo.playerIndex);
        }

        public override void moveRight()
        {
            //send command request to host to have remote player move
            HelperRoutines.CommonScreenLoads.NetworkingClientServerConfigurationScreenInstance.SendMessageToHost(OtherScreens.NetworkingClientServerConfigurationScreen.MessageTypeEnum.Movement, OtherScreens.NetworkingClientServerConfigurationScreen.SubMessageTypeEnum.MovementRight, null, tomCoreInfo.playerIndex);
        }

        public override void moveUp()
        {
            //send command request to host to have remote player move
            HelperRoutines.CommonScreenLoads.NetworkingClientServerConfigurationScreenInstance.SendMessageToHost(OtherScreens.NetworkingClientServerConfigurationScreen.MessageTypeEnum.Movement, OtherScreens.NetworkingClientServerConfigurationScreen.SubMessageTypeEnum.MovementUp, null, tomCoreInfo.playerIndex);
        }


        /// <summary>
        /// The Remote methods call the base Tom moves directly, bypassing the network overrides so
        /// the host does not send the move back out.
        /// </summary>
        public void moveUpRemote()
        {
            base.moveUp();
        }

        public void moveDownRemote()
        {
            base.moveDown();
        }

        public void moveRightRemote()
        {
            base.moveRight();
        }

        public void moveLeftRemote()
        {
            base.moveLeft();
        }


        #region remote execution helpers

        //needed to enable remote client hosted execution of handleMove()
        //just assigns values that handleMove does on next frame for TomClient remote player
        public void MoveStart(Vector2 newPosition)
        {
            // Keeps the previous position so the frame-by-frame move logic can work from where the
            // player started.
            prevBoardPosition = BoardPosition;
            BoardPosition = newPosition;
        }

        //needed to enable remote client hosted execution of handleMove()
        //calls the animation aspect of remote player
        public void SetBoardPosition(Vector2 newBoardPosition)
        {
            // Marked successful before arrival so the animation runs as a completed move.
            moveSuccess = true;
            // Captures the position before it is overwritten, since arrivedAtPosition needs both
            // the old and the new value.
            Vector2 totalMoveDistance = BoardPosition;
            BoardPosition = newBoardPosition;
            arrivedAtPosition(newBoardPosition, totalMoveDistance);
        }
        #endregion


    }

}
