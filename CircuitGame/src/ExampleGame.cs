/*
 * Runs a scripted tutorial or demo match on the game board, replaying timed inputs from a tutorial
 * file on the in-game players and pausing for popup messages that the player dismisses or skips.
 * Initialize snapshots the local settings, builds the board and players, loads the script and
 * message queue, or, with the tutorial off, exits straight to an EliminationRoomGame. Update
 * advances timeTotal only while unpaused, and HandleInput fires every scripted input whose
 * timestamp has been reached. A Message input sets messageScreenOn and pauseGame, which stops both
 * playback and the clock until the front message is confirmed. When the queue empties or the
 * player skips, LoadEliminationRoomGame restores the snapshot settings and loads the main match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using AVNTSteamWrapper;

using System.IO;

using QuabeTo;

namespace CircuitGame
{
	/// <summary>
	/// Tutorial screen built on CircuitGame that drives Tom players from a timed input script
	/// instead of live controls.
	/// </summary>
	public class ExampleGame : CircuitGame
	{
        //===================================================================
        // ATTRACT MODE OVERIDES
        //===================================================================

        // how much to expand the rectangle of popup messages by
        const int hPad = 32;
        /// <summary>
        /// Padding in pixels around popup text; ConfigurePopupMessage uses hPad on both sides, vPad
        /// above the text and vPad * 8 below it to leave room for the prompts.
        /// </summary>
        const int vPad = 16;

        /// <summary>
        /// Cursor into inputList for the next scripted input; it wraps to 0 after the last entry.
        /// </summary>
        int inputIndex;

        /// <summary>
        /// Milliseconds of playback since the script started or last looped; it is not advanced
        /// while pauseGame is set, so script timing freezes during popups.
        /// </summary>
        float timeTotal;

        Clock roundClock;

        Scoreboard scoreboard;

        /// <summary>
        /// Set together with messageScreenOn by a Message input; while true, Update skips the base
        /// update, the clock and the time count.
        /// </summary>
        bool pauseGame;

        bool messageScreenOn;
        /// <summary>
        /// Queue of popup texts; the front entry is the one shown, and each confirmation removes
        /// it, so the order must match the order of Message inputs in the script.
        /// </summary>
        List<string> messageList = new List<string>();

        /// <summary>
        /// Requested by the constructor, then overwritten in Initialize from the saved play options
        /// when it starts out true.
        /// </summary>
        bool enableTutorial = true;

        BoardSize boardSizeMode = BoardSize.Normal;

        /// <summary>
        /// Popup background, loaded in Initialize and drawn stretched over backgroundRectangle.
        /// </summary>
        static Texture2D gradientTexture;
        ExampleGameType exampleType;

        Texture2D bgTexture;
        Texture2D fgTexture;

        /// <summary>
        /// Index into worms that receives the scripted inputs; SwitchPlayer inputs cycle it through
        /// every worm.
        /// </summary>
        int BotPlayer;

        /// <summary>
        /// Board size values copied from the local settings in Initialize.
        /// </summary>
        int boardSizeIndex;

        float boardSize;

        Rectangle backgroundRectangle = new Rectangle();
        Vector2 textPosition = Vector2.Zero;

        /// <summary>
        /// Preset in effect before the tutorial replaced the settings; LoadEliminationRoomGame puts
        /// it back.
        /// </summary>
        TerritoryPresets savedPreset;

        /// <summary>
        /// Copy of the local settings taken before the tutorial preset is applied, restored when
        /// the saved preset was Custom.
        /// </summary>
        ModeSettings savedCustomPreset = new ModeSettings();

        /// <summary>
        /// Continue and skip prompts, created together the first time ConfigurePopupMessage runs
        /// and only repositioned afterwards.
        /// </summary>
        PressA pressA;
        PressA pressX;

        /// <summary>
        /// Input state from the previous HandleInput call, stored at its end.
        /// </summary>
        KeyboardState oldKeyboardState;
        GamePadState oldGamePadState;

        #region initialization
        /// <summary>
        /// Defaults to asking for the tutorial; Initialize can still turn it off from the saved
        /// options.
        /// </summary>
        public ExampleGame(ExampleGameType exampleType) :
            this(exampleType, true)
        { }


        /// <summary>
        /// Passes no parent to the base and adds the first Tom, bound to PlayerIndex.One;
        /// Initialize relies on worms[0] existing.
        /// </summary>
        public ExampleGame(ExampleGameType exampleType, bool enableTutorial) :
            base(null)
        {
            this.exampleType = exampleType;
            worms.Add(new Tom(PlayerIndex.One));
            this.enableTutorial = enableTutorial;
            messageScreenOn = false;
            pauseGame = false;
        }


        /// <summary>
        /// Must run after the constructor has added worms[0]. The settings snapshot is taken before
        /// any tutorial preset is synced in, so that LoadEliminationRoomGame can restore what the
        /// player had chosen.
        /// </summary>
        public override void Initialize()
        {
            InitializeAttractMode();

            boardSizeIndex = globalSettings.localSettings.boardSizeIndex;
            boardSize = globalSettings.localSettings.boardSize;
            boardSizeMode = globalSettings.localSettings.boardSizeMode;

            // Copied rather than referenced, so later changes to the local settings do not reach
            // the snapshot.
            savedCustomPreset = globalSettings.localSettings.Copy();

            savedPreset = GlobalSettings.currentPreset;

            bool enableIt = enableTutorial;

            // reset the game the first time so we ratchet through in different manners if the user backs out a bunch
            if (enableTutorial)
            {
                // With repeat plays allowed (the default is true) the tutorial always runs;
                // otherwise it runs only if it has never been played.
                enableIt = DataManagement.GetGameOptionBool("multiplePlaysEnabled", true);
                if (!enableIt)
                {
                    enableIt = !DataManagement.GetGameOptionBool("tutorialTutorialPlayed", false);
                }

                enableTutorial = enableIt;
            }

            if (enableIt == true)
            {
                // The tutorial plays on the VanillaBean preset and marks itself played, so with
                // repeat plays disabled it will not run again.
                globalSettings.SyncGlobalWithModeSettings(GameSettingsMode.Local, TerritoryPresets.VanillaBean);

                DataManagement.SetGameOption("tutorialTutorialPlayed", true);

            }

			// A gameMode value of 0 uses the puzzle board dimensions, and any other mode uses the
			// territory dimensions.
			if( (int)GlobalSettings.gameMode == 0 )
				board.Initialize( (int)globalSettings.puzzleGameBoardDim.X, (int)globalSettings.puzzleGameBoardDim.Y );
			else
				board.Initialize( (int)globalSettings.territoryGameBoardDim.X, (int)globalSettings.territoryGameBoardDim.Y );

            // clockFinished is the expiry callback and has an empty body, so the round timer
            // running out has no effect here.
            roundClock = new Clock( GlobalSettings.roundDurationInSeconds, Vector2.Zero, clockFinished);

            roundClock.Start();

            // The first player starts in the board's top-left node at index 0.
            worms[0].InitializeForBoard( board, GlobalSettings.wormLength, Vector2.Zero, Color.LimeGreen, 0 );

			if (GlobalSettings.gameMode == GameMode.Territory)
			{
                // The count check stops a second opponent being added if Initialize runs again;
                // the new Tom also uses PlayerIndex.One and starts in the top-right corner, with x
                // equal to the board width minus 1.
                if (enableIt && worms.Count == 1)
                {
                    worms.Add(new Tom(PlayerIndex.One));

                    worms[1].InitializeForBoard(board, GlobalSettings.wormLength, new Vector2(board.boardDimension.X - 1, 0), Color.Orange, 1);
                }

                // Placed 140 pixels in from the right edge of the viewport and 200 pixels down.
                scoreboard = new Scoreboard(board, new Vector2(ScreenManager.GraphicsDevice.Viewport.Width - 140, 200), ref playerIndexToArrayIndexDict);
                scoreboard.Initialize();
            }

            worms[0].enabled = true;

            if ( enableTutorial && worms.Count > 1 )
            {
                worms[1].enabled = true;
            }

            // Turned on so that wormDied never decrements lives during the tutorial.
            DataManagement.CurrentGameData.Options["infiniteLives"] = true;

            if (GlobalSettings.gameMode == GameMode.Territory)
            {
                board.createTerritoryEnergySources();
            }

            {
                // The slug count is truncated: 10 enemy nodes at a percentSlugs of 0.25 gives 2.5,
                // which spawns 2.
                board.spawnSlugs((int)(board.enemyNodes.Count() * GlobalSettings.percentSlugs));
            }

            foreach (SearchLine sl in board.searchLines)
            {
                sl.Initialize();
            }

            // Loaded even when the tutorial is off, since the screen may still draw before it
            // exits.
            gradientTexture = BackgroundAssetLoader.GetTexture("tutorials/tutorial_dialog_box_bg");

            if (enableTutorial)
            {
                if ((int)exampleType == 0)
                {
                    // A type value of 0 plays the basic script; each Message entry in a script
                    // pops the next string added below.
                    ReadInputsFromFile("basic_tutorial.txt");

                    messageList.Add("Tutorial screen proof of concept. Shitty tutorial starting...");
                    messageList.Add("Move your ship around with the directional pad or analog stick");
                    messageList.Add("Rotate a tile by holding down 'A' and moving around it");
                    messageList.Add("Stop the spider! Press the 'R' button and drop a sticky pellet");
                    messageList.Add("Complete the circuit for the win. Not too hard, right?");
                    messageList.Add("Circuit completed! You win!");
                }
                else if (exampleType == ExampleGameType.DemoTutorial)
                {
                    ReadInputsFromFile("demo_tutorial.txt");

                    // Strings use embedded newlines; MeasureString in ConfigurePopupMessage
                    // accounts for every line when sizing the box.
                    messageList.Add("Welcome to the Tutorial! \nSit back and let us show you how to play");

                    messageList.Add(
                                "To MOVE TOM around you'll use the directional pad or left analog stick");

                    messageList.Add(
                                "To ROTATE a tile you'll hold down 'A' (or space) while moving around it");

                    messageList.Add ("Try to energize all of the tiles to overload the circuit");

                    messageList.Add(
                                "To drop a sticky pellet Press the 'Right Trigger' or 'Shift Key' ");

                    messageList.Add(
                                "If another spider runs into one that's stuck, \nthey'll both get destroyed... for a while");

                    messageList.Add(
                                "Complete the circuit for the win. \nKeep an eye on your energy (top of the screen), \nif it's gone, you're gone.");

                    messageList.Add("Piece of cake, right? Now you try...");
                }
                else if (exampleType == ExampleGameType.DemoTutorialTerritory)
                {
                    ReadInputsFromFile("demo_tutorial_territory.txt");

                    messageList.Add("Welcome to the Territory Tutorial! \nSit back and let us show you how to play.");

                    messageList.Add("To MOVE TOM around use the Left Analog Stick (or Arrow Keys).");

                    messageList.Add("To CLAIM territory hold down 'A' (or Space)\n and draw a line completely around it.");

                    messageList.Add("These tiles are now yours, \nbut you have to connect them to your SOURCE for them to count.");

                    messageList.Add("That's better. Notice the LOCK ICON on them? \nThat means they can't be stolen by another player.");

                    messageList.Add("If you die, the Lock Icons will disappear, and those tiles can now be stolen.");

                    messageList.Add("To drop a GLITCH BOMB press the Right Trigger or 'X' Button (or Shift Key). ");

                    messageList.Add("It's called a Glitch because other players can get trapped in it. \nIt's called a Bomb because it explodes.");

                    messageList.Add("Use the Glitch Bomb to destroy other players \nand then steal their territory.");

                    messageList.Add("Now go kill each other, and have fun!");
                }
                else if (exampleType == ExampleGameType.LastPlayed1)
                {
                    ReadInputsFromFile("lastplayed1.txt");
                }
                else if (exampleType == ExampleGameType.LastPlayed2)
                {
                    ReadInputsFromFile("lastplayed2.txt");
                }
                else if (exampleType == ExampleGameType.LastPlayed3)
                {
                }
                else if (exampleType == ExampleGameType.NetworkedHost)
                {
                    messageList.Add("Test!");
                }

                // Only the two demo tutorials configure the first popup up front; for other types
                // the popup box stays unset until a message is dismissed.
                if (exampleType == ExampleGameType.DemoTutorial ||
                    exampleType == ExampleGameType.DemoTutorialTerritory)
                {
                    if (messageList.Count > 0)
                    {
                        ConfigurePopupMessage(messageList[0]);
                    }
                    GameAudio.StopCurrentBGM();
                    GameAudio.PlayBGM(BGMtracks.BGMMindGames);
                }

                // The tutorial background is set for every tutorial type, after the type-specific
                // script and messages are loaded.
                GameStateData.BackgroundManagement.SetBackground(BackgroundItemEnum.Cellular);
            }
            else
            {
                // With the tutorial off, go straight to the main match; only DemoTutorial passes
                // on the controlling player. This screen is not in the manager's list yet, so the
                // loading screen cannot exit it: it leaves by itself, or the load would wait forever.
                IsExiting = true;
                // LastPlayed types load nothing here, so the screen only exits.
                switch (exampleType)
                {
                    case ExampleGameType.DemoTutorial:
                        LoadingScreen.Load(ScreenManager, true, ControllingPlayer, new GameScreen[] { new EliminationRoomGame() });
                        break;
                    case ExampleGameType.DemoTutorialTerritory:
                        LoadingScreen.Load(ScreenManager, true, null, new GameScreen[] { new EliminationRoomGame() });
                        break;
                    case ExampleGameType.NetworkedHost:
                        LoadingScreen.Load(ScreenManager, true, null, new GameScreen[] { new EliminationRoomGame() });
                        break;
                    case ExampleGameType.NetworkedClient:
                        LoadingScreen.Load(ScreenManager, true, null, new GameScreen[] {new EliminationRoomGame( )});
                        break;
                    case ExampleGameType.LastPlayed1:
                    case ExampleGameType.LastPlayed2:
                    case ExampleGameType.LastPlayed3:
                        break;
                }
            }
        }

        /*
         * This function reads a predetermined number of inputs from a file
         * it expects the file to be formatted like:
         *  %<input time><tab><input type>%
         *  %<input time><tab><input type><carriage return>%
         *  %<input time><tab><input type>%
         * 
         * there's no need for a carriage return at the end of the last line in the file
         * 
         * all of the parsing stops with anything unexpected. Unexpected is anything that's off from the above pattern.
         * A few extra characters at the end of the file could be OK, but I don't code that way
         * 
         * Reader will read the number of lines and allocate an array of that size
         *
         */
        private void ReadInputsFromFile(string file)
        {
            // FileMode.Open throws if the file does not exist, and Convert.ToInt32 throws on a
            // non-numeric field, so a malformed script aborts Initialize rather than being
            // skipped.
            string path = tutorialFilesRoot + file;

            FileStream ifs = new FileStream(path, FileMode.Open, FileAccess.Read);

            StreamReader reader = new StreamReader(ifs);

            string allText = reader.ReadToEnd();

            if (allText == null)
                return;

            // change carriage returns to new lines to unify the splitting
            allText = allText.Replace("\r\n", "\n");

            // split the lines up
            string[] lines = allText.Split('\n');

            // The element after the final split is not parsed: a file "100\t1\n250\t3\n" splits
            // into three elements, the last one empty, so two inputs are read.
            int numInputs = lines.Length - 1;   // trailing return?

            if (numInputs == 0)
                return;

            // there is no header line: the first line is checked here and parsed below like the rest
            string[] substrings = lines[0].Split( '\t' );

            if (substrings.Length == 0)
                return;

            // The settings instance is fetched again here before the parsing loop.
            globalSettings = GlobalSettings.GetInstance();

            for (int i = 0; i < numInputs; ++i)
            {
                // A line without exactly one tab stops parsing, keeping the inputs already
                // appended to inputList.
                substrings = lines[i].Split('\t');

                if (substrings.Length != 2)
                    return;

                AutoInput input;

                // The time is absolute from the start of playback, not a delay after the previous
                // input, since HandleInput compares it with the running timeTotal.
                input.inputTimeMilliseconds = Convert.ToInt32(substrings[0]);

                int inputType = Convert.ToInt32(substrings[1]);
                // Any number that matches no listed input type becomes InputType.None, which
                // HandleInput ignores apart from advancing the cursor.
                switch (inputType)
                {
                    case (int)InputType.Message:
                        input.inputType = InputType.Message;
                        break;
                    case (int)InputType.MoveUp:
                        input.inputType = InputType.MoveUp;
                        break;
                    case (int)InputType.MoveRight:
                        input.inputType = InputType.MoveRight;
                        break;
                    case (int)InputType.MoveDown:
                        input.inputType = InputType.MoveDown;
                        break;
                    case (int)InputType.MoveLeft:
                        input.inputType = InputType.MoveLeft;
                        break;
                    case (int)InputType.StartGrind:
                        input.inputType = InputType.StartGrind;
                        break;
                    case (int)InputType.StopGrind:
                        input.inputType = InputType.StopGrind;
                        break;
                    case (int)InputType.DropPellet:
                        input.inputType = InputType.DropPellet;
                        break;
                    case (int)InputType.StopPellet:
                        input.inputType = InputType.StopPellet;
                        break;
                    case (int)InputType.SwitchPlayer:
                        input.inputType = InputType.SwitchPlayer;
                        break;
                    default:
                        input.inputType = InputType.None;
                        break;
                }

                // Appends to the inherited list without clearing it, so reading two scripts would
                // concatenate them.
                inputList.Add(input);
            }

            reader.Close();
            ifs.Close();
        }

        /// <summary>
        /// The puzzle mode (value 0) also clears the board energy and restarts the flow, and the
        /// round clock restarts; HandleInput calls this with true each time the script loops.
        /// </summary>
        public override void Reset(bool sameInitialState)
        {
            base.Reset(sameInitialState);

			if( (int)GlobalSettings.gameMode == 0 )
			{
				board.clearEnergy( false );
				board.TryStartEnergyFlow();
			}

            if (roundClock != null)
            {
                roundClock.Start();
            }
        }

        /// <summary>
        /// A base reset alone, without the energy restart or clock restart that Reset adds.
        /// </summary>
        protected void ResetNewRound(bool sameInitialState)
        {
            base.Reset(sameInitialState);
        }

        #endregion

        #region Content Loading
        /// <summary>
        /// LastPlayed types get no background texture, leaving bgTexture null; the foreground is
        /// always null.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            if ((int)exampleType == 0 ||
                exampleType == ExampleGameType.DemoTutorial ||
                exampleType == ExampleGameType.DemoTutorialTerritory ||
                exampleType == ExampleGameType.NetworkedHost ||
                exampleType == ExampleGameType.NetworkedClient)
            {
                bgTexture = BackgroundAssetLoader.GetTexture("board/board_bg");
            }

            fgTexture = null;

            board.setEnvirTextures(fgTexture, bgTexture);
        }


        /// <summary>
        /// Players are cleared before the base unload; bgTexture is disposed only if it was loaded.
        /// </summary>
        public override void UnloadContent()
        {
            worms.Clear();

            base.UnloadContent();

            if (bgTexture != null) bgTexture.Dispose();
        }
        #endregion

        #region Update

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // While a popup is shown, the base update, clock, scoreboard and prompts all stop.
            if (pauseGame == false)
            {
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                // The clock also advances in attract scope, where the screen may not be active.
                if (IsScreenActive || GlobalSettings.currentGameScope == GameScope.Attract)
                {
                    if (!(roundClock == null))
                        roundClock.Update(gameTime);
                }

                if (scoreboard != null)
                    scoreboard.Update(gameTime);

                // Adds the Milliseconds component of the frame time, e.g. 16 for a 16 ms frame.
                timeTotal += (gameTime.ElapsedGameTime.Milliseconds);

                // Both prompts are created together, so they are updated together.
                if (pressA != null  && pressX != null)
                {
                    pressA.Update(gameTime);
                    pressX.Update(gameTime);
                }
            }
        }

        #endregion

        #region Draw
        /// <summary>
        /// Replaces the whole screen matrix with a uniform scale, discarding any earlier
        /// translation; call it before MoveDrawingArea.
        /// </summary>
        public void ResizeDrawingArea(float size)
        {
             screenMatrix = Matrix.CreateScale(size);
        }

        public void MoveDrawingArea(Vector2 translate)
        {
            // With XNA's row-vector matrices the translation is applied before the existing scale:
            // after ResizeDrawingArea(0.5f), a translate of (100, 0) moves the board 50 screen
            // pixels right.
            screenMatrix = Matrix.CreateTranslation(translate.X, translate.Y, 0)* screenMatrix;
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // Only the front message is drawn; the box and text position were computed by
            // ConfigurePopupMessage for that same string.
            if (messageScreenOn == true)
            {
                if (messageList.Count > 0)
                {
                    DrawPopUpScreen(messageList.ElementAt(0), gameTime);
                }
            }

            if (scoreboard != null)
            {
                // The scoreboard gets its own immediate-mode batch, drawn after the base draw and
                // popup so it sits on top.
                ScreenManager.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                scoreboard.Draw(ScreenManager.SpriteBatch);
                ScreenManager.SpriteBatch.End();
            }
        }

        #endregion

        /// <summary>
        /// Draws in one default batch the background box, the centred text and, once created, both
        /// prompts at the offsets set by ConfigurePopupMessage.
        /// </summary>
        private void DrawPopUpScreen(string message, GameTime gameTime)
        {
            // No playability has changed here, so the background and text are remain the same
            Color color = Color.White;

            this.ScreenManager.SpriteBatch.Begin();
            this.ScreenManager.SpriteBatch.Draw(gradientTexture, backgroundRectangle, color);
            this.ScreenManager.SpriteBatch.DrawString(ScreenManager.defaultFont, message, textPosition, color);

            if ( pressA != null )
            {
                pressA.DrawInBatch(ScreenManager.SpriteBatch, gameTime, 0f, TransitionAlpha);
                pressX.DrawInBatch(ScreenManager.SpriteBatch, gameTime, 0f, TransitionAlpha);
            }

            this.ScreenManager.SpriteBatch.End();
        }


        #region Handle Input

        /// <summary>
        /// Either replays the script or, while a popup is up, waits for confirm or skip; live
        /// player controls are not read here.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // references to the single controlling player...if there's more than one possible,
            // I need another mechanism
            PlayerIndex controllingPlayerIndex;

            // just making some quick references
            KeyboardState keyboardState = input.CurrentKeyboardStates[0];
            GamePadState gamePadState = input.CurrentGamePadStates[0];

            if (input == null)
                throw new ArgumentNullException("input");

            if (messageScreenOn == false)
            {
                if (inputList.Count > 0 )
                {
                    // The while loop fires every input whose time has been reached in one call, so
                    // several inputs stamped with the same time run together, including any after
                    // a Message in that pass.
                    AutoInput nextInput = inputList[inputIndex];

                    while (timeTotal >= nextInput.inputTimeMilliseconds)
                    {
                        switch (nextInput.inputType)
                        {
                            case InputType.Message:
                                // Pausing stops timeTotal from growing, so the remaining inputs
                                // wait until the message is confirmed.
                                messageScreenOn = true;
                                pauseGame = true;
                                break;
                            case InputType.MoveUp:
                                PlayerMoveDirection(worms[BotPlayer], Direction.Up);
                                break;
                            case InputType.MoveRight:
                                PlayerMoveDirection(worms[BotPlayer], Direction.Right);
                                break;
                            case InputType.MoveDown:
                                PlayerMoveDirection(worms[BotPlayer], Direction.Down);
                                break;
                            case InputType.MoveLeft:
                                PlayerMoveDirection(worms[BotPlayer], Direction.Left);
                                break;
                            case InputType.StartGrind:
                                PlayerGrinding(worms[BotPlayer], true);
                                break;
                            case InputType.StopGrind:
                                PlayerGrinding(worms[BotPlayer], false);
                                break;
                            case InputType.DropPellet:
                                PlayerDropPellet(worms[BotPlayer], true);
                                break;
                            case InputType.StopPellet:
                                PlayerDropPellet(worms[BotPlayer], false);
                                break;
                            case InputType.SwitchPlayer:
                                // Wraps to 0 after the last worm: with two worms the bot
                                // alternates between 0 and 1.
                                BotPlayer++;
                                if (BotPlayer > worms.Count - 1)
                                {
                                    BotPlayer = 0;
                                }
                                break;

                            default:
                                break;
                        }

                        ++inputIndex;

                        // After the last input the script restarts from time 0; every type but the
                        // territory tutorial also resets the board, so the territory demo keeps
                        // its claimed state between loops.
                        if (inputIndex >= inputList.Count)
                        {
                            inputIndex = 0;

                            timeTotal = 0;

                            if (exampleType != ExampleGameType.DemoTutorialTerritory)
                            {
                                Reset(true);
                            }
                        }

                        // Reading the next input again after a wrap lets the loop continue at once
                        // if the first input's time is 0.
                        nextInput = inputList[inputIndex];
                    }
                }
            }
            else
            {
                // With the tutorial disabled the message is dismissed with no button press.
                if ( input.PlayerInputConfirm(true, (PlayerIndex)globalSettings.activePlayers.GetControllingPlayer(), out controllingPlayerIndex) ||
                     enableTutorial == false  )
                    {
                    messageScreenOn = false;
                    pauseGame = false;

                    if (messageList.Count > 0)
                    {
                        messageList.RemoveAt(0);
                    }

                    // An empty queue ends the tutorial and moves on to the main match.
                    if (messageList.Count <= 0 )
                    {
                        LoadEliminationRoomGame();
                    }
                    else
                    {
                        ConfigurePopupMessage(messageList.ElementAt(0));
                    }
                }

                // X or Escape skips every remaining message and loads the main match at once.
                if (input.IsButtonPress(true, Buttons.X, (PlayerIndex)globalSettings.activePlayers.GetControllingPlayer(), out controllingPlayerIndex) ||
                    input.IsKeyPress(true, Keys.X, (PlayerIndex)globalSettings.activePlayers.GetControllingPlayer(), out controllingPlayerIndex) ||
                    input.IsKeyPress(true, Keys.Escape, (PlayerIndex)globalSettings.activePlayers.GetControllingPlayer(), out controllingPlayerIndex))
                {
                    LoadEliminationRoomGame();
                }


            }

            // Save the current state to compare with next time
            oldKeyboardState = keyboardState;
            oldGamePadState = gamePadState;
        }

        #endregion

        /// <summary>
        /// Centres the text in the viewport and builds the box around it: a 400x60 string on a
        /// 1280x720 viewport sits at (440, 330) in a box at (408, 314) sized 464x188. The prompts
        /// go 60 pixels above its bottom, at y 447, with skip at x 428 and continue at x 628.
        /// </summary>
        private void ConfigurePopupMessage(string message )
        {
            // Creates a surrounding background for the message by calculating
            // its parts
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            Vector2 stringSize = ScreenManager.defaultFont.MeasureString(message);

            textPosition = (viewportSize - stringSize) / 2.0f;

            backgroundRectangle = new Rectangle((int)textPosition.X - hPad,
                                                (int)textPosition.Y - vPad,
                                                (int)stringSize.X + (hPad * 2),
                                                (int)stringSize.Y + (vPad * 8));

            Vector2 buttonOrigin = new Vector2(backgroundRectangle.Location.X, backgroundRectangle.Bottom - 60);
            int yesXOffset = (int)(buttonOrigin.X + 220);
            int noXOffset = (int)(buttonOrigin.X + 20);
            int offsetY = (int)(buttonOrigin.Y + 5);
            int yOffset2 = (int)(buttonOrigin.Y + 5);


            // The prompts are built once and only moved after that.
            if (pressA == null)
            {
                pressX = new PressA(ScreenManager.textFont,
                                     ScreenManager.XButton,
                                     ScreenManager.KEY_XButton,
                                     GlobalSettings.standardPressAFontColor,
                                     "skip",
                                     noXOffset,
                                     yOffset2)
                {
                    usePlayer1InputKeyType = true
                };

                pressA = new PressA(ScreenManager.textFont,
                                    ScreenManager.AButton,
                                    ScreenManager.KEY_AButton,
                                    GlobalSettings.standardPressAFontColor,
                                    "continue",
                                    yesXOffset,
                                    offsetY)
                {
                    usePlayer1InputKeyType = true
                };
            }
            else
            {
                pressX.xOffset = noXOffset;
                pressX.yOffset = yOffset2;

                pressA.xOffset = yesXOffset;
                pressA.yOffset = offsetY;
            }
        }

        /// <summary>
        /// Restores the settings captured in Initialize before leaving. A Custom snapshot is copied
        /// back, synced and saved as custom again; any other preset is reapplied by name. Only the
        /// two demo tutorials then load the main match, and only DemoTutorial passes on the
        /// controlling player.
        /// </summary>
        private void LoadEliminationRoomGame ()
        {
            if (savedPreset != TerritoryPresets.Custom)
            {
                GlobalSettings.currentPreset = savedPreset;
                globalSettings.SetTerritoryPreset(GameSettingsMode.Local);
            }
            else
            {
                globalSettings.localSettings = savedCustomPreset.Copy();
                globalSettings.SyncGlobalWithModeSettings(GameSettingsMode.Local);

                globalSettings.SaveToCustom(GameSettingsMode.Local);
                globalSettings.SetCustomMode(GameSettingsMode.Local);
            }

            if (exampleType == ExampleGameType.DemoTutorial)
            {
                LoadingScreen.Load(ScreenManager, true, ControllingPlayer,
                    new GameScreen[] { new EliminationRoomGame() });
            }
            else if (exampleType == ExampleGameType.DemoTutorialTerritory)
            {
                LoadingScreen.Load(ScreenManager, true, null,
                    new GameScreen[] { new EliminationRoomGame() });
            }
        }

        #region Virtual Door Handlers

        /// <summary>
        /// Lives only drop when infinite lives are off, which Initialize turns on, so players
        /// normally respawn near where they died.
        /// </summary>
        public override void wormDied(Tom deadWorm, Vector2 speed)
        {
            if (DataManagement.GetGameOptionBool("infiniteLives") == false)
            {
                --deadWorm.numLives;
            }

            if (deadWorm.numLives > 0)
            {
                // update player position
                deadWorm.respawn(2, board.getClosestSafeSpawnNode(deadWorm, speed, 2, 100));
                
                // The death effect is drawn from the player's screen position to its start node.
                particleEffectManager.addParticleEffect(
                    new PlayerDeadEffect( speed, deadWorm.ScreenPosition, board.getNode(deadWorm.getStartPosition()).screenPositionC, deadWorm.tomCoreInfo.playerColor));
            }
            else
            {
                deadWorm.disable();
                // A dead player with no lives left is disabled and stops counting as an occupant
                // of its current component.
                if (deadWorm.currentGraphComp != null)
                {
                    deadWorm.currentGraphComp.removeOccupantCount();
                }
            }

            // The lives total is recounted over all players after each death.
            livesTotal = 0;
            foreach (Tom worm in worms)
            {
                livesTotal += worm.numLives;
            }

            if (GlobalSettings.energyBarPenaltyOnDeath == true)
                board.CurrentEnergyBarAmount -= (100 / GlobalSettings.numPlayers);


            if (GlobalSettings.gameMode == GameMode.Territory)
            {
                // Matches the tutorial text: a dead player's tiles lose their lock icons and can
                // be claimed.
                board.unlockTerritories(deadWorm);
            }
        }

        public void clockFinished()
        {
        }

        #endregion

        public override void SetGameOver(string gameOverMessage)
        {
            // do nothing, already in the results screens
        }

        /// <summary>
        /// With this left empty, leaving the screen goes through LoadEliminationRoomGame.
        /// </summary>
        public override void checkVictoryCondition()
        {
            // not used in single player mode
        }
    }
}
