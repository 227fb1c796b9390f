/*
 * Shows a story page made of typed text lines, optionally over a background image that fades in.
 * Start starts the fade timer, and Update advances it; in this class only SkipToEnd moves the
 * lines' character counts, filling them all, which also makes IsAtEnd true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CircuitGame
{
    public class StoryText : StoryElement
    {
        public characters character;
        public Vector2 screenPosition;
        public List<StoryTextLine> textLines = new List<StoryTextLine>();
        public TutorialImages storyImages;
        public Texture2D backgroundImage;

        public float fadeDelay = 1.0f; //in seconds
        public float fadeTime = 2.0f; //in seconds

        public Vector2 backgroundPosition = Vector2.Zero;

        public StoryText()
            : this((Texture2D)null)
        {
        }

        public StoryText(Texture2D BackgroundImage)
            : this(new Vector2(200, 200), BackgroundImage)
        {
        }

        public StoryText(Vector2 screenPosition)
            : this(screenPosition, (Texture2D)null)
        {
        }

        public StoryText(Vector2 screenPosition, Texture2D BackgroundImage)
        {
            this.screenPosition = screenPosition;
            this.backgroundImage = BackgroundImage;
        }

        public override void DrawInBatch(GameTime gameTime, SpriteBatch spriteBatch)
        {
            try
            {
                if (this.backgroundImage != null)
                {
                    Microsoft.Xna.Framework.Color newColor = new Microsoft.Xna.Framework.Color(255, 255, 255, 255);

                    // Timer elapsed time is compared directly with fadeDelay and fadeTime, so they
                    // share units; the image stays transparent until fadeDelay has passed.
                    if (!this.IsAtEnd() && (fadeDelay > this.fadeTimer.getTimeElapsed()))
                    {
                        newColor.A = (byte)0;
                    }
                    else if (this.IsAtEnd() || ((fadeDelay + fadeTime) < this.fadeTimer.getTimeElapsed()))
                    {
                        newColor.A = (byte)255;
                    }
                    else
                    {
                        // Linear fade: with fadeDelay 1, fadeTime 2 and 2 elapsed, alpha is 0.5 ×
                        // 255, or 127 after the byte cast.
                        float newTimeElapsed = this.fadeTimer.getTimeElapsed() - fadeDelay;
                        newColor.A = (byte)((newTimeElapsed / fadeTime) * 255);
                    }
                    // Premultiplies the colour by its alpha before drawing.
                    newColor = global::CircuitGame.HelperRoutines.CommonGraphicRoutines.PreMultiplyAlpha(newColor);
                    spriteBatch.Draw(this.backgroundImage, backgroundPosition, newColor);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void SkipToEnd()
        {
            try
            {
                if (this.textLines != null && this.textLines.Count > 0)
                {
                    for (Int32 lineCounter = textLines.Count, lineIndex = 0; lineIndex < lineCounter; lineIndex++)
                    {
                        StoryTextLine storyTextLine = this.textLines[lineIndex];
                        storyTextLine.ShowAll();
                    }
                }
                base.SkipToEnd();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void Start()
        {
            try
            {
                this.fadeTimer.StartTimer();
                base.Start();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool IsAtEnd()
        {
            try
            {
                // True only when every line's character count has reached its text length; with no
                // lines it is immediately true.
                if (this.textLines != null && this.textLines.Count > 0)
                {
                    for (Int32 lineCounter = textLines.Count, lineIndex = 0; lineIndex < lineCounter; lineIndex++)
                    {
                        StoryTextLine storyTextLine = this.textLines[lineIndex];
                        if (storyTextLine.charNum < storyTextLine.text.Length)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void Reset()
        {
            if (this.textLines != null && this.textLines.Count > 0)
            {
                for (Int32 lineCounter = textLines.Count, lineIndex = 0; lineIndex < lineCounter; lineIndex++)
                {
                    StoryTextLine storyTextLine = this.textLines[lineIndex];
                    // Rewinds each line's typing, and the base Reset then gives the fade a new
                    // timer, which Start must start again.
                    storyTextLine.resetCharNum();
                }
            }
            base.Reset();
        }

        public override void Update(GameTime gameTime)
        {
            try
            {
                this.fadeTimer.Update(gameTime);
                base.Update(gameTime);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
