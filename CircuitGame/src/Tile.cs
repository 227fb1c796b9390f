/*
 * Base class for board tiles: it anchors a tile to its top-left node and holds the animated sprite
 * with its centred origin, the owner and an energized flag. It also raises four static tile events
 * through protected On methods. Subclasses override Initialize, ScreenPosition and energized.
 * Because the events are static, one subscription receives them from every tile.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Xml.Serialization;
#endregion

namespace CircuitGame
{
    public class Tile
    {
        public const int NUM_TILE_COLORS = 3;

        /// <summary>
        /// Width and height in pixels; TerritoryTile passes them as the frame size of its
        /// AnimSprite objects.
        /// </summary>
        protected const int TILE_DIM_X = 160;
        protected const int TILE_DIM_Y = 160;

        //events
        public static event TileRotateCompleteHandler TileRotateCompletedEvent;
        public static event TileRotateHandler TileRotatedEvent;
        public static event TileEnergized TileEnergizedEvent;
        public static event EventHandler TileDeEnergizedEvent;

        protected Node TLnode;
        protected AnimSprite animSprite = null;
        protected Tom _Owner;

        public Vector2 boardPosition;

        public Vector2 origin = Vector2.Zero;

        public float timeEnergized = 0.0f;
        protected Boolean _energized = false;

        public Tom _owner { get { return _Owner; } set { _Owner = value; } }

        public virtual AnimSprite AnimTexture
        {
            get { return animSprite; }
            set
            {
                animSprite = value;
                // Recomputes the origin to the sprite's centre on each assignment, so assigning
                // null here throws on the Width access.
                origin = new Vector2(animSprite.Width / 2, animSprite.Height / 2);
            }
        }

        public virtual Vector2 ScreenPosition
        {
            get { return TLnode.screenPositionC; }
        }

        public virtual Boolean energized
        {
            get { return _energized; }
            // Setting true restarts timeEnergized at 0, while setting false leaves it unchanged;
            // TerritoryTile overrides this and does not call it.
            set
            {
                _energized = value; 
                if (value) 
                { 
                    timeEnergized = 0; 
                } 
            }
        }

        public Tile(Node TLnode)
        {
            this.TLnode = TLnode;
        }

        public Tile(Vector2 pos, int colorIndex)
        {
        }

        #region Event Handling and Subcriptions

        protected virtual void OnEnergize(Object Sender, EventArgs e)
        {
            // The null check skips the call when nobody subscribes, and the tile passes itself as
            // sender rather than the Sender argument.
            if (TileEnergizedEvent != null)
            {
                TileEnergizedEvent(this, e);
            }
        }

        protected virtual void OnDeEnergize(Object Sender, EventArgs e)
        {
            if (TileDeEnergizedEvent != null)
            {
                TileDeEnergizedEvent(this, e);
            }
        }

        protected virtual void OnRotateComplete(Object sender, EventArgs e)
        {
            if (TileRotateCompletedEvent != null)
            {
                TileRotateCompletedEvent(this, e);
            }
        }

        protected virtual void OnRotate(Object Sender, EventArgs e)
        {
            if (TileRotatedEvent != null)
            {
                TileRotatedEvent(this, e);
            }
        }
        #endregion

        public virtual void Initialize()
        {
            //Implemented in children
        }
    }
}
