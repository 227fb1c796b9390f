/*
 * Declares a two-axis frame count and the callback signatures for an animation finishing, reaching
 * a key frame, ending its play delay or transitioning.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Storage;
using CircuitGame.GameStateData;

namespace CircuitGame
{
    public struct FrameCount
    {
        public int X;
        public int Y;
    }

    public delegate void animFinishedDelegate();

    public delegate void animKeyFrameDelegate(int KeyFrameIndex, float animationScale);

    public delegate void animPlayDelayElapsedDelegate();

    public delegate void animTransitionDelegate();
}
