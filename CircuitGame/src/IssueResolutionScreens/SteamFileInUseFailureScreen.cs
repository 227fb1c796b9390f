/*
 * Shows a full-screen notice when the user data file is locked, for example while Steam Cloud
 * syncs it, and lets the player choose among three ways to respond. LoadContent must run before
 * Draw, because it fetches the ScreenManager singleton and turns the fixed pixel layout into the
 * position fields, which stay at the origin until then. HandleInput moves highlightedOption around
 * a wrapping list of three entries and acts on Escape and Enter. Draw shows the left-hand list and
 * a right-hand detail pane for the highlighted entry, but only while
 * GlobalSettings.inSteamCloudConflictState is true. Both the retry path and
 * EnterCompleteFailureState clear that flag, which blanks the screen's content.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace CircuitGame.IssueResolutionScreens
{
    public class SteamFileInUseFailureScreen : GameScreen
    {
        /// <summary>
        /// Drawn at full font size and centred horizontally. LoadContent measures this exact
        /// string, so if the text changes, the centring follows it.
        /// </summary>
        private const string MSG_HEADER = "Unable to Start - User Data File in Use!";

        private const string MSG_CAUSE_TITLE = "Cause";
        /// <summary>
        /// The CRLF pairs make DrawString draw several lines from one call. The block is drawn at
        /// 0.65 scale starting at y 200, so longer text pushes down toward the resolution list at y
        /// 380.
        /// </summary>
        private const string MSG_CAUSE_ITEM1 =
            "Your user data appears to be in use.\r\n" +
            "\r\n" +
            "Under normal circumstatnces, this is caused when the game is trying to start at\r\n" +
            "the same time that Steam Cloud is synchronizing the data with the server.\r\n" +
            "\r\n" +
            "We make several attempts to access the file before showing this message.";

        private const string MSG_MEANS_TITLE = "What This Means";
        private const string MSG_MEANS_ITEM1 =
            "Under normal circumstatnces, this is caused when the game is trying to start at\r\n" +
            "the same time that Steam Cloud is synchronizing the data with the server.\r\n" +
            "\r\n" +
            "We make several attempts to access the file before showing this message.";

        private const string MSG_RES_TITLE = "Resolution Options";
        /// <summary>
        /// The order of these three entries is the index scheme for highlightedOption (0, 1, 2).
        /// The confirm switch in HandleInput and the detail switch in Draw both depend on it, so
        /// reordering means changing both switches.
        /// </summary>
        private const string MSG_RES_ITEM1 = "Exit game and restart after Steam finishes syncing (recommended option)";
        private const string MSG_RES_ITEM2 = "Try again...";
        private const string MSG_RES_ITEM3 = "Show me more information...";

        /// <summary>
        /// Detail text for index 0, shown in the right pane only while that entry is highlighted.
        /// </summary>
        private const string MSG_RES_OPTION1_TITLE = "Exit Game and Try Again";
        private const string MSG_RES_OPTION1_DESC1 =
            "This option will close the game\r\n" +
            "Wait for 1 minute before trying to run the game again";
        private const string MSG_RES_OPTION1_INST_TITLE = "Additional Options (try one at a time)";
        private const string MSG_RES_OPTION1_INST1 = "1) Restart the Steam Client";
        private const string MSG_RES_OPTION1_INST2 = "2) Reboot your computer";
        private const string MSG_RES_OPTION1_INST3 = "3) Contact us for additional assistance";
        private const string MSG_RES_OPTION1_ADDL = "Consult Steam's Cloud documentation if you need additional assistantance, or to disable Cloud";

        /// <summary>
        /// Detail text for index 1. Confirming this entry clears the conflict flag and closes the
        /// screen.
        /// </summary>
        private const string MSG_RES_OPTION2_TITLE = "Try Again";
        private const string MSG_RES_OPTION2_DESC1 =
            "We'll try to access the data again\r\n" +
            "If the game starts normally, then we were successful";
        private const string MSG_RES_OPTION2_DESC2 = "(the game may go \"black\" during this attempt)";
        private const string MSG_RES_OPTION2_INST_TITLE = "Still Getting this Screen?";
        private const string MSG_RES_OPTION2_INST1 =
            "If you haven't already, try the options under \"Exit game...\"\r\n" +
            "If you are STILL getting this screen, please send us an email so we can make sure\r\n     you don't lose your data!";

        /// <summary>
        /// Detail text for index 2. HandleInput has no confirm case for this index, and Draw hides
        /// the ENTER hint while it is highlighted.
        /// </summary>
        private const string MSG_RES_OPTION3_TITLE = "I Need Help...";
        private const string MSG_RES_OPTION3_DESC1 = "Additional information about this issue.";

        private const string MSG_RES_OPTION3_DESC2 = "Issue Detail";
        /// <summary>
        /// The longest block, drawn at 0.65 scale from y 280. The "Support" heading sits at a fixed
        /// y 580 below it, so adding lines here can make the two overlap.
        /// </summary>
        private const string MSG_RES_OPTION3_DESC3 =
            "Your progress, scores, settings, etc all reside in a file on your computer known generally\r\n" +
            "as \"User Data\".  Without this file, the game will not remember anything you've\r\n" +
            "done previously.\r\n" +
            "\r\n" +
            "An external application is accessing that file (reading from, or writing to, it), and we are\r\n" +
            "unable to access it until that process has completed.  Generally it's the Steam Client\r\n" +
            "synchronizing the file with Cloud that triggers this screen, although it's possible that\r\n" +
            "another program, or even Windows, may be using it.\r\n" +
            "\r\n" +
            "We don't allow you to pass this screen while that file is in use as that GUARENTEES a\r\n" +
            "complete loss of your progress, and you would need to start again from the beginning!";

        private const string MSG_RES_OPTION3_DESC4 = "Support";
        private const string MSG_RES_OPTION3_DESC5 =
            "If you believe this message to be in error, or need additional assiatance, please send us\r\n" +
            "an email: support@studio.example";

        /// <summary>
        /// Drawn at 0.45 scale just under the "Resolution Options" heading.
        /// </summary>
        private const string MSG_HINT_RES = "(scroll through options to see detailed information on each)";
        private const string MSG_HINT_EXIT = "Press ESCAPE to Exit the Game w/o Making any Changes";
        /// <summary>
        /// Draw shows this hint only when index 0 or 1 is highlighted.
        /// </summary>
        private const string MSG_HINT_CONFIRM = "Press ENTER to Choose the Highlighted Option";

        /// <summary>
        /// Used both for the highlighted list entry and for every right-pane title, so the title
        /// colour matches the selected entry.
        /// </summary>
        readonly Color SelectedColor = new Color(150, 255, 0);
        readonly Color UnselectedColor = new Color(80, 171, 176);

        /// <summary>
        /// Always kept within 0 to 2 by wrap-around in HandleInput. It starts at 0, so the exit
        /// entry is highlighted when the screen first appears.
        /// </summary>
        int highlightedOption = 0;

        private String _failureMessage = String.Empty;
        public String failureMessage
        {
            get { return _failureMessage; }
            set 
            { 
                _failureMessage = value;
                if (!String.IsNullOrEmpty(value))
                {
                    Vector2 size = ScreenManager.menuFont24.MeasureString(value);
                }
            }
        }

        /// <summary>
        /// All positions start at Vector2.Zero and get real values only in LoadContent. Drawing
        /// before that would stack every string at the top-left corner.
        /// </summary>
        Vector2 titlePosition = Vector2.Zero;

        Vector2 causeTitlePosition = Vector2.Zero;
        Vector2 causeItemPosition1 = Vector2.Zero;

        Vector2 meansTitlePosition = Vector2.Zero;
        Vector2 meansItemPosition1 = Vector2.Zero;

        Vector2 resTitlePosition = Vector2.Zero;
        Vector2 resItemPosition1 = Vector2.Zero;
        Vector2 resItemPosition2 = Vector2.Zero;
        Vector2 resItemPosition3 = Vector2.Zero;

        /// <summary>
        /// The three right-pane groups reuse the same coordinates (titles at y 150, first
        /// descriptions at y 200). This works because Draw renders only one option's detail at a
        /// time.
        /// </summary>
        Vector2 resOption1TitlePosition = Vector2.Zero;
        Vector2 resOption1DescPosition1 = Vector2.Zero;
        Vector2 resOption1AddlPosition = Vector2.Zero;

        Vector2 resOption1InstTitlePosition = Vector2.Zero;
        Vector2 resOption1InstPosition1 = Vector2.Zero;
        Vector2 resOption1InstPosition2 = Vector2.Zero;
        Vector2 resOption1InstPosition3 = Vector2.Zero;

        Vector2 resOption2TitlePosition = Vector2.Zero;
        Vector2 resOption2DescPosition1 = Vector2.Zero;
        Vector2 resOption2DescPosition2 = Vector2.Zero;
        
        Vector2 resOption2InstTitlePosition = Vector2.Zero;
        Vector2 resOption2InstPosition1 = Vector2.Zero;

        Vector2 resOption3TitlePosition = Vector2.Zero;
        Vector2 resOption3DescPosition1 = Vector2.Zero;
        Vector2 resOption3DescPosition2 = Vector2.Zero;
        Vector2 resOption3DescPosition3 = Vector2.Zero;
        Vector2 resOption3DescPosition4 = Vector2.Zero;
        Vector2 resOption3DescPosition5 = Vector2.Zero;

        Vector2 resHintPosition = Vector2.Zero;
        Vector2 exitHintPosition = Vector2.Zero;
        Vector2 confirmHintPosition = Vector2.Zero;

        /// <summary>
        /// Does no layout work. Everything that needs the graphics device or fonts waits for
        /// LoadContent.
        /// </summary>
        public SteamFileInUseFailureScreen()
            : base()
        {
        }

        public override void LoadContent()
        {
            // Assigned first because every line below reads the viewport and menuFont24 through
            // it.
            ScreenManager = global::CircuitGame.ScreenManager.GetInstance();

            // Left margin of 40 px; the right pane starts 620 px further, at x 660. Its indented
            // instruction lines sit 20 px further still, at x 680.
            int pushOver = 40;
            int pushRightPane = pushOver + 620;
            // Centres the header: half the viewport width minus half the measured text width.
            // Example: a 1280 px viewport and a 600 px wide header give 640 - 300 = 340.
            titlePosition = new Vector2((ScreenManager.GraphicsDevice.Viewport.Width / 2) - ScreenManager.menuFont24.MeasureString(MSG_HEADER).X / 2, 50);

            // The hints use absolute y values, unlike the header's x, which follows the viewport
            // width.
            exitHintPosition = new Vector2(pushOver, 650);
            confirmHintPosition = new Vector2(pushOver, 680);

            causeTitlePosition = new Vector2(pushOver, 150);
            causeItemPosition1 = new Vector2(pushOver, 200);

            meansTitlePosition = new Vector2(pushOver, 300);
            meansItemPosition1 = new Vector2(pushOver, 350);

            resTitlePosition = new Vector2(pushOver, 380);
            resHintPosition = new Vector2(pushOver, 425);
            // The list entries are spaced 30 px apart, starting 25 px below the hint line.
            resItemPosition1 = new Vector2(pushOver, 450);
            resItemPosition2 = new Vector2(pushOver, 480);
            resItemPosition3 = new Vector2(pushOver, 510);

            resOption1TitlePosition = new Vector2(pushRightPane, 150);
            resOption1DescPosition1 = new Vector2(pushRightPane, 200);

            resOption1InstTitlePosition = new Vector2(pushRightPane, 300);
            resOption1InstPosition1 = new Vector2(pushRightPane + 20, 330);
            resOption1InstPosition2 = new Vector2(pushRightPane + 20, 360);
            resOption1InstPosition3 = new Vector2(pushRightPane + 20, 390);
            resOption1AddlPosition = new Vector2(pushRightPane, 500);

            resOption2TitlePosition = new Vector2(pushRightPane, 150);
            resOption2DescPosition1 = new Vector2(pushRightPane, 200);
            resOption2DescPosition2 = new Vector2(pushRightPane, 260);

            resOption2InstTitlePosition = new Vector2(pushRightPane, 300);
            resOption2InstPosition1 = new Vector2(pushRightPane + 20, 330);

            resOption3TitlePosition = new Vector2(pushRightPane, 150);
            resOption3DescPosition1 = new Vector2(pushRightPane, 200);
            resOption3DescPosition2 = new Vector2(pushRightPane, 250);
            resOption3DescPosition3 = new Vector2(pushRightPane + 20, 280);

            resOption3DescPosition4 = new Vector2(pushRightPane, 580);
            resOption3DescPosition5 = new Vector2(pushRightPane + 20, 610);

            // Called after the layout is set up, so any base setup sees this screen already fully
            // positioned.
            base.LoadContent();
        }

        public override void HandleInput(InputState input)
        {
            // Required by the out parameters of the cancel and confirm checks; its value is never
            // read here.
            PlayerIndex player;
            // The else-if chain handles at most one action per call, checked in order: up, down,
            // cancel, confirm.
            if (input.PlayerInputUp(true, null))
            {
                // Wraps upward. Example: at 0, the decrement gives -1, which is reset to 2.
                highlightedOption--;
                if (highlightedOption < 0)
                    highlightedOption = 2;
            }
            else if (input.PlayerInputDown(true, null))
            {
                // Wraps downward. Example: at 2, the increment gives 3, which is reset to 0.
                highlightedOption++;
                if (highlightedOption >= 3)
                    highlightedOption = 0;
            }
            else if (input.PlayerInputCancel(true, null, out player))
            {
                // Escape quits without touching the attempt counter or the conflict flags.
                ScreenManager.Game.Exit();
            }
            else if (input.PlayerInputConfirm(true, null, out player))
            {
                // Index 2 matches no case, so it falls through to base.HandleInput like a
                // navigation key.
                switch (highlightedOption)
                {
                    case 0:
                        ScreenManager.Game.Exit();
                        // Returning here skips base.HandleInput once the exit has been requested.
                        return;

                    case 1:
                        // Resets the shared attempt counter to 0 and clears the conflict flag
                        // before closing the screen. From then on, Draw stops rendering content,
                        // whatever happens during the ExitScreen transition.
                        StoredData.SteamStoredData.fileAttemptCount = 0;
                        GlobalSettings.inSteamCloudConflictState = false;
                        ExitScreen();
                        return;
                }
            }
            // Reached after up, down or cancel, after confirm on index 2, or when no input
            // matched.
            base.HandleInput(input);
        }

        public override void Draw(GameTime gameTime)
        {
            // Begin and End enclose every draw call, and End runs whether or not the conflict
            // branch is taken.
            this.ScreenManager.SpriteBatch.Begin();

            // When the flag is false, only an empty Begin/End pair runs. That happens after the
            // retry option or after EnterCompleteFailureState.
            if (GlobalSettings.inSteamCloudConflictState)
            {
                this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.menuFont24, MSG_HEADER, titlePosition, Color.White); 
                
                // This overload takes rotation 0, origin zero and a uniform scale of 0.65,
                // shrinking text drawn with the one 24-point font.
                this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.menuFont24, MSG_HINT_EXIT, exitHintPosition, Color.Gray, 0, Vector2.Zero, 0.65f, SpriteEffects.None, 0);
                // The confirm hint is hidden at index 2 because Enter does nothing there.
                if (highlightedOption < 2)
                {
                    this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.menuFont24, MSG_HINT_CONFIRM, confirmHintPosition, Color.Gray, 0, Vector2.Zero, 0.65f, SpriteEffects.None, 0);
                }

                this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.menuFont24, MSG_CAUSE_TITLE, causeTitlePosition, Color.LightGray);
                this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.menuFont24, MSG_CAUSE_ITEM1, causeItemPosition1, Color.Gray, 0, Vector2.Zero, 0.65f, SpriteEffects.None, 0);
                
                this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.menuFont24, MSG_RES_TITLE, resTitlePosition, Color.LightGray);
                this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.menuFont24, MSG_HINT_RES, resHintPosition, Color.Gray, 0, Vector2.Zero, 0.45f, SpriteEffects.None, 0);
                

                // Each entry compares its own index with highlightedOption, so exactly one of the
                // three is drawn in SelectedColor.
                this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.menuFont24, MSG_RES_ITEM1, resItemPosition1, (highlightedOption == 0) ? SelectedColor : UnselectedColor, 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
                this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.menuFont24, MSG_RES_ITEM2, resItemPosition2, (highlightedOption == 1) ? SelectedColor : UnselectedColor, 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
                this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.menuFont24, MSG_RES_ITEM3, resItemPosition3, (highlightedOption == 2) ? SelectedColor : UnselectedColor, 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);

                // Only one case runs per frame, which is why the three option groups can share
                // positions.
                switch (highlightedOption)
                {
                    case 0:
                        this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.menuFont24, MSG_RES_OPTION1_TITLE, resOption1TitlePosition, SelectedColor);
                        this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.menuFont24, MSG_RES_OPTION1_DESC1, resOption1DescPosition1, Color.Gray, 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);

                        this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.menuFont24, MSG_RES_OPTION1_INST_TITLE, resOption1InstTitlePosition, Color.LightGray, 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
                        this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.menuFont24, MSG_RES_OPTION1_INST1, resOption1InstPosition1, Color.Gray, 0, Vector2.Zero, 0.65f, SpriteEffects.None, 0);
                        this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.menuFont24, MSG_RES_OPTION1_INST2, resOption1InstPosition2, Color.Gray, 0, Vector2.Zero, 0.65f, SpriteEffects.None, 0);
                        this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.menuFont24, MSG_RES_OPTION1_INST3, resOption1InstPosition3, Color.Gray, 0, Vector2.Zero, 0.65f, SpriteEffects.None, 0);

                        // Drawn at half scale at y 500, below the numbered instruction lines (y
                        // 330 to 390).
                        this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.menuFont24, MSG_RES_OPTION1_ADDL, resOption1AddlPosition, Color.Gray, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
                        break;

                    case 1:
                        this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.menuFont24, MSG_RES_OPTION2_TITLE, resOption2TitlePosition, SelectedColor);
                        this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.menuFont24, MSG_RES_OPTION2_DESC1, resOption2DescPosition1, Color.Gray, 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
                        this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.menuFont24, MSG_RES_OPTION2_DESC2, resOption2DescPosition2, Color.Gray, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);


                        this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.menuFont24, MSG_RES_OPTION2_INST_TITLE, resOption2InstTitlePosition, Color.LightGray, 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
                        this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.menuFont24, MSG_RES_OPTION2_INST1, resOption2InstPosition1, Color.Gray, 0, Vector2.Zero, 0.65f, SpriteEffects.None, 0);
                        break;

                    case 2:
                        // The title and first description keep the same positions as the other
                        // options. The issue detail and support blocks then extend further down
                        // the right pane.
                        this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.menuFont24, MSG_RES_OPTION3_TITLE, resOption3TitlePosition, SelectedColor);
                        this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.menuFont24, MSG_RES_OPTION3_DESC1, resOption3DescPosition1, Color.Gray, 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);

                        this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.menuFont24, MSG_RES_OPTION3_DESC2, resOption3DescPosition2, Color.LightGray, 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
                        this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.menuFont24, MSG_RES_OPTION3_DESC3, resOption3DescPosition3, Color.Gray, 0, Vector2.Zero, 0.65f, SpriteEffects.None, 0);

                        this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.menuFont24, MSG_RES_OPTION3_DESC4, resOption3DescPosition4, Color.LightGray, 0, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
                        this.ScreenManager.SpriteBatch.DrawString(this.ScreenManager.menuFont24, MSG_RES_OPTION3_DESC5, resOption3DescPosition5, Color.Gray, 0, Vector2.Zero, 0.65f, SpriteEffects.None, 0);
                        break;
                }
            }

            // Must pair with the Begin above before base.Draw runs.
            this.ScreenManager.SpriteBatch.End();

            // Called after End, so any drawing the base class does runs outside this screen's
            // sprite batch.
            base.Draw(gameTime);
        }

        /// <summary>
        /// Sets the failed flag and clears the conflict flag. Draw then renders nothing from this
        /// screen, while HandleInput keeps responding, since it checks neither flag.
        /// </summary>
        public void EnterCompleteFailureState()
        {
            GlobalSettings.inSteamCloudFailedState = true;
            GlobalSettings.inSteamCloudConflictState = false;
        }
    }
}
