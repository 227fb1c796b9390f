/*
 * Base class for story steps: the defaults finish at once, allow every skip type, wait for user
 * input, ignore input and draw nothing, so subclasses override only the parts they use.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CircuitGame
{
    public class StoryElement
    {
        public Texture2D backgroundTexture;

        protected Timer fadeTimer = new Timer(100);
        protected string backgroundImagePath = String.Empty;

        public virtual bool AllowSkip(StorySkipTypeEnum storySkipType)
        {
            return true;
        }

        public virtual void SkipToEnd()
        {
        }

        public virtual bool IsAtEnd()
        {
            return true;
        }

        public virtual bool RequiresUserInputToContinue()
        {
            return true;
        }

         public virtual void Reset()
        {
            // Replaces the timer instead of rewinding it, so subclasses that use it must start it
            // again.
            this.fadeTimer = new Timer(100);
        }
             
        //This is called on show so thatb the Update wont go on prior to start 
        public virtual void Start()
        {
        }

        public virtual bool HandlePlayerInput(InputState input)
        {
            return false;
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        public virtual void DrawInBatch(GameTime gameTime, SpriteBatch spriteBatch)
        {

        }
    }
}
