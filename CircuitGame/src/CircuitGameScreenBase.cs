using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CircuitGame;
using CircuitGame.GameScreens;
using CircuitGame.HelperRoutines;
using CircuitGame.CGInterfaces;

namespace CircuitGame
{
    /// <summary>
    /// One layer of the ScreenManager's stack. A screen fades on over TransitionOnTime when added,
    /// fades off over TransitionOffTime when it exits or a non-popup screen covers it, and takes
    /// itself out of the manager once it has faded off after ExitScreen.
    /// </summary>
    public abstract class GameScreen
    {
        public ScreenManager ScreenManager { get; set; }

        /// <summary>
        /// The player the screen takes input from; null lets any player control it.
        /// </summary>
        public PlayerIndex? ControllingPlayer { get; set; }

        /// <summary>
        /// Starts at TransitionOn. CountDown, set by a game screen, is kept by Update while the
        /// screen is neither exiting nor covered.
        /// </summary>
        public ScreenState ScreenState { get; protected set; }

        public TimeSpan TransitionOnTime { get; set; }
        public TimeSpan TransitionOffTime { get; set; }

        /// <summary>
        /// 0 when fully on, 1 when fully off; a new screen starts off.
        /// </summary>
        public float TransitionPosition { get; protected set; } = 1;

        /// <summary>
        /// 255 when fully on, 0 when fully off.
        /// </summary>
        public byte TransitionAlpha
        {
            get { return (byte)(255 - TransitionPosition * 255); }
        }

        /// <summary>
        /// A popup leaves the screens below it uncovered, so they stay drawn.
        /// </summary>
        public bool IsPopup { get; protected set; }

        /// <summary>
        /// A modal screen takes the focus from every screen below it.
        /// </summary>
        public bool IsModal { get; protected set; } = true;

        public bool IsExiting { get; protected internal set; }

        public bool IsVisible { get; set; } = true;

        /// <summary>
        /// Kept by Update from the manager's flag: true while a screen above has the focus.
        /// </summary>
        protected bool otherScreenHasFocus;

        public bool IsScreenActive
        {
            get
            {
                return !otherScreenHasFocus &&
                       (ScreenState == ScreenState.TransitionOn || ScreenState == ScreenState.Active);
            }
        }

        /// <summary>
        /// Raised when a popup has taken itself out of the manager through ExitScreen, not when
        /// other code calls ScreenManager.RemoveScreen on it.
        /// </summary>
        public event EventHandler PopupScreenRemoved;

        public virtual void Initialize() { }

        public virtual void LoadContent() { }

        public virtual void UnloadContent() { }

        public virtual void AddEventHandlers() { }

        public virtual void RemoveEventHandlers() { }

        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            this.otherScreenHasFocus = otherScreenHasFocus;

            if (IsExiting)
            {
                ScreenState = ScreenState.TransitionOff;
                if (!MoveTransition(gameTime, TransitionOffTime, 1))
                {
                    Remove();
                }
            }
            else if (coveredByOtherScreen)
            {
                ScreenState = MoveTransition(gameTime, TransitionOffTime, 1) ? ScreenState.TransitionOff : ScreenState.Hidden;
            }
            else
            {
                // The fade goes on during a countdown, but the state stays CountDown.
                bool transitioning = MoveTransition(gameTime, TransitionOnTime, 0);
                if (ScreenState != ScreenState.CountDown)
                {
                    ScreenState = transitioning ? ScreenState.TransitionOn : ScreenState.Active;
                }
            }
        }

        public virtual void HandleInput(InputState input) { }

        public virtual void Draw(GameTime gameTime) { }

        /// <summary>
        /// Without an off-transition the screen leaves at once; otherwise it fades off and Update
        /// removes it when the fade ends.
        /// </summary>
        public virtual void ExitScreen()
        {
            if (TransitionOffTime == TimeSpan.Zero)
            {
                Remove();
            }
            else
            {
                IsExiting = true;
            }
        }

        private void Remove()
        {
            ScreenManager.RemoveScreen(this);

            if (IsPopup && PopupScreenRemoved != null)
            {
                PopupScreenRemoved(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Steps TransitionPosition toward target by this frame's share of time (a zero time
        /// arrives at once). Returns true while it has not yet arrived.
        /// </summary>
        private bool MoveTransition(GameTime gameTime, TimeSpan time, float target)
        {
            float step = time == TimeSpan.Zero ? 1 : (float)(gameTime.ElapsedGameTime.TotalSeconds / time.TotalSeconds);

            if (TransitionPosition < target)
            {
                TransitionPosition = Math.Min(target, TransitionPosition + step);
            }
            else
            {
                TransitionPosition = Math.Max(target, TransitionPosition - step);
            }
            return TransitionPosition != target;
        }
    }
}
