/*
 * Plain holder for the player index and colour that identify a player's tom; both can be changed
 * after construction through their properties, and the one-argument constructor uses white as the
 * colour.
 */
using Microsoft.Xna.Framework;

namespace CircuitGame
{
    public class TomCore
    {
        PlayerIndex _playerIndex;
        Color _playerColor;
        public TomCore(PlayerIndex PlayerIndex) : this(PlayerIndex,Color.White) { }
        public TomCore(PlayerIndex PlayerIndex, Color PlayerColor)
        {
            this._playerIndex = PlayerIndex;
            this._playerColor = PlayerColor;
        }
        public PlayerIndex playerIndex
        {
            get
            {
                return _playerIndex;
            }
            set
            {
                _playerIndex = value;
            }
        }
        public Color playerColor
        {
            get
            {
                return _playerColor;
            }
            set
            {
                _playerColor = value;
            }
        }

    }
}
