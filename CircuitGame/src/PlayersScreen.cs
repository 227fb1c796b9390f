/*
 * Runs a four-slot join lobby: controller players join and ready with confirm, keyboard players
 * join with Enter or the digit keys 1 to 3, and cancel or Escape backs a slot out. Each slot goes
 * from rising to initialized to ready, and UpdateMotion turns a per-slot time parameter into the
 * panel height that DrawPlayer reads. Once every joined slot is ready, Update calls
 * TryStartAdvance. If a ready slot sits above an empty one, a ScriptItem is built first, and
 * UpdateScript plays it over several frames to move that player down. With the slots contiguous,
 * input types are written into InputState and PlayerInputMaps, and StartAdvance launches story or
 * versus play.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using CircuitGame;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;
using CircuitGame.OtherScreens;
#endregion

namespace CircuitGame
{
    /// <summary>
	/// Player join screen.  This version allows up to four players. 
	/// </summary>
	public class PlayersScreen : MenuScreen
    {
        #region private structs
        /// <summary>
        /// Describes one reordering step that moves the player in currentSlot down into the empty
        /// destinationSlot. UpdateScript treats the flags as phases. hasStarted false means the
        /// setup step still has to run, deactivatingCurrent waits for the old panel to finish
        /// falling, and initalizingDestination waits for the new panel to finish rising.
        /// </summary>
        private struct ScriptItem
        {
            public int currentSlot;
            public int destinationSlot;
            public bool hasStarted;

            public bool deactivatingCurrent;
            public bool initalizingDestination;

            /// <summary>
            /// A struct constructor has to assign every field. The phase flags all start false, so
            /// the next UpdateScript call begins with the setup step.
            /// </summary>
            public ScriptItem(int currentSlot, int destinationSlot)
            {
                this.currentSlot = currentSlot;
                this.destinationSlot = destinationSlot;

                this.hasStarted = false;
                this.deactivatingCurrent = false;
                this.initalizingDestination = false;
            }
        }

        enum ReorderingStatusEnum
        {
            None = 0,
            TransitioningSlotOut,
            TransitioningSlotIn
        }
        #endregion

        #region Strings and Constraints

        const string MSG_REORDERING = "Reordering Player Positions...";
        const string MSG_READY = "READY";

        /// <summary>
        /// Slot i's left edge is XOffset + i × PlayerOffset × ScreenScale, so only the spacing
        /// scales; at a scale of 1 the slots start at x = 128, 384, 640 and 896. PlayerStartY is
        /// scaled to give the press-start prompt's top edge, while TomYOffset is added unscaled to
        /// the panel offset to place the avatar.
        /// </summary>
        const int XOffset = 128;
        const int PlayerOffset = 256;
        const int TomYOffset = 40;
        const int PlayerStartY = 390;
        /// <summary>
        /// DrawPlayer subtracts playerMenuY from this same maximum. An unraised panel is therefore
        /// pushed down by MaxMenuY × ScreenScale, and a fully raised one has its top at the
        /// viewport height minus the panel texture height.
        /// </summary>
        const float MaxMenuY = 512; //512 is the FINAL destination of the rising player menu

        #endregion

        #region Variables

        #region XNA Assets
        private Texture2D noobTab;
        private Texture2D studTab;
        private Texture2D noobTabSelected;
        private Texture2D studTabSelected;
        private Texture2D clearPanelTexture;
        private Texture2D background;
        private Texture2D aButtonTexture;

        private Texture2D emptyKeyTexture;
        private Texture2D player1KeysTexture;
        private Texture2D player2KeysTexture;
        private Texture2D player3KeysTexture;
        private Texture2D gamePadTexture;
        private Texture2D keyboardTexture;
        private Texture2D pressBlueTexture;

        /// <summary>
        /// Slot-indexed arrays of four, filled in LoadContent in the green, orange, pink, blue
        /// order of their asset paths, so slot 0 draws the first entry of each.
        /// </summary>
        private Texture2D[] panelTextures;
        private Texture2D[] menuAvatars;
        private Texture2D[] pressStartTextures;
        private Texture2D[] playerLabelTextures;
        private Texture2D[] gpTextures;
        private Texture2D[] kbTextures;
        #endregion

        #region Static Info and settings

        /// <summary>
        /// Cached GlobalSettings singleton. Its activePlayers list and playerNovice array belong to
        /// the instance, while numPlayers, gameMode, isStoryMode and the campaign type are static
        /// members reached through the class.
        /// </summary>
        private GlobalSettings globalSettings;

        /// <summary>
        /// Warning shown to tell players that Territory is meant for 2 or more players
        /// </summary>
        private bool isTerritoryWarningShowing;

        /// <summary>
        /// Warning shown to tell players that they might not have the required players to play CoOp Story mode
        /// </summary>
        private bool isCoopWarningShowing;

        #endregion

        #region Settings
        /// <summary>
        /// isPreReordering is set while a reorder is wanted but some panel is still falling, and
        /// isReordering while UpdateScript plays a step. wasReordered is set after a step finishes,
        /// so TryStartAdvance shows the Players Re-Ordered box instead of advancing at once.
        /// HandleInput ignores joins, leaves and ready presses while either of the first two is
        /// set.
        /// </summary>
        private bool isPreReordering;
        private bool isReordering;
        private bool wasReordered;

        //for the reorder message
        private bool showDim;
        /// <summary>
        /// Set by TryStartAdvance once the slots are settled, so Update stops calling it every
        /// frame. The message boxes' Cancel handlers clear it so the lobby can advance again after
        /// players re-ready.
        /// </summary>
        private bool hasAdvanced;

        /// <summary>
        /// should the message box tell players that they might not have enough to play CoOp Story mode?
        /// </summary>
        private bool multiplePlayersRequired;

        /// <summary>
        /// number of players using the keyboard
        /// </summary>
        private int _kbInputCount;
        /// <summary>
        /// Number of slots holding a keyboard player. A join adds one at once, but a removal
        /// subtracts one only when the panel has finished falling in UpdateMotion, so a leaving
        /// keyboard player is still counted during its descent. RefreshKeyboardAssetFlags,
        /// DrawPlayer and StartAdvance all branch on it.
        /// </summary>
        private int kbInputCount {
            get
            {
                return _kbInputCount;
            }
            set
            {
                _kbInputCount = value;
            }
        }
        #endregion

        #region Screen Info (based on PlayerIndex[0/1/2/3])
        /// <summary>
        /// we need to know what keyboard map is assigned to this player.
        /// 0,1,2,3 will mean that they get their map from PlayerInputMaps 
        /// else -1 if they're not playing with a keyboard
        /// </summary>
        private int[] internalKeyboardSlotMapping = new int[4];

        /// <summary>
        /// Digit drawn on the blank key icon of each empty slot; a value of 0 or below draws no
        /// key. RefreshKeyboardAssetFlags recomputes it whenever keyboard assignments change, and
        /// an empty slot 3 holding -1 makes DrawPlayer switch to the blue prompt.
        /// </summary>
        private int[] emptyKeyAssetNumberIndex = new int[4];

        /// <summary>
        /// playersInitialized turns true when a rising panel reaches the top, and playersReady
        /// marks a confirmed player. In this class, every SetPlayerReady call is made on a slot
        /// whose panel is already up.
        /// </summary>
        private bool[] playersInitialized = new bool[4];
        private bool[] playersReady = new bool[4];

        /// <summary>
        /// playersMenuRisingParam is the curve parameter t. It grows while the panel rises and
        /// shrinks while it falls, so a fall retraces from wherever the rise stopped; playerMenuY
        /// is the resulting height in scaled pixels. AddCharacter refuses to start a rise while the
        /// slot is falling, and RemoveCharacter refuses a fall while it is rising.
        /// </summary>
        private bool[] playersMenuRising = new bool[4];
        private bool[] playersMenuFalling = new bool[4];
        private float[] playersMenuRisingParam = new float[4];
        private float[] playerMenuY = new float[4];

        /// <summary>
        /// keeps track of the slot the player is currently in.
        /// </summary>
        private Dictionary<PlayerIndex, PlayerIndex> PlayerDict = new Dictionary<PlayerIndex, PlayerIndex>();

        /// <summary>
        /// This screen's copy of each slot's input type, written alongside InputState.inputTypes.
        /// None marks an empty slot, and BuildReorderScript, DrawPlayer and
        /// RefreshKeyboardAssetFlags read this copy, while UpdateMotion reads the shared array.
        /// </summary>
        private InputTypeEnum[] internalInputTypes = new InputTypeEnum[4];

        /// <summary>
        /// Per-slot screen positions for the A button, the blank key icon and its digit, computed
        /// once in LoadContent from each slot's prompt rectangle. The two origins are texture
        /// centres, so those icons are drawn centred on the positions.
        /// </summary>
        private Vector2[] slotAPositions = new Vector2[4];
        private Vector2[] slotKeyPositions = new Vector2[4];
        private Vector2[] slotKeyValuePositions = new Vector2[4];
        private Vector2 slotAButtonOrigin = Vector2.Zero;
        private Vector2 slotKeyOrigin = Vector2.Zero;

        //used to display the Reordering message
        private Vector2 dimMessagePosition = Vector2.Zero;
        private Vector2 dimMessageOrigin = Vector2.Zero;
        /// <summary>
        /// Alternate A-button position for slot 3, used with the blue prompt texture when that slot
        /// is empty and shows no key digit.
        /// </summary>
        private Vector2 slot4APosition = Vector2.Zero;

        /// <summary>
        /// Scaled rectangles into which each slot's press-start prompt is stretched; width and
        /// height come from the prompt texture times ScreenScale.
        /// </summary>
        private Rectangle[] pressStartRect = new Rectangle[4];

        private Color colorReadyText = new Color(144, 237, 244);

        private bool firstUpdate = true;
        #endregion

        #region Reordering candy

        /// <summary>
        /// used to store the race conditions when destroying and creating a player slot.
        /// this way stuff can get re-ordered cleanly
        /// </summary>
        private ScriptItem currentReorderScript = new ScriptItem();


        //used for the dim screen that says Reordering...
        private Rectangle grayedOutRectangle;
        /// <summary>
        /// A 1×1 translucent dark texture, stretched over grayedOutRectangle (the whole screen)
        /// while showDim is set.
        /// </summary>
        private Texture2D dimColorTexture;
        #endregion
        #endregion

        /// <summary>
        /// Returns a new list of every texture path that LoadContent requests through
        /// BackgroundAssetLoader. It covers both the Territory and the non-Territory panel and tab
        /// art, because the choice between them is made only at load time.
        /// </summary>
        public static List<string> GetAssetNameList()
        {
            return new List<string>()
            {
                 "Menus/PlayerSelect/player_select_bg",

                 "Menus/PlayerSelect/label_noob_selected",
                 "Menus/PlayerSelect/label_stud_selected",

                 "Menus/PlayerSelect/tab_noob_selected",
                 "Menus/PlayerSelect/tab_stud_selected",

                 "Menus/PlayerSelect/tab_noob_selected_territory",
                 "Menus/PlayerSelect/tab_stud_selected_territory",

                 "Menus/PlayerSelect/player_1_keys",
                 "Menus/PlayerSelect/player_2_keys",
                 "Menus/PlayerSelect/player_3_keys",

                 "Menus/PlayerSelect/keyBlank",
                 "Menus/PlayerSelect/btn_press_blue",
                 "Menus/PlayerSelect/gamepad_icon",
                 "Menus/PlayerSelect/keyboard_icon",

                 "Menus/PlayerSelect/btn_press_or_green",
                 "Menus/PlayerSelect/btn_press_or_orange",
                 "Menus/PlayerSelect/btn_press_or_pink",
                 "Menus/PlayerSelect/btn_press_or_blue",

                 "Menus/PlayerSelect/player_1",
                 "Menus/PlayerSelect/player_2",
                 "Menus/PlayerSelect/player_3",
                 "Menus/PlayerSelect/player_4",

                 "Menus/PlayerSelect/green_keyboard_icon",
                 "Menus/PlayerSelect/orange_keyboard_icon",
                 "Menus/PlayerSelect/pink_keyboard_icon",
                 "Menus/PlayerSelect/blue_keyboard_icon",

                 "Menus/PlayerSelect/green_gamepad_icon",
                 "Menus/PlayerSelect/orange_gamepad_icon",
                 "Menus/PlayerSelect/pink_gamepad_icon",
                 "Menus/PlayerSelect/blue_gamepad_icon",

                 "Menus/PlayerSelect/tom_lg_green",
                 "Menus/PlayerSelect/tom_lg_orange",
                 "Menus/PlayerSelect/tom_lg_pink",
                 "Menus/PlayerSelect/tom_lg_blue",

                 "Menus/PlayerSelect/player_select_bg_normal_no_title",

                 "Menus/PlayerSelect/player_select_bg_green_no_title",
                 "Menus/PlayerSelect/player_select_bg_orange_no_title",
                 "Menus/PlayerSelect/player_select_bg_pink_no_title",
                 "Menus/PlayerSelect/player_select_bg_blue_no_title",

                 "Menus/PlayerSelect/player_select_bg_normal",

                 "Menus/territory/player_select_territory_bg_green",
                 "Menus/territory/player_select_territory_bg_orange",
                 "Menus/territory/player_select_territory_bg_pink",
                 "Menus/territory/player_select_territory_bg_blue"
            };
        }

        #region Constructor

        /// <summary>
        /// Starts a fresh lobby: existing players are cleared and no co-op warning is wanted.
        /// </summary>
        public PlayersScreen()
            : this(false, false)
        {
        }

        /// <summary>
        /// keepExistingPlayers re-raises a panel for each player already listed in activePlayers,
        /// and multiplePlayersRequired makes StartAdvance warn when story mode is started by a
        /// single player. AddCharacter is virtual, so an override in a derived class runs here
        /// before that class's own constructor body.
        /// </summary>
        public PlayersScreen(bool keepExistingPlayers, bool multiplePlayersRequired)
            : base(null, false)
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            this.multiplePlayersRequired = multiplePlayersRequired;

            globalSettings = GlobalSettings.GetInstance();
            if (!keepExistingPlayers)
            {
                // A fresh lobby zeroes the static player count and empties the shared
                // active-player list before any slot can join.
                GlobalSettings.numPlayers = 0;
                globalSettings.activePlayers.Clear();
            }
            else //empty out for new count
            {
                if (globalSettings.activePlayers != null &&
                    globalSettings.activePlayers.Count > 0)
                {
                    // Each listed player byte is used directly as a slot number, so a kept player
                    // reappears in the same slot with its panel rising.
                    List<byte> playerList = globalSettings.activePlayers.GetPlayers();
                    int max = playerList.Count;
                    for (int i = 0; i < max; i++)
                    {
                        AddCharacter(playerList[i]);
                    }
                }
            }

            //reset difficulty if the game mode is Campaign
            if (GlobalSettings.gameMode == GameMode.Campaign)
            {
                // Campaign resets every player to the non-novice setting; only Territory lets
                // players change it in this screen, with left and right in HandleInput.
                for (int i = 0; i < GlobalSettings.maxPlayers; ++i)
                {
                    globalSettings.playerNovice[i] = false;
                }
            }

            //this is CRITICAL
            //it ensures that regardless of what other keyboard map someone else set
            //it's reset to FULL SIZE for the lobby to ensure that its the Keyboard layout we need.
            PlayerInputMaps.ResetPlayerMappings();

            //initial key numbers shown on the empty slots
            this.emptyKeyAssetNumberIndex[0] = 1;
            // These values match what RefreshKeyboardAssetFlags computes for four empty slots and
            // no keyboard players: digits 1, 2 and 3 on slots 0 to 2, and -1 on slot 3, which
            // makes DrawPlayer use the blue prompt there.
            this.emptyKeyAssetNumberIndex[1] = 2;
            this.emptyKeyAssetNumberIndex[2] = 3;
            this.emptyKeyAssetNumberIndex[3] = -1;

            // Full-screen rectangle for the dim overlay drawn during reordering.
            this.grayedOutRectangle = new Rectangle(
                0,
                0,
                CommonGraphicRoutines.SCREEN_WIDTH,
                CommonGraphicRoutines.SCREEN_HEIGHT);
        }


        #endregion


        #region Initialization


        /// <summary>
        /// Load graphics content for the screen.
        /// </summary>
        public override void LoadContent()
        {
            // Fetches textures by path from BackgroundAssetLoader. The A button comes from
            // ScreenManager, so the screen must already have its ScreenManager when this runs.
            this.background = BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/player_select_bg");
            this.noobTabSelected = BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/label_noob_selected");
            this.studTabSelected = BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/label_stud_selected");

            this.player1KeysTexture = BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/player_1_keys");
            this.player2KeysTexture = BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/player_2_keys");
            this.player3KeysTexture = BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/player_3_keys");

            this.gamePadTexture = BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/gamepad_icon");
            this.keyboardTexture = BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/keyboard_icon");

            this.aButtonTexture = this.ScreenManager.AButton;
            this.emptyKeyTexture = BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/keyBlank");

            this.pressBlueTexture = BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/btn_press_blue");

            this.pressStartTextures = new Texture2D[]{
                BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/btn_press_or_green"),
                 BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/btn_press_or_orange"),
                 BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/btn_press_or_pink"),
                 BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/btn_press_or_blue")
            };

            this.playerLabelTextures = new Texture2D[]{
                 BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/player_1"),
                 BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/player_2"),
                 BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/player_3"),
                 BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/player_4")
            };
            this.kbTextures = new Texture2D[]{
                 BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/green_keyboard_icon"),
                 BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/orange_keyboard_icon"),
                 BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/pink_keyboard_icon"),
                 BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/blue_keyboard_icon")
            };
            this.gpTextures = new Texture2D[]{
                 BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/green_gamepad_icon"),
                 BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/orange_gamepad_icon"),
                 BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/pink_gamepad_icon"),
                 BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/blue_gamepad_icon")
            };

            //Territory changes the panel art
            if (GlobalSettings.gameMode != GameMode.Territory)
            {
                // Outside Territory, the panels carry no title and the tabs are the plain
                // versions; Territory swaps in its own coloured panels and tab variants, and uses
                // the normal clear panel.
                this.clearPanelTexture = BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/player_select_bg_normal_no_title");
                this.panelTextures = new Texture2D[]{
                    BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/player_select_bg_green_no_title"),
                    BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/player_select_bg_orange_no_title"),
                    BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/player_select_bg_pink_no_title"),
                    BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/player_select_bg_blue_no_title")
                };
                this.noobTab = BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/tab_noob_selected");
                this.studTab = BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/tab_stud_selected");
            }
            else
            {
                this.clearPanelTexture = BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/player_select_bg_normal");
                this.panelTextures = new Texture2D[]{
                    BackgroundAssetLoader.GetTexture("Menus/territory/player_select_territory_bg_green"),
                    BackgroundAssetLoader.GetTexture("Menus/territory/player_select_territory_bg_orange"),
                    BackgroundAssetLoader.GetTexture("Menus/territory/player_select_territory_bg_pink"),
                    BackgroundAssetLoader.GetTexture("Menus/territory/player_select_territory_bg_blue")
                };
                this.noobTab = BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/tab_noob_selected_territory");
                this.studTab = BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/tab_stud_selected_territory");
            }
            

           
            this.menuAvatars = new Texture2D[]{
                BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/tom_lg_green"),
                BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/tom_lg_orange"),
                BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/tom_lg_pink"),
                BackgroundAssetLoader.GetTexture("Menus/PlayerSelect/tom_lg_blue")
            };

            // Computes each slot's prompt rectangle and icon anchors. At ScreenScale 1, slot 1
            // gets rectX = 128 + 256 = 384 and rectY = 390, so its A button sits at (444, 483),
            // its key icon at (594, 483) and the key digit at (587, 463). Those pixel offsets are
            // not scaled.
            for (int i = 0; i < 4; ++i)
            {

                int rectX = (int)(XOffset + (((float)(i) * PlayerOffset) * GlobalSettings.ScreenScale));
                int rectY = (int)(PlayerStartY * GlobalSettings.ScreenScale);
                pressStartRect[i] = new Rectangle(
                    rectX,
                    rectY,
                    (int)(pressStartTextures[i].Width * GlobalSettings.ScreenScale),
                    (int)(pressStartTextures[i].Height * GlobalSettings.ScreenScale));

                slotAPositions[i] = new Vector2( 
                    rectX + 60,
                    rectY + 93);

                slotKeyPositions[i] = new Vector2(
                    rectX + 210,
                    rectY + 93);

                slotKeyValuePositions[i] = new Vector2(
                    rectX + 203,
                    rectY + 73);

                // Slot 3 also gets an A-button spot further right, for use with the blue prompt.
                if (i == 3)
                {
                    slot4APosition = new Vector2(
                        rectX + 133,
                        rectY + 93);
                }
            }

            // Integer division happens before the float cast, so an odd width such as 65 gives an
            // origin of 32, not 32.5.
            slotAButtonOrigin = new Vector2(
                (float)(aButtonTexture.Width / 2),
                (float)(aButtonTexture.Height / 2));

            slotKeyOrigin = new Vector2(
                (float)(emptyKeyTexture.Width / 2),
                (float)(emptyKeyTexture.Height / 2));

            // A single dark pixel at 75% alpha. Draw stretches it over the screen to dim the
            // panels while the reordering message shows.
            dimColorTexture = new Texture2D(this.ScreenManager.GraphicsDevice, 1, 1);
            dimColorTexture.SetData(new[] {
                new Color(0.1f, 0.1f, 0.1f, 0.75f),  
            });

            // A fixed, unscaled point. With the origin set to half the measured text size, the
            // reordering message is centred on it.
            dimMessagePosition.X = 640;
            dimMessagePosition.Y = 360;

            dimMessageOrigin = (this.ScreenManager.menuFont30.MeasureString(MSG_REORDERING) / 2);
        }
        #endregion

        #region Handle Input

        /// <summary>
        /// Handle user input
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // playersBannersInTransition ends up true when any slot's panel is fully up.
            // nonInitalizedUp stays true only if no slot is rising, up or falling. Together they
            // gate the final cancel that returns to the main menu.
            PlayerIndex playerIndex;
            bool playersBannersInTransition = false;
            bool nonInitalizedUp = true;

            //there's a separate branch in the Update() method that takes care of removing the screen etc as
            //PlayerStuffs are getting reordered
            if (!isReordering && !isPreReordering)
            {
                // Digit keys ask for that many keyboard players in total. The chain is else-if, so
                // a digit press takes precedence, and at most one of digit, confirm or cancel is
                // handled per call.
                if (input.IsKeyPress(true, Microsoft.Xna.Framework.Input.Keys.D1, null, out playerIndex))
                {
                    AddMultipleKeyboards(input, 1);
                }
                else if (input.IsKeyPress(true, Microsoft.Xna.Framework.Input.Keys.D2, null, out playerIndex))
                {
                    AddMultipleKeyboards(input, 2);
                }
                else if (input.IsKeyPress(true, Microsoft.Xna.Framework.Input.Keys.D3, null, out playerIndex))
                {
                    AddMultipleKeyboards(input, 3);
                }
                else if (input.PlayerInputConfirmAny(true, out playerIndex))
                {
                    // Any player's confirm lands here. The Enter check below overwrites
                    // playerIndex through its out parameter, so the confirming index is saved
                    // first and restored when the press was not Enter.
                    bool waitingTransitionReady = false;
                    bool isPlayerKeyboard = false;

                    PlayerIndex masterIndex = playerIndex;

                    // Enter is treated as a keyboard confirm. The scan stops at the first slot
                    // that is rising, or at a keyboard slot whose panel is up but not ready, which
                    // Enter then readies; a controller slot in that state is skipped. Otherwise
                    // the lowest idle slot among 0 to 2 is remembered. Example: slot 0 ready with
                    // a controller and slot 1 empty gives openSlotIndex 1.
                    if (input.IsKeyPress(true, Microsoft.Xna.Framework.Input.Keys.Enter, null, out playerIndex))
                    {
                        isPlayerKeyboard = true;
                        int openSlotIndex = -1;

                        //since this is looking for any empty KB slots
                        //we need to make sure that no one else is doing another transition 
                        //as their offset needs to be subtracted.
                        for (int i = 0; i < 4; ++i)
                        {
                            if ((this.playersInitialized[i] && !this.playersReady[i]) ||
                                this.playersMenuRising[i])
                            {
                                if (!this.playersMenuRising[i])
                                {
                                    if (input.inputTypes[i] == InputTypeEnum.Keyboard)
                                    {
                                        this.SetPlayerReady(i);
                                        waitingTransitionReady = true;
                                        break;
                                    }
                                    continue;
                                }
                                waitingTransitionReady = true;
                                break;
                            }
                            else
                            {
                                // An idle slot is neither rising, up, ready nor falling. Slot 3 is
                                // excluded here, so a keyboard join into slot 3 comes only from
                                // the digit keys or from the dictionary path below.
                                if (i < 3 &&
                                    openSlotIndex == -1 &&
                                    !this.playersMenuRising[i] &&
                                    !this.playersInitialized[i] &&
                                    !this.playersReady[i] &&
                                    !this.playersMenuFalling[i])
                                {
                                    openSlotIndex = i;
                                }
                            }
                        }
                        // Joins the keyboard player into the open slot. Both input-type arrays are
                        // set, and the count is raised before RefreshKeyboardAssetFlags so the key
                        // digits are recomputed with it. Then the panel starts rising. This join
                        // makes no PlayerDict entry.
                        if (!waitingTransitionReady && openSlotIndex != -1)
                        {
                            input.inputTypes[openSlotIndex] = InputTypeEnum.Keyboard;
                            this.internalInputTypes[openSlotIndex] = InputTypeEnum.Keyboard;

                            kbInputCount += 1; //increment

                            this.RefreshKeyboardAssetFlags();

                            this.AddCharacter((byte)openSlotIndex);
                            waitingTransitionReady = true;
                        }
                    }
                    else
                    {
                        // Not Enter, so the confirming player's own index is used for the lookup
                        // below.
                        playerIndex = masterIndex;
                    }

                    // Reached for a non-Enter confirm, or for Enter when no slot was busy and none
                    // of slots 0 to 2 was idle.
                    if (!waitingTransitionReady)
                    {
                        // A player already mapped to a slot readies it, but only once its panel
                        // has finished rising and only if it is not ready yet.
                        if (this.PlayerDict.ContainsKey(playerIndex))
                        {
                            int inputPos = (int)this.PlayerDict[playerIndex];
                            if (this.playersInitialized[inputPos] &&
                                !this.playersMenuRising[inputPos] && 
                                !this.playersReady[inputPos])
                            {
                                this.SetPlayerReady(inputPos);
                            }
                        }
                        else
                        {
                            // Unmapped player: joins the lowest slot that is not rising, up or
                            // ready.
                            for (int i = 0; i < 4; ++i)
                            {
                                if (!playersMenuRising[i] &&
                                    !this.playersInitialized[i] &&
                                    !this.playersReady[i])
                                {
                                    // If that lowest slot is still falling, the press is dropped
                                    // rather than trying a later slot, so nobody can join until
                                    // the departing panel has landed.
                                    if (playersMenuFalling[i])
                                    {
                                        //previous Players is in process of leaving scene... return
                                        break;
                                    }

                                    // PlayerDict maps the pressing PlayerIndex to the slot it
                                    // joined. For Enter, isPlayerKeyboard is set; because slots 0
                                    // to 2 were not idle, a keyboard player that joins here lands
                                    // in slot 3, and unlike the open-slot path it gets a
                                    // PlayerDict entry.
                                    this.PlayerDict.Add(playerIndex, (PlayerIndex)i);

                                    if (isPlayerKeyboard)
                                    {
                                        input.inputTypes[i] = InputTypeEnum.Keyboard;
                                        this.internalInputTypes[i] = InputTypeEnum.Keyboard;
                                        
                                        kbInputCount += 1; //increment
                                    }
                                    else
                                    {
                                        input.inputTypes[i] = InputTypeEnum.Controller;
                                        this.internalInputTypes[i] = InputTypeEnum.Controller;
                                    }


                                    this.RefreshKeyboardAssetFlags();

                                    //add character to slot i here...
                                    this.AddCharacter((byte)i);

                                    // Keeps InputState's controller objects in step with the new
                                    // slot. The controller object currently at slot i moves to the
                                    // next slot above i that is not rising, up or ready; failing
                                    // that, it takes the joining player's own index.
                                    InputState inputState = InputState.GetInstance();

                                    //the controller sitting at this position needs to move
                                    //unless there's no free position after it
                                    bool killPlayerPositionZero = true;
                                    int controllerObjIndex = -1;
                                    if (inputState.TryGetControllerObjectByPlayerPosition
                                        ((PlayerIndex)i, out controllerObjIndex))
                                    {
                                       
                                        for (int j = i + 1; j < 4; ++j)
                                        {
                                            if (!playersMenuRising[j] &&
                                                !this.playersInitialized[j] &&
                                                !this.playersReady[j])
                                            {
                                                inputState.controllerObjects
                                                    [controllerObjIndex].inputPlayerIndex = (PlayerIndex)j;
                                                killPlayerPositionZero = false;
                                                break;
                                            }
                                        }
                                        // No free slot above i, so the displaced controller object
                                        // is given the joiner's PlayerIndex, which amounts to a
                                        // swap with the joining player.
                                        if (killPlayerPositionZero)
                                        {
                                            inputState.controllerObjects
                                                    [controllerObjIndex].inputPlayerIndex = playerIndex;
                                        }
                                    }
                                    
                                    // The joining player's own controller object, looked up by its
                                    // real index, is then pointed at slot i.
                                    controllerObjIndex = -1;
                                    if (inputState.TryGetControllerObjectByRealIndex(playerIndex,
                                        out controllerObjIndex))
                                    {
                                        inputState.controllerObjects[controllerObjIndex].inputPlayerIndex =
                                            (PlayerIndex)i;
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
                else if (input.PlayerInputCancelAny(true, out playerIndex))
                {
                    // Cancel mirrors confirm: the index is saved because the Escape check
                    // overwrites it.
                    PlayerIndex masterIndex = playerIndex;
                    // Escape acts only on keyboard slots, searching from slot 3 down. The highest
                    // keyboard slot that is ready is un-readied; otherwise the highest one whose
                    // panel is up is removed. Keyboard slots still rising or falling are passed
                    // over, and one slot changes per press.
                    if (input.IsKeyPress(true, Microsoft.Xna.Framework.Input.Keys.Escape, null, out playerIndex))
                    {
                        //we need to start going down from the top (player[3]) 
                        //to take off the highest keyboard player's Banner
                        for (int i = 3; i >= 0; --i)
                        {
                            if (this.internalInputTypes[i] != InputTypeEnum.Keyboard)
                            {
                                continue;
                            }
                            if (playersReady[i])
                            {
                                this.SetPlayerNotReady(i);
                                break;
                            }
                            else if (playersInitialized[i])
                            {
                                // Clearing playersInitialized at once makes later Escape presses
                                // pass over this slot. Its input type and the keyboard count are
                                // cleared only by UpdateMotion when the fall ends. A PlayerDict
                                // entry exists only if the player joined through the dictionary
                                // path, so a missing entry just ends the search.
                                this.RemoveCharacter((byte)i);
                                playersInitialized[i] = false;
                                
                                if (!this.PlayerDict.ContainsValue((PlayerIndex)i))
                                {
                                    break;
                                }

                                PlayerIndex? key = null;
                                foreach (KeyValuePair<PlayerIndex, PlayerIndex> pair in this.PlayerDict)
                                {
                                    if ((int)pair.Value == i)
                                    {
                                        key = new PlayerIndex?(pair.Key);
                                        break;
                                    }
                                }
                                if (!key.HasValue)
                                {
                                    break;
                                }
                                this.PlayerDict.Remove(key.Value);
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Non-Escape cancel from a mapped player. The first cancel un-readies the
                        // slot. A second cancel removes it, but only when its panel is neither
                        // rising nor falling, and it also drops the player's mapping.
                        playerIndex = masterIndex;
                        if (PlayerDict.ContainsKey(playerIndex))
                        {
                            int row = (int)this.PlayerDict[playerIndex];

                            GameAudio.PlaySFX(SFXtracks.MenuCancel);
                            if (playersReady[row])
                            {
                                this.SetPlayerNotReady(row);
                            }
                            else if (playersInitialized[row] &&
                                !this.playersMenuRising[row] &&
                                !this.playersMenuFalling[row])
                            {
                                this.RemoveCharacter((byte)row);
                                this.playersInitialized[row] = false;
                                this.PlayerDict.Remove(playerIndex);
                            }
                        }
                    }
                }

                // Per-slot pass: any slot that is rising, up or falling clears nonInitalizedUp,
                // and any fully raised slot sets playersBannersInTransition. In Territory, a
                // raised slot that is not ready can also change difficulty.
                for (int i = 0; i < 4; ++i)
                {
                    bool playerButtonTransitionCompleted = false;
                    if (this.playersMenuFalling[i] ||
                        this.playersInitialized[i] ||
                        this.playersMenuRising[i])
                    {
                        nonInitalizedUp = false;
                    }

                    if (!this.playersMenuRising[i] && !this.playersInitialized[i])
                    {

                        if (playerButtonTransitionCompleted)
                        {
                            GameAudio.PlaySFX(SFXtracks.PlayersScreenSelect);
                            AddCharacter((byte)i);
                        }
                    }
                    else if (this.playersInitialized[i])
                    {
                        if (!this.playersMenuRising[i])
                        {
                            playersBannersInTransition = true;
                        }

                        if (!this.isReordering &&
                            !this.isPreReordering &&
                            GlobalSettings.gameMode == GameMode.Territory)
                        {
                            // Input is polled with the slot number as the PlayerIndex. Left picks
                            // the non-novice setting and right the novice one, which DrawPlayer
                            // shows as the stud and noob tabs.
                            if (input.PlayerInputLeft(true, (PlayerIndex)i) &&
                                !this.playersReady[i])
                            {
                                this.SetDifficulty(i, false);
                                GameAudio.PlaySFX(SFXtracks.MenuMove);
                            }
                            if (input.PlayerInputRight(true, (PlayerIndex)i) &&
                                !this.playersReady[i])
                            {
                                this.SetDifficulty(i, true);
                                GameAudio.PlaySFX(SFXtracks.MenuMove);
                            }
                        }

                        if (playerButtonTransitionCompleted)
                        {
                            GameAudio.PlaySFX(SFXtracks.MenuSelect);
                            this.SetPlayerReady(i);
                        }
                    }
                }
            }
            // Leaving for the main menu is allowed only when every slot is empty and idle. Any
            // player's cancel then removes this screen, registers player 0 as the single active
            // player with numPlayers = 1, and loads the main menu.
            if (!isReordering && !isPreReordering && !playersBannersInTransition)
            {
                if (nonInitalizedUp)
                {
                    if (input.PlayerInputCancel(true, null, out playerIndex))
                    {
                        this.ScreenManager.RemoveScreen(this);
                        globalSettings.activePlayers.AddPlayer(0);
                        GlobalSettings.numPlayers = 1;
                        CommonScreenLoads.LoadMainMenu(this.ScreenManager, BackgroundScreenTypeEnum.Simple);
                    }
                }
            }
        }

        /// <summary>
        /// Treats digit key N as a target of N keyboard players in total.
        /// </summary>
        private void AddMultipleKeyboards(InputState input, int numberOfKBs)
        {
            // With too few keyboard players, idle slots are filled from the lowest up, one
            // keyboard player each, until the total reaches N or the slots run out. Example: one
            // keyboard player joined and key 3 pressed gives charactersData = 2, so the two lowest
            // idle slots join; slot 3 can be filled here.
            if (this.kbInputCount < numberOfKBs)
            {
                int charactersData = numberOfKBs - kbInputCount;//the amount of characters to add.
                for (int i = 0; i < 4; ++i)
                {
                    if (!this.playersMenuRising[i] &&
                        !this.playersInitialized[i] &&
                        !this.playersReady[i] &&
                        !this.playersMenuFalling[i])
                    {
                        input.inputTypes[i] = InputTypeEnum.Keyboard;
                        this.internalInputTypes[i] = InputTypeEnum.Keyboard;

                        kbInputCount += 1; //increment

                        this.RefreshKeyboardAssetFlags();

                        this.AddCharacter((byte)i);
                        charactersData -= 1;
                        if (charactersData <= 0)
                        {
                            return;
                        }
                    }
                }
            }
            else
            {
                // With N or more already, up to N keyboard slots whose panels are up and not
                // moving are readied, lowest first. Example: two raised keyboard players and key 2
                // readies both, while key 1 readies only the lower one.
                int charactersData = numberOfKBs;
                for (int i = 0; i < 4; ++i)
                {
                    if (this.playersInitialized[i] &&
                       !this.playersReady[i] &&
                       !this.playersMenuRising[i] &&
                       !this.playersMenuFalling[i] &&
                        this.internalInputTypes[i] == InputTypeEnum.Keyboard)
                    {
                        this.SetPlayerReady(i);
                        charactersData -= 1;
                        if (charactersData <= 0)
                        {
                            return;
                        }
                    }
                }
            }
        }

        #endregion

        #region Update

        /// <summary>
        /// Updates the player panels and the reordering script.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Each frame runs the panel animation, then either the advance check or the current
            // reorder step.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // TimeSpan.Milliseconds gives whole milliseconds, so a 16 ms frame advances the curve
            // parameter by 0.04.
            float riseStep = gameTime.ElapsedGameTime.Milliseconds / 400.0f;
            UpdateMotion(riseStep);

            int initializedCount;
            // The advance check runs only when no reorder step is in progress and the screen has
            // not already advanced. TryStartAdvance may start a reorder itself, which the branch
            // below plays on later frames. After a step ends, this check runs again and either
            // starts the next step or advances.
            if (!IsExiting &&
                !this.hasAdvanced &&
                !this.isReordering &&
                this.AllPlayersReady(out initializedCount))
            {
                TryStartAdvance(initializedCount);
                return;
            }

            //Reordering
            if (this.isReordering)
            {
                this.UpdateScript();
            }
        }

        /// <summary>
        /// Plays the current ScriptItem in three phases spread over frames. Setup moves the input
        /// assignment and starts the source panel falling. The next phase raises the destination
        /// panel once that fall has ended, and the last readies the destination once its panel is
        /// up.
        /// </summary>
        private void UpdateScript()
        {
            //starting script
            if (!currentReorderScript.hasStarted)
            {
                // For a controller player, the PlayerDict entry pointing at the source slot is
                // re-pointed at the destination. When both are found, the controller objects at
                // the two positions swap their slot assignments, so the moved player keeps control
                // of the moved panel.
                if (internalInputTypes[currentReorderScript.currentSlot] == InputTypeEnum.Controller)
                {
                    if (PlayerDict.ContainsValue((PlayerIndex)currentReorderScript.currentSlot))
                    {
                        Dictionary<PlayerIndex, PlayerIndex>.Enumerator pairEnum = 
                            PlayerDict.GetEnumerator();

                        PlayerIndex pi = (PlayerIndex)0;
                        while (pairEnum.MoveNext())
                        {
                            KeyValuePair<PlayerIndex, PlayerIndex> pair = pairEnum.Current;
                            if ((int)pair.Value == currentReorderScript.currentSlot)
                            {
                                pi = pairEnum.Current.Key;
                                // The loop breaks right after writing through the indexer, so
                                // MoveNext is never called after the dictionary has been written.
                                PlayerDict[pi] = (PlayerIndex)currentReorderScript.destinationSlot;
                                break;
                            }
                        }
                    }

                    int controllerObjectIndexSource = -1;
                    InputState tInputState = InputState.GetInstance();
                    if (tInputState.TryGetControllerObjectByPlayerPosition
                                    ((PlayerIndex)currentReorderScript.currentSlot,
                                    out controllerObjectIndexSource))
                    {

                        int controllerObjectIndexDest = -1;
                        if (tInputState.TryGetControllerObjectByPlayerPosition
                                        ((PlayerIndex)(currentReorderScript.destinationSlot),
                                        out controllerObjectIndexDest))
                        {
                            //swap the two controller positions
                            PlayerIndex temp;
                            temp = tInputState.controllerObjects[
                                controllerObjectIndexSource].inputPlayerIndex;

                            tInputState.controllerObjects[
                                controllerObjectIndexSource].inputPlayerIndex =
                                tInputState.controllerObjects[
                                controllerObjectIndexDest].inputPlayerIndex;
                            tInputState.controllerObjects[
                                controllerObjectIndexDest].inputPlayerIndex = temp;
                            
                        }
                    }
                }

                //move the input type from the current slot to the destination slot
                this.internalInputTypes[currentReorderScript.destinationSlot] =
                    this.internalInputTypes[currentReorderScript.currentSlot];
                InputState.GetInstance().inputTypes[currentReorderScript.destinationSlot] =
                    InputState.GetInstance().inputTypes[currentReorderScript.currentSlot];

                // The source type becomes None before its panel falls. When UpdateMotion ends that
                // fall it therefore sees no keyboard type, and kbInputCount is not reduced for a
                // player who is only moving.
                this.internalInputTypes[currentReorderScript.currentSlot] =
                    InputTypeEnum.None;
                InputState.GetInstance().inputTypes[currentReorderScript.currentSlot] =
                    InputTypeEnum.None;

                // The source slot is un-readied and marked not up so it is treated as empty, and
                // RemoveCharacter then starts its fall; that call would be skipped if the panel
                // were rising.
                this.SetPlayerNotReady(currentReorderScript.currentSlot);
                this.playersInitialized[currentReorderScript.currentSlot] = false;
                //startingSlots
                this.RemoveCharacter((byte)currentReorderScript.currentSlot);

                currentReorderScript.hasStarted = true;
                currentReorderScript.deactivatingCurrent = true;
            }
            else
            {
                if (currentReorderScript.deactivatingCurrent)
                {
                    // Waits until the source panel has landed before raising the destination, so
                    // the two animations run one after the other.
                    if (!this.playersMenuFalling[currentReorderScript.currentSlot])
                    {
                        this.AddCharacter((byte)currentReorderScript.destinationSlot);

                        currentReorderScript.deactivatingCurrent = false;
                        currentReorderScript.initalizingDestination = true;
                    }
                }
                else if (currentReorderScript.initalizingDestination)
                {
                    // The destination counts as joined only once its panel is fully up. Then it is
                    // readied and the step ends with wasReordered set, which hands control back to
                    // the advance check in Update.
                    if (this.playersInitialized[currentReorderScript.destinationSlot])
                    {
                        this.SetPlayerReady(currentReorderScript.destinationSlot);

                        currentReorderScript.initalizingDestination = false;
                        currentReorderScript.hasStarted = false;
                        isReordering = false;
                        wasReordered = true;
                    }
                }
            }
        }
        /// <summary>
        /// Local-play overload: not networked, not host, and no player index.
        /// </summary>
        protected virtual void TryStartAdvance(int playerCount)
        {
            TryStartAdvance(playerCount, false, false, null);
        }
        /// <summary>
        /// Does nothing while the slots still need reordering. Otherwise it turns the slot input
        /// types into a keyboard setup: several keyboard players each get a default keyboard map in
        /// slot order, a single one gets AllKeyboard, and with none, slot 0 becomes
        /// ControllerAndAllKeyboard. It then shows the reorder notice or advances.
        /// </summary>
        protected virtual void TryStartAdvance(int playerCount, bool IsNetwork, bool IsHost, PlayerIndex? myPlayerIndex)
        {
            if (!NeedsToBeReordered())
            {
                //decode the input array.  some would have been removed.  
                //push the new info back into InputState.inputTypes([])

                int currentArrayIndex = 0;
                int normalIndex = -1;

                InputTypeEnum[] inputArray = InputState.GetInstance().inputTypes;
                int inputArrayLength = inputArray.Length;

                //New Keyboard information for KB Sharing
                int totalKBcount = 0;
                int firstKBIndex = -1;

                // Counts keyboard slots in the shared InputState array and remembers the lowest
                // one; firstKBIndex stays -1 when there is none.
                for (int i = 0; i < inputArrayLength; ++i)
                {
                    if (inputArray[i] == InputTypeEnum.Keyboard)
                    {
                        ++totalKBcount;
                        if (firstKBIndex == -1)
                        {
                            firstKBIndex = i;
                        }
                    }
                }

                // The n-th keyboard slot, counting from 0 in slot order, gets
                // keyboardMapDefault[n], stored at its own slot index. Example: types Keyboard,
                // Controller, Keyboard, None give keyboardMap[0] = default[0] and keyboardMap[2] =
                // default[1].
                if (totalKBcount > 1)
                {
                    //clear everything
                    PlayerInputMaps.ClearKeyboardMappings();

                    foreach (InputTypeEnum i in inputArray)
                    {
                        if (i == InputTypeEnum.Keyboard)
                        {
                            normalIndex += 1;
                            PlayerInputMaps.keyboardMap[currentArrayIndex] =
                                PlayerInputMaps.keyboardMapDefault[normalIndex];
                        }
                        currentArrayIndex += 1;
                    }
                }
                else if (totalKBcount == 1)
                {
                    // A lone keyboard player gets the whole keyboard, marked in both type arrays.
                    // The message-box Cancel handlers turn it back into Keyboard.
                    InputState.GetInstance().inputTypes[firstKBIndex] =
                        InputTypeEnum.AllKeyboard;
                    this.internalInputTypes[firstKBIndex] =
                        InputTypeEnum.AllKeyboard;
                }
                else
                {
                    // No keyboard player, so slot 0 also receives the keyboard. With the ready
                    // slots contiguous from slot 0, slot 0 holds a player here.
                    InputState.GetInstance().inputTypes[0] = InputTypeEnum.ControllerAndAllKeyboard;
                    this.internalInputTypes[0] = InputTypeEnum.ControllerAndAllKeyboard;
                }

                this.hasAdvanced = true;
                // After a reorder, the dim overlay is dropped and players confirm a notice first.
                // Its Accept handler calls StartAdvance with these same arguments.
                if (wasReordered)
                {
                    wasReordered = false;
                    this.showDim = false;

                    ShowReorderMessage(playerCount, IsNetwork, IsHost, myPlayerIndex, firstKBIndex);
                }
                else
                {
                    StartAdvance(playerCount, IsNetwork, IsHost, myPlayerIndex, firstKBIndex);
                }
            }
        }
        /// <summary>
        /// Records the player count and campaign type, resets any existing world map data, and then
        /// launches story or non-story play. Warning boxes can interrupt either path, and their
        /// Cancel handlers undo the ready state so the lobby resumes.
        /// </summary>
        private void StartAdvance(int playerCount, bool IsNetwork,
                                  bool IsHost, PlayerIndex? myPlayerIndex,
                                  int firstKBIndex)
        {
            GlobalSettings.numPlayers = playerCount;
            // Exactly one player means the single-player campaign; any other count is multiplayer.
            if (playerCount == 1)
            {
                GlobalSettings.currentCampaignType = CampaignTypeEnum.SinglePlayerCampaign;
            }
            else
            {
                GlobalSettings.currentCampaignType = CampaignTypeEnum.MultiPlayerCampaign;
            }
            
            //reset the world map and characters for a new game
            if (AreaMapData.instanceExists())
            {
                // Reset only when an AreaMapData instance already exists; none is created here.
                AreaMapData amd = AreaMapData.GetInstance();
                amd.InitializeWorldMap();
                amd.InitializeCharacters();
            }

            if (GlobalSettings.isStoryMode == true)
            {
                // didShowWarning true means launch now. It starts false if the co-op warning is
                // already open, and it is set false when that warning is shown below, leaving the
                // launch to the box's handlers.
                bool didShowWarning = !isCoopWarningShowing;

                if (this.multiplePlayersRequired)
                {
                    if (playerCount == 1)
                    {
                        // Co-op story with one player: the box offers the single-player story
                        // (Accept) or going back to add players (Cancel).
                        MessageBoxScreen messageBox =
                            new MessageBoxScreen("Cooperative Story can only be played with 2 or more players.\n\n" +
                                                 "Continue: Start the Single Player Story\n" +
                                                 "Back: Add Additional Players", true);

                        this.ScreenManager.AddScreen(messageBox, ControllingPlayer);
                        this.isCoopWarningShowing = true;
                        // Accept forces one player and the single-player campaign, clears all
                        // screens, and opens the opening story for player one.
                        messageBox.Accepted += delegate(object e, PlayerIndexEventArgs i)
                        {
                            GlobalSettings.numPlayers = 1;
                            GlobalSettings.currentCampaignType = CampaignTypeEnum.SinglePlayerCampaign;
                            this.ScreenManager.RemoveAllScreens();
                            this.ScreenManager.AddScreen(new LevelDescriptionScreen(LevelDescription.GetInstance().openingStory, false),
                                (PlayerIndex?)PlayerIndex.One);
                            this.ExitScreen();
                        };
                        // Cancel un-readies every slot, turns a lone AllKeyboard slot back into
                        // Keyboard, and clears the advance flags. Update can then call
                        // TryStartAdvance again once everyone re-readies.
                        messageBox.Cancelled += delegate(object e, PlayerIndexEventArgs i)
                        {
                            for (int j = 0; j < 4; ++j)
                            {
                                this.SetPlayerNotReady(j);
                            }
                            if (this.kbInputCount == 1) //If only one keyboard player, revert to internal controller type
                            {
                                InputState.GetInstance().inputTypes[firstKBIndex] = InputTypeEnum.Keyboard;
                                this.internalInputTypes[firstKBIndex] = InputTypeEnum.Keyboard;
                            }

                            isCoopWarningShowing = false;
                            this.hasAdvanced = false;
                            this.showDim = false;
                        };
                        didShowWarning = false;
                    }
                }
                if (didShowWarning)
                {
                    this.ScreenManager.RemoveAllScreens();

                    //if one player, play original version
                    //if multiple players, play new 'fake' prologue
                    bool playIntro = DataManagement.GetGameOptionBool("multiplePlaysEnabled", true);
                    // When the multiplePlaysEnabled option is false, the intro still plays if
                    // playedIntroMP is not yet set. With two or more keyboard players, the
                    // keyboard variant of the opening is used so its overlays can mark each
                    // keyboard player.
                    if (kbInputCount > 1)
                    {
                        StorySequence intro = null;
                        if (!playIntro)
                        {
                            playIntro = !DataManagement.GetGameOptionBool("playedIntroMP", false);
                        }

                        if (playIntro)
                        {
                            intro = LevelDescription.GetInstance().openingStoryWithKeyboard;
                        }
                        else
                        {
                            intro = LevelDescription.GetInstance().keyboardOverlayNoOpeningStory;
                        }

                        //hacking some code to apply KB colors
                        OverlaySplashScreen openingScreen =
                            (OverlaySplashScreen)(intro.elements[0]);
                        // The sequence's first element is cast to OverlaySplashScreen, so it must
                        // be one. Overlays are keyed 1, 2 and so on in keyboard order and tinted
                        // with the slot's player colour, and a non-keyboard slot deactivates the
                        // next unused key. Example: Keyboard, Controller, Keyboard, None activates
                        // 1, deactivates 2, activates 2, then deactivates 3.
                        string key;
                        int currentCount = 1;
                        for (int i=0;i<4;++i)
                        {
                            if (internalInputTypes[i] == InputTypeEnum.Keyboard)
                            {
                                key = currentCount.ToString();
                                openingScreen.ActivateOverlay(key);
                                openingScreen.SetOverlayTint(key, Tom.playerColors[i]);
                                currentCount += 1;
                            }
                            else
                            {
                                openingScreen.DeActivateOverlay(currentCount.ToString());
                            }
                        }
                        this.ScreenManager.AddScreen(new LevelDescriptionScreen(intro, true),
                            (PlayerIndex?)PlayerIndex.One);
                    }
                    else
                    {
                        // With zero or one keyboard player, the opening story plays if allowed and
                        // is recorded as played with an immediate save; otherwise co-op story
                        // starts directly. The keyboard branch above does not record
                        // playedIntroMP.
                        if (!playIntro)
                        {
                            playIntro = !DataManagement.GetGameOptionBool("playedIntroMP", false);
                        }
                            if (playIntro)
                            {
                                StorySequence screen = LevelDescription.GetInstance().openingStory;

                                this.ScreenManager.AddScreen(new LevelDescriptionScreen(screen, false),
                                  (PlayerIndex?)PlayerIndex.One);
                            
                                DataManagement.SetGameOption("playedIntroMP", true);
                                DataManagement.Save(false);
                            }
                            else
                            {
                                GameModeLaunchScreen.LaunchCoOpStory();
                            }
                    }

                    // Leaves the lobby after the launch; not reached while the co-op warning box
                    // is waiting for a choice.
                    this.ExitScreen();
                }
            }
            else
            {
                // Non-story play; any message box here is controlled by player one.
                ControllingPlayer = (PlayerIndex?)PlayerIndex.One;
                // Fewer than two players gets a warning box that opens only once, and the method
                // stops here until a choice is made. Accept launches local versus or the networked
                // room, and Cancel rolls back as in the story path.
                if (playerCount < 2)
                {
                    if (!this.isTerritoryWarningShowing)
                    {
                        MessageBoxScreen messageBox =
                            new MessageBoxScreen(
                                "Territory is meant for 2 or more players\n" +
                                "But don't let us stop you...", true);
                        this.ScreenManager.AddScreen(messageBox, ControllingPlayer);
                        this.isTerritoryWarningShowing = true;
                        messageBox.Accepted += delegate(object e, PlayerIndexEventArgs i)
                        {
                            this.ScreenManager.RemoveAllScreens();
                            if (!IsNetwork)
                            {
                                GameModeLaunchScreen.LaunchVersus();
                            }
                            else
                            {
                                // myPlayerIndex must hold a value whenever IsNetwork is true,
                                // because .Value is read here and below.
                                CommonScreenLoads.LoadElimRoomMenuScreenNetworked(IsHost, myPlayerIndex.Value);
                            }
                        };
                        messageBox.Cancelled += delegate(object e, PlayerIndexEventArgs i)
                        {
                            for (int j = 0; j < 4; ++j)
                            {
                                this.SetPlayerNotReady(j);
                            }
                            if (this.kbInputCount == 1) //If only one keyboard player, revert to internal controller type
                            {
                                InputState.GetInstance().inputTypes[firstKBIndex] = InputTypeEnum.Keyboard;
                                this.internalInputTypes[firstKBIndex] = InputTypeEnum.Keyboard;
                            }

                            this.isTerritoryWarningShowing = false;
                            this.hasAdvanced = false;
                            this.showDim = false;
                        };

                    }
                    return;
                }

                // Local play clears all screens. It then either shows the territory story with
                // keyboard overlays, for two or more keyboard players, or goes straight to versus.
                // Networked play opens the room through LoadElimRoomMenuScreenNetworked instead.
                if (!IsNetwork)
                {
                    this.ScreenManager.RemoveAllScreens();

                    //regardless of menu, if 2+ Players with KBS, use fake prologue
                    //else just launch the Battle Mode menu
                    if (kbInputCount > 1)
                    {
                        // Same overlay keying and tinting as in the story path above.
                        StorySequence intro = LevelDescription.GetInstance().territoryStory;

                        //hacking some code to apply KB colors
                        OverlaySplashScreen openingScreen =
                            (OverlaySplashScreen)(intro.elements[0]);
                        string key;
                        int currentCount = 1;
                        for (int i = 0; i < 4; ++i)
                        {
                            if (internalInputTypes[i] == InputTypeEnum.Keyboard)
                            {
                                key = currentCount.ToString();
                                openingScreen.ActivateOverlay(key);
                                openingScreen.SetOverlayTint(key, Tom.playerColors[i]);
                                currentCount += 1;
                            }
                            else
                            {
                                openingScreen.DeActivateOverlay(currentCount.ToString());
                            }
                        }

                        this.ScreenManager.AddScreen(new LevelDescriptionScreen(intro, true),
                                  (PlayerIndex?)PlayerIndex.One);
                    }
                    else
                    {
                        GameModeLaunchScreen.LaunchVersus();
                    }
                }
                else
                {
                    CommonScreenLoads.LoadElimRoomMenuScreenNetworked(IsHost, myPlayerIndex.Value);
                }

                // Removes this screen after the launch calls; reached only with at least two
                // players.
                this.ScreenManager.RemoveScreen(this);
            }
        }
        /// <summary>
        /// Tells players their slots were moved; Accept continues into StartAdvance with the
        /// arguments captured here.
        /// </summary>
        private void ShowReorderMessage(int playerCount, bool IsNetwork,
                                        bool IsHost, PlayerIndex? myPlayerIndex,
                                        int firstKBIndex)
        {
            MessageBoxScreen messageBox =
                new MessageBoxScreen(
                    "Players Re-Ordered", true);
            this.ScreenManager.AddScreen(messageBox, ControllingPlayer);
            messageBox.Accepted += delegate(object e, PlayerIndexEventArgs i)
            {
                this.StartAdvance(playerCount, IsNetwork, IsHost, myPlayerIndex, firstKBIndex);
            };
            // Cancel un-readies all slots, turns a lone AllKeyboard slot back into Keyboard, and
            // resets the keyboard mapping that TryStartAdvance assigned. It then clears the
            // advance flags so the lobby runs again.
            messageBox.Cancelled += delegate(object e, PlayerIndexEventArgs i)
            {
                for (int j = 0; j < 4; ++j)
                {
                    this.SetPlayerNotReady(j);
                }

                if (this.kbInputCount == 1) //If only one keyboard player, revert to internal controller type
                {
                    InputState.GetInstance().inputTypes[firstKBIndex] = InputTypeEnum.Keyboard;
                    this.internalInputTypes[firstKBIndex] = InputTypeEnum.Keyboard;
                }

                PlayerInputMaps.ResetKeyboardMapping();
                this.hasAdvanced = false;
                this.showDim = false;
            };
        }

        /// <summary>
        /// for every one ready(true) after someone not ready(false)
        /// one step of re-ordering is necessary
        /// </summary>
        private bool NeedsToBeReordered()
        {
            // While a step is already running, the answer is simply true.
            if (!isReordering)
            {
                // Scans slots 0 to 3 for a ready slot that follows any unready one. Example: ready
                // flags true, false, true, false find the gap at slot 2, while true, true, false,
                // false need nothing. Since AllPlayersReady has already passed, the unready slots
                // here are empty ones.
                bool lookingForTrue = false;
                for (int i = 0; i < 4; ++i)
                {
                    if (!playersReady[i])
                    {
                        lookingForTrue = true;
                    }
                    else if (lookingForTrue)
                    {
                        // If BuildReorderScript cannot start yet because a panel is falling, this
                        // still returns true. TryStartAdvance then does nothing, and Update tries
                        // again on later frames.
                        if (BuildReorderScript())
                        {
                            isReordering = true;
                            this.showDim = true;
                        }
                        return true;
                    }
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// Waits for every falling panel to land, setting isPreReordering in the meantime. It then
        /// picks a single move: the lowest empty slot among 0 to 2 receives the lowest occupied
        /// slot above it.
        /// </summary>
        private bool BuildReorderScript()
        {
            for (int i = 0; i < 4; ++i)
            {
                if (playersMenuFalling[i])
                {
                    isPreReordering = true;
                    return false;
                }
            }
            isPreReordering = false;

            bool scriptFound = false;
            // Emptiness is judged from internalInputTypes, not from the ready flags. Example:
            // types Controller, None, None, Keyboard give a step from slot 3 to slot 1, after
            // which Controller, Keyboard, None, None needs no more steps.
            for (int i = 0; i < 3; ++i)
            {
                if (this.internalInputTypes[i] == InputTypeEnum.None)
                {
                    int pIndexDelta = 1;

                    for (int j = i + 1; j < 4; ++j)
                    {
                        if (this.internalInputTypes[j] !=
                            InputTypeEnum.None)
                        {
                            currentReorderScript = new ScriptItem(j, i);
                            scriptFound = true;
                            break;
                        }
                        ++pIndexDelta;
                    }

                    if (scriptFound)
                    {
                        break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The panel height follows the curve 4t² − 3t³ on the way up and 3.6t² − 2.6t³ on the way
        /// down. Both give 0 at t = 0 and 1 at t = 1. A panel counts as fully up once the curve
        /// reaches 1, which gives playerMenuY = 512 × ScreenScale.
        /// </summary>
        protected void UpdateMotion(float elapsedTime)
        {
            // Advances every moving panel by one frame's step of the curve parameter.
            for (int i = 0; i < 4; ++i)
            {
                if (this.playersMenuRising[i])
                {
                    this.playersMenuRisingParam[i] += elapsedTime;
                    float t = this.playersMenuRisingParam[i];

                    //taken from LevelScreen
                    float h01 = 4 * (t) * (t) - 3 * (t * t * t);
                    // The rise curve passes 1 before t = 1, first reaching it near t = 0.77, so it
                    // is clamped and the slot becomes initialized on that frame. With 0.04 steps,
                    // t = 0.76 gives about 0.994 and t = 0.80 about 1.024, so the panel finishes
                    // on its 20th frame.
                    if (h01 >= 1.0f)
                    {
                        h01 = 1.0f;

                        this.playersMenuRising[i] = false;
                        this.playersInitialized[i] = true;
                    }

                    this.playerMenuY[i] = h01 * MaxMenuY * GlobalSettings.ScreenScale;
                }
                //same calculus, but in reverse
                else if (this.playersMenuFalling[i])
                {
                    // The fall starts from whatever t the rise stopped at and counts down.
                    this.playersMenuRisingParam[i] -= elapsedTime;
                    float t = this.playersMenuRisingParam[i];

                    float h01 = 3.6f * (t) * (t) - 2.6f * (t * t * t);
                    // When the fall ends, the slot is emptied. A keyboard player gives back its
                    // keyboard map number and its place in the count, both type arrays become
                    // None, and the key digits are recomputed. The keyboard test reads the shared
                    // InputState array.
                    if (h01 <= 0.0f)
                    {
                        h01 = 0.0f;

                        this.playersMenuFalling[i] = false;

                        InputState inputState = InputState.GetInstance();
                        if (inputState.inputTypes[i] == InputTypeEnum.Keyboard)
                        {
                            this.internalKeyboardSlotMapping[i] = -1;
                            this.kbInputCount -= 1;
                        }
                        inputState.inputTypes[i] = InputTypeEnum.None;
                        this.internalInputTypes[i] = InputTypeEnum.None;
                        this.RefreshKeyboardAssetFlags();
                    }

                    this.playerMenuY[i] = h01 * MaxMenuY * GlobalSettings.ScreenScale;

                }
            }
        }

        /// <summary>
        /// Starts raising a slot's panel and registers the slot in the shared active-player list.
        /// It does nothing while that slot's panel is falling. Callers set the slot's input types
        /// themselves.
        /// </summary>
        protected virtual void AddCharacter(byte playerIndex)
        {
            if (!this.playersMenuFalling[playerIndex])
            {
                GameAudio.PlaySFX(SFXtracks.PlayerPanelUp);
                this.playersMenuRising[playerIndex] = true;

                globalSettings.activePlayers.AddPlayer(playerIndex);
            }
        }

        /// <summary>
        /// Starts lowering a slot's panel and unregisters the slot; ignored while the panel is
        /// rising. Callers clear playersInitialized themselves.
        /// </summary>
        protected virtual void RemoveCharacter(byte playerIndex)
        {
            if (!this.playersMenuRising[playerIndex])
            {
                GameAudio.PlaySFX(SFXtracks.PlayerPanelDown);
                this.playersMenuFalling[playerIndex] = true;

                globalSettings.activePlayers.RemovePlayer(playerIndex);
            }
        }

        /// <summary>
        /// Overridable hooks; here they only set or clear the slot's ready flag.
        /// </summary>
        protected virtual void SetPlayerReady(int playerIndex)
        {
            this.playersReady[playerIndex] = true;
        }
        protected virtual void SetPlayerNotReady(int playerIndex)
        {
            this.playersReady[playerIndex] = false;
        }

        /// <summary>
        /// Returns true only when at least one slot is up, every raised slot is ready and no panel
        /// is rising, counting the raised slots into initializedCount. Falling slots are ignored.
        /// Example: ready, empty, rising, empty returns false at slot 2.
        /// </summary>
        protected virtual bool AllPlayersReady(out int initializedCount)
        {
            initializedCount = 0;
            for (int i = 0; i < 4; ++i)
            {
                if (playersInitialized[i])
                {
                    if (!this.playersReady[i])
                    {
                        return false;
                    }
                    initializedCount += 1;
                }
                else if (this.playersMenuRising[i])
                {
                    return false;
                }
            }
            if (initializedCount > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// true marks the slot as novice; the array is indexed by slot.
        /// </summary>
        protected virtual void SetDifficulty(int playerIndex, bool isNovice)
        {
            globalSettings.playerNovice[playerIndex] = isNovice;
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the background faded with the screen transition, then the four slot panels. While
        /// showDim is set, the dark overlay and the centred reordering message come last so they
        /// cover the panels.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Fade the popup alpha during transitions.
            ScreenManager.SpriteBatch.Begin();

            // Premultiplied white carrying TransitionAlpha, so the background fades with the
            // transition; the panels are drawn with plain white.
            Color color = Color.White;
            color.A = TransitionAlpha;
            color = CommonGraphicRoutines.PreMultiplyAlpha(color);

            ScreenManager.SpriteBatch.Draw(background,
                new Rectangle(0, 0, (int)(background.Width * GlobalSettings.ScreenScale),
                    (int)(background.Height * GlobalSettings.ScreenScale)), color);


            for (int i = 0; i < 4; ++i)
            {
                DrawPlayer(i, ScreenManager.SpriteBatch);
            }

            if (this.showDim)
            {
                ScreenManager.SpriteBatch.Draw(dimColorTexture, grayedOutRectangle, Color.White);
                ScreenManager.SpriteBatch.DrawString(
                    this.ScreenManager.menuFont30, MSG_REORDERING,
                    dimMessagePosition, Color.White, 0,
                    dimMessageOrigin, 1.0f, SpriteEffects.None, 0);
            }

            ScreenManager.SpriteBatch.End();
        }

        /// <summary>
        /// Draws one slot in order: panel and label, the Campaign input icon, avatar, join prompt,
        /// Territory difficulty tab, and the READY line, so later items paint over earlier ones.
        /// </summary>
        private void DrawPlayer(int playerIndex, SpriteBatch spriteBatch)
        {
            Texture2D panTex, tabTex;
            Texture2D labelTex = this.playerLabelTextures[playerIndex];
            Texture2D aTex = this.ScreenManager.A_Button;

            //territory uses novice/stud buttons
            if (GlobalSettings.gameMode == GameMode.Territory)
            {
                // Territory: the tab follows the novice flag. The selected tab and the coloured
                // panel appear only when the slot is ready; otherwise the clear panel is used.
                if (globalSettings.playerNovice[playerIndex])
                {
                    if (this.playersReady[playerIndex])
                    {
                        tabTex = noobTabSelected;
                        panTex = panelTextures[playerIndex];
                    }
                    else
                    {
                        tabTex = noobTab;
                        panTex = clearPanelTexture;
                    }
                }
                else
                {
                    if (this.playersReady[playerIndex])
                    {
                        tabTex = studTabSelected;
                        panTex = panelTextures[playerIndex];
                    }
                    else
                    {
                        tabTex = studTab;
                        panTex = clearPanelTexture;
                    }
                }
            }
            //and everyone else uses KB/GP icons
            else
            {
                // Other modes draw no tab; the coloured panel still marks a ready slot.
                tabTex = null;

                if (this.playersReady[playerIndex])
                {
                    panTex = panelTextures[playerIndex];
                }
                else
                {
                    panTex = clearPanelTexture;
                }
            }

            
            // Example at ScreenScale 1: slot 2 has x = 128 + 512 = 640. y is the viewport's bottom
            // edge, and animY runs from MaxMenuY × scale for a lowered panel to 0 for a raised
            // one.
            int x = (int)(XOffset + playerIndex * PlayerOffset *
                GlobalSettings.ScreenScale);

            int y = (int)(this.ScreenManager.GraphicsDevice.Viewport.Height);
            float panelIdleY = MaxMenuY * GlobalSettings.ScreenScale;
            float animY = panelIdleY - this.playerMenuY[playerIndex];
            float charY = animY + TomYOffset;

            spriteBatch.Draw(panTex, new Vector2(
                x, y - panTex.Height + animY),
                null, Color.White, 0f, Vector2.Zero,
                GlobalSettings.ScreenScale, SpriteEffects.None, 0);

            spriteBatch.Draw(labelTex, new Vector2(
                x, y - panTex.Height + animY), null,
                Color.White, 0f, Vector2.Zero,
                GlobalSettings.ScreenScale, SpriteEffects.None, 0);

            // Only Campaign shows how each slot is controlled. A lone keyboard player gets the
            // slot's tinted keyboard icon. With several, each gets the key diagram for its
            // keyboard map number 0 to 2, and any other number draws nothing. Controller slots get
            // the gamepad icon.
            if (GlobalSettings.gameMode == GameMode.Campaign)
            {
                if (this.internalInputTypes[playerIndex] != InputTypeEnum.None)
                {
                    if (this.internalInputTypes[playerIndex] == InputTypeEnum.Keyboard)
                    {
                        if (this.kbInputCount == 1)
                        {
                            spriteBatch.Draw(this.kbTextures[playerIndex], new Vector2(
                                x, y - panTex.Height + animY), null,
                                Tom.playerColorsSubtle[playerIndex], 0f, Vector2.Zero,
                                GlobalSettings.ScreenScale, SpriteEffects.None, 0);
                        }
                        else
                        {
                            Texture2D t = null;
                            switch (this.internalKeyboardSlotMapping[playerIndex])
                            {
                                case 0:
                                    t = this.player1KeysTexture;
                                    break;
                                case 1:
                                    t = this.player2KeysTexture;
                                    break;
                                case 2:
                                    t = this.player3KeysTexture;
                                    break;
                                default: // -1 will fall into this..
                                    break;
                            }
                            if (t != null)
                            {
                                spriteBatch.Draw(t, new Vector2(
                                x, y - panTex.Height + animY), null,
                                Tom.playerColorsSubtle[playerIndex], 0f, Vector2.Zero,
                                GlobalSettings.ScreenScale, SpriteEffects.None, 0);
                            }
                        }
                    }
                    else
                    {
                        spriteBatch.Draw(gpTextures[playerIndex],
                            new Vector2(x, y - panTex.Height + animY), null,
                            Color.White, 0f, Vector2.Zero, GlobalSettings.ScreenScale,
                            SpriteEffects.None, 0);
                    }
                }
            }

            spriteBatch.Draw(menuAvatars[playerIndex],
                new Vector2(x, charY), null, Color.White, 0f, Vector2.Zero,
                GlobalSettings.ScreenScale, SpriteEffects.None, 0);

            // The join prompt is drawn only while the curve parameter is exactly 0, which holds
            // for a panel that has not risen since the screen was created.
            if (this.playersMenuRisingParam[playerIndex] == 0)
            {
                Texture2D pressStart = pressStartTextures[playerIndex];
                Vector2 slotAPosition = slotAPositions[playerIndex];
                // An empty slot 3 with no key digit uses the blue prompt and the alternate
                // A-button spot.
                if (playerIndex == 3 &&
                    this.internalInputTypes[playerIndex] == InputTypeEnum.None &&
                    this.emptyKeyAssetNumberIndex[playerIndex] == -1)
                {
                    pressStart = pressBlueTexture;
                    slotAPosition = slot4APosition;
                }

                spriteBatch.Draw(pressStart, pressStartRect[playerIndex],
                    Color.White);

                spriteBatch.Draw(this.ScreenManager.AButton,
                    slotAPosition, null, Color.White,
                    0f, slotAButtonOrigin, 1.0f, SpriteEffects.None, 0);

                // The key icon and its digit are drawn only for positive numbers.
                if (this.emptyKeyAssetNumberIndex[playerIndex] > 0)
                {
                    spriteBatch.Draw(this.emptyKeyTexture,
                        slotKeyPositions[playerIndex], null, Color.White,0f,
                        slotKeyOrigin, 1.0f, SpriteEffects.None, 0);

                    spriteBatch.DrawString(this.ScreenManager.menuFont30, 
                        this.emptyKeyAssetNumberIndex[playerIndex].ToString(),
                        slotKeyValuePositions[playerIndex], Color.Black,
                        0f, Vector2.Zero, 0.75f, SpriteEffects.None, 0);
                }
            }

            // tabTex is set only in the Territory branch above, so this draw must stay under the
            // same mode check.
            if (GlobalSettings.gameMode == GameMode.Territory)
            {
                spriteBatch.Draw(tabTex, new Rectangle(x, y - (int)
                    (tabTex.Height * GlobalSettings.ScreenScale) + (int)charY,
                    (int)(tabTex.Width * GlobalSettings.ScreenScale),
                    (int)(tabTex.Height * GlobalSettings.ScreenScale)), Color.White);
            }


            // The READY line sits 585 pixels, unscaled, below the panel offset. An unready slot
            // shows the text after the button for its input type: controller types get the pad A
            // button, and every other type the keyboard key image. A ready slot shows only the
            // text, shifted right.
            float readyItemY = 585;
            if (!this.playersReady[playerIndex])
            {
                Vector2 textVec = new Vector2(
                    x + aTex.Width + 38,
                    animY + readyItemY + 0.25f * aTex.Height);

                spriteBatch.DrawString(this.ScreenManager.Font, MSG_READY,
                    textVec,
                    colorReadyText, 0f, Vector2.Zero, 0.8f,
                    SpriteEffects.None, 0);
                if (internalInputTypes[playerIndex] == InputTypeEnum.Controller ||
                    internalInputTypes[playerIndex] == InputTypeEnum.ControllerAndAllKeyboard)
                {
                    spriteBatch.Draw(this.ScreenManager.AButton, new Vector2(
                        x + 44,
                        animY + readyItemY),
                        null, Color.White, 0f, Vector2.Zero, GlobalSettings.ScreenScale,
                        SpriteEffects.None, 0);

                }
                else
                {
                    spriteBatch.Draw(this.ScreenManager.KEY_AButton, new Vector2(
                        x + 45,
                        animY + readyItemY),
                        null, Color.White, 0f, Vector2.Zero, GlobalSettings.ScreenScale,
                        SpriteEffects.None, 0);
                }
            }
            else
            {
                spriteBatch.DrawString(this.ScreenManager.Font, MSG_READY, new Vector2(
                    x + 85,
                    animY + readyItemY + 0.25f * aTex.Height), colorReadyText,
                    0f, Vector2.Zero, 0.8f, SpriteEffects.None, 0);

            }
        }

        private void DrawGamer(int playerNum)
        {
        }

        /// <summary>
        /// Returns the colour with its alpha replaced by TransitionAlpha, premultiplied.
        /// </summary>
        private Color FadeAlphaDuringTransition(Color color)
        {
            return CommonGraphicRoutines.PreMultiplyAlpha(
                new Color(color.R, color.G, color.B, TransitionAlpha));

        }


        /// <summary>
        /// This method handles changing the emptyKeyAssetNumber information
        /// as soon as any Keyboard input information is changed.
        /// 
        /// Numbers 1-3 are handed out to the empty slots (-1 = none shown),
        /// then every keyboard player gets its keyboard map slot.
        /// </summary>
        private void RefreshKeyboardAssetFlags()
        {
            //any part of three is possible
            if (kbInputCount < 4)
            {
                // Count is the next digit to hand out and grows past each keyboard slot. An empty
                // slot at or below index kbInputCount jumps Count ahead to leave room for existing
                // keyboard players, and HigherThanMePosCount records that jump so a later keyboard
                // slot does not add to Count again.
                int Count = 1;
                int HigherThanMePosCount = 0;

                for (int i = 0; i < 4; ++i)
                {
                    // Controller and keyboard slots never show a digit.
                    if (this.internalInputTypes[i] == InputTypeEnum.Controller)
                    {
                        this.emptyKeyAssetNumberIndex[i] = -1;
                    }
                    else if (this.internalInputTypes[i] == InputTypeEnum.Keyboard)
                    {
                        this.emptyKeyAssetNumberIndex[i] = -1;
                        if (HigherThanMePosCount == 0)
                        {
                            Count += 1;
                        }
                        else
                        {
                            HigherThanMePosCount -= 1;
                            if (HigherThanMePosCount < 0)
                            {
                                HigherThanMePosCount = 0;
                            }
                        }
                    }
                    else if (kbInputCount < 3)
                    {
                        // Empty slot with fewer than three keyboard players. Trace with none and
                        // all slots empty: slot 0 takes 1, slot 1 takes 2, slot 2 takes 3, and
                        // slot 3 finds Count = 4 and gets -1. With one keyboard player in slot 0,
                        // Count is already 2, so slot 1 shows 2, slot 2 shows 3 and slot 3 gets
                        // -1.
                        if (Count <= 3)
                        {
                            if (i > kbInputCount)
                            {
                                this.emptyKeyAssetNumberIndex[i] = Count++;
                            }
                            else
                            {
                                // Example of the jump: slot 0 empty and slot 1 keyboard with
                                // kbInputCount 1. Slot 0 gets 1 + 1 = 2 and sets
                                // HigherThanMePosCount, slot 1 only uses up that mark, and slot 2
                                // shows 3, giving 2, -1, 3, -1.
                                Count += kbInputCount - i;
                                this.emptyKeyAssetNumberIndex[i] = Count++;
                                HigherThanMePosCount += 1;
                            }
                        }
                        else
                        {
                            this.emptyKeyAssetNumberIndex[i] = -1;
                        }
                    }
                    else
                    {
                        // With three keyboard players, no empty slot shows a digit or keeps a
                        // keyboard map number.
                        this.emptyKeyAssetNumberIndex[i] = -1;
                        this.internalKeyboardSlotMapping[i] = -1;
                    }
                }
            }
            //else == 4
            else
            {
                // Four keyboard players: no digits anywhere.
                this.emptyKeyAssetNumberIndex[0] = -1;
                this.emptyKeyAssetNumberIndex[1] = -1;
                this.emptyKeyAssetNumberIndex[2] = -1;
                this.emptyKeyAssetNumberIndex[3] = -1;
            }

            // Keyboard slots get keyboard map numbers 0, 1, 2 and so on in slot order, and
            // DrawPlayer uses them to pick the key diagram.
            int currKeyboardIndex = 0;
            for (int i = 0; i < 4; ++i)
            {
                if (this.internalInputTypes[i] == InputTypeEnum.Keyboard)
                {
                    this.internalKeyboardSlotMapping[i] = currKeyboardIndex++;
                }
            }
        }
        #endregion
    }
}
