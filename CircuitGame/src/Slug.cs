/*
 * Drives an enemy creature that wanders the board graph by itself: a countdown in Update triggers
 * moveAttempt, which picks a random adjacent graph component that is unoccupied, not safe and not
 * among the two most recent positions, and moveForReal commits it and staggers each segment's
 * screen update. arrivedAtPosition restarts the countdown, using the node wait or the edge wait
 * depending on where the slug now is. In networked play NetworkUpdate replaces the countdown and
 * applies whatever component has been placed in graphComp. After respawn disables the slug, Update
 * fires the respawn animation once the delay runs out, while NetworkUpdate re-enables the slug
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace CircuitGame
{
    public class Slug : Creature
    {
        public static int Length = 3;
        public static Color[] playerColors = new Color[] { Color.Orange, Color.Magenta, Color.Green, Color.Blue };
        /// <summary>
        /// Shared by all slugs; the Texture setter recomputes it from the texture's half size.
        /// </summary>
        private static Vector2 origin = Vector2.Zero;
        /// <summary>
        /// One generator shared by every slug, used both for the wait variance and for choosing
        /// moves.
        /// </summary>
        private static Random rand = new Random();


        /// <summary>
        /// Base waits in seconds, because Update subtracts elapsed seconds; the constructor adds
        /// the same random variance to both, and nodeWaitTime starts at 0, so on a node the wait is
        /// the variance alone.
        /// </summary>
        private float edgeWaitTime = 4;
        private float nodeWaitTime;
        private float waitVariance = 0.5f;
        /// <summary>
        /// Counts down in Update; when it drops below zero a move is attempted.
        /// </summary>
        private float waitTimeCounter;
        /// <summary>
        /// Target of the latest move, set by moveAttempt or filled from network data and consumed
        /// by moveAttemptFromNetworkData.
        /// </summary>
        public GraphComponent graphComp;
        public bool nextGraphCompFound = false;
        /// <summary>
        /// Index of the chosen entry in the filtered candidate list, or -1 when nothing could be
        /// chosen.
        /// </summary>
        public sbyte nextGraphCompIndex;

        private static Texture2D texture;
        protected static Texture2D Texture
        {
            get { return texture; }
            set
            {
                texture = value;
                // Integer division, so a texture 21 wide and 22 high gives an origin of (10, 11).
                origin = new Vector2(texture.Width / 2, texture.Height / 2);
            }
        }
        private int moveAttempts = 0;

        // variables for updating position on the board
        private Vector2 screenPositionC = Vector2.Zero; //center of texture position on screen
        public Vector2 ScreenPositionTL //top left of texture position on screen
        {
            // Converts between the stored centre and the top-left corner using the shared
            // texture's half size, so Texture must be set before this is used.
            get { return new Vector2(screenPositionC.X - Slug.texture.Width / 2, screenPositionC.Y - Slug.texture.Height / 2); }
            set { screenPositionC = new Vector2(value.X + Slug.texture.Width / 2, value.Y + Slug.texture.Height / 2); }
        }
        private Vector2 screenPositionTL = Vector2.Zero;

        public Vector2 BoardPosition
        {
            // The slug's board position is that of its head segment, segments[0].
            get { return this.segments[0].boardPosition; }
            set
            {
                this.segments[0].boardPosition = new Vector2(value.X, value.Y);
            }
        }

        // constraining destinations for the legal move finding (e.g. this is set for bankGameData should the slug be in it and be making a finding legal moves)
        public List<Vector2> taggedPoints = new List<Vector2>();
        public List<Edge> taggedEdges = new List<Edge>();
        private List<Vector2> constrainedDestinations = new List<Vector2>();
        private List<PuzzleTile> selectedTiles = new List<PuzzleTile>();
        /// <summary>
        /// Holds at most the two most recent current graph components, capped in
        /// setCurrentGraphComponent, so a random move cannot step straight back.
        /// </summary>
        private Queue<GraphComponent> prevGraphComps = new Queue<GraphComponent>(); // tracking previous graph components does not pertain to these taggedpoints

        //node/edge info
        protected Node nextNode = null;
        protected Node prevNode = null;

        public Slug()
        {
            // Scales the 0.5 variance by a random fraction from 0 to 1; for example, if Next
            // returns 400 the variance is 0.2, giving a node wait of 0.2 and an edge wait of 4.2
            // seconds.
            waitVariance *= ((float)rand.Next(1001)) / 1000f;
            nodeWaitTime += waitVariance;
            edgeWaitTime += waitVariance;
            resetWaitTimeCounter();

            graphComp = null;
            nextGraphCompFound = false;


        }

        /// <summary>
        /// initialize the slug with the gameBoard and its first node.
        /// the slug is only set to a node currently as its current state of existence
        /// and not the destination state of existence (pending movement concepts).
        /// </summary>
        public override void InitializeForBoard(Board gameBoard, int length, Vector2 startPosition, Color color, int creatureNum)
        {
            base.InitializeForBoard(gameBoard, length, startPosition, color, creatureNum);
            // Sets the counter again now that the base initialisation has placed the slug on the
            // board.
            resetWaitTimeCounter();
            //calling this after the above is done ensures the graph components are set
            LoadRespawnAnimationFrames("characters/Enemy/Spawn", "Drone", 150, 22, 21, 22);
        }

        public override void Reset(bool sameInitialState)
        {
            base.Reset(sameInitialState); //this calls setInitialState
            // Clears the move history so a reset slug is not barred from its previous components.
            prevGraphComps.Clear();
        }

        protected override void setInitialState(bool SetAsMoving)
        {
            for (int i = 0; i < segments.Length; i++)
            {
                // Earlier segments get a larger value: with 3 segments, i = 0, 1 and 2 give 0.2,
                // 0.15 and 0.1.
                segments[i] = new SlugSegment(this, i, 0.05f + (0.15f * ((float)(segments.Length - i) / (float)(segments.Length))), startPosition);
                ((SlugSegment)segments[i]).Initialize();
                //initializes the segment's spot on the board based on current graph component
                //current graph component is still initial position until move is actually made
            }
        }

        public void setBoard(Board newBoard)
        {
            board = newBoard;
        }

        public static void LGC(Microsoft.Xna.Framework.Content.ContentManager content, GraphicsDevice graphics)
        {
            SlugSegment.LGC(content, graphics);
        }

        public bool isMoving()
        {
            bool result = false; // false is identity for || (or)
            // True if any segment is still moving; moveForReal refuses new moves until all have
            // stopped.
            foreach (Segment s in this.segments)
            {
                result = result || s.isMoving();
            }
            return result;
        }

        private GraphComponent getNextRandomGraphComponent()
        {
            List<GraphComponent> candidates = this.currentGraphComp.getAdjacentGraphComponents();

            //remove the enemy adjacent graph components that can't be moved to
            for (int i = candidates.Count - 1; i >= 0; i--)
            {
                // A candidate is dropped if it is occupied, safe, or one of the last two
                // positions.
                if (candidates[i].isOccupied()
                    || prevGraphComps.Contains(candidates[i])
                    || candidates[i].isSafe()
                    || (prevGraphComps.Count > 1 && !candidates[i].isOpen()))
                {
                    candidates.RemoveAt(i);
                }
            }

            if (candidates.Count == 0)
            {
                this.nextGraphCompIndex = -1;
                return null;
            }
            if (candidates.Count == 1)
            {
                this.nextGraphCompIndex = 0;
                return candidates[0];
            }

            // The modulo maps the random value into the range 0 to Count - 1; the cast to sbyte
            // assumes fewer than 128 candidates.
            int index = rand.Next() % candidates.Count;
            this.nextGraphCompIndex = (sbyte)index;
            return candidates[index];
        }

        public void moveAttempt()
        {
            this.graphComp = this.getNextRandomGraphComponent();
            if (this.graphComp != null)
            {
                this.nextGraphCompFound = true;
                this.moveForReal(this.graphComp);
                this.moveAttempts = 0;
            }
            else
            {
                // Failures accumulate until a move succeeds; from the sixth failure in a row
                // onward, each further failure clears the history so recently visited components
                // become candidates again.
                this.moveAttempts++;
                if (this.moveAttempts > 5)
                {
                    this.prevGraphComps.Clear();
                }
            }
        }

        public void moveAttemptFromNetworkData() 
        {
            // Acts on graphComp whatever its source and clears it afterwards; if the segments are
            // still moving, moveForReal ignores the request, but graphComp is cleared either way.
            if (this.graphComp != null)
            {
                this.moveForReal(this.graphComp);
                this.graphComp = null;
            }
        }


        /// <summary>
        /// this function moves the slug to the given graph component
        /// and updates the segments' screen positions
        /// </summary>
        public void moveForReal(GraphComponent goalGraphComp)
        {
            // Moves issued while any segment is still animating are dropped, not queued.
            if (!this.isMoving())
            {
                this.setCurrentGraphComponent(goalGraphComp);

                // Trailing segments get a larger value the further back they are: with 3 segments,
                // i = 2 gives about 0.233 and i = 1 about 0.117, and the head gets 0.
                for (int i = segments.Length - 1; i > 0; i--)
                {
                    float percentagePortion = (float)i / (float)segments.Length;
                    segments[i].updateScreenPosition(percentagePortion * 0.35f);
                }
                segments[0].updateScreenPosition(0f);
            }
        }

        protected override void setCurrentGraphComponent(GraphComponent comp)
        {
            base.setCurrentGraphComponent(comp);

            // Records the new component after the base class sets it and trims the queue to the
            // two newest.
            prevGraphComps.Enqueue(this.currentGraphComp);
            if (prevGraphComps.Count > 2)
            {
                prevGraphComps.Dequeue();
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (this.enabled)
            {
                if (this.segments != null)
                {
                    foreach (Segment s in this.segments)
                    {
                        if (s != null && s.texture != null)
                        {
                            s.Update(gameTime);
                        }
                    }

                    //decrement wait time
                    if (waitTimeCounter != 0)
                    {
                        waitTimeCounter -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (waitTimeCounter < 0)
                        {
                            this.moveAttempt();
                        }
                    }
                }
            }

            //Test to see if the Delay Respawn needs ot be dealt with....
            //--------------------------------------------------
            if (this.respawnDelay != 0)
            {
                if (this.respawnDelay > 0)
                {
                    this.respawnDelay -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                }
                if (this.respawnDelay < 0)
                {
                    this.respawnDelay = 0;
                    this.FireRespawnAnimation(false, .5f, 0);
                }
            }
            //--------------------------------------------------


            base.Update(gameTime);
        }

        /// <summary>
        /// Network counterpart of Update: it applies received moves instead of running the wait
        /// countdown, and it does not call base.Update.
        /// </summary>
        public void NetworkUpdate(GameTime gameTime)
        {
            if (this.enabled)
            {
                if (this.segments != null)
                {
                    foreach (Segment s in this.segments)
                    {
                        if (s != null && s.texture != null)
                        {
                            s.Update(gameTime);
                        }
                    }
                    moveAttemptFromNetworkData();
                }
            }

            //Test to see if the Delay Respawn needs ot be dealt with....
            //--------------------------------------------------
            if (this.respawnDelay != 0)
            {
                if (this.respawnDelay > 0)
                {
                    this.respawnDelay -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                }
                if (this.respawnDelay < 0)
                {
                    this.respawnDelay = 0;
                    this.enabled = true;
                }
            }
            //--------------------------------------------------
        }

        public virtual void Draw(SpriteBatch spriteBatch, GameTime gameTime, Matrix screenMatrix)
        {
            if (this.enabled)
            {
                if (this.segments != null)
                {
                    foreach (Segment s in this.segments)
                    {
                        // Segments are hidden during the respawn animation unless the creature is
                        // fading back in.
                        if ((this.enabled && !this.isShowingRespawnAnimation) || this.fadingCreatureBackIn)
                        {
                            if (s != null && s.texture != null)
                            {
                                s.Draw(spriteBatch, gameTime, screenMatrix);
                            }
                        }
                        if (this.isShowingRespawnAnimation)
                        {
                            // Passes the private screenPositionTL field, not the ScreenPositionTL
                            // property.
                            base.Draw(s, spriteBatch, gameTime, screenMatrix, SpriteEffects.None, this.screenPositionTL);
                        }
                    }
                }
            }
        }

        public void respawn(float delay)
        {
            // Reinitialises every segment while disabled; the delay then controls when the slug
            // comes back.
            this.enabled = false;
            foreach (Segment seg in this.segments)
            {
                seg.Initialize();
            }
            this.respawnDelay = delay;
        }

        public override void arrivedAtPosition(Vector2 newBoardPosition, Vector2 prevBoardPosition)
        {
            resetWaitTimeCounter();
        }

        public void resetWaitTimeCounter()
        {
            // Any current component that is not a Node gets the edge wait.
            if (this.currentGraphComp is Node)
            {
                waitTimeCounter = nodeWaitTime;
            }
            else
            {
                waitTimeCounter = edgeWaitTime;
            }
        }








        /// <summary>
        /// Collects only vertical edges into a new list, so taggedEdges itself is left unsorted.
        /// </summary>
        public List<Edge> getSortedVerticleTaggedEdges()
        {
            List<Edge> edgesToSort = new List<Edge>();
            foreach (Edge edge in taggedEdges)
            {
                if (edge.isVerticle())
                {
                    edgesToSort.Add(edge);
                }
            }

            return quicksort(edgesToSort);
        }

        private List<Edge> quicksort(List<Edge> edgesToSort)
        {
            if (edgesToSort.Count <= 1)
            {
                return edgesToSort;
            }

            List<Edge> edgesLeft = new List<Edge>();
            List<Edge> edgesRight = new List<Edge>();
            List<Edge> result = new List<Edge>();

            int edgeIndex = (edgesToSort.Count / 2);
            Edge pivotEdge = edgesToSort[edgeIndex];
            // The pivot is removed from the list passed in, so the recursion mutates its input
            // lists.
            edgesToSort.RemoveAt(edgeIndex);

            foreach (Edge edge in edgesToSort)
            {
                // Orders by the first node's Y, then X; for example, nodes at (2,5), (1,5) and
                // (0,3) choose (1,5) as the pivot and sort to (0,3), (1,5), (2,5), and ties go to
                // the right.
                if (edge.node1.boardPosition.Y < pivotEdge.node1.boardPosition.Y)
                {
                    edgesLeft.Add(edge);
                }
                else if (edge.node1.boardPosition.Y == pivotEdge.node1.boardPosition.Y && edge.node1.boardPosition.X < pivotEdge.node1.boardPosition.X)
                {
                    edgesLeft.Add(edge);
                }
                else
                {
                    edgesRight.Add(edge);
                }
            }

            result.AddRange(quicksort(edgesLeft));
            result.Add(pivotEdge);
            result.AddRange(quicksort(edgesRight));

            return result;
        }
    }
}
