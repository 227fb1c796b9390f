/*
 * Carries the settings for a video request: the video location, an image to show before the video,
 * a timer value tied to that image, and whether to draw the billboard map. All values except
 * drawBillboardMap are fixed once the constructor has run.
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
    public class VideoRequestedEventHandler : EventArgs
    {
        private String _videoFileLocation = String.Empty;
        private String _preVideoImageFileLocation = String.Empty;
        private Double _preVideoImageTimer = 0;
        private Boolean _drawBillboardMap = false;

        public String videoFileLocation { get { return _videoFileLocation; } private set { _videoFileLocation = value; } }
        public String preVideoImageFileLocation { get { return _preVideoImageFileLocation; } private set { _preVideoImageFileLocation = value; } }
        public Double preVideoImageTimer { get { return _preVideoImageTimer; } private set { _preVideoImageTimer = value; } }
        /// <summary>
        /// Unlike the other properties, this setter is public, so a subscriber can change the flag
        /// after the event is raised.
        /// </summary>
        public Boolean drawBillboardMap { get { return _drawBillboardMap; } set { _drawBillboardMap = value; } }

        public VideoRequestedEventHandler(String videoFileLocation, String preVideoImageFileLocation, Double preVideoImageTimer, Boolean drawBillboardMap)
            : base()
        {
            // Each value is stored as given; nothing here checks the paths or requires the timer
            // to be non-negative.
            this.videoFileLocation = videoFileLocation;
            this.preVideoImageFileLocation = preVideoImageFileLocation;
            this.preVideoImageTimer = preVideoImageTimer;
            this.drawBillboardMap = drawBillboardMap;
        }
    }
}
