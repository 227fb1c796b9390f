/*
 * An ordered list of story elements plus a post-sequence value and a flag saying whether skipping
 * moves to the next element.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CircuitGame
{
    public class StorySequence
    {
        public List<StoryElement> elements = new List<StoryElement>();
        public StorySequencePost post;
        public bool skipMovesToNextStoryElement = false;

        public StorySequence()
        {
        }

        public StorySequence(StoryElement element)
        {
            this.elements.Add(element);
        }

        public bool hasMoreStoryElements (Int32 elementIndex)
        {
            // True when the index is before the last element: with 3 elements, indices 0 and 1
            // return true and index 2 returns false, and an empty list returns false for index 0.
            if (elementIndex < this.elements.Count - 1)
            {
                return true;
            }
            return false;
        }
    }
}
