/*
 * Defines the board's graph vertices: a base node holding grid indices, a screen center, its edges
 * and optional attached tiles, plus an enemy variant tinted red and a safe variant that moves
 * toward its first edge's neighbour by direction. All nodes share one static texture whose setter
 * also derives the drawing origin, so the loading method must run before any top-left position
 * math. Initialize and Update forward to whichever territory and puzzle tiles were made through
 * the create methods. Barrier queries scan the edge list for the first BarrierEdge.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using CircuitGame.HelperRoutines;
using Microsoft.Xna.Framework.Input;


namespace CircuitGame
{
    public class Node : GraphComponent
    {
        public int randomNumber; // used for weird.
        public Board parentBoard = null;

        public TerritoryTile territoryTile = null;
        private PuzzleTile _puzzleTile = null;
        public SafeNodeTile safeNodeTile = null;


        public static Vector2 origin = Vector2.Zero;
        public static Texture2D texture = null;
        /// <summary>
        /// Setting the texture also recomputes the shared origin as its integer half-size, e.g. a
        /// 17x9 texture gives (8,4); assigning null throws because Width is read.
        /// </summary>
        public static Texture2D Texture
        {
            get { return texture; }
            set
            {
                texture = value;
                origin = new Vector2(texture.Width / 2, texture.Height / 2);
            }
        }
        public Vector2 screenPositionC = Vector2.Zero;
        /// <summary>
        /// Converts between the stored center and the top-left corner by half the texture size;
        /// with a 16x16 texture and center (100,50) the top-left is (92,42).
        /// </summary>
        public Vector2 screenPositionTL
        {
            get { return new Vector2(screenPositionC.X - texture.Width / 2, screenPositionC.Y - texture.Height / 2); }
            set { screenPositionC = new Vector2(value.X + texture.Width / 2, value.Y + texture.Height / 2); }
        }

        private static Random rand = new Random();

        public List<Edge> edges = new List<Edge>();

        public PuzzleTile puzzleTile
        {
            get { return _puzzleTile; }
            set { _puzzleTile = value; }
        }

        private short _nodeIndexX = -1;
        public short nodeIndexX
        {
            get { return _nodeIndexX; }
            set { _nodeIndexX = value; }
        }

        private short _nodeIndexY = -1;
        public short nodeIndexY
        {
            get { return _nodeIndexY; }
            set { _nodeIndexY = value; }
        }

        /// <summary>
        /// The passed color goes to graphCore while baseColor is fixed to BlueViolet; Initialize
        /// later overwrites graphCore.color with BlueViolet too. randomNumber is drawn from 0 to 10
        /// inclusive.
        /// </summary>
        public Node(Board ParentBoard, Vector2 boardPosition, Vector2 screenPositionC, Color color, short nodeIndexX, short nodeIndexY)
        {
            this.parentBoard = ParentBoard;
            this.boardPosition = boardPosition;
            this.screenPositionC = screenPositionC;
            this.graphCore.color = color;
            this.baseColor = Color.BlueViolet;
            this.enabled = true;
            this.isNode = true;
            this.nodeIndexX = nodeIndexX;
            this.nodeIndexY = nodeIndexY;
            randomNumber = rand.Next(0, 11);
        }

        /// <summary>
        /// Loads the shared texture only when none is set yet, and goes through the Texture setter
        /// so the origin is set with it; the graphics device is not used.
        /// </summary>
        public static void LGC(ContentManager content, GraphicsDevice graphics)
        {
            if (Texture == null)
            {
                Texture = content.Load<Texture2D>("dot_fpo");
            }
        }

        /// <summary>
        /// Resets the node for a new round: color back to BlueViolet, owners cleared, then any
        /// attached tiles reinitialized; absent tiles are skipped.
        /// </summary>
        public override void Initialize()
        {
            graphCore.color = Color.BlueViolet;

            owners.Clear();
            territoryTile?.Initialize();

            puzzleTile?.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            puzzleTile?.Update(gameTime);
            territoryTile?.Update(gameTime);
        }

        public void createTerritoryTile(Node BLnode, Board board)
        {
            territoryTile = new TerritoryTile(this, BLnode, board);
        }

        public void createPuzzleTile(Node BRnode, Board board, int puzPieceIndex, int puzPieceRotateIndex)
        {
            puzzleTile = new PuzzleTile(this, BRnode, board, puzPieceIndex, puzPieceRotateIndex);
        }
        #region RunFlow
        //takes in last node traversed to avoid simple ping-pong between two nodes
        public Edge getNewRandomOpenEdge(Node lastNode)
        {
            bool found = false;
            int index = 0;


            // Tries up to 20 random picks. With no previous node or fewer than two edges the first
            // pick is accepted; otherwise a pick must be open and must not lead back to lastNode.
            // If all 20 are rejected the last pick is returned anyway, so it can be closed or the
            // edge just used. Expects at least one edge, since the index is taken modulo the
            // count.
            for (int attemptCount = 0; !found && attemptCount < 20; attemptCount++)
            {
                index = rand.Next() % edges.Count;

                //if there is no lastNode, you can always go down any route
                if ((lastNode == null) || (edges.Count < 2))
                    found = true;
                //if the edge was traversed then take another shot
                else if (!edges[index].isBetween(this, lastNode) && edges[index].isOpen())
                    found = true;
            }

            return edges[index];
        }

        #endregion

        public override Vector2 getCenterScreenPosition()
        {
            return screenPositionC;
        }

        public override Vector2 getLinearScreenPosition(float t)
        {
            return getCenterScreenPosition();
        }

        public override List<GraphComponent> getAdjacentGraphComponents()
        {
            List<GraphComponent> adjacent = new List<GraphComponent>();
            foreach (Edge e in edges)
            {
                adjacent.Add(e);
            }
            return adjacent;
        }

        /// <summary>
        /// Adds the direction to the board position, e.g. (2,3) plus (1,0) gives (3,3); no check is
        /// made that a node exists there.
        /// </summary>
        public virtual Vector2 getNextNodePosition(Vector2 direction)
        {
            return boardPosition + direction;
        }

        public bool HasBarrierEdges(out EdgeLayoutEnum EdgeLayout)
        {
            Edge foundEdge = null;
            return HasBarrierEdges(out foundEdge, out EdgeLayout);
        }

        public bool HasBarrierEdges(out Edge barrierEdge)
        {
            EdgeLayoutEnum whichEdgeToCheckForInLayoutLoop = EdgeLayoutEnum.Other;
            return HasBarrierEdges(out barrierEdge, out whichEdgeToCheckForInLayoutLoop);
        }

        /// <summary>
        /// Stops at the first BarrierEdge in the list: reports it and its layout only when the
        /// layout is not Other, and otherwise returns false without looking at later barrier edges.
        /// On false the outs stay null and Other.
        /// </summary>
        public bool HasBarrierEdges(out Edge barrierEdge, out EdgeLayoutEnum EdgeLayout)
        {
            barrierEdge = null;
            EdgeLayout = EdgeLayoutEnum.Other;

            if (edges != null)
            {
                foreach (Edge e in edges)
                {
                    if (e is BarrierEdge)
                    {
                        if (e.edgeLayout != EdgeLayoutEnum.Other)
                        {
                            barrierEdge = e;
                            EdgeLayout = e.edgeLayout;
                            return true;
                        }
                        else
                            return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike HasBarrierEdges, returns the first BarrierEdge whatever its layout, or null when
        /// there is none.
        /// </summary>
        public Edge GetBarrierEdge()
        {
            if (edges != null)
            {
                foreach (Edge e in edges)
                {
                    if (e is BarrierEdge)
                    {
                        return e;
                    }
                }
            }
            return null;
        }
    }

    public class EnemyNode : Node
    {
        public EnemyNode(Board ParentBoard, Vector2 boardPosition, Vector2 screenPositionC, Color color, short nodeIndexX, short nodeIndexY)
            : base(ParentBoard, boardPosition, screenPositionC, color, nodeIndexX, nodeIndexY)
        {
            color = Color.Red;
            enemyNode = true;
        }

        /// <summary>
        /// After the base reset, sets red with alpha 100 and premultiplies it so the color channels
        /// are scaled by 100/255 for drawing.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            graphCore.color = Color.Red;
            graphCore.colorA = 100;
            graphCore.color = CommonGraphicRoutines.PreMultiplyAlpha(graphCore.color);
        }
    }

    public class SafeNode : Node
    {
        /// <summary>
        /// The node's own center is shifted by safeNodeOffset, while its SafeNodeTile receives the
        /// unshifted center along with screenPositionOC, the token offset and the corner index.
        /// </summary>
        public SafeNode(Board ParentBoard, Vector2 boardPosition, Vector2 screenPositionC, Vector2 screenPositionOC, Vector2 tokenOffsetVector, Vector2 safeNodeOffset, Color color, int cornerIndex, short nodeIndexX, short nodeIndexY)
            : base(ParentBoard, boardPosition, screenPositionC + safeNodeOffset, color, nodeIndexX, nodeIndexY)
        {
            color = Color.Blue;
            safe = true;
            safeNodeTile = new SafeNodeTile(this, screenPositionOC, screenPositionC, tokenOffsetVector, cornerIndex);
        }

        public override void Initialize()
        {
            base.Initialize();
            graphCore.color = Microsoft.Xna.Framework.Color.Blue;
        }

        /// <summary>
        /// Only the neighbour across the first edge is considered; the move happens when the angle
        /// between direction and the vector toward that neighbour is under 60 degrees. E.g.
        /// neighbour at (+1,+1) with direction (1,0) gives 45 degrees, so the neighbour's position
        /// is returned, while direction (0,-1) gives 135 degrees and the node's own position is
        /// returned.
        /// </summary>
        public override Vector2 getNextNodePosition(Vector2 direction)
        {
            Node adjacentNode = edges[0].getOtherNode(this);

            Vector2 adjacentToThisVector = adjacentNode.boardPosition - boardPosition;

            float dotProduct = Vector2.Dot(Vector2.Normalize(adjacentToThisVector), Vector2.Normalize(direction));

            double angle = System.Math.Acos(dotProduct);

            angle = MathHelper.ToDegrees((float)angle);

            if (angle < 60)
            {
                return adjacentNode.boardPosition;
            }
            return boardPosition;
        }

        public override bool isSafe()
        {
            return true;
        }

    }
}
