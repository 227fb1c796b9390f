/*
 * Shows a still background for a fixed time or until skipped, and derives from it a loading splash
 * that runs a list of load items one after another. Each item's itemDone event starts the next
 * item and adds to a progress total, and the last one sets the global startup flag and finishes
 * the splash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CircuitGame
{
    public class StorySplashScreen : StoryElement
    {
        public bool autoTransition = true;

        private Vector2 backgroundPosition = Vector2.Zero;

        private float displayTimer;

        private bool fixedDisplayTime = true;

        private bool isDone = false;

        public StorySplashScreen(Texture2D backgroundTexture, float displayTime)
            : this(backgroundTexture, displayTime, true)
        {
        }
        public StorySplashScreen(Texture2D backgroundImage, float displayTime, bool autoTransition)
            : this(string.Empty, backgroundImage, displayTime, autoTransition)
        {
        }

        public StorySplashScreen(String backgroundImagePath, Texture2D backgroundImage, float displayTime, bool autoTransition)
        {
            try
            {
                this.backgroundImagePath = backgroundImagePath;
                this.backgroundTexture = backgroundImage;

                displayTimer = displayTime;

                this.autoTransition = autoTransition;

                // A zero display time disables the countdown, so the splash ends only through
                // SkipToEnd.
                if (displayTime == 0)
                {
                    this.fixedDisplayTime = false;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void Start()
        {
            // Lazily loads the background from its path when no texture was supplied; with
            // neither, nothing is drawn.
            if (this.backgroundTexture == null)
            {
                // load it
                if (!String.IsNullOrEmpty(this.backgroundImagePath))
                {
                    this.backgroundTexture = global::CircuitGame.HelperRoutines.CommonFileRoutines.BackgroundAssetLoader.GetOrLoadTexture(this.backgroundImagePath);
                }
            }
            base.Start();
        }

        public override void Update(GameTime gameTime)
        {
            // The countdown runs only for fixed-time splashes and stops once done.
            if (!this.isDone && fixedDisplayTime)
            {
                displayTimer -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (displayTimer <= 0)
                {
                    this.isDone = true;
                }
            }
            base.Update(gameTime);
        }
              
        public override void DrawInBatch(GameTime gameTime, SpriteBatch spriteBatch)
        {
            try
            {
                if (this.backgroundTexture != null)
                {
                    spriteBatch.Draw(backgroundTexture, backgroundPosition, Microsoft.Xna.Framework.Color.White);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool AllowSkip(StorySkipTypeEnum storySkipType)
        {
            // Cancel is refused; every other skip type is allowed.
            if (storySkipType == StorySkipTypeEnum.Cancel)
            {
                return false;
            }
            return true;
        }

        public override bool RequiresUserInputToContinue()
        {
            // A splash that auto-transitions continues without a button press.
            return !this.autoTransition;
        }

        public override void Reset()
        {
            this.isDone = false;
            base.Reset();
        }

        public override bool IsAtEnd()
        {
            return this.isDone;
        }

        public override void SkipToEnd()
        {
            this.isDone = true;
            base.SkipToEnd();
        }
    }

    public class LoadingScreenSpash : StorySplashScreen
    {
        /// <summary>
        /// Event data carrying the load item that reported progress.
        /// </summary>
        public class ItemDoneEvent : EventArgs
        {
            private LoadScreenItem _Item;
            public LoadScreenItem Item 
            {
                get
                {
                    return this._Item;
                }
                private set
                {
                    this._Item = value;
                }
            }
            public ItemDoneEvent(LoadScreenItem Item)
            {
                this.Item = Item;
            }
        }

        /// <summary>
        /// These fields hide the base class's private fields of the same names; the overrides here
        /// use these copies.
        /// </summary>
        private bool isDone = false;
        private float percentComplete = 0.0f;
        private float percentCompleteCurrent = 0.0f;

        private List<StoryElement> loadItemList = new List<StoryElement>();

        private Vector2 backgroundPosition = Vector2.Zero;
        private Int32 currentStoryIndex = -1;

        protected Texture2D defaultBackgroundTexture = null;

        /// <summary>
        /// The base gets a zero display time, so its own countdown never ends this splash.
        /// </summary>
        public LoadingScreenSpash(Texture2D defaultBackgroundImage) : base(defaultBackgroundImage, 0.0f, true)
        {
            try
            {
                this.backgroundTexture = defaultBackgroundImage;
                this.defaultBackgroundTexture = this.backgroundTexture;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandlePlayerInput(InputState input)
        {
            if (currentStoryIndex >= 0)
            {
                // Forwards input to the current item but ignores its result, always returning the
                // base value false.
                this.loadItemList[currentStoryIndex].HandlePlayerInput(input);
            }

            return base.HandlePlayerInput(input);
        }

        public override void Update(GameTime gameTime)
        {
            if (!isDone)
            {
                // The first Update starts item 0, so at least one item must have been added by
                // then.
                if (this.currentStoryIndex == -1)
                {
                    this.currentStoryIndex = 0;
                    // Each item's background replaces the splash's own texture as that item
                    // starts.
                    backgroundTexture = this.loadItemList[currentStoryIndex].backgroundTexture;
                    this.loadItemList[currentStoryIndex].Start();
                }

                if (currentStoryIndex >= 0)
                {
                    this.loadItemList[currentStoryIndex].Update(gameTime);
                }
            }
            base.Update(gameTime);
        }

        public override void DrawInBatch(GameTime gameTime, SpriteBatch spriteBatch)
        {
            try
            {
                if (backgroundTexture != null)
                {
                    spriteBatch.Draw(backgroundTexture, backgroundPosition, Microsoft.Xna.Framework.Color.White);
                    if (currentStoryIndex >= 0)
                    {
                        loadItemList[currentStoryIndex].DrawInBatch(gameTime, spriteBatch);
                    }
                }

                if (currentStoryIndex >= 0)
                {
                    loadItemList[currentStoryIndex].DrawInBatch(gameTime, spriteBatch);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void AddItem(LoadScreenItem storyItem)
        {
            // Subscribes before adding so progress and completion events from every item reach
            // this splash.
            storyItem.itemDone += this.storyItem_itemDone;
            storyItem.subItemDone += this.storyItem_subItemDone;

            loadItemList.Add(storyItem);
        }

        public override void Reset()
        {
            this.isDone = false;
            // Returning the index to -1 makes the next Update restart from the first item.
            this.currentStoryIndex = -1;

            base.Reset();
        }

        public override bool IsAtEnd()
        {
            return this.isDone;
        }

        public override bool AllowSkip(StorySkipTypeEnum storySkipType)
        {
            // Loading cannot be skipped by any skip type.
            return false;
        }

        public override void SkipToEnd()
        {
            this.isDone = true;

            base.SkipToEnd();
        }

        void storyItem_subItemDone(object sender, ItemDoneEvent e)
        {
            // Scales the item's own progress to its share of the whole: if the item reports 0.5
            // and there are 4 items, the current fraction is 0.125.
            percentCompleteCurrent = e.Item.GetCompletedPercentage();
            percentCompleteCurrent /= loadItemList.Count();
        }

        void storyItem_itemDone(object sender, EventArgs e)
        {
            // Each finished item adds an equal share, 1 divided by the item count, to the running
            // total.
            percentCompleteCurrent = 1.0f / loadItemList.Count();
            percentComplete += percentCompleteCurrent;
            percentCompleteCurrent = 0;

            // Completing the last item ends loading; otherwise the next item is started right away
            // from inside the event.
            if (currentStoryIndex >= (loadItemList.Count() - 1))
            {
                global::CircuitGame.GlobalSettings.gameStartupComplete = true;
                this.isDone = true;
            }
            else
            {
                currentStoryIndex++;
                backgroundTexture = this.loadItemList[currentStoryIndex].backgroundTexture;
                this.loadItemList[currentStoryIndex].Start();
            }
        }
    }
}
