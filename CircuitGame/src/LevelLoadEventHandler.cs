/*
 * Carries the data for a level-load event: an area, a level number and the player's avatar. The
 * setters are private, so the values are fixed at construction and subscribers can only read them.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace CircuitGame
{
    /// <summary>
    /// Event handler for when a level is about to be loaded
    /// </summary>
    public class LevelLoadEventHandler : EventArgs
    {
        private Area _area = Area.None;
        private Int32 _level = -1;
        private MapCreature _playerAvatar;

        public Area area { get { return _area; } private set { _area = value; } }
        public Int32 level { get { return _level; } private set { _level = value; } }
        public MapCreature playerAvatar { get { return _playerAvatar; } private set { _playerAvatar = value; } }

        /// <summary>
        /// Leaves the area at Area.None, for callers that have only a level number and an avatar.
        /// </summary>
        public LevelLoadEventHandler(Int32 level, MapCreature playerAvatar)
            : this(Area.None, level, playerAvatar)
        {
        }

        public LevelLoadEventHandler(Area area, Int32 level, MapCreature playerAvatar)
            : base()
        {
            // Both constructors end here, so the field defaults of Area.None and -1 are always
            // replaced by the caller's values.
            this.area = area;
            this.level = level;
            this.playerAvatar = playerAvatar;
        }
    }
}
