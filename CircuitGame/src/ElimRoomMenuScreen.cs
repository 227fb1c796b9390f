/*
 * A table-style settings menu that sets up a local match before it launches a demo/tutorial game,
 * working through the GlobalSettings singleton and a few static fields. Each entry steps a value
 * up or down and wraps at the ends. Most change handlers share one sequence: CopyAndSetToCustom,
 * write into globalSettings.localSettings, SyncGlobalWithModeSettings, SaveToCustom and
 * SetCustomMode for Local, then SetMenuEntryText to rebuild every label from localSettings. The
 * preset entry instead steps GlobalSettings.currentPreset and reapplies it with
 * SetTerritoryPreset. Selecting any entry starts the game, and cancelling restores the glitch bomb
 * count and round duration captured at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;



using CircuitGame.HelperRoutines;

namespace CircuitGame
{
    public class ElimRoomMenuScreen : MenuScreen
    {
        /// <summary>
        /// The "new" modifier hides MenuScreen's static method of the same name, so only callers
        /// that name this class get this list. The path must match the one LoadContent passes to
        /// GetTexture.
        /// </summary>
        public static new List<string> GetAssetNameList()
        {
            return new List<string>
            {
                "menus/territory/title_territory"
            };
        }

        /// <summary>
        /// Round lengths in seconds, in the order the round-length entry cycles through them: 15
        /// seconds up to 300 (5:00). SetMenuEntryText finds the current index by exact match, so a
        /// duration not in this array leaves the index at 7 (the array length).
        /// </summary>
        static readonly int[] RoundLengths = { 15, 30, 60, 90, 120, 180, 300 };
        /// <summary>
        /// Static, so the choice outlives this screen instance. TerritoryModeMenuEntrySelected
        /// cycles it, relying on Campaign being the lowest enum value and Single the highest.
        /// </summary>
        static TerritoryMode territoryMode = TerritoryMode.Campaign;
        /// <summary>
        /// Static player count, cycled 1 to 4 by numPlayersMenuEntrySelected and copied into
        /// GlobalSettings.numPlayers each time.
        /// </summary>
        static int numPlayers = 1;
        #region menu stuff for enforced flooding and glitch bombs

        /// <summary>
        /// Each entry gets its Text and Value from SetMenuEntryText, so every one of these must
        /// exist before that method runs.
        /// </summary>
        private MenuEntry levelEditMenuEntry;
        private MenuEntry difficultyMenuEntry;
        private MenuEntry roundLengthMenuEntry;
        private MenuEntry numSlugsMenuEntry;
        private MenuEntry numSpidersMenuEntry;
        private MenuEntry shrapnelSpeedMenuEntry;
        private MenuEntry boardSizeMenuEntry;

        private MenuEntry stickyMaxMenuEntry;
        private MenuEntry stickyDurMenuEntry;

        #endregion

        /// <summary>
        /// Static board dimensions, taken from the puzzle or territory board depending on
        /// GlobalSettings.gameMode. In any other mode the constructor leaves the previous static
        /// values in place.
        /// </summary>
        static float dimX;
        static float dimY;
        /// <summary>
        /// Index into RoundLengths. SetMenuEntryText overwrites it on every call, and the
        /// constructor calls that method, so the 2 set here is replaced before any handler reads
        /// it.
        /// </summary>
        int currentRoundIndex = 2;
        static int stickyMax;
        static float stickyDur;

        /// <summary>
        /// Held as whole percentages. The constructor builds them from GlobalSettings fractions
        /// times 100, and the int cast truncates, so 0.605 becomes 60.
        /// </summary>
        static int numSlugs = 60;
        static int numSpiders = 80;

        /// <summary>
        /// One shared settings object. Every handler writes through it, so changes made here are
        /// seen by the rest of the game.
        /// </summary>
        GlobalSettings globalSettings = GlobalSettings.GetInstance();


        int currentRoundLength = 15; //15 seconds?
        /// <summary>
        /// Static mirror of globalSettings.testing. It is reloaded from that flag on construction
        /// and written back on every toggle.
        /// </summary>
        static bool levelEditMode = false;

        /// <summary>
        /// Captured at the end of the constructor and written back by OnCancel. These two are the
        /// only settings a cancel restores.
        /// </summary>
        private int numStickyPelletsStartingValue;
        private int roundDurationStartingValue;

        /// <summary>
        /// Uses ReturnToPreviousScreen by default, so a game started from this screen is given
        /// ShowDemo = true.
        /// </summary>
        public ElimRoomMenuScreen() : this(MenuScreen.ActionOnCancelEnum.ReturnToPreviousScreen) { }

        /// <summary>
        /// The base menu gets an empty title string because the title comes from the image loaded
        /// in LoadContent. Settings are read first, then entries are built and labelled, then
        /// handlers are wired, and only then are the starting values captured.
        /// </summary>
        public ElimRoomMenuScreen(MenuScreen.ActionOnCancelEnum actionOnCancel)
            : base(String.Empty)
        {
            menuLayout = MenuLayoutEnum.Table;

            CommonScreenLoads.HideBackgroundScreen();
            //get dimensions for X and Y
            if (GlobalSettings.gameMode == GameMode.Puzzle)
            {
                // Puzzle mode reads dimensions straight from the current settings without applying
                // any preset.
                dimX = globalSettings.puzzleGameBoardDim.X;
                dimY = globalSettings.puzzleGameBoardDim.Y;
            }
            else if (GlobalSettings.gameMode == GameMode.Territory)
            {
                //called from territory mode. support for multiple rooms.
                globalSettings.SetTerritoryPreset(GameSettingsMode.Local);
                // The dimensions are read after SetTerritoryPreset, so they reflect the current
                // preset rather than any earlier custom board.
                dimX = globalSettings.territoryGameBoardDim.X;
                dimY = globalSettings.territoryGameBoardDim.Y;
            }


            // These copies come from GlobalSettings statics. The displayed values always come from
            // localSettings instead, so the two sources can differ.
            currentRoundLength = GlobalSettings.roundDurationInSeconds;
            numSlugs = (int)(GlobalSettings.percentSlugs * 100f);
            numSpiders = (int)(GlobalSettings.percentSpiders * 100f);
            stickyDur = GlobalSettings.stickyDuration;
            stickyMax = GlobalSettings.stickyMax;

            // Restores the toggle from the shared testing flag, so reopening the screen shows the
            // current state.
            levelEditMode = globalSettings.testing;

            // Create our menu entries.
            levelEditMenuEntry = new MenuEntry(string.Empty);
            // Created with empty text, because SetMenuEntryText fills in Text and Value for all
            // nine entries straight after.
            difficultyMenuEntry = new MenuEntry(string.Empty);
            roundLengthMenuEntry = new MenuEntry(string.Empty);
            numSlugsMenuEntry = new MenuEntry(string.Empty);
            numSpidersMenuEntry = new MenuEntry(string.Empty);
            shrapnelSpeedMenuEntry = new MenuEntry(string.Empty);
            boardSizeMenuEntry = new MenuEntry(string.Empty);

            stickyMaxMenuEntry = new MenuEntry(string.Empty);
            stickyDurMenuEntry = new MenuEntry(string.Empty);

            // This must follow the creation of all nine entries, since it assigns to each of them.
            SetMenuEntryText();
            
            // Hook up menu event handlers.           
            levelEditMenuEntry.Incremented += levelEditMenuEntrySelected;
            // Both directions go to the same toggle, so either left or right flips the level edit
            // flag.
            levelEditMenuEntry.Decremented += levelEditMenuEntrySelected;

            difficultyMenuEntry.Incremented += difficultyIncremented;
            difficultyMenuEntry.Decremented += difficultyDecremented;

            shrapnelSpeedMenuEntry.Incremented += shrapnelSpeedIncremented;
            shrapnelSpeedMenuEntry.Decremented += shrapnelSpeedDecremented;

            boardSizeMenuEntry.Incremented += boardSizeIncremented;
            boardSizeMenuEntry.Decremented += boardSizeDecremented;

            roundLengthMenuEntry.Incremented += roundLengthIncremented;
            roundLengthMenuEntry.Decremented += roundLengthDecremented;

            numSlugsMenuEntry.Incremented += numSlugsIncremented;
            numSlugsMenuEntry.Decremented += numSlugsDecremented;

            numSpidersMenuEntry.Incremented += numSpidersIncremented;
            numSpidersMenuEntry.Decremented += numSpidersDecremented;

            stickyMaxMenuEntry.Incremented += stickyMaxIncremented;
            stickyMaxMenuEntry.Decremented += stickyMaxDecremented;

            stickyDurMenuEntry.Incremented += stickyDurIncremented;
            stickyDurMenuEntry.Decremented += stickyDurDecremented;

            // Add entries to the menu.
            MenuEntries.Add(difficultyMenuEntry);
            // The order fixes the indices: 0 is the preset, 1 is round length, 2 is board size, 3
            // is glitch bombs and 4 is shrapnel speed. SetMenuAllowNavigation counts from index 2,
            // so it hides every entry after round length.
            MenuEntries.Add(roundLengthMenuEntry);
            MenuEntries.Add(boardSizeMenuEntry);
            MenuEntries.Add(stickyMaxMenuEntry);
            MenuEntries.Add(shrapnelSpeedMenuEntry);

            // Read later by startGameMenuEntrySelected to choose the demo prompt and by OnCancel
            // to choose where to go.
            this.actionOnCancel = actionOnCancel;

            // Taken after SetTerritoryPreset and SetMenuEntryText have run, so a cancel returns to
            // the preset's values as they were on entry.
            numStickyPelletsStartingValue = globalSettings.localSettings.numStickyPellets;
            roundDurationStartingValue = globalSettings.localSettings.roundDuration;
        }

        public override void LoadContent()
        {
            // Assigned before base.LoadContent, and the path matches the one GetAssetNameList
            // returns.
            titleImage = HelperRoutines.CommonFileRoutines.BackgroundAssetLoader.GetTexture("menus/territory/title_territory");

            base.LoadContent(); //after the title is loaded.
        }

        /// <summary>
        /// Rebuilds every label and value from globalSettings.localSettings rather than from this
        /// screen's fields, and resynchronises currentRoundIndex along the way. Every handler calls
        /// it last, so the display shows whatever the preset and sync calls finally left in place.
        /// </summary>
        void SetMenuEntryText()
        {
            // Four spaces indent the sub-settings under the Preset row in the table.
            string tab = "    ";

            levelEditMenuEntry.Text = "Level Edit Mode";
            levelEditMenuEntry.Value = levelEditMode ? "on" : "off";

            difficultyMenuEntry.Text = "Preset";
            difficultyMenuEntry.Value = globalSettings.localSettings.TerritoryPresetModeToString();
            int globalRoundLength = globalSettings.localSettings.roundDuration;

            // Linear search for the stored duration. For example, 90 stops at index 3, while 45
            // finds no match and leaves the index at 7, which the increment handler wraps to 0 and
            // the decrement handler turns into 6.
            for (currentRoundIndex = 0; currentRoundIndex < RoundLengths.Length; currentRoundIndex++)
                if (RoundLengths[currentRoundIndex] == globalRoundLength)
                    break;

            roundLengthMenuEntry.Text = tab + "Round Length";
            // Formats the duration as minutes:seconds with two-digit seconds, independent of
            // locale. For example, 90 gives "1:30", 15 gives "0:15" and 300 gives "5:00".
            roundLengthMenuEntry.Value = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:D}:{1:D2}", 
                globalRoundLength / 60, globalRoundLength % 60);
            numSlugsMenuEntry.Text = tab + "numSlugs";
            numSlugsMenuEntry.Value = globalSettings.localSettings.percentSlugs + "%";
            numSpidersMenuEntry.Text = tab + "numSpiders";
            numSpidersMenuEntry.Value = globalSettings.localSettings.percentSpiders + "%";
            shrapnelSpeedMenuEntry.Text = tab + "Shrapnel Speed";
            shrapnelSpeedMenuEntry.Value = globalSettings.localSettings.shrapnelSpeedMode.ToString();
            int globalBoardSizeIndex = globalSettings.localSettings.boardSizeIndex;
            // boardSizeIndex must be a valid index into boardSizes, or this line throws. The board
            // size handlers set indices up to 9, so the array needs at least ten entries.
            Vector2 globalBoardSize = globalSettings.localSettings.boardSizes[globalBoardSizeIndex];

            boardSizeMenuEntry.Text = tab + "Board Size";
            // The enum name is shown, not the scale factor or the vector read above.
            boardSizeMenuEntry.Value = globalSettings.localSettings.boardSizeMode.ToString();
            stickyMaxMenuEntry.Text = tab + "Glitch Bombs";
            stickyMaxMenuEntry.Value = globalSettings.localSettings.numStickyPellets.ToString();
            stickyDurMenuEntry.Text = tab + "Glitch Bomb Duration";
            stickyDurMenuEntry.Value = globalSettings.localSettings.durationStickyPellets.ToString();
        }

        /// <summary>
        /// Steps forward through RoundLengths and wraps from 300 back to 15. The new duration is
        /// written after CopyAndSetToCustom and before the sync and save calls, so those calls see
        /// it.
        /// </summary>
        void roundLengthIncremented(object sender, PlayerIndexEventArgs e)
        {
            currentRoundIndex++;
            if (currentRoundIndex >= RoundLengths.Length)
            {
                currentRoundIndex = 0;
            }

            globalSettings.CopyAndSetToCustom();
            globalSettings.localSettings.roundDuration = RoundLengths[currentRoundIndex];
            globalSettings.SyncGlobalWithModeSettings(GameSettingsMode.Local);
            globalSettings.SaveToCustom(GameSettingsMode.Local);
            globalSettings.SetCustomMode(GameSettingsMode.Local);

            SetMenuEntryText();

        }

        /// <summary>
        /// Steps backward and wraps from 15 to 300. When the index was left at 7 by an unmatched
        /// duration, this lands on 6 (300 seconds).
        /// </summary>
        void roundLengthDecremented(object sender, PlayerIndexEventArgs e)
        {
            currentRoundIndex--;
            if (currentRoundIndex < 0)
            {
                currentRoundIndex = RoundLengths.Length - 1;
            }

            globalSettings.CopyAndSetToCustom();
            globalSettings.localSettings.roundDuration = RoundLengths[currentRoundIndex];
            globalSettings.SyncGlobalWithModeSettings(GameSettingsMode.Local);
            globalSettings.SaveToCustom(GameSettingsMode.Local);
            globalSettings.SetCustomMode(GameSettingsMode.Local);

            SetMenuEntryText();
        }

        /// <summary>
        /// Cycles VerySlow, Slow, Normal, Fast, VeryFast and back to VerySlow. Each mode takes
        /// shrapnelSpeedlist[0] through [4] in that order, so the list needs at least five entries.
        /// A mode outside these five leaves speed and mode unchanged, but the settings are still
        /// synced and saved.
        /// </summary>
        void shrapnelSpeedIncremented(object sender, PlayerIndexEventArgs e)
        {
            globalSettings.CopyAndSetToCustom();
            float globalShrapVelocity = globalSettings.localSettings.baseShrapnelVelocity;
            float[] shrapVelocityList = GlobalSettings.shrapnelSpeedlist;
            ShrapnelSpeeds shrapSpeedMode = globalSettings.localSettings.shrapnelSpeedMode;

            if (shrapSpeedMode == ShrapnelSpeeds.Normal)
            {
                globalSettings.localSettings.shrapnelVelocity = shrapVelocityList[3];
                globalSettings.localSettings.shrapnelSpeedMode = ShrapnelSpeeds.Fast;
            }
            else if (shrapSpeedMode == ShrapnelSpeeds.Fast)
            {
                globalSettings.localSettings.shrapnelVelocity = shrapVelocityList[4];
                globalSettings.localSettings.shrapnelSpeedMode = ShrapnelSpeeds.VeryFast;
            }
            else if (shrapSpeedMode == ShrapnelSpeeds.VeryFast)
            {
                globalSettings.localSettings.shrapnelVelocity = shrapVelocityList[0];
                globalSettings.localSettings.shrapnelSpeedMode = ShrapnelSpeeds.VerySlow;
            }
            else if (shrapSpeedMode == ShrapnelSpeeds.VerySlow)
            {
                globalSettings.localSettings.shrapnelVelocity = shrapVelocityList[1];
                globalSettings.localSettings.shrapnelSpeedMode = ShrapnelSpeeds.Slow;
            }
            else if (shrapSpeedMode == ShrapnelSpeeds.Slow)
            {
                globalSettings.localSettings.shrapnelVelocity = shrapVelocityList[2];
                globalSettings.localSettings.shrapnelSpeedMode = ShrapnelSpeeds.Normal;
            }

            globalSettings.SyncGlobalWithModeSettings(GameSettingsMode.Local);
            globalSettings.SaveToCustom(GameSettingsMode.Local);
            globalSettings.SetCustomMode(GameSettingsMode.Local);
            SetMenuEntryText();
        }

        /// <summary>
        /// The reverse of the increment cycle. VerySlow wraps to VeryFast, and each mode keeps the
        /// same list index as in the increment handler.
        /// </summary>
        void shrapnelSpeedDecremented(object sender, PlayerIndexEventArgs e)
        {
            globalSettings.CopyAndSetToCustom();
            float[] shrapVelocityList = GlobalSettings.shrapnelSpeedlist;
            ShrapnelSpeeds shrapSpeedMode = globalSettings.localSettings.shrapnelSpeedMode;

            if (shrapSpeedMode == ShrapnelSpeeds.VeryFast)
            {
                globalSettings.localSettings.shrapnelVelocity = shrapVelocityList[3];
                globalSettings.localSettings.shrapnelSpeedMode = ShrapnelSpeeds.Fast;
            }
            else if (shrapSpeedMode == ShrapnelSpeeds.VerySlow)
            {
                globalSettings.localSettings.shrapnelVelocity = shrapVelocityList[4];
                globalSettings.localSettings.shrapnelSpeedMode = ShrapnelSpeeds.VeryFast;
            }
            else if (shrapSpeedMode == ShrapnelSpeeds.Slow)
            {
                globalSettings.localSettings.shrapnelVelocity = shrapVelocityList[0];
                globalSettings.localSettings.shrapnelSpeedMode = ShrapnelSpeeds.VerySlow;
            }
            else if (shrapSpeedMode == ShrapnelSpeeds.Normal)
            {
                globalSettings.localSettings.shrapnelVelocity = shrapVelocityList[1];
                globalSettings.localSettings.shrapnelSpeedMode = ShrapnelSpeeds.Slow;
            }
            else if (shrapSpeedMode == ShrapnelSpeeds.Fast)
            {
                globalSettings.localSettings.shrapnelVelocity = shrapVelocityList[2];
                globalSettings.localSettings.shrapnelSpeedMode = ShrapnelSpeeds.Normal;
            }

            globalSettings.SyncGlobalWithModeSettings(GameSettingsMode.Local);
            globalSettings.SaveToCustom(GameSettingsMode.Local);
            globalSettings.SetCustomMode(GameSettingsMode.Local);
            SetMenuEntryText();
        }

        /// <summary>
        /// The index increment and wrap are replaced by whichever branch matches the current mode,
        /// so the cycle runs Tiny(1, 0.5), Small(3, 0.75), Normal(5, 1), Large(7, 1.25), Huge(9,
        /// 1.5), then back to Tiny. Only a mode outside these five keeps the stepped index.
        /// </summary>
        void boardSizeIncremented(object sender, PlayerIndexEventArgs e)
        {
            globalSettings.CopyAndSetToCustom();
            globalSettings.localSettings.boardSizeIndex++;
            if (globalSettings.localSettings.boardSizeIndex >= globalSettings.localSettings.boardSizes.Length)
            {
                globalSettings.localSettings.boardSizeIndex = 0;
            }

            if (globalSettings.localSettings.boardSizeMode == BoardSize.Normal)
            {
                globalSettings.localSettings.boardSizeIndex = 7;//1.25
                globalSettings.localSettings.boardSize = 1.25f;
                globalSettings.localSettings.boardSizeMode = BoardSize.Large;
            }
            else if (globalSettings.localSettings.boardSizeMode == BoardSize.Large)
            {
                globalSettings.localSettings.boardSizeIndex = 9;//1.5
                globalSettings.localSettings.boardSize = 1.5f;
                globalSettings.localSettings.boardSizeMode = BoardSize.Huge;
            }
            else if (globalSettings.localSettings.boardSizeMode == BoardSize.Huge)
            {
                globalSettings.localSettings.boardSizeIndex = 1;//0.5
                globalSettings.localSettings.boardSize = 0.5f;
                globalSettings.localSettings.boardSizeMode = BoardSize.Tiny;
            }
            else if (globalSettings.localSettings.boardSizeMode == BoardSize.Tiny)
            {
                globalSettings.localSettings.boardSizeIndex = 3;//0.75
                globalSettings.localSettings.boardSize = 0.75f;
                globalSettings.localSettings.boardSizeMode = BoardSize.Small;
            }

            else if (globalSettings.localSettings.boardSizeMode == BoardSize.Small)
            {
                globalSettings.localSettings.boardSizeIndex = 5;//1
                globalSettings.localSettings.boardSize = 1f;
                globalSettings.localSettings.boardSizeMode = BoardSize.Normal;
            }
            globalSettings.SyncGlobalWithModeSettings(GameSettingsMode.Local);
            globalSettings.SaveToCustom(GameSettingsMode.Local);
            globalSettings.SetCustomMode(GameSettingsMode.Local);
            SetMenuEntryText();
        }

        /// <summary>
        /// Runs the increment cycle in reverse, so Tiny wraps to Huge. The negative-index check
        /// only takes effect before the mode branches, which overwrite the index for any of the
        /// five known modes.
        /// </summary>
        void boardSizeDecremented(object sender, PlayerIndexEventArgs e)
        {
            globalSettings.CopyAndSetToCustom();
            if (globalSettings.localSettings.boardSizeIndex < 0)
            {
                globalSettings.localSettings.boardSizeIndex = globalSettings.localSettings.boardSizes.Length - 1;
            }

            if (globalSettings.localSettings.boardSizeMode == BoardSize.Huge)
            {
                globalSettings.localSettings.boardSizeIndex = 7;//1.25
                globalSettings.localSettings.boardSize = 1.25f;
                globalSettings.localSettings.boardSizeMode = BoardSize.Large;
            }
            else if (globalSettings.localSettings.boardSizeMode == BoardSize.Tiny)
            {
                globalSettings.localSettings.boardSizeIndex = 9;//1.5
                globalSettings.localSettings.boardSize = 1.5f;
                globalSettings.localSettings.boardSizeMode = BoardSize.Huge;
            }
            else if (globalSettings.localSettings.boardSizeMode == BoardSize.Small)
            {
                globalSettings.localSettings.boardSizeIndex = 1;//0.5
                globalSettings.localSettings.boardSize = 0.5f;
                globalSettings.localSettings.boardSizeMode = BoardSize.Tiny;
            }
            else if (globalSettings.localSettings.boardSizeMode == BoardSize.Normal)
            {
                globalSettings.localSettings.boardSizeIndex = 3;//0.75
                globalSettings.localSettings.boardSize = 0.75f;
                globalSettings.localSettings.boardSizeMode = BoardSize.Small;
            }

            else if (globalSettings.localSettings.boardSizeMode == BoardSize.Large)
            {
                globalSettings.localSettings.boardSizeIndex = 5;//1
                globalSettings.localSettings.boardSize = 1f;
                globalSettings.localSettings.boardSizeMode = BoardSize.Normal;
            }

            globalSettings.SyncGlobalWithModeSettings(GameSettingsMode.Local);
            globalSettings.SaveToCustom(GameSettingsMode.Local);
            globalSettings.SetCustomMode(GameSettingsMode.Local);
            SetMenuEntryText();
        }

        /// <summary>
        /// Shows or hides every entry from index 2 onward. With the order set in the constructor,
        /// that covers board size, glitch bombs and shrapnel speed, and leaves the preset and round
        /// length in place.
        /// </summary>
        void SetMenuAllowNavigation(bool allow)
        {
            for (int i = 2; i < MenuEntries.Count; i++)
            {
                MenuEntries[i].Focusable = allow;
                MenuEntries[i].Visible = allow;
            }
        }

        /// <summary>
        /// Steps the enum by one and wraps when it reaches the NumPresets count value. Unlike the
        /// other handlers, it makes no copy or save calls and lets SetTerritoryPreset rewrite the
        /// local settings wholesale.
        /// </summary>
        void difficultyIncremented(object sender, PlayerIndexEventArgs e)
        {
            GlobalSettings.currentPreset = (TerritoryPresets)GlobalSettings.currentPreset + 1;
            if (GlobalSettings.currentPreset == TerritoryPresets.NumPresets)
            {
                GlobalSettings.currentPreset = TerritoryPresets.VanillaBean;
            }
            globalSettings.SetTerritoryPreset(GameSettingsMode.Local);
            SetMenuEntryText();
        }

        void difficultyDecremented(object sender, PlayerIndexEventArgs e)
        {
            // Stepping below the first value wraps to Custom rather than to the value just before
            // NumPresets.
            GlobalSettings.currentPreset = (TerritoryPresets)GlobalSettings.currentPreset - 1;
            if (GlobalSettings.currentPreset < 0)
            {
                GlobalSettings.currentPreset = TerritoryPresets.Custom;
            }
            globalSettings.SetTerritoryPreset(GameSettingsMode.Local);
            SetMenuEntryText();
        }

        /// <summary>
        /// Steps by 10 and wraps anything above 100 to 0. For example, 100 goes to 110 and then 0,
        /// while 95 goes to 105 and then 0, so off-grid values rejoin the multiples of 10 at 0.
        /// </summary>
        void numSlugsIncremented(object sender, PlayerIndexEventArgs e)
        {
            globalSettings.CopyAndSetToCustom();
            globalSettings.localSettings.percentSlugs += 10;
            if (globalSettings.localSettings.percentSlugs > 100)
                globalSettings.localSettings.percentSlugs = 0;
            globalSettings.SyncGlobalWithModeSettings(GameSettingsMode.Local);
            globalSettings.SaveToCustom(GameSettingsMode.Local);
            globalSettings.SetCustomMode(GameSettingsMode.Local);
            globalSettings.CopyAndSetToCustom();
            SetMenuEntryText();
        }

        /// <summary>
        /// Steps down by 10 and wraps anything below 0 to 100. For example, 5 goes to -5 and then
        /// 100.
        /// </summary>
        void numSlugsDecremented(object sender, PlayerIndexEventArgs e)
        {
            globalSettings.CopyAndSetToCustom();
            globalSettings.localSettings.percentSlugs -= 10;
            if (globalSettings.localSettings.percentSlugs < 0)
                globalSettings.localSettings.percentSlugs = 100;
            globalSettings.SyncGlobalWithModeSettings(GameSettingsMode.Local);
            globalSettings.SaveToCustom(GameSettingsMode.Local);
            globalSettings.SetCustomMode(GameSettingsMode.Local);
            globalSettings.CopyAndSetToCustom();
            SetMenuEntryText();
        }

        /// <summary>
        /// Same stepping and wrap as the slug percentage, applied to percentSpiders.
        /// </summary>
        void numSpidersIncremented(object sender, PlayerIndexEventArgs e)
        {
            globalSettings.CopyAndSetToCustom();
            globalSettings.localSettings.percentSpiders += 10;
            if (globalSettings.localSettings.percentSpiders > 100)
                globalSettings.localSettings.percentSpiders = 0;
            globalSettings.SyncGlobalWithModeSettings(GameSettingsMode.Local);
            globalSettings.SaveToCustom(GameSettingsMode.Local);
            globalSettings.SetCustomMode(GameSettingsMode.Local);
            globalSettings.CopyAndSetToCustom();
            SetMenuEntryText();
        }

        /// <summary>
        /// Same as the slug decrement: anything below 0 wraps to 100.
        /// </summary>
        void numSpidersDecremented(object sender, PlayerIndexEventArgs e)
        {
            globalSettings.CopyAndSetToCustom();
            globalSettings.localSettings.percentSpiders -= 10;
            if (globalSettings.localSettings.percentSpiders < 0)
                globalSettings.localSettings.percentSpiders = 100;
            globalSettings.SyncGlobalWithModeSettings(GameSettingsMode.Local);
            globalSettings.SaveToCustom(GameSettingsMode.Local);
            globalSettings.SetCustomMode(GameSettingsMode.Local);
            globalSettings.CopyAndSetToCustom();
            SetMenuEntryText();
        }

        /// <summary>
        /// Relies on enum order. One past Single wraps to Campaign.
        /// </summary>
        void TerritoryModeMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            territoryMode = territoryMode + 1;
            if (territoryMode > TerritoryMode.Single)
                territoryMode = TerritoryMode.Campaign;

            SetMenuEntryText();
        }

        void numPlayersMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            numPlayers++;
            if (numPlayers > 4)
                numPlayers = 1;
            GlobalSettings.numPlayers = numPlayers;

            SetMenuEntryText();
        }

        /// <summary>
        /// Upward, 10 goes to 11 and wraps to 1, so stepping up never reaches 0. Zero is reachable
        /// only by stepping down from 1.
        /// </summary>
        void stickyMaxIncremented(object sender, PlayerIndexEventArgs e)
        {
            globalSettings.CopyAndSetToCustom();
            globalSettings.localSettings.numStickyPellets++;
            if (globalSettings.localSettings.numStickyPellets > 10)
                globalSettings.localSettings.numStickyPellets = 1;
            globalSettings.SyncGlobalWithModeSettings(GameSettingsMode.Local);
            globalSettings.SaveToCustom(GameSettingsMode.Local);
            globalSettings.SetCustomMode(GameSettingsMode.Local);
            SetMenuEntryText();
        }

        /// <summary>
        /// Downward, 0 goes to -1 and wraps to 10. Zero itself is an allowed value here.
        /// </summary>
        void stickyMaxDecremented(object sender, PlayerIndexEventArgs e)
        {
            globalSettings.CopyAndSetToCustom();
            globalSettings.localSettings.numStickyPellets--;
            if (globalSettings.localSettings.numStickyPellets < 0)
                globalSettings.localSettings.numStickyPellets = 10;
            globalSettings.SyncGlobalWithModeSettings(GameSettingsMode.Local);
            globalSettings.SaveToCustom(GameSettingsMode.Local);
            globalSettings.SetCustomMode(GameSettingsMode.Local);
            SetMenuEntryText();
        }

        /// <summary>
        /// Duration is kept in the range 1 to 16 in both directions: 16 goes to 17 and wraps to 1.
        /// </summary>
        void stickyDurIncremented(object sender, PlayerIndexEventArgs e)
        {
            globalSettings.CopyAndSetToCustom();
            globalSettings.localSettings.durationStickyPellets++;
            if (globalSettings.localSettings.durationStickyPellets > 16)
                globalSettings.localSettings.durationStickyPellets = 1;
            globalSettings.SyncGlobalWithModeSettings(GameSettingsMode.Local);
            globalSettings.SaveToCustom(GameSettingsMode.Local);
            globalSettings.SetCustomMode(GameSettingsMode.Local);
            SetMenuEntryText();
        }

        void stickyDurDecremented(object sender, PlayerIndexEventArgs e)
        {
            globalSettings.CopyAndSetToCustom();
            globalSettings.localSettings.durationStickyPellets--;
            // 1 goes to 0 and wraps to 16, so the duration never reaches 0.
            if (globalSettings.localSettings.durationStickyPellets < 1)
                globalSettings.localSettings.durationStickyPellets = 16;
            globalSettings.SyncGlobalWithModeSettings(GameSettingsMode.Local);
            globalSettings.SaveToCustom(GameSettingsMode.Local);
            globalSettings.SetCustomMode(GameSettingsMode.Local);
            SetMenuEntryText();
        }

        void levelEditMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The flag is written to the shared testing field, so it lasts after this screen
            // closes and is read back on the next construction.
            levelEditMode = !levelEditMode;
            globalSettings.testing = levelEditMode;
            SetMenuEntryText();
        }

        /// <summary>
        /// Event handler for when the start game menu entry is selected.
        /// </summary>
        virtual protected void startGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The demo prompt is requested only when this screen was opened with
            // ReturnToPreviousScreen. ElimRoomMenuScreenNetworked overrides this method to notify
            // clients and load a networked game instead.
            bool ShowDemoPrompt = false;
            if (actionOnCancel == ActionOnCancelEnum.ReturnToPreviousScreen)
                ShowDemoPrompt = true;

            StartGame(ShowDemoPrompt);
        }

        /// <summary>
        /// Stops menu sound effects and restores the saved music volume, or the default if none is
        /// saved, before pushing the game screen on top. This screen is not removed here.
        /// </summary>
        protected void StartGame(bool ShowDemo)
        {
            //stop all menu sounds from playing
            GameAudio.StopAllSFX();

            //Adjust music volume so it isn't using the menu volume
            GameAudio.AdjustMusicVolume(DataManagement.GetGameOptionFloat("musicVolume", GlobalSettings.defaultMusicVolume));

            //start Exampe game
            ScreenManager.AddScreen(new ExampleGame(ExampleGameType.DemoTutorialTerritory, ShowDemo),
                                                                                  ControllingPlayer);
        }


        /// <summary>
        /// Event handler for the back menu entry; cancels this screen.
        /// </summary>
        void backMenuEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            // Goes through OnCancel, so backing out restores the same starting values as a cancel
            // does.
            OnCancel(e.PlayerIndex);
        }

        /// <summary>
        /// Every entry starts the game when selected, whatever entryIndex is. Values change only
        /// through the Incremented and Decremented events.
        /// </summary>
        protected override void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            startGameMenuEntrySelected(null, new PlayerIndexEventArgs(playerIndex));
        }

        /// <summary>
        /// Restores only localSettings. None of the sync, save or custom-mode calls the handlers
        /// make are repeated here, and the other settings keep their changed values.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            //set these values back to when the screen was first launched
            globalSettings.localSettings.numStickyPellets = numStickyPelletsStartingValue;
            globalSettings.localSettings.roundDuration = roundDurationStartingValue;

            // ReturnToPreviousScreen and ReturnToMainMenu both load the main menu. Any other
            // action only removes this screen.
            if (actionOnCancel == ActionOnCancelEnum.ReturnToPreviousScreen)
            {
                CommonScreenLoads.LoadMainMenu(ScreenManager);
            }
            else if (actionOnCancel == ActionOnCancelEnum.ReturnToMainMenu)
            {
                CommonScreenLoads.LoadMainMenu(ScreenManager);
            }
            else
            {
                ScreenManager.RemoveScreen(this);
            }
        }


        /// <summary>
        /// Drawing is left entirely to the base menu. The networked subclass calls this method only
        /// for the host.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            SpriteFont font = ScreenManager.Font;

            base.Draw(gameTime);
        }

    }
}
