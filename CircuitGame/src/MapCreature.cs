/*
 * Places a player avatar on an area map, takes a queue of step directions, walks it from node to
 * node along enabled edges, and draws it through an attached Tom or through five shared static
 * texture layers. The moveUp, moveDown, moveLeft and moveRight calls push a direction through
 * move; each Update first calls processMoveQueue, which takes one direction, resolves the
 * neighbouring node, leaves the current node and sets moving. Update then eases the ring offset
 * back to the centre, moves the position toward the target, and on arrival registers at the new
 * node and clears moving, which raises MoveCompleted. Node membership is kept by arriveAtNode and
 * leaveNode, and each of them asks the node to reshuffle its avatars. When no Tom is attached,
 * LoadGraphicsContent must run before Draw so that the static textures exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;

namespace CircuitGame
{
    public class MapCreature
    {
        /////////////////
        #region STATICS
        /////////////////

        private const int MAX_DEST_SIZE = 3;

        /// <summary>
        /// Returns a new list on each call, holding the same five asset paths that
        /// LoadGraphicsContent fetches.
        /// </summary>
        public static List<string> GetAssetNameList()
        {
            return new List<string>()
            {
                "characters/Tom/TomBodyLayer",
                "characters/Tom/TomColorLayer",
                "characters/Tom/TomShadowLayer",
                "characters/Tom/TomEmotionColoredLayerNeutral",
                "characters/Tom/TomEmotionLayerNeutral"
            };
        }

        /// <summary>
        /// The textures are static and shared by every instance, so the null check on the body
        /// layer makes repeated calls do nothing once the first call has filled them.
        /// </summary>
        public static void LoadGraphicsContent(ContentManager content)
        {
            if (segmentStaticBodyLayerTexture == null)
            {
                segmentStaticBodyLayerTexture = BackgroundAssetLoader.GetTexture("characters/Tom/TomBodyLayer");
                segmentStaticColorLayerTexture = BackgroundAssetLoader.GetTexture("characters/Tom/TomColorLayer");
                segmentStaticShadowLayerTexture = BackgroundAssetLoader.GetTexture("characters/Tom/TomShadowLayer");
                segmentStaticEmotionColorLayerTexture = BackgroundAssetLoader.GetTexture("characters/Tom/TomEmotionColoredLayerNeutral");
                segmentStaticEmotionLayerTexture = BackgroundAssetLoader.GetTexture("characters/Tom/TomEmotionLayerNeutral");
                // The centre of the body texture, found by integer division, is used as the origin
                // for all five layers; for example, a 64x48 body gives (32,24), so sprites are
                // drawn centred on screenPosition.
                textureOrigin = new Vector2(segmentStaticBodyLayerTexture.Width / 2, segmentStaticBodyLayerTexture.Height / 2);
            }
        }

        /// <summary>
        /// These five textures are used only by the Draw fallback path, which runs when no Tom is
        /// attached.
        /// </summary>
        private static Texture2D segmentStaticBodyLayerTexture;
        private static Texture2D segmentStaticColorLayerTexture;
        private static Texture2D segmentStaticShadowLayerTexture;
        private static Texture2D segmentStaticEmotionLayerTexture;
        private static Texture2D segmentStaticEmotionColorLayerTexture;
        private static Vector2 textureOrigin;

        #endregion

        //////////////////
        #region FIELD
        //////////////////

        ///////////////
        // Primitives

        public event EventHandler MoveCompleted;

        public Color color = Color.Orange;
        public Color colorSecondary = Color.Red;

        // This is the queue onto which players descions are pushed. This queue is needed
        // to stack 3 descisions so that there is a almost instantaneous response to
        // player input. Note that this feature only works is an execution has finished
        // startng when the queue was still 1.
        private Queue<Vector2> destinationQueue = new Queue<Vector2>(MAX_DEST_SIZE);

        public MapNode currentMapNode;

        private MapNode nextMapNode;

        private Vector2 _screenPosition = Vector2.Zero;
        /// <summary>
        /// The distance between the unadjusted centre positions of the current and next node;
        /// Update divides the per-frame progress by it, so longer edges take proportionally longer
        /// to cross.
        /// </summary>
        private float nodeDistance;
        private Vector2 position;
        private Vector2 goalOffsetPosition;
        private Vector2 startOffsetPosition;
        /// <summary>
        /// The number of seconds for the linear slide from startOffsetPosition to
        /// goalOffsetPosition while shuffling.
        /// </summary>
        private float shuffleTime = .16f;
        /// <summary>
        /// A scaled time budget for one edge: a move lasts about moveTime * nodeDistance / speed
        /// seconds, so 0.2 * 100 / 100 gives 0.2 s, and a 200-unit edge gives 0.4 s.
        /// </summary>
        private float moveTime = .2f;

        public string playerName = String.Empty;

        // calculated when the execution is excepted
        private Vector2 moveStartScreenPosition;
        /// <summary>
        /// The vector from moveStartScreenPosition to the screen-safe position of the target node;
        /// Update places the avatar at start + t * this vector.
        /// </summary>
        private Vector2 moveDistanceTotal;

        private AreaMapData areaMapData;

        public bool shuffling = false;
        private float moveDelayInitial;
        private float moveDelay;

        float shuffleTimeCounter = 0;

        // set to true when and movement queue execution is executing on the current map creature
        private bool _moving = false;

        public byte playerIndex;

        public float speed = 100f;

        // This scalar is used to control the percentage of movement that the graphics will undertake.
        private float moveTimeCounter;
        public Tom worm;
        Vector2 facingDirection = Vector2.Zero;

        /// <summary>
        /// Reads and writes go to the attached Tom when one is present, and to the private backing
        /// field otherwise, so both drawing paths see the same position.
        /// </summary>
        public Vector2 screenPosition
        {
            get
            {
                if(worm != null)
                {
                    return worm.ScreenPosition;
                }
                return _screenPosition;
            }
            set
            {
                if (worm != null)
                {
                    worm.ScreenPosition = value;
                }
                else
                {
                    _screenPosition = value;
                }
            }
        }

        public bool moving 
        {
            get { return _moving; }
            private set 
            { 
                // The event is raised only on a true-to-false change, which marks the end of a
                // move; setting false while already false raises nothing, and the event arguments
                // are passed as null.
                bool raiseEvent = _moving != value && !value;
                _moving = value;
                if (raiseEvent && MoveCompleted != null)
                {
                    MoveCompleted(this, null);
                }
            }
        }

        #endregion

        //////////////////////////////
        #region CONSTRUCTION
        //////////////////////////////
        public MapCreature(AreaMapData map, Vector2 mapStartPosition, Color color, byte playerIndex, string playerName, ref Tom mapWorm)
        {
            this.playerIndex = playerIndex;
            this.color = color;
            this.position = mapStartPosition;
            areaMapData = map;
            this.worm = mapWorm;
            this.playerName = playerName;

            // The creature registers with its starting node before the screen position is set, so
            // the node's occupant count and avatar list include it from the start.
            arriveAtMapNode(areaMapData.getNode(mapStartPosition, Area.WorldMap));
            this.nextMapNode = this.currentMapNode;
            nodeDistance = 100.0f;
            screenPosition = ScreenSafe.MakeScreenSafe(currentMapNode.screenPositionC);
            moveDelay = moveDelayInitial;
            goalOffsetPosition = Vector2.Zero;
            // This line dereferences mapWorm without a check, so the constructor needs a non-null
            // Tom.
            worm.currentOffsetPosition = Vector2.Zero;
            speed = 100f;
        }

        #endregion

        //////////////////////////////
        #region UTILITY
        //////////////////////////////
        private void leaveNode()
        {
            // Decrements the node's occupant count, removes this creature from the node's avatar
            // list, and reshuffles the avatars that remain so they can spread over the freed slot.
            if (currentMapNode != null)
                currentMapNode.removeOccupantCount();
            if (currentMapNode.listOfAvatars.Contains(this))
                currentMapNode.listOfAvatars.Remove(this);
            currentMapNode.ShuffleAvatars();
        }
        /// <summary>
        /// Guarded by Contains, so arriving twice at the same node adds this creature to the list
        /// only once, while the occupant count is still incremented each time.
        /// </summary>
        private void arriveAtNode(MapNode comp)
        {
            currentMapNode = comp;
            currentMapNode.addOccupantCount();
            if (!currentMapNode.listOfAvatars.Contains(this))
                currentMapNode.listOfAvatars.Add(this);
            currentMapNode.ShuffleAvatars();
        }

        public bool isMoving()
        {
            return (moving);
        }

        public bool isSpawning()
        {
            return worm.isShowingRespawnAnimation;
        }

        // this routine is called every update cycle to see if the person is
        // travelling between nodes. It examines the current move queue to determine
        // if there are any outstanding move commands to execute if so, a move command
        // is executed
        public bool processMoveQueue()
        {
            // A new move starts only when the previous one has finished, so at most one queued
            // direction is used per completed edge.
            if (!this.moving)
            {
                if (destinationQueue.Count > 0)
                {
                    // The direction is removed before it is checked, so a direction with no
                    // neighbour or with a disabled edge is dropped rather than retried.
                    Vector2 destination = destinationQueue.Dequeue();

                    nextMapNode = currentMapNode.getNextNode(destination);
                    if (nextMapNode == null || !areaMapData.getEdge(currentMapNode, nextMapNode).enabled)
                    {
                        worm.SetMovementTexture(Direction.None);
                        return false;
                    }

                    // nodeDistance uses the raw node centres, while moveDistanceTotal uses the
                    // screen-safe positions; timing follows the first and the drawn path follows
                    // the second.
                    nodeDistance = Vector2.Distance(currentMapNode.screenPositionC, this.nextMapNode.screenPositionC);

                    this.moveStartScreenPosition = screenPosition;
                    this.moveDistanceTotal = ScreenSafe.MakeScreenSafe(this.nextMapNode.screenPositionC) - this.moveStartScreenPosition;
                    // A horizontal distance of zero counts as facing left, since only a positive X
                    // gives 1; for example, a move from (100,200) to (160,200) gives (60,0) and X
                    // = 1.
                    if (moveDistanceTotal.X > 0)
                    {
                        facingDirection.X = 1;
                    }
                    else
                    {
                        facingDirection.X = -1;
                    }

                    // Y is inverted relative to screen space: a downward move (positive screen Y)
                    // gives -1, and an upward or level move gives 1.
                    if (moveDistanceTotal.Y > 0)
                    {
                        facingDirection.Y = -1;
                    }
                    else
                    {
                        facingDirection.Y = 1;
                    }

                    if (worm != null)
                    {
                        worm.SetFacingDirectionFromSafeNode(moveDistanceTotal);
                    }
                        

                    // The creature leaves its node before moving is set, so during transit
                    // currentMapNode still points at the old node but the creature is no longer in
                    // that node's avatar list.
                    leaveMapNode();
                    moving = true;
                    return true;
                }
            }
            return false;
        }
        #endregion

        //////////////////////////////
        #region MOVEMENT
        //////////////////////////////
        public bool move(Vector2 addVec)
        {
            // Because the test is <=, a direction is accepted while three or fewer are waiting, so
            // the queue can hold up to four directions.
            if (destinationQueue.Count <= MAX_DEST_SIZE)
            {
                destinationQueue.Enqueue(addVec);
                return true;
            }
            return false;
        }

        /// <summary>
        /// This routine is called when a server says that this creature should instantly be moved to a new node
        /// on the map.
        /// </summary>
        /// <param name="destinationNode"></param>
        public void MoveToNodeInstant(MapNode destinationNode)
        {
            // A null node is ignored. Any directions still queued stay in place and are processed
            // on later updates.
            if (destinationNode != null)
            {
                this.nextMapNode = destinationNode;

                // A creature in transit has already left its node in processMoveQueue, so it
                // leaves here only when idle, which keeps the occupant count from dropping twice.
                if (!moving) leaveMapNode();

                // If a move was in progress, this true-to-false change raises MoveCompleted, even
                // though the creature jumps instead of finishing the walk.
                moving = false;
                moveTimeCounter = 0.0f;
                moveDelay = moveDelayInitial;

                arriveAtMapNode(nextMapNode);

                screenPosition = ScreenSafe.MakeScreenSafe(nextMapNode.screenPositionC);
            }
        }

        /// <summary>
        /// Each direction method sets the Tom's movement texture to that direction when the step is
        /// queued, or to Direction.None when the queue refuses it; these methods need a non-null
        /// worm.
        /// </summary>
        public bool moveUp()
        {
            if (this.move(DirectionVector.Up))
            {
                worm.SetMovementTexture(Direction.Up);
                return true;
            }
            worm.SetMovementTexture(Direction.None);
            return false;
        }
        public bool moveDown()
        {
            if (this.move(DirectionVector.Down))
            {
                worm.SetMovementTexture(Direction.Down);
                return true;
            }
            worm.SetMovementTexture(Direction.None);
            return false;
        }
        public bool moveRight()
        {
            if (this.move(DirectionVector.Right))
            {
                worm.SetMovementTexture(Direction.Right);
                return true;
            }
            worm.SetMovementTexture(Direction.None);
            return false;
        }
        public bool moveLeft()
        {
            if (this.move(DirectionVector.Left))
            {
                worm.SetMovementTexture(Direction.Left);
                return true;
            }
            worm.SetMovementTexture(Direction.None);
            return false;
        }

        private void leaveMapNode()
        {
                leaveNode();
        }

        private void arriveAtMapNode(MapNode node)
        {
                arriveAtNode(node);
        }

        public void SetOffsetPosition(byte pos, byte total)
        {
            // The slide starts from the current offset, so calling this again while a shuffle is
            // running continues smoothly from wherever the avatar is now.
            startOffsetPosition = worm.currentOffsetPosition;
            if (total == 1)
            {
                goalOffsetPosition = Vector2.Zero;
                moveDelay = moveDelayInitial / 2f;
            }
            else
            {
                // The avatars are spaced evenly on a circle of radius 30 around the node centre;
                // with total 4, pos 0 gives (30,0) and pos 1 gives an angle of π/2, which gives
                // (0,30).
                float angle = ((float)pos / total) * MathHelper.TwoPi;
                goalOffsetPosition = Vector2.Zero;
                goalOffsetPosition.X = 30f * (float)Math.Cos(angle);
                goalOffsetPosition.Y = 30f * (float)Math.Sin(angle);
            }
        }
        #endregion

        //////////////////////////////
        #region DRAWING_AND_UPDATING
        //////////////////////////////
        /// <summary>
        /// Allows the game component to update itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public void Update(GameTime gameTime)
        {
            // see if there are any outstanding moves to process
            processMoveQueue();

            // Shuffling takes priority over moving, so the walk along an edge pauses until the
            // offset slide finishes.
            if (shuffling)
            {

                shuffleTimeCounter += (float)gameTime.ElapsedGameTime.TotalSeconds;
                float t = shuffleTimeCounter / shuffleTime;
                if (t >= 1.0f)
                {
                    worm.currentOffsetPosition = goalOffsetPosition;
                    shuffling = false;
                    shuffleTimeCounter = 0.0f;
                }
                else
                {
                    worm.currentOffsetPosition = startOffsetPosition + (t * (goalOffsetPosition - startOffsetPosition));
                }
            }
            else if (moving)
            {
                // Before the walk begins, the ring offset is scaled down toward zero as moveDelay
                // counts down; at half of moveDelayInitial the offset is half of
                // goalOffsetPosition.
                if (moveDelay > 0.0f)
                {
                    moveDelay -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (moveDelay < 0.0f)
                    {
                        moveDelay = 0.0f;
                        worm.currentOffsetPosition = Vector2.Zero;
                    }
                    else
                    {
                        worm.currentOffsetPosition = (moveDelay / moveDelayInitial) * goalOffsetPosition;
                    }
                }
                else
                {
                    // update the time counter
                    moveTimeCounter += (float)gameTime.ElapsedGameTime.TotalSeconds * this.speed / nodeDistance;

                    // t can pass 1 on the last frame; for example, if moveTimeCounter goes from
                    // 0.19 to 0.21 then t is 1.05, which takes the arrival branch.
                    float t = moveTimeCounter / moveTime;
                    if (t >= 1.0f)
                    {
                        // Snapping to the exact safe target removes any overshoot from the final
                        // frame, and the position is set before arriveAtMapNode so the node's
                        // shuffle starts from the final spot.
                        screenPosition = ScreenSafe.MakeScreenSafe(this.nextMapNode.screenPositionC);

                        moveTimeCounter = 0.0f;
                        arriveAtMapNode(nextMapNode);
                        moving = false;
                        moveDelay = moveDelayInitial;
                        worm.SetMovementTexture(Direction.None);
                    }
                    else
                    {
                        // A linear interpolation; at t = 0.5 the avatar is halfway along
                        // moveDistanceTotal.
                        screenPosition = this.moveStartScreenPosition + t * this.moveDistanceTotal;
                    }
                }
            }
            else
            {
                // The Tom's own update runs only when the creature is neither shuffling nor
                // walking.
                if (worm != null)
                {
                    worm.Update(gameTime);
                }
            }
        }

        /// <summary>
        /// Allows the game component to draw itself on a sprite batch.
        /// </summary>
        /// <param name="spriteBatch">A SpriteBatch where the rendered graphic should be added to.</param>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            // An attached Tom draws itself with an identity transform; the static layers below are
            // used only when no Tom is present.
            if (worm != null)
            {
                worm.Draw(spriteBatch, gameTime, Matrix.Identity);
            }
            else
            {
                SpriteEffects effect = SpriteEffects.None;
                // Only a rightward facing (X == 1) flips the sprites, so left-facing and newly
                // created creatures are drawn unflipped.
                if (facingDirection.X == 1)
                {
                    effect = SpriteEffects.FlipHorizontally;
                }

                // The five layers go in this order: body, body tinted by color, shadow, emotion
                // tinted by color, and emotion. Every layer uses depth 0, so when the batch draws
                // in call order, each later layer paints over the earlier ones.
                spriteBatch.Draw(
                    segmentStaticBodyLayerTexture,
                    this.screenPosition,
                    null,
                    Color.White,
                    0,
                    textureOrigin,
                    GlobalSettings.boardScale,
                    effect,
                    0);

                spriteBatch.Draw(
                    segmentStaticColorLayerTexture,
                    this.screenPosition,
                    null,
                    color,
                    0,
                    textureOrigin,
                    GlobalSettings.boardScale,
                    effect,
                    0);

                spriteBatch.Draw(
                    segmentStaticShadowLayerTexture,
                    this.screenPosition,
                    null,
                    Color.White,
                    0,
                    textureOrigin,
                    GlobalSettings.boardScale,
                    effect,
                    0);

                spriteBatch.Draw(
                    segmentStaticEmotionColorLayerTexture,
                    this.screenPosition,
                    null,
                    color,
                    0,
                    textureOrigin,
                    GlobalSettings.boardScale,
                    effect,
                    0);

                spriteBatch.Draw(
                    segmentStaticEmotionLayerTexture,
                    this.screenPosition,
                    null,
                    Color.White,
                    0,
                    textureOrigin,
                    GlobalSettings.boardScale,
                    effect,
                    0);
            }
        }

        #endregion
    }
}
