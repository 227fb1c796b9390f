/*
 * Plays a base video alongside a stencil video and draws the base frames through the green-screen
 * effect's stencil technique, using the stencil's current frame as a mask. The base class loads
 * the base video; the constructor adds the stencil video and its own player. Play starts both
 * players paused and then resumes them back to back so they stay aligned. Stop halts the stencil
 * before the base stop runs.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;
using CircuitGame.GameScreens.BillboardScreens;


namespace CircuitGame
{
    public class StenciledVideoManager : VideoManager
    {
        protected VideoPlayer stencilVideoPlayer;
        protected Video stencilVideo;
        private Color frameColorTint = Color.White;

        public StenciledVideoManager(ContentManager content, string baseVideoFileLocation, string stencilVideoFileLocation)
            : base(content, baseVideoFileLocation)
        {
            //just load up primary (hex mask) while underlying base pass is handed to parent for init
            SetStencilVideoFile(stencilVideoFileLocation);
        }

        public void SetStencilVideoFile(string videoFileLocation)
        {
            try
            {
                // Any load failure is rethrown unchanged, and in that case no stencil player is
                // created.
                stencilVideo = videoContentManager.Load<Video>(videoFileLocation);
                stencilVideoPlayer = new VideoPlayer();
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public void Play()
        {
            stopDueToSkip = false;
            alphaFactor = 1.0f;
            // Starting each video paused and then resuming both together keeps the gap between
            // their start times small.
            vidPlayer.Play(video);
            vidPlayer.Pause();
            stencilVideoPlayer.Play(stencilVideo);
            stencilVideoPlayer.Pause();
            vidPlayer.Resume();
            stencilVideoPlayer.Resume();
        }

        public override void Stop(bool StoppedOnSkip)
        {
            stencilVideoPlayer.Stop();
            base.Stop(StoppedOnSkip);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch, GameTime gameTime, Rectangle rectangle)
        {
            //now "draw" the hextagons to the screen
            spriteBatch.End();
            // Draw expects the caller's sprite batch to be open. It ends it so the effect can be
            // applied, then reopens it with default settings, so any settings the caller began
            // with are lost.
            effectGreenScreen.CurrentTechnique = effectGreenScreen.Techniques["GreenScreenStencil"];

            //set stencil information
            effectGreenScreen.Parameters["StencilTexture"].SetValue(stencilVideoPlayer.GetTexture());
            effectGreenScreen.Parameters["xAlphaFactor"].SetValue(alphaFactor);


            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, SamplerState.AnisotropicClamp, null, null, effectGreenScreen);
            {
                // Frames keep drawing after a stop while a fade-out is in progress.
                if (currentState != MediaState.Stopped || isfadingOut)
                {
                    spriteBatch.Draw(vidPlayer.GetTexture(), rectangle, Color.White);
                }
            }
            spriteBatch.End();
            spriteBatch.Begin();
        }


        public Texture2D GetLastFrameImage()
        {
            // Returns null until the base manager marks the last frame as acquired.
            if (lastFrameAcquired == true)
            {
                return (vidPlayer.GetTexture());
            }
            return null;
        }

    }
}
