/*
 * Groups several AnimSprite instances and forwards calls to the one chosen by setAnim, while
 * Update advances every one of them. SourceRect, setReverse and PlayOnce act on the selected
 * sprite only, so unselected animations keep running in the background.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace CircuitGame
{
    public class AnimSpriteContainer
    {
        #region Field Region
        
        /// <summary>
        /// Every constructor adds at least one sprite, so index 0 is valid from the start. The
        /// two-texture constructors add two independent sprites, each with its own single-sheet
        /// grid.
        /// </summary>
        public List<AnimSprite> animSprites = new List<AnimSprite>();  
      
        int spriteIndex = 0;
        #endregion

        #region Property Region

        public Rectangle SourceRect
        {
            get { return animSprites[spriteIndex].SourceRect; }
        }

        #endregion

        #region Constructor Region

        public AnimSpriteContainer(Texture2D texture, int dimX, int dimY)
        {
            animSprites.Add(new AnimSprite(texture, dimX, dimY));
        }

        public AnimSpriteContainer(Texture2D texture, Texture2D texture2, int dimX, int dimY)
        {
            animSprites.Add(new AnimSprite(texture, dimX, dimY));
            animSprites.Add(new AnimSprite(texture2, dimX, dimY));
        }

        public AnimSpriteContainer(Texture2D texture, int dimX, int dimY, float durration)
        {
            animSprites.Add(new AnimSprite(texture, dimX, dimY, durration));
        }

        public AnimSpriteContainer(Texture2D texture, Texture2D texture2, int dimX, int dimY, float durration)
        {
            animSprites.Add(new AnimSprite(texture, dimX, dimY, durration));
            animSprites.Add(new AnimSprite(texture2, dimX, dimY, durration));
        }

        public AnimSpriteContainer(AnimSprite animSprite)
        {
            animSprites.Add(animSprite);
        }
        #endregion

        /// <summary>
        /// All sprites advance on every tick, including those not selected, so after setAnim the
        /// newly selected sprite shows whatever frame its own clock has reached.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            foreach (AnimSprite anim in animSprites)
            {
                anim.Update(gameTime);
            }
        }

        /// <summary>
        /// Only indexes inside the list are accepted; any other value throws and leaves the current
        /// selection unchanged.
        /// </summary>
        public void setAnim(int index)
        {
            if (index < 0 || index >= animSprites.Count)
            {
                throw new IndexOutOfRangeException("there aren't that many Animations in this AnimSpriteContainer");
            }
            spriteIndex = index;
        }

        public void setReverse(bool reverse)
        {
            animSprites[spriteIndex].setReverse(reverse);
        }

        public void PlayOnce(animFinishedDelegate animFinishedMethod)
        {
            animSprites[spriteIndex].PlayOnce(animFinishedMethod);
        }

        /// <summary>
        /// plays the animation sprite once, then returns to idle.
        /// 
        /// animationFinished is used to get back an eventual callback with the
        /// anim sprite container that has just finished playing.
        /// </summary>
        public void PlayOnce(animFinishedDelegate animFinishedMethod, animTransitionDelegate animTransitionMethod, int animTransitionFrame)
        {
            // The call goes to the sprite selected at this moment; a later setAnim does not stop
            // it, and subsequent calls go to the newly selected sprite.
            animSprites[spriteIndex].PlayOnce(animFinishedMethod, animTransitionMethod, animTransitionFrame);
        }
    }
}
