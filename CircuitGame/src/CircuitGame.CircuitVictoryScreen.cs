/*
 * Plays a green-screened victory video as a popup over the board, then captures the final composed
 * frame and hands it to a result screen. LoadContent prepares the video and a render target the
 * size of the screen, and the first Update starts the video and a two-second auto-advance
 * countdown. When the video reaches its last frame, or the countdown runs out, Update points
 * drawing at the render target. The next Draw then renders the faded board and the video into it
 * and copies it to the back buffer. The Update after that gives the snapshot to the result screen,
 * adds that screen, and closes both the game screen and this popup.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using QuabeTo;

namespace CircuitGame
{
    class CircuitVictoryScreen : GameScreen
    {
        CircuitGame circuitGame;
        Level currentLevel;
        bool isResultScreenShowing;

        Board bgBoard;
        GlobalSettings globalSettings = GlobalSettings.GetInstance();
        AreaMapData areaMapData = AreaMapData.GetInstance();

        private VideoManager vidMan;
        private bool startVideoAtNextUpdate = false;
        private bool videoPlaying = false;
        private bool takeSnapshot = false;
        private bool snapshotTaken = false;
        private double autoAdvanceTimer = 0.0;
        /// <summary>
        /// Seconds after the video starts before a snapshot is forced, even if the last frame is
        /// never reported; at 60 updates per second that is about 120 updates.
        /// </summary>
        private double autoAdvanceDuration = 2.0;
        private OtherScreens.CircuitVictoryResultScreen CVRS;
        private RenderTarget2D renderTarget;
        private Texture2D snapshotTexture;
        /// <summary>
        /// Viewport captured in LoadContent and restored once drawing returns to the back buffer,
        /// because setting a render target changes the device viewport to the target's size.
        /// </summary>
        Viewport origVP = new Viewport();

        public CircuitVictoryScreen(CircuitGame currentGame)
        {
            circuitGame = currentGame;
            currentLevel = globalSettings.getCurrentLevel(GameMode.Puzzle);
            IsPopup = true;
            // The result screen is built here but is not added until a snapshot exists.
            CVRS = new OtherScreens.CircuitVictoryResultScreen(currentGame);
        }

        public override void LoadContent()
        {
            vidMan = new VideoManager(this.ScreenManager.Content, "video/victory_virus_blackBG");
            vidMan.enableGreenScreen = true;
            vidMan.holdLastFrame = true;
            startVideoAtNextUpdate = true;
            origVP = this.ScreenManager.GraphicsDevice.Viewport;
            // Sized to the viewport, so the snapshot drawn at the origin covers the whole screen.
            renderTarget = new RenderTarget2D(this.ScreenManager.GraphicsDevice, this.ScreenManager.GraphicsDevice.Viewport.Width, this.ScreenManager.GraphicsDevice.Viewport.Height);
        }

        public override void UnloadContent()
        {

        }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            
            SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;
            SpriteFont font = this.ScreenManager.Font;

            // On a snapshot frame, everything from here on lands in the render target, because
            // Update switched targets before this Draw.
            this.ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);


            if (bgBoard != null)
            {
                bgBoard.DrawVictory(gameTime, spriteBatch);
            }

            if (videoPlaying)
            {
                vidMan.Draw(spriteBatch, gameTime);
            }

            if (takeSnapshot)
            {
                takeSnapshot = false;
                snapshotTaken = true;

                // The active render target is null, so the popup can assume it has the full
                // screen to itself, and will want to center itself within this space.
                this.ScreenManager.GraphicsDevice.SetRenderTarget(null);
                this.ScreenManager.GraphicsDevice.Viewport = origVP;
                this.ScreenManager.GraphicsDevice.Clear(Color.Black);
                // A render target is itself a texture, so the frame just drawn into it becomes the
                // snapshot by reference.
                snapshotTexture = renderTarget;

                this.ScreenManager.SpriteBatch.Begin();
                this.ScreenManager.SpriteBatch.Draw(snapshotTexture, Vector2.Zero, Color.White);
                this.ScreenManager.SpriteBatch.End();
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            try
            {
                if (startVideoAtNextUpdate)
                {
                    vidMan.Start();
                    autoAdvanceTimer = autoAdvanceDuration;
                    startVideoAtNextUpdate = false;
                    videoPlaying = true;

                }
                else
                {
                    if (videoPlaying)
                    {
                        vidMan.Update(gameTime);
                        // Evaluates as (last frame reached and no result screen yet) or snapshot
                        // already taken, because && binds tighter than ||.
                        if (vidMan.lastFrameAcquired && !isResultScreenShowing || snapshotTaken)
                        {
                            if (!snapshotTaken)
                            {
                                // Keeps the target from being set a second time when the countdown
                                // has already requested a snapshot.
                                if (!takeSnapshot)
                                {
                                    takeSnapshot = true;
                                    this.ScreenManager.GraphicsDevice.SetRenderTarget(renderTarget);
                                }
                            }
                            else
                            { 
                                // Runs on the update after the snapshot frame was drawn, so the
                                // texture already holds the final composed image.
                                GameAudio.dimVolume();
                                isResultScreenShowing = true;
                                // Yay! show completion screen.
                                CVRS.backgroundSnapshotTexture = snapshotTexture;
                                this.ScreenManager.AddScreen(CVRS, ControllingPlayer);
                                circuitGame.ExitScreen();

                                this.ExitScreen();
                            }

                        }
                        else if (autoAdvanceTimer > 0.0)
                        {
                            // Counts down only while the video has not yet reached its last frame.
                            autoAdvanceTimer -= gameTime.ElapsedGameTime.TotalSeconds;
                            if (autoAdvanceTimer <= 0.0)
                            {
                                // time to auto advance
                                takeSnapshot = true;
                                this.ScreenManager.GraphicsDevice.SetRenderTarget(renderTarget);
                            }
                        }
                    }

                }
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            }
            catch (Exception)
            {
                throw;
            }

        }

        public void setBgBoard(Board bgBoard)
        {
            this.bgBoard = bgBoard;
        }        


    }
}
