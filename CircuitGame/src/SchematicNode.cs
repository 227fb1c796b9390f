/*
 * Describes one drawable map node as two images, a normal one and a selected one, each with its
 * own position, plus an optional destination rectangle and medal offsets. Setting posX, posY,
 * posXSelected or posYSelected also updates the matching Vector2, so position and positionSelected
 * always read back the last coordinates written through those setters. A node is built either from
 * asset paths, with its textures loaded and assigned later, or directly from textures, with its
 * paths left empty.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using CircuitGame.CGInterfaces;
using static CircuitGame.GlobalSettings;

namespace CircuitGame
{
    /// <summary>
    /// Contains data to draw an object. XY coords, etc
    /// </summary>
    public class SchematicNode : INodeState
    {
        #region Public Properties

        public string texturePath
        {
            get
            {
                return _texturePath;
            }
            set
            {
                _texturePath = value;
            }
        }

        public string textureSelectedPath
        {
            get
            {
                return _textureSelectedPath;
            }
            set
            {
                _textureSelectedPath = value;
            }
        }

        public Texture2D texture
        {
            get
            {
                return _texture;
            }
            set
            {
                _texture = value;
            }
        }
        public Texture2D textureSelected
        {
            get
            {
                return _textureSelected;
            }
            set
            {
                _textureSelected = value;
            }
        }

        /// <summary>
        /// Writes both the float and _position.X. _position has no other writer in this class, so
        /// the vector and the floats stay equal.
        /// </summary>
        public float posX
        {
            get
            {
                return _posX;
            }
            set
            {
                _posX = value;
                _position.X = value;
            }
        }
        public float posY
        {
            get
            {
                return _posY;
            }
            set
            {
                _posY = value;
                _position.Y = value;
            }
        }

        /// <summary>
        /// Selected coordinates are kept apart from the normal ones, so the selected image can sit
        /// at a different spot from the normal one.
        /// </summary>
        public float posXSelected
        {
            get
            {
                return _posXSelected;
            }
            set
            {
                _posXSelected = value;
                _positionSelected.X = value;
            }
        }
        public float posYSelected
        {
            get
            {
                return _posYSelected;
            }
            set
            {
                _posYSelected = value;
                _positionSelected.Y = value;
            }
        }

        /// <summary>
        /// Public fields set only by the eight-argument constructor in this class; they stay zero
        /// unless that constructor is given other values.
        /// </summary>
        public float posXMedalOffset;
        public float posYMedalOffset;

        /// <summary>
        /// Starts as null, and null means no destination rectangle has been set.
        /// </summary>
        public Rectangle? destRect
        {
            get
            {
                return _destRect;
            }
            set
            {
                _destRect = value;
            }
        }

        /// <summary>
        /// Vector2 is a struct, so this getter returns a copy and changing it does not move the
        /// node; move the node through posX and posY instead.
        /// </summary>
        public Vector2 position
        {
            get
            {
                return _position;
            }
        }

        public Vector2 positionSelected
        {
            get
            {
                return _positionSelected;
            }
        }

        #endregion

        #region Private Properties

        private string _texturePath = string.Empty;
        private string _textureSelectedPath = string.Empty;
        private Texture2D _texture;
        private Texture2D _textureSelected;
        private float _posX;
        private float _posY;
        private float _posXSelected;
        private float _posYSelected;

        private Rectangle? _destRect = null;

        private Vector2 _position = Vector2.Zero;
        private Vector2 _positionSelected = Vector2.Zero;

        #endregion

        /// <summary>
        /// Private, so code outside the class must use one of the constructors that take arguments.
        /// </summary>
        private SchematicNode()
        {
        }

        /// <summary>
        /// Create a schematic node. This must be done by loading the assets first.
        /// </summary>
        public SchematicNode(string texturePath, string textureSelectedPath, float posX, float posY, float posXSelected, float posYSelected)
        {
            // Only the paths are stored on this route; texture and textureSelected stay null until
            // something assigns them.
            this.texturePath = texturePath;
            this.textureSelectedPath = textureSelectedPath;

            this.posX = posX;
            this.posY = posY;

            this.posXSelected = posXSelected;
            this.posYSelected = posYSelected;
        }

        /// <summary>
        /// Chains to the eight-argument constructor with both medal offsets set to 0.
        /// </summary>
        public SchematicNode(Texture2D texture, Texture2D textureSelected, float posX, float posY, float posXSelected, float posYSelected)
            : this(texture, textureSelected, posX, posY, posXSelected, posYSelected, 0, 0)
        {
        }

        public SchematicNode(Texture2D texture, Texture2D textureSelected, float posX, float posY, float posXSelected, float posYSelected,
            float posXMedalOffset, float posYMedalOffset)
        {
            this.posX = posX;
            this.posY = posY;

            this.posXSelected = posXSelected;
            this.posYSelected = posYSelected;

            this.posXMedalOffset = posXMedalOffset;
            this.posYMedalOffset = posYMedalOffset;

            // On this route the paths keep their string.Empty defaults.
            this.texture = texture;
            this.textureSelected = textureSelected;
        }
    }
}
