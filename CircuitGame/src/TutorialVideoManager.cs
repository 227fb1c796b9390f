/*
 * Plays a tutorial video that halts at a list of pause points and waits for the player. The
 * constructor converts the pause-point strings into seconds using the chosen time format and the
 * video's frame rate. Update pauses when the playback timer reaches the next pause point that has
 * not been hit yet. While the video is paused, HandlePlayerInput resumes on confirm and ends on
 * cancel or the X button, and Draw shows continue and skip prompts whenever playback is not
 * running. Stopping takes two steps: the first normal Stop holds the video paused at its end with
 * the prompts showing, and only a second Stop or a skip ends it and sets the done flag that
 * isStopped reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace CircuitGame
{
    public class TutorialVideoManager : VideoManager
    {
        const string MESSAGE_ABUTTON = "Continue";
        const string MESSAGE_XBUTTON = "Skip";
        const int screenMarginHoriz = 100;
        const int screenMarginVert = 100;
        const int textOffset = 10;
        
        /// <summary>
        /// Formats for pause-point strings: Seconds such as "12.5"; SecondsFrames as seconds and a
        /// frame count split by a colon, such as "12:15"; and Frames as a bare frame count.
        /// </summary>
        public enum TimeFormatEnum
        {
            Seconds,
            SecondsFrames,
            Frames
        }

        public const bool debugEnableStepByStepIteration = false;
        public bool ancitipatePausePoint = true;//anticipate the next pause arriving by pausing on the next update
        
        /// <summary>
        /// Indices of the pause points already hit, in order. Its Count is the index of the next
        /// point to wait for, so pause points must be listed in ascending time.
        /// </summary>
        List<int> indicesPausedList;
        /// <summary>
        /// Convenience overload with no crop, position at the origin, unit scale and no looping.
        /// </summary>
        public TutorialVideoManager(Microsoft.Xna.Framework.Content.ContentManager content, string videoFileLocation, ScreenManager screenManager, List<string> pausePointsList, TimeFormatEnum TimeFormat)
            : this(content, videoFileLocation, 0, Vector2.Zero, Vector2.One, false,screenManager,pausePointsList,TimeFormat)
        {
            
        }

        List<double> pausePointsList;
        ScreenManager screenManager;


        /// <summary>
        /// isStoppedAtEnd marks that the video is held at its end or has been skipped; isDone marks
        /// that the base stop has run, and it is the only thing isStopped checks.
        /// </summary>
        bool isStoppedAtEnd = false;
        bool isDone = false;

        PressA pressAToSelect;
        PressA pressXToSkip;
        private PlayerIndex? controllingPlayerIndex = null;
        public TutorialVideoManager(Microsoft.Xna.Framework.Content.ContentManager content, string videoFileLocation, double Crop, Vector2 Position, Vector2 Scale, bool Loop, ScreenManager screenManager, List<string> pausePointsList, TimeFormatEnum TimeFormat)
            : base(content,videoFileLocation,Crop,Position,Scale,Loop,false,true)
        {
            try
            {
                this.screenManager = screenManager;

                Vector2 sizeMessageAccept = this.screenManager.defaultFont.MeasureString(MESSAGE_ABUTTON);
                Vector2 sizeMessageSkip = this.screenManager.defaultFont.MeasureString(MESSAGE_XBUTTON);

                // The continue prompt sits at (300, 650) and the skip prompt at
                // (screenMarginHoriz, 650); both use player one's input key type.
                pressAToSelect = new PressA(this.screenManager.textFont, this.screenManager.AButton, this.screenManager.KEY_AButton,
                    GlobalSettings.standardPressAFontColor, "continue", 300, 650, false);
                pressAToSelect.usePlayer1InputKeyType = true;

                pressXToSkip = new PressA(this.screenManager.textFont, this.screenManager.XButton, this.screenManager.KEY_XButton,
                    GlobalSettings.standardPressAFontColor, "skip", screenMarginHoriz, 650, false);
                pressXToSkip.usePlayer1InputKeyType = true;


                this.enablePlayerSkip = true;
                //this code will result in the assumption that Time Format is "Seconds", "Seconds.Frames" (00.00), "Frames"
                if (pausePointsList != null && pausePointsList.Count > 0)
                {
                    int len = pausePointsList.Count;
                    this.pausePointsList = new List<double>(len);

                    this.indicesPausedList = new List<int>(this.pausePointsList.Count);

                    float FramesPerSecond = video.FramesPerSecond;
                    for (int i = 0; i < len; i++)
                    {
                        double convertedTime = 0;
                        double framesRemainder = 0;
                        TimeFormatEnum curTimeFormat = TimeFormat;
                        switch (curTimeFormat)
                        {
                            case TimeFormatEnum.Seconds:
                                convertedTime = Convert.ToDouble(pausePointsList[i]);
                                break;
                            case TimeFormatEnum.SecondsFrames:
                                // For "12:15" at 30 frames per second this gives 12 + 15 / 30 =
                                // 12.5 seconds; a string without a colon is read as whole seconds.
                                string[] parsedList = pausePointsList[i].Split(':');
                                if (parsedList != null)
                                {
                                    if (parsedList.Length > 0)
                                    {
                                        convertedTime = Convert.ToDouble(parsedList[0]);
                                    }
                                    if (parsedList.Length > 1)
                                    {
                                        framesRemainder = Convert.ToDouble(parsedList[1]);
                                    }
                                    // Only a positive frame count is divided by the frame rate.
                                    if (framesRemainder > 0)
                                    {
                                        framesRemainder = framesRemainder / FramesPerSecond;
                                    }
                                    convertedTime += framesRemainder;
                                }
                                break;
                            case TimeFormatEnum.Frames:
                                // A frame count of 45 at 30 frames per second becomes 1.5 seconds.
                                framesRemainder = Convert.ToDouble(pausePointsList[i]);
                                if (framesRemainder > 0)
                                {
                                    framesRemainder = framesRemainder / FramesPerSecond;
                                }
                                convertedTime += framesRemainder;
                                break;
                        }
                        this.pausePointsList.Add(convertedTime);
                    }
                }

                // From here on, input is read only from player one.
                controllingPlayerIndex = PlayerIndex.One;
            }
            catch (Exception)
            {
                throw;
            }
        }

        private float GetMessageY(float buttonY, float buttonHeight, Vector2 sizeMessage)
        {
            try
            {
                // Centres a message vertically on a button: buttonY 650, a button height of 40 and
                // a text height of 20 give 650 + 10 = 660.
                float middleOfButtonY = (buttonHeight - sizeMessage.Y) / 2;
                return buttonY + middleOfButtonY;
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
                //must call base class update first
                base.Update(gameTime);
                
                pressAToSelect.Update(gameTime);
                pressXToSkip.Update(gameTime);

                // isStopped is true only after the final stop, so this branch still runs while the
                // video is paused or held at its end.
                if (!isStopped())
                {
                    // Once every point is in indicesPausedList, no more pauses happen until Start
                    // clears the list.
                    if (pausePointsList != null && this.indicesPausedList.Count < pausePointsList.Count)
                    {
                        int pausePointItrtr = -1;
                        if (indicesPausedList.Count > 0)
                        {
                            pausePointItrtr = indicesPausedList.Count - 1;
                        }
                        // pausePointItrtr + 1 always equals indicesPausedList.Count, which is the
                        // next pause point not yet hit.
                        double curTimerPausePointIndex = pausePointsList[pausePointItrtr + 1];
                        if (timer >= curTimerPausePointIndex)
                        {
                            Pause(true);
                            // Recording the index stops the same point from pausing again.
                            this.indicesPausedList.Add(pausePointItrtr + 1);
                        }
                        else if(this.ancitipatePausePoint && (timer + 0.0166667) >= (curTimerPausePointIndex + 0.00833335))
                        {
                            // The early branch pauses once the timer is within about 0.0083
                            // seconds before the point, since timer + 0.0166667 >= point +
                            // 0.00833335 reduces to timer >= point - 0.00833335; with a point at
                            // 5.0, a timer of 4.992 already pauses.
                            Pause(true);
                            this.indicesPausedList.Add(pausePointItrtr + 1);
                        }
                    }
                }
                else if (!isStoppedAtEnd)
                {
                    // Reached once isDone is set while isStoppedAtEnd is still false; it calls the
                    // parameterless Stop inherited from the base class.
                    Stop();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime, Rectangle rectangle)
        {
            try
            {


                base.Draw(spriteBatch, gameTime, rectangle);
                // The prompts show while the video is paused, stopped or held at its end, and stay
                // hidden during playback.
                if (currentState != MediaState.Playing || this.isStoppedAtEnd)
                {
                    pressAToSelect.DrawInBatch(spriteBatch, gameTime, 0.0f, 255.0f);
                    pressXToSkip.DrawInBatch(spriteBatch, gameTime, 0.0f, 255.0f);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void HandlePlayerInput(InputState input)
        {
            try
            {
                PlayerIndex controllingPlayerIndex;
                if (currentState == MediaState.Paused || isStoppedAtEnd)//blocks user from prematurely ending if it hasn't reached the end yet
                {
                    // Confirm resumes playback after a pause in mid-video, but at the end it calls
                    // Stop again to finish.
                    if (input.PlayerInputConfirm(true,this.controllingPlayerIndex,out controllingPlayerIndex))
                    {
                        if (!isStoppedAtEnd)
                        {
                            Resume();
                        }
                        else
                        {
                            Stop();
                        }
                    }
                    else if (input.PlayerInputCancel(true, this.controllingPlayerIndex, out controllingPlayerIndex) ||
                        input.IsButtonPress(true, Buttons.X, this.controllingPlayerIndex, out controllingPlayerIndex))
                    {
                        // Setting isStoppedAtEnd before stopping makes Stop(false) go straight to
                        // the base stop instead of pausing at the end again.
                        isStoppedAtEnd = true;
                        Stop();
                    }
                }
                // Always forwards to the two-argument overload with player one, whatever the
                // playback state.
                HandlePlayerInput(input,this.controllingPlayerIndex);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void Start()
        {
            // Clearing the flags and the paused indices lets every pause point fire again on a
            // replay.
            this.isStoppedAtEnd = false;
            this.isDone = false;
            if (this.indicesPausedList != null)
            {
                this.indicesPausedList.Clear();
            }
            base.Start();
        }
        

        public override void Stop(bool StoppedOnSkip)
        {
            try
            {
                // First normal stop: the video pauses on its last frame and the prompts show,
                // instead of the video ending.
                if (!StoppedOnSkip && !this.isStoppedAtEnd)
                {
                    isStoppedAtEnd = true;
                    Pause();
                }
                else
                {
                    // A second stop or a skip: the base class stops the video, and isDone makes
                    // isStopped return true.
                    base.Stop(StoppedOnSkip);
                    isDone = true;
                }
                
                
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool isStopped()
        {
            // A video held paused at its end still reports false here.
            if(this.isDone)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        
    }
}
