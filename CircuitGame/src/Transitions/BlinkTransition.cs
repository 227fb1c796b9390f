/*
 * Runs a timed blink as a sequence of events and draws nothing itself. Start resets the transition
 * and sets its times; each later Update adds the frame's elapsed milliseconds to two counters. It
 * raises ToggleTransitionEvent each time the interval counter reaches nextTransitionTime, and sets
 * isDone once the running total reaches endTransitionTime. An optional start offset holds all
 * counting back first, and Update does nothing before Start or after it is done.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CircuitGame;


namespace CircuitGame.Transitions
{
    public class BlinkTransition : CGInterfaces.ITransition, CGInterfaces.ITransitionCore
    {
        /// <summary>
        /// Default interval in milliseconds between toggles, used when Start is called with only an
        /// end time.
        /// </summary>
        private double _timeBetweenTransitions = 100;

        /// <summary>
        /// Raised once per run, from the isDone setter, when the total elapsed time reaches
        /// endTransitionTime.
        /// </summary>
        public event EventHandler TransitionDoneEvent;
        /// <summary>
        /// Raised each time an interval passes before the end time; Draw renders nothing, so any
        /// visible change comes from the handlers.
        /// </summary>
        public event EventHandler ToggleTransitionEvent;

        bool _isDone;
        public bool isDone
        {
            get { return _isDone; }
            private set
            {
                // True only when the value actually changes. Setting true twice raises the event
                // once, and a change back to false, such as from Reset, does not raise it.
                Boolean old_isDone = _isDone != value;

                _isDone = value;

                if (old_isDone && value && TransitionDoneEvent != null)
                {
                    TransitionDoneEvent(this, null);
                }
            }
        }

        bool _isReadyToStart;
        /// <summary>
        /// Reset() sets this true and Start sets it false, so it reads true only between a reset
        /// and the next start.
        /// </summary>
        public bool isReadyToStart
        {
            get { return _isReadyToStart; }
            private set
            {
                _isReadyToStart = value;
            }
        }

        bool _hasStarted;
        /// <summary>
        /// Gates Update together with isDone: Start sets it and Reset clears it.
        /// </summary>
        public bool hasStarted
        {
            get
            {
                return _hasStarted;
            }
            private set
            {
                _hasStarted = value;
            }
        }

        double _timeStartOffset;
        /// <summary>
        /// Delay before counting begins; Update subtracts elapsed game time from it in seconds,
        /// while every other time here is in milliseconds.
        /// </summary>
        public double timeStartOffset
        {
            get
            {
                return _timeStartOffset;
            }
            private set
            {
                _timeStartOffset = value;
            }
        }

        public double timeBetweenTransitions
        {
            get
            {
                return _timeBetweenTransitions;
            }
            set
            {
                _timeBetweenTransitions = value;
            }
        }

        double _endTransitionTime;
        /// <summary>
        /// Milliseconds of counting after any start delay; once totalElapsedTime reaches it, the
        /// transition is done.
        /// </summary>
        public double endTransitionTime
        {
            get
            {
                return _endTransitionTime;
            }
            set
            {
                _endTransitionTime = value;
            }
        }

        double _nextTransitionTime;
        /// <summary>
        /// Threshold compared with timeSinceLastTransition; Start sets it to the same value as
        /// timeBetweenTransitions.
        /// </summary>
        public double nextTransitionTime
        {
            get
            {
                return _nextTransitionTime;
            }
            set
            {
                _nextTransitionTime = value;
            }
        }

        double _timeSinceLastTransition;
        /// <summary>
        /// Zeroed on each toggle rather than reduced by the interval, so any overshoot past the
        /// threshold is dropped.
        /// </summary>
        public double timeSinceLastTransition
        {
            get
            {
                return _timeSinceLastTransition;
            }
            private set
            {
                _timeSinceLastTransition = value;
            }
        }

        #region Unimplemented
        public SpriteBatch spriteBatch { set { } }

        public Texture2D textureA { set { } }

        public Texture2D textureB { set { } }

        public Vector2 texturePosition { set { } }

        public void Start(double endTimeMS)
        {
            Start(endTimeMS, timeBetweenTransitions);
        }

        public void Start(double endTimeMS, double timeBetweenTransitions)
        {
            Start(endTimeMS, timeBetweenTransitions, 0);
        }

        public void Start(double endTimeMS, double timeBetweenTransitions, double timeStartOffset)
        {
            try
            {
                // Reset runs first so a transition can be restarted mid-run; isDone returning to
                // false raises no event.
                Reset();
                this.timeStartOffset = timeStartOffset;
                timeSinceLastTransition = 0;
                nextTransitionTime = timeBetweenTransitions;
                endTransitionTime = endTimeMS;
                this.timeBetweenTransitions = timeBetweenTransitions;
                isReadyToStart = false;
                hasStarted = true;

                //setup inDelayStart to handle time based delays prior to start
                if (this.timeStartOffset > 0)
                {
                    // Only a positive offset enters the delay phase; with zero, counting starts on
                    // the first Update.
                    inDelayStart = true;
                    startDelayTimer = this.timeStartOffset;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void Reset()
        {
            Reset(true);
        }

        /// <summary>
        /// markReady chooses the value of isReadyToStart; Reset() passes true.
        /// </summary>
        public void Reset(bool markReady)
        {
            try
            {
                isDone = false;
                hasStarted = false;
                totalElapsedTime = 0;
                timeSinceLastTransition = 0;
                nextTransitionTime = 0;
                endTransitionTime = 0;
                isReadyToStart = markReady;
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// True while the start offset is counting down; Start sets it only for a positive offset.
        /// </summary>
        bool inDelayStart;
        /// <summary>
        /// Milliseconds counted since the delay ended, compared against endTransitionTime.
        /// </summary>
        double totalElapsedTime;

        double startDelayTimer;

        public void Update(GameTime gameTime)
        {
            try
            {
                if (hasStarted && !isDone)
                {
                    if (inDelayStart)
                    {
                        // The offset is decreased by seconds of game time.
                        startDelayTimer -= gameTime.ElapsedGameTime.TotalSeconds;

                        if (startDelayTimer <= 0)
                        {
                            inDelayStart = false;
                            // The frame that ends the delay returns before counting, so its
                            // elapsed time is not added to totalElapsedTime.
                            return;
                        }
                    }
                    else
                    {
                        double elapsedMS = gameTime.ElapsedGameTime.TotalMilliseconds;
                        totalElapsedTime += elapsedMS;

                        // Example with end 1000, interval 100 and steady 20 ms frames: the
                        // interval counter reaches 100 on every fifth frame and toggles. On the
                        // fiftieth frame the total reaches 1000, which fails this test, so that
                        // frame sets isDone instead of making a tenth toggle, giving nine toggles
                        // in all.
                        if (totalElapsedTime < endTransitionTime)
                        {
                            timeSinceLastTransition += elapsedMS;

                            if (timeSinceLastTransition >= nextTransitionTime)
                            {
                                timeSinceLastTransition = 0;

                                if (ToggleTransitionEvent != null)
                                    ToggleTransitionEvent(this, null);
                            }
                        }
                        else
                        {
                            // Going through the setter raises TransitionDoneEvent here once; after
                            // that, Update skips its body because isDone is true.
                            isDone = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Renders nothing; the transition acts only through its events.
        /// </summary>
        public void Draw(GameTime gameTime, float globalScale)
        {

        }

        public Vector2 textureOffset
        {
            set { throw new NotImplementedException(); }
        }

        public void SetPositionOffset(float X, float Y)
        {
            throw new NotImplementedException();
        }

        public float rotationA
        {
            set { throw new NotImplementedException(); }
        }

        public float rotationB
        {
            set { throw new NotImplementedException(); }
        }

        public Vector2 textureAPosition
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public Vector2 textureBPosition
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }


        public Vector2 textureAOrigin
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public Vector2 textureBOrigin
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public Vector2 scale
        {
            set { throw new NotImplementedException(); }
        }

        #endregion
    }
}
