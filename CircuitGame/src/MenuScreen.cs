/*
 * Provides a base for menu screens that keep an ordered list of MenuEntry items and an index of
 * the selected one. HandleInput polls keyboard and pad input each frame, while
 * ThumbstickInputDetected gets left-stick directions as events from the shared InputState
 * singleton; both move the selection with wrap-around, skipping entries that are not Focusable.
 * Select, increment and decrement go to the selected entry through virtual hooks that derived
 * screens can override. The screens must be set up in order: the constructor subscribes to stick
 * events, Initialize needs ScreenManager to build the button prompts, LoadContent loads the
 * textures shared by all menu screens once and calls Refresh, and UnloadContent unsubscribes. Draw
 * layers the button bar, side bar, entries, title, title image and prompts, and slides them with
 * transitionOffset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CircuitGame.HelperRoutines;

namespace CircuitGame
{
    /// <summary>
    /// Base class for screens that contain a menu of options. The user can
    /// move up and down to select an entry, or cancel to back out of the screen.
    /// </summary>
    public abstract class MenuScreen : GameScreen
    {
        /// <summary>
        /// These textures are static, so one copy serves every menu screen. LoadContent fills them
        /// only while sideBar is still null.
        /// </summary>
        public static Texture2D imageBorder;
        public static Texture2D hlBarDefault;
        public static Texture2D hlBarMainMenu;
        public static Texture2D hlBarExtrasVideo;

        // --------------
        //      Fields

        public IList<MenuEntry> MenuEntries
        {
            // Returns the live list, not a copy, so derived screens add entries through it. List
            // order is both the drawing order from top to bottom and the index space used by
            // selectedEntry.
            get { return menuEntries; }
        }
        List<MenuEntry> menuEntries = new List<MenuEntry>();

        /// <summary>
        /// Assigning a value through the menuLayout property also moves col2Position to suit that
        /// layout.
        /// </summary>
        public enum MenuLayoutEnum
        {
            Default, Table, ImageTable, ListWithImageBox
        }

        // Menu navigation
        public int selectedEntry = 0;

        /// <summary>
        /// To allow stick navigation as well as keyboard navigation
        /// if it makes sense for the particular menu.
        /// </summary>
        public bool NavigatableMenu = true;
        /// <summary>
        /// The field initializer runs before the constructor body, so the constructor passes 0.25
        /// to StartMonitoringLeftThumbstick. Changing this field after construction does not change
        /// monitoring that has already started.
        /// </summary>
        public float thumbstickMovementThreshold = 0.25f;

        // used for random access on column positions
        public float col1Position = 125f;
        /// <summary>
        /// col2Position is overwritten whenever menuLayout is set to anything but Default.
        /// </summary>
        public float col2Position = 425f;
        public float col3Position = 625f;
        public float col4Position = 825f;

        /// <summary>
        /// Draw centres this title on titlePosition and skips it when it is null or empty.
        /// </summary>
        protected string menuTitle;

        /// <summary>
        /// When true, the pause input also takes the OnCancel path in HandleInput.
        /// </summary>
        public bool isPauseInputLikeCancel = false;

        public enum ActionOnCancelEnum
        {
            Close, ReturnToPreviousScreen, ReturnToMainMenu
        }

        public ActionOnCancelEnum actionOnCancel = ActionOnCancelEnum.Close;

        // used when drawing our picture next to the menu items
        private MenuLayoutEnum _menuLayout;
        /// <summary>
        /// Table puts col2Position back to its initial 425, ImageTable moves it to 250 and
        /// ListWithImageBox to 565.
        /// </summary>
        public MenuLayoutEnum menuLayout
        {
            get
            {
                return _menuLayout;
            }
            set
            {
                _menuLayout = value;

                switch (value)
                {
                    case MenuLayoutEnum.Default:
                        // Default leaves col2Position as it is, including any value set by an
                        // earlier layout.
                        break;

                    case MenuLayoutEnum.Table:
                        col2Position = 425f;
                        break;

                    case MenuLayoutEnum.ImageTable:
                        col2Position = 250f;
                        break;

                    case MenuLayoutEnum.ListWithImageBox:
                        col2Position = 565f;  // 785 - 220(the title width)
                        break;
                }
            }
        }

        /// <summary>
        /// Each value matches one of the static highlight textures hlBarDefault, hlBarMainMenu and
        /// hlBarExtrasVideo. The field below defaults to MainMenuBar.
        /// </summary>
        public enum HighlightBarTypeEnum
        {
            DefaultBar, MainMenuBar, ExtraVideoBar
        }

        /// <summary>
        /// These read-only defaults are what Refresh copies into the working positions below. A
        /// derived screen can move the working copies, and Refresh puts them back.
        /// </summary>
        protected readonly Vector2 titlePositionBase = new Vector2(426, 80);
        protected readonly Vector2 menuItemStartingPositionBase = new Vector2(125, 260);
        protected readonly Vector2 buttonBarPositionBase = new Vector2(65, 610);

        protected Vector2 titlePosition = new Vector2(426, 80);
        protected Vector2 menuItemStartingPosition = new Vector2(125, 260);
        protected Vector2 buttonBarPosition = new Vector2(65, 610);

        protected Color titleColor;
        /// <summary>
        /// LoadContent also tests sideBar for null to decide whether the shared textures still need
        /// loading.
        /// </summary>
        private static Texture2D sideBar;
        /// <summary>
        /// Refresh sizes this to the texture at the origin (0,0). While the texture is missing it
        /// stays an empty rectangle.
        /// </summary>
        private Rectangle sideBarRect = new Rectangle();
        
        private static Texture2D buttonBarBackground;
        private static Texture2D buttonBarMainMenuBackground;

        /// <summary>
        /// Update recomputes this each frame as TransitionPosition squared, so a position of 0.5
        /// gives 0.25. The slide therefore eases in rather than moving linearly.
        /// </summary>
        public float transitionOffset = 0;

        protected Texture2D titleImage;

        /// <summary>
        /// Both prompts are built in Initialize and are null before it runs, which is why Update
        /// and Draw test them first.
        /// </summary>
        protected PressA pressAToSelect;
        protected PressA pressBToCancel;

        /// <summary>
        /// 0 draws the main-menu button bar and 1 draws the generic one; Initialize picks the
        /// value.
        /// </summary>
        private int buttonBarBackgroundIndex;
        /// <summary>
        /// Draw skips the prompts on its first call only, then clears this flag.
        /// </summary>
        private bool firstDraw = true;
        /// <summary>
        /// When true, Update and Draw leave out the button bar, side bar and prompts.
        /// </summary>
        private bool isLevelDescriptionMenu;
        private HighlightBarTypeEnum _highlightBarType = HighlightBarTypeEnum.MainMenuBar;
        public HighlightBarTypeEnum highlightBarType
        {
            get
            {
                return _highlightBarType;
            }
            set
            {
                _highlightBarType = value;
            }
        }

        
        // to grab input by way of passed event argument
        private InputState IS = InputState.GetInstance();

        #region Initialization

        /// <summary>
        /// Returns a new list on each call, so the caller can change it freely. It holds the paths
        /// LoadContent reads plus two options title images.
        /// </summary>
        public static List<string> GetAssetNameList()
        {
            List<string> AssetNameList = new List<string>()
            {
                "menus/menu_bar",
                "Menus/videos/video_frame", 
                "Menus/menu_highlight_default",
                "Menus/main/menu_highlight_main",
                "Menus/videos/menu_highlight_videos",
                "Menus/main/button_bar_main_menu",
                "Menus/button_bar",
                "Menus/options/title_controls", "Menus/options/title_display"
            };
            return AssetNameList;
        }


        /// <summary>
        /// Constructor.  Pass in the title to be displayed at the top of the menu.
        /// </summary>
        public MenuScreen(string menuTitle)
            : this(menuTitle, true)
        {
        }

        /// <summary>
        /// Constructor.  Pass in the title to be displayed at the top of the menu.
        /// </summary>
        public MenuScreen(string menuTitle, bool NavigatableMenu)
        {
            // The two-argument constructor does the real setup; the one-argument constructor
            // passes true for NavigatableMenu.
            this.menuTitle = menuTitle;
            this.NavigatableMenu = NavigatableMenu;

            // Both transitions take half a second. TransitionPosition, and so transitionOffset,
            // runs through these times.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // option to attach event delegate to handle stick input 
            if (NavigatableMenu)
            {
                // Stick events arrive outside HandleInput, through ThumbstickInputDetected.
                // UnloadContent removes this subscription.
                IS.LTSDirectionEvent += new EventHandler<ThumbstickDirectionEventHandler>(ThumbstickInputDetected);
                IS.StartMonitoringLeftThumbstick(thumbstickMovementThreshold, true);
            }
            
            // This is an exact runtime type check, so a class derived from LevelDescriptionScreen
            // does not set the flag.
            if (GetType() == typeof(LevelDescriptionScreen))
            { isLevelDescriptionMenu = true; }
        }

        public override void  Initialize()
        {
            // The defaults are "select" and "back", drawn at x offsets 300 and 100. The exact-type
            // checks below change the cancel text to "exit" for MainMenuScreen, or the select text
            // to "start game" for ElimRoomMenuScreen.
            string selectText = "select";
            string cancelText = "back";
            int selectFontPosition = 300;
            int cancelFontPosition = 100;
            // Every screen except MainMenuScreen uses the generic button bar (index 1).
            buttonBarBackgroundIndex = 1;
            if (GetType() == typeof(MainMenuScreen))
            {
                cancelText = "exit";
                buttonBarBackgroundIndex = 0;
            }
            else if (GetType() == typeof(ElimRoomMenuScreen))
            { selectText = "start game"; }
            // This dereferences ScreenManager, so Initialize must not run before the screen has
            // been added to a manager.
            pressAToSelect = new PressA(this.ScreenManager.textFont, this.ScreenManager.AButton, this.ScreenManager.KEY_AButton, GlobalSettings.standardPressAFontColor, selectText, selectFontPosition);
            pressBToCancel = new PressA(this.ScreenManager.textFont, this.ScreenManager.BButton, this.ScreenManager.KEY_BButton, GlobalSettings.standardPressAFontColor, cancelText, cancelFontPosition);
            base.Initialize();
        }

        /// <summary>
        /// Load graphics content for the menu.
        /// </summary>
        public override void LoadContent()
        {
            // all menu screens will use these graphics
            if (sideBar == null)
            {
                // Loaded once for all menu screens. Only sideBar is tested, so all seven textures
                // are treated as loaded or not loaded together.
                sideBar = global::CircuitGame.HelperRoutines.CommonFileRoutines.BackgroundAssetLoader.GetTexture("menus/menu_bar");
                imageBorder = global::CircuitGame.HelperRoutines.CommonFileRoutines.BackgroundAssetLoader.GetTexture("Menus/videos/video_frame");
                hlBarDefault = global::CircuitGame.HelperRoutines.CommonFileRoutines.BackgroundAssetLoader.GetTexture("Menus/menu_highlight_default");
                hlBarMainMenu = global::CircuitGame.HelperRoutines.CommonFileRoutines.BackgroundAssetLoader.GetTexture("Menus/main/menu_highlight_main");
                hlBarExtrasVideo = global::CircuitGame.HelperRoutines.CommonFileRoutines.BackgroundAssetLoader.GetTexture("Menus/videos/menu_highlight_videos");
                buttonBarMainMenuBackground = global::CircuitGame.HelperRoutines.CommonFileRoutines.BackgroundAssetLoader.GetTexture("Menus/main/button_bar_main_menu");
                buttonBarBackground = global::CircuitGame.HelperRoutines.CommonFileRoutines.BackgroundAssetLoader.GetTexture("Menus/button_bar");
            }
            // Refresh runs after the textures exist, so sideBarRect can take the side bar's size.
            Refresh();
            base.LoadContent();
        }

        /// <summary>
        /// Resets the working positions to their base values. Overrides can call this base method
        /// and then move the positions for their own layout.
        /// </summary>
        public virtual void Refresh()
        {
            this.menuItemStartingPosition = this.menuItemStartingPositionBase;
            this.buttonBarPosition = this.buttonBarPositionBase;
            this.titlePosition = this.titlePositionBase;
            if (sideBar != null)
            {
                sideBarRect = new Rectangle(0, 0, sideBar.Width, sideBar.Height);
            }
        }

        #endregion

        #region Handle Input

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // The keyboard and pad checks for left and right do not report a player, so increment
            // and decrement get PlayerIndex.One. The confirm and cancel checks overwrite this
            // through their out parameters.
            PlayerIndex playerIndex = PlayerIndex.One;

            // The menu screens are listening to the left or right thumbstick
            if (NavigatableMenu)
                IS.SetControllingPlayer(ControllingPlayer);


            // Move to the previous menu entry?
            if (input.PlayerInputKeyboardUp(true, ControllingPlayer))
            {
                #region Handle LNM
                // With one entry or none there is nothing to move to. For example, with four
                // entries, selection 0, entry 3 not focusable and entry 2 focusable: the index
                // goes to -1, wraps to 3, is skipped, then stops at 2.
                if (menuEntries.Count > 1)
                {
                    int previousSelection = selectedEntry;
                    bool selectionChanged = false;
                    selectedEntry--;
                    // The loop ends without a change if it comes all the way back to the starting
                    // index, meaning no other entry is focusable.
                    while (selectedEntry != previousSelection)
                    {
                        if (selectedEntry < 0)
                        {
                            selectedEntry = menuEntries.Count - 1;
                        }
                        // The index is already in range at this point, so the modulo leaves it
                        // unchanged.
                        if (menuEntries[selectedEntry % menuEntries.Count].Focusable)
                        {
                            selectionChanged = true;
                            break;
                        }
                        selectedEntry--;
                    }
                    if (selectionChanged)
                    {
                        GameAudio.PlaySFX(SFXtracks.MenuMove);
                        if (selectedEntry < 0)
                        {
                            selectedEntry = menuEntries.Count - 1;
                        }
                        OnMoveUp();
                    }
                    else
                    {
                        // No other focusable entry exists, so the selection stays where it was and
                        // neither the sound nor OnMoveUp fires.
                        selectedEntry = previousSelection;
                    }
                }
                #endregion
            }
                #region Move to the next menu entry?
            else if (input.PlayerInputKeyboardDown(true, ControllingPlayer))
            {
                // Mirrors the up case. With four entries, selection 3 and entry 0 focusable: the
                // index goes to 4, wraps to 0 and stops there.
                if (menuEntries.Count > 1)
                {
                    int previousSelection = selectedEntry;
                    bool selectionChanged = false;
                    selectedEntry++;
                    while (selectedEntry != previousSelection)
                    {
                        if (selectedEntry >= menuEntries.Count)
                        {
                            selectedEntry = 0;
                        }
                        if (menuEntries[selectedEntry % menuEntries.Count].Focusable)
                        {
                            selectionChanged = true;
                            break;
                        }
                        // Non-focusable entries are skipped. Checking the index against the start
                        // stops the loop after one full pass.
                        selectedEntry++;
                    }
                    if (selectionChanged)
                    {
                        GameAudio.PlaySFX(SFXtracks.MenuMove);
                        if (selectedEntry >= menuEntries.Count)
                        {
                            selectedEntry = 0;
                        }
                        OnMoveDown();
                    }
                    else
                    {
                        selectedEntry = previousSelection;
                    }
                }
                #endregion
            }
                #region Move Left or Right
            else if (input.PlayerInputKeyboardLeft(true, ControllingPlayer))
            {
                // Left and right come after up and down in the same else-if chain, so one call
                // handles only one direction.
                OnDecrement(selectedEntry, playerIndex);
            }
            else if (input.PlayerInputKeyboardRight(true, ControllingPlayer))
            {
                OnIncrement(selectedEntry, playerIndex);
            }
            #endregion

            // Accept or cancel the menu? 
            #region Handle OnSelectEntry
            if (input.PlayerInputConfirm(true, null, out playerIndex))
            {
                // The lock is only checked when selectedEntry points at an existing entry. A Locked
                // entry swallows the confirm: no sound plays and OnSelectEntry is not called.
                if (selectedEntry >= menuEntries.Count || !menuEntries[selectedEntry].Locked) // if locked then "heh heh, locked"
                {
                    // A screen with no entries, or an index past the end, still plays this sound
                    // and calls OnSelectEntry, so derived screens can handle confirm themselves.
                    GameAudio.PlaySFX(SFXtracks.PlayerPanelUp);
                    OnSelectEntry(selectedEntry, playerIndex);
                }
            }
                #endregion
            #region Handle OnCancel
            else if (input.PlayerInputCancel(true, null, out playerIndex) ||
                     (isPauseInputLikeCancel && input.PlayerInputPause(null, out playerIndex)))
            {
                // Confirm is tested first, so cancel, pause-as-cancel and the mute toggle only run
                // when confirm is not pressed in the same frame.
                OnCancel(playerIndex);
                GameAudio.PlaySFX(SFXtracks.MenuCancel);
            }
            else if (input.IsButtonPress(true, Buttons.RightStick, null, out playerIndex))
            {
                // Pressing the right stick toggles mute. Muting stops every playing sound and
                // music track; unmuting does not start anything again here.
                GlobalSettings.isMuted = !GlobalSettings.isMuted;
                if (GlobalSettings.isMuted)
                {
                    GameAudio.StopAllSFX();
                    GameAudio.StopCurrentBGM();
                    GameAudio.StopPulse();
                    GameAudio.StopWorldMapBGM();
                }
            }
            #endregion
        }

        /// <summary>
        /// IMPORTANT!!! URGENT!!!
        /// Do not forget to override OnSelectEntry in your derived classes
        /// and add "base.OnSelectEntry(entryIndex, playerIndex)".
        /// Otherwise the player won't have control over the screen!
        /// </summary>
        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            // The base version reads the selectedEntry field rather than entryIndex. Every caller
            // shown passes selectedEntry, so the two agree.
            if (this.selectedEntry < this.menuEntries.Count)
            {
                this.menuEntries[this.selectedEntry].OnSelectEntry(playerIndex);
            }
        }

        /// <summary>
        /// IMPORTANT!!! URGENT!!!
        /// Do not forget to override OnIncrement in your derived classes
        /// and add "base.OnIncrement(entryIndex, playerIndex)".
        /// Otherwise the player won't have control over the screen!
        /// </summary>
        protected virtual void OnIncrement(int entryIndex, PlayerIndex playerIndex)
        {
            // Forwards to the selected entry only when the index is in range; otherwise nothing
            // happens.
            if (this.selectedEntry < this.menuEntries.Count)
            {
                this.menuEntries[this.selectedEntry].OnIncrement(playerIndex);
            }
        }

        /// <summary>
        /// IMPORTANT!!! URGENT!!!
        /// Do not forget to override OnDecrement in your derived classes
        /// and add "base.OnDecrement(entryIndex, playerIndex)".
        /// Otherwise the player won't have control over the screen!
        /// </summary>
        protected virtual void OnDecrement(int entryIndex, PlayerIndex playerIndex)
        {
            // Forwards to the selected entry only when the index is in range; otherwise nothing
            // happens.
            if (this.selectedEntry < this.menuEntries.Count)
            {
                this.menuEntries[this.selectedEntry].OnDecrement(playerIndex);
            }
        }

        /// <summary>
        /// Called only after the selection has actually moved and the move sound has played, from
        /// either the polling path or the stick event path.
        /// </summary>
        protected virtual void OnMoveUp()
        {
        }

        /// <summary>
        /// Called only after the selection has actually moved and the move sound has played, from
        /// either the polling path or the stick event path.
        /// </summary>
        protected virtual void OnMoveDown()
        {
        }

        /// <summary>
        /// Handler for when the user has cancelled the menu.
        /// Virtual & overridable so that derived classes can take a different action.
        /// </summary>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            // The default cancel action closes this screen only.
            ExitScreen();
        }


        /// <summary>
        /// Helper overload makes it easy to use OnCancel as a MenuEntry event handler.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            // Adapts the event-handler signature to the virtual OnCancel, so an override of that
            // method still decides what happens.
            OnCancel(e.PlayerIndex);
        }

        /// <summary>
        /// MenuEntry event handler that saves the data and exits the game.
        /// </summary>
        protected void ExitGameSelected(object sender, PlayerIndexEventArgs e)
        {
            // Saves before exiting so that progress is written to storage before the game closes.
            DataManagement.Save(false);
            ScreenManager.Game.Exit();
        }

        public override void UnloadContent()
        {
            // A new delegate for the same method and target compares equal to the subscribed one,
            // so this removes the subscription made in the constructor.
            IS.LTSDirectionEvent -= new EventHandler<ThumbstickDirectionEventHandler>(ThumbstickInputDetected);
            base.UnloadContent();
        }
        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Update each nested MenuEntry object.
            transitionOffset = (float)Math.Pow(TransitionPosition, 2);

            // The button prompts are not updated on level description screens, matching Draw,
            // which does not draw them there.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            if (!isLevelDescriptionMenu)
            {
                if (pressAToSelect != null)
                {
                    pressAToSelect.Update(gameTime);
                }
                if (pressBToCancel != null)
                {
                    pressBToCancel.Update(gameTime);
                }
            }

            for (int i = 0; i < menuEntries.Count; i++)
            {
                // An entry counts as selected only while this screen is active, so a covered or
                // inactive menu shows no highlighted entry.
                bool isSelected = IsScreenActive && (i == selectedEntry);

                menuEntries[i].Update(this, isSelected, gameTime);
            }
        }

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch SB = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            Vector2 position = menuItemStartingPosition;
            Color headingBorderColor = Color.White;
            headingBorderColor.A = TransitionAlpha;

            // Set the color of the main menu title
            if (ControllingPlayer != null)
            {
                // When a player controls the screen, the title takes that player's colour from a
                // table indexed by the player index; otherwise it falls back to grey.
                titleColor = Tom.playerColors[(int)ControllingPlayer];
            }
            else
            {
                titleColor = new Color(192, 192, 192);
            }

            // Alpha is set first and then premultiplied, matching SpriteBatch's default blend,
            // which expects premultiplied colours.
            titleColor.A = TransitionAlpha;

            titleColor = CommonGraphicRoutines.PreMultiplyAlpha(titleColor);
            headingBorderColor = CommonGraphicRoutines.PreMultiplyAlpha(headingBorderColor);

            if (ScreenState == ScreenState.TransitionOn)
            {
                // While transitioning on, entries start up to 256 px to the left. Otherwise they
                // slide up to 512 px to the right. With an offset of 0.25 that is 64 px left or
                // 128 px right.
                position.X = position.X - (transitionOffset * 256);
            }
            else
            {
                position.X = position.X + (transitionOffset * 512);
            }
            
            // Everything is drawn in one batch with default settings, so the drawing order below
            // is the layering order.
            SB.Begin();

            // the button bar is the base layer
            if (!isLevelDescriptionMenu)
            {
                if (buttonBarBackgroundIndex == 0)
                {
                    this.ScreenManager.SpriteBatch.Draw(buttonBarMainMenuBackground, buttonBarPosition, headingBorderColor);
                }
                else if (buttonBarBackgroundIndex == 1)
                {
                    this.ScreenManager.SpriteBatch.Draw(buttonBarBackground, buttonBarPosition, headingBorderColor);
                }
            }

            // The side bar is drawn over the button bar and under the entries.
            if (sideBar != null && !isLevelDescriptionMenu)
                SB.Draw(sideBar, sideBarRect, headingBorderColor);

            // when needed, a part of this is overlapped by the image border
            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];
                
                bool isSelected = IsScreenActive && (i == selectedEntry);

                // Entries stack downward, each placed below the previous one by that entry's own
                // GetHeight.
                menuEntry.Draw(this, position, isSelected, gameTime);

                position.Y += menuEntry.GetHeight(this);
            }

            // Draw the menu title.
            if (!string.IsNullOrEmpty(menuTitle))
            {
                // Half the measured size is used as the origin, so titlePosition marks the centre
                // of the title.
                Vector2 origin = font.MeasureString(menuTitle) / 2;

                float titleScale = 1.25f;

                Vector2 currentTitlePosition = titlePosition;
                // The title rises by up to 100 px as the transition offset grows.
                currentTitlePosition.Y -= transitionOffset * 100;

                SB.DrawString(font, menuTitle, currentTitlePosition, titleColor, 0,
                    origin, titleScale, SpriteEffects.None, 0);

            }

            if (titleImage != null)
            {
                // This local hides the titlePosition field. The image uses a fixed x of 135 and y
                // of 118, with the same slide rule as the entries.
                float titlePosition = 135;

                if (ScreenState == ScreenState.TransitionOn)
                {
                    titlePosition -= (transitionOffset * 256);
                }
                else
                {
                    titlePosition += (transitionOffset * 512);
                }

                SB.Draw(titleImage, new Rectangle((int)titlePosition, 118, titleImage.Width, titleImage.Height), headingBorderColor);
            }

            // On the very first frame the prompts are not drawn; from the second frame on they
            // appear.
            if (firstDraw)
            {
                firstDraw = false;
            }
            else if (!isLevelDescriptionMenu)
            {
                if (pressAToSelect != null)
                    pressAToSelect.DrawInBatch(ScreenManager.SpriteBatch, gameTime, transitionOffset, TransitionAlpha);

                if (pressBToCancel != null)
                    pressBToCancel.DrawInBatch(ScreenManager.SpriteBatch, gameTime, transitionOffset, TransitionAlpha);
            }
            // End must match the single Begin above, and it closes every layer drawn in this
            // frame.
            SB.End();
        }

        #endregion

        #region Event Handlers

        // Thumbstick (joystick) input event handler
        // '...The event parameter is not a delegate but is an instance of an arbitrary class that is usually derived from EventArgs
        // https://msdn.microsoft.com/en-us/library/w369ty8x.aspx
        private void ThumbstickInputDetected(object sender, ThumbstickDirectionEventHandler e)
        {
            // disposing of the game - conflicted with this
            try
            {
                // Stick events can arrive after the screen has been removed from its manager;
                // returning here avoids dereferencing the missing manager.
                if (this.ScreenManager == null)
                    return;

                //check if visible/ controlling
                if (IsScreenActive && MenuEntries.Count > 0 && ScreenManager.gameInstance.IsActive)
                {
                    // Directions map to increment, decrement and the same wrap-and-skip selection
                    // logic as HandleInput. Any other direction is ignored, and stick events never
                    // confirm or cancel.
                    switch (e.TSDirection)
                    {
                        default:
                            break;
                        case TriggerDirectionStateEnum.Right:
                            OnIncrement(selectedEntry, e.playerIndex);
                            break;

                        case TriggerDirectionStateEnum.Left:
                            OnDecrement(selectedEntry, e.playerIndex);
                            break;

                        case TriggerDirectionStateEnum.Up:
                            // Same stepping as the keyboard up path: step backward, wrap below 0
                            // to the last entry, skip non-focusable entries, and restore the old
                            // index if a full pass finds none.
                            if (menuEntries.Count > 1)
                            {
                                int previousSelection = selectedEntry;
                                bool selectionChanged = false;
                                selectedEntry--;
                                while (selectedEntry != previousSelection)
                                {
                                    if (selectedEntry < 0)
                                    {
                                        selectedEntry = menuEntries.Count - 1;
                                    }
                                    if (menuEntries[selectedEntry % menuEntries.Count].Focusable)
                                    {
                                        selectionChanged = true;
                                        break;
                                    }
                                    selectedEntry--;
                                }
                                if (selectionChanged)
                                {
                                    GameAudio.PlaySFX(SFXtracks.MenuMove);
                                    if (selectedEntry < 0)
                                    {
                                        selectedEntry = menuEntries.Count - 1;
                                    }
                                    OnMoveUp();
                                }
                                else
                                {
                                    selectedEntry = previousSelection;
                                }
                            }
                            break;
                        case TriggerDirectionStateEnum.Down:
                            // Same stepping as the keyboard down path: step forward, wrap past the
                            // end to 0, skip non-focusable entries, and restore the old index if a
                            // full pass finds none.
                            if (menuEntries.Count > 1)
                            {
                                int previousSelection = selectedEntry;
                                bool selectionChanged = false;
                                selectedEntry++;
                                while (selectedEntry != previousSelection)
                                {
                                    if (selectedEntry >= menuEntries.Count)
                                    {
                                        selectedEntry = 0;
                                    }
                                    if (menuEntries[selectedEntry % menuEntries.Count].Focusable)
                                    {
                                        selectionChanged = true;
                                        break;
                                    }
                                    selectedEntry++;
                                }
                                if (selectionChanged)
                                {
                                    GameAudio.PlaySFX(SFXtracks.MenuMove);
                                    if (selectedEntry >= menuEntries.Count)
                                    {
                                        selectedEntry = 0;
                                    }
                                    OnMoveDown();
                                }
                                else
                                {
                                    selectedEntry = previousSelection;
                                }
                            }
                            break;
                    }
                }

            }
            catch (Exception)
            {
                // A bare throw passes the exception on to the code that raised the event, keeping
                // its original stack trace.
                throw;
            }

        }
        #endregion

    }

}
