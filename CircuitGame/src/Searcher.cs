/*
 * Holds the state shared by searcher objects: a board reference, primary and secondary textures, a
 * draw origin, tint colors and enable and freeze flags, with the board supplied later through
 * setBoard.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace CircuitGame
{
    public class Searcher
    {
        protected Board board;
        public Boolean freezePosition;
        public Vector2 origin;
        public Texture2D texture;
        public Texture2D secondaryTexture;
        
        /// <summary>
        /// Assigning a texture also resets the draw origin to the top-left corner (0, 0).
        /// </summary>
        public virtual Texture2D Texture
        {
            get { return texture; }
            set
            {
                texture = value;

                origin = new Vector2(0, 0);
            }
        }

        public Boolean enabled = true;
        public Color color = Color.White;
        public Color startColor = Color.White;

        public Searcher()
        {
            
        }

        /// <summary>
        /// Sets the protected board that subclasses read, for example for viewport size.
        /// </summary>
        public void setBoard(Board newBoard)
        {
            board = newBoard;
        }
    }
}
