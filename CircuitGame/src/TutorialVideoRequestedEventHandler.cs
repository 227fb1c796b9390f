/*
 * Extends the level-load event data with a tutorial video location and a list of pause points, so
 * a tutorial request still carries the area, level and avatar of the level it belongs to.
 */
#region Using Statements
using System;
using System.Collections.Generic;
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
    public class TutorialVideoRequestedEventHandler : LevelLoadEventHandler
    {
        private String _videoFileLocation = String.Empty;
        private List<String> _pausePointsList;

        public String videoFileLocation { get { return _videoFileLocation; } private set { _videoFileLocation = value; } }
        public List<String> pausePointsList { get { return _pausePointsList; } private set { _pausePointsList = value; } }
        

        /// <summary>
        /// Copies area, level and avatar out of an existing level-load event; passing null here
        /// throws before the other constructor runs.
        /// </summary>
        public TutorialVideoRequestedEventHandler(LevelLoadEventHandler LevelLoadEvent, String videoFileLocation, List<String> pausePointsList)
            : this(LevelLoadEvent.area, LevelLoadEvent.level, LevelLoadEvent.playerAvatar, videoFileLocation, pausePointsList)
        {
        }


        public TutorialVideoRequestedEventHandler(Area area, int level, MapCreature playerAvatar, String videoFileLocation, List<String> pausePointsList)
            : base(area, level, playerAvatar)
        {
            this.videoFileLocation = videoFileLocation;
            // The list reference is kept, not copied, so later changes the caller makes to it are
            // seen by subscribers.
            this.pausePointsList = pausePointsList;
        }
    }
}
