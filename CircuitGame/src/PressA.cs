using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CircuitGame.HelperRoutines;


namespace CircuitGame
{
    /// <summary>
    /// Draws the "press &lt;button&gt; &lt;suffix&gt;" prompt and switches between the gamepad and
    /// keyboard button images based on the input in use.
    /// </summary>
    public class PressA              // pressA library
    {
        private const string PressMessage = "press";
        private const int YOffset = 625;             // y bottom offset
        private const float AButtonScale = 1f;
        private const float TransitionMultiplier = 200f;            // transition offset from page
        private const int Padding = 0;


        /// <summary>
        /// Holds font to display message in.
        /// </summary>
        private SpriteFont font = null;

        /// <summary>
        /// the color the font should be displayed in.
        /// </summary>
        public Color fontColor;

        /// <summary>
        /// holds The A_Button to draw.
        /// </summary>
        private Texture2D aButton = null;

        /// <summary>
        /// holds The KEyBoard A_Button to draw.
        /// </summary>
        private Texture2D Key_aButton = null;
        
        /// <summary>
        /// The middle offset for the button image to be centered with the text.
        /// </summary>
        private Vector2 aOffset;

        // Internal members..
        /// <summary>
        /// How wide the press message is.
        /// </summary>
        private float pressWidth;

        /// <summary>
        /// holds suffix text.
        /// </summary>
        public string suffix;

        private bool showPrefixMessage = true;
        private int _xOffset = 0;
        public int xOffset { get { return _xOffset; } set { _xOffset = value; } }
        public bool visible = true;

        /// <summary>
        /// Default bottom position of 625 pixels unless a constructor gives another.
        /// </summary>
        private int _yOffset = YOffset;
        public int yOffset { get { return _yOffset; } set { _yOffset = value; } }
        Vector2 position = Vector2.Zero;

        private bool _usePlayer1InputKeyType = false;
        public bool usePlayer1InputKeyType { get { return _usePlayer1InputKeyType; } set { _usePlayer1InputKeyType = value; } }

        InputState inputState = InputState.GetInstance();

        private bool _lockInputDetection = false;
        /// <summary>
        /// Lock Input Detection to first detection event -- keyboard or controller
        /// useful for pages with back button refreshes
        /// </summary>
        public bool lockInputDetection { get { return _lockInputDetection; } set { _lockInputDetection = value; } }
        /// <summary>
        /// Which button image to use; Update recomputes it every frame unless lockInputDetection
        /// keeps the first result.
        /// </summary>
        bool useKBAssets = false;
        bool firstInputDetectionDone = false;

        /// Constructor.        

        public PressA(SpriteFont font, Texture2D aButton, Color color, string suffix,
            int xOffset)
            :
            this(font, aButton, color, suffix, xOffset, YOffset)
        { }
        /// <summary>
        /// The keyboard overload always hides the "press" prefix because it passes
        /// showPrefixMessage false.
        /// </summary>
        public PressA(SpriteFont font, Texture2D aButton, Texture2D keyBoard_aButton, Color color, string suffix,
            int xOffset)
            :
            this(font, aButton, keyBoard_aButton, color, suffix, xOffset, YOffset, false)
        { }
        /// <summary>
        /// Constructor when x offset is to be specified
        /// </summary>
        /// <param name="font"></param>
        /// <param name="aButton"></param>
        /// <param name="color"></param>
        /// <param name="suffix"></param>
        /// <param name="xOffset"></param>
        public PressA(SpriteFont font, Texture2D aButton, Color color, string suffix,
            int xOffset, int yOffset)
            :
            this(font, aButton, color, suffix, xOffset, yOffset, false)
        { }

        /// <summary>
        /// Constructor when x offset and y offset are to be specified
        /// Allows prefix message to toggle visibility -- true turns message visible
        /// </summary>
        /// <param name="font"></param>
        /// <param name="aButton"></param>
        /// <param name="color"></param>
        /// <param name="suffix"></param>
        /// <param name="xOffset"></param>
        /// <param name="yOffset"></param>
        /// <param name="showPrefixMessage"></param>
        public PressA(SpriteFont font, Texture2D aButton, Color color, string suffix,
            int xOffset, int yOffset, bool showPrefixMessage)
            :
            this(font, aButton, null, color, suffix, xOffset, yOffset, showPrefixMessage)
        { }

        public PressA(SpriteFont font, Texture2D aButton, Texture2D keyBoard_aButton, Color color, string suffix,
            int xOffset, int yOffset, bool showPrefixMessage = false)
        {
            // Store params..
            this.font = font;
            this.fontColor = color;
            this.aButton = aButton;
            this.Key_aButton = keyBoard_aButton;
            this.suffix = suffix;
            this.xOffset = xOffset;
            this.yOffset = yOffset;

            // Setup the size, make sure the the view is centered.

            this.aOffset = new Vector2(0f, this.aButton.Height / 2 - this.font.LineSpacing / 2);
            this.showPrefixMessage = showPrefixMessage;

            // Make id beautiful by offsetting to middle.
            this.pressWidth = font.MeasureString(PressMessage).X;

            position = new Vector2( xOffset, 0);
        }

        public void Update(GameTime gameTime)
        {
            // With the lock on, the device is detected on the first Update only, so a later switch
            // between keyboard and pad does not change the image.
            if (lockInputDetection == false || firstInputDetectionDone == false) 
            {
                firstInputDetectionDone = true;
                if ((usePlayer1InputKeyType == false && InputState.IsUsingKeyboard) ||
                    (usePlayer1InputKeyType == true && InputState.Player1IsKeyboard))
                {
                    useKBAssets = true;
                }
                else
                {
                    useKBAssets = false;
                }
            }
        }
        

        public void Draw(SpriteBatch spriteBatch, GameTime gameTime, float transitionOffset, float alpha)
        {
            spriteBatch.Begin();
            DrawInBatch(spriteBatch, gameTime, transitionOffset, alpha);
            spriteBatch.End();
        }
        public void DrawInBatch(SpriteBatch spriteBatch, GameTime gameTime, float transitionOffset, float alpha)
        {
            if (visible == true)
            {
                Color fontTempColor = fontColor;
                // Alpha comes in as 0 to 255 and is cast to a byte directly, not scaled from a 0
                // to 1 range.
                fontTempColor.A = (byte)alpha;
                Color imageTempColor = Color.White;
                imageTempColor.A = (byte)alpha;

                fontTempColor = CommonGraphicRoutines.PreMultiplyAlpha(fontTempColor);
                imageTempColor = CommonGraphicRoutines.PreMultiplyAlpha(imageTempColor);

                position.X = xOffset;
                // transitionOffset of 1 moves the prompt 200 pixels down, sliding it in as the
                // screen transitions.
                position.Y = yOffset + transitionOffset * TransitionMultiplier;

                if (showPrefixMessage == true)
                {
                    // The prefix uses fontColor without the transition alpha, so it does not fade
                    // along with the button and suffix.
                    spriteBatch.DrawString(font, PressMessage, position, fontColor);
                    position.X += pressWidth + Padding;
                }

                if (useKBAssets == true && Key_aButton != null)
                {
                    spriteBatch.Draw(Key_aButton, position, null,
                   imageTempColor, 0.0f, aOffset, 1f, SpriteEffects.None, 0.0f);
                }
                else
                {
                    spriteBatch.Draw(aButton, position, null,
                   imageTempColor, 0.0f, aOffset, 1f, SpriteEffects.None, 0.0f);
                }

                // The suffix always starts after the gamepad button's width, even when the
                // keyboard image is drawn.
                position.X += aButton.Width * AButtonScale + Padding;
                spriteBatch.DrawString(font, suffix, position, fontTempColor);
            }
        }

    }
}
