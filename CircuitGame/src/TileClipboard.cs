/*
 * Holds one static copy of a tile type index, variant index and angle, shared by the whole
 * program, so one part of the code can store these values and another can read them back.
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
    public static class TileClipboard
    {
        public static Int32 tileTypeIndex;
        public static Int32 tileVariantIndex;
        public static Single angle;
    }
}
