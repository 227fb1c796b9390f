/*
 * Segment models one body piece of a creature: it eases its screen position toward a goal taken
 * from the board node under boardPosition, drives its eye offsets and emotion faces, counts down
 * its invincibility and trapped timers, and draws its texture layers. A move is armed by
 * updateScreenPosition, which records the start, goal and distance, and is then advanced by Update
 * each frame until arrival. On arrival segment 0 reports to the parent creature, and every segment
 * then calls ProcessPostMove. Emotion changes choose eye targets that CheckEyeStatus eases toward,
 * and UpdateEyePosition rebuilds the eye draw positions from screenPosition each time it is set.
 * WormSegment swaps in a separate grinding duration while its worm has tagged points.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace CircuitGame
{
    /// <summary>
    /// Holds per-segment state for movement, emotion and eye animation; subclasses may override
    /// getNormalizedDistTraveled and the updateScreenPosition overloads to change timing.
    /// </summary>
    public class Segment
    {
        /// <summary>
        /// Shared by every segment: each Texture assignment overwrites it with half the size of the
        /// newly set texture, so all segments draw around the center of whichever texture was set
        /// last. Example: a 64x48 texture gives (32, 24); integer division drops the half pixel of
        /// odd sizes, so a width of 65 also gives 32.
        /// </summary>
        public static Vector2 origin = Vector2.Zero;
        public static int NUM_SEGMENT_COLORS = 3;

        /// <summary>
        /// Glitch strength passed to the glitch effect while the worm is trapped; Draw recomputes
        /// it every frame as trappedTimeLeft divided by stickyDuration.
        /// </summary>
        public float glitchyness = 1.0f;

        /// <summary>
        /// Public backing field; writing it directly bypasses the setter and leaves the shared
        /// origin unchanged.
        /// </summary>
        public Texture2D texture;
        public Texture2D Texture
        {
            get
            {
                return this.texture;
            }
            set
            {
                this.texture = value;
                // Reads the size of the new texture, so assigning null throws here after the field
                // has already been set.
                origin = new Vector2((float)(texture.Width / 2), (float)(texture.Height / 2));
            }
        }
        /// <summary>
        /// Stays -1 until the constructor sets it; only segment 0 forwards arrival to the creature.
        /// </summary>
        public int segNum = -1;
        /// <summary>
        /// Seconds of trapped glitch remaining; trap sets it, and Update counts it down to a floor
        /// of 0 for board creatures.
        /// </summary>
        protected float trappedTimeLeft = 0.0f;
        /// <summary>
        /// Halved by trap, so a trap lasts 1 second with the default of 2.
        /// </summary>
        protected float trappedDurration = 2.0f;
        private Color trappedColor; //color to use for basic texture, outline is glitchified too.

        /// <summary>
        /// Cleared at the start of every Update and set true only while a timed move is less than
        /// half done.
        /// </summary>
        public bool inInitialGrindSection;
        protected Creature parentCreature;
        public float moveParameter;

        public Texture2D segmentBodyLayerTexture;
        public Texture2D segmentColorLayerTexture;
        public Texture2D segmentShadowLayerTexture;
        /// <summary>
        /// The emotion layers are swapped from the Tom static tables, indexed by the EmotionEnum
        /// value.
        /// </summary>
        public Texture2D segmentCurrentEmotionLayerTexture;
        public Texture2D segmentCurrentEmotionColorLayerTexture;
        public Texture2D segmentCurrentEmotionColorLayerTexture2;
        public Texture2D segmentCurrentEmotionColorLayerTexture3;

        /// <summary>
        /// Multiplied by the board's relativeScale for board creatures and then by 1.3 in the
        /// constructor, so a board at relativeScale 1 ends at 0.78.
        /// </summary>
        public float segmentScale = 0.6f;

        public Vector2 boardPosition;
        /// <summary>
        /// Passed together with boardPosition to the creature when segment 0 arrives.
        /// </summary>
        public Vector2 prevBoardPosition = Vector2.Zero;

        Vector2 _screenPosition = Vector2.Zero;
        /// <summary>
        /// Every set recomputes the eye draw positions, so moving the segment carries the eyes
        /// along with it.
        /// </summary>
        public Vector2 screenPosition
        {
            get { return _screenPosition; }
            set
            {
                _screenPosition = value;
                UpdateEyePosition();
            }
        }

        public Vector2 moveGoalScreenPosition;
        public Vector2 moveStartScreenPosition;
        /// <summary>
        /// Seconds for a full timed move at moveSpeedFactor 1; the constructor overwrites this
        /// default with its argument.
        /// </summary>
        public float moveTime = .35f;  //total time to move to destination, can be modifed
        /// <summary>
        /// Board cell the segment returns to on Initialize and RespawnInitialize.
        /// </summary>
        private Vector2 startPosition = Vector2.Zero;

        /// <summary>
        /// Seconds to wait after a move is armed before its progress starts counting.
        /// </summary>
        protected float moveDelay;
        protected float moveTimeCounter = 0.0f;
        protected bool moving;
        /// <summary>
        /// True for band moves, which advance by a decaying per-frame velocity instead of by
        /// elapsed time.
        /// </summary>
        protected bool moveTillEndOfBand;
        protected Vector2 moveDistanceTotal = Vector2.Zero;
        protected Vector2 moveDistanceCurrent = Vector2.Zero;
        /// <summary>
        /// Multiplier applied to the band velocity after each frame's step; a value below 1 makes
        /// the steps shrink.
        /// </summary>
        protected float moveBandFactor = 1.0f;
        protected Vector2 moveBandStartingVelocity = Vector2.Zero;
        public bool highlighted = false;
        public Color segmentColor = Color.White;

        public Vector2 centerPosition;
        public bool blended = true;        //does the segment fade in outwards when it appears.
        public float moveSpeedFactor = 1.0f;    //allow for speed scaling
        /// <summary>
        /// Cleared by Update after invincibleTime seconds have passed; IsBlended reports it.
        /// </summary>
        bool invincible = false;
        float invincibleTime = 2.0f;    //how long should we be invuln for
        float invicibleTimeCounter = 0.0f;
        public bool respawning = false;

        /// <summary>
        /// Hold time copied into moveDelayPostCounter whenever a move is armed; while that counter
        /// is positive, a finished move snaps to the goal but does not yet end.
        /// </summary>
        protected float moveDelayPost = 0.1f;
        protected float moveDelayPostCounter = 0.0f;
        /// <summary>
        /// Used instead of moveTime by WormSegment while its worm has tagged points; set only in
        /// Territory and Puzzle modes and otherwise left at 0.
        /// </summary>
        protected float moveTimeGrinding;
        /// <summary>
        /// Forces the next Update of a timed move to jump straight to the goal; cleared on arrival.
        /// </summary>
        protected bool moveInstantlyToDestination = false;

        EmotionEnum currentEmotion = EmotionEnum.Neutral;
        /// <summary>
        /// Seconds until a non-neutral emotion reverts to Neutral; counted down only for board
        /// creatures.
        /// </summary>
        double returnToNeutralTimer = 0.0;

        /// <summary>
        /// Mirrors the body layers; GetCenteredEye also moves the eye to the other side when this
        /// is FlipHorizontally.
        /// </summary>
        public SpriteEffects FacingSpriteEffect = SpriteEffects.None;

        private Vector2 eyePositionWhite = Vector2.Zero;
        private Vector2 eyePositionIris = Vector2.Zero;
        private Vector2 eyePositionPupil = Vector2.Zero;

        /// <summary>
        /// Look extremes in pixels; the pupil swings twice as far as the iris, so the two layers
        /// separate when looking aside.
        /// </summary>
        private Vector2 eyeIrisLookLeftMaxOffset = new Vector2(-2.0f, -2.0f);
        private Vector2 eyeIrisLookRightMaxOffset = new Vector2(2.0f, 2.0f);
        private Vector2 eyePupilLookLeftMaxOffset = new Vector2(-4.0f, -4.0f);
        private Vector2 eyePupilLookRightMaxOffset = new Vector2(4.0f, 4.0f);

        /// <summary>
        /// Live offsets added to the centered eye positions; updateScreenPosition resets them and
        /// points them toward the side of the move.
        /// </summary>
        private Vector2 eyeIrisCurrentLookOffset = Vector2.Zero;
        private Vector2 eyePupilCurrentLookOffset = Vector2.Zero;

        /// <summary>
        /// While true, CheckEyeStatus eases the pupil toward eyeDestinationOffest on every Update.
        /// </summary>
        private bool moveEyeToDestination = false;
        private Vector2 eyeDestinationOffest = Vector2.Zero;
        /// <summary>
        /// Range in seconds for the random pause between side-to-side glances.
        /// </summary>
        private double eyeDartMinDelay = 1.0;
        private double eyeDartMaxDelay = 2.0;
        private double timerEyeChange = 0.0;
        private EyeMovementTypeEnum currentEyeMovementType;

        public bool openToTrackingDrone = true;

        /// <summary>
        /// Reads GlobalSettings and the board through creature, so creature must be non-null and,
        /// for a board creature, its board must already hold a node at startPosition. Example: a
        /// moveTime of 0.4 in Territory becomes 0.3, and moveTimeGrinding becomes 0.3 times the
        /// Territory slowdown percent.
        /// </summary>
        public Segment(Creature creature, int segNum, float moveTime, Vector2 startPosition)
        {
            this.parentCreature = creature; // parent creature must be declared before called by either GlobalSettings.GameMode or creature.isBoardCreature
            this.segNum = segNum;
            this.moveTime = moveTime;
           if (GlobalSettings.gameMode == GameMode.Territory)
           {
               // Territory also uses the shortened time as the base for the grinding duration.
               this.moveTime = this.moveTime * 0.75f;
               moveTimeGrinding = this.moveTime * GlobalSettings.defaultGrindingSlowdownPercentTerritory;
           }
           else if (GlobalSettings.gameMode == GameMode.Puzzle)
           {
               moveTimeGrinding = this.moveTime * GlobalSettings.defaultGrindingSlowdownPercentPuzzle;
           }

            this.startPosition = startPosition;
            if (creature.IsBoardCreature)
            {
                this.segmentScale = segmentScale * creature.board.relativeScale;
                // Places the segment directly on its starting node so the first move starts there;
                // non-board creatures keep screenPosition at zero.
                this.screenPosition = parentCreature.board.getNode(startPosition).screenPositionC;
            }

            // Applied to every segment, board creature or not.
            this.segmentScale = this.segmentScale * 1.3f;
        }


        // boardCreature vs non-boardCreature version
        public virtual void Initialize()
        {
            this.Initialize(true);
        }
        /// <summary>
        /// Must run after segmentBodyLayerTexture is assigned, because the Texture setter reads its
        /// size. Resets position, colour and emotion to neutral and arms a move toward the start
        /// node, which only runs when SetAsMoving is true.
        /// </summary>
        public virtual void Initialize(bool SetAsMoving)
        {
            this.Texture = segmentBodyLayerTexture;
            
            this.segmentCurrentEmotionLayerTexture = Tom.tomStaticEmotionLayerTextures[(int)EmotionEnum.Neutral];
            this.segmentCurrentEmotionColorLayerTexture = Tom.tomStaticEmotionColorLayerTextures[(int)EmotionEnum.Neutral];
            this.segmentCurrentEmotionColorLayerTexture2 = Tom.tomStaticEmotionColorLayerTextures2[(int)EmotionEnum.Neutral];
            this.segmentCurrentEmotionColorLayerTexture3 = Tom.tomStaticEmotionColorLayerTextures3[(int)EmotionEnum.Neutral];

            this.segmentColor = parentCreature.color;
            this.boardPosition = this.startPosition;
            // centerPosition mirrors screenPosition; every place that moves the segment copies it
            // again.
            this.centerPosition.X = screenPosition.X;
            this.centerPosition.Y = screenPosition.Y;
            this.updateScreenPosition(SetAsMoving); //instantly snap since creature will be initialized off screen

            SetCurrentEmotion(EmotionEnum.Neutral);
        }

        /// <summary>
        /// Puts the segment back on its start cell after death: it arms a move there that completes
        /// on the next Update through moveInstantlyToDestination, shows the Angry face, and plays
        /// one of two death sounds unless on the main menu with emotion sounds turned off.
        /// respawning stays true until that arrival.
        /// </summary>
        public void RespawnInitialize()
        {
            this.respawning = true;
            this.segmentColor = parentCreature.color;
            this.boardPosition = this.startPosition;
            this.centerPosition.X = screenPosition.X;
            this.centerPosition.Y = screenPosition.Y;
            this.updateScreenPosition(true); //instantly snap since creature will be initialized off screen
            this.moveInstantlyToDestination = true; //instantly go to new position
            // Angry holds for 5 seconds before Update returns the segment to Neutral.
            SetCurrentEmotion(EmotionEnum.Angry);
            Random r= new Random();
            if (!GlobalSettings.onMainMenu || (GlobalSettings.onMainMenu && GlobalSettings.enableEmotionSoundsOnMainMenu))
            {
                SFXtracks sfx = SFXtracks.None;
                // Next(0, 2) yields 0 or 1, so one of the two cases is always chosen and None is
                // never played.
                int rand = r.Next(0, 2);
                switch (rand)
                {
                    case 0:
                        sfx = SFXtracks.JustDied2;
                        break;
                    case 1:
                        sfx = SFXtracks.JustDied3;
                        break;
                }
                GameAudio.PlaySFX(sfx);
            }
        }

        /// <summary>
        /// Sets only the texture and board cell; no move is armed and the emotion textures are left
        /// untouched.
        /// </summary>
        public void Initialize(Texture2D tex, Vector2 pos)
        {
            this.Texture = tex;
            this.boardPosition = pos;
        }

        public void Reset()
        {
        }

        public void animate()
        {
        }

        public static void LGC(ContentManager content, GraphicsDevice graphics)
        {

        }

        /// <summary>
        /// Fraction of the timed move done, 0 at the start and 1 at arrival. Example: moveTime 0.35
        /// with a counter of 0.175 gives 0.5. It can exceed 1 on the last frame, which Update
        /// treats as arrival.
        /// </summary>
        public virtual float getNormalizedDistTraveled()
        {
            return moveTimeCounter / this.moveTime;
        }

        // Updates the segment's movement and normal state
        public void Update(GameTime gameTime)
        {
            // Eyes are eased and repositioned before movement, so the draw positions follow this
            // frame's offsets; UpdateEyePosition runs again whenever screenPosition is set below.
            CheckEyeStatus();
            UpdateEyePosition();

            inInitialGrindSection = false;
            //Handle Movement
            if (moving)
            {
                // The delay is spent first; the frame that takes it to or below zero does not
                // advance the move, and any overshoot is not carried into moveTimeCounter.
                if (moveDelay > 0)
                {
                    moveDelay -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                }
                else
                {
                    if (moveTillEndOfBand == false)
                    {
                        // The speed factor scales elapsed time, so a factor of 2 halves the move's
                        // duration.
                        moveTimeCounter += ((float)gameTime.ElapsedGameTime.TotalSeconds) * moveSpeedFactor;
                        float normalDistTraveled = getNormalizedDistTraveled();
                        // moveInstantlyToDestination skips the easing entirely, as on respawn.
                        if (normalDistTraveled >= 1.0f || moveInstantlyToDestination)
                        {
                            screenPosition = moveGoalScreenPosition;
                            centerPosition.X = screenPosition.X;
                            centerPosition.Y = screenPosition.Y;
                            // While the post-move hold counter is positive the segment sits on the
                            // goal but stays moving; the move ends on a later frame, once the
                            // counter is no longer positive.
                            if (moveDelayPostCounter > 0)
                            {
                                moveDelayPostCounter = -((float)gameTime.ElapsedGameTime.TotalSeconds);
                            }
                            else
                            {
                                moving = false;
                                moveTimeCounter = 0.0f;
                                // arrivedAtPosition runs before ProcessPostMove, so the creature
                                // learns of segment 0's arrival before its post-move processing.
                                arrivedAtPosition();
                                this.moveInstantlyToDestination = false; //turn off instant move flag
                                parentCreature.ProcessPostMove();
                            }
                            this.respawning = false; //stop respawning on arrival in destination
                        }
                        else
                        {
                            // Linear interpolation: halfway through a 100-pixel move places the
                            // segment 50 pixels past the start.
                            screenPosition = moveStartScreenPosition + normalDistTraveled * moveDistanceTotal;
                            centerPosition.X = screenPosition.X;
                            centerPosition.Y = screenPosition.Y;
                            // The first half of a timed move counts as the grind section; because
                            // Update cleared the flag above, it holds only during that half.
                            if (normalDistTraveled < 0.5f)
                            {
                                inInitialGrindSection = true;
                            }
                        }
                    }
                    else
                    {
                        // Band moves end within 10 pixels of the goal, or once the velocity has
                        // decayed to 0.01 or less on both axes. Example: a starting velocity of 10
                        // with factor 0.5 gives steps of 10, 5, 2.5 and so on, so the segment
                        // drifts about 20 pixels in total unless it comes near the goal first.
                        float distanceLeft = Vector2.Distance(screenPosition, moveGoalScreenPosition);
                        if (distanceLeft > 10.0f && (Math.Abs(moveBandStartingVelocity.X) > 0.01f || Math.Abs(moveBandStartingVelocity.Y) > 0.01f))
                        {
                            screenPosition += moveBandStartingVelocity;
                            centerPosition.X = screenPosition.X;
                            centerPosition.Y = screenPosition.Y;
                            // Decay is applied after the step, so the first frame moves by the
                            // full starting velocity.
                            moveBandStartingVelocity *= moveBandFactor;
                        }
                        else
                        {
                            moving = false;
                            moveTimeCounter = 0.0f;
                            arrivedAtPosition();
                            this.moveInstantlyToDestination = false; //turn off instant move flag
                            parentCreature.ProcessPostMove();
                        }
                    }
                }
            }
            else
            {
                // While idle with no eye motion in progress, a countdown triggers the next
                // side-to-side glance.
                if (!moveEyeToDestination)
                {
                    timerEyeChange -= gameTime.ElapsedGameTime.TotalSeconds;
                    if (timerEyeChange <= 0.0)
                    {
                        // Angry and Scared keep the eyes on their target, so no glance starts
                        // while either is shown.
                        if (currentEmotion != EmotionEnum.Angry && currentEmotion != EmotionEnum.Scared)
                        {
                            SetCurrentEyeMovement(EyeMovementTypeEnum.SideToSide, Vector2.Zero);
                        }
                    }
                }
            }

            // Invincibility, the emotion timeout, flashing colours and the trap countdown apply
            // only to board creatures.
            if (parentCreature.IsBoardCreature)
            {
                //manage invincibility
                if (invincible == true)
                {
                    invicibleTimeCounter += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    if (invicibleTimeCounter >= invincibleTime)
                    {
                        invincible = false;
                        invicibleTimeCounter = 0.0f;
                    }
                }

                //handle emotions
                if (currentEmotion != EmotionEnum.Neutral)
                {
                    // The revert happens on the first frame after the timer reaches zero or below,
                    // and SetCurrentEmotion(Neutral) then zeroes the timer.
                    if (returnToNeutralTimer > 0)
                    {
                        returnToNeutralTimer -= gameTime.ElapsedGameTime.TotalSeconds;
                    }
                    else
                    {
                        SetCurrentEmotion(EmotionEnum.Neutral);
                    }
                }

                // In Puzzle mode an energy bar below 100 makes the segment alternate between red
                // and the creature colour each whole second of total game time, firing the
                // creature's flash event on red seconds. Example: at 7.4 s the Seconds value is 7,
                // which is odd, so the segment is red.
                if (GlobalSettings.gameMode == GameMode.Puzzle)
                {
                    // overheat glitch
                    if (parentCreature.board.CurrentEnergyBarAmount < 100f)
                    {
                        TimeSpan tempGameTime = gameTime.TotalGameTime;
                        if (tempGameTime.Seconds % 2 == 1)
                        {
                            this.segmentColor = Color.Red;
                            parentCreature.FireOffFlashEvent();
                        }
                        else
                        {
                            this.segmentColor = parentCreature.color;
                            parentCreature.flashEventFired = false;
                        }

                    }
                    else
                    {
                        this.segmentColor = parentCreature.color;
                        parentCreature.flashEventFired = false;
                    }
                }
                else if (GlobalSettings.gameMode == GameMode.Territory && parentCreature.board.wormGame is EliminationRoomGame)
                {
                    // Elimination rooms flash red in the same way during hurry-up, but without the
                    // flash event; in other modes segmentColor keeps whatever was set elsewhere,
                    // such as by Highlight.
                    if (((EliminationRoomGame)parentCreature.board.wormGame).hurryUp == true)
                    {
                        TimeSpan tempGameTime = gameTime.TotalGameTime;
                        if (tempGameTime.Seconds % 2 == 1)
                        {
                            this.segmentColor = Color.Red;
                        }
                        else
                        {
                            this.segmentColor = parentCreature.color;
                        }
                    }
                    else
                    {
                        this.segmentColor = parentCreature.color;
                    }
                }

                // Clamped at zero so the glitch strength computed in Draw never goes negative.
                trappedTimeLeft -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (trappedTimeLeft <= 0)
                {
                    trappedTimeLeft = 0.0f;
                }
            }
        }

        /// <summary>
        /// Only the lead segment reports, so the creature hears once per move rather than once per
        /// segment.
        /// </summary>
        public void arrivedAtPosition()
        {
            if (segNum == 0)
            {
                parentCreature.arrivedAtPosition(boardPosition, prevBoardPosition);
            }
        }

        public bool isMoving()
        {
            return this.moving;
        }

        /// <summary>
        /// Arms the move and then sets the counter to the full duration, so for a plain segment
        /// with no delay the next Update sees a ratio of at least 1 and snaps to the goal.
        /// </summary>
        public void updateScreenPositionInstant()
        {
            this.updateScreenPosition(0.0f, true);
            this.moveTimeCounter = this.moveTime;
        }
        public void updateScreenPosition(bool SetAsMoving)
        {
            this.updateScreenPosition(0.0f, SetAsMoving);
        }
        public virtual void updateScreenPosition(float delay)
        {
            this.updateScreenPosition(delay, true);
        }
        public virtual void updateScreenPosition(float delay, bool SetAsMoving)
        {
            updateScreenPosition(delay, SetAsMoving, 1.0f, 1.0f, Vector2.Zero, Vector2.Zero);
        }
        /// <summary>
        /// Core of all the overloads. Records the start, takes the goal from the board node under
        /// boardPosition for board creatures (others keep whatever goal the caller assigned
        /// beforehand), clamps it with ScreenSafe and stores the distance as goal minus current
        /// position. addVec only selects the look and band direction; a non-zero MoveFactorVector
        /// turns the move into a band move whose goal is the scaled distance from here.
        /// </summary>
        public virtual void updateScreenPosition(float delay, bool SetAsMoving, float MoveSpeedFactor, float MoveBandFactor, Vector2 addVec, Vector2 MoveFactorVector)
        {
            moveSpeedFactor = MoveSpeedFactor;
            moveDelay = delay;
            moveStartScreenPosition = screenPosition;
            if (parentCreature.IsBoardCreature)
            {
                moveGoalScreenPosition = parentCreature.board.getNode(boardPosition).screenPositionC;
            }

            // The goal is offset into the safe box before the travel distance is taken from it.
            moveGoalScreenPosition = ScreenSafe.MakeScreenSafe(moveGoalScreenPosition);

            moveBandFactor = MoveBandFactor;
            moving = SetAsMoving;
            moveDistanceTotal = moveGoalScreenPosition - screenPosition;
            moveTimeCounter = 0.0f;
            // Every armed move starts with the full post-move hold.
            moveDelayPostCounter = moveDelayPost;

            eyeIrisCurrentLookOffset = Vector2.Zero;
            eyePupilCurrentLookOffset = Vector2.Zero;
            // The eyes snap to the side of the move at once; an addVec.X of zero counts as right.
            if (addVec.X < 0)
            {
                eyeIrisCurrentLookOffset.X = eyeIrisLookLeftMaxOffset.X;
                eyePupilCurrentLookOffset.X = eyePupilLookLeftMaxOffset.X;
            }
            else
            {
                eyeIrisCurrentLookOffset.X = eyeIrisLookRightMaxOffset.X;
                eyePupilCurrentLookOffset.X = eyePupilLookRightMaxOffset.X;
            }

            // Only one axis is scaled, and X wins when both are non-zero. Example: a 100-pixel
            // move with MoveFactorVector (0.5, 0) becomes 50 pixels, with a starting velocity of
            // 10 or -10 pixels per frame depending on the sign of addVec.X.
            if (MoveFactorVector != Vector2.Zero)
            {
                moveBandStartingVelocity = Vector2.Zero;
                if (MoveFactorVector.X != 0.0f)
                {
                    moveDistanceTotal = moveDistanceTotal * MoveFactorVector.X;
                    moveBandStartingVelocity.X = 10 * ((addVec.X > 0.0f) ? 1 : -1);
                }
                else if (MoveFactorVector.Y != 0.0f)
                {
                    moveDistanceTotal = moveDistanceTotal * MoveFactorVector.Y;
                    moveBandStartingVelocity.Y = 10 * ((addVec.Y > 0.0f) ? 1 : -1);
                }
                // The goal is moved to match the scaled distance, so the 10-pixel stop test in
                // Update measures against it; it is not passed through ScreenSafe again.
                moveGoalScreenPosition = screenPosition + moveDistanceTotal;

                moveTillEndOfBand = true;
            }
            else
            {
                moveTillEndOfBand = false;
            }
        }
        
        public void SetCurrentEmotion(EmotionEnum emotion)
        {
            this.SetCurrentEmotion(emotion, Vector2.Zero);
        }

        /// <summary>
        /// Neutral is always applied and clears the timer. Any other request is applied unless the
        /// current emotion is Angry, which gives way only to Happy. Accepted emotions set a hold
        /// time and an eye movement, then swap the face and pupil textures indexed by the emotion
        /// value.
        /// </summary>
        public void SetCurrentEmotion(EmotionEnum emotion, Vector2 targetPosition)
        {
            try
            {
                if (emotion != EmotionEnum.Neutral)
                {
                    bool makeChange = false;
                    switch (this.currentEmotion)
                    {
                        case EmotionEnum.Neutral:
                            makeChange = true;
                            break;
                        case EmotionEnum.Angry:
                            if (emotion == EmotionEnum.Happy)
                                makeChange = true;
                            break;
                        case EmotionEnum.Scared:
                            makeChange = true;
                            break;
                        case EmotionEnum.Thrilled:  //override all
                        case EmotionEnum.Happy:
                            makeChange = true;
                            break;
                        default:
                            makeChange = true;
                            break;
                    }

                    if (makeChange == true)
                    {
                        switch (emotion)
                        {
                            case EmotionEnum.Scared:
                                // Scared and Angry aim the eyes at targetPosition along its
                                // dominant axis; Scared holds for 1 second and Angry for 5.
                                this.returnToNeutralTimer = 1.0f;
                                SetCurrentEyeMovement(EyeMovementTypeEnum.LookAtAxisAlined, targetPosition);
                                break;
                            case EmotionEnum.Angry:
                                this.returnToNeutralTimer = 5.0f;
                                SetCurrentEyeMovement(EyeMovementTypeEnum.LookAtAxisAlined, targetPosition);
                                break;
                            case EmotionEnum.Happy:
                                this.returnToNeutralTimer = 1.0f;
                                SetCurrentEyeMovement(EyeMovementTypeEnum.SideToSide, Vector2.Zero);
                                break;                                
                            case EmotionEnum.Thrilled:
                                this.returnToNeutralTimer = 1.0f;
                                // Thrilled is stored and drawn as Happy, so currentEmotion never
                                // holds Thrilled.
                                emotion = EmotionEnum.Happy; //slam back to happy image
                                SetCurrentEyeMovement(EyeMovementTypeEnum.SideToSide, Vector2.Zero);
                                break;
                            default:
                                this.returnToNeutralTimer = 5.0f;
                                SetCurrentEyeMovement(EyeMovementTypeEnum.SideToSide, Vector2.Zero);
                                break;
                        }
                        
                        this.currentEmotion = emotion;
                        // Only the face layer and the third colour layer change with emotion; the
                        // eye white and iris textures keep the neutral ones set in Initialize.
                        this.segmentCurrentEmotionLayerTexture = Tom.tomStaticEmotionLayerTextures[(int)emotion];
                        this.segmentCurrentEmotionColorLayerTexture3 = Tom.tomStaticEmotionColorLayerTextures3[(int)emotion];
                    }
                }
                else
                {
                    this.currentEmotion = emotion;
                    this.segmentCurrentEmotionLayerTexture = Tom.tomStaticEmotionLayerTextures[(int)emotion];
                    this.segmentCurrentEmotionColorLayerTexture3 = Tom.tomStaticEmotionColorLayerTextures3[(int)emotion];
                    this.returnToNeutralTimer = 0.0;
                    SetCurrentEyeMovement(EyeMovementTypeEnum.SideToSide, Vector2.Zero);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sets where the pupil is headed; CheckEyeStatus does the easing.
        /// </summary>
        public void SetCurrentEyeMovement(EyeMovementTypeEnum eyeMovementType, Vector2 targetPosition)
        {
            switch (eyeMovementType)
            {
                case EyeMovementTypeEnum.None:
                    this.moveEyeToDestination = false;
                    break;
                case EyeMovementTypeEnum.SideToSide:
                    this.moveEyeToDestination = true;
                    this.eyeDestinationOffest = Vector2.Zero;
                    // Glances to the opposite side: a pupil looking left (negative X) heads right,
                    // and anything else heads left, so repeated calls swing the eyes back and
                    // forth.
                    if (eyePupilCurrentLookOffset.X < 0.0f)
                    {
                        this.eyeDestinationOffest.X = eyePupilLookRightMaxOffset.X;
                    }
                    else
                    {
                        eyeDestinationOffest.X = eyePupilLookLeftMaxOffset.X;
                    }
                    
                    break;
                case EyeMovementTypeEnum.LookAtAxisAlined:
                    this.moveEyeToDestination = true;
                    // Repeated axis-aligned requests keep the first target, so a segment that is
                    // angered again keeps looking where it first looked.
                    if (currentEyeMovementType != eyeMovementType)
                    {
                        this.eyeDestinationOffest = Vector2.Zero;

                        Vector2 normDir = Vector2.Subtract(targetPosition, this.screenPosition);
                        normDir.Normalize();
                        // Only the dominant axis is used, and a tie goes to up-down. Example:
                        // direction (0.8, -0.6) looks right with an X offset of 4.
                        if (Math.Abs(normDir.X) > Math.Abs(normDir.Y))
                        {
                            // left-right
                            if (normDir.X > 0.0)
                            {
                                this.eyeDestinationOffest.X = eyePupilLookRightMaxOffset.X;
                            }
                            else if (normDir.X < 0.0)
                            {
                                this.eyeDestinationOffest.X = eyePupilLookLeftMaxOffset.X;
                            }
                        }
                        else
                        {
                            // up-down
                            if (normDir.Y > 0.0)
                            {
                                // The Y offsets reuse the look-right and look-left extremes, so a
                                // target below on screen gives +4 and one above gives -4.
                                this.eyeDestinationOffest.Y = eyePupilLookRightMaxOffset.Y;
                            }
                            else if (normDir.Y < 0.0)
                            {
                                this.eyeDestinationOffest.Y = eyePupilLookLeftMaxOffset.Y;
                            }
                        }
                    }

                    break;
                // Tracking looks diagonally, with each axis scaled by the direction's component.
                // Example: direction (0.6, 0.8) gives (4 x 0.6, 4 x 0.8) = (2.4, 3.2).
                case EyeMovementTypeEnum.LookAtTrack:
                    this.moveEyeToDestination = true;
                    this.eyeDestinationOffest = Vector2.Zero;

                    Vector2 normDir2 = Vector2.Subtract(targetPosition, this.screenPosition);
                    normDir2.Normalize();
                    if (normDir2.X > 0.0)
                    {
                        this.eyeDestinationOffest.X = eyePupilLookRightMaxOffset.X;
                    }
                    else if (normDir2.X < 0.0)
                    {
                        this.eyeDestinationOffest.X = eyePupilLookLeftMaxOffset.X;
                    }
                    if (normDir2.Y > 0.0)
                    {
                        this.eyeDestinationOffest.Y = eyePupilLookRightMaxOffset.Y;
                    }
                    else if (normDir2.Y < 0.0)
                    {
                        this.eyeDestinationOffest.Y = eyePupilLookLeftMaxOffset.Y;
                    }

                    this.eyeDestinationOffest.X = this.eyeDestinationOffest.X * (float)Math.Abs(normDir2.X);
                    this.eyeDestinationOffest.Y = this.eyeDestinationOffest.Y * (float)Math.Abs(normDir2.Y);

                    break;
                default:
                    break;
            }

            // Recorded after the switch so that the LookAtAxisAlined check above compares against
            // the previous type.
            currentEyeMovementType = eyeMovementType;
        }

        /// <summary>
        /// The white and iris are centered for the neutral face while the pupil uses the current
        /// emotion's center, and the live look offsets are added on top.
        /// </summary>
        private void UpdateEyePosition()
        {
            Vector2 centeredEye = GetCenteredEye(EmotionEnum.Neutral);
            eyePositionWhite = centeredEye;
            eyePositionIris = centeredEye;
            eyePositionPupil = GetCenteredEye(this.currentEmotion);

            eyePositionIris += this.eyeIrisCurrentLookOffset;
            eyePositionPupil += this.eyePupilCurrentLookOffset;
        }

        /// <summary>
        /// Example: at scale 0.78, unflipped, the eye sits at (-2.34, -3.12) from screenPosition;
        /// flipped horizontally, X becomes +1.56 for every emotion, replacing the Scared value of 0
        /// as well.
        /// </summary>
        private Vector2 GetCenteredEye(EmotionEnum emotionOffset)
        {
            float offsetX = 0.0f;
            float offsetY = 0.0f;
            switch (emotionOffset)
            {
                case EmotionEnum.Scared:
                    offsetX = 0.0f * this.segmentScale;
                    offsetY = -1.0f * this.segmentScale;
                    break;
                default:
                    offsetX = -3.0f * this.segmentScale;
                    offsetY = -4.0f * this.segmentScale;
                    break;
            }
            if (this.FacingSpriteEffect == SpriteEffects.FlipHorizontally)
            {
                offsetX = 2.0f * this.segmentScale;
            }
            Vector2 retVec = this.screenPosition;
            retVec.X += offsetX;
            retVec.Y += offsetY;
            return retVec;
        }

        /// <summary>
        /// The pupil closes 20% of the remaining gap on each Update, so from 0 toward 4 it goes
        /// 0.8, 1.44, 1.95 and so on, and stops within 0.1 after about 17 frames.
        /// </summary>
        private void CheckEyeStatus()
        {
            if (this.moveEyeToDestination == true)
            {
                this.eyePupilCurrentLookOffset = Vector2.Lerp(eyePupilCurrentLookOffset, this.eyeDestinationOffest, 0.2f);
                float d = Vector2.Distance(eyePupilCurrentLookOffset, this.eyeDestinationOffest);
                if (d < 0.1f)
                {
                    this.moveEyeToDestination = false;                    // Reached Destination
                    if (this.currentEmotion != EmotionEnum.Angry && this.currentEmotion != EmotionEnum.Scared)
                    {
                        this.SetNextEyeChange();
                    }
                }
                else
                {
                    // The iris follows at half the pupil's X only while easing continues; the iris
                    // Y is not changed here.
                    this.eyeIrisCurrentLookOffset.X = (this.eyePupilCurrentLookOffset.X / 2.0f);
                }
            }
        }

        /// <summary>
        /// Schedules the next glance uniformly between eyeDartMinDelay and eyeDartMaxDelay; with 1
        /// and 2, a random draw of 0.25 gives 1.25 seconds.
        /// </summary>
        public void SetNextEyeChange()
        {
            Random rand = new Random();
            double diff = this.eyeDartMaxDelay - this.eyeDartMinDelay;
            double randNum = rand.NextDouble();
            randNum = randNum * diff;
            randNum += this.eyeDartMinDelay;
            this.timerEyeChange = randNum;
        }

        public void Draw(SpriteBatch spriteBatch, GameTime gameTime, Matrix screenMatrix)
        {
            Draw(spriteBatch, gameTime, screenMatrix, Vector2.Zero, Vector2.Zero);
        }
        /// <summary>
        /// Board creatures scale by boardScale times segmentScale, others by boardScale alone.
        /// Plain segments draw only the body texture. Worm segments draw body, colour, eye white,
        /// iris, pupil and face layers shifted by currentOffsetPosition; while trapped they draw
        /// five glitched layers instead, at the unshifted position.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, GameTime gameTime, Matrix screenMatrix, Vector2 facingDirection, Vector2 currentOffsetPosition)
        {
            // Kept at None so the eye layers are never mirrored, whichever way the body faces.
            SpriteEffects tmpSpriteEffects = SpriteEffects.None;
            Vector2 boundsOffsetPosition = this.screenPosition;
            
            float tmpBoardScale = 0.0f;
            if (parentCreature.IsBoardCreature) {
                tmpBoardScale = GlobalSettings.boardScale * segmentScale; 
            } else {
                tmpBoardScale = GlobalSettings.boardScale; 
            }
            
            if (!(this is WormSegment))
            {
                spriteBatch.Draw(texture, screenPosition, null, Color.White, 0f, origin, tmpBoardScale, FacingSpriteEffect, 0.0f);
            }
            if(this is WormSegment)
            {
                WormSegment tmpWormSegment = (WormSegment)this;
                if (((WormSegment)this).worm.isTrapped() == true)
                {
                    // The glitch fades with the trap: a trap leaves 1 second, so with a
                    // stickyDuration of 2 the strength starts at 0.5 and falls to 0.
                    glitchyness = trappedTimeLeft / GlobalSettings.stickyDuration;

                    Tom.glitchEffect.Draw(spriteBatch, texture, screenPosition, origin, glitchyness, 0f, tmpBoardScale, FacingSpriteEffect, trappedColor, gameTime, screenMatrix);
                    Tom.glitchEffect.Draw(spriteBatch, tmpWormSegment.segmentColorLayerTexture, boundsOffsetPosition, origin, glitchyness, 0f, tmpBoardScale, FacingSpriteEffect, segmentColor, gameTime, screenMatrix);
                    Tom.glitchEffect.Draw(spriteBatch, tmpWormSegment.segmentShadowLayerTexture, screenPosition, origin, glitchyness, 0f, tmpBoardScale, FacingSpriteEffect, trappedColor, gameTime, screenMatrix);
                    Tom.glitchEffect.Draw(spriteBatch, tmpWormSegment.segmentCurrentEmotionColorLayerTexture, screenPosition, origin, glitchyness, 0f, tmpBoardScale, tmpSpriteEffects, segmentColor, gameTime, screenMatrix);
                    Tom.glitchEffect.Draw(spriteBatch, tmpWormSegment.segmentCurrentEmotionLayerTexture, screenPosition, origin, glitchyness, 0f, tmpBoardScale, FacingSpriteEffect, trappedColor, gameTime, screenMatrix);
                }
                else
                {
                    spriteBatch.Draw(texture, currentOffsetPosition + screenPosition, null, Color.White, 0f, origin, tmpBoardScale, FacingSpriteEffect, 0.0f);
                    spriteBatch.Draw(tmpWormSegment.segmentColorLayerTexture, currentOffsetPosition + screenPosition, null, segmentColor, 0f, origin, tmpBoardScale, FacingSpriteEffect, 0.0f);

                    // Eye layers use their own origins from Tom and the precomputed eye positions
                    // rather than screenPosition.
                    spriteBatch.Draw(tmpWormSegment.segmentCurrentEmotionColorLayerTexture, currentOffsetPosition + eyePositionWhite, null, segmentColor, 0f, Tom.eyeWhiteOrigin, tmpBoardScale, tmpSpriteEffects, 0.0f);
                    spriteBatch.Draw(tmpWormSegment.segmentCurrentEmotionColorLayerTexture2, currentOffsetPosition + eyePositionIris, null, segmentColor, 0f, Tom.eyeIrisOrigin, tmpBoardScale, tmpSpriteEffects, 0.0f);
                    spriteBatch.Draw(tmpWormSegment.segmentCurrentEmotionColorLayerTexture3, currentOffsetPosition + eyePositionPupil, null, segmentColor, 0f, Tom.eyePupilOrigin, tmpBoardScale, tmpSpriteEffects, 0.0f);

                    spriteBatch.Draw(tmpWormSegment.segmentCurrentEmotionLayerTexture, currentOffsetPosition + screenPosition, null, Color.White, 0f, origin, tmpBoardScale, FacingSpriteEffect, 0.0f);
                }
            }
        }

        /// <summary>
        /// Black lasts only until Update rewrites segmentColor in the board-creature colour modes.
        /// </summary>
        public void Highlight()
        {
            this.highlighted = true;
            this.segmentColor = Color.Black;
        }

        public Color GetColor()
        {
            return segmentColor;
        }

        public void SetColor(Color setColor)
        {
            this.segmentColor = setColor;
        }

        /// <summary>
        /// Returns true exactly while the segment is invincible.
        /// </summary>
        public bool IsBlended()
        {
            if (invincible == true)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Restarts the countdown with a new length; Update clears invincibility once the counter
        /// reaches it.
        /// </summary>
        public void makeInvincible(float time)
        {
            invincible = true;
            invincibleTime = time;
            invicibleTimeCounter = 0.0f;
        }

        /// <summary>
        /// Keeps the previous length and counter, so an interrupted countdown resumes where it left
        /// off.
        /// </summary>
        public void makeInvincible()
        {
            invincible = true;
        }

        public void setStartPosition(Vector2 startPosition)
        {
            this.startPosition = startPosition;
        }

        public Vector2 getStartPosition()
        {
            return startPosition;
        }

        /// <summary>
        /// The trap lasts half of trappedDurration, 1 second by default, and its colour tints the
        /// body, shadow and face layers in the glitched draw; whether the glitch is shown depends
        /// on the worm's isTrapped.
        /// </summary>
        public void trap(Color color)
        {
            trappedTimeLeft = trappedDurration/2;
            trappedColor = color;
        }
    }

    /// <summary>
    /// Segment of a Tom worm; worm must be assigned before Update or Draw, since both read it.
    /// </summary>
    public class WormSegment : Segment
    {
        public Tom worm;

        public WormSegment(Creature creature, int segNum, float moveTime, Vector2 startPosition)
            : base(creature, segNum, moveTime, startPosition)
        {

        }

        /// <summary>
        /// While the worm has tagged points, progress is measured against moveTimeGrinding, so a
        /// longer grinding time slows the segment. Example: a counter of 0.3 with a grinding time
        /// of 0.6 gives 0.5, halfway there.
        /// </summary>
        public override float getNormalizedDistTraveled()
        {
            if (worm.taggedPoints.Count > 0)
            {
                return moveTimeCounter / this.moveTimeGrinding;
            }
            else
            {
                return moveTimeCounter / this.moveTime;
            }
        }
    }
}
