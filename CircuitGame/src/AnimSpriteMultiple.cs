/*
 * Runs one sprite sheet at many phases at once, one per board position slot, so neighbouring slots
 * show the same animation staggered in time. The constructor builds two rows of colCount FrameInfo
 * entries whose starting frames step backward through the animation. Update advances each entry's
 * own clock, and PositionSourceRect maps a board position to one entry and returns its cell
 * through IndexedSourceRect. PlayOnce puts every entry back to its starting phase.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CircuitGame
{
    public class AnimSpriteMultiple : AnimSprite
    {
        #region structs
        /// <summary>
        /// The clock and frame of one slot. Because it is a struct, each change is made on a copy
        /// that must be written back into the list.
        /// </summary>
        private struct FrameInfo
        {
            public float startingElapsedTime;
            public float currentElapsedTime;
            public int startingFrame;
            public int currentFrame;
            public FrameInfo(float startingElapsedTime, int startingFrame)
            {
                this.startingElapsedTime = startingElapsedTime;
                this.currentElapsedTime = startingElapsedTime;
                this.startingFrame = startingFrame;
                this.currentFrame = startingFrame;
            }
            public override string ToString()
            {
                return "Current Frame: " + this.currentFrame.ToString();
            }
        }
        #endregion


        private List<FrameInfo> currentFrameList;

        private int colCount;

        #region properity
        /// <summary>
        /// Position X minus 1 selects the entry within a row, and position Y minus 1 chooses the
        /// row. Odd column values use the second block of colCount entries; even values and values
        /// of zero or less use the first. With colCount 8, position (3, 2) gives row 2 and col 1,
        /// which is odd, so entry 10.
        /// </summary>
        public Rectangle PositionSourceRect(Vector2 boardPosition)
        {
            int frameListIndex = 0;
            int row = (int)boardPosition.X - 1;
            int col = (int)boardPosition.Y - 1;
            int preColOffset = 0;
            if (col > 0)
            {
                // IEEERemainder of an odd number by 2 is 1 or -1, hence the absolute value before
                // the test.
                double rem = Math.Abs(Math.IEEERemainder(col, 2));
                if (rem != 0)
                {
                    preColOffset = 1;
                }
            }
            if (preColOffset == 0)
            {
                frameListIndex = row;
            }
            else
            {

                frameListIndex = row + colCount;
            }

            return IndexedSourceRect(frameListIndex);
        }

        /// <summary>
        /// Uses the same cell arithmetic as SourceRect, applied to this entry's frame instead of
        /// the shared one.
        /// </summary>
        public Rectangle IndexedSourceRect(int index)
        {
            int currentFrameIndex = currentFrameList[index].currentFrame;
            if ((startingFrameTextureB != -1) && (currentFrameIndex >= startingFrameTextureB))
            {
                int frameTemp = currentFrameIndex - startingFrameTextureB;
                return new Rectangle(
                        (frameTemp % frameCountB.X) * dimX,
                        (frameTemp / frameCountB.X) * dimY,
                        dimX,
                        dimY);
            }
            return new Rectangle(
                    (currentFrameIndex % frameCountA.X) * dimX,
                    (currentFrameIndex / frameCountA.X) * dimY,
                    dimX,
                    dimY);
        }
        #endregion

        public AnimSpriteMultiple(Texture2D texture, int dimX, int dimY, float durration, List<int> KeyFrameList, int colCount)
            : base(texture, dimX, dimY, durration, KeyFrameList)
        {
            this.colCount = colCount;
            // Two passes of colCount entries each. Each starting frame is the previous one minus
            // the current step, wrapped to the end of the animation when it reaches zero or below.
            // With 60 frames, the first pass yields 48, 42 and 36; the step then grows to 7,
            // giving 29 and 22, then to 8, giving 14 and 6.
            currentFrameList = new List<FrameInfo>(colCount * 2);
            int tempCol = 0;
            int xOffSetBump = 6;
            int xOffset = 0 - xOffSetBump;
            int checkVal = 3;
            for (int i = 0; i < 2; ++i)
            {
                // Each pass restarts the step at 6, but checkVal keeps the value 2 from the first
                // pass, so the second pass grows its step every two entries from its start.
                xOffSetBump = 6;
                tempCol = 0;
                for (int j = 0; j < colCount; ++j)
                {
                    int startingFrame = xOffset - xOffSetBump;
                    if (startingFrame <= 0)
                    {
                        int xOffsetTemp = -startingFrame;
                        startingFrame = frameTotal - xOffsetTemp;
                    }
                    // Converts the start frame to seconds at 0.033333 per frame, independent of
                    // animDuration.
                    float startingElapsedTime = (((float)startingFrame) * 0.033333f);
                    currentFrameList.Add(new FrameInfo(startingElapsedTime, startingFrame));
                    xOffset = currentFrameList[currentFrameList.Count - 1].startingFrame;
                    // Every checkVal columns (3, then 2) xOffSetBump grows by one.
                    ++tempCol;
                    if (tempCol == checkVal)
                    {
                        checkVal = 2;
                        tempCol = 0;
                        ++xOffSetBump;
                    }
                }
                // The second pass starts half a step further back from where the first pass ended.
                xOffset -= xOffSetBump / 2;
            }
        }

        /// <summary>
        /// Unlike the base Update, this ignores Pause and the shared frame, fires no callbacks or
        /// key frames, and requires only that playing be true. During a delay it just counts the
        /// delay down.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if(playing)
            {
                if (playDelay > 0)
                {
                    playDelay -= gameTime.ElapsedGameTime.TotalSeconds;
                    return;
                }
                int count = currentFrameList.Count;
                for (int i = 0; i < count; ++i)
                {
                    FrameInfo currentFrameInfo = currentFrameList[i];
                    currentFrameInfo.currentElapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    float currentPercentage = currentFrameInfo.currentElapsedTime / animDuration;
                    currentFrameInfo.currentFrame = (int)(currentPercentage * frameTotal);
                    // Each entry wraps to zero on its own clock, independently of the other slots.
                    if (currentFrameInfo.currentFrame >= frameTotal)
                    {
                        currentFrameInfo.currentFrame = 0;
                        currentFrameInfo.currentElapsedTime = 0;
                    }
                    // Writes the modified struct copy back; otherwise the list would keep the old
                    // values.
                    currentFrameList[i] = currentFrameInfo;
                }
            }
           
        }

        
        /// <summary>
        /// The base call resets the shared state with a start time of 0. Reset then restores every
        /// slot to the phase set in the constructor, so the stagger starts over.
        /// </summary>
        public override void PlayOnce(animFinishedDelegate animFinishedMethod, animTransitionDelegate animTransitionMethod, animKeyFrameDelegate animKeyFrameMethod, animPlayDelayElapsedDelegate animPlayDelayElapsed, int animTransitionFrame, double playDelay)
        {
            base.PlayOnce(animFinishedMethod, animTransitionMethod, animKeyFrameMethod, animPlayDelayElapsed, animTransitionFrame, playDelay,0);
            Reset();
        }
        private void Reset()
        {
            int count = currentFrameList.Count;
            for (int i = 0; i < count; ++i)
            {
                FrameInfo currentFrameInfo = currentFrameList[i];
                currentFrameInfo.currentFrame = currentFrameInfo.startingFrame;
                currentFrameInfo.currentElapsedTime = currentFrameInfo.startingElapsedTime;               
                currentFrameList[i] = currentFrameInfo;
            }
        }
            
    }
}
