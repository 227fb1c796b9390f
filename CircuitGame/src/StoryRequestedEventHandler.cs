/*
 * Wraps a single StorySequence as event data so a story request can be raised through the standard
 * EventArgs pattern. The sequence is set in the constructor and cannot be replaced afterwards.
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
    public class StoryRequestedEventHandler : EventArgs
    {
        private StorySequence _story;

        public StorySequence story { get { return _story; } private set { _story = value; } }

        public StoryRequestedEventHandler(StorySequence story)
            : base()
        {
            this.story = story;
        }
    }
}
