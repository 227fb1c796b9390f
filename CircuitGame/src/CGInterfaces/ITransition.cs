/*
 * Declares the contracts for drawn transitions. ITransitionCore holds what every transition needs:
 * a sprite batch, two textures with their rotation and placement, ready, started and done flags,
 * Reset, and per-frame Update and Draw. ITransition adds repeated runs timed by run time, spacing
 * and start offset; ITransitionFixedLength adds a Start without arguments.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CircuitGame.CGInterfaces
{
    public interface ITransitionCore
    {
        event EventHandler TransitionDoneEvent;
        bool isDone { get; }
        bool isReadyToStart { get; }
        bool hasStarted { get; }
        /// <summary>
        /// Several members are set-only, so callers cannot read them back through these interfaces.
        /// </summary>
        SpriteBatch spriteBatch { set; }
        Texture2D textureA { set; }
        Texture2D textureB { set; }
        float rotationA { set; }
        float rotationB { set; }
        Vector2 scale { set; }
        Vector2 texturePosition { set; }
        Vector2 textureOffset { set; }
        Vector2 textureAPosition { get; set; }
        Vector2 textureBPosition { get; set; }
        Vector2 textureAOrigin { get; set; }
        Vector2 textureBOrigin { get; set; }
        void SetPositionOffset(float X, float Y);
        void Reset();
        void Reset(bool markReady);
        void Update(GameTime gameTime);
        void Draw(GameTime gameTime, float globalScale);
    }

    public interface ITransition : ITransitionCore
    {
        event EventHandler ToggleTransitionEvent;
        double timeStartOffset { get; }
        double timeSinceLastTransition { get; }
        double endTransitionTime { get; set; }
        double timeBetweenTransitions { get; set; }
        double nextTransitionTime { get; set; }
        /// <summary>
        /// Each overload adds one argument: run time, then the time between transitions, then a
        /// start offset.
        /// </summary>
        void Start(double runTime);
        void Start(double runTime, double timeBetweenTransitions);
        void Start(double runTime, double timeBetweenTransitions, double timeStartOffset);
    }

    public interface ITransitionFixedLength : ITransitionCore
    {
        void Start();
    }
}
