/*
 * Shows the credits screen as a story step: Start records that the credits were shown, hides the
 * background screen and adds a new credits screen to the screen manager, and the screen's
 * DoneEvent detaches the handler, unloads the screen and marks the step finished.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CircuitGame
{
    public class StoryCredits : StoryElement
    {
        private bool done = false;

        private global::CircuitGame.OtherScreens.CreditsScreen creditsScreen = null;

        public StoryCredits()
        {
        }

        public override void Start()
        {
            // indicate that the credits were seen once
            DataManagement.SetGameOption("creditsShown", true);

            global::CircuitGame.HelperRoutines.CommonScreenLoads.HideBackgroundScreen();

            this.creditsScreen = new global::CircuitGame.OtherScreens.CreditsScreen(true);
            this.creditsScreen.DoneEvent += new EventHandler(this.creditsScreen_DoneEvent);
            ScreenManager.GetInstance().AddScreen(this.creditsScreen, Microsoft.Xna.Framework.PlayerIndex.One);

            base.Start();
        }

        private void creditsScreen_DoneEvent(Object sender, EventArgs e)
        {
            // A new delegate for the same target and method compares equal, so this unsubscribes
            // the handler added in Start.
            this.creditsScreen.DoneEvent -= new EventHandler(creditsScreen_DoneEvent);
            this.creditsScreen.UnloadContent();

            this.creditsScreen = null;
            this.done = true;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void DrawInBatch(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (this.creditsScreen != null)
            {
                // The credits screen draws on its own, so the caller's batch is ended first and
                // then restarted with default Begin settings.
                spriteBatch.End();
                this.creditsScreen.Draw(gameTime);
                spriteBatch.Begin();
            }
            base.DrawInBatch(gameTime, spriteBatch);
        }

        public override void SkipToEnd()
        {
            if (this.creditsScreen != null)
            {
                // Only asks the screen to finish; IsAtEnd becomes true when DoneEvent arrives.
                this.creditsScreen.Done();
            }
            base.SkipToEnd();
        }

        public override bool IsAtEnd()
        {
            return this.done;
        }

        public override bool RequiresUserInputToContinue()
        {
            // Advances without a button press once the credits report done.
            return false;
        }
        public override void Reset()
        {
            this.done = false;
            base.Reset();
        }
    }
}
