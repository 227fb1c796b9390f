/*
 * Alternates between two textures in a flicker whose intervals change over the run. Reset marks
 * the transition ready, and Start resets it, sets the run time and marks it started. Each Update
 * then counts down both the total run time and the time left on the current texture, calling
 * RunExpDeclineFlicker when the latter runs out. Draw shows the current texture at the stored
 * position plus offset. When the run time is used up, isDone becomes true and TransitionDoneEvent
 * fires once for that run.
 */
using System;
using System.Linq;
using CircuitGame.CGInterfaces;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CircuitGame.Transitions
{
    public class FlickerTransition : ITransition, ITransitionCore
    {

        #region Public Property Get/Sets
        public bool isDone
        {
            private set
            {
                // TransitionDoneEvent is raised only when the value changes from false to true,
                // and it is passed null event args. Setting true again does not fire it a second
                // time.
                bool changed = value != this._isDone;

                this._isDone = value;

                if (changed && value && this.TransitionDoneEvent != null)
                {
                    TransitionDoneEvent(this, null);
                }
            }
            get
            {
                return this._isDone;
            }
        }

        public bool isReadyToStart
        {
            private set
            {

                this._isReadyToStart = value;

            }
            get
            {
                return this._isReadyToStart;
            }
        }

        public bool hasStarted
        {
            private set
            {

                this._hasStarted = value;

            }
            get
            {
                return this._hasStarted;
            }
        }

        public double timeBetweenTransitions
        {
            get { return _timeBetweenTransitions; }
            set { _timeBetweenTransitions = value; }
        }
        public double endTransitionTime
        {
            get { return this._endTransitionTime; }
            set { this._endTransitionTime = value; }
        }
        public double nextTransitionTime
        {
            get { return this._nextTransitionTime; }
            set { this._nextTransitionTime = value; }
        }
        public double timeSinceLastTransition
        {
            private set { this._timeSinceLastTransition = value; }
            get { return this._timeSinceLastTransition; }
        }

        public SpriteBatch spriteBatch
        {
            private get { return this._spriteBatch; }
            set { this._spriteBatch = value; }
        }

        public Texture2D textureA
        {
            private get { return this._TextureA; }
            set { this._TextureA = value; }
        }

        public Texture2D textureB
        {
            private get { return this._TextureB; }
            set { this._TextureB = value; }
        }

        public Vector2 texturePosition
        {
            private get { return this._texturePosition; }
            set { this._texturePosition = value; }
        }
        public Vector2 textureOffset
        {
            private get { return this._textureOffset; }
            set { this._textureOffset = value; }
        }

        /// <summary>
        /// Multiplies a texture's display time at each flip; values below 1 shorten the times as
        /// the run goes on.
        /// </summary>
        public double calcPropExpFactor
        {
            get { return this._calcPropExpFactor; }
            set { this._calcPropExpFactor = value; }
        }
        /// <summary>
        /// The lower bound for both display times in RunExpDeclineFlicker.
        /// </summary>
        public double calcPropFloorTime
        {
            get { return this._calcPropFloorTime; }
            set { this._calcPropFloorTime = value; }
        }
        /// <summary>
        /// The upper bound for B's time in RunExpCrossFlicker. The constructor leaves it at 0 until
        /// it is set through this property.
        /// </summary>
        public double calcPropCeilingTimeB
        {
            get { return this._calcPropCeilingTimeB; }
            set { this._calcPropCeilingTimeB = value; }
        }
        /// <summary>
        /// The largest random change to the factor for texture A; calcPropNoiseB plays the same
        /// role for B.
        /// </summary>
        public double calcPropNoiseA
        {
            get { return this._calcPropNoiseA; }
            set { this._calcPropNoiseA = value; }
        }
        public double calcPropNoiseB
        {
            get { return this._calcPropNoiseB; }
            set { this._calcPropNoiseB = value; }
        }
        /// <summary>
        /// A value N gives a 1-in-N chance per flip of a short 0.05-second interval. A value of 0
        /// or less turns this off.
        /// </summary>
        public int calcPropChanceOfFlutter
        {
            get { return this._calcPropChanceOfFlutter; }
            set { this._calcPropChanceOfFlutter = value; }
        }
        #endregion

        #region Public Events
        public event EventHandler TransitionDoneEvent;
        public event EventHandler ToggleTransitionEvent;
        #endregion
        #region Private State Management
        private bool _isDone;
        private bool _isReadyToStart;
        private bool _hasStarted;
        #endregion
        #region Private Texture Information
        /// <summary>
        /// The interval used by Start(runTime) when none is given.
        /// </summary>
        private double _timeBetweenTransitions = 100;
        private double _endTransitionTime;
        private double _nextTransitionTime;
        private double _timeSinceLastTransition;
        private SpriteBatch _spriteBatch;
        private Texture2D _TextureA;
        public Texture2D _TextureB;

        private Vector2 _texturePosition = Vector2.Zero;

        private Vector2 _textureOffset = Vector2.Zero;
        #endregion
        #region Private Calculation Controls
        private double _calcPropExpFactor;
        private double _calcPropFloorTime;
        private double _calcPropCeilingTimeB;
        private double _calcPropNoiseA;
        private double _calcPropNoiseB;
        private int _calcPropChanceOfFlutter;
        /// <summary>
        /// The display times for textures A and B. They change at each flip, and Reset does not
        /// restore them.
        /// </summary>
        private double timeForA = 1;
        private double timeForB = .1;
        private bool playSoundAtFirstTransition = true;
        #endregion
        #region Local Operation Performance Variables
        /// <summary>
        /// Seconds left before the next flip.
        /// </summary>
        private double timer;
        private Int32 currentDisplayedTexture;
        private System.Random rnd = new Random();
        /// <summary>
        /// False until the first flip, so the first flip never gets the short interval.
        /// </summary>
        private bool canFlutter;
        /// <summary>
        /// Reset does not clear this, so the neon sign sound plays only on the first flip in the
        /// object's life.
        /// </summary>
        private bool firstTransitionHit = false;
        #endregion

        /// <summary>
        /// Private, so every instance comes from the constructor that sets the textures and
        /// parameters.
        /// </summary>
        private FlickerTransition()
        { }

        #region Constructors
        /// <summary>
        /// This is the manual initialization constructor for the Flicker transition.
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="texturePosition"></param>
        /// <param name="textureA"></param>
        /// <param name="textureB"></param>
        /// <param name="CalcPropExpFactor"></param>
        /// <param name="CalcPropFloorTime"></param>
        /// <param name="CalcPropCeilingTimeB"></param>
        /// <param name="CalcPropNoiseA"></param>
        /// <param name="CalcPropNoiseB"></param>
        /// <param name="CalcPropChanceOfFlutter"></param>
        public FlickerTransition(
                                SpriteBatch spriteBatch,
                                Vector2 texturePosition,
                                Texture2D textureA,
                                Texture2D textureB,
                                double CalcPropExpFactor,
                                double CalcPropFloorTime,
                                double CalcPropCeilingTimeB,
                                double CalcPropNoiseA,
                                double CalcPropNoiseB,
                                int CalcPropChanceOfFlutter

            )
        {
            // calcPropCeilingTimeB and timeBetweenTransitions are not set here.
            try
            {
                this.spriteBatch = spriteBatch;
                this.texturePosition = texturePosition;
                this.textureA = textureA;
                this.textureB = textureB;

                this.calcPropExpFactor = CalcPropExpFactor;
                this.calcPropFloorTime = CalcPropFloorTime;
                this.calcPropChanceOfFlutter = CalcPropChanceOfFlutter;

                this.calcPropNoiseA = CalcPropNoiseA;
                this.calcPropNoiseB = CalcPropNoiseB;
                this.calcPropChanceOfFlutter = CalcPropChanceOfFlutter;


            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion
        #region Public Methods
        public void SetPositionOffset(float X, float Y)
        {
            try
            {
                // The offset is added to the position in Draw, so it moves both textures together.
                this._textureOffset.X = X;
                this._textureOffset.Y = Y;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void Start(double runTime)
        {
            this.Start(runTime, this.timeBetweenTransitions);
        }
        public void Start(double runTime, double timeBetweenTransitions)
        {
            try
            {
                // Reset marks the transition ready; the flag is cleared just below once the
                // transition starts.
                Reset();

                this.currentDisplayedTexture = 0;
                this.timeSinceLastTransition = 0;
                // Texture A shows first, for the current value of timeForA.
                this.timer = this.timeForA;
                this.endTransitionTime = runTime;
                this.timeBetweenTransitions = timeBetweenTransitions;

                ////////Transition State Flags/////////////////
                this.isReadyToStart = false;
                this.hasStarted = true;
            }
            catch (Exception)
            {
                throw;
            }

        }
        public void Reset()
        {
            this.Reset(true);
        }
        public void Reset(bool markReady)
        {
            try
            {
                this.rnd = new Random();
                this.isDone = false;
                this.hasStarted = false;

                this.timeSinceLastTransition = 0.0f;
                this.nextTransitionTime = 0.0f;
                this.endTransitionTime = 0.0f;
                ////////Transition State Flags/////////////////
                this.isReadyToStart = markReady; //Must be marked ready when this transition is initialized!!!
                /////////////////////////////////////////////
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void Update(GameTime gameTime)
        {
            try
            {
                if (hasStarted && !isDone)
                {
                    // The total run time counts down between flips too. Once it reaches zero or
                    // less, the transition ends on this frame.
                    endTransitionTime = endTransitionTime - gameTime.ElapsedGameTime.TotalSeconds;
                    if (endTransitionTime > 0)
                    {
                        this.timer -= gameTime.ElapsedGameTime.TotalSeconds;
                        // The flip happens on the first frame the timer drops below zero.
                        if (this.timer < 0)
                        {
                            if(!firstTransitionHit)
                            {
                                firstTransitionHit = true;
                                if (playSoundAtFirstTransition)
                                {
                                    GameAudio.PlaySFX(SFXtracks.NeonSign);
                                }
                            }
                            this.RunExpDeclineFlicker();
                        }
                    }
                    else
                    {
                        this.isDone = true;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Fire at the Draw() Method of the parent component
        /// this method outputs this curent frame that should be displayed
        /// </summary>
        public void Draw(GameTime gameTime, float globalScale)
        {
            try
            {
                // The textures are drawn with no rotation, a zero origin and layer depth 0.5. They
                // are scaled by globalScale rather than by the scale property.
                if (this.currentDisplayedTexture == 0)
                {
                    this.spriteBatch.Draw(this.textureA, texturePosition + textureOffset, null,
                        Color.White, 0, Vector2.Zero, globalScale, SpriteEffects.None, .5f);
                }
                else
                {
                    this.spriteBatch.Draw(this.textureB, texturePosition + textureOffset, null,
                         Color.White, 0, Vector2.Zero, globalScale, SpriteEffects.None, .5f);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
        #region Private/Local Methods
        private void RunExpDeclineFlicker()
        {
            try
            {
                bool displayBlankNow = false;

                if (this.canFlutter && this.calcPropChanceOfFlutter > 0)
                {
                    // rnd.Next(1, N + 1) returns a value from 1 to N, so matching N has a chance
                    // of 1/N; for example, N = 4 gives 25%.
                    if (rnd.Next(1, this.calcPropChanceOfFlutter + 1) == this.calcPropChanceOfFlutter)
                    {
                        displayBlankNow = true;
                    }
                }
                else
                {
                    this.canFlutter = true;
                }
                
                //flip the texture that we will be displaying
                if (this.currentDisplayedTexture == 0)
                {
                    this.currentDisplayedTexture = 1;
                }
                else
                {
                    this.currentDisplayedTexture = 0;
                }

                // The texture has already flipped even when the short interval is chosen; only the
                // timing differs.
                if (!displayBlankNow)
                {
                    // randomScale is 1, 0 or -1, so the noise term can raise the factor, lower it
                    // or leave it unchanged.
                    double randomScale = 1d - rnd.Next(0, 3);
                    double randFractionalPart = rnd.NextDouble();

                    /////////////NOISE VERSION/////////////////////////
                    if (this.currentDisplayedTexture == 0)
                    {
                        // The timer gets the old timeForA, and the new value applies the next time
                        // A comes up. For example, timeForA = 1, factor 0.8, randomScale -1,
                        // fraction 0.5 and noise 0.1 give 1 × (0.8 − 0.05) = 0.75, which is then
                        // raised to the floor if it falls below it.
                        timer = this.timeForA;
                        timeForA = timeForA * (calcPropExpFactor + (randomScale * (randFractionalPart * this.calcPropNoiseA)));
                        timeForA = Math.Max(timeForA, this.calcPropFloorTime);
                    }
                    else
                    {
                        timer = this.timeForB;
                        timeForB = timeForB * (calcPropExpFactor + (randomScale * (randFractionalPart * this.calcPropNoiseB)));
                        timeForB = Math.Max(timeForB, this.calcPropFloorTime);
                    }
                    //////////////////////////////////////////////////
                }
                else
                {
                    // A short interval: the new texture shows for 0.05 s, and neither display time
                    // changes.
                    timer = .05;
                }

                WriteTimesToConsole();
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// This works like RunExpDeclineFlicker, except that B's time grows. Its factor has 1
        /// added, and the result is capped by calcPropCeilingTimeB instead of floored. For example,
        /// timeForB = 0.1 with factor 0.2 and no noise gives 0.1 × 1.2 = 0.12.
        /// </summary>
        private void RunExpCrossFlicker()
        {
            try
            {
                bool displayBlankNow = false;

                if (this.canFlutter && this.calcPropChanceOfFlutter > 0)
                {
                    if (rnd.Next(1, this.calcPropChanceOfFlutter + 1) == this.calcPropChanceOfFlutter)
                    {
                        displayBlankNow = true;
                    }
                }
                else
                {
                    this.canFlutter = true;
                }
                
                //flip the texture that we will be displaying
                if (this.currentDisplayedTexture == 0)
                {
                    this.currentDisplayedTexture = 1;
                }
                else
                {
                    this.currentDisplayedTexture = 0;
                }

                if (!displayBlankNow)
                {   
                    double randomScale = 1d - rnd.Next(0, 3);
                    double randFractionalPart = rnd.NextDouble();

                    /////////////NOISE VERSION/////////////////////////
                    if (this.currentDisplayedTexture == 0)
                    {
                        timer = this.timeForA;
                        timeForA = timeForA * (calcPropExpFactor + (randomScale * (randFractionalPart * this.calcPropNoiseA)));
                        timeForA = Math.Max(timeForA, this.calcPropFloorTime);
                    }
                    else
                    {
                        timer = this.timeForB;
                        timeForB = timeForB * (1.0 + calcPropExpFactor + (randomScale * (randFractionalPart * this.calcPropNoiseB)));
                        timeForB = Math.Min(timeForB, this.calcPropCeilingTimeB);
                    }
                    //////////////////////////////////////////////////
                }
                else
                {
                    timer = .05;
                }

                WriteTimesToConsole();
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region Exposed Methods
        /// <summary>
        /// Empty; both flicker routines call it after each flip.
        /// </summary>
        private void WriteTimesToConsole()
        {
        }
        #endregion

        #region Interface Members

        /// <summary>
        /// Accepted for the interface but ignored; Draw always uses a rotation of 0.
        /// </summary>
        public float rotationA { set { } }

        public float rotationB { set { } }

        #endregion

        #region ITransition Members


        /// <summary>
        /// Both texture positions map to the single texturePosition, so setting either one moves
        /// both textures.
        /// </summary>
        public Vector2 textureAPosition
        {
            get
            {
                return this.texturePosition;
            }
            set
            {
                this.texturePosition = value;
            }
        }

        public Vector2 textureBPosition
        {
            get
            {
                return this.texturePosition;
            }
            set
            {
                this.texturePosition = value;
            }
        }

        /// <summary>
        /// Always zero; any assigned origin is discarded.
        /// </summary>
        public Vector2 textureAOrigin
        {
            get
            {
                return Vector2.Zero;
            }
            set
            {
            }
        }

        public Vector2 textureBOrigin
        {
            get
            {
                return Vector2.Zero;
            }
            set
            {
            }
        }

        /// <summary>
        /// Ignored; Draw takes its scale from the globalScale argument.
        /// </summary>
        public Vector2 scale
        {

            set { }
        }

        public double timeStartOffset
        {
            get { return 0; }
        }

        /// <summary>
        /// The offset is ignored, which matches timeStartOffset always being 0.
        /// </summary>
        public void Start(double runTime, double timeBetweenTransitions, double timeStartOffset)
        {
            this.Start(runTime, timeBetweenTransitions);
        }

        #endregion
    }
}
