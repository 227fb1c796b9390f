using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace CircuitGame
{
    /// <summary>
    /// A large image that is the level's backdrop
    /// </summary>
    public class Building
    {
        #region Public Properties

        /// <summary>
        /// The backdrop has one texture for the off state and one for the on state.
        /// </summary>
        public Texture2D off;
        public Texture2D on;
        public Vector2 screenPosition = Vector2.Zero; 

        #endregion
    }
}
