using System;
using Microsoft.Xna.Framework;

namespace CircuitGame
{
    /// <summary>
    /// Custom event argument which includes the index of the player who
    /// triggered the event, plus optional extra data.
    /// </summary>
    public class PlayerIndexEventArgs : EventArgs
    {
        private PlayerIndex _playerIndex;
        private object _data;

        /// <summary>
        /// Constructor.
        /// </summary>
        public PlayerIndexEventArgs(PlayerIndex playerIndex)
            : this(playerIndex, null)
        {
        }

        /// <summary>
        /// Data may be null; the one-argument constructor passes null for it.
        /// </summary>
        public PlayerIndexEventArgs(PlayerIndex playerIndex, object data)
        {
            _playerIndex = playerIndex;
            _data = data;
        }

        /// <summary>
        /// Gets the index of the player who triggered this event.
        /// </summary>
        public PlayerIndex PlayerIndex
        {
            get { return _playerIndex; }
        }

        /// <summary>
        /// Extra payload supplied by whoever raised the event; readers must cast it and allow for
        /// null.
        /// </summary>
        public object Data
        {
            get { return _data; }
        }
    }
}
