/*
 * Shows a countdown as text. A Timer counts the time down, and each Update while the timer runs
 * turns the remaining seconds into counterTitle, which Draw renders centered on the given
 * position. The static font must be loaded through LGC before any Clock is constructed, because
 * the constructor already measures the text. When the timer ends, timerFinished replaces the text
 * and invokes the callback passed to the constructor.
 */
using System;
using System.Globalization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;

namespace CircuitGame
{
    public class Clock
    {
        #region field definitions
        private String counterTitle;
        private Vector2 position = Vector2.Zero;
        private Vector2 origin = Vector2.Zero;
        private static SpriteFont font;
        private float counterScale = 1.25f;
        private Int32 titleSize;
        private Timer timer;
        #endregion

        #region PublicProperties
        public Color Color { get; set; }
        #endregion

        #region Events
        public delegate void clockFinishedDelegate();
        public clockFinishedDelegate clockFinished;
        #endregion

        public Clock(float timeTotal, Vector2 position, clockFinishedDelegate clockFinishedMethod)
        {
            this.position = position;
            this.Color = Color.White;
            // The text scale grows with the screen; for example, a ScreenScale of 2 gives 1.25 × 2
            // = 2.5.
            counterScale *= GlobalSettings.ScreenScale;

            // timerFinished is handed to the Timer as its completion callback, so the clock reacts
            // when the countdown ends.
            this.timer = new Timer(timeTotal, timerFinished);

            this.clockFinished += clockFinishedMethod;


            SetClockValue(timeTotal);
            // The text length is remembered so that Update re-centers only when the length
            // changes.
            titleSize = counterTitle.Length;
            CenterTitle();
        }

        private void CenterTitle()
        {
            // The origin is half the measured text size, so Draw places the center of the text at
            // position rather than its top-left corner.
            origin = (Vector2)font.MeasureString(counterTitle);
            origin = origin / 2;
            Vector2 bounds = font.MeasureString(counterTitle);
        }

        #region Event Handlers
        public void timerFinished()
        {
            counterTitle = "finished";
            // The delegate is invoked without a null check, so the callback given to the
            // constructor must not be null.
            clockFinished();
        }

        public void Start()
        {
            this.timer.StartTimer();
        }
        public void Stop()
        {
            this.timer.StopTimer();
        }

        #endregion
        #region Content Management
        public static void LGC(ContentManager content, GraphicsDevice graphics)
        {
            #region Load static fonts
            if (font == null)
            {
                font = ScreenManager.GetInstance().nuMilitia18Font;
            }
            #endregion
        }
        #endregion
        #region Update Methods
        public void Update(GameTime gameTime)
        {
            if (this.timer.enabled)
            {
                this.timer.Update(gameTime);
                // This line runs only while the timer is enabled, so a stopped clock keeps showing
                // its last value.
                SetClockValue(timer.getTimeLeft());
                // Measuring again every frame is avoided; for example, going from "10.00" to
                // "9.99" shortens the text from 5 to 4 characters and triggers re-centering.
                if (counterTitle.Length != titleSize)
                {
                    titleSize = counterTitle.Length;
                    CenterTitle();
                }
            }
        }

        /// <summary>
        /// Larger values get coarser formats. 125.7 gives "2:05", and 45.9 gives "45" because the
        /// cast truncates. 12.34 gives "12.3", and 10 or less gives two decimals, such as "9.50".
        /// Exactly 60 falls into the second branch and shows "60".
        /// </summary>
        public void SetClockValue(float timeLeft)
        {
            if (timeLeft > 60)
            {
                Int32 temp = (Int32)timeLeft;
                counterTitle = String.Format(CultureInfo.InvariantCulture, "{0:D}:{1:D2}", temp/60, temp%60);
            }
            else if (timeLeft > 30)
            {
                counterTitle = String.Format(CultureInfo.InvariantCulture, "{0:D}", (Int32)timeLeft);
            }
            else if (timeLeft > 10)
            {
                counterTitle = String.Format(CultureInfo.InvariantCulture, "{0:F1}", timeLeft);
            }
            else
            {
                counterTitle = String.Format(CultureInfo.InvariantCulture, "{0:F2}", timeLeft);
            };
        }
        #endregion
        #region Render Methods
        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.DrawString(font, counterTitle, position, Color, 0, origin, counterScale, SpriteEffects.None, 0);
        }
        #endregion

        #region Public Methods
        public float getTimeLeft()
        {
            return timer.getTimeLeft();
        }
        #endregion

    }
}
