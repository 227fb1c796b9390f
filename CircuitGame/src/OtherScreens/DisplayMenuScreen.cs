/*
 * Builds the display options menu: a screen-mode toggle, a full-screen resolution picker and a
 * video replay toggle, each stored as a game option through DataManagement. Initialize collects
 * the adapter's display modes of at least 1280 x 720 into resolutionDict, keeps index 0 for the
 * recommended mode, and restores the index of the stored resolution. Incrementing or decrementing
 * the resolution entry only moves currentDisplayIndex. Selecting it copies that index to
 * savedDisplayIndex, and RefreshDisplay applies and stores it, but only while the game is full
 * screen. SetMenuEntryText runs after each change and on each move, so the labels, the resolution
 * lock and the select/apply prompt stay current.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;
using static CircuitGame.HelperRoutines.CommonGraphicRoutines;

namespace CircuitGame.OtherScreens
{
    public class DisplayMenuScreen : MenuScreen
    {
        /// <summary>
        /// Key 0 maps to null and means the recommended mode. Keys 1 to maxDisplayIndex hold the
        /// filtered modes in ascending pixel count, in the order Initialize adds them.
        /// </summary>
        private Dictionary<int, DisplayMode> resolutionDict = new Dictionary<int, DisplayMode>();
        /// <summary>
        /// Resolution index shown in the menu and moved by increment and decrement. It takes effect
        /// only when the entry is selected.
        /// </summary>
        private int currentDisplayIndex = 0;
        private int maxDisplayIndex = 0;
        /// <summary>
        /// Index last applied or restored from the options. While it differs from
        /// currentDisplayIndex, the prompt on the resolution entry reads apply.
        /// </summary>
        private int savedDisplayIndex = 0;
        private MenuEntry resolutionMenuEntry;
        private MenuEntry enableScalingMenuEntry;
        private MenuEntry fullScreenToggleMenuEntry;
        private string currentResolution = string.Empty;
        private string currentBuffer = string.Empty;
        private string currentVP = string.Empty;
        private string adapterAR = string.Empty;
        private string additionalMessage = string.Empty;
        private MenuEntry multiplePlaysToggleMenuEntry;
        /// <summary>
        /// Set to true by RefreshDisplay whenever it runs in full screen.
        /// </summary>
        private bool devResolutionChanged = false;

        public DisplayMenuScreen()
            : base(string.Empty)
        { 
        }

        #region Initialization

        public override void Initialize()
        {
            menuLayout = MenuLayoutEnum.Table;
            titleImage = BackgroundAssetLoader.GetTexture("Menus/options/title_display");

            fullScreenToggleMenuEntry = new MenuEntry(string.Empty);
            fullScreenToggleMenuEntry.Text = "Screen Mode";
            // Reads as windowed when the option has never been stored.
            fullScreenToggleMenuEntry.Value = DataManagement.GetGameOptionBool("fullScreenEnabled", false) ?
                    "Fullscreen" : "Windowed";
            // All three events call the same handler, so left, right and select each flip the
            // screen mode.
            fullScreenToggleMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(FullScreenToggleSelected);
            fullScreenToggleMenuEntry.Incremented += new EventHandler<PlayerIndexEventArgs>(FullScreenToggleSelected);
            fullScreenToggleMenuEntry.Decremented += new EventHandler<PlayerIndexEventArgs>(FullScreenToggleSelected);
            MenuEntries.Add(fullScreenToggleMenuEntry);

            DisplayModeCollection dcoll = ScreenManager.graphics.GraphicsDevice.Adapter.SupportedDisplayModes;
            IEnumerator<DisplayMode> enumerator = dcoll.GetEnumerator();
            // SortedList keeps its keys in ascending order, so the menu steps from the smallest
            // area to the largest.
            SortedList<int, DisplayMode> displayResolution = new SortedList<int, DisplayMode>();

            int combinedResolution;

            while (enumerator.MoveNext())
            {
                // Modes are keyed by width times height, so modes with equal pixel counts share
                // one slot. For example, 1280 x 720 and 960 x 960 both give 921600, and the
                // 1280-wide mode is the one kept.
                combinedResolution = enumerator.Current.Width * enumerator.Current.Height;
                //be equal to at least 1280 x 720
                if (combinedResolution >= 921600)
                {
                    //if we don't have the combined resolution already in the list
                    if (!displayResolution.ContainsKey(combinedResolution))
                    {
                        displayResolution.Add(combinedResolution, enumerator.Current);
                    }
                    else //keep the widest mode for this resolution
                    {
                        if (displayResolution[combinedResolution].Width < enumerator.Current.Width)
                        {
                            displayResolution[combinedResolution] = enumerator.Current;
                        }
                    }
                }
            }

            resolutionDict.Add(0, null); //blank value for use recommended option
            // maxDisplayIndex ends equal to the number of kept modes, so the resolution entry
            // cycles over that count plus one values.
            for (int i = 0, n = displayResolution.Count; i < n; ++i)
            {
                resolutionDict.Add(++maxDisplayIndex, displayResolution.ElementAt(i).Value);
            }

            // When the recommended flag is set, the stored size is ignored and both indices stay
            // at 0.
            bool useRecommended = DataManagement.GetGameOptionBool("fullScreenUsesRecommended", false);
            if (!useRecommended)
            {
                int currentRowsValue = DataManagement.GetGameOptionInt("fullScreenResolutionWidth", 0);
                int currentColumnsValue = DataManagement.GetGameOptionInt("fullScreenResolutionHeight", 0);
                // A zero width or height, which is what the defaults give when nothing was stored,
                // falls back to the recommended mode.
                if (currentRowsValue == 0 || currentColumnsValue == 0)
                {
                    useRecommended = true;
                }
                else
                {
                    var itemEnum = resolutionDict.GetEnumerator();
                    bool resToggleFound = false;
                    //get position in dictionary

                    while (itemEnum.MoveNext())
                    {
                        // The null at key 0 is skipped. The first mode that matches both the
                        // stored width and the stored height sets both indices.
                        if (itemEnum.Current.Value != null && 
                            itemEnum.Current.Value.Width == currentRowsValue &&
                            itemEnum.Current.Value.Height == currentColumnsValue)
                        {
                            currentDisplayIndex = itemEnum.Current.Key;
                            savedDisplayIndex = currentDisplayIndex;
                            resToggleFound = true;
                            break;
                        }
                    }

                    // A stored size that the adapter does not list is replaced by the recommended
                    // flag. The flag is saved at once, so the next visit also starts on
                    // Recommended.
                    if (!resToggleFound)
                    {
                        DataManagement.SetGameOption("fullScreenUsesRecommended", true);
                        DataManagement.Save(false);
                        useRecommended = true;
                        currentDisplayIndex = 0;
                        savedDisplayIndex = 0;
                    }
                }
            }

            resolutionMenuEntry = new MenuEntry("Full Screen Resolution");
            resolutionMenuEntry.Text = "Full Screen Resolution:";
            resolutionMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(resolutionMenuEntry_Selected);
            resolutionMenuEntry.Incremented += new EventHandler<PlayerIndexEventArgs>(resolutionMenuEntry_Incremented);
            resolutionMenuEntry.Decremented += new EventHandler<PlayerIndexEventArgs>(resolutionMenuEntry_Decremented);
            MenuEntries.Add(resolutionMenuEntry);
            
            multiplePlaysToggleMenuEntry = new MenuEntry(string.Empty);
            multiplePlaysToggleMenuEntry.Text = "Play Videos/Cutscenes:";
            multiplePlaysToggleMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(multiplePlaysToggleMenuEntry_Selected);
            multiplePlaysToggleMenuEntry.Incremented += new EventHandler<PlayerIndexEventArgs>(multiplePlaysToggleMenuEntry_Selected);
            multiplePlaysToggleMenuEntry.Decremented += new EventHandler<PlayerIndexEventArgs>(multiplePlaysToggleMenuEntry_Selected);
            MenuEntries.Add(multiplePlaysToggleMenuEntry);

            // Fills the values of all three entries, including the lock on the resolution entry,
            // before base.Initialize runs.
            SetMenuEntryText();

            base.Initialize();
        }

        /// <summary>
        /// Recomputes every entry value from the stored options and the pending resolution index,
        /// so it can be called after any change with no other setup.
        /// </summary>
        private void SetMenuEntryText()
        {
            fullScreenToggleMenuEntry.Text = "Screen Mode:";
            fullScreenToggleMenuEntry.Value = DataManagement.GetGameOptionBool("fullScreenEnabled", false) ? 
                    "Fullscreen" : "Windowed";

            // Index 0 has no DisplayMode and is shown as Recommended.
            if (currentDisplayIndex > 0)
            {
                resolutionMenuEntry.Value = resolutionDict.ElementAt(currentDisplayIndex).Value.Width.ToString() + " x " +
                    resolutionDict.ElementAt(currentDisplayIndex).Value.Height.ToString();
            }
            else
            {
                resolutionMenuEntry.Value = "Recommended";
            }
            
            // While windowed, the resolution entry is locked and cannot take focus, since
            // RefreshDisplay changes nothing outside full screen.
            resolutionMenuEntry.Locked = (!(ScreenManager.graphics.IsFullScreen));
            resolutionMenuEntry.Focusable = !resolutionMenuEntry.Locked;

            // Entry 1 is the resolution entry, the second one added in Initialize. There the
            // prompt appears, reading apply, only when the pending index differs from the applied
            // one.
            if (selectedEntry == 1)
            {
                if (ScreenManager.graphics.IsFullScreen && pressAToSelect != null)
                {
                    if (currentDisplayIndex != savedDisplayIndex)
                    {
                        pressAToSelect.visible = true;
                        pressAToSelect.suffix = "apply";
                    }
                    else
                    {
                        pressAToSelect.visible = false;
                    }
                }
            }
            else if (pressAToSelect != null)
            {
                // On any other entry the prompt always shows select.
                pressAToSelect.visible = true;
                pressAToSelect.suffix = "select";
            }

            // The option defaults to true, which is shown as Everytime.
            multiplePlaysToggleMenuEntry.Value = DataManagement.GetGameOptionBool("multiplePlaysEnabled", true) ? 
                "Everytime" : "One-Time";
        }

        #endregion

        #region Drawing
        public override void Draw(GameTime gameTime)
        {
            // Dims whatever lies behind this screen before the base class draws the menu.
            ScreenManager.FadeBackBufferToBlack(215);

            base.Draw(gameTime);
        }

        #endregion

        #region Option Management

        /// <summary>
        /// Applies the pending resolution and records it in the options. Outside full screen it
        /// returns without changing anything.
        /// </summary>
        private void RefreshDisplay()
        {
            if (ScreenManager.graphics.IsFullScreen)
            {
                devResolutionChanged = true;

                if (currentDisplayIndex > 0)
                {
                    ScreenManager.graphics.PreferredBackBufferWidth = resolutionDict[currentDisplayIndex].Width;
                    ScreenManager.graphics.PreferredBackBufferHeight = resolutionDict[currentDisplayIndex].Height;
                    ScreenManager.graphics.ApplyChanges();
                    // The viewport is sized to SCREEN_WIDTH by SCREEN_HEIGHT and centred on the
                    // current display mode. For example, a 1920-wide mode and a 1280-wide viewport
                    // give X = 960 - 640 = 320.
                    Viewport viewport = ScreenManager.graphics.GraphicsDevice.Viewport;
                    viewport.Width = SCREEN_WIDTH;
                    viewport.Height = SCREEN_HEIGHT;

                    viewport.X = ScreenManager.graphics.GraphicsDevice.DisplayMode.Width / 2 - viewport.Width / 2;
                    viewport.Y = ScreenManager.graphics.GraphicsDevice.DisplayMode.Height / 2 - viewport.Height / 2;

                    // A viewport larger than the mode gets a negative origin. It is moved to 0 and
                    // widened by that same amount, and the checks below then clip it to the back
                    // buffer.
                    if (viewport.X < 0)
                    {
                        int offset = -viewport.X; //make it positive
                        viewport.X = 0;
                        viewport.Width += offset;
                    }
                    if (viewport.Y < 0)
                    {
                        int offset = -viewport.Y; //make it positive
                        viewport.Y = 0;
                        viewport.Height += offset;
                    }

                    // Clipping to the back-buffer size set by ApplyChanges keeps the viewport
                    // inside the render target.
                    if (viewport.Width > ScreenManager.graphics.GraphicsDevice.PresentationParameters.BackBufferWidth)
                    {
                        viewport.Width = ScreenManager.graphics.GraphicsDevice.PresentationParameters.BackBufferWidth;
                    }
                    if (viewport.Height > ScreenManager.graphics.GraphicsDevice.PresentationParameters.BackBufferHeight)
                    {
                        viewport.Height = ScreenManager.graphics.GraphicsDevice.PresentationParameters.BackBufferHeight;
                    }

                    ScreenManager.graphics.GraphicsDevice.Viewport = viewport;

                    // Stores the size read back from the preferred back buffer, which is what the
                    // next Initialize looks for in the mode list.
                    DataManagement.SetGameOption("fullScreenUsesRecommended", false);
                    DataManagement.SetGameOption("fullScreenResolutionWidth", ScreenManager.graphics.PreferredBackBufferWidth);
                    DataManagement.SetGameOption("fullScreenResolutionHeight", ScreenManager.graphics.PreferredBackBufferHeight);
                }
                else
                {
                    // Index 0 hands the choice to CommonGraphicRoutines.RefreshDisplayProperties.
                    // The stored width and height are left as they were, and only the recommended
                    // flag is set.
                    bool successOnFS = false;
                    CommonGraphicRoutines.RefreshDisplayProperties(ref ScreenManager.graphics, out successOnFS);
                    DataManagement.SetGameOption("fullScreenUsesRecommended", true);
                }
                DataManagement.Save();
            }
        }

        /// <summary>
        /// Writes out whatever options the handlers changed when the menu is left.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            DataManagement.Save();

            base.OnCancel(playerIndex);
        }

        /// <summary>
        /// Relabels the entries and the prompt before the base class moves the selection.
        /// </summary>
        protected override void OnMoveUp()
        {
            SetMenuEntryText();

            base.OnMoveUp();
        }

        /// <summary>
        /// Same relabel before the base class moves the selection down.
        /// </summary>
        protected override void OnMoveDown()
        {
            SetMenuEntryText();

            base.OnMoveDown();
        }

        #region Event Handlers

        /// <summary>
        /// Flips the stored flag. When it was never stored it reads as true, so storing false is
        /// the same flip.
        /// </summary>
        void multiplePlaysToggleMenuEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            if (DataManagement.CurrentGameData.Options.HasEntry("multiplePlaysEnabled"))
            {
                DataManagement.CurrentGameData.Options.ToggleBoolValue("multiplePlaysEnabled");
            }
            else
            {
                DataManagement.CurrentGameData.Options.SetValue("multiplePlaysEnabled", false);
            }
            DataManagement.Save();
            SetMenuEntryText();
        }

        /// <summary>
        /// Flips full screen, applies the change from the options, and asks the player to confirm
        /// whenever the result is full screen.
        /// </summary>
        void FullScreenToggleSelected(object sender, PlayerIndexEventArgs e)
        {
            // When the option was never stored it reads as windowed, so storing true is the flip.
            if (DataManagement.CurrentGameData.Options.HasEntry("fullScreenEnabled"))
            {
                DataManagement.CurrentGameData.Options.ToggleBoolValue("fullScreenEnabled");
            }
            else
            {
                DataManagement.CurrentGameData.Options.SetValue("fullScreenEnabled", true);
            }
            bool failedOnFS = false;
            // RefreshDisplayPropertiesFromData returns false and sets failedOnFS when the switch
            // to full screen fails. The player can then choose to force it.
            if (!CommonGraphicRoutines.RefreshDisplayPropertiesFromData(out failedOnFS))
            {
                if (failedOnFS)
                {
                    MessageBoxScreen msgBox = new MessageBoxScreen("Your computer may not support playing this game in fullscreen.\r\n\r\nWould you like to continue with setting to fullscreen, anyway?",
                                true);
                    ScreenManager.AddScreen(msgBox, null);
                    // The failed switch has already turned the option off; accepting turns it back
                    // on and reapplies the display from the options, which keeps full screen.
                    msgBox.Accepted += (dummy, fail) =>
                    {
                        DataManagement.CurrentGameData.Options.ToggleBoolValue("fullScreenEnabled");//toggle it back
                        CommonGraphicRoutines.RefreshDisplayPropertiesFromData(out failedOnFS);
                    };
                }
            }
            // Reached whether or not the switch succeeded; the option's value after the attempt
            // decides which dialog, if any, is shown.
            if (DataManagement.GetGameOptionBool("fullScreenEnabled", false))
            {
                var message = new MessageBoxScreen("The game has been changed to Full Screen.\n\nIf you experience display issues, please restart the game.",
                            true, "keep", "windowed");
                // Keeping full screen writes the options out with Save(true).
                message.Accepted += (dummy, fail) =>
                {
                    //save the change
                    DataManagement.Save(true);
                    SetMenuEntryText();
                };
                // Choosing windowed stores false, saves, and reapplies the display, which returns
                // the game to a window.
                message.Cancelled += (dummy, fail) =>
                {
                    DataManagement.CurrentGameData.Options.SetValue("fullScreenEnabled", false);
                    DataManagement.Save(true);
                    CommonGraphicRoutines.RefreshDisplayPropertiesFromData(out failedOnFS);
                    SetMenuEntryText();
                };
                ScreenManager.AddScreen(message, null);
            }
            else
            {
                DataManagement.Save(true);
            }
            // Refreshes the labels now; the dialog callbacks refresh them again once the player
            // answers.
            SetMenuEntryText();
        }

        /// <summary>
        /// Confirms the pending resolution. RefreshDisplay applies it only in full screen, but
        /// savedDisplayIndex is updated either way, so the apply prompt clears.
        /// </summary>
        void resolutionMenuEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            savedDisplayIndex = currentDisplayIndex;
            RefreshDisplay();
            SetMenuEntryText();
        }

        /// <summary>
        /// Wraps past the last mode to 0, Recommended. With three modes the order is 1, 2, 3, 0, 1.
        /// </summary>
        void resolutionMenuEntry_Incremented(object sender, PlayerIndexEventArgs e)
        {
            currentDisplayIndex += 1;
            if (currentDisplayIndex > maxDisplayIndex)
            {
                currentDisplayIndex = 0;
            }

            SetMenuEntryText();
        }

        /// <summary>
        /// Wraps below 0 to the last mode, so from Recommended the next step is maxDisplayIndex.
        /// </summary>
        void resolutionMenuEntry_Decremented(object sender, PlayerIndexEventArgs e)
        {
            currentDisplayIndex -= 1;

            if (currentDisplayIndex < 0)
            {
                currentDisplayIndex = maxDisplayIndex;
            }

            SetMenuEntryText();
        }

        void enableScalingMenuEntry_Incremented(object sender, PlayerIndexEventArgs e)
        {
            if (enableScalingMenuEntry.Value == "No")
            {
                enableScalingMenuEntry.Value = "Yes";
            }
            else
            {
                enableScalingMenuEntry.Value = "No";
            }
            RefreshDisplay();
        }

        void enableScalingMenuEntry_Decremented(object sender, PlayerIndexEventArgs e)
        {
            if (enableScalingMenuEntry.Value == "No")
            {
                enableScalingMenuEntry.Value = "Yes";
            }
            else
            {
                enableScalingMenuEntry.Value = "No";
            }
            RefreshDisplay();
        }

        #endregion

        #endregion
    }
}
