/*
 * Board tile for a player's spawn corner, drawn as a background plus an off token and a coloured
 * on token. The textures are static and shared by every tile, so LGC must load them before the
 * first tile is constructed, because the constructor reads their sizes. Setting playerIndex swaps
 * the on token to that player's colour and registers the player's starting region with the parent
 * board using this tile's corner. ScreenPosition and scale place and size the tile between its
 * top-left node and the bottom-right centre it is given.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using CircuitGame.HelperRoutines;

namespace CircuitGame
{
    /// <summary>
    /// Class the holds a spawn site (aka home-node) in tile form 
    /// </summary>
    public class SafeNodeTile : Tile
    {
        /// <summary>
        /// The off asset.
        /// </summary>
        private static Texture2D spawn_point_bg_off;

        /// <summary>
        /// The tom off.
        /// </summary>
        private static Texture2D spawn_point_tom_off;

        /// <summary>
        /// The spawn_point_colored.
        /// </summary>
        private static Texture2D[] spawn_point_colored;

        /// <summary>
        /// Token sprites built from the shared textures; the on sprite starts as the first colour
        /// and is later replaced, or set to null, by playerIndex.
        /// </summary>
        public AnimSprite asSafeNodeTileTokenOff;
        public AnimSprite asSafeNodeTileTokenOn;
        
        private int _playerIndex;//match player index starting at 0 which corresponds to xbox player 1!! not 0
        /// <summary>
        /// alphaForOnToken and isTurnedOn are public state for the on token, defaulting to
        /// invisible and off; nothing in this class changes them.
        /// </summary>
        public float alphaForOnToken = 0.0f;
        public bool isTurnedOn = false;
        /// <summary>
        /// Returns the same six texture paths that LGC loads, so keep the two lists in step.
        /// </summary>
        public static System.Collections.Generic.List<string> GetAssetNameList()
        {
            return new List<string> 
            { 
                "board/spawn_points/spawn_point_bg_off", 
                "board/spawn_points/spawn_point_tom_off", 
                "board/spawn_points/spawn_point_tom_green", 
                "board/spawn_points/spawn_point_tom_orange", 
                "board/spawn_points/spawn_point_tom_pink", 
                "board/spawn_points/spawn_point_tom_blue"
            };
        }
        #region Initialization
        /// <summary>
        /// Each texture is loaded only while it is still null, so repeated calls reuse the first
        /// load.
        /// </summary>
        public static void LGC(ContentManager content,GraphicsDevice graphics)
        {
            if (spawn_point_bg_off == null)
            {
                spawn_point_bg_off = HelperRoutines.CommonFileRoutines.BackgroundAssetLoader.GetTexture("board/spawn_points/spawn_point_bg_off");
            }
            if (spawn_point_tom_off == null)
            {
                spawn_point_tom_off = HelperRoutines.CommonFileRoutines.BackgroundAssetLoader.GetTexture("board/spawn_points/spawn_point_tom_off");
            }
            if (spawn_point_colored == null)
            {
                // The array order fixes the colour for each player index: 0 green, 1 orange, 2
                // pink, 3 blue.
                spawn_point_colored = new Texture2D[4];
                spawn_point_colored[0] = HelperRoutines.CommonFileRoutines.BackgroundAssetLoader.GetTexture("board/spawn_points/spawn_point_tom_green");
                spawn_point_colored[1] = HelperRoutines.CommonFileRoutines.BackgroundAssetLoader.GetTexture("board/spawn_points/spawn_point_tom_orange");
                spawn_point_colored[2] = HelperRoutines.CommonFileRoutines.BackgroundAssetLoader.GetTexture("board/spawn_points/spawn_point_tom_pink");
                spawn_point_colored[3] = HelperRoutines.CommonFileRoutines.BackgroundAssetLoader.GetTexture("board/spawn_points/spawn_point_tom_blue");
            }
       }
        #endregion
        public override Vector2 ScreenPosition
        {
            get
            {
                // Midpoint of the top-left node and BRCenter: a node at (100,100) and BRCenter at
                // (140,160) give TL + (BR - TL) / 2 = (120,130).
                return (this.TLnode.screenPositionC + ((this.BRCenter - this.TLnode.screenPositionC) / 2.0f));
            }
        }
        public int playerIndex
        {
            set
            {
                this._playerIndex = value;
                // Indices 0 to 3 get the matching coloured token, and any other value, such as -1,
                // leaves no on token; registration with the board happens in both cases.
                if (value>=0 && value<4)
                {
                    this.asSafeNodeTileTokenOn = new AnimSprite(SafeNodeTile.spawn_point_colored[value], SafeNodeTile.spawn_point_colored[value].Width, SafeNodeTile.spawn_point_colored[value].Height);
                }
                else 
                {
                    this.asSafeNodeTileTokenOn = null;
                }
                if (this.TLnode.parentBoard != null)
                {
                    this.TLnode.parentBoard.RegisterPlayerStartingRegion(this._playerIndex,this.cornerIndex);
                }
            }
        }
        /// <summary>
        /// The default of -1 is overwritten by the constructor.
        /// </summary>
        public int cornerIndex = -1;
        public Vector2 BRCenter = Vector2.Zero;
        public Vector2 tokenOffsetVector = Vector2.Zero;
        public float scale = 1.0f;
        public SafeNodeTile(Node TLnode, Vector2 BRCenter,Vector2 realScreenPosition,Vector2 tokenOffsetVector,int cornerIndex)
            : base(TLnode)
        {
            this.BRCenter = BRCenter;
            this.tokenOffsetVector = tokenOffsetVector;
            this.AnimTexture = new AnimSprite(SafeNodeTile.spawn_point_bg_off, SafeNodeTile.spawn_point_bg_off.Width, SafeNodeTile.spawn_point_bg_off.Height);
            this.asSafeNodeTileTokenOff = new AnimSprite(SafeNodeTile.spawn_point_tom_off, SafeNodeTile.spawn_point_tom_off.Width, SafeNodeTile.spawn_point_tom_off.Height);
            // The on token defaults to the first colour until playerIndex is set.
            this.asSafeNodeTileTokenOn = new AnimSprite(SafeNodeTile.spawn_point_colored[0], SafeNodeTile.spawn_point_colored[0].Width, SafeNodeTile.spawn_point_colored[0].Height);
            this.cornerIndex = cornerIndex;
            // Scale is twice the vertical distance from realScreenPosition to BRCenter, divided by
            // the background texture height: BRCenter.Y 160, a real Y of 130 and a 60-pixel
            // texture give 30 / 60 * 2 = 1.0. Math.Abs keeps the scale positive whichever point is
            // higher.
            this.scale = Math.Abs((BRCenter.Y - realScreenPosition.Y) / AnimTexture.Height) * 2.0f;
        }
        
    }
}
