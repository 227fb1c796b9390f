/*
 * Shows a message box with up to three selectable text options in place of the base class's
 * buttons, and raises one of three events when the player confirms. The constructor stores the
 * option texts and rejects a null array or more than three entries. LoadContent measures the
 * message and computes each option's vertical offset from the text height. It then adds bottom
 * padding, lets the base class lay out the box, and shifts the options by the base's textPosition.
 * HandleInput cycles the selection with wrap-around. Draw paints the options over the base screen
 * with the selected one highlighted. With zero options, all input and drawing go to the base
 * class.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace CircuitGame.OtherScreens
{

    class OptionMessageBoxScreen : MessageBoxScreen
    {
        #region Fields
        private const int SPACING = 60;
        Vector2 option1Position = Vector2.Zero;
        Vector2 option2Position = Vector2.Zero;
        Vector2 option3Position = Vector2.Zero;
        /// <summary>
        /// Stays at -1 until LoadContent sets it to 0 when there is at least one option, so with no
        /// options nothing is highlighted and no event case matches.
        /// </summary>
        private int selectedIndex = -1;
        private string[] optionTextArray;
        private int numberOfOptions;
        /// <summary>
        /// Set in LoadContent from the array length; layout and drawing nest option 3 inside the
        /// option 2 check.
        /// </summary>
        private bool option2Enabled = false;
        private bool option3Enabled = false;

        private static readonly Color SelectedColor = new Color(150, 255, 0);
        private static readonly Color UnselectedColor = new Color(80, 171, 176);

        /// <summary>
        /// Each event is raised with a null EventArgs, just before the screen exits.
        /// </summary>
        public event EventHandler Option1Selected;
        public event EventHandler Option2Selected;
        public event EventHandler Option3Selected;
        #endregion

        public OptionMessageBoxScreen(string message, string[] optionTextArray)
            : base(message)
        {
            this.optionTextArray = optionTextArray;
            // Clears the inherited showButtons flag; the option list handled here is the only way
            // to choose.
            showButtons = false;

            // An empty array is accepted and gives numberOfOptions 0; a null array or one with
            // more than three entries throws a plain Exception.
            if (optionTextArray != null && optionTextArray.Length <= 3)
            {
                this.numberOfOptions = optionTextArray.Length;
            }
            else
            {
                throw new Exception("OptionMessageBoxScreen supports no more than 3 options.  Be sure the 'optionTextArray' has not more than 3 elements.");
            }
        }

        /// <summary>
        /// Measures the message and lays out the option positions.
        /// </summary>
        public override void LoadContent()
        {
            // Marks that option offsets were computed before base.LoadContent and still need
            // textPosition added once the base has set it.
            bool invalidateTwice = false;
            if (numberOfOptions > 0)
            {
                this.selectedIndex = 0;

                // The message is measured here because the option offsets are derived from its
                // height.
                textSize = this.ScreenManager.menuFont30.MeasureString(message);
                invalidateTwice = true;

                if (optionTextArray.Length > 1)
                {
                    option2Enabled = true;
                }
                if (optionTextArray.Length > 2)
                {
                    option3Enabled = true;
                }

                Vector2 pos = Vector2.Zero;
                // Options sit 51 apart, starting 51 above the bottom of the measured text. For
                // example, with textSize.Y 120 the offsets are 69, 120 and 171.
                pos.Y = textSize.Y - 51 ;
                option1Position = pos;

                pos.Y +=  51;

                if (option2Enabled)
                {
                    option2Position = pos;
                    
                    pos.Y +=  51;
                    if (option3Enabled)
                    {
                        option3Position = pos;
                    }
                }
                
            }
            // Adds 38 per option to the inherited bottom padding before the base class loads. For
            // example, three options add 114 and zero options add nothing.
            vPadBottom += numberOfOptions * 38;

            base.LoadContent();
            
            // Turns the relative offsets into screen positions, aligned left with the message. For
            // example, textPosition (200, 300) moves option 1 from offset 69 to (200, 369).
            if (invalidateTwice)
            {

                option1Position.X = textPosition.X;
                option1Position.Y += textPosition.Y ;


                if (option2Enabled)
                {
                    option2Position.X = textPosition.X;
                    option2Position.Y += textPosition.Y;

                    if (option3Enabled)
                    {
                        option3Position.X = textPosition.X;
                        option3Position.Y += textPosition.Y;
                    }
                }
            }

        }

        public override void HandleInput(InputState input)
        {
            if (numberOfOptions > 0)
            {
                PlayerIndex playerIndex;

                // Down moves forward and wraps. With three options, index 2 goes to 0.
                if (input.PlayerInputDown(true, null))
                {
                    this.selectedIndex++;
                    if (this.selectedIndex >= this.numberOfOptions)
                    {
                        this.selectedIndex = 0;
                    }
                }
                else if (input.PlayerInputUp(true, null))
                {
                    // Up moves back and wraps from 0 to numberOfOptions - 1.
                    this.selectedIndex--;
                    if (this.selectedIndex < 0)
                    {
                        this.selectedIndex = this.numberOfOptions - 1;
                    }
                }
                else if (input.PlayerInputConfirm(true, null, out playerIndex))
                {
                    // Only the handler for the highlighted option is raised. If nobody subscribed,
                    // nothing is raised, but the screen still exits.
                    switch (this.selectedIndex)
                    {
                        case 0:
                            if (Option1Selected != null)
                            {
                                Option1Selected(this, null);
                            }
                            break;

                        case 1:
                            if (Option2Selected != null)
                            {
                                Option2Selected(this, null);
                            }
                            break;

                        case 2:
                            if (Option3Selected != null)
                            {
                                Option3Selected(this, null);
                            }
                            break;
                    }

                    this.ExitScreen();
                }
                else
                {
                    // The base class sees input only on frames with no up, down or confirm press.
                    base.HandleInput(input);
                }
            }
            else
            {
                base.HandleInput(input);
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // The base is drawn first so the options appear on top of the box.
            base.Draw(gameTime);
            if (numberOfOptions > 0)
            {
                // Runs in its own Begin/End pair with default batch settings after the base has
                // finished drawing.
                this.ScreenManager.SpriteBatch.Begin();
                this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.menuFont30, optionTextArray[0], option1Position, (this.selectedIndex == 0) ? SelectedColor : UnselectedColor, 0, Vector2.Zero, SCALE_BUTTON_TEXT, SpriteEffects.None, 0);
                if (option2Enabled)
                {
                    this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.menuFont30, optionTextArray[1], option2Position, (this.selectedIndex == 1) ? SelectedColor : UnselectedColor, 0, Vector2.Zero, SCALE_BUTTON_TEXT, SpriteEffects.None, 0);
                    if (option3Enabled)
                    {
                        this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.menuFont30, optionTextArray[2], option3Position, (this.selectedIndex == 2) ? SelectedColor : UnselectedColor, 0, Vector2.Zero, SCALE_BUTTON_TEXT, SpriteEffects.None, 0);
                    }
                }

                this.ScreenManager.SpriteBatch.End();
            }
        }
    }
}
