/*
 * Models a square territory tile that players claim and that carries power outward from source
 * tiles. LGC loads the shared textures once, and Initialize, which must run after LGC, copies them
 * into each tile. Ownership locks on first assignment, and changes to ownership, lock or energy
 * state set dataChanged. Power spreads either at once, through the recursive energize flood over
 * same-owner neighbours, or with a delay, through energizeBreadthFirst; that walk sets per-tile
 * countdowns that Update turns into the energized state. Both walks depend on the walked flag,
 * which prepForWalk clears before a new pass.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;

#endregion

namespace CircuitGame
{
    public class TerritoryTile : Tile
    {
        /// <summary>
        /// Shared by all tiles and filled once by LGC; null until then.
        /// </summary>
        public static Texture2D TerritoryTileTexClaimed = null;
        public static Texture2D TerritoryTileTexUnclaimed = null;
        public static Texture2D TerritoryTileTexEnergized = null;
        public static Texture2D TerritoryTileTexSource = null;
        /// <summary>
        /// Static, so each call to Initialize on any tile rebuilds these two sprites for every
        /// tile.
        /// </summary>
        public static AnimSprite TerritoryTileAnimSpriteEnergized = null;
        public static AnimSprite TerritoryTileAnimSpriteSource = null;

        public static Texture2D GroupMarkerTex = null;
        public static Texture2D LockTex = null;


        #region member declarations
        private Node BLnode;
        public TileGroup territoryGroup;

        private Texture2D groupMarkerTexture;
        private Texture2D lockTexture;
        private Texture2D territoryTileTextureUnclaimed;
        private Texture2D territoryTileTextureEnergized;
        private Texture2D territoryTileTextureSource;

        public Vector2 groupMarkerOrigin;
        public Vector2 lockTextureOrigin;
        public Vector2 territoryTileTextureUnclaimedOrigin;
        public Vector2 territoryTileTextureEnergizedOrigin;
        public Vector2 territoryTileTextureSourceOrigin;

        public Single scale = .5f;
        public Single groupMarkerScale = .25f;

        /// <summary>
        /// Visited mark for both energy walks; once it is true, energize(owner) and
        /// energizeBreadthFirst skip the tile until prepForWalk clears it.
        /// </summary>
        public Boolean walked = false;

        public int lockCount = 0;
        protected Int32 level = 0; //level is how far downstream from SourceTile
        
        private Single energyAnimDelayStep = .05f; //My tile will light up {level*energyAnimStep} seconds after my source tile is energized
        /// <summary>
        /// -1 means no countdown is pending; energizeBreadthFirst only overwrites the counter when
        /// it is negative or larger than the new delay.
        /// </summary>
        private Single energyAnimCounter = -1f; //My tile will light up {level*energyAnimStep} seconds after my source tile is energized

        private Boolean _locked = false;
        private Boolean _energySource = false;
        public Boolean _energizing = false;

        private Board board;
        private Boolean _dataChanged = false;
        #endregion

        #region properties
        public Boolean locked //impenetrable fortress - once owned, cannot be claimed
        {
            get { return _locked; }
            // Each of these setters marks dataChanged only when the value actually changes;
            // setting the same value leaves the flag alone.
            set { if (_locked != value) { dataChanged = true; }  _locked = value;}
        }
        public Boolean energySource //Am I a power source? 
        {
            get { return _energySource; }
            set { if (_energySource != value) { dataChanged = true; }  _energySource = value;}
        }
        public override Boolean energized
        {
            get { return _energized; }
            // Does not call the base setter, so timeEnergized is not reset when a territory tile
            // becomes energized.
            set { if (_energized != value) { dataChanged = true; } _energized = value; }
        }

        //"energizing" comes before "energized". After energyAnimDelayStep seconds, an "energizing" tile becomes "energized"
        public Boolean energizing
        {
            get { return _energizing; }
            set { if (_energizing != value) { dataChanged = true; } _energizing = value; }
        }

        public Boolean dataChanged //This is the "root" boolean for detecting unsaved changed (used by TileBoard Level Editor)
        {
            get { return _dataChanged; }
            set { _dataChanged = value; }
        }

        public Texture2D GroupMarkerTexture
        {
            get { return groupMarkerTexture; }
            // Each texture setter also stores the centre as the origin using integer division, so
            // a 161-pixel-wide texture gets an x origin of 80. A null texture throws here on the
            // Width access.
            set { groupMarkerTexture = value; groupMarkerOrigin = new Vector2(GroupMarkerTexture.Width / 2, GroupMarkerTexture.Height / 2); }
        }

        public Texture2D LockTexture
        {
            get { return lockTexture; }
            set { lockTexture = value; lockTextureOrigin = new Vector2(LockTexture.Width / 2, LockTexture.Height / 2); }
        }

        public Texture2D TerritoryTileTextureUnclaimed
        {
            get { return territoryTileTextureUnclaimed; }
            set { territoryTileTextureUnclaimed = value; territoryTileTextureUnclaimedOrigin = new Vector2(TerritoryTileTextureUnclaimed.Width / 2, TerritoryTileTextureUnclaimed.Height / 2); }
        }

        public Texture2D TerritoryTileTextureEnergized
        {
            get { return territoryTileTextureEnergized; }
            set { territoryTileTextureEnergized = value; territoryTileTextureEnergizedOrigin = new Vector2(TerritoryTileTextureEnergized.Width / 2, TerritoryTileTextureEnergized.Height / 2); }
        }

        public Texture2D TerritoryTileTextureSource
        {
            get { return territoryTileTextureSource; }
            set { territoryTileTextureSource = value; territoryTileTextureSourceOrigin = new Vector2(TerritoryTileTextureSource.Width / 2, TerritoryTileTextureSource.Height / 2); }
        }        

        /// <summary>
        /// Midpoint of the top-left and bottom-left nodes' screen positions: TL (0,0) and BL
        /// (160,160) give (80,80).
        /// </summary>
        public override Vector2 ScreenPosition { get { return (TLnode.screenPositionC + (BLnode.screenPositionC - TLnode.screenPositionC) / 2f); } }

        public virtual Tom Owner
        {
            get { return this._owner; }
            // The first assignment while unlocked sets the owner and locks the tile. Later
            // assignments are ignored until locked is set false again, even when they pass the
            // same owner.
            set { if (!locked) { if (_owner != value) { dataChanged = true; }  _owner = value; locked = true; } }
        }
        #endregion

        #region constructor
        public TerritoryTile(Node TLnode, Node BLnode, Board board)
            : base(TLnode)
        {
            this.BLnode = BLnode;
            this.board = board;
        }

        public override void Initialize()
        {
            base.Initialize();

            // Needs LGC to have run first, since the setters below dereference these static
            // textures.
            AnimTexture = new AnimSprite(TerritoryTileTexClaimed, TILE_DIM_X, TILE_DIM_Y);
            GroupMarkerTexture = GroupMarkerTex;
            LockTexture = LockTex;
            TerritoryTileTextureUnclaimed = TerritoryTileTexUnclaimed;
            TerritoryTileTextureEnergized = TerritoryTileTexEnergized;
            TerritoryTileTextureSource = TerritoryTileTexSource;
            TerritoryTileAnimSpriteEnergized = new AnimSprite(TerritoryTileTexEnergized, TILE_DIM_X, TILE_DIM_Y);
            TerritoryTileAnimSpriteSource = new AnimSprite(TerritoryTileTexSource, TILE_DIM_X, TILE_DIM_Y, 0.8f);
            lockCount = 0;
            // Unlocking must come first: setAsEnergySource assigns Owner, and that assignment is
            // ignored on a locked tile.
            locked = false;
            if (energySource == true)
            {
                // Reassigns the current owner, so a source keeps its owner, is energized, and is
                // locked again with lockCount 4.
                setAsEnergySource(Owner);
            }
            else
            {
                _owner = null;
            }
        }

        public static List<String> GetAssetNameList()
        {
            return new List<String>(){
                                                "tile_square_territory_claimed",
                                                "tile_square_territory_normal",
                                                "tile_square_territory_peak",
                                                "spritesheets/territory_source",
                                                "spotlight_fpo",
                                                "lock_icon",
                                            };
        }

        public static void LGC(ContentManager content, GraphicsDevice graphics)
        {
            // The claimed texture serves as the loaded marker, so repeated calls do nothing once
            // it is set; the content and graphics arguments are not used.
            if (TerritoryTileTexClaimed == null)
            {
                TerritoryTileTexClaimed = BackgroundAssetLoader.GetTexture("tile_square_territory_claimed");
                TerritoryTileTexUnclaimed = BackgroundAssetLoader.GetTexture("tile_square_territory_normal");
                TerritoryTileTexEnergized = BackgroundAssetLoader.GetTexture("tile_square_territory_peak");
                TerritoryTileTexSource = BackgroundAssetLoader.GetTexture("spritesheets/territory_source");
                GroupMarkerTex = BackgroundAssetLoader.GetTexture("spotlight_fpo");
                LockTex = BackgroundAssetLoader.GetTexture("lock_icon");
            }
        }
        #endregion

        #region Update, Helper Functions
        public void Update(GameTime gameTime)
        {
            Single elapsedTime = (Single)gameTime.ElapsedGameTime.TotalSeconds;

            // Counts down only while a breadth-first countdown is pending; energized tiles and
            // tiles never queued are untouched.
            if (energizing && !energized)
            {
                energyAnimCounter -= elapsedTime;
                // Example: level 3 gives 3 × 0.05 = 0.15 s, so at about 16.7 ms per frame the tile
                // turns energized after roughly nine updates.
                if (energyAnimCounter <= 0)
                {
                    energized = true;
                    // Clears energizing and returns the counter to the -1 sentinel so the next
                    // walk can set a fresh delay.
                    ResetAnimation();
                }
            }
        }

        public void ResetAnimation()
        {
            energizing = false;
            energyAnimCounter = -1;
        }
        #endregion

        #region Energizing Other Tiles
        public void setAsEnergySource(Tom owner)
        {
            // Assigning Owner only takes effect if the tile is unlocked, so callers unlock first,
            // as Initialize does.
            energySource = true;
            energized = true;
            Owner = owner;
            lockCount = 4;
            locked = true;
        }

        public void energize()//Ensures that this is an energy source
        {
            // Only sources start this walk; on any other tile the call does nothing.
            if (energySource)
            {
                energized = true;
                walked = true;
                energizeNeighbors(Owner);
            }
        }

        public void energize(Tom owner)
        {
            // Marks the tile visited even when the owner differs, so a tile owned by someone else
            // is checked once and is then passed over for the rest of the walk.
            if (!walked)
            {
                walked = true;
                if (Owner == owner)
                {
                    energized = true;
                    // Recurses depth-first through energizeNeighbors, so the call depth grows with
                    // the size of the connected same-owner area.
                    energizeNeighbors(owner);
                }
            }
        }

        public void energizeNeighbors(Tom owner)
        {
            List<Node> myNeighbors = new List<Node>();
            // Looks up the four orthogonal neighbours by board position; null nodes and nodes
            // without a territory tile are skipped.
            myNeighbors.Add(board.getNode(new Vector2(boardPosition.X - 1, boardPosition.Y)));
            myNeighbors.Add(board.getNode(new Vector2(boardPosition.X + 1, boardPosition.Y)));
            myNeighbors.Add(board.getNode(new Vector2(boardPosition.X, boardPosition.Y - 1)));
            myNeighbors.Add(board.getNode(new Vector2(boardPosition.X, boardPosition.Y + 1)));//U
            foreach (Node neigh in myNeighbors)
            {
                if ((neigh != null) && (neigh.territoryTile != null))
                {
                    neigh.territoryTile.energize(owner);
                }
            }
        }



        public void energizeBreadthFirst()
        {
            // Run prepForWalk on the tiles first, since it clears walked. It also clears
            // energized, so after it only an energy source can start this walk.
            if (this.energySource || this.energized) //Is this an energy source or an energized (puzzle-solving) tile
            {
                //Queue all the vertices waiting to be explored
                Queue<TerritoryTile> queue = new Queue<TerritoryTile>();

                //Start with self
                queue.Enqueue(this);

                while (queue.Count > 0)
                {
                    //Dequeue a vertex from queue
                    TerritoryTile myTerritoryTile = queue.Dequeue();

                    // A tile can be queued several times, once from each claimed neighbour; this
                    // check lets only its first dequeue do any work.
                    if(myTerritoryTile.walked == false)
                    {
                        myTerritoryTile.walked = true;

                        if (!myTerritoryTile.energized)
                        {
                            //Start animation
                            myTerritoryTile.energizing = true;

                            //Clockwork to manage timing of animation energizing
                            float energyAnimStartTimer = myTerritoryTile.level * this.energyAnimDelayStep;
                            // The delay is level times the starting tile's step, so level 2 gives
                            // 2 × 0.05 = 0.1 s. A negative counter means none is pending, and a
                            // pending larger one is cut down, so the earliest delay wins.
                            if (myTerritoryTile.energyAnimCounter < 0)
                            {
                                myTerritoryTile.energyAnimCounter = energyAnimStartTimer;
                            }
                            else if (myTerritoryTile.energyAnimCounter > energyAnimStartTimer)
                            {
                                //special case where our "distance" from the SourceTile is SHORTER than what has been conveyed to us thus far
                                myTerritoryTile.energyAnimCounter = energyAnimStartTimer;
                            }

                        }
                        
                        // Uses the starting tile's Owner at every step, so the walk only passes
                        // through tiles with the same owner as the start.
                        List<TerritoryTile> neighbors = myTerritoryTile.getClaimedNeighbors(Owner);
                        for (int i = 0; i < neighbors.Count; i++)
                        {
                            // Each enqueued neighbour's level is set to this tile's level plus
                            // one, overwriting any earlier value, so the level read on dequeue is
                            // the one set by the last tile that enqueued it.
                            queue.Enqueue(neighbors[i]);

                            //Reflect distance from the energy source
                            neighbors[i].level = myTerritoryTile.level + 1;
                        }
                    }

                    //Back out the fact that I've checked (because this is the start of circuit flowing)
                    myTerritoryTile.level = 0;
                }
            }
        }

        public List<TerritoryTile> getClaimedNeighbors(Tom owner)
        {
            List<Node> myNeighbors = new List<Node>();
            List<TerritoryTile> myClaimedNeighbors = new List<TerritoryTile>();

            myNeighbors.Add(board.getNode(new Vector2(boardPosition.X - 1, boardPosition.Y)));
            myNeighbors.Add(board.getNode(new Vector2(boardPosition.X + 1, boardPosition.Y)));
            myNeighbors.Add(board.getNode(new Vector2(boardPosition.X, boardPosition.Y - 1)));
            myNeighbors.Add(board.getNode(new Vector2(boardPosition.X, boardPosition.Y + 1)));

            
            foreach (Node neigh in myNeighbors)
            {
                // Keeps only neighbours whose Owner equals the given owner; the list holds zero to
                // four tiles in the order X-1, X+1, Y-1, Y+1.
                if ((neigh != null) && (neigh.territoryTile != null) && (neigh.territoryTile.Owner == owner))
                {
                    myClaimedNeighbors.Add(neigh.territoryTile);
                }
            }
            return (myClaimedNeighbors);
        }
        #endregion

        public void prepForWalk() 
        {
            // Resets both flags on this tile only; a walk needs this called on every tile it may
            // reach, or tiles already walked stop it.
            this.walked = false;
            this.energized = false;
        }
    }
}
