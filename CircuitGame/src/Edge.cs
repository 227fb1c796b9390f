/*
 * Models graph edges between two nodes as stretched, rotated sprites. Constructing an Edge
 * registers it in both nodes' edge lists and derives its angle and layout from the nodes' screen
 * positions. Initialize needs the static textures loaded by LGC; it picks a texture by colorIndex
 * and stretches it across the node distance. The subclasses change the look: GridEdge drifts its
 * color at random on each update, EnemyEdge adds an end cap, BarrierEdge plays a pulse once
 * ActivateEdgeTransition is called, SafeEdge draws with adjustable alpha, and TileGroupEdge spans
 * the nodes' territory tiles.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;

namespace CircuitGame
{
    public class Edge:GraphComponent
    {
        #region Public Property Declarations
        public Texture2D Texture
        {
            set
            {
                // Setting a texture anchors the origin at the texture's left edge, centered
                // vertically, so rotation pivots about node1 and scale.X stretches the sprite
                // toward node2.
                texture = value;
                origin.X = 0;
                origin.Y = texture.Height / 2;
            }
            get { return texture; }
        }
        public bool isBarrier
        {
            set { _isBarrier = value; }
            get { return _isBarrier; }
        }
        public Texture2D texture;
        public Vector2 origin = Vector2.Zero;
        public Vector2 screenPosition = Vector2.Zero;
        public Vector2 scale = Vector2.One;
        public float angle = 0;
        protected Color colorDir = new Color(1, 1, 1, 1);
        protected bool open = true;
        protected bool safe = false;
        /// <summary>
        /// This indexes tileTextures when Initialize chooses the sprite, so it must stay below
        /// NUM_TILE_COLORS.
        /// </summary>
        public int colorIndex = -1;
        protected static Texture2D[] tileTextures;
        public Texture2D tileTexture;
        public Node node1;
        public Node node2;
        /// <summary>
        /// Set once in the constructor from the direction between the two nodes.
        /// </summary>
        public EdgeLayoutEnum edgeLayout;
        public bool allowEnableForUnsolvedNodePair = false;
        private bool _isBarrier;
        #endregion

        public Edge(Node node1, Node node2, Int16 edgeIndex)
        {
            this.node1 = node1;
            this.node2 = node2;
            this.colorIndex = 0; //Edge texture index
            screenPosition = node1.screenPositionC;
            isNode = false;
            this.edgeIndex = edgeIndex;
            // The edge adds itself to both endpoints, so each node can reach every edge that
            // touches it.
            node1.edges.Add(this);
            node2.edges.Add(this);


            Vector2 toNodeVector = Vector2.Zero;
            Vector2 rotationBaseVector = Vector2.UnitY;
            toNodeVector = node2.screenPositionC - node1.screenPositionC;
            Vector2 normalVectorHoriz = Vector2.UnitX;
            double cosOfAngle = (double)Vector2.Dot(Vector2.Normalize(normalVectorHoriz), Vector2.Normalize(toNodeVector));
            // Math.Acos only returns angles from 0 to π, so the sign comes from the Y component
            // below. For example, node2 straight above node1 gives (0, -50), a cosine of 0 and an
            // angle of π/2, which becomes -π/2 after the sign is applied.
            double angleBetween = Math.Acos(cosOfAngle);

            //depending on the direction of the vector
            if (toNodeVector.Y < 0)
            {//we are going into the negative y direction i.e. moving up on the screen...
                angle = -1 * (float)angleBetween;
            }
            else
            {
                angle = (float)angleBetween;
            }

            toNodeVector.Normalize();

            // The 0.9999 tolerance lets nearly axis-aligned edges count as horizontal or vertical
            // despite floating-point error in the positions.
            if (Math.Abs(toNodeVector.X) >= .9999)
            {
                edgeLayout = EdgeLayoutEnum.Horiz;
            }
            else if (Math.Abs(toNodeVector.Y) >= .9999)
            {
                edgeLayout = EdgeLayoutEnum.Vert;
            }
            else
            {
                edgeLayout = EdgeLayoutEnum.Other;
            }

        }

        public override void Initialize()
        {
            colorIndex = this.colorIndex;
            // tileTextures is a static array filled by LGC, so LGC must have run before any edge
            // is initialized.
            tileTexture = tileTextures[this.colorIndex];
            // Going through the Texture property also resets origin for the new texture.
            Texture = tileTexture;
            Vector2 toVector = node2.screenPositionC - node1.screenPositionC;
            float len = (float)Math.Sqrt(toVector.X * toVector.X + toVector.Y * toVector.Y);
            // The texture is stretched along X to span the nodes. For example, nodes 200 pixels
            // apart with a 50-pixel-wide texture give scale.X = 4. The Y scale is left as it is.
            scale.X = len / Texture.Width;

            // Closed edges keep the color they already have; only open ones take baseColor.
            if (open)
            {
                graphCore.color = baseColor;
            }
            this.owners.Clear();
        }

        #region Content Management
        /// <summary>
        /// The list order matches the indices LGC loads into tileTextures; entries 3 and 4 name the
        /// same asset.
        /// </summary>
        public static List<string> GetAssetNameList()
        {
            return new List<string> {"board/grid_edge",    //0
                                {"board/grid_edge_faded"},   //1
                                {"board/grid_edge_caps"},     //2
                                {"board/boundary_sm"},        //3
                                {"board/boundary_sm"}        //4
                                };
        }

        public static void LGC(ContentManager content, GraphicsDevice graphics)
        {
            // The textures are shared by all edges and loaded once; later calls leave the array as
            // it is.
            if (tileTextures == null)
            {
                tileTextures = new Texture2D[NUM_TILE_COLORS];
                tileTextures[0] = BackgroundAssetLoader.GetTexture("board/grid_edge"); //0
                tileTextures[1] = BackgroundAssetLoader.GetTexture("board/grid_edge_faded"); //1
                tileTextures[2] = BackgroundAssetLoader.GetTexture("board/grid_edge_caps"); //2
                tileTextures[3] = BackgroundAssetLoader.GetTexture("board/boundary_sm"); //3
                tileTextures[4] = BackgroundAssetLoader.GetTexture("board/boundary_sm"); //4

            }
        }

        #endregion

        #region Query Methods
        /// <summary>
        /// Sizes tileTextures in LGC, with one entry for each index from 0 to 4.
        /// </summary>
        public static int NUM_TILE_COLORS = 5;
        public override bool isOpen()
        {
            return open;
        }

        public override bool isSafe()
        {
            return safe;
        }
        #endregion
        #region Public Methods
        public void close()
        {
            // The edge turns red and is disabled, and isOpen reports false from now on.
            this.open = false;
            graphCore.color = Color.Red;
            enabled = false;
        }
        public bool isBetween(Node node1, Node node2)
        {
            // The order in which the two nodes are given does not matter.
            if ((this.node1 == node1 && this.node2 == node2) || (this.node1 == node2 && this.node2 == node1))
                return true;
            return false;
        }

        public bool isVerticle()
        {
            // sin 60° is about 0.866, so an edge counts as vertical when it lies within 30° of the
            // vertical. An angle of -π/2 gives 1 (true), while 45° gives about 0.707 (false).
            if (Math.Abs(Math.Sin(angle)) > Math.Sin(MathHelper.ToRadians(60)))
            {
                return true;
            }
            return false;
        }

        public override Vector2 getCenterScreenPosition()
        {
            return (node1.screenPositionC + (node2.screenPositionC - node1.screenPositionC) / 2);
        }

        public override Vector2 getLinearScreenPosition(float t)
        {
            // t = 0 gives node1 and t = 1 gives node2. t = 0.5 gives the same midpoint as
            // getCenterScreenPosition.
            return node1.screenPositionC + t * (node2.screenPositionC - node1.screenPositionC);
        }

        public override List<GraphComponent> getAdjacentGraphComponents()
        {
            List<GraphComponent> adjList = new List<GraphComponent> { node1, node2 };
            return adjList;
        }

        /// <summary>
        /// Returns null when the given node is not one of this edge's endpoints.
        /// </summary>
        public Node getOtherNode(Node node)
        {
            if (node == node1)
                return node2;
            else if (node == node2)
                return node1;

            return null;
        }
        #endregion
        #region Rendering
        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            Vector2 holderVector;
            // The position passes through ScreenSafe.MakeScreenSafe before drawing, as in every
            // Draw in these edge classes.
            holderVector = ScreenSafe.MakeScreenSafe(screenPosition);
            spriteBatch.Draw(texture, holderVector, null, graphCore.color, angle,
                             origin, scale, SpriteEffects.None, 0f);
        }
        /// <summary>
        /// Empty by default; BarrierEdge overrides it to start its flicker.
        /// </summary>
        public virtual void ActivateEdgeTransition() { }//Left to be overridded
        #endregion
    }
    public class GridEdge : Edge
    {
        public GridEdge(Node node1, Node node2, Int16 edgeIndex) : base(node1, node2, edgeIndex) { }

        public override void Initialize()
        {
            base.Initialize();
        }
        /// <summary>
        /// Each update nudges the R, G and B channels by random steps of 0–1, 0–2 and 0–3. Each
        /// channel moves in its own direction, kept in colorDir, where 1 means up and 2 means down.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (enabled)
            {
                System.Random rnd = new System.Random();

                byte changeBy = (byte)(rnd.Next() % 2);
                // The sums are computed as int, so the bound checks see values beyond the byte
                // range. For example, R = 255 with a step of 1 gives 256, which switches the
                // direction to down before the change is applied.
                if (this.graphCore.color.R + changeBy > 255)
                {
                    colorDir.R = 2;
                }
                if (this.graphCore.color.R - changeBy < 0)
                {
                    colorDir.R = 1;
                }

                // colorDir starts as (1, 1, 1, 1), so every channel moves up first.
                if (colorDir.R == 1)
                {
                    graphCore.colorR += changeBy;
                }
                else
                {
                    graphCore.colorR -= changeBy;
                }

                changeBy = (byte)(rnd.Next() % 3);
                if (this.graphCore.color.G + changeBy > 255)
                {
                    colorDir.G = 2;
                }
                if (this.graphCore.color.G - changeBy < 0)
                {
                    colorDir.G = 1;
                }

                if (colorDir.G == 1)
                {
                    graphCore.colorG += changeBy;
                }
                else
                {
                    graphCore.colorG -= changeBy;
                }

                changeBy = (byte)(rnd.Next() % 4);
                if (this.graphCore.color.B + changeBy > 255)
                {
                    colorDir.B = 2;
                }
                if (this.graphCore.color.B - changeBy < 0)
                {
                    colorDir.B = 1;
                }

                if (colorDir.B == 1)
                {
                    graphCore.colorB += changeBy;
                }
                else
                {
                    graphCore.colorB -= changeBy;
                }
            }
        }
    }
    public class EnemyEdge : Edge
    {
        private Int32 edgeCapOffset = 0;
        /// <summary>
        /// Index 2 is the capped edge texture.
        /// </summary>
        private Int32 edgeCapIndex = 2;
        private Vector2 edgeCapOrigin;
        private Texture2D edgeCapTexture;
        private float edgeCapScale;
        public EnemyEdge(Node node1, Node node2, Int16 edgeIndex)
            : base(node1, node2, edgeIndex)
        {
            // Enemy edges use the faded texture and start closed, so Initialize does not give them
            // baseColor.
            this.colorIndex = 1;
            open = false;
            edgeCapScale = 1.33f;
        }
        public override void Initialize()
        {
            // This is set again before base.Initialize because that method picks the texture from
            // colorIndex.
            this.colorIndex = 1;
            base.Initialize();
            this.edgeCapTexture = Edge.tileTextures[edgeCapIndex];
            edgeCapOrigin.X = -edgeCapOffset;
            edgeCapOrigin.Y = edgeCapTexture.Height / 2;
            // This applies when node1 lies at the left or top of the screen, with a coordinate
            // below 1. The sprite is then turned 180°, anchored at its center and moved to the
            // midpoint between the nodes, so it still covers the same span but faces the other
            // way.
            if (node1.screenPositionC.Y < 1 || node1.screenPositionC.X < 1)
            {
                this.angle += MathHelper.Pi;
                origin.X = Texture.Width / 2;
                origin.Y = Texture.Height / 2;
                // The cap origin is divided by edgeCapScale because the cap is drawn with the edge
                // scale multiplied by that factor.
                edgeCapOrigin.X = Texture.Width / (2 * edgeCapScale);
                edgeCapOrigin.Y = edgeCapTexture.Height / 2;
                screenPosition = screenPosition + (node2.screenPositionC - node1.screenPositionC) / 2;
            }

        }
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // The cap is drawn after the edge, in white, at the same position and angle, with a
            // scale 1.33 times the edge's.
            base.Draw(gameTime, spriteBatch);
            Vector2 holderVector;
            holderVector = ScreenSafe.MakeScreenSafe(screenPosition);
            spriteBatch.Draw(edgeCapTexture, holderVector, null, Color.White, angle,
                             (edgeCapOrigin), scale * edgeCapScale, SpriteEffects.None, 0f);
        }

    }
    public class BarrierEdge : Edge
    {
        CGInterfaces.ITransitionFixedLength barrierFlickerTransition;
        Color barrierTint = new Color(2, 238, 253);
        public BarrierEdge(Node node1, Node node2, Int16 edgeIndex) : base(node1, node2, edgeIndex) 
        {
            this.isBarrier = true;
            graphCore.color = Color.HotPink; //TO make it very noticable if i missed changing it back
        }
        public override void Initialize()
        {
            // Set before base.Initialize so that the edge uses boundary texture 3.
            colorIndex = 3;

            double timeBetweenFlutters = .025f;

            // The transition gets tileTextures 3 and 4 and the barrier tint. The position, origin,
            // scale and angle passed here are overwritten by Draw on every frame.
            barrierFlickerTransition = new Transitions.PulseTransition(ScreenManager.GetInstance().SpriteBatch,
                                                                        screenPosition,
                                                                        origin,
                                                                        Edge.tileTextures[3],
                                                                        Edge.tileTextures[4],
                                                                        2,
                                                                        timeBetweenFlutters,
                                                                        timeBetweenFlutters,
                                                                        timeBetweenFlutters * 2,
                                                                        .4f,
                                                                        barrierTint,
                                                                        barrierTint, false);

            base.Initialize();
        }
        public override void Update(GameTime gameTime)
        {
            // The transition is null until Initialize has run.
            if (this.barrierFlickerTransition != null)
            {
                this.barrierFlickerTransition.Update(gameTime);
            }
            base.Update(gameTime);
        }
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            Vector2 verifiedPos = ScreenSafe.MakeScreenSafe(screenPosition);
            // While the pulse runs, the transition draws the edge. Before it starts and after it
            // ends, the plain texture is drawn with barrierTint.
            if (this.barrierFlickerTransition != null && this.barrierFlickerTransition.hasStarted && !this.barrierFlickerTransition.isDone)
            {
                this.barrierFlickerTransition.textureAPosition = verifiedPos;
                this.barrierFlickerTransition.textureBPosition = verifiedPos;
                this.barrierFlickerTransition.scale = scale;
                this.barrierFlickerTransition.scale = scale;
                this.barrierFlickerTransition.textureAOrigin = origin;
                this.barrierFlickerTransition.textureBOrigin = origin;
                this.barrierFlickerTransition.rotationA = angle;
                this.barrierFlickerTransition.rotationB = angle;
                this.barrierFlickerTransition.spriteBatch = spriteBatch;
                this.barrierFlickerTransition.Draw(gameTime, 1f);
            }
            else
            {
                spriteBatch.Draw(texture, verifiedPos, null, this.barrierTint, angle, 
                                origin, scale, SpriteEffects.None, 0f);
            }
        }
        public override void ActivateEdgeTransition() 
        {
            // Initialize must have created the transition before this is called.
            this.barrierFlickerTransition.Start();
        }
    }
    public class SafeEdge : Edge
    {
        #region PublicHolds
        public byte alpha = 255;
        #endregion

        public SafeEdge(Node node1, Node node2, Int16 edgeIndex)
            : base(node1, node2, edgeIndex)
        {
            // Marks the edge so that isSafe returns true.
            safe = true;
        }

        #region Rendering
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {            
            Color drawColor;
            Vector2 holderVector;

            holderVector = ScreenSafe.MakeScreenSafe(screenPosition);

            drawColor = this.graphCore.color;
            // The alpha field replaces the color's own alpha, and the result goes through
            // PreMultiplyAlpha before drawing.
            drawColor.A = this.alpha;
            drawColor = CommonGraphicRoutines.PreMultiplyAlpha(drawColor);
            
            spriteBatch.Draw(texture,
                             holderVector,
                             null,
                             drawColor,
                             angle,
                             origin,
                             scale,
                             SpriteEffects.None,
                             0f);
        }
        #endregion
    }
    public class TileGroupEdge : Edge
    {
        /// <summary>
        /// These edges take -1 as their edge index.
        /// </summary>
        public TileGroupEdge(Node node1, Node node2) : base(node1, node2, -1) { }

        public override void Initialize()
        {
            base.Initialize();
            // Without a territory tile on node1, the edge keeps the node-based layout from
            // base.Initialize. Whenever node1 has a tile, node2 must have one too, because its
            // tile is read next.
            if (node1.territoryTile == null)
            {
                return;
            }
            this.screenPosition = node1.territoryTile.ScreenPosition;
            Vector2 toVector = node2.territoryTile.ScreenPosition - node1.territoryTile.ScreenPosition;
            float len = (float)Math.Sqrt(toVector.X * toVector.X + toVector.Y * toVector.Y);
            // The length is recomputed between the tile positions, the same way base.Initialize
            // does it for the nodes.
            scale.X = len / Texture.Width;
            graphCore.color = Color.White;
        }
    }
}
