/*
 * Shows the end-of-match role results as a popup for Territory and Ace modes, with background,
 * player role panels and button prompts. The constructor makes the shared RoleDistributor
 * calculate roles. LoadContent then builds four panels and the prompts, so it must run before
 * Update or Draw. GlobalSettings.gameMode sets which prompts exist, their labels and positions,
 * and where each button leads in HandleInput. Any handled button loads the next screen, removes
 * the game screen passed to the constructor, and exits this screen.
 */
using System.Windows;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CircuitGame.GameScreens.BillboardScreens;
using CircuitGame;
using CircuitGame.HelperRoutines;
using System.Collections.Generic;
using static CircuitGame.HelperRoutines.CommonFileRoutines;

namespace CircuitGame.OtherScreens
{
    // used to show the victory screen for Territory and Ace
    public class RoleResultScreen : GameScreen
    {
        /// <summary>
        /// Drawn at the origin before anything else so the panels and prompts layer on top of it.
        /// </summary>
        Texture2D backgroundTexture;

        //Other variables
        Texture2D ButtonEncasingTexture;
        /// <summary>
        /// Sits at y=590, just above the prompts, which are all drawn at y=625.
        /// </summary>
        Vector2 buttonEncasingPosition = new Vector2(0, 590);

        PressA pressA;
        PressA pressB;
        /// <summary>
        /// Created only in Territory mode, so every use of pressX is guarded by the same mode
        /// check.
        /// </summary>
        PressA pressX;

        //Player Top Panels
        RoleResultPanel[] PlayerRoles;

        /// <summary>
        /// Shared singleton; its PlayerCount decides how many of the four panels Draw shows.
        /// </summary>
        public RoleDistributor RDistributor;

        // Screenshot share functions
        bool screenshotTaken;
        bool takeScreenshot;

        /// <summary>
        /// Kept so HandleInput can remove this game screen from the ScreenManager when leaving the
        /// results.
        /// </summary>
        CircuitGame circuitGame;

        /// <summary>
        /// Builds a new list of asset paths on each call, including the two textures LoadContent
        /// fetches through BackgroundAssetLoader.
        /// </summary>
        public static List<string> GetAssetNameList()
        {
            return new List<string>
            {
                // Menu items
                "Menus/victory/Territory/btn", //RoleResultTerritory
                "Menus/victory/Territory/play_again_btn_text",
                "Menus/victory/Territory/quit_btn_text",
                "Menus/victory/Territory/game_optionst_btn_text",

                // Territory Generic items
                "Menus/RoleResults/RightButtonEncasing",
                "Menus/RoleResults/LeftButtonEncasing",
                "Menus/RoleResults/backgroundLayer01",
            };
        }

        //Constructor
        public RoleResultScreen(ref CircuitGame circuitGame)
        {
            this.circuitGame = circuitGame;
            this.PlayerRoles = new RoleResultPanel[4];
            RDistributor = RoleDistributor.Instance;
            // Roles are calculated when the screen is constructed, before LoadContent builds the
            // panels that display them.
            RDistributor.CalculateRoles();

            IsPopup = true;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            //Load the ButtonEncasing which lies at the background
            ButtonEncasingTexture = BackgroundAssetLoader.GetTexture("Menus/victory/Territory/btn");

            // Load background
            backgroundTexture = BackgroundAssetLoader.GetTexture("Menus/RoleResults/backgroundLayer01");
            // Set once, before any panel is constructed, so all four panels are built after the
            // shared descriptors are in place.
            RoleResultPanel.SetDescriptors(this.ScreenManager.Content);
            // Always four panels, whatever the player count; Draw uses only the first PlayerCount
            // of them.
            for(int i = 0; i < 4; i++)
            {
                PlayerRoles[i] = new RoleResultPanel(i, this.ScreenManager.Content);
            }
            SpriteFont arial20Font = this.ScreenManager.textFont;

            // Define buttons
            int backButtonX=100, optionsButtonX=300, retryButtonX=630;
            string backButtonPressText="quit", optionsButtonPressText="vs. options", retryButtonPressText="retry";
            // In Ace, A moves to x=300, the slot the options prompt uses in Territory. B reads
            // "retry" and A "continue", matching HandleInput, where Ace B restarts
            // EliminationRoomGame and Ace A goes to the billboard screen.
            if (GlobalSettings.gameMode == GameMode.Ace)
            {
                retryButtonX = 300;
                backButtonPressText = "retry";
                retryButtonPressText = "continue";
            }
            
            //Add the "to advance" texts
            pressB = new PressA(arial20Font, ScreenManager.BButton, ScreenManager.KEY_BButton, GlobalSettings.standardPressAFontColor, backButtonPressText,
                    backButtonX, 625, false);
            pressB.usePlayer1InputKeyType = true;            
            // The options prompt exists only in Territory, the only mode where HandleInput acts on
            // X.
            if (GlobalSettings.gameMode == GameMode.Territory)
            {
                pressX = new PressA(arial20Font, this.ScreenManager.XButton, this.ScreenManager.KEY_XButton, GlobalSettings.standardPressAFontColor, optionsButtonPressText,
                    optionsButtonX, 625, false);
                pressX.usePlayer1InputKeyType = true;
            }
           
            {
                pressA = new PressA(arial20Font, this.ScreenManager.AButton, this.ScreenManager.KEY_AButton, GlobalSettings.standardPressAFontColor, retryButtonPressText,
                    retryButtonX, 625, false);
                pressA.usePlayer1InputKeyType = true;
            }
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            //Update all player role panels
            int playerIdx = 0;
            foreach(RoleResultPanel rr in PlayerRoles)
            {
                playerIdx++;
                // Casting to float before dividing avoids integer division; 16 ms becomes 0.016
                // seconds rather than 0.
                rr.Update((float)gameTime.ElapsedGameTime.Milliseconds / 1000);
            }
            
            // pressA and pressB are created together in LoadContent, so checking pressA covers
            // both before content is loaded.
            if(pressA != null)
            {
                pressA.Update(gameTime);
                pressB.Update(gameTime);
            if (GlobalSettings.gameMode == GameMode.Territory)
                {
                    pressX.Update(gameTime);
                }
        }
        }


        /// <summary>
        /// This is called when the screen should draw itself.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // Everything is drawn in one batch in layer order: background, panels, button
            // encasing, then prompts.
            spriteBatch.Begin();


            //Draw main UI components
            spriteBatch.Draw(backgroundTexture, Vector2.Zero, Color.White);
            
            // With 2 players, only panels 0 and 1 are drawn.
            int totalPlayerCount = RDistributor.PlayerCount() ;
            for (int i = 0; i < totalPlayerCount; i++)
            {
                PlayerRoles[i].DrawPanel(spriteBatch, i);
            }

            //Draw the various panels
            spriteBatch.Draw(ButtonEncasingTexture, buttonEncasingPosition, Color.White);
            
            //Draw the "to advance" texts
            pressA.DrawInBatch(spriteBatch, gameTime, 0, 255);
            pressB.DrawInBatch(spriteBatch, gameTime, 0, 255);
            if (GlobalSettings.gameMode == GameMode.Territory)
            {
                pressX.DrawInBatch(spriteBatch, gameTime, 0, 255);
            }

            spriteBatch.End();
            //UI drawing end
      
        }

        public override void HandleInput(InputState input)
        {
            // Set by whichever button branch runs, so the shared exit steps at the end run once.
            bool removeScreen = false;
            PlayerIndex playerIndex;

            // Territory loads a new EliminationRoomGame for the player who pressed; Ace loads the
            // billboard screen with no controlling player.
            if (input.PlayerInputConfirm(true, ControllingPlayer, out playerIndex)) // A button pressed
            {
                if (GlobalSettings.gameMode == GameMode.Territory)
                {
                    LoadingScreen.Load(ScreenManager, true, playerIndex, new GameScreen[] { new EliminationRoomGame() });
                }
                else
                {
                    LoadingScreen.Load(ScreenManager, true, null, new GameScreen[] { BillboardManager.GetInstance() });
                }
                removeScreen = true;
            }
            else if (input.PlayerInputCancel(true, ControllingPlayer, out playerIndex))//B button pressed
            {
                // Territory returns to the main menu and resets the win count; Ace starts a new
                // EliminationRoomGame.
                if (GlobalSettings.gameMode == GameMode.Territory)
                {
                    // Load main menu
                    CommonScreenLoads.LoadMainMenu(ScreenManager);
                    EliminationRoomGame.ResetWinCount();
                }
                else
                {
                    LoadingScreen.Load(ScreenManager, true, ControllingPlayer, new GameScreen[] { new EliminationRoomGame() });
                }
                removeScreen = true;
            }
            else if (GlobalSettings.gameMode == GameMode.Territory && input.PlayerInputSkip(true, ControllingPlayer, out playerIndex)) // X button pressed
            {
                // Load "game options" menu
                {
                    // The options menu is added on top, and cancelling it goes back to the main
                    // menu.
                    ScreenManager.AddScreen(new ElimRoomMenuScreen(MenuScreen.ActionOnCancelEnum.ReturnToMainMenu), playerIndex);
                    removeScreen = true;
                }

            }
            if (removeScreen)
            {
                // Both the game screen and this popup are removed so neither stays under the next
                // screen.
                ScreenManager.RemoveScreen(circuitGame); 
                ExitScreen();
            }
        }
        /// <summary>
        /// Stops and dispose the current BGM track
        /// Also do the standard unloadcontent
        /// </summary>
        public override void UnloadContent()
        {
            // Music is stopped and the volume undimmed before the standard unload.
            GameAudio.StopCurrentBGM();
            GameAudio.undimVoulme();
            base.UnloadContent();
        }
    }

}
