/// BoardClient.cs

using Microsoft.Xna.Framework;


namespace CircuitGame
{
    /// <summary>
    /// A Board subclass that adds nothing; its constructor passes the game on to Board.
    /// </summary>
    public class BoardClient : Board
    {
        public BoardClient(CircuitGame wormGame)
            : base(wormGame)
        {
        }
    }
}
