/*
 * Plays a sprite-sheet animation in which each frame, once reached, stays on screen and fades out
 * over its own lifespan, so recent frames overlap as a fading trail. Update ages every queued
 * frame and drops expired ones, then queues any newly reached frame. After the last frame it waits
 * finalFrameLifespan seconds and restarts from frame 0. DrawInBatch stacks all queued frames, each
 * with alpha taken from its age, and ChangeDurrationByPercentage scales the fade times along with
 * the base duration.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CircuitGame
{
    //specialty class variation, adds an additional rect, and the frame # is also stored in the object
    //this is used for visual-attraction on the pieces
    public class AnimSpriteWithFramePersistance : AnimSprite
    {
        /// <summary>
        /// Seconds spent holding after the end of the animation; once it reaches finalFrameLifespan
        /// the animation restarts.
        /// </summary>
        double finalFrameTimer = 0;
        /// <summary>
        /// Switches Update between advancing frames and waiting out the end-of-animation hold.
        /// </summary>
        bool finalFrameVisible = false;
        float frameLifespan;
        float finalFrameLifespan = 1f; 
        /// <summary>
        /// Frames still fading, keyed by frame number, so a given frame can be queued only once at
        /// a time.
        /// </summary>
        private Dictionary<int, FrameInfo> queuedFrameDict = new Dictionary<int, FrameInfo>();

        /// <summary>
        /// A struct, so values read from the dictionary are copies and changes to them must be
        /// stored back.
        /// </summary>
        private struct FrameInfo
        {
            public int frameNumber;
            public float currentElapsedTime;
            public float lifespan;
            public Rectangle sourceRect;

            public FrameInfo(int frameNumber,float lifespan,Rectangle sourceRect)
            {
                this.frameNumber = frameNumber;
                currentElapsedTime = 0;
                this.lifespan = lifespan;
                this.sourceRect = sourceRect;

            }

            /// <summary>
            /// Linear fade from 255 down to 0. For example, lifespan 0.5 and elapsed 0.25 gives (1
            /// - 0.5) * 255 = 127.5, which becomes 127.
            /// </summary>
            public byte GetCurrentAlpha()
            {
                float a = (1-(currentElapsedTime / lifespan)) * 255;
                return (byte)a;
            }

        }

        public AnimSpriteWithFramePersistance(Texture2D texture, int dimX, int dimY, float durration, float frameLifespan, float finalFrameLifespan)
            : base(texture, dimX, dimY, durration)
        {
            this.frameLifespan = frameLifespan;
            this.finalFrameLifespan = finalFrameLifespan;
            // Queues the starting frame so it is visible before the first Update. The source cell
            // is column frame % frameCountTotal.X and row frame / frameCountTotal.X; with 4
            // columns, frame 6 maps to (2 * dimX, 1 * dimY).
            queuedFrameDict.Add(frame,new FrameInfo(frame, this.frameLifespan, new Rectangle((frame % frameCountTotal.X) * dimX, (frame / frameCountTotal.X) * dimY, dimX, dimY)));
        }

        public override void Update(GameTime gameTime)
        {
            if ((!paused) && playing)
            {
                if (queuedFrameDict.Count > 0)
                {
                    // A dictionary can't be changed while it is enumerated, and its values are
                    // struct copies, so aged entries are gathered into a new dictionary.
                    var enumerator = queuedFrameDict.GetEnumerator();
                    var framesInfoDict = new Dictionary<int, FrameInfo>();
                    var removeFrames = new List<int>();
                    while(enumerator.MoveNext())
                    {
                        var frameInfo = enumerator.Current.Value;
                        frameInfo.currentElapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                        if (frameInfo.currentElapsedTime >= frameInfo.lifespan)
                        {
                            removeFrames.Add(frameInfo.frameNumber);
                        }
                        else
                        {
                            framesInfoDict.Add(frameInfo.frameNumber,frameInfo);
                        }
                    }
                    // If every frame expired, the new dictionary is empty and the old one is kept,
                    // but the removal loop below then empties it, so either way only surviving
                    // frames remain.
                    if (framesInfoDict.Count > 0)
                    {
                        queuedFrameDict = framesInfoDict;
                    }
                    if (removeFrames.Count > 0)
                    {
                        var a = removeFrames.Count;
                        for (int i = a-1; i >= 0; i--)
                        {
                            queuedFrameDict.Remove(removeFrames[i]);                            
                        }
                    }
                }               

                // Frame index is the elapsed fraction times frameTotal. With animDuration 1,
                // frameTotal 8 and elapsed 0.3, this gives (int)2.4 = 2.
                if (!finalFrameVisible)
                {
                    float lifespan = frameLifespan;
                    var prevFrame = frame;
                    elapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                    float percentage = elapsedTime / animDuration;
                    frame = (int)(percentage * frameTotal);
                    // The frame that ends the animation fades over finalFrameLifespan instead of
                    // frameLifespan, and the hold begins.
                    if (frame >= frameTotal)
                    {
                        finalFrameVisible = true;
                        lifespan = finalFrameLifespan;
                    }
                    // A frame is queued only when the index changes, so frames skipped by a long
                    // time step are never shown. ContainsKey avoids a duplicate-key exception.
                    if (frame != prevFrame)
                    {
                        if (!queuedFrameDict.ContainsKey(frame))
                        {
                            queuedFrameDict.Add(frame,
                                new FrameInfo(frame, lifespan,
                                              new Rectangle((frame % frameCountTotal.X) * dimX,
                                                            (frame / frameCountTotal.X) * dimY,
                                                            dimX, dimY)));
                        }
                    }
                }
                else if (finalFrameVisible)
                {
                    // The hold lasts finalFrameLifespan seconds, matching the fade time given to
                    // the final frame.
                    finalFrameTimer += gameTime.ElapsedGameTime.TotalSeconds;
                    if (finalFrameTimer >= finalFrameLifespan)
                    {
                        //reset
                        frame = 0;
                        elapsedTime = 0;
                        finalFrameTimer = 0;
                        finalFrameVisible = false;
                        // The reset drops any remaining trail and queues frame 0 afresh, as the
                        // constructor does.
                        queuedFrameDict.Clear();
                        queuedFrameDict.Add(frame, new FrameInfo(frame, frameLifespan, new Rectangle((frame % frameCountTotal.X) * dimX, (frame / frameCountTotal.X) * dimY, dimX, dimY)));
                    }
                }
            }
            
        }

        //circuits uses this method of drawing (to the piece's origin),
        //not the player (color change)
        //need separate draw methods since there are sprite-batch differences
        public override void DrawInBatch(SpriteBatch spriteBatch, Vector2 tilePosition, Vector2 tileOrigin)
        {
            // Every queued frame is drawn at the same tile position, stacked, each with a white
            // tint whose alpha is its current fade, premultiplied for the batch's blending.
            if (queuedFrameDict.Count > 0)
            {
                var enumerator = queuedFrameDict.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var frameInfo = enumerator.Current.Value;
                    var color = Microsoft.Xna.Framework.Color.White;
                    color.A = frameInfo.GetCurrentAlpha();
                    color = HelperRoutines.CommonGraphicRoutines.PreMultiplyAlpha(color);
                    spriteBatch.Draw(currentTexture, tilePosition, frameInfo.sourceRect, color, 0, tileOrigin, GlobalSettings.boardScale, SpriteEffects.None, 0);
                }

            }
        }

        /// <summary>
        /// Both fade times are scaled by the same factor, e.g. 0.5 halves them, and the percentage
        /// is then passed on to the base class.
        /// </summary>
        public override void ChangeDurrationByPercentage(float percentage)
        {
            finalFrameLifespan *= percentage;
            frameLifespan *= percentage;
            base.ChangeDurrationByPercentage(percentage);
        }

    }
}
