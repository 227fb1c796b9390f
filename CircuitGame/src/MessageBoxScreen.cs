/*
 * A popup dialog that shows a message over a darkened backdrop with an A-button prompt and an
 * optional B-button prompt, raising Accepted or Cancelled and then exiting. The constructors only
 * store the text and flags. LoadContent measures the message and button labels, then sizes,
 * centers and caches every rectangle and position. Draw only reads those cached values. Changing
 * the message, labels, padding or includeCancel after LoadContent has no effect on layout until
 * LoadContent runs again.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;

namespace CircuitGame
{
    class MessageBoxScreen : GameScreen
    {       
        /// <summary>
        /// Scales for the button icons, their labels and the message text. The same factors are
        /// used when measuring in LoadContent and when drawing, so both stay consistent if one is
        /// changed.
        /// </summary>
        const float SCALE_BUTTON = 0.85f;
        protected const float SCALE_BUTTON_TEXT = 0.85f;
        const float SCALE_TEXT_MESSAGE = 0.75f;
        /// <summary>
        /// Default labels used by the shorter constructors and by the backing fields below.
        /// </summary>
        private const string DEFAULTMSG_BUTTONA = "continue";
        private const string DEFAULTMSG_BUTTONB = "back";
        #region Properties / Fields

        public string message;
        Texture2D backgroundTexture;
        Texture2D buttonBarTexture;
        Texture2D A_Button, B_Button;
        bool includeCancel;
        private string _buttonAText = DEFAULTMSG_BUTTONA;
        private string _buttonBText = DEFAULTMSG_BUTTONB;
        /// <summary>
        /// Layout padding in pixels: hPad is added on both sides of the message width, and vPadTop
        /// sits above the text. vPadBottom plus a further fixed 75 is added below the text when
        /// computing height.
        /// </summary>
        private int _hPad = 100;
        private int _vPadTop = 75;
        private int _vPadBottom = 75;
        private bool _showButtons = true;
        /// <summary>
        /// Base text tint; its alpha is replaced with TransitionAlpha every Draw call.
        /// </summary>
        private static readonly Color TextColorBase = new Color(97, 207, 203);
        /// <summary>
        /// Passed as the controlling player to PlayerInputConfirm and PlayerInputCancel in
        /// HandleInput; both are null unless set.
        /// </summary>
        private PlayerIndex? _controllingPlayerConfirm = null;
        private PlayerIndex? _controllingPlayerCancel = null;

        // Rectangles 
        protected Rectangle backgroundRectangle = Rectangle.Empty;
        protected Rectangle buttonBarRectangle = Rectangle.Empty;
        // Vectors
        protected Vector2 
            textPosition = Vector2.Zero,
            buttonPosA = Vector2.Zero,
            buttonPosB = Vector2.Zero,
            buttonTextPosA = Vector2.Zero,
            buttonTextPosB = Vector2.Zero,
            buttonTextOriginA = Vector2.Zero,
            buttonTextOriginB = Vector2.Zero,
            textSize = Vector2.Zero;
        #endregion 

        #region Backing store

        public string buttonAText
        {
            get { return _buttonAText; }
            set { _buttonAText = value; }
        }

        public string buttonBText
        {
            get { return _buttonBText; }
            set { _buttonBText = value; }
        }

        protected int hPad
        {
            get { return _hPad; }
            set { _hPad = value; }
        }

        public int vPadTop
        {
            get { return _vPadTop; }
            set { _vPadTop = value; }
        }

        public int vPadBottom 
        {
            get { return _vPadBottom; }
            set { _vPadBottom= value; }
        }

        public bool showButtons
        {
            get { return _showButtons; }
            set { _showButtons = value; }
        }

        public PlayerIndex? controllingPlayerConfirm
        {
            get { return _controllingPlayerConfirm; }
            set { _controllingPlayerConfirm = value; }
        }

        public PlayerIndex? controllingPlayerCancel
        {
            get { return _controllingPlayerCancel; }
            set { _controllingPlayerCancel = value; }
        }

        #endregion 

        #region Events

        public event EventHandler<PlayerIndexEventArgs> Accepted;
        public event EventHandler<PlayerIndexEventArgs> Cancelled;

        #endregion

        /// <summary>
        /// Returns the same two asset paths that LoadContent fetches through BackgroundAssetLoader,
        /// so this list and LoadContent must be kept in sync.
        /// </summary>
        public static List<string> GetAssetNameList()
        {
            return new List<string>(new string[] {
                // background asset
                "Menus/dialogs/background_dialog",

                // Button bar asset
                "Menus/dialogs/dialog_box_button_bar"});


        }
        /// <summary>
        /// Shows both buttons with the default labels.
        /// </summary>
        public MessageBoxScreen(string message)
            : this(message, true)
        { }

        public MessageBoxScreen(string message, bool includeCancel)
            : this(message, includeCancel, DEFAULTMSG_BUTTONA, DEFAULTMSG_BUTTONB)
        { }
        public MessageBoxScreen(string message, bool includeCancel, string buttonAText, string buttonBText)
        {
            this.message = message;
            this.includeCancel = includeCancel;
            this.buttonAText = buttonAText;
            this.buttonBText = buttonBText;

            // Marked as a popup with 0.2-second fade-in and fade-out transitions.
            IsPopup = true;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);
        }
        /// <summary>
        /// Affects layout only if called before LoadContent. Called afterwards, Draw shows or hides
        /// the B prompt, but the A prompt keeps the position computed for the old setting.
        /// </summary>
        public void SetIncludeCancel(bool includeCancel)
        {
            this.includeCancel = includeCancel;
        }

        #region Initialize
        public override void Initialize()
        {
            base.Initialize();
        }

        public override void LoadContent()
        {
            backgroundTexture = BackgroundAssetLoader.GetTexture("Menus/dialogs/background_dialog");

            buttonBarTexture = BackgroundAssetLoader.GetTexture("Menus/dialogs/dialog_box_button_bar");

            A_Button = ScreenManager.A_Button;
            B_Button = ScreenManager.B_Button;

            // The minimum box width fits each shown button: scaled icon width plus scaled label
            // width plus 100. For example, a 40-pixel icon (34 after scaling) and an 80-pixel
            // label (68) give 202 for A alone.
            int buttonWidth = 0;
            buttonWidth += (int)((float)A_Button.Width * SCALE_BUTTON);
            buttonWidth += (int)(ScreenManager.nuMilitia16Font.MeasureString(buttonAText) * SCALE_BUTTON_TEXT).X;
            buttonWidth += 100;
            if (includeCancel)
            {
                buttonWidth += (int)((float)B_Button.Width * SCALE_BUTTON);
                buttonWidth += (int)(ScreenManager.nuMilitia16Font.MeasureString(buttonBText) * SCALE_BUTTON_TEXT).X;
                buttonWidth += 100;
            }


            // Measured with menuFont30, the same font Draw uses for the message, so a font change
            // must be made in both places.
            textSize = ScreenManager.menuFont30.MeasureString(message) * SCALE_TEXT_MESSAGE;

            // The width is the larger of the padded text width and the button width. For example,
            // 300-pixel-wide text gives 300 + 2×100 = 500, which beats 202. The height for
            // 30-pixel text is 30 + 75 + 75 + 75 = 255.
            int width = (int)textSize.X + hPad * 2;
            int height = (int)textSize.Y + vPadTop + vPadBottom + 75;
            if (width < buttonWidth)
            {
                width = buttonWidth;
            }

            // Center the message box on the screen.
            int left = ScreenManager.GraphicsDevice.Viewport.Width / 2 - width / 2;
            int top = ScreenManager.GraphicsDevice.Viewport.Height / 2 - height / 2;

            backgroundRectangle = new Rectangle(left, top, width, height);

            // The factors by which the background texture is stretched to fill the box, used to
            // convert texture-pixel offsets into screen pixels.
            float scale_X = (float)width / (float)backgroundTexture.Width;
            float scale_Y = (float)height / (float)backgroundTexture.Height;


            // These insets are given in background-texture pixels and are scaled by the same
            // stretch as the background.
            const int BUTTON_INSET_X = 24;
            const int BUTTON_INSET_Y = 43;
            int buttonInsetX = (int)(BUTTON_INSET_X * scale_X);
            int buttonInsetY = (int)(BUTTON_INSET_Y * scale_Y);
            int buttonBarWidth = width - buttonInsetX * 2;
            int buttonBarLeft = left + buttonInsetX;
            // The bar keeps the button-bar texture's own height rather than being scaled. Its
            // bottom sits buttonInsetY above the bottom of the box.
            int buttonBarTop = top + height - buttonBarTexture.Height - buttonInsetY;
            buttonBarRectangle = new Rectangle(buttonBarLeft, buttonBarTop, buttonBarWidth, buttonBarTexture.Height);

            textPosition = Vector2.Zero;
            textPosition.X = backgroundRectangle.X + hPad;
            textPosition.Y = backgroundRectangle.Y + vPadTop;

            buttonPosB = Vector2.Zero;
            buttonPosB.X = left + 40f * scale_X;
            // The icon's top is raised above the bar's top by a fifth of its scaled height.
            buttonPosB.Y = buttonBarTop - B_Button.Height * SCALE_BUTTON / 5f;

            buttonTextPosB = buttonPosB;
            buttonTextPosB.X += B_Button.Width * SCALE_BUTTON;
            // Label Y is the bar's vertical middle minus 2. Together with the origin Y of half the
            // label height, this vertically centers the label on the bar.
            buttonTextPosB.Y = buttonBarTop + buttonBarTexture.Height / 2-2;

            if (includeCancel)
            {
                buttonPosA = Vector2.Zero;
                // With a cancel button, A is placed toward the right edge. Its X is the box's
                // right edge minus the scaled 40-pixel margin, minus twice the scaled label width,
                // minus 2.
                buttonPosA.X = left + width - 40f * scale_X - (ScreenManager.nuMilitia16Font.MeasureString(buttonAText) * SCALE_BUTTON_TEXT).X * 2 - 2f;
                buttonPosA.Y = buttonPosB.Y;
            }
            else
            {
                // Without a cancel button, A takes the left slot that B would otherwise use.
                buttonPosA = Vector2.Zero;
                buttonPosA.X = left + 40f * scale_X;
                buttonPosA.Y = buttonBarTop - B_Button.Height * SCALE_BUTTON / 5f;
            }
            buttonTextPosA = buttonPosA;
            buttonTextPosA.X += A_Button.Width * SCALE_BUTTON;
            buttonTextPosA.Y = buttonTextPosB.Y;

            buttonTextOriginA = (ScreenManager.nuMilitia16Font.MeasureString(buttonAText) * SCALE_BUTTON_TEXT) / 2;
            // The origin X is zeroed so labels stay left-aligned just after their icon, while only
            // the Y origin centers them vertically.
            buttonTextOriginA.X = 0;
            buttonTextOriginB = (ScreenManager.nuMilitia16Font.MeasureString(buttonBText) * SCALE_BUTTON_TEXT) / 2;
            buttonTextOriginB.X = 0;
        }

        #endregion
        /// <summary>
        /// Responds to user input,accepting or cancelling the message box.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Confirm is tested before cancel, so a frame with both inputs raises only Accepted.
            // Cancel input is checked whether or not the B prompt is shown.
            PlayerIndex playerIndex;
            if (input.PlayerInputConfirm(true, controllingPlayerConfirm, out playerIndex))
            {
                if (Accepted != null)
                {
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));
                }

                // The screen exits whether or not any handler is subscribed, and after handlers
                // have run.
                ExitScreen();
            }
            else if (input.PlayerInputCancel(true, controllingPlayerCancel, out playerIndex))
            {
                if (Cancelled != null)
                {
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));
                }

                ExitScreen();
            }
        }

        #region Draw
        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            // This is the message font, despite the variable name; button labels are drawn with
            // nuMilitia16Font.
            SpriteFont buttonFont = ScreenManager.menuFont30;

            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2 / 3);


            // Pre-Multiply transition alpha into our text color for the fade in/out.
            Color foreColor = TextColorBase;
            // The alpha is set from TransitionAlpha and then premultiplied, giving a fade in and
            // out under the default Begin blend state.
            foreColor.A = TransitionAlpha;
            foreColor = CommonGraphicRoutines.PreMultiplyAlpha(foreColor);

            // The white tint leaves texture colors unchanged apart from the transition fade.
            Color backColor = Color.White;
            backColor.A = TransitionAlpha;
            backColor = CommonGraphicRoutines.PreMultiplyAlpha(backColor);

            spriteBatch.Begin();

            //background
            spriteBatch.Draw(backgroundTexture, backgroundRectangle, backColor);

            // Draw the message box text.
            spriteBatch.DrawString(buttonFont, message, textPosition, foreColor, 0,
                                   Vector2.Zero, SCALE_TEXT_MESSAGE, SpriteEffects.None, 0);

            // With showButtons false, the bar and both prompts are hidden, but HandleInput still
            // responds to confirm and cancel.
            if (showButtons == true)
            {
                //Button Bar
                spriteBatch.Draw(buttonBarTexture, buttonBarRectangle, backColor);

                //Button A
                spriteBatch.Draw(
                    A_Button, 
                    buttonPosA, 
                    null, 
                    backColor, 
                    0, 
                    Vector2.Zero, 
                    SCALE_BUTTON, 
                    SpriteEffects.None, 
                    0);
                spriteBatch.DrawString(
                    ScreenManager.nuMilitia16Font, 
                    buttonAText, 
                    buttonTextPosA, 
                    foreColor, 
                    0,
                    buttonTextOriginA, 
                    SCALE_BUTTON_TEXT, 
                    SpriteEffects.None, 
                    0);

                // Button B
                if (includeCancel == true)
                {
                    // The B prompt is drawn at the left slot computed in LoadContent.
                    spriteBatch.Draw(
                        B_Button, 
                        buttonPosB, 
                        null, 
                        backColor, 
                        0, 
                        Vector2.Zero, 
                        SCALE_BUTTON,
                        SpriteEffects.None, 
                        0);
                    spriteBatch.DrawString(
                        ScreenManager.nuMilitia16Font, 
                        buttonBText, 
                        buttonTextPosB, 
                        foreColor, 
                        0,
                        buttonTextOriginB, 
                        SCALE_BUTTON_TEXT, 
                        SpriteEffects.None, 
                        0);
                }
            }
            spriteBatch.End();
        }
        #endregion
    }
}
