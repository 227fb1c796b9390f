using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CircuitGame.HelperRoutines;
using CircuitGame.CGInterfaces;

namespace CircuitGame.Transitions
{
    /// <summary>
    /// Draws textureB over textureA and drives textureB's alpha through a state machine: pulse in,
    /// pause, pulse out, pause, and so on, then a final fade before isDone is raised. Update must
    /// run once per frame before Draw, and Start must be called before anything is shown.
    /// </summary>
    public class PulseTransition : ITransitionFixedLength
    {
        private Vector2 _texturePosition = Vector2.Zero;
        private Vector2 _textureOffset = Vector2.Zero;

        private bool _useRectangle = true;
        private Color _textureATint = Color.White;
        private Color _textureBTint = Color.White;
        private Rectangle _textureARect = Rectangle.Empty;
        private Rectangle _textureBRect = Rectangle.Empty;
        private Vector2 _textureAPosition = Vector2.Zero;
        private Vector2 _textureBPosition = Vector2.Zero;
        private Vector2 _textureAOrigin = Vector2.Zero;
        private Vector2 _textureBOrigin = Vector2.Zero;
        private Vector2 _scale = Vector2.One;
        private Color currentTextureATint = Color.White;
        private Color currentTextureBTint = Color.White;

        private enum PulseStateEnum
        {
            None,
            PulsingIn,
            PulsingOut,
            BetweenPulses,
            EndingFadeOut
        }

        #region ITransition implmentation

        /// <summary>
        /// Fires every time isDone starts or stops
        /// </summary>
        public event EventHandler TransitionDoneEvent;

        private bool _isDone;
        /// <summary>
        /// Tells whether the transition has finished
        /// Sets off an event in the class code
        /// </summary>
        public bool isDone
        {
            get { return _isDone; }
            private set
            {
                // The event fires only when the value actually flips. Reset therefore raises it
                // when it clears a finished transition, and setting the same value twice raises
                // nothing.
                bool isChanged = value == _isDone ? false : true;
                _isDone = value;

                if (isChanged && TransitionDoneEvent != null)
                {
                    // Listeners always receive null as the EventArgs, so handlers must not
                    // dereference it.
                    this.TransitionDoneEvent(this, null);
                }
            }
        }

        private bool _isReadyToStart;
        /// <summary>
        /// Tells whether the transition is preloaded and ready to start
        /// This is used to help with chained transitions that use event hooking
        /// isReadyToStart is activated while the previous transition hits its isDone event
        /// and is deactivated when it calls it's own timer's Start()
        /// </summary>
        public bool isReadyToStart
        {
            get { return _isReadyToStart; }
            private set { _isReadyToStart = value; }
        }

        private bool _hasStarted;
        /// <summary>
        /// Tells whether the transition has started
        /// </summary>
        public bool hasStarted
        {
            get { return _hasStarted; }
            private set { _hasStarted = value; }
        }

        /// <summary>
        /// The SpriteBatch for drawing the first texture
        /// </summary>
        private SpriteBatch _spriteBatch;
        public SpriteBatch spriteBatch
        {
            private get { return _spriteBatch; }
            set { _spriteBatch = value; }
        }

        /// <summary>
        /// The first texture to use
        /// </summary>
        private Texture2D _TextureA;
        public Texture2D textureA
        {
            private get { return _TextureA; }
            set { _TextureA = value; }
        }

        /// <summary>
        /// The second texture to use
        /// </summary>
        public Texture2D _TextureB;
        public Texture2D textureB
        {
            private get { return _TextureB; }
            set { _TextureB = value; }
        }

        /// <summary>
        /// Position of the texture
        /// </summary>
        public Vector2 texturePosition
        {
            private get { return _texturePosition; }
            set { _texturePosition = value; }
        }

        public Vector2 textureOffset
        {
            private get { return _textureOffset; }
            // Any assignment throws, so callers must never set this property. The getter always
            // returns Vector2.Zero.
            set { throw new NotImplementedException("PulseTransition doesn't currently support positioning offsets."); }
        }

        /// <summary>
        /// Rotation to apply to textureA
        /// </summary>
        private float _rotationA;
        public float rotationA
        {
            private get { return _rotationA; }
            set { _rotationA = value; }
        }

        /// <summary>
        /// Rotation to apply to textureB
        /// </summary>
        private float _rotationB;
        public float rotationB
        {
            private get { return _rotationB; }
            set { _rotationB = value; }
        }
        #endregion ITransition implmentation

        /// <summary>
        /// If true, this will use a Microsoft.Xna.Framework.Rectangle
        /// to position the textures. If false, it uses more precise
        /// Microsoft.Xna.Framework.Vector2 values for position, origin,
        /// and scale of the textures
        /// </summary>
        public bool useRectangle
        {
            get { return _useRectangle; }
            set { _useRectangle = value; }
        }

        /// <summary>
        /// The number of times the transition will pulse. Duh.
        /// </summary>
        private int _numberOfPulses;
        public int numberOfPulses
        {
            get { return _numberOfPulses; }
            set { _numberOfPulses = value; }
        }

        /// <summary>
        /// Time it takes to pulse in
        /// </summary>
        private double _pulseInDurration;
        public double pulseInDurration
        {
            get { return _pulseInDurration; }
            set { _pulseInDurration = value; }
        }

        /// <summary>
        /// Time it takes to pulse out
        /// </summary>
        private double _pulseOutDurration;
        public double pulseOutDurration
        {
            get { return _pulseOutDurration; }
            set { _pulseOutDurration = value; }
        }

        /// <summary>
        /// The delay it takes to change from pulsing 
        /// in to pulsing out
        /// </summary>
        private double _pulseDirectionChangeDelay;
        public double pulseDirectionChangeDelay
        {
            get { return _pulseDirectionChangeDelay; }
            set { _pulseDirectionChangeDelay = value; }
        }

        /// <summary>
        /// The time the transition fades out when
        /// it's done pulsing
        /// </summary>
        private double _endingFadeOutDurration;
        public double endingFadeOutDurration
        {
            get { return _endingFadeOutDurration; }
            set { _endingFadeOutDurration = value; }
        }

        /// <summary>
        /// A pulse is counted only when a PulsingIn phase finishes, so the sequence always ends on
        /// a PulsingIn. With numberOfPulses = 2 it runs: in (1), pause, out, pause, in (2), pause,
        /// ending fade.
        /// </summary>
        private PulseStateEnum currentPulseState;
        /// <summary>
        /// Remembers which direction the last pulse phase went, so BetweenPulses knows which
        /// direction to take next.
        /// </summary>
        private PulseStateEnum previousPulseDirectionState;

        /// <summary>
        /// Generic timer that changes depending on state
        /// </summary>
        private double currentTimer;

        /// <summary>
        /// The number of pulses that have happened so far
        /// </summary>
        private int numberOfCompletedPulses;

        /// <summary>
        /// The tint the draw for textureA
        /// </summary>
        public Color textureATint
        {
            get { return _textureATint; }
            set { _textureATint = value; }
        }
        
        /// <summary>
        /// The tint the draw for textureB
        /// </summary>
        public Color textureBTint
        {
            get { return _textureBTint; }
            set { _textureBTint = value; }
        }

        /// <summary>
        /// Rectangle to use if the transition is drawing rectangles
        /// Position is where the texture will land, origin is the
        /// offset from the position, size determines the scale
        /// </summary>
        public Rectangle textureARect
        {
            get { return _textureARect; }
            set { _textureARect = value; }
        }

        public Rectangle textureBRect
        {
            get { return _textureBRect; }
            set { _textureBRect = value; }
        }

        /// <summary>
        /// Position to use if the transition uses numeric positioning
        /// </summary>
        public Vector2 textureAPosition
        {
            get { return _textureAPosition; }
            set { _textureAPosition = value; }
        }

        public Vector2 textureBPosition
        {
            get { return _textureBPosition; }
            set { _textureBPosition = value; }
        }

        /// <summary>
        /// Origin for the texture to use.
        /// If texture is to be centered on the position
        /// set this to half width and half height respectively
        /// </summary>
        public Vector2 textureAOrigin
        {
            get { return _textureAOrigin; }
            set { _textureAOrigin = value; }
        }

        public Vector2 textureBOrigin
        {
            get { return _textureBOrigin; }
            set { _textureBOrigin = value; }
        }

        /// <summary>
        /// How the shape of the texture should be scewed
        /// </summary>
        public Vector2 scale
        {
            // None of the constructors set this, so it stays Vector2.One until assigned. It is
            // used only in position mode, where both textures share it. In rectangle mode the
            // rectangle size decides the scale instead.
            get { return _scale; }
            set { _scale = value; }
        }

        private bool onlyUseTextureB;

        /// <summary>
        /// Kept private so that callers can only build the object through the constructors that set
        /// every field.
        /// </summary>
        private PulseTransition()
        {
        }

        /// <summary>
        /// Basic constructor
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="textureARect"></param>
        /// <param name="textureBRect"></param>
        /// <param name="textureA"></param>
        /// <param name="textureB"></param>
        /// <param name="numberOfPulses"></param>
        /// <param name="pulseInDurration"></param>
        /// <param name="pulseOutDurration"></param>
        /// <param name="pulseDirectionChangeDelay"></param>
        /// <param name="endingFadeOutDurration"></param>
        /// <param name="textureATint"></param>
        /// <param name="textureBTint"></param>
        public PulseTransition(SpriteBatch spriteBatch,
                                Rectangle textureARect,
                                Rectangle textureBRect,
                                Texture2D textureA,
                                Texture2D textureB,
                                int numberOfPulses,
                                double pulseInDurration,
                                double pulseOutDurration,
                                double pulseDirectionChangeDelay,
                                double endingFadeOutDurration,
                                Color textureATint,
                                Color textureBTint)
            : this(spriteBatch, textureARect, textureBRect, textureA, textureB,
                    numberOfPulses, pulseInDurration, pulseOutDurration,
                    pulseDirectionChangeDelay, endingFadeOutDurration,
                    textureATint, textureBTint, false)
        {
        }

        /// <summary>
        /// Common basic constructor.
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="textureARect"></param>
        /// <param name="textureBRect"></param>
        /// <param name="textureA"></param>
        /// <param name="textureB"></param>
        /// <param name="numberOfPulses"></param>
        /// <param name="pulseInDurration"></param>
        /// <param name="pulseOutDurration"></param>
        /// <param name="pulseDirectionChangeDelay"></param>
        /// <param name="endingFadeOutDurration"></param>
        /// <param name="textureATint"></param>
        /// <param name="textureBTint"></param>
        /// <param name="onlyUseTextureB"></param>
        public PulseTransition(SpriteBatch spriteBatch,
                                Rectangle textureARect,
                                Rectangle textureBRect,
                                Texture2D textureA,
                                Texture2D textureB,
                                int numberOfPulses,
                                double pulseInDurration,
                                double pulseOutDurration,
                                double pulseDirectionChangeDelay,
                                double endingFadeOutDurration,
                                Color textureATint,
                                Color textureBTint,
                                bool onlyUseTextureB)
            : this(spriteBatch, true, 
                    textureARect, textureBRect,
                    Vector2.Zero, Vector2.Zero,
                    Vector2.Zero, Vector2.Zero,
                    textureA, textureB,
                    numberOfPulses, pulseInDurration, pulseOutDurration,
                    pulseDirectionChangeDelay, endingFadeOutDurration,
                    textureATint, textureBTint, onlyUseTextureB)
        {
        }

        /// <summary>
        /// Basic constructor
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="texturePosition"></param>
        /// <param name="textureOrigin"></param>
        /// <param name="textureA"></param>
        /// <param name="textureB"></param>
        /// <param name="numberOfPulses"></param>
        /// <param name="pulseInDurration"></param>
        /// <param name="pulseOutDurration"></param>
        /// <param name="pulseDirectionChangeDelay"></param>
        /// <param name="endingFadeOutDurration"></param>
        /// <param name="textureATint"></param>
        /// <param name="textureBTint"></param>
        /// <param name="onlyUseTextureB"></param>
        public PulseTransition(SpriteBatch spriteBatch,
                                Vector2 texturePosition,
                                Vector2 textureOrigin,
                                Texture2D textureA,
                                Texture2D textureB,
                                int numberOfPulses,
                                double pulseInDurration,
                                double pulseOutDurration,
                                double pulseDirectionChangeDelay,
                                double endingFadeOutDurration,
                                Color textureATint,
                                Color textureBTint,
                                bool onlyUseTextureB)
            : this(spriteBatch, texturePosition, texturePosition,
                    textureOrigin, textureOrigin, 
                    textureA, textureB,
                    numberOfPulses, pulseInDurration, pulseOutDurration,
                    pulseDirectionChangeDelay, endingFadeOutDurration,
                    textureATint, textureBTint, onlyUseTextureB)
        {
        }

        /// <summary>
        /// Basic constructor
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="textureAPosition"></param>
        /// <param name="textureBPosition"></param>
        /// <param name="textureAOrigin"></param>
        /// <param name="textureBOrigin"></param>
        /// <param name="textureA"></param>
        /// <param name="textureB"></param>
        /// <param name="numberOfPulses"></param>
        /// <param name="pulseInDurration"></param>
        /// <param name="pulseOutDurration"></param>
        /// <param name="pulseDirectionChangeDelay"></param>
        /// <param name="endingFadeOutDurration"></param>
        /// <param name="textureATint"></param>
        /// <param name="textureBTint"></param>
        public PulseTransition(SpriteBatch spriteBatch,
                                Vector2 textureAPosition,
                                Vector2 textureBPosition,
                                Vector2 textureAOrigin,
                                Vector2 textureBOrigin,
                                Texture2D textureA,
                                Texture2D textureB,
                                int numberOfPulses,
                                double pulseInDurration,
                                double pulseOutDurration,
                                double pulseDirectionChangeDelay,
                                double endingFadeOutDurration,
                                Color textureATint,
                                Color textureBTint,
                                bool onlyUseTextureB)
            : this(spriteBatch, false,
                    Rectangle.Empty, Rectangle.Empty,
                    textureAPosition, textureBPosition,
                    textureAOrigin, textureBOrigin,
                    textureA, textureB,
                    numberOfPulses, pulseInDurration, pulseOutDurration,
                    pulseDirectionChangeDelay, endingFadeOutDurration,
                    textureATint, textureBTint, onlyUseTextureB)
        {
        }

        /// <summary>
        /// Main constructor
        /// </summary>
        /// <param name="spriteBatch"></param>
        /// <param name="useRectangle"></param>
        /// <param name="textureARect"></param>
        /// <param name="textureBRect"></param>
        /// <param name="textureAPosition"></param>
        /// <param name="textureBPosition"></param>
        /// <param name="textureAOrigin"></param>
        /// <param name="textureBOrigin"></param>
        /// <param name="textureA"></param>
        /// <param name="textureB"></param>
        /// <param name="numberOfPulses"></param>
        /// <param name="pulseInDurration"></param>
        /// <param name="pulseOutDurration"></param>
        /// <param name="pulseDirectionChangeDelay"></param>
        /// <param name="endingFadeOutDurration"></param>
        /// <param name="textureATint"></param>
        /// <param name="textureBTint"></param>
        public PulseTransition(SpriteBatch spriteBatch,
                                bool useRectangle,
                                Rectangle textureARect,
                                Rectangle textureBRect,
                                Vector2 textureAPosition,
                                Vector2 textureBPosition,
                                Vector2 textureAOrigin,
                                Vector2 textureBOrigin,
                                Texture2D textureA,
                                Texture2D textureB,
                                int numberOfPulses,
                                double pulseInDurration,
                                double pulseOutDurration,
                                double pulseDirectionChangeDelay,
                                double endingFadeOutDurration,
                                Color textureATint,
                                Color textureBTint,
                                bool onlyUseTextureB)
        {
            try
            {
                this.spriteBatch = spriteBatch;
                this.onlyUseTextureB = onlyUseTextureB;

                this.useRectangle = useRectangle;
                this.textureARect = textureARect;
                this.textureBRect = textureBRect;
                this.textureAPosition = textureAPosition;
                this.textureBPosition = textureBPosition;
                this.textureAOrigin = textureAOrigin;
                this.textureBOrigin = textureBOrigin;
                this.textureA = textureA;
                this.textureB = textureB;
                this.textureATint = textureATint;
                this.textureBTint = textureBTint;

                this.numberOfPulses = numberOfPulses;
                this.pulseInDurration = pulseInDurration;
                this.pulseOutDurration = pulseOutDurration;
                this.pulseDirectionChangeDelay = pulseDirectionChangeDelay;
                this.endingFadeOutDurration = endingFadeOutDurration;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Always throws, so offsets cannot be used with this transition.
        /// </summary>
        public void SetPositionOffset(float X, float Y)
        {
            throw new NotImplementedException("PulseTransition doesn't currently support positioning offsets.");
        }

        public void Start()
        {
            // Reset(true) sets isReadyToStart, and it is cleared again below. It also sets isDone
            // to false, which raises TransitionDoneEvent if the previous run had finished.
            this.Reset();

            currentPulseState = PulseStateEnum.PulsingIn;
            // Update subtracts elapsed time before checking it, so the first UpdateAlpha call
            // always sees a timer below the full duration.
            currentTimer = pulseInDurration;
            currentTextureATint = textureATint;
            currentTextureBTint = textureBTint;
            // The pulse starts with textureA fully opaque and textureB fully transparent.
            currentTextureATint.A = 255;
            currentTextureBTint.A = 0;

            // The alpha is changed first and the tint is premultiplied afterwards, so the color
            // channels match the new alpha. This matches the premultiplied blending that
            // SpriteBatch uses by default in XNA 4.0.
            currentTextureATint = CommonGraphicRoutines.PreMultiplyAlpha(currentTextureATint);
            currentTextureBTint = CommonGraphicRoutines.PreMultiplyAlpha(currentTextureBTint);

            this.isReadyToStart = false;
            this.hasStarted = true;
        }

        public void Reset()
        {
            this.Reset(true);
        }

        /// <summary>
        /// Returns the transition to its idle state without drawing anything new. The tints are
        /// copied back unchanged and are not premultiplied until Start or Update runs. Pass false
        /// to reset without flagging the transition as ready.
        /// </summary>
        public void Reset(bool markReady)
        {
            this.isDone = false;
            this.hasStarted = false;

            currentPulseState = PulseStateEnum.None;
            numberOfCompletedPulses = 0;
            currentTimer = 0;
            currentTextureATint = textureATint;
            currentTextureBTint = textureBTint;

            this.isReadyToStart = markReady;
        }

        public void Update(GameTime gameTime)
        {
            // The timer also counts down in the None state. That does no harm, because every state
            // that reads it reloads it first.
            currentTimer -= gameTime.ElapsedGameTime.TotalSeconds;

            switch (currentPulseState)
            {
                case PulseStateEnum.PulsingIn:
                    //keep pulsing until the timer reaches zero
                    if (currentTimer <= 0)
                    {
                        // A pulse is counted only at this point. As a result, if numberOfPulses is
                        // zero or negative, one full pulse in still runs before the ending fade.
                        numberOfCompletedPulses++;
                        previousPulseDirectionState = currentPulseState;

                        currentPulseState = PulseStateEnum.BetweenPulses;
                        // When the timer is reloaded, any time it ran past zero in this frame is
                        // discarded rather than carried into the next state.
                        currentTimer = pulseDirectionChangeDelay;

                        currentTextureATint = textureATint;
                        currentTextureBTint = textureBTint;
                        // At the peak, textureA's tint is made fully transparent and textureB is
                        // fully opaque. These values are held through the pause that follows.
                        currentTextureATint.A = 0;
                        currentTextureBTint.A = 255;

                        currentTextureATint = CommonGraphicRoutines.PreMultiplyAlpha(currentTextureATint);
                        currentTextureBTint = CommonGraphicRoutines.PreMultiplyAlpha(currentTextureBTint);
                    }
                    else
                    {
                        UpdateAlpha(currentTimer, pulseInDurration, true);
                    }
                    break;
                case PulseStateEnum.PulsingOut:
                    if (currentTimer <= 0)
                    {
                        // The tints are left at the values from the last UpdateAlpha call, which
                        // is close to transparent but not exactly zero. They are held through the
                        // pause.
                        previousPulseDirectionState = currentPulseState;
                        currentPulseState = PulseStateEnum.BetweenPulses;
                        currentTimer = pulseDirectionChangeDelay;
                    }
                    else
                    {
                        UpdateAlpha(currentTimer, pulseOutDurration, false);
                    }
                    break;
                case PulseStateEnum.BetweenPulses:
                    if (currentTimer <= 0)
                    {
                        // Alternates direction only while pulses remain. Since pulses are counted
                        // only after a PulsingIn, this branch is always entered right after the
                        // final PulsingIn.
                        if (numberOfCompletedPulses < numberOfPulses)
                        {
                            currentPulseState = previousPulseDirectionState == PulseStateEnum.PulsingIn ? PulseStateEnum.PulsingOut : PulseStateEnum.PulsingIn;
                            // The next state loads its own duration. A duration of zero or less
                            // ends that state on the very next Update, so UpdateAlpha never
                            // divides by it.
                            currentTimer = currentPulseState == PulseStateEnum.PulsingIn ? pulseInDurration : pulseOutDurration;
                        }
                        else
                        {
                            currentPulseState = PulseStateEnum.EndingFadeOut;
                            currentTimer = endingFadeOutDurration;
                        }
                    }
                    break;
                case PulseStateEnum.EndingFadeOut:
                    if (currentTimer <= 0)
                    {
                        // After the transition finishes, the state stays at None, Update no longer
                        // changes the tints, and Draw keeps showing the last tints.
                        this.isDone = true;
                        currentPulseState = PulseStateEnum.None;
                    }
                    else
                    {
                        // Sets textureA back to full alpha. In this state textureB's alpha falls
                        // from 255 toward 0 as the timer runs down.
                        UpdateAlpha(currentTimer, endingFadeOutDurration, false);
                    }
                    break;
            }
        }

        /// <summary>
        /// Recomputes both tints from the base tints each time. textureA is always fully opaque,
        /// and textureB gets an alpha proportional to the remaining time. With reverse set, the
        /// ratio is inverted so the alpha rises instead.
        /// </summary>
        private void UpdateAlpha(double currentValue, double durration, bool reverse)
        {
            currentTextureATint = textureATint;
            currentTextureBTint = textureBTint;

            // The callers only get here with 0 < currentValue < durration, so the ratio lies
            // strictly between 0 and 1. Example: durration 2 and currentValue 0.5 give 0.25.
            // Reversed, that becomes 0.75, and the alpha is (byte)(255 * 0.75) = 191.
            float percentToFull = (float)(currentValue / durration);
            if (reverse == true)
                percentToFull = 1 - percentToFull;

            currentTextureATint.A = 255;
            // The byte cast truncates, so full alpha (255) is reached only through the
            // end-of-phase assignments and never here.
            currentTextureBTint.A = (byte)(255 * percentToFull);

            currentTextureATint = CommonGraphicRoutines.PreMultiplyAlpha(currentTextureATint);
            currentTextureBTint = CommonGraphicRoutines.PreMultiplyAlpha(currentTextureBTint);
        }

        /// <summary>
        /// This must be called between Begin and End on spriteBatch. The shown code does not read
        /// globalScale.
        /// </summary>
        public void Draw(GameTime gameTime, float globalScale)
        {
            // In rectangle mode the origin is Vector2.Zero, so any rotation turns around the
            // rectangle's top-left corner. In position mode the per-texture origin is used.
            if (useRectangle == true)
            {
                // With onlyUseTextureB set, textureA is never drawn, and only textureB's alpha
                // pulse is visible.
                if (onlyUseTextureB == false)
                {
                    spriteBatch.Draw(textureA, textureARect, null, currentTextureATint, rotationA, Vector2.Zero, SpriteEffects.None, 0);
                }
                // textureB is drawn after textureA so that it lies on top of it.
                spriteBatch.Draw(textureB, textureBRect, null, currentTextureBTint, rotationB, Vector2.Zero, SpriteEffects.None, 0);
            }
            else
            {
                if (onlyUseTextureB == false)
                {
                    spriteBatch.Draw(textureA, textureAPosition, null, currentTextureATint, rotationA, textureAOrigin, scale, SpriteEffects.None, 0);
                }
                spriteBatch.Draw(textureB, textureBPosition, null, currentTextureBTint, rotationB, textureBOrigin, scale, SpriteEffects.None, 0);
            }
        }
    }
}
