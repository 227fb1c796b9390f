// Stands in for XNA's Microsoft.Xna.Framework.Media.Video and VideoPlayer, which MonoGame DesktopGL
// does not implement (they throw NotImplementedException). Declared in namespace CircuitGame, so the
// game's files find these before the MonoGame types. A video is a placeholder .xnb (length and frame
// rate, read by VideoReader); the player runs it for its length on the real clock and shows a blank
// frame.
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace CircuitGame
{
    public class Video
    {
        public TimeSpan Duration { get; internal set; }
        public float FramesPerSecond { get; internal set; }
        internal IGraphicsDeviceService graphics;
    }

    /// <summary>
    /// Reads a placeholder video: its length in milliseconds, then its frames per second.
    /// </summary>
    public class VideoReader : ContentTypeReader<Video>
    {
        protected override Video Read(ContentReader input, Video existingInstance)
        {
            Video video = new Video();
            video.Duration = TimeSpan.FromMilliseconds(input.ReadInt32());
            video.FramesPerSecond = input.ReadSingle();
            video.graphics = (IGraphicsDeviceService)input.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService));
            return video;
        }
    }

    /// <summary>
    /// Like XNA's player, it stops by itself at the end of the video, and PlayPosition then reads 0.
    /// </summary>
    public class VideoPlayer
    {
        private Video video;
        private Stopwatch clock = new Stopwatch();
        private MediaState state = MediaState.Stopped;
        private Texture2D frame;

        public float Volume { get; set; } = 1f;

        public MediaState State
        {
            get { CheckEnd(); return state; }
        }

        public TimeSpan PlayPosition
        {
            get { CheckEnd(); return state == MediaState.Stopped ? TimeSpan.Zero : clock.Elapsed; }
        }

        public void Play(Video video)
        {
            this.video = video;
            clock.Restart();
            state = MediaState.Playing;
        }

        public void Pause()
        {
            if (State == MediaState.Playing)
            {
                clock.Stop();
                state = MediaState.Paused;
            }
        }

        public void Resume()
        {
            if (state == MediaState.Paused)
            {
                clock.Start();
                state = MediaState.Playing;
            }
        }

        public void Stop()
        {
            clock.Reset();
            state = MediaState.Stopped;
        }

        public Texture2D GetTexture()
        {
            if (frame == null)
            {
                frame = new Texture2D(video.graphics.GraphicsDevice, 1, 1);
                frame.SetData(new Color[] { Color.Black });
            }
            return frame;
        }

        private void CheckEnd()
        {
            if (state == MediaState.Playing && clock.Elapsed >= video.Duration)
                Stop();
        }
    }
}
