/*
 * Plays a video as a story step and, when enabled, shows a fading skip prompt over it. The first
 * Update starts the video and the skip timers, later Updates run the prompt's states (delay, fade
 * in, hold, fade out) while the player is not stopped, and a stopped player marks the step done.
 * DrawInBatch draws only while the video is playing.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CircuitGame
{
    public class StoryVideo : StoryElement
    {
        private Boolean _showSkipButtonOnStateIsTrue = false;
        public Boolean showSkipButtonOnStateIsTrue 
        {
            get 
            { 
                return this._showSkipButtonOnStateIsTrue; 
            }
            set 
            {
                this._showSkipButtonOnStateIsTrue = value;
            }
        }

        private String _skipStateKeySP = String.Empty;
        public String skipStateKeySP
        {
            get
            {
                return this._skipStateKeySP;
            }
            set
            {
                this._skipStateKeySP = value;
            }
        }

        private String _skipStateKeySMP = String.Empty;
        public String skipStateKeyMP
        {
            get
            {
                return this._skipStateKeySMP;
            }
            set
            {
                this._skipStateKeySMP = value;
            }
        }

        /// <summary>
        /// Seconds to wait after the video starts before the skip prompt begins fading in.
        /// </summary>
        private Double _showShipDelayDuration = 0.1f;
        public Double showShipDelayDuration 
        {
            get 
            { 
                return this._showShipDelayDuration; 
            }
            set 
            {
                this._showShipDelayDuration = value;
            }
        }

        /// <summary>
        /// Seconds the prompt stays fully visible; at 0 the fade-out never starts, so the prompt
        /// stays up.
        /// </summary>
        private Double _showSkipDuration = 0f;
        public double showSkipDuration
        {
            get
            {
                return this._showSkipDuration;
            }
            set
            {
                this._showSkipDuration = value;
            }
        }
        private double fadeInSkipDuration = 1.0f;
        private double fadeOutSkipDuration = 1.0f;

        private double showSkipDelayTimer;
        private double showSkipTimer;
        private double fadeTimer;

        /// <summary>
        /// Prompt opacity from 0 to 255, passed to the prompt when drawn.
        /// </summary>
        private Int32 skipAlpha;

        private VideoManager vidManager;
        private bool videoStarted = false;

        private bool videoDone = false;

        private Boolean isShowingSkipButton = false;

        private Boolean isFadingIn = false;

        private Boolean isFadingOut = false;

        private Boolean enableSkipButton = false;

        private PressA pressXToSkip;

        public StoryVideo(VideoManager VidManager)
        {
            try
            {
                this.vidManager = VidManager;
                ScreenManager SM = ScreenManager.GetInstance();
                pressXToSkip = new PressA(SM.textFont, SM.XButton, SM.KEY_XButton, GlobalSettings.standardPressAFontColor, "skip", 1100, 670, false);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void Start()
        {
            if (this.showSkipButtonOnStateIsTrue)
            {
                // The skip prompt is enabled only when the saved option under the key for the
                // current campaign type is true, defaulting to false.
                String keyToUse = (GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayer) ? this.skipStateKeySP : this.skipStateKeyMP;
                this.enableSkipButton = DataManagement.GetGameOptionBool(keyToUse, false);
            }
            else
            {
                this.enableSkipButton = false;
            }

            base.Start();
        }

        public void Stop()
        {
            try
            {
                this.vidManager.Stop();
                this.videoDone = true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void Update(GameTime gameTime)
        {
            try
            {
                if (this.vidManager != null)
                {
                    if (!videoStarted)
                    {
                        this.videoStarted = true;
                        // With a delay the prompt waits; with none it starts fading in
                        // immediately.
                        this.vidManager.Start();
                        //Start the Show Skip Button Timer......
                        if (this.enableSkipButton)
                        {
                            if (this.showShipDelayDuration > 0)
                            {
                                this.showSkipDelayTimer = this.showShipDelayDuration;
                                this.showSkipTimer = 0;
                            }
                            else //show the skip now.
                            {
                                this.showSkipDelayTimer = 0;
                                this.fadeTimer = this.fadeInSkipDuration;
                                this.isShowingSkipButton = true;
                                this.isFadingIn = true;
                            }
                        }

                    }
                    else if (this.vidManager.currentState != Microsoft.Xna.Framework.Media.MediaState.Stopped)
                    {
                        //Do the Signs for the Skip
                        if (this.enableSkipButton)
                        {
                            // The delay counts down first; when it runs out the fade-in begins.
                            if (this.showSkipDelayTimer > 0)
                            {
                                this.showSkipDelayTimer -= gameTime.ElapsedGameTime.TotalSeconds;
                                if (this.showSkipDelayTimer <= 0)
                                {
                                    this.showSkipDelayTimer = 0;
                                    this.fadeTimer = this.fadeInSkipDuration;
                                    this.isShowingSkipButton = true;
                                    this.isFadingIn = true;
                                }
                            }
                            else
                            {
                                // Fades, then the hold, then fade-out happen in turn; pressXToSkip
                                // is updated only after the delay has run out.
                                if (this.isFadingIn || this.isFadingOut)
                                {
                                    fadeTimer -= gameTime.ElapsedGameTime.TotalSeconds;
                                    if (fadeTimer <= 0)
                                    {
                                        if (this.isFadingIn)
                                        {
                                            this.skipAlpha = 255;
                                            this.showSkipTimer = showSkipDuration;
                                        }
                                        else
                                        {
                                            this.skipAlpha = 0;
                                            this.isShowingSkipButton = false;
                                        }
                                        this.isFadingIn = false;
                                        this.isFadingOut = false;
                                    }
                                    else if (this.isFadingIn)
                                    {
                                        // Alpha is scaled as though the fade lasts one second,
                                        // matching the 1.0 fade durations: with 0.25 left, alpha
                                        // is 191.
                                        skipAlpha = (Int32)(255.0 * (1.0 - fadeTimer));
                                    }
                                    else if (this.isFadingOut)
                                    {
                                        skipAlpha = (Int32)(255.0 * fadeTimer);
                                    }
                                }
                                else if (showSkipTimer > 0)
                                {
                                    showSkipTimer -= gameTime.ElapsedGameTime.TotalSeconds;
                                    if (showSkipTimer <= 0)
                                    {
                                        showSkipTimer = 0;
                                        this.isFadingOut = true;
                                        this.fadeTimer = fadeOutSkipDuration;
                                    }
                                }
                                this.pressXToSkip.Update(gameTime);
                            }
                        }

                        this.vidManager.Update(gameTime);
                    }
                    else
                    {
                        // Once the player reports Stopped, the step is marked done through Stop.
                        this.Stop();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void DrawInBatch(GameTime gameTime, SpriteBatch spriteBatch)
        {
            try
            {
                // Nothing is drawn unless the player is actually playing, including while paused
                // or before it starts.
                if (this.vidManager != null && this.vidManager.currentState == Microsoft.Xna.Framework.Media.MediaState.Playing)
                {
                    this.vidManager.Draw(spriteBatch, gameTime);
                    if (this.isShowingSkipButton)
                    {
                        this.pressXToSkip.DrawInBatch(spriteBatch, gameTime, 0.0f, this.skipAlpha);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void Reset()
        {
            try
            {
                // Clears the playback and prompt flags; Start recomputes enableSkipButton, and the
                // next Update restarts the video.
                this.videoDone = false;
                this.videoStarted = false;
                this.isShowingSkipButton = false;
                this.isFadingIn = false;
                base.Reset();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool IsAtEnd()
        {
            return this.videoDone;
        }
    }
}
