/*
 * Plays a frame animation laid out as a grid of equal cells on one texture, or on two textures
 * where frames from a given index onward come from the second. AnimSprite turns elapsed game time
 * into a frame index on each Update, and SourceRect and currentTexture turn that index into the
 * cell and sheet to draw. The animDuration setter derives a speed scale and rebuilds a
 * KeyFrameCollection from the constructor's frame list; Update asks that collection which key
 * frame was passed and reports it through animKeyFrame. PlayOnce arms one-shot playback, re-arms
 * the key frames and stores the callbacks that Update fires for the start delay, a transition
 * point and the end.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace CircuitGame
{
    /// <summary>
    /// Holds key frames in the order they were added and fires each one once. KeyFrameTriggered
    /// relies on that order being ascending by frame number, and Reset re-arms them all.
    /// </summary>
    class KeyFrameCollection
    {
        List<KeyFrame> KeyFrameList = null;
        float Scale = 1.0f;

        public KeyFrameCollection(float Scale)
        {
            this.Scale = Scale;
        }

        /// <summary>
        /// The list is created on the first add, so a collection that never received a frame keeps
        /// it null; both other methods test for that.
        /// </summary>
        public void AddKeyFrame(int FrameNumber)
        {
            if (KeyFrameList == null)
            {
                KeyFrameList = new List<KeyFrame>(1);
            }

            KeyFrameList.Add(new KeyFrame(FrameNumber));            
        }

        /// <summary>
        /// This function will check any of the key frames and know whether or not it has been
        /// triggered before
        /// </summary>
        /// <param name="FrameNumber">The current frame of the animation</param>
        /// <param name="KeyFrameIndex">The index in the keyFrame list that we hit on</param>
        /// <returns>True if we hit a keyframe</returns>
        public bool KeyFrameTriggered(int FrameNumber, out int KeyFrameIndex)
        {
            KeyFrameIndex = -1;

            if (KeyFrameList != null)
            {
                if (KeyFrameList.Count > 0)
                {
                    int Max = KeyFrameList.Count;
                    // Hit frames are skipped, the first unhit frame at or before the current frame
                    // fires, and the first unhit one beyond it ends the scan. Only one frame fires
                    // per call: with frames 3 and 5 and a jump from frame 2 to frame 6, this call
                    // returns index 0 and the next call returns index 1.
                    for (int i = 0; i < Max; ++i)
                    {
                        KeyFrame keyframe = KeyFrameList[i];
                        if (keyframe.Hit == false)
                        {
                            if (FrameNumber >= keyframe.FrameNumber)
                            {
                                // KeyFrame is a class, so setting Hit changes the stored object.
                                // The flag stays set until Reset, so this frame does not fire
                                // again on later calls.
                                keyframe.Hit = true;
                                KeyFrameIndex = i;
                                KeyFrameList[i] = keyframe;
                                return true;
                            }
                            else if (KeyFrameList[i].FrameNumber > FrameNumber)//We haven't gotten here before so we can exit, because our list is in order
                            {
                                return false;
                            }
                        }
                    }                  
                }
            }
            return false;
        }

        /// <summary>
        /// This function will reset our list of just hit booleans, its meant to be called
        /// when a animation is restarting from the beginning
        /// </summary>
        public void Reset()
        {
            if (KeyFrameList != null)
            {
                if (KeyFrameList.Count > 0)
                {
                    // Setting Hit through the loop variable works because KeyFrame is a reference
                    // type.
                    foreach (KeyFrame keyFrame in KeyFrameList)
                    {
                        keyFrame.Hit = false;
                    }
                }
            }
        }

    }

    /// <summary>
    /// A frame number that a callback is tied to, and whether it has already fired in the current
    /// run.
    /// </summary>
    class KeyFrame
    {
        public int FrameNumber;
        public bool Hit;
                
        public KeyFrame(int FrameNumber)
        {
            this.FrameNumber = FrameNumber;
            Hit = false;
        }
    }

    /// <summary>
    /// Both textures share the cell size dimX by dimY. Frame indices below startingFrameTextureB
    /// are read from textureA, and the rest from textureB, counted from zero within it; a
    /// startingFrameTextureB of -1 means only textureA is used.
    /// </summary>
    public class AnimSprite
    {
        #region fields

        /// <summary>
        /// While _overrideOrigin is false, Origin ignores _originOverride and returns the centre of
        /// the cell.
        /// </summary>
        private bool _overrideOrigin = false;
        private Vector2 _originOverride = Vector2.Zero;
        private float _animDurration;
        private bool _keyFrameEnable = true;
        
        public Texture2D textureA;
        public Texture2D textureB;
                
        public animFinishedDelegate animFinished;
        public animTransitionDelegate animTransition;
        public animKeyFrameDelegate animKeyFrame;
        public animPlayDelayElapsedDelegate animPlayDelayElapsed;

        protected int dimX;
        protected int dimY;
        /// <summary>
        /// Current frame index, recomputed from elapsedTime on every Update; after the reverse step
        /// it holds the mirrored index.
        /// </summary>
        protected int frame;
        /// <summary>
        /// Number of cells in the whole animation, frameCountTotal.X times frameCountTotal.Y, set
        /// once in the constructor.
        /// </summary>
        protected int frameTotal;
        public FrameCount frameCountTotal = new FrameCount();
        public FrameCount frameCountA = new FrameCount();  
        public FrameCount frameCountB = new FrameCount();

        /// <summary>
        /// First overall frame index drawn from textureB, or -1 when there is no second sheet.
        /// </summary>
        protected int startingFrameTextureB = -1;
        protected float elapsedTime;
        /// <summary>
        /// Seconds still to wait before playback starts; Update counts it down and does nothing
        /// else until it runs out.
        /// </summary>
        protected double playDelay;
        protected bool reverse;
        protected bool paused;
        protected bool playOnce;

        public bool playing = true;
        private int animTransitionFrame = 0;
        private bool transition = false;

        /// <summary>
        /// Built from KeyFrameList by the animDuration setter. It stays null when no key frames
        /// were given, and it is rebuilt, with fresh Hit flags, each time the duration is set.
        /// </summary>
        private KeyFrameCollection KeyFrameColl;
        private List<int> KeyFrameList;

        /// <summary>
        /// Ratio of the requested duration to the duration at the default frame rate. A value of 1
        /// means default speed and 2 means half speed; the value is passed to animKeyFrame.
        /// </summary>
        private float scale = 1f;
        #endregion

        #region properity
        public Rectangle SourceRect
        {
            get
            {
                // Cells are numbered row by row across the sheet. With dimX = 64 and four columns
                // in textureA, frame 6 is column 6 % 4 = 2 and row 6 / 4 = 1, giving a rectangle
                // at (128, 64).
                if ((startingFrameTextureB != -1) && (frame >= startingFrameTextureB))
                {
                    // Frames of textureB are renumbered from zero and laid out on textureB's own
                    // column count: with a starting frame of 8, frame 10 becomes cell 2 of
                    // textureB.
                    int frameTemp = frame - startingFrameTextureB;
                    return new Rectangle(
                            (frameTemp % frameCountB.X) * dimX,
                            (frameTemp / frameCountB.X) * dimY,
                            dimX,
                            dimY);
                }
                return new Rectangle(
                        (frame % frameCountA.X) * dimX,
                        (frame / frameCountA.X) * dimY,
                        dimX,
                        dimY);
            }
        }

        public Vector2 Origin
        {
            get
            {
                if (!overrideOrigin)
                {
                    Rectangle r = SourceRect;
                    Vector2 temp = Vector2.Zero;
                    // Integer halves, so an odd cell width of 65 gives an origin X of 32.
                    temp.X = r.Width / 2;
                    temp.Y = r.Height / 2;
                    return temp;
                }
                return _originOverride;
            }
            // Setting the origin only stores it; overrideOrigin must also be true before Origin
            // returns it.
            set 
            {
                _originOverride = value;
            }
        }

        public bool overrideOrigin 
        {
            get { return _overrideOrigin; } 
            set { _overrideOrigin = value; } 
        }

        public int Width
        {
            get { return dimX; }
        }

        public int Height
        {
            get { return dimY; }
        }

        public bool keyFrameEnable { get { return _keyFrameEnable; } set { _keyFrameEnable = value; } }
        public float animDuration 
        { 
            get { return _animDurration; } 
            set 
            { 
                // Zero selects the natural duration, frameTotal divided by the default frame rate,
                // at a scale of 1.
                if (value == 0)
                {
                    _animDurration = ((float)frameTotal) / GlobalSettings.DEFAULT_ANIM_FRAME_RATE;
                    scale = 1.0f;
                }
                else
                {
                    _animDurration = value;

                    //For this frame, this is how long it SHOULD take to complete
                    float calculatedDurration = ((float)frameTotal) / GlobalSettings.DEFAULT_ANIM_FRAME_RATE;

                    // Asking for twice the natural duration gives a scale of 2, the factor later
                    // passed to key-frame callbacks.
                    scale = value / calculatedDurration;
                }
                
                // The key-frame collection is rebuilt whenever a duration is set, which also
                // forgets which key frames have already fired.
                if (KeyFrameList != null)
                {
                    if (KeyFrameList.Count > 0)
                    {
                        KeyFrameColl = new KeyFrameCollection(scale);
                        
                        foreach (int item in KeyFrameList)
                        {
                            KeyFrameColl.AddKeyFrame(item);
                        }                        
                    }
                }
            }
        }
        public Texture2D currentTexture
        {
            get
            {
                // Uses the same split as SourceRect, so the texture and the rectangle always agree
                // on which sheet the frame comes from.
                if ((startingFrameTextureB == -1) || (frame < startingFrameTextureB))
                {
                    return textureA;
                }
                return textureB;
            }
        }
        #endregion
        #region constructors

        /// <summary>
        /// The shorter constructors pass a duration of 0 (the natural duration), no key frames, no
        /// second texture with a starting frame of -1, and start playing.
        /// </summary>
        public AnimSprite(Texture2D texture, int dimX, int dimY)
            : this(texture, dimX, dimY, 0)
        { }

        public AnimSprite(Texture2D texture, int dimX, int dimY, float duration)
            : this(texture, dimX, dimY, duration, null)
        { }

        public AnimSprite(Texture2D texture, int dimX, int dimY, float duration, List<int> KeyFrameList)
            : this(texture, null, -1, dimX, dimY, duration, KeyFrameList)
        { }

        public AnimSprite(Texture2D textureA, Texture2D textureB, int startingFrameTextureB, int dimX, int dimY, float duration, List<int> KeyFrameList) :
            this(textureA, textureB, startingFrameTextureB, dimX, dimY, duration, KeyFrameList, true)
        {}

        public AnimSprite(Texture2D textureA, Texture2D textureB, int startingFrameTextureB, int dimX, int dimY, float duration, List<int> KeyFrameList, bool startPlaying)
        {
            this.textureA = textureA;
            this.textureB = textureB;
            this.startingFrameTextureB = startingFrameTextureB;
            this.dimX = dimX;
            this.dimY = dimY;
            this.frame = 0;

            //Calculate the frame counts, this is necessary because we need to keep track of how
            //Many frames are encompassed within each texture
            frameCountTotal.X = textureA.Width / dimX;
            frameCountTotal.Y = textureA.Height / dimY;
            frameCountA.X = textureA.Width / dimX;
            frameCountA.Y = textureA.Height / dimY;

            // Only textureB's rows are added to the total, while the column count stays
            // textureA's, so the two sheets count as one grid of textureA's width. A 256x128
            // textureA and a 256x64 textureB with 64-pixel cells give 4 columns by 3 rows, or 12
            // frames.
            if (startingFrameTextureB > -1)
            {
                frameCountTotal.Y = frameCountTotal.Y + 
                    (textureB.Height / dimY);
                frameCountB.X = textureB.Width / dimX;
                frameCountB.Y = textureB.Height / dimY;
            }

            // A sum below 2 means one count came out zero and the other at most one, so the
            // texture is smaller than a cell in some direction. The sheet is then treated as a
            // single 1x1 frame.
            if (frameCountTotal.X + frameCountTotal.Y < 2)
            {
                frameCountTotal.X = 1;
                frameCountTotal.Y = 1;
                frameCountA.X = 1;
                frameCountA.Y = 1;
            }

            this.frameTotal = frameCountTotal.X * frameCountTotal.Y;                        
            // KeyFrameList and frameTotal must be set before animDuration, because its setter
            // reads both to compute the scale and to build the key-frame collection.
            this.KeyFrameList = KeyFrameList;
            this.animDuration = duration;            

            playing = startPlaying;
        }
        #endregion

        #region methods

        /// <summary>
        /// This method will update the animation and cause it to cycle through its reels
        /// </summary>
        /// <param name="gameTime">Standard fair with all of our gameTime updates</param>
        public virtual void Update(GameTime gameTime)
        {
            //if the animation is paused, ignore it
            if (!paused)
            {
                // While a delay is pending, the whole tick is spent on it: elapsed time does not
                // advance, and no frame or callback other than animPlayDelayElapsed is processed.
                if (playDelay > 0d)
                {
                    playDelay -= gameTime.ElapsedGameTime.TotalSeconds;
                    // The delay callback fires on the tick the delay reaches zero, but that tick
                    // still returns, so frames start advancing on the following Update.
                    if (playDelay <= 0)
                    {
                        if (animPlayDelayElapsed != null)
                        {
                            animPlayDelayElapsed();                            
                        }
                    }
                    return;
                }

                // When not playing, time stands still, but the frame below is still recomputed and
                // key frames are still checked, so a stopped sprite holds its frame.
                if (playing)
                {                    
                    elapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;                    
                }

                // The frame index is the fraction of the duration that has passed times the frame
                // count: with a 1-second duration, 12 frames and 0.5 s elapsed, frame = 6.
                float currentPercentage = elapsedTime / animDuration;

                //query the current executing frame and how many fames all together there are                
                frame = (int)(currentPercentage * frameTotal);

                if (keyFrameEnable)
                {
                    if ((KeyFrameColl != null) && (animKeyFrame != null))
                    {
                        int KeyFrameIndex = -1;
                        // At most one key frame is reported per Update, as KeyFrameTriggered
                        // returns after the first one it finds.
                        if (KeyFrameColl.KeyFrameTriggered(frame, out KeyFrameIndex))
                        {
                            animKeyFrame(KeyFrameIndex, scale);
                        }
                    }
                }

                if (playOnce)
                {
                    if (transition)
                    {
                        // animTransitionFrame counts frames back from the end: with 12 frames and
                        // animTransitionFrame 3, the callback fires once frame reaches 9. PlayOnce
                        // sets transition only when animTransition is non-null, so the call here
                        // has a target.
                        if (frame + animTransitionFrame >= frameTotal)
                        {
                            animTransition();
                            transition = false;//we only do this once per use.
                        }
                    }
                }

                // Reaching the end resets both frame and elapsedTime to zero, so time beyond the
                // last frame is dropped and a looping sprite restarts from its first frame. Key
                // frames are not re-armed here, only by PlayOnce or by a duration change.
                if (frame >= frameTotal)
                {
                    frame = 0;
                    elapsedTime = 0;
                    // For one-shot playback, animFinished is called before playing is cleared.
                    // With elapsedTime at 0, the sprite afterwards rests on its first frame.
                    if (playOnce)
                    {
                        if (animFinished != null)
                        {
                            animFinished();
                        }
                        playing = false;
                    }
                }

                // Reversal mirrors the index last, after the key frames, the transition test and
                // the end check have used the forward index; frame 0 becomes frameTotal - 1.
                if (reverse)
                {
                    frame = frameTotal - 1 - frame;
                }
            }//end if paused
        }

        /// <summary>
        /// Explicity allows the reversal of an animation
        /// </summary>
        /// <param name="reverse">Is it plaed in reverse?</param>
        public void setReverse(bool reverse)
        {
            this.reverse = reverse;
        }

        /// <summary>
        /// Allows the animation to be put on pause
        /// </summary>
        public void Pause()
        {
            paused = true;
        }

        /// <summary>
        /// Allows the animation to be resumed after being paused
        /// </summary>
        public void Resume()
        {
            paused = false;
        }
        
        public void DisableKeyFrameTriggers()
        {
        }

        /// <summary>
        /// The shorter PlayOnce overloads fill in no transition, no key-frame or delay callback, no
        /// delay and a start time of 0. They pass through the virtual six-argument overload, so a
        /// subclass that overrides it also sees these calls.
        /// </summary>
        public void PlayOnce(animFinishedDelegate animFinishedMethod)
        {
            PlayOnce(animFinishedMethod, null, 0);
        }

        public void PlayOnce(animFinishedDelegate animFinishedMethod, animTransitionDelegate animTransitionMethod, int animTransitionFrame)
        {
            PlayOnce(animFinishedMethod, animTransitionMethod, null, null, animTransitionFrame, 0);
        }

        public virtual void PlayOnce(animFinishedDelegate animFinishedMethod, animTransitionDelegate animTransitionMethod, animKeyFrameDelegate animKeyFrameMethod, animPlayDelayElapsedDelegate animPlayDelayElapsed, int animTransitionFrame, double playDelay)
        {
            PlayOnce(animFinishedMethod, animTransitionMethod, animKeyFrameMethod, animPlayDelayElapsed, animTransitionFrame, playDelay, 0);
        }        

        /// <summary>
        /// Restarts from frame 0 and re-arms the keyframes. A transition is set up only if a method
        /// is given with a positive frame; otherwise an earlier armed transition is cleared here.
        /// </summary>
        public virtual void PlayOnce(animFinishedDelegate animFinishedMethod, animTransitionDelegate animTransitionMethod, animKeyFrameDelegate animKeyFrameMethod, animPlayDelayElapsedDelegate animPlayDelayElapsed, int animTransitionFrame,double playDelay, float startingElapsedTime)
        {            
            // Key frames are re-armed first, so each one can fire again during this run.
            if (KeyFrameColl != null)
            {
                KeyFrameColl.Reset();
            }
            this.animFinished = animFinishedMethod;
            this.animTransition = animTransitionMethod;
            // Passing null here turns key-frame reporting off for this run, since Update fires key
            // frames only when animKeyFrame is set.
            this.animKeyFrame = animKeyFrameMethod;
            this.animPlayDelayElapsed = animPlayDelayElapsed;
            this.animTransitionFrame = animTransitionFrame;
            // A non-zero startingElapsedTime starts playback part-way through. The frame is set to
            // 0 here and replaced by the next Update.
            this.elapsedTime = startingElapsedTime;
            this.frame = 0;
            this.playOnce = true;
            this.playing = true;
            this.playDelay = playDelay;
            this.transition = (animTransitionMethod != null) && (animTransitionFrame > 0);
                        
        }
        
        /// <summary>
        /// Runs the animation through its paces
        /// </summary>
        /// <param name="spriteBatch">The spritebatch thats handling the texture and its data</param>
        /// <param name="tilePosition">The position of the tile to draw on the Virtual Level</param>
        /// <param name="tileOrigin">The position to draw the animation relative to the tile</param>
        public virtual void DrawInBatch(SpriteBatch spriteBatch, Vector2 tilePosition, Vector2 tileOrigin)
        {
                       
        }

        /// <summary>
        /// Goes through the animDuration setter, so the scale is recomputed and the key frames are
        /// rebuilt. A percentage of 0.5 halves the duration, and a percentage of 0 falls back to
        /// the natural duration.
        /// </summary>
        public virtual void ChangeDurrationByPercentage(float percentage)
        {
            animDuration *= percentage;
        }
        


#endregion
    }
}
