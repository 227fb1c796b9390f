/*
 * Shows the save slots with their last-played time and their single-player and co-op medal and
 * score summaries. The player can move a highlight between the slots, pick one to play, or delete
 * a used one after confirming. LoadContent sets fixed layout positions and calls RefreshSlotData,
 * which reads all slot info from StoredData and rebuilds the per-slot text, positions, medal
 * components and both button prompts; it runs again after a delete. HandleInput changes the
 * highlighted index and keeps the prompts in step with that slot's status. Draw renders everything
 * in one SpriteBatch pass from the arrays RefreshSlotData filled.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CircuitGame.GameStateData;
using CircuitGame.HelperRoutines;

namespace CircuitGame.OtherScreens
{
    public class SaveSlotsScreen : GameScreen
    {
        const string MSG_TITLE = "Choose a Save Slot";

        /// <summary>
        /// Raised when a slot is confirmed, after GlobalSettings.saveSlotNumber is set and before
        /// game data is initialized and the main menu is loaded.
        /// </summary>
        public event EventHandler SlotChosenEvent;

        Vector2 titlePosition = Vector2.Zero;
        Vector2 titleOrigin = Vector2.Zero;

        /// <summary>
        /// Per-slot arrays sized for three slots, indexed 0 to 2 and filled in RefreshSlotData.
        /// </summary>
        string[] slotTitleArray = new string[3];
        string[] slotMessageArray = new string[3];
        Vector2[] slotTitlePositionArray = new Vector2[3];
        Vector2[] slotMessagePositionArray = new Vector2[3];
        /// <summary>
        /// Row A is the slot's main line. Row B sits 25 pixels lower and anchors the medal
        /// components.
        /// </summary>
        float[] slotRowAPositions = new float[3];
        float[] slotRowBPositions = new float[3];

        /// <summary>
        /// Column x positions for slot title, last played, single player and co-op. Draw overwrites
        /// their Y for each row.
        /// </summary>
        Vector2 colPos1 = Vector2.Zero;
        Vector2 colPos2 = Vector2.Zero;
        Vector2 colPos3 = Vector2.Zero;
        Vector2 colPos4 = Vector2.Zero;

        /// <summary>
        /// Entries are created only for Used slots; the others stay null.
        /// </summary>
        GameScreens.BillboardScreens.MedalScoreComponent[] medalScoreComponent = new GameScreens.BillboardScreens.MedalScoreComponent[3];
        GameScreens.BillboardScreens.MedalScoreComponent[] medalScore2Component = new GameScreens.BillboardScreens.MedalScoreComponent[3];

        PressA pressA;
        PressA pressX;

        /// <summary>
        /// Starts at the previously used slot when one is recorded, otherwise at slot 0.
        /// </summary>
        int highlightedSlotIndex = 0;
        StoredData.SaveSlotInfo[] slotInfo;

        public SaveSlotsScreen()
        {
            StoredData.SetStorageDevice(false); //make sure this gets fired just in case this is the first time since the disk has been inserted.

            if (GlobalSettings.saveSlotNumberPrevious > -1)
            {
                highlightedSlotIndex = GlobalSettings.saveSlotNumberPrevious;
            }
        }

        public override void LoadContent()
        {
            Vector2 titleSize = ScreenManager.menuFont30.MeasureString(MSG_TITLE);

            // The title is centred horizontally: it is placed at half the back buffer width, with
            // its origin at half its measured size.
            titlePosition.X = ScreenManager.GraphicsDevice.PresentationParameters.BackBufferWidth / 2;
            titlePosition.Y = 100;

            titleOrigin.X = titleSize.X / 2;
            titleOrigin.Y = titleSize.Y / 2;

            colPos1.X = 150;
            colPos2.X = 400;
            colPos3.X = 650;
            colPos4.X = 900;

            RefreshSlotData();

            base.LoadContent();
        }

        /// <summary>
        /// Rebuilds everything derived from slot data. pressA and pressX are recreated, so
        /// afterwards their text and visibility match the highlighted slot.
        /// </summary>
        private void RefreshSlotData()
        {
            Vector2 startPos = new Vector2(200, 200);
            Vector2 increment = new Vector2(0, 100);

            Vector2 curPos = startPos;

            slotInfo = StoredData.GetAllSlotInfo();

            for (int count = 0; count < StoredData.MAX_SLOTS; count++)
            {
                // Rows are spaced 100 pixels apart starting at 200, so row A gives 200, 300 and
                // 400, and row B gives 225, 325 and 425.
                if (count == 0)
                {
                    slotRowAPositions[count] = 200;
                    slotRowBPositions[count] = 225;
                }
                else
                {
                    slotRowAPositions[count] = slotRowAPositions[count - 1] + 100;
                    slotRowBPositions[count] = slotRowAPositions[count] + 25;
                }

                slotTitleArray[count] = "SLOT #" + (count + 1);
                // A used slot shows its last file update time as text; an empty slot shows EMPTY.
                slotMessageArray[count] = slotInfo[count].slotStatus == SlotStatusEnum.Empty ? "EMPTY" : slotInfo[count].lastFileUpdate.ToString();

                slotTitlePositionArray[count] = curPos;
                slotMessagePositionArray[count] = curPos + new Vector2(200, 0);

                // Medal components exist only for Used slots, and Draw touches them only for slots
                // that are not Empty.
                if (slotInfo[count].slotStatus == SlotStatusEnum.Used)
                {
                    medalScoreComponent[count] = new GameScreens.BillboardScreens.MedalScoreComponent(GameScreens.BillboardScreens.MedalScoreComponent.MedalScoreLayoutEnum.SaveSlot, new Vector2(colPos3.X, slotRowBPositions[count]), 
                        slotInfo[count].medalCountSPGold, slotInfo[count].medalCountSPSilver, slotInfo[count].medalCountSPBronze, slotInfo[count].totalSPScore);
                    medalScore2Component[count] = new GameScreens.BillboardScreens.MedalScoreComponent(GameScreens.BillboardScreens.MedalScoreComponent.MedalScoreLayoutEnum.SaveSlot, new Vector2(colPos4.X, slotRowBPositions[count]), 
                        slotInfo[count].medalCountMPGold, slotInfo[count].medalCountMPSilver, slotInfo[count].medalCountMPBronze, slotInfo[count].totalMPScore);
                }

                curPos += increment;
            }

            // The prompt wording depends on whether the highlighted slot is empty: start a new
            // game or continue.
            pressA = new PressA(ScreenManager.nuMilitia16Font,
                ScreenManager.AButton, ScreenManager.KEY_AButton, GlobalSettings.standardPressAFontColor, (slotInfo[highlightedSlotIndex].slotStatus == SlotStatusEnum.Empty ? "to start" : "to continue"),
                750, 641, true);
            pressX = new PressA(ScreenManager.nuMilitia16Font,
               ScreenManager.XButton, ScreenManager.KEY_XButton, GlobalSettings.standardPressAFontColor, "to delete slot",
               50, 641, true);
            // The delete prompt is hidden for an empty slot, and while it is hidden HandleInput
            // ignores the delete input.
            pressX.visible = slotInfo[highlightedSlotIndex].slotStatus == SlotStatusEnum.Empty ? false : true; 
        }

        public override void HandleInput(InputState input)
        {
            bool refreshHighlight = false;

            PlayerIndex playerIndex;
            // Up and down wrap around the three slots: up from 0 goes to 2, and down from 2 goes
            // to 0.
            if (input.PlayerInputUp(true, null))
            {
                highlightedSlotIndex--;
                if (highlightedSlotIndex < 0)
                    highlightedSlotIndex = 2;

                refreshHighlight = true;
            }
            else if (input.PlayerInputDown(true, null))
            {
                highlightedSlotIndex++;
                if (highlightedSlotIndex >= 3)
                    highlightedSlotIndex = 0;

                refreshHighlight = true;
            }
            else if (input.PlayerInputConfirm(true, null, out playerIndex))
            {
                // Confirming exits this screen, records the chosen slot, notifies listeners,
                // initializes game data and loads the main menu, in that order.
                ExitScreen();

                GlobalSettings.saveSlotNumber = highlightedSlotIndex;

                if (SlotChosenEvent != null)
                {
                    SlotChosenEvent(this, null);
                }


                DataManagement.Initialize(true);
                HelperRoutines.CommonScreenLoads.LoadMainMenu(ScreenManager);
            }
            else if (input.PlayerInputCancel(true, null, out playerIndex))
            {
                // Cancel on this screen exits the whole game.
                ScreenManager.Game.Exit();
            }
            else if (pressX.visible)
            {
                if (input.PlayerInputSkip(true, null, out playerIndex))
                {
                    MessageBoxScreen confirmScreen = new MessageBoxScreen("Do you really want to delete all data in SLOT #" + (highlightedSlotIndex + 1) + "?\r\n\r\nYou will lose any progress, including any scores \r\nand medals you may have earned, if you continue.\r\n\r\nDelete?", true);
                    ScreenManager.AddScreen(confirmScreen, ControllingPlayer);
                    // Runs later, when the player accepts. It reads highlightedSlotIndex at that
                    // moment and reloads slot data only if the delete reports success.
                    confirmScreen.Accepted += (object sender, PlayerIndexEventArgs e) =>
                    {
                        if(StoredData.DeleteSlotData(highlightedSlotIndex))
                        {
                            RefreshSlotData();
                        }
                    };
                }
            }

            // Only navigation refreshes the prompts here; after a delete they are rebuilt by
            // RefreshSlotData instead.
            if (refreshHighlight)
            {
                pressA.suffix = (slotInfo[highlightedSlotIndex].slotStatus == SlotStatusEnum.Empty ? "to start" : "to continue");
                pressX.visible = slotInfo[highlightedSlotIndex].slotStatus == SlotStatusEnum.Empty ? false : true; 
            }

            base.HandleInput(input);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            pressA.Update(gameTime);
            pressX.Update(gameTime);
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            ScreenManager.SpriteBatch.Begin();
            ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont30, MSG_TITLE, titlePosition, Color.White, 0, titleOrigin, 1, SpriteEffects.None, 0.0f);

            // Column headers sit 25 pixels above the first row, at y 175, and are drawn at half
            // scale.
            colPos1.Y = colPos2.Y = colPos3.Y = colPos4.Y = slotRowAPositions[0] - 25;
            ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont30, "Last Played", colPos2, Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0.0f);
            ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont30, "Single Player", colPos3, Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0.0f);
            ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont30, "Co-Op", colPos4, Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0.0f);


            for (int count = 0; count < StoredData.MAX_SLOTS; count++)
            {
                // Each row reuses the column vectors, setting their Y to that row's A position.
                colPos1.Y = colPos2.Y = colPos3.Y = colPos4.Y = slotRowAPositions[count];
                ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont30, slotTitleArray[count], colPos1, highlightedSlotIndex == count ? Color.Blue : Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.0f);
                if (slotInfo[count].slotStatus == SlotStatusEnum.Empty)
                {
                    ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont30, slotMessageArray[count], colPos2, highlightedSlotIndex == count ? Color.Blue : Color.White, 0, Vector2.Zero, 1, SpriteEffects.None, 0.0f);
                }
                else
                {
                    // A used slot draws its date 20 pixels lower and at half size, which leaves
                    // the row line to the medal components.
                    colPos2.Y += 20;
                    ScreenManager.SpriteBatch.DrawString(ScreenManager.menuFont30, slotMessageArray[count], colPos2, highlightedSlotIndex == count ? Color.Blue : Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0.0f);

                    medalScoreComponent[count].Draw(ScreenManager.SpriteBatch);
                    medalScore2Component[count].Draw(ScreenManager.SpriteBatch);
                }
            }

            // Both prompts draw inside the same batch, before it ends.
            pressA.DrawInBatch(ScreenManager.SpriteBatch, gameTime, 0, 255);
            pressX.DrawInBatch(ScreenManager.SpriteBatch, gameTime, 0, 255);

            ScreenManager.SpriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
