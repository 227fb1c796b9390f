/*
 * Builds a menu for picking a campaign level and a player count, switching two testing options,
 * and starting play. The constructor copies the current level and board size from the shared
 * GlobalSettings instance, using the Treasure or Territory slot chosen by GlobalSettings.gameMode,
 * and rebuilds the active player list. Each handler changes a local value, writes it back to
 * GlobalSettings and calls SetMenuEntryText so the labels match. Start Game passes the chosen
 * level to GlobalSettings.updateLevelSettings and then opens the next screen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace CircuitGame
{
    // Level select screen Used for both Elimination and Treasure Hunt
    class CampaignMenuScreen : MenuScreen
    {
        /// <summary>
        /// These fields are static, so every instance shares them and they keep the last values
        /// assigned after this screen closes.
        /// </summary>
        static float dimX;
        static float dimY;

        /// <summary>
        /// These are defaults only: the constructor overwrites all three from GlobalSettings before
        /// any entry is shown.
        /// </summary>
        static int numPlayers = 1;
        static int numSlugs = 60;
        static int numSpiders = 80;

        /// <summary>
        /// Static copies of the GlobalSettings testing and recordInput flags. Each toggle handler
        /// flips its copy and then writes it back.
        /// </summary>
        static bool levelEditMode = false;
        static bool recordInputMode = false;

        MenuEntry startGameMenuEntry;
        MenuEntry levelMenuEntry;
        MenuEntry numPlayersMenuEntry;
        MenuEntry levelEditMenuEntry;
        MenuEntry recordInputMenuEntry;
        GlobalSettings globalSettings = GlobalSettings.GetInstance();
        /// <summary>
        /// This fallback level is kept only when gameMode is neither Treasure nor Territory.
        /// Otherwise the constructor replaces it with the stored level for that mode.
        /// </summary>
        int currentLevel = 15;

        public CampaignMenuScreen(string gameMode)
            : base(gameMode + " Campaign Options")
        {
            // Create our menu entries.
            if (GlobalSettings.gameMode == GameMode.Treasure)
            {
                dimX = globalSettings.puzzleGameBoardDim.X;
                dimY = globalSettings.puzzleGameBoardDim.Y;
                // Slot 0 of currentLevel belongs to Treasure and slot 1 to Territory.
                // updateCurrentLevel writes back to the same slots.
                currentLevel = globalSettings.currentLevel[0];
            }
            else if (GlobalSettings.gameMode == GameMode.Territory)
            {
                dimX = globalSettings.territoryGameBoardDim.X;
                dimY = globalSettings.territoryGameBoardDim.Y;
                currentLevel = globalSettings.currentLevel[1];
            }

            // Percentages stored as fractions become whole numbers, so 0.6 gives 60. The cast
            // truncates, so 0.599 gives 59.
            numSlugs = (int)(GlobalSettings.percentSlugs * 100);
            numSpiders = (int)(GlobalSettings.percentSpiders * 100);
            numPlayers = GlobalSettings.numPlayers;

            // Clearing first leaves the active list holding exactly players 0 to numPlayers-1,
            // with nothing left over from an earlier count.
            globalSettings.activePlayers.Clear();
            for (byte i = 0; i < numPlayers; i++)
            {

                globalSettings.activePlayers.AddPlayer(i);
            }
                        
            // Entries whose labels depend on state start with empty text. SetMenuEntryText fills
            // them in below.
            levelMenuEntry = new MenuEntry(string.Empty);
            startGameMenuEntry = new MenuEntry("Start Game");
            numPlayersMenuEntry = new MenuEntry(string.Empty);
            levelEditMenuEntry = new MenuEntry(string.Empty);
            recordInputMenuEntry = new MenuEntry(string.Empty);

            levelEditMode = globalSettings.testing;
            levelEditMenuEntry.Text = "Level Edit Mode: " + ((levelEditMode) ? "on" : "off");
            recordInputMode = globalSettings.recordInput;
            recordInputMenuEntry.Text = "Record Inputs: " + ((recordInputMode) ? "on" : "off");

            SetMenuEntryText();

            MenuEntry backMenuEntry = new MenuEntry("Back");

            // Hook up menu event handlers.
            levelMenuEntry.Selected+=new EventHandler<PlayerIndexEventArgs>(levelMenuEntryIncremented);
            // The Selected hookup above uses the same handler, so pressing select on the level
            // entry also moves to the next level.
            levelMenuEntry.Incremented +=new EventHandler<PlayerIndexEventArgs>(levelMenuEntryIncremented);
            levelMenuEntry.Decremented +=new EventHandler<PlayerIndexEventArgs>(levelMenuEntryDecremented);
            startGameMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(startGameMenuEntrySelected);
            numPlayersMenuEntry.Selected +=new EventHandler<PlayerIndexEventArgs>(numPlayersMenuEntrySelected);
            // Select, increment and decrement all run the same toggle, so any of the three flips
            // edit mode on or off.
            levelEditMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(leveEditMenuEntrySelected);
            levelEditMenuEntry.Incremented += new EventHandler<PlayerIndexEventArgs>(leveEditMenuEntrySelected);
            levelEditMenuEntry.Decremented += new EventHandler<PlayerIndexEventArgs>(leveEditMenuEntrySelected);
            recordInputMenuEntry.Selected += new EventHandler<PlayerIndexEventArgs>(recordInputsMenuEntrySelected);
            recordInputMenuEntry.Incremented += new EventHandler<PlayerIndexEventArgs>(recordInputsMenuEntrySelected);
            recordInputMenuEntry.Decremented += new EventHandler<PlayerIndexEventArgs>(recordInputsMenuEntrySelected);
            // Back is routed to the inherited OnCancel handler.
            backMenuEntry.Selected += OnCancel;
            
            // Add entries to the menu.
            MenuEntries.Add(startGameMenuEntry);
            MenuEntries.Add(numPlayersMenuEntry);
            MenuEntries.Add(levelMenuEntry);
            MenuEntries.Add(levelEditMenuEntry);
            MenuEntries.Add(recordInputMenuEntry);
            MenuEntries.Add(backMenuEntry);
        }

        // Fills in the latest values for the options screen menu text.
        void SetMenuEntryText()
        {
            // Rebuilds all four labels from the current field values. Call it after any change so
            // the menu never shows a stale value.
            levelMenuEntry.Text = "Level: " + currentLevel;
            numPlayersMenuEntry.Text = "numPlayers: " + numPlayers;
            levelEditMenuEntry.Text = "Level Edit Mode: " + ((levelEditMode) ? "on" : "off");
            recordInputMenuEntry.Text = "Record Inputs: " + ((recordInputMode) ? "on" : "off");
        }

        void levelMenuEntryIncremented(object sender, PlayerIndexEventArgs e)
        {
            // Wraps forward to level 1 after the last level. With 20 puzzle levels, 20 goes to 21
            // and is reset to 1. The bound is puzzleLevels.Count in both game modes.
            currentLevel++;
            if (currentLevel > globalSettings.puzzleLevels.Count)
            {
                currentLevel = 1;
            }
            SetMenuEntryText();
            updateCurrentLevel();
        }

        void levelMenuEntryDecremented(object sender, PlayerIndexEventArgs e)
        {
            // Wraps backward from level 1 to the last level: 1 becomes 0, which is replaced by
            // puzzleLevels.Count.
            currentLevel--;
            if (currentLevel < 1)
            {
                currentLevel = globalSettings.puzzleLevels.Count;
            }
            SetMenuEntryText();
            updateCurrentLevel();
        }
        /// <summary>
        /// Stores the chosen level in the GlobalSettings slot for the current mode, so the screen
        /// starts from it when it is opened again. In any other mode nothing is stored.
        /// </summary>
        void updateCurrentLevel()
        {
            SetMenuEntryText();
            if (GlobalSettings.gameMode == GameMode.Treasure)
                globalSettings.currentLevel[0] = currentLevel;
            else if (GlobalSettings.gameMode == GameMode.Territory)
                globalSettings.currentLevel[1] = currentLevel;
        }

        void startGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The chosen level is applied to GlobalSettings first, so the settings are in place
            // before the next screen is created.
            globalSettings.updateLevelSettings(currentLevel, GlobalSettings.gameMode);

            // Treasure first shows a level description screen. Every other mode goes straight
            // through the loading screen into an EliminationRoomGame.
            if (GlobalSettings.gameMode == GameMode.Treasure)
            {
                ScreenManager.AddScreen(new LevelDescriptionScreen(DescriptionPostScreen.Level, true, DescriptionSpecialCase.None), e.PlayerIndex);
            }
            else
            {
                LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new EliminationRoomGame());
            }
        }

        void numPlayersMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Cycles the count 1, 2, 3, 4 and back to 1. It updates both the static
            // GlobalSettings.numPlayers and the active player list, which gets indices 0 to
            // numPlayers-1.
            numPlayers++;
            if (numPlayers > 4)
            {
                numPlayers = 1;
            }
            GlobalSettings.numPlayers = numPlayers;
            globalSettings.activePlayers.Clear();
            for (byte i = 0; i < numPlayers; i++)
            {

                globalSettings.activePlayers.AddPlayer(i);
            }
            SetMenuEntryText();
        }

        void leveEditMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Flips the flag, copies it to GlobalSettings.testing and refreshes the label.
            levelEditMode = !levelEditMode;
            globalSettings.testing = levelEditMode;
            SetMenuEntryText();
        }

        void recordInputsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Follows the same pattern for input recording: flip the flag, store it in
            // GlobalSettings.recordInput and refresh the label.
            recordInputMode = !recordInputMode;
            globalSettings.recordInput = recordInputMode;
            SetMenuEntryText();
        }
    }
}
