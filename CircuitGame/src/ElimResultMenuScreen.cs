using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using CircuitGame.HelperRoutines;
using static CircuitGame.Players;

namespace CircuitGame
{
    /// <summary>
    /// The Menu that appears at the end of a level in Elimination mode. Displays all player's scores.
    /// </summary>
    class ElimResultMenuScreen : MenuScreen
    {
        /// <summary>
        /// Screen shown as a popup over the finished round. It lists each active player's
        /// territory, draws the winner or tie line, and accepts menu input only once a two-second
        /// delay has run out.
        /// </summary>
        CircuitGame circuitGame;
        /// <summary>
        /// Indexed by player number, as the stats loop reads territoryCount[activePlayers[i]].
        /// </summary>
        short[] territoryCount;
        /// <summary>
        /// Indexed by player number. The value is that player's row slot, each slot drawn 50 pixels
        /// below 400.
        /// </summary>
        short[] territoryPlaces;
        int playerNum;
        int territoryTotal;

        GlobalSettings globalSettings;
        private Timer resultsDelay;

        /// <summary>
        /// Place at the end of the results delay where metrics and in-game content is turned off so that the
        /// menu can draw properly
        /// </summary>
        private bool resultsDelayOver;

        /// <summary>
        /// List of currently active players in the game
        /// </summary>
        private List<byte> activePlayers;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ElimResultMenuScreen(short playerNum, short[] territoryCount, short[] territoryPlaces, short territoryTotal, CircuitGame circuitGame)
            : base("Round Results")
        {
            this.circuitGame = circuitGame;
            this.territoryCount = territoryCount;
            this.territoryPlaces = territoryPlaces;
            // -1 means a tie; any other value is a zero-based player index shown as one higher.
            this.playerNum = playerNum;
            this.territoryTotal = territoryTotal;

            IsPopup = true;

            globalSettings = GlobalSettings.GetInstance();

            //Start timer specifying end of the end game delay
            resultsDelay = new Timer(2, ResultsDelayOver);
            resultsDelay.StartTimer();

            MenuEntry restartGameMenuEntry = new MenuEntry("Restart Game");
            MenuEntry resumeGameMenuEntry = new MenuEntry("Resume Game");
            MenuEntry changeOptionsGameMenuEntry = new MenuEntry("Change Options");
            MenuEntry quitGameMenuEntry = new MenuEntry("Quit Game");

            restartGameMenuEntry.Selected += RestartGameMenuEntrySelected;
            // Resume is wired to OnCancel but never added to MenuEntries, so it does not appear in
            // the menu.
            resumeGameMenuEntry.Selected += OnCancel;
            changeOptionsGameMenuEntry.Selected += ChangeOptionsGameMenuEntrySelected;
            quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;

            // Restart is offered only when the finished game is an elimination room. It always
            // restarts into a new EliminationRoomGame.
            if(circuitGame is EliminationRoomGame)
            {
                MenuEntries.Add(restartGameMenuEntry);
            }
            MenuEntries.Add(changeOptionsGameMenuEntry);
            MenuEntries.Add(quitGameMenuEntry);

            // activePlayers is only assigned when players exist. Draw loops over it every frame,
            // so an empty set leaves it null when the screen draws.
            if (globalSettings.activePlayers.Count > 0)
            {
                activePlayers = globalSettings.activePlayers.GetPlayers();
            }
        }


        /// <summary>
        /// Handles user input, but only after delay has finished
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Input is dropped during the delay so a press made at the end of play cannot pick a
            // menu entry before the results are seen.
            if (resultsDelayOver)
            {
                base.HandleInput(input);
            }
        }

        /// <summary>
        /// Event handler for when the Restart Game menu entry is selected.
        /// </summary>
        void RestartGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ExitScreen();
			LoadingScreen.Load( ScreenManager, true, e.PlayerIndex, new EliminationRoomGame() );
        }

        void ChangeOptionsGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen( new ElimRoomMenuScreen(ActionOnCancelEnum.Close), ControllingPlayer );
        }

        /// <summary>
        /// Event handler for when the Quit Game menu entry is selected.
        /// </summary>
        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            CommonScreenLoads.LoadMainMenu( ScreenManager );
            //Reset win count.
            EliminationRoomGame.ResetWinCount();
        }

        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to quit" message box. This uses the loading screen to
        /// transition from the game back to the main menu screen.
        /// </summary>
        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            CommonScreenLoads.LoadMainMenu( ScreenManager );
        }

        public override void Draw(GameTime gameTime)
        {
            // Dims the screen behind the popup to two thirds of the current transition alpha.
            this.ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 2  / 3);

            //Only drawn menu when player has had a chance to see level results
            if (resultsDelayOver)
            {
                base.Draw(gameTime);
            }

            //Fonts, text alignment
            SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;
            SpriteFont spriteFont = this.ScreenManager.defaultFont;
            float scaleFactor = 1.25f;

            // Squaring eases the slide. TransitionPosition 0.5 gives 0.25, which lifts the text 25
            // pixels.
            float transitionOffset = (float)System.Math.Pow(TransitionPosition, 2);
            Color finishedPlayerColor = new Color( 192, 192, 192, 255 );

            spriteBatch.Begin();

            //Iterates through active players
            for (int i = 0; i < activePlayers.Count; i++)
            {
                //Place and color of each players stats
                string str = "Player " + ( activePlayers[i] + 1 ) + ":    " + territoryCount[activePlayers[i]]
                              + "  (" + (int)(((float)territoryCount[activePlayers[i]] / (float)territoryTotal) * 100) + "%)";

                Vector2 statsPosition = new Vector2(600, 400 + territoryPlaces[activePlayers[i]] * 50 );
                Vector2 statsOrigin = spriteFont.MeasureString(str) / 2;

                statsPosition.Y -= transitionOffset * 100;

                //Change color of text for finished player
                spriteBatch.DrawString(spriteFont, str, statsPosition, Tom.playerColors[i],
                                    0, statsOrigin, scaleFactor, SpriteEffects.None, 0);

                
            }

            //Announcement of winner, or tie
            string winMessage;
            if (playerNum == -1)
            {
                winMessage = "Its a tie, how lame";
            }
            else
            {
                winMessage = "Player " + ( playerNum + 1 ) + " is the supreme virus!";
            }
            Vector2 winMessageOrigin = spriteFont.MeasureString(winMessage) / 2;


            Vector2 winMessagePosition = new Vector2(600, 350);
            winMessagePosition.Y -= transitionOffset * 100;

            spriteBatch.DrawString(spriteFont, winMessage, winMessagePosition, finishedPlayerColor, 0,
                                    winMessageOrigin, scaleFactor, SpriteEffects.None, 0);

            spriteBatch.End();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The base update runs first so transition state is current before the delay timer
            // advances.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // The timer runs only while Update is called. When ResultsDelayOver fires, the menu
            // starts drawing and taking input.
            resultsDelay.Update(gameTime);
        }

        /// <summary>
        /// Batton for results delay
        /// </summary>
        public void ResultsDelayOver()
        {
            resultsDelayOver = true;
        }

    }
}
