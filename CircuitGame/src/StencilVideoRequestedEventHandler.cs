/*
 * Carries the two file locations a stencil-video request needs: the main video and the stencil
 * video that goes with it. Both are set once through the constructor and are read-only to
 * subscribers.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
#endregion

namespace CircuitGame
{
    /// <summary>
    /// Event handler for when a stencil needs to be video
    /// </summary>
    public class StencilVideoRequestedEventHandler : EventArgs
    {
        private String _videoFileLocation = String.Empty;
        private String _stencilVideoFileLocation = String.Empty;

        public String videoFileLocation { get { return _videoFileLocation; } private set { _videoFileLocation = value; } }
        public String stencilVideoFileLocation { get { return _stencilVideoFileLocation; } private set { _stencilVideoFileLocation = value; } }

        public StencilVideoRequestedEventHandler(String videoFileLocation, String stencilVideoFileLocation)
            : base()
        {
            // Values are stored as given, so a null argument replaces the String.Empty default
            // with null.
            this.videoFileLocation = videoFileLocation;
            this.stencilVideoFileLocation = stencilVideoFileLocation;
        }
    }
}
