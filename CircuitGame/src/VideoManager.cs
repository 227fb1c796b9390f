/*
 * Wraps an XNA VideoPlayer to play one video asset at a time and supplies its current frame for
 * drawing. It adds an optional still image shown before the video, end cropping, fading out of the
 * last frame, player skip and drawing through a green-screen shader. After Start, the caller runs
 * Update once per frame: it mirrors the player state into currentState, pauses and resumes on game
 * focus changes, detects the first and last frames from the play position, advances the fade,
 * stops non-looping videos at their end and grabs frameTexture. Draw only reads that state and
 * texture, so it shows whatever frame Update last grabbed.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using CircuitGame.HelperRoutines;

namespace CircuitGame
{
    /// <summary>
    /// Manages video playback.
    /// </summary>
    public class VideoManager
    {
        #region Events
        /// <summary>
        /// Raised once by Update, with null event args, when fadeOutTimer reaches
        /// fadeOutTimerLength.
        /// </summary>
        public event EventHandler FadeOutDone;
        #endregion

        protected ContentManager videoContentManager;
        public Vector2 position;
        public Vector2 scale;
        public bool enablePlayerSkip;
        public bool showPreVideoImage;
        public bool enableGreenScreen;
        public bool holdLastFrame;
        /// <summary>
        /// Copy of the player state that Update, Start, Pause and Resume refresh from vidPlayer,
        /// and that Stop sets to Stopped directly; Draw reads this copy, not the player.
        /// </summary>
        public MediaState currentState = MediaState.Stopped;
        /// <summary>
        /// Fade length in seconds; with 1, alphaFactor falls from 1 to 0 over one second of game
        /// time.
        /// </summary>
        public double fadeOutTimerLength = 1f;
        /// <summary>
        /// Seconds left to show the pre-video image; Update counts it down by elapsed game time.
        /// </summary>
        public double timerPreVideoImage = 0f;

        /// <summary>
        /// Start only switches background music when this is not none.
        /// </summary>
        public BGMtracks BGMTrack = BGMtracks.none;

        public Texture2D preVideoImage;
        public Texture2D pausedSplashScreenTexture;

        public virtual bool lastFrameAcquired
        {
            get
            {
                return _lastFrameAcquired;
            }
            set
            {
                // A fade starts only when the value goes from false to true while fadeOutLastFrame
                // is set. Setting true again does not restart the timer, and Start's reset to
                // false starts nothing.
                bool fadeAlpha = fadeOutLastFrame && value == true && _lastFrameAcquired == false ? true : false;
                _lastFrameAcquired = value;

                if (fadeAlpha)
                {
                    fadeOutTimer = 0f;
                    isfadingOut = true;
                }
            }
        }
        private bool _lastFrameAcquired = false;
        public bool stopDueToSkip
        {
            get { return _stopDueToSkip; }
            protected set { _stopDueToSkip = value; }
        }
        private bool _stopDueToSkip
;
        public bool fadeOutLastFrame
        {
            get
            {
                return _fadeOutLastFrame;
            }
            set
            {
                // Enabling the fade also forces holdLastFrame on, because Update only runs its
                // frame and fade logic while the player is not stopped or holdLastFrame is set.
                // Disabling the fade leaves holdLastFrame as it was.
                _fadeOutLastFrame = value;
                if (value)
                {
                    holdLastFrame = true;
                }
            }
        }
        private bool _fadeOutLastFrame = false;
        /// <summary>
        /// Counts Update calls made while the game is inactive; the video is paused once this
        /// reaches lostFocusImageTrigger (10). It is reset to zero only when focus returns and the
        /// video is resumed.
        /// </summary>
        private int lostFocusFrameCount = 0;
        private int lostFocusImageTrigger = 10;
        private string videoFileLocation = string.Empty;

        /// <summary>
        /// A helper constructor that also loads the green screen effect
        /// </summary>
        public VideoManager(ContentManager content, string videoFileLocation)
            : this(content, videoFileLocation, 0d, Vector2.Zero, Vector2.One, false, false, false)
        {
            //load instance of green screen effect into the contentmanager at this constructor to save on memory
            effectGreenScreen = content.Load<Effect>("effects/GreenScreenEffect");

            // Only this constructor loads the effect. Instances built with the longer constructor
            // leave effectGreenScreen null, so their DrawGreenScreen begins its batch with no
            // effect. This constructor also passes immediateLoad false, so the video itself is
            // loaded at Start.
            effectGreenScreen.CurrentTechnique = effectGreenScreen.Techniques["GreenScreen"];
            effectGreenScreen.Parameters["xMinR"].SetValue(0);
            effectGreenScreen.Parameters["xMaxR"].SetValue(0.15f);
            effectGreenScreen.Parameters["xMinG"].SetValue(0);
            effectGreenScreen.Parameters["xMaxG"].SetValue(0.15f);
            effectGreenScreen.Parameters["xMinB"].SetValue(0);
            effectGreenScreen.Parameters["xMaxB"].SetValue(0.15f);
        }

        /// <summary>
        /// Initialize content manager and the file location of the video resource.
        /// </summary>
        /// <param name="immediateLoad">Will try to load the video asset immediately if true</param>
        public VideoManager(ContentManager content, string videoFileLocation, double Crop, Vector2 Position, Vector2 Scale, bool Loop, bool EnablePlayerSkip, bool immediateLoad)
        {
            // Kept so that SetPreVideoImage can load its image through the same content manager.
            videoContentManager = content;
            // Runs before the remaining fields are assigned and creates vidPlayer, which every
            // other method uses.
            SetVideoFile(videoFileLocation, immediateLoad);
            loop = Loop;
            scale = Scale;
            position = Position;
            // Seconds cut from the end: a non-looping video stops once the play position reaches
            // Duration minus crop, so a 10 s video with crop 0.5 stops at 9.5 s.
            crop = Crop;
            enablePlayerSkip = EnablePlayerSkip;
        }

        public void SetVideoFile(string videoFileLocation, bool immediateLoad)
        {
                try
                {
                    this.videoFileLocation = videoFileLocation;

                    // With deferred loading, video stays null until Start loads it from
                    // videoFileLocation.
                    if (immediateLoad)
                    {
                        video = CommonFileRoutines.VideoAssetLoader.GetOrLoadVideo(videoFileLocation);
                    }
                    else
                    {
                        video = null;
                    }
                    
                    // The player is created once and reused across calls; only the asset and
                    // location change.
                    if (vidPlayer == null)
                    {
                        vidPlayer = new VideoPlayer();
                    }
                }
                catch (Exception)
                {
                    throw;
                }
        }

        public void SetPreVideoImage(string imageFileLocation, double timerPreVideoImage)
        {
            try
            {
                // A null or empty path keeps any image loaded earlier but still turns the
                // pre-video image on with the new timer.
                if (!string.IsNullOrEmpty(imageFileLocation))
                {
                    preVideoImage = videoContentManager.Load<Texture2D>(imageFileLocation);
                }
                this.timerPreVideoImage = timerPreVideoImage;
                showPreVideoImage = true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// preVideoImageDone is set to true in Update and never set back to false, so after one
        /// pre-video image has finished, later SetPreVideoImage calls do not show an image again on
        /// this instance.
        /// </summary>
        public void RemovePreVideoImage()
        {
            this.preVideoImage = null;
            this.timerPreVideoImage = 0;
            this.showPreVideoImage = false;
        }

        #region video manager dynamic logic & overidables
        public virtual void Start()
        {
            // Clearing the detection flags below lets the first and last frames be found again for
            // the new playback.
            timer = 0f;
            if (video == null)
            {
                video = CommonFileRoutines.VideoAssetLoader.GetOrLoadVideo(videoFileLocation);
            }
            
            lastFrameAcquired = false;
            firstFrameAcquired = false;
            reachedEnd = false;
            isSystemPause = false;
            stopDueToSkip = false;
            // Restores full opacity after any earlier fade.
            alphaFactor = 1f;

            // The video volume is half the stored music volume, so 0.8 gives 0.4, and a failed
            // read falls back to 0.5. With no stored entry the player's volume is left as it was.
            if (DataManagement.CurrentGameData.Options.HasEntry("musicVolume"))
            {
                try
                {
                    vidPlayer.Volume = DataManagement.GetGameOptionFloat("musicVolume") * .5f;
                }
                catch (Exception)
                {
                    vidPlayer.Volume = .5f;
                }
            }

            // Play is skipped when the player is already playing, so Start then resets the flags
            // and timer without restarting playback.
            if (vidPlayer.State != MediaState.Playing)
            {
                vidPlayer.Play(video);
            }

            //If there is a soundtrack associated with the video, play it
            if (BGMTrack != BGMtracks.none)
            {
                GameAudio.StopCurrentBGM();
                GameAudio.PlayBGM(BGMTrack);
            }

            currentState = vidPlayer.State;
        }

        public virtual void Stop()
        {
            // Only this overload clears a system pause; Stop(bool) leaves isSystemPause as it was.
            isSystemPause = false;
            Stop(false);
        }

        public virtual void Stop(bool StoppedOnSkip)
        {
            vidPlayer.Stop();
            // Clearing firstFrameAcquired stops Update's stopped branch from grabbing frames, and
            // stops Draw unless lastFrameAcquired or the pre-video image still qualifies.
            firstFrameAcquired = false;
            stopDueToSkip = StoppedOnSkip;
            currentState = MediaState.Stopped;
        }

        /// <summary>
        /// Resume the video.
        /// </summary>
        public void Resume()
        {
            try
            {
                isSystemPause = false;
                vidPlayer.Resume();
                currentState = vidPlayer.State;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void Pause()
        {
            Pause(false);
        }
        /// <summary>
        /// Pause the video.
        /// </summary>
        public void Pause(bool systemPause)
        {
            // Acts as a toggle: a paused player resumes, a playing one pauses and a stopped one is
            // left alone, so two calls in a row undo each other.
            isSystemPause = systemPause;
            if (vidPlayer.State == MediaState.Paused)
            {
                vidPlayer.Resume();
            }
            else if (vidPlayer.State == MediaState.Playing)
            {
                vidPlayer.Pause();
            }
            currentState = vidPlayer.State;
        }

        public bool isPlaying()
        {
            if (vidPlayer.State == MediaState.Playing)
            {
                return true;
            }
            return false;
        }
        public bool isPaused()
        {
            if (vidPlayer.State == MediaState.Paused)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public virtual bool isStopped()
        {
            if (vidPlayer.State == MediaState.Stopped)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        public virtual void Update(GameTime gameTime)
        {
            try
            {
                // The state is read once here, and the branches below use this value even after
                // Pause or Resume change it.
                currentState = vidPlayer.State;

                // If we are holding the last frame from the last 
                // video for the next video, then we still need
                // to update the texture otherwise the following IF
                // statement will immediately fast forward the video
                if (currentState != MediaState.Stopped || holdLastFrame)
                {
                    // This branch runs while the video plays or is system-paused. Once the game
                    // has been inactive for lostFocusImageTrigger calls it sets the global
                    // lost-focus flag and pauses, unless a system pause already holds the video.
                    if (isSystemPause || currentState != MediaState.Paused)
                    {
                        if (!ScreenManager.GetInstance().Game.IsActive) //App changed focus
                        {
                            lostFocusFrameCount++; //Add a delay in the trigger as things can be happening in quick succession
                            if (lostFocusFrameCount >= lostFocusImageTrigger)
                            {
                                GlobalSettings.OptimizationSettings.inLostFocusStateOnVideo = true;
                                if(!isSystemPause)
                                {
                                    Pause();
                                }
                            }
                        }
                    }
                    else if (!isSystemPause || currentState == MediaState.Paused) //If the video was paused and the app gained focus
                    {
                        if (!showPreVideoImage || preVideoImageDone)
                        {
                            if (ScreenManager.GetInstance().Game.IsActive)
                            {
                                GlobalSettings.OptimizationSettings.inLostFocusStateOnVideo = false;
                                lostFocusFrameCount = 0;
                                Resume();
                            }
                        }
                    }
                    // The first frame counts as acquired at the first Update with a play position
                    // above zero. The last frame counts as acquired when the position later reads
                    // exactly 0 again, which sets lastFrameAcquired and can start the fade.
                    timer = vidPlayer.PlayPosition.TotalSeconds;
                    if (!firstFrameAcquired && timer > 0f)
                    {
                        firstFrameAcquired = true;
                    }
                    else if (firstFrameAcquired && !lastFrameAcquired && timer == 0)
                    {
                        lastFrameAcquired = true;
                    }

                    if (lastFrameAcquired && fadeOutLastFrame && isfadingOut)
                    {
                        // Alpha falls linearly: with a 1 s length and 0.25 s elapsed, alphaFactor
                        // is 0.75. When the timer reaches the length, isfadingOut clears and
                        // alphaFactor keeps its last value until Start resets it.
                        fadeOutTimer += gameTime.ElapsedGameTime.TotalSeconds;
                        if (fadeOutTimer < fadeOutTimerLength)
                        {
                            alphaFactor = 1 - (float)(fadeOutTimer / fadeOutTimerLength);
                        }
                        else
                        {
                            isfadingOut = false;
                            if (FadeOutDone != null)
                            {
                                FadeOutDone(this, null);
                            }
                        }
                    }

                    // While the image timer is above zero, the video is paused as soon as its
                    // first frame appears. The Playing check stops Pause's toggle from resuming
                    // it. After the timer runs out and a first frame exists, the video resumes and
                    // the image is marked done.
                    if (showPreVideoImage && !preVideoImageDone)
                    {
                        if (timerPreVideoImage > 0)
                        {
                            timerPreVideoImage -= gameTime.ElapsedGameTime.TotalSeconds;
                            if (firstFrameAcquired && currentState == MediaState.Playing)
                            {
                                Pause();
                            }
                        }
                        else
                        {
                            if (firstFrameAcquired)
                            {
                                Resume();
                                preVideoImageDone = true;
                            }
                        }
                    }
                    if (!loop)
                    {
                        // Ends a non-looping video either when the position wrapped back to 0
                        // after the last frame was flagged, with reachedEnd keeping this from
                        // repeating, or when it reaches Duration minus crop. lastFrameAcquired is
                        // set after Stop so the property can start the fade, and the return skips
                        // grabbing a frame.
                        if ((firstFrameAcquired && timer == 0 && lastFrameAcquired && !reachedEnd) || 
                            (timer >= video.Duration.TotalSeconds - crop))
                        {
                            Stop();
                            lastFrameAcquired = true;
                            reachedEnd = true;
                            return;
                        }
                        // No frame is grabbed while paused or while the pre-video image is
                        // pending, so frameTexture keeps the last frame grabbed before the pause.
                        if (currentState != MediaState.Paused &&
                            (firstFrameAcquired || lastFrameAcquired) &&
                            (!showPreVideoImage || preVideoImageDone))
                        { frameTexture = vidPlayer.GetTexture(); }
                    }
                }
                else
                {
                    // Reached when stopped without holdLastFrame; because Stop clears
                    // firstFrameAcquired, this grabs a frame only when the player stopped on its
                    // own.
                    if (firstFrameAcquired)
                    {
                        frameTexture = vidPlayer.GetTexture();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        protected double timer;
        protected Texture2D frameTexture;
        private double crop = 0;
        public bool firstFrameAcquired = false;
        private bool preVideoImageDone = false;
        protected Video video;

        public VideoPlayer vidPlayer;
        protected bool loop = false;
        protected SpriteBatch SB;
        protected Effect effectGreenScreen;
        protected bool isfadingOut = false;
        protected double fadeOutTimer = 0d;

        protected float alphaFactor = 1f;

        #region Input handling
        public bool HandlePlayerInput(InputState input, PlayerIndex? playerIndex)
        {
            try
            {
                PlayerIndex recievedInputPlayer;
                // Returns false when a skip was taken, after stopping with stopDueToSkip set. It
                // returns true otherwise, including when skipping is disabled.
                if (enablePlayerSkip && input.PlayerInputSkip(true, playerIndex, out recievedInputPlayer))
                {
                    //the player input checked above took a skip input, so
                    //we must send PlayerSkip of true to the Stop method
                    //and return false to note that input has been taken up
                    Stop(true);
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region Debug & Optimization
        public bool debugShowElapsedTime = false;

        public double debugTimeLagPerFrame = 0;
        public double debugTimeLagTotal = 0;
        public double debugAvgLag = 0;
        public int debugDrawPasses = 0;

        public SpriteFont debugMessageFont;
        #endregion

        /// <summary>
        /// Sized once from GlobalSettings when the object is created; later changes to those
        /// settings do not resize it.
        /// </summary>
        private Rectangle screenRect = new Rectangle(0, 0, GlobalSettings.ScreenWidth, GlobalSettings.ScreenHeight);
        public void Draw(SpriteBatch spriteBatch, GameTime gameTime)
        {
            try
            {
                Draw(spriteBatch, gameTime, screenRect);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Draw the current video frame, or the pre-video image
        /// </summary>
        public virtual void Draw(SpriteBatch spriteBatch, GameTime gameTime, Rectangle rectangle)
        {
            try
            {

                // Only call GetTexture if a video is playing or paused. Wasted cycles otherwise
                if (currentState != MediaState.Paused || 
                    (showPreVideoImage && !preVideoImageDone) ||
                    isSystemPause || isfadingOut)
                {
                    if (enableGreenScreen)
                    {
                        // The green-screen path ignores the pre-video image and the fade alpha.
                        DrawGreenScreen(gameTime, spriteBatch, rectangle);
                    }
                    else
                    {
                        if (firstFrameAcquired || lastFrameAcquired || showPreVideoImage)
                        {
                            //If either the first or last frame have been aquired
                            //we are ready to proceed with the draw
                            if (holdLastFrame || isfadingOut || currentState != MediaState.Stopped)
                            {
                                //Draw things differently depending on whether or not a 
                                //pre-video image is to be used
                                if (showPreVideoImage && !preVideoImageDone)
                                {
                                    if (preVideoImage != null)
                                    {
                                        spriteBatch.Draw(preVideoImage, rectangle, Color.White);
                                    }
                                }
                                else
                                {
                                    Color newColor = Color.White;
                                    if (isfadingOut)
                                    {
                                        // The byte cast truncates, so an alphaFactor of 0.5 gives
                                        // 127; the colour then goes through PreMultiplyAlpha
                                        // before use as the tint.
                                        newColor.A = (byte)(alphaFactor * 255);
                                        newColor = CommonGraphicRoutines.PreMultiplyAlpha(newColor);
                                    }

                                    spriteBatch.Draw(frameTexture, rectangle, newColor);                                    
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void DrawGreenScreen(GameTime gameTime, SpriteBatch spriteBatch, Rectangle rectangle)
        {
            try
            {
                // Begins and ends its own batch with opaque blending and the green-screen effect,
                // so it must be called while no Begin/End pair is open on the same SpriteBatch.
                spriteBatch.Begin(
                       SpriteSortMode.Deferred,
                       BlendState.Opaque,
                       null,
                       null,
                       null,
                       effectGreenScreen);

                if (holdLastFrame || currentState != MediaState.Stopped)
                {
                    // Unlike Draw, this also needs frameTexture to be non-null, so nothing is
                    // drawn before the first frame grab.
                    if ((firstFrameAcquired || lastFrameAcquired || showPreVideoImage) && frameTexture != null)
                    {
                        spriteBatch.Draw(frameTexture, rectangle, Color.White);
                    }
                }

                spriteBatch.End();
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Set by Pause(bool), and cleared by Start, Resume and the parameterless Stop; Update and
        /// Draw use it to tell a system pause from a focus or plain pause.
        /// </summary>
        public bool isSystemPause = false;
        /// <summary>
        /// Set when a non-looping video is stopped at its end, so the wrap-to-zero end check fires
        /// only once until Start clears it.
        /// </summary>
        private bool reachedEnd = false;
    }

}
