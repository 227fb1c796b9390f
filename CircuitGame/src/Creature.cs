/*
 * Base for board creatures built from segments: it holds the board link, the color, the segment
 * array and the graph node the creature occupies, and plays a respawn animation over them. A
 * subclass supplies setInitialState and arrivedAtPosition. InitializeForBoard stores the board,
 * runs Initialize, which allocates the segments and calls setInitialState, and then occupies the
 * node at the start position; Reset reinitializes every segment and moves occupancy back to that
 * node. LoadRespawnAnimationFrames must build the sprite before FireRespawnAnimation starts it.
 * Update advances it, Draw paints it over a segment while isShowingRespawnAnimation is set, and
 * the sprite's callbacks change the tint, snap segments and end the animation.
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
using System.Collections.Generic;
using static CircuitGame.HelperRoutines.CommonScreenLoads;
using static CircuitGame.HelperRoutines.CommonFileRoutines;

namespace CircuitGame
{
	public abstract class Creature
	{
		#region variables
		public Color color = Color.Orange;
		
		/// <summary>
		/// Plain wrapper over _board; InitializeForBoard and Reset both call board.getNode, so it
		/// must be set before either of them reaches that call.
		/// </summary>
		public Board board
		{
			get {
				return _board;
			}
			set {
				_board = value;
			}
		}

		/// <summary>
		/// Cleared only by disable; Initialize, Reset and RespawnAnimationDone set it back to true.
		/// </summary>
		protected bool enabled = true;
		/// <summary>
		/// Initialize allocates this with the requested length but leaves every entry null; Reset
		/// and makeInvincible walk each entry, so a subclass has to fill the array first.
		/// </summary>
		public Segment[] segments;
		/// <summary>
		/// The node whose occupant count includes this creature; setCurrentGraphComponent moves
		/// that single count from node to node.
		/// </summary>
		public GraphComponent currentGraphComp;
		/// <summary>
		/// Board position looked up with board.getNode on setup and again on every Reset.
		/// </summary>
		protected Vector2 startPosition = Vector2.Zero;

		private Board _board;
		public int creatureNum;
		#endregion

		#region creature setup
		public Creature()
		{
		}

        public virtual void InitializeForBoard(Board gameBoard, int length, Vector2 startPosition, Color color, int creatureNum)
        {
            this.board = gameBoard;
            this.Initialize(true, false, length,startPosition, color, creatureNum);
            // Runs after Initialize so the node is found only once the creature's fields are set;
            // the node found then receives this creature's occupant count.
            setCurrentGraphComponent(board.getNode(startPosition));
        }

        /// <summary>
        /// The segment array is created before setInitialState so the subclass can fill it there;
        /// SetAsMoving is passed straight through.
        /// </summary>
        public virtual void Initialize(bool IsBoardCreature, bool SetAsMoving, int length, Vector2 startPosition, Color color, int creatureNum)
        {
            this.IsBoardCreature = IsBoardCreature;
            this.color = color;
            this.segments = new Segment[length];
            this.creatureNum = creatureNum;
            this.startPosition = startPosition;
            setInitialState(SetAsMoving);

            enabled = true;
        }

        bool _IsBoardCreature = true;
        public bool IsBoardCreature
        {
            get { return _IsBoardCreature; }
            protected set { _IsBoardCreature = value; }
        }

        #endregion

        #region Respawn Animations

        /// <summary>
        /// The bloom values 21 and 22 match the key frame list that LoadRespawnAnimationFrames
        /// gives the sprite.
        /// </summary>
        protected int respawnAnimationFrameCount = 30;
        protected int respawnAnimationBloomStartFrame = 21;
        protected int respawnAnimationBloomEndFrame = 22;

        /// <summary>
        /// Asset paths loaded ahead of time for this class; the entry is the sprite sheet that
        /// LoadRespawnAnimationFrames fetches from the background loader.
        /// </summary>
        public static List<string> GetAssetNameList() //Assets used in this level
        {
            return new List<string> {
                "Characters/Tom/tom_spawn_ss",
            };
        }
        protected AnimSprite respawnAnimSprite;
        public bool isShowingRespawnAnimation;
        protected bool fadingCreatureBackIn = false;
        protected float respawnDelay = 0;
        protected int respawnAnimationFrame = 0;
        protected int respawnAnimationCreatureShownFrame = 0;
        protected Color respawnAnimationColor = Color.White;
        protected double frameTimer = 1.0f;
        protected double frameTimerStep = 0.333333;

        protected Dictionary<int, Texture2D> respawnAnimationFrameDict;

        /// <summary>
        /// Builds respawnAnimSprite from the spawn sprite sheet held by the background asset
        /// loader, with key frames 21 and 22 whose hits arrive in RespawnAnimationKeyFrameHit; it
        /// has to run before FireRespawnAnimation, Update or Draw touch the sprite.
        /// </summary>
        protected void LoadRespawnAnimationFrames(string BaseAssetPath, string BaseAssetName, int ExpectedFrameCount, int CreatureShownFrame, int BloomStartFrame, int BloomEndFrame)
        {
			ScreenManager screenManager = ScreenManager.GetInstance();

            respawnAnimSprite = new AnimSprite(HelperRoutines.CommonFileRoutines.BackgroundAssetLoader.GetTexture("Characters/Tom/tom_spawn_ss"), 149, 270, 0.5f, new List<int> { 
                21, 22});
        }

        /// <summary>
        /// Raised by FireOffFlashEvent, at most once while flashEventFired stays true.
        /// </summary>
        public event EventHandler Flashed;


        /// <summary>
        /// The flag is set before the event is raised, so a handler that calls back in here does
        /// not raise Flashed a second time.
        /// </summary>
        public void FireOffFlashEvent()
        {
            if (!flashEventFired)
            {
                flashEventFired = true;
                if (Flashed != null) { Flashed(this, null); }
            }
        }

        public bool flashEventFired = false;

        /// <summary>
        /// Same as the four-argument overload with AllowSecondaryRespawnSounds set to true.
        /// </summary>
        public void FireRespawnAnimation(bool UseSegmentPosition, float respawnAnimationDurration, double playDelay)
        {
            FireRespawnAnimation(UseSegmentPosition, respawnAnimationDurration, playDelay, true);
        }

        /// <summary>
        /// Restarts the sprite from frame 0 for the given duration. The sprite is handed
        /// RespawnAnimationDone for its end, RespawnAnimationKeyFrameHit for key frames and the
        /// no-argument FireRespawnSound for when playDelay elapses; that overload passes false, so
        /// only an immediate start can add the grumble.
        /// </summary>
        public void FireRespawnAnimation(bool UseSegmentPosition, float respawnAnimationDurration, double playDelay, bool AllowSecondaryRespawnSounds)
        {
            frameTimerStep = 0.01;
            frameTimer = frameTimerStep;
            respawnAnimationFrame = 0;
            isShowingRespawnAnimation = true;
            respawnAnimSprite.animDuration = respawnAnimationDurration;
            respawnAnimSprite.PlayOnce(new animFinishedDelegate(RespawnAnimationDone), null,
                new animKeyFrameDelegate(RespawnAnimationKeyFrameHit),
                new animPlayDelayElapsedDelegate(FireRespawnSound), 0, playDelay);

            if (playDelay == 0)
                FireRespawnSound(AllowSecondaryRespawnSounds);

            // The tint starts from the head segment's color, so a non-null array must already hold
            // its first segment.
            if (segments != null)
                respawnAnimationColor = segments[0].segmentColor;

            // Saves the head's current screen position as its goal, so key frame 1 snaps it to
            // where it already stands.
            if (UseSegmentPosition && segments != null)
                segments[0].moveGoalScreenPosition = segments[0].screenPosition;
        }

        private void FireRespawnSound()
        {
            FireRespawnSound(false);
        }

        /// <summary>
        /// Plays only off the main menu unless emotion sounds are enabled there. With secondary
        /// sounds allowed, Next(0, 2) returns 0 or 1, so about half the time the respawn sound is
        /// chained with a grumble, passing creatureNum as a string; otherwise the respawn sound
        /// plays alone.
        /// </summary>
        private void FireRespawnSound(bool AllowSecondaryRespawnSounds)
        {
            Random random = new Random();
            if (!GlobalSettings.onMainMenu || GlobalSettings.enableEmotionSoundsOnMainMenu)
            {
                SFXtracks respawnTrack = SFXtracks.PlayerRespawn;
                if (AllowSecondaryRespawnSounds && random.Next(0, 2) == 0)
                {
                    GameAudio.PlayChainedSFXs(new List<SFXtracks> { respawnTrack, SFXtracks.RespawnGrumble1 }, 0.5f, creatureNum.ToString());
                    return;
                }
                GameAudio.PlaySFX(respawnTrack);
            }
        }

        /// <summary>
        /// End-of-sprite callback: hides the animation, re-enables the creature and ends the
        /// fade-in.
        /// </summary>
        public void RespawnAnimationDone()
        {
            isShowingRespawnAnimation = false;
            enabled = true;
            fadingCreatureBackIn = false;
        }

        /// <summary>
        /// Called by the sprite at its key frames; any index other than 0 or 1 leaves everything
        /// unchanged.
        /// </summary>
        public void RespawnAnimationKeyFrameHit(int KeyFrameIndex, float animationScale)
        {
            switch (KeyFrameIndex)
            {
                case 0:
                    {
                        // Each channel moves three quarters of the way to 255, e.g. an R of 100
                        // becomes 100 + 0.75 × 155 = 216.25, stored as 216.
                        respawnAnimationColor.R = (byte)MathHelper.Lerp(respawnAnimationColor.R, 255, 0.75f);
                        respawnAnimationColor.G = (byte)MathHelper.Lerp(respawnAnimationColor.G, 255, 0.75f);
                        respawnAnimationColor.B = (byte)MathHelper.Lerp(respawnAnimationColor.B, 255, 0.75f);
                        respawnAnimationColor = CommonGraphicRoutines.PreMultiplyAlpha(respawnAnimationColor);
                        break;
                    }
                case 1:
                    {
                        // Key frame 1 switches to a pure white tint and starts the creature fading
                        // back in.
                        respawnAnimationColor = Color.White;
                        fadingCreatureBackIn = true;
                        if (segments != null)
                        {
                            foreach (Segment s in segments)
                            {
                                // Places each segment at its move goal, such as the head position
                                // saved when UseSegmentPosition was set.
                                s.screenPosition = s.moveGoalScreenPosition;
                            }
                        }
                        break;
                    }
            }
        }
		
        #endregion

        #region methods
        /// <summary>
        /// Subclass hook, run from Initialize and, with true, from Reset when a new initial state
        /// is asked for.
        /// </summary>
        protected abstract void setInitialState(bool SetAsMoving);

		public abstract void arrivedAtPosition(
			Vector2 newBoardPosition,
			Vector2 prevBoardPosition);

		/// <summary>
		/// Releases the count on the previous node, if there is one, before claiming the new node,
		/// so a node's count falls when the creature leaves it; comp must not be null.
		/// </summary>
		protected virtual void setCurrentGraphComponent(GraphComponent comp)
		{
			if (currentGraphComp != null) {
				currentGraphComp.removeOccupantCount();
			}
			currentGraphComp = comp;
			currentGraphComp.addOccupantCount();
		}


		/// <summary>
		/// With sameInitialState false the subclass state is rebuilt as moving; then every segment
		/// is reinitialized and the creature reoccupies its start node.
		/// </summary>
		public virtual void Reset(bool sameInitialState)
		{
			this.enabled = true;
			
			if (!sameInitialState)
			    setInitialState(true);
			
			foreach (Segment s in this.segments) {
				s.Initialize();
			}
			this.enabled = true;
			setCurrentGraphComponent(board.getNode(this.startPosition));
		}


		/// <summary>
		/// Hands the duration to every segment; the creature keeps no timer of its own.
		/// </summary>
		public void makeInvincible(float time)
		{
			foreach (Segment s in this.segments) {
				s.makeInvincible(time);
			}
		}


		public void disable()
		{
			this.enabled = false;
		}


		public bool isEnabled()
		{
			return this.enabled;
		}

        /// <summary>
        /// The base advances only the respawn sprite, and only while it is showing.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            if (isShowingRespawnAnimation)
                respawnAnimSprite.Update(gameTime);
        }

        /// <summary>
        /// Draws the current sprite frame at framePosition with the respawn tint, around
        /// Segment.origin, scaled by the board scale times the segment's scale; nothing is drawn
        /// before segments exist or while no animation is showing.
        /// </summary>
        public virtual void Draw(Segment segment, SpriteBatch spriteBatch, GameTime gameTime, Matrix screenMatrix, SpriteEffects FacingSpriteEffect, Vector2 framePosition)
        {
            if (segments != null && isShowingRespawnAnimation)
            {
                spriteBatch.Draw(respawnAnimSprite.currentTexture, framePosition, respawnAnimSprite.SourceRect, respawnAnimationColor,
                    0, Segment.origin, GlobalSettings.boardScale * segment.segmentScale, FacingSpriteEffect, 0);
            }
        }
		#endregion
        /// <summary>
        /// Empty hook that subclasses can override.
        /// </summary>
        public virtual void ProcessPostMove()
        { }
    }
}
