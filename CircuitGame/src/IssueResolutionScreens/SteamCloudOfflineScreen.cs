/*
 * Shows a warning screen while GlobalSettings.inSteamCloudConflictState is set. The screen has
 * fixed text on the left, a list of three options below it, and a detail panel on the right for
 * whichever option is highlighted. LoadContent must run before Draw, because it computes every
 * text position once, and until then all of them sit at Vector2.Zero. HandleInput and Draw share
 * only highlightedOption and the GlobalSettings flags. Confirming either closes the game, or
 * clears the conflict flag, sets the disconnected flag, saves and removes this screen.
 * EnterCompleteFailureState lets outside code switch the flags so that Draw shows nothing between
 * Begin and End.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace CircuitGame.IssueResolutionScreens
{
    /// <summary>
    /// A GameScreen, so the ScreenManager drives its LoadContent, HandleInput and Draw overrides.
    /// Each override calls its base version last, except where HandleInput returns early after a
    /// confirmed choice.
    /// </summary>
    public class SteamCloudOfflineScreen : GameScreen
    {
        // Static messages displayed to the player, that need translation
        private const string MSG_HEADER = "Possible Steam Cloud Conflict!";
        /// <summary>
        /// Headings like this one are drawn at full scale in LightGray, while body text is drawn
        /// scaled down in Gray. The embedded \r\n breaks are the only line breaks, since DrawString
        /// follows newlines in the text but does no wrapping of its own.
        /// </summary>
        private const string MSG_CAUSE_TITLE = "Cause";
        /// <summary>
        /// Drawn at 0.65 scale starting at causeItemPosition1 (y 200). The blank line inside comes
        /// from the doubled \r\n, so the block is taller than its three sentences suggest.
        /// </summary>
        private const string MSG_CAUSE_ITEM1 = "Steam Cloud is disabled on this computer, however Data exists on the Cloud server." +
                                               "\r\nThis issue has been raised because there's no data stored locally.\r\n" +
                                               "\r\nWe need you to either enable Cloud on this computer, or confirm that you" +
                                               "\r\nwish to start a new game.";

        /// <summary>
        /// Laid out by meansTitlePosition and meansItemPosition1 in LoadContent, at y 300 and 350
        /// in the left column.
        /// </summary>
        private const string MSG_MEANS_TITLE = "What This Means";
        private const string MSG_MEANS_ITEM1 = "Without Cloud enabled, you will be unable to continue your progress from where you left" +
                                               "\r\noff, and we need to confirm that your intention is to start over from the beginning.\r\n" +
                                               "\r\nGenerally only advanced users familiar with the possible ramifications (data loss) of playing" +
                                               "\r\nwith Cloud disabled should continue.";




        /// <summary>
        /// The three list entries match highlightedOption values 0, 1 and 2 in this order. Draw
        /// colours each one by comparing against its index, and HandleInput's switch acts on the
        /// same indexes.
        /// </summary>
        private const string MSG_RES_TITLE = "Resolution Options";
        private const string MSG_RES_ITEM1 = "Exit game so I can enable Cloud (recommended option)";
        private const string MSG_RES_ITEM2 = "Ignore conflict and start a new game...";
        private const string MSG_RES_ITEM3 = "Show me more information...";


        /// <summary>
        /// Detail panel shown on the right while highlightedOption is 0, the entry whose confirm
        /// exits the game.
        /// </summary>
        private const string MSG_RES_OPTION1_TITLE = "Exit Game and Enable Cloud";
        private const string MSG_RES_OPTION1_DESC1 = "This option will close the game";
        private const string MSG_RES_OPTION1_DESC2 = "You must enable Cloud through the Steam Client...";
        private const string MSG_RES_OPTION1_INST_TITLE = "Instructions (after closing game)";
        /// <summary>
        /// Steps 1 to 3 are indented 20 px from the panel column, and the fourth string is indented
        /// 40 px, so it reads as the second line of step 3.
        /// </summary>
        private const string MSG_RES_OPTION1_INST1 = "1) Choose PROPERTIES for \"A Virus Named TOM\"";
        private const string MSG_RES_OPTION1_INST2 = "2) From the UPDATES tab, make sure \"Steam Cloud Synchronization\" is checked (enabled)";
        private const string MSG_RES_OPTION1_INST3 = "3) If there are any conflicts with data already on your computer, follow Steam's";
        private const string MSG_RES_OPTION1_INST4 = "prompts to decide which version to keep";
        private const string MSG_RES_OPTION1_ADDL = "Consult Steam's Cloud documentation if you need additional assistantance";

        /// <summary>
        /// Detail panel shown while highlightedOption is 1, whose confirm clears the conflict flag,
        /// saves and closes this screen.
        /// </summary>
        private const string MSG_RES_OPTION2_TITLE = "Ignore Conflict and Start a New Game";
        private const string MSG_RES_OPTION2_DESC1 = "Start AVNT like a brand new install";
        private const string MSG_RES_OPTION2_DESC2 = "Progress earned will only be available on this computer";
        private const string MSG_RES_OPTION2_DESC3 = "Leaderboard Score Warning";
        /// <summary>
        /// A multi-line block drawn at 0.65 scale from y 330, under the LightGray heading in
        /// MSG_RES_OPTION2_DESC3.
        /// </summary>
        private const string MSG_RES_OPTION2_DESC4 = "Any scores previously posted to the Steam Leaderboards will remain, but will not be\r\nshown in the game (out of sync)\r\n\r\nScores shown as a new high score in the game will only be reflected on the Leaderboard if\r\nhigher than what's already there\r\n\r\nTo clear your Leaderboard scores and Achievements, see the Options menu";
        private const string MSG_RES_OPTION2_DESC5 = "";
        private const string MSG_RES_OPTION2_DESC6 = "";
        private const string MSG_RES_OPTION2_DESC7 = "";
        /// <summary>
        /// Drawn at the smallest panel scale, 0.5, at y 550 near the bottom of the right column.
        /// </summary>
        private const string MSG_RES_OPTION2_ADDL = "This option is only recommended for advanced players that understand the potential issues (partial or complete\r\nloss of data) that may arise from choosing to ignore this conflict.";

        /// <summary>
        /// These texts get their own resOption3 positions in LoadContent, on the same right-column
        /// layout as the other panels.
        /// </summary>
        private const string MSG_RES_OPTION3_TITLE = "Run Disconnected from Steam";
        private const string MSG_RES_OPTION3_DESC1 = "Run game without using any Steam features.";
        private const string MSG_RES_OPTION3_DESC2 = "Progress earned while completely disconnected from Steam will not" +
                                                     "\r\n     be available to other computers, even if you later enable Cloud.";
        private const string MSG_RES_OPTION3_DESC3 = "Features Lost";
        private const string MSG_RES_OPTION3_DESC4 = "No access to Steam Leaderboards or Achievements";
        private const string MSG_RES_OPTION3_DESC5 = "No access to the Steam overlay";
        private const string MSG_RES_OPTION3_DESC6 = "Your Steam friends will not see your progress/scores earned locally";
        private const string MSG_RES_OPTION3_ADDL = "We will not prompt you again.\r\nIf you later choose to enable Cloud on this computer, we will automatically switch back to the Cloud data.\r\nIf you do that, Steam will likely require that you decide which version of your data (local or server)" +
                                                      "\r\n     you want to keep before launching the game.";

        /// <summary>
        /// Texts for the panel shown while highlightedOption is 2. Confirming that index does
        /// nothing, and Draw hides the confirm hint for it, so this panel is read-only.
        /// </summary>
        private const string MSG_RES_OPTION4_TITLE = "I Need Help...";
        private const string MSG_RES_OPTION4_DESC1 = "Additional information about Cloud and this issue.";
        private const string MSG_RES_OPTION4_DESC2 = "Issue Detail";
        /// <summary>
        /// Long block drawn at 0.65 scale from y 280. The Support heading sits at y 580, leaving
        /// this text about 300 px of height.
        /// </summary>
        private const string MSG_RES_OPTION4_DESC3 = "We allow (and encourage) players to take advantage of Steam's Cloud service.\r\n\r\nSteam Cloud allows you to access your user data (scores, progress, etc) across multiple\r\ncomputers so you can pick up where you left off on another computer.  This is done by\r\nstoring your data on a central server, and synchronizing it with each computer you use.\r\n\r\nYou are getting this warning because there appears to be data on the Cloud server, but it\r\nhas not been sync'd (downloaded) to your computer.\r\n\r\nIf you intentionally disabled it, that's totally ok.  We just need to know how you want to\r\nproceed...";
        private const string MSG_RES_OPTION4_DESC4 = "Support";
        private const string MSG_RES_OPTION4_DESC5 = "If you believe this message to be in error, or need additional assiatance, please send us\r\nan email: support@studio.example";

        /// <summary>
        /// The resolution hint is drawn at 0.45 scale under the Resolution Options heading. The
        /// exit and confirm hints are drawn at 0.65 scale along the bottom of the left column.
        /// </summary>
        private const string MSG_HINT_RES = "(scroll through options to see detailed information on each)";
        private const string MSG_HINT_EXIT = "Press ESCAPE to Exit the Game w/o Making any Changes";
        private const string MSG_HINT_CONFIRM = "Press ENTER to Choose the Highlighted Option";

        /// <summary>
        /// SelectedColor marks the highlighted list entry and the title of the open detail panel.
        /// UnselectedColor is used for the other list entries.
        /// </summary>
        Color SelectedColor = new Color(150, 255, 0);
        Color UnselectedColor = new Color(80, 171, 176);

        /// <summary>
        /// Index of the highlighted list entry, kept within 0..2 by HandleInput's wraparound. It
        /// starts at the int default of 0, so the exit entry is highlighted when the screen first
        /// appears.
        /// </summary>
        int highlightedOption;

        /// <summary>
        /// Backing field for failureMessage. It starts as an empty string, so the getter returns a
        /// non-null value until a caller assigns null.
        /// </summary>
        private string _failureMessage = string.Empty;

        /// <summary>
        /// Every position field stays at Vector2.Zero until LoadContent assigns it. Anything drawn
        /// before that would pile up at the top-left corner.
        /// </summary>
        Vector2 titlePosition = Vector2.Zero;

        Vector2 causeTitlePosition = Vector2.Zero;
        Vector2 causeItemPosition1 = Vector2.Zero;

        Vector2 meansTitlePosition = Vector2.Zero;
        Vector2 meansItemPosition1 = Vector2.Zero;

        /// <summary>
        /// Left-column positions for the Resolution Options heading and its three list entries.
        /// LoadContent places the entries 30 px apart.
        /// </summary>
        Vector2 resTitlePosition = Vector2.Zero;
        Vector2 resItemPosition1 = Vector2.Zero;
        Vector2 resItemPosition2 = Vector2.Zero;
        Vector2 resItemPosition3 = Vector2.Zero;
        

        /// <summary>
        /// The four option groups below all share the right column at x 660 and start their titles
        /// at y 150. Draw shows only one panel at a time, so their overlapping positions never
        /// clash on screen.
        /// </summary>
        Vector2 resOption1TitlePosition = Vector2.Zero;
        Vector2 resOption1DescPosition1 = Vector2.Zero;
        Vector2 resOption1DescPosition2 = Vector2.Zero;
        Vector2 resOption1InstTitlePosition = Vector2.Zero;
        Vector2 resOption1InstPosition1 = Vector2.Zero;
        Vector2 resOption1InstPosition2 = Vector2.Zero;
        Vector2 resOption1InstPosition3 = Vector2.Zero;
        Vector2 resOption1InstPosition4 = Vector2.Zero;
        Vector2 resOption1AddlPosition = Vector2.Zero;

        Vector2 resOption2TitlePosition = Vector2.Zero;
        Vector2 resOption2DescPosition1 = Vector2.Zero;
        Vector2 resOption2DescPosition2 = Vector2.Zero;
        Vector2 resOption2DescPosition3 = Vector2.Zero;
        Vector2 resOption2DescPosition4 = Vector2.Zero;
        Vector2 resOption2DescPosition5 = Vector2.Zero;
        Vector2 resOption2DescPosition6 = Vector2.Zero;
        Vector2 resOption2DescPosition7 = Vector2.Zero;
        Vector2 resOption2AddlPosition = Vector2.Zero;

        Vector2 resOption3TitlePosition = Vector2.Zero;
        Vector2 resOption3DescPosition1 = Vector2.Zero;
        Vector2 resOption3DescPosition2 = Vector2.Zero;
        Vector2 resOption3DescPosition3 = Vector2.Zero;
        Vector2 resOption3DescPosition4 = Vector2.Zero;
        Vector2 resOption3DescPosition5 = Vector2.Zero;
        Vector2 resOption3DescPosition6 = Vector2.Zero;
        Vector2 resOption3AddlPosition = Vector2.Zero;

        Vector2 resOption4TitlePosition = Vector2.Zero;
        Vector2 resOption4DescPosition1 = Vector2.Zero;
        Vector2 resOption4DescPosition2 = Vector2.Zero;
        Vector2 resOption4DescPosition3 = Vector2.Zero;
        Vector2 resOption4DescPosition4 = Vector2.Zero;
        Vector2 resOption4DescPosition5 = Vector2.Zero;

        /// <summary>
        /// A plain pass-through to _failureMessage with no checks, so any string, including null,
        /// is stored as given.
        /// </summary>
        public string failureMessage
        {
            get { return _failureMessage; }
            set { _failureMessage = value; }
        }

        /// <summary>
        /// Positions for the three hint lines, filled in by LoadContent together with the other
        /// fields.
        /// </summary>
        Vector2 resHintPosition = Vector2.Zero;
        Vector2 exitHintPosition = Vector2.Zero;
        Vector2 confirmHintPosition = Vector2.Zero;
        

        /// <summary>
        /// Nothing is set up here. Layout needs the ScreenManager's graphics device and fonts,
        /// which LoadContent reads.
        /// </summary>
        public SteamCloudOfflineScreen()
        {
        }

        /// <summary>
        /// Computes every on-screen position from fixed pixel offsets, plus the viewport width for
        /// the title, then runs the base loader. Call it before the first Draw.
        /// </summary>
        public override void LoadContent()
        {
            // Stores the instance returned by ScreenManager.GetInstance() in the inherited
            // ScreenManager property. Every later draw and exit call in this class goes through
            // it.
            ScreenManager = global::CircuitGame.ScreenManager.GetInstance();

            // these have to be defaults because the main resolution can change to anything
            int targetX = 40;
            // X of the right-hand detail column. The left column and the hints use targetX, 40.
            int targetResX = 660;

            // Centres the header horizontally by subtracting half its measured width from half the
            // viewport width. For a 1280-wide viewport and a header measuring 600 px, x = 640 -
            // 300 = 340. The measurement matches because Draw renders the header at scale 1 with
            // the same font. Y is fixed at 50.
            titlePosition = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2 - ScreenManager.menuFont24.MeasureString(MSG_HEADER).X / 2, 50);
            // The exit hint and confirm hint sit 30 px apart at fixed y values 650 and 680,
            // independent of the viewport height.
            exitHintPosition = new Vector2(targetX, 650);
            confirmHintPosition = new Vector2(targetX, 680);

            // Left column from top to bottom: cause at 150/200, means at 300/350, resolution
            // heading at 380, its hint at 425, and the list entries at 450, 480 and 510.
            causeTitlePosition = new Vector2(targetX, 150);
            causeItemPosition1 = new Vector2(targetX, 200);

            meansTitlePosition = new Vector2(targetX, 300);
            meansItemPosition1 = new Vector2(targetX, 350);

            resTitlePosition = new Vector2(targetX, 380);
            resHintPosition = new Vector2(targetX, 425);
            resItemPosition1 = new Vector2(targetX, 450);
            resItemPosition2 = new Vector2(targetX, 480);
            resItemPosition3 = new Vector2(targetX, 510);


            // Option 1 panel: title at 150, two descriptions 30 px apart, the instruction heading
            // at 300, then the steps from 330 in 30 px steps, with the last one pushed 40 px
            // right.
            resOption1TitlePosition = new Vector2(targetResX, 150);
            resOption1DescPosition1 = new Vector2(targetResX, 200);
            resOption1DescPosition2 = new Vector2(targetResX, 230);
            resOption1InstTitlePosition = new Vector2(targetResX, 300);
            resOption1InstPosition1 = new Vector2(targetResX + 20, 330);
            resOption1InstPosition2 = new Vector2(targetResX + 20, 360);
            resOption1InstPosition3 = new Vector2(targetResX + 20, 390);
            resOption1InstPosition4 = new Vector2(targetResX + 40, 420);
            resOption1AddlPosition = new Vector2(targetResX, 500);
            
            // Option 2 panel: a LightGray warning heading at 300 with its text indented 20 px at
            // 330, and the closing note at 550.
            resOption2TitlePosition = new Vector2(targetResX, 150);
            resOption2DescPosition1 = new Vector2(targetResX, 200);
            resOption2DescPosition2 = new Vector2(targetResX, 230);
            resOption2DescPosition3 = new Vector2(targetResX, 300);
            resOption2DescPosition4 = new Vector2(targetResX + 20, 330);
            resOption2DescPosition5 = new Vector2(targetResX, 400);
            resOption2DescPosition6 = new Vector2(targetResX + 20, 430);
            resOption2DescPosition7 = new Vector2(targetResX + 40, 460);
            resOption2AddlPosition = new Vector2(targetResX, 550);

            // Option 3 panel: the same title and description rhythm, with the three lost-feature
            // lines indented 20 px at 330, 360 and 390.
            resOption3TitlePosition = new Vector2(targetResX, 150);
            resOption3DescPosition1 = new Vector2(targetResX, 200);
            resOption3DescPosition2 = new Vector2(targetResX, 230);
            resOption3DescPosition3 = new Vector2(targetResX, 300);
            resOption3DescPosition4 = new Vector2(targetResX + 20, 330);
            resOption3DescPosition5 = new Vector2(targetResX + 20, 360);
            resOption3DescPosition6 = new Vector2(targetResX + 20, 390);
            resOption3AddlPosition = new Vector2(targetResX, 500);

            // Option 4 panel: the issue-detail heading at 250 with its long text at 280, then the
            // Support heading at 580 and its text at 610.
            resOption4TitlePosition = new Vector2(targetResX, 150);
            resOption4DescPosition1 = new Vector2(targetResX, 200);
            resOption4DescPosition2 = new Vector2(targetResX, 250);
            resOption4DescPosition3 = new Vector2(targetResX + 20, 280);
            resOption4DescPosition4 = new Vector2(targetResX, 580);
            resOption4DescPosition5 = new Vector2(targetResX + 20, 610);
           
            // The base loader runs after this screen has filled in its own layout.
            base.LoadContent();
        }

        /// <summary>
        /// Reads one action per call through an else-if chain checked in this order: up, down,
        /// cancel, confirm. A frame that reports both up and confirm only moves the highlight.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Needed as the out argument of PlayerInputCancel and PlayerInputConfirm. Its value is
            // not read afterwards.
            PlayerIndex playerIndex;

            // Move the menu selection up or down.
            if (input.PlayerInputUp(true))
            {
                // Moving up from the first entry gives -1, which the check below wraps to 2, the
                // last entry.
                highlightedOption--;

                if (highlightedOption < 0)
                    highlightedOption = 2;
            }
            else if (input.PlayerInputDown(true))
            {
                // Moving down from the last entry gives 3, which the check below wraps to 0.
                highlightedOption++;

                if (highlightedOption >= 3)
                    highlightedOption = 0;
            }
            else if (input.PlayerInputCancel(true, null, out playerIndex))
            {
                // Exit without doing anything
                ScreenManager.Game.Exit();
            }
            else if (input.PlayerInputConfirm(true, null, out playerIndex))
            {
                // Acts on the entry highlighted at the moment of confirming. Draw uses the same
                // index, so the panel on screen describes the action taken.
                switch (highlightedOption)
                {
                    // Index 0 closes the whole game through ScreenManager.Game.Exit without saving
                    // anything.
                    case 0:
                        {
                            // Exit
                            ScreenManager.Game.Exit();
                        }
                        // Returning here skips base.HandleInput for the frame in which the game is
                        // closing.
                        return;
                    // Index 1 clears the conflict flag and sets the disconnected flag before
                    // saving and exiting. That way Save and anything that runs after ExitScreen
                    // already see the new state.
                    case 1:
                        {
                            // Start a brand new game, at level 1
                            GlobalSettings.inSteamCloudConflictState = false;
                            GlobalSettings.inSteamDisconnectedState = true;
                            DataManagement.Save(false);

                            ExitScreen();
                        }
                        // Returns without calling base.HandleInput once the screen has asked to
                        // exit.
                        return;
                    // Index 2 is the read-only information entry. Confirming it leaves the state
                    // unchanged and falls through to base.HandleInput.
                    case 2:
                        break;
                    default:
                        break;
                }
            }

            base.HandleInput(input);
        }

        /// <summary>
        /// Draws all text inside one SpriteBatch Begin/End pair, with what appears chosen by the
        /// GlobalSettings flags and highlightedOption.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {

            // Every DrawString below needs this Begin. The matching End comes before base.Draw.
            ScreenManager.SpriteBatch.Begin();

            // The body of the screen is drawn only while the conflict flag is set. After
            // confirming index 1 or calling EnterCompleteFailureState, nothing but the empty batch
            // remains.
            if (GlobalSettings.inSteamCloudConflictState)
            {
                ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont24, MSG_HEADER, titlePosition, Color.White);

                // The exit hint always shows in the conflict state, because cancel exits from any
                // highlighted entry.
                ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont24, MSG_HINT_EXIT, exitHintPosition, Color.Gray, 0.0F, Vector2.Zero, 0.65F, SpriteEffects.None, 0.0F);

                // The confirm hint is shown for indexes 0 and 1, the two entries whose confirm
                // does something.
                if (highlightedOption < 2)
                {
                    //hide the hint when in read-only instruction mode
                    ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont24, MSG_HINT_CONFIRM, confirmHintPosition, Color.Gray, 0.0F, Vector2.Zero, 0.65F, SpriteEffects.None, 0.0F);
                }

                ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont24, MSG_CAUSE_TITLE, causeTitlePosition, Color.LightGray);
                ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont24, MSG_CAUSE_ITEM1, causeItemPosition1, Color.Gray, 0.0F, Vector2.Zero, 0.65F, SpriteEffects.None, 0.0F);

                ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont24, MSG_RES_TITLE, resTitlePosition, Color.LightGray);

                // Drawn at 0.45 scale, the smallest on the screen, so it sits as a small note
                // between the heading at y 380 and the first entry at y 450.
                ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont24, MSG_HINT_RES, resHintPosition, Color.Gray, 0.0F, Vector2.Zero, 0.45F, SpriteEffects.None, 0.0F);
                // Each entry is coloured SelectedColor only when its index equals
                // highlightedOption, and all three use 0.75 scale.
                ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont24, MSG_RES_ITEM1, resItemPosition1, highlightedOption == 0 ? SelectedColor : UnselectedColor, 0.0F, Vector2.Zero, 0.75F, SpriteEffects.None, 0.0F);
                ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont24, MSG_RES_ITEM2, resItemPosition2, highlightedOption == 1 ? SelectedColor : UnselectedColor, 0.0F, Vector2.Zero, 0.75F, SpriteEffects.None, 0.0F);
                ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont24, MSG_RES_ITEM3, resItemPosition3, highlightedOption == 2 ? SelectedColor : UnselectedColor, 0.0F, Vector2.Zero, 0.75F, SpriteEffects.None, 0.0F);

                // Only one of the three panels is drawn per frame, picked by the same index
                // HandleInput acts on, because they share the right-column positions.
                if (highlightedOption == 0)
                {
                    ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont24, MSG_RES_OPTION1_TITLE, resOption1TitlePosition, SelectedColor);

                    ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont24, MSG_RES_OPTION1_DESC1, resOption1DescPosition1, Color.Gray, 0.0F, Vector2.Zero, 0.75F, SpriteEffects.None, 0.0F);
                    ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont24, MSG_RES_OPTION1_DESC2, resOption1DescPosition2, Color.Gray, 0.0F, Vector2.Zero, 0.75F, SpriteEffects.None, 0.0F);
                    ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont24, MSG_RES_OPTION1_INST_TITLE, resOption1InstTitlePosition, Color.LightGray, 0.0F, Vector2.Zero, 0.75F, SpriteEffects.None, 0.0F);
                    ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont24, MSG_RES_OPTION1_INST1, resOption1InstPosition1, Color.Gray, 0.0F, Vector2.Zero, 0.65F, SpriteEffects.None, 0.0F);
                    ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont24, MSG_RES_OPTION1_INST2, resOption1InstPosition2, Color.Gray, 0.0F, Vector2.Zero, 0.65F, SpriteEffects.None, 0.0F);
                    ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont24, MSG_RES_OPTION1_INST3, resOption1InstPosition3, Color.Gray, 0.0F, Vector2.Zero, 0.65F, SpriteEffects.None, 0.0F);
                    ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont24, MSG_RES_OPTION1_INST4, resOption1InstPosition4, Color.Gray, 0.0F, Vector2.Zero, 0.65F, SpriteEffects.None, 0.0F);
                    ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont24, MSG_RES_OPTION1_ADDL, resOption1AddlPosition, Color.Gray, 0.0F, Vector2.Zero, 0.5F, SpriteEffects.None, 0.0F);
                }
                else if (highlightedOption == 1)
                {
                    ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont24, MSG_RES_OPTION2_TITLE, resOption2TitlePosition, SelectedColor);

                    ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont24, MSG_RES_OPTION2_DESC1, resOption2DescPosition1, Color.Gray, 0.0F, Vector2.Zero, 0.75F, SpriteEffects.None, 0.0F);
                    ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont24, MSG_RES_OPTION2_DESC2, resOption2DescPosition2, Color.Gray, 0.0F, Vector2.Zero, 0.75F, SpriteEffects.None, 0.0F);
                    ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont24, MSG_RES_OPTION2_DESC3, resOption2DescPosition3, Color.LightGray, 0.0F, Vector2.Zero, 0.75F, SpriteEffects.None, 0.0F);
                    ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont24, MSG_RES_OPTION2_DESC4, resOption2DescPosition4, Color.Gray, 0.0F, Vector2.Zero, 0.65F, SpriteEffects.None, 0.0F);
                    ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont24, MSG_RES_OPTION2_DESC5, resOption2DescPosition5, Color.Gray, 0.0F, Vector2.Zero, 0.65F, SpriteEffects.None, 0.0F);
                    ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont24, MSG_RES_OPTION2_DESC6, resOption2DescPosition6, Color.Gray, 0.0F, Vector2.Zero, 0.65F, SpriteEffects.None, 0.0F);
                    ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont24, MSG_RES_OPTION2_DESC7, resOption2DescPosition7, Color.Gray, 0.0F, Vector2.Zero, 0.65F, SpriteEffects.None, 0.0F);
                    ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont24, MSG_RES_OPTION2_ADDL, resOption2AddlPosition, Color.Gray, 0.0F, Vector2.Zero, 0.5F, SpriteEffects.None, 0.0F);
                }
                else if (highlightedOption == 2)
                {
                    // Index 2 shows the I Need Help texts in the right column.
                    ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont24, MSG_RES_OPTION4_TITLE, resOption4TitlePosition, SelectedColor);
                    ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont24, MSG_RES_OPTION4_DESC1, resOption4DescPosition1, Color.Gray, 0.0F, Vector2.Zero, 0.75F, SpriteEffects.None, 0.0F);
                    ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont24, MSG_RES_OPTION4_DESC2, resOption4DescPosition2, Color.LightGray, 0.0F, Vector2.Zero, 0.75F, SpriteEffects.None, 0.0F);
                    ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont24, MSG_RES_OPTION4_DESC3, resOption4DescPosition3, Color.Gray, 0.0F, Vector2.Zero, 0.65F, SpriteEffects.None, 0.0F);
                    ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont24, MSG_RES_OPTION4_DESC4, resOption4DescPosition4, Color.LightGray, 0.0F, Vector2.Zero, 0.75F, SpriteEffects.None, 0.0F);
                    ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont24, MSG_RES_OPTION4_DESC5, resOption4DescPosition5, Color.Gray, 0.0F, Vector2.Zero, 0.65F, SpriteEffects.None, 0.0F);
                }
            }
            else if (GlobalSettings.inSteamCloudFailedState)
            {
                // This shouldn't ever draw, unless we find a bug later.
            }
            
            // Closes the batch opened at the start of Draw. It must run before base.Draw so that
            // any drawing done there is outside this batch.
            ScreenManager.SpriteBatch.End();

            // Runs after this screen's text has been submitted.
            base.Draw(gameTime);
        }

        /// <summary>
        /// Moves the game from the conflict state to the failed state. Draw then takes the empty
        /// failed branch, and the screen shows nothing of its own while it stays open.
        /// </summary>
        public void EnterCompleteFailureState()
        {
            GlobalSettings.inSteamCloudFailedState = true;
            GlobalSettings.inSteamCloudConflictState = false;
        }
    }
}
