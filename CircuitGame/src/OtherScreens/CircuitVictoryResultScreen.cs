/*
 * Shows the end-of-level result over a darkened snapshot of the game: the rounded board energy,
 * the level name, a gold, silver or bronze panel, a pulsing stage-record badge, and the previous
 * best with the best medal held before this run. Initialize does the bookkeeping on the
 * controlling player's current map node. It compares the score with the stored best, raises the
 * best and the ranking entry on a new record, sets the node's medal flags, triggers completion
 * events and saves, so all of this happens once when the screen opens. LoadContent fetches the
 * textures and the positions built from their sizes. Update animates the record pulse, and
 * HandleInput either continues to the next screen or restarts the level.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using CircuitGame.GameScreens.BillboardScreens;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;

namespace CircuitGame.OtherScreens
{
    class CircuitVictoryResultScreen : GameScreen
    {
        private GlobalSettings globalSettings = GlobalSettings.GetInstance();
        private AreaMapData areaMapData = AreaMapData.GetInstance();

        //ssset string list
        private const string TEXT_PREVIOUSBEST = "previous  best:  ";
        private const string TEXT_LEVEL = "LEVEL ";
        /// <summary>
        /// Set from outside this class; when non-null it is drawn at the top-left at full size,
        /// tinted by snapshotColor behind the result panel.
        /// </summary>
        public Texture2D backgroundSnapshotTexture = null;
        private CircuitGame circuitGame;
        private Texture2D menu_victory_gold_bg = null;

        private Texture2D menu_victory_silver_bg = null;
        private Texture2D menu_victory_bronze_bg = null;
        private Texture2D menu_victory_stage_record_badge = null;
        private Texture2D menu_victory_stage_record = null;

        private PressA pressAToContinue = null;
        private PressA pressBToContinue = null;
        /// <summary>
        /// Scale applied to the shared medal textures for the small icon beside the previous-best
        /// text; the spacing in Initialize and the origin in LoadContent are built from it too.
        /// </summary>
        private float tinyMedalScale = 0.35f;

        private Vector2 backgroundImageOrigin = Vector2.Zero;
        private Vector2 backgroundImagePosition = Vector2.Zero;

        private Vector2 newRecordImageOrigin = Vector2.Zero;
        private Vector2 newRecordImagePosition = Vector2.Zero;

        private Vector2 scorePosition = Vector2.Zero;
        private Vector2 scoreOrigin = Vector2.Zero;

        private Vector2 previousBestTextPosition = Vector2.Zero;
        private Vector2 highestMedalEarnedOrigin = Vector2.Zero;
        private Vector2 highestMedalEarnedPosition = Vector2.Zero;

        private readonly Vector2 levelPosition = new Vector2(640, 205);
        private Vector2 levelOrigin = Vector2.Zero;

        private readonly Color levelNameColor = new Color(113, 187, 4, 255);
        private readonly Color previousBestColor = new Color(44, 183, 124, 255);
        private readonly Color energyValueColor = new Color(113, 187, 4, 255);
        /// <summary>
        /// A grey tint of 100/255 on each channel, which darkens the snapshot to about 39 percent
        /// brightness.
        /// </summary>
        private readonly Color snapshotColor = new Color(100, 100, 100, 255);

        /// <summary>
        /// These two factors move in opposite directions in Update, so the score shrinks while the
        /// record label grows and the reverse; they stay at 1.0 when there is no new record.
        /// </summary>
        private double newRecordScorePulseFactor = 1.0;
        private double newRecordTextPulseFactor = 1.0;
        private float scoreFontScale = 1.0f;
        private float newRecordTextureScale = 1.0f;

        private string levelNameTitle = string.Empty;
        private string currentEnergyValue = string.Empty;
        private string previousBestValue = string.Empty;

        private bool showGoldMedal = false;
        private bool showSilverMedal = false;

        private bool isNewRecord = false;
        /// <summary>
        /// Holds the best from before this run. Initialize writes the new best only to the map
        /// node, so this value and previousBestValue still show the old score on a new record.
        /// </summary>
        private int previousBest = 0;
        private int currentEnergy = 0;
        private int currentTotal = 0;

        private string currentLevelName = string.Empty;

        
        #region load_asset_strings
        /// <summary>
        /// Lists the same five texture paths that LoadContent fetches through
        /// BackgroundAssetLoader, so the two lists must be kept in step.
        /// </summary>
        public static List<string> GetAssetNameList()
        {
            return new List<string>()
            {
                "Menus/victory/menu_victory_gold_bg",
                "Menus/victory/menu_victory_silver_bg",
                "Menus/victory/menu_victory_bronze_bg",
                "Menus/victory/menu_victory_stage_record_badge",
                "Menus/victory/menu_victory_stage_record_sm"
            };
        }
        #endregion

        /// <summary>
        /// 0 while the score is shrinking toward the lower bound, 1 while it grows toward the upper
        /// bound.
        /// </summary>
        int timerDirection = 0;
        RoleResultScreen roleResultScreen;

        /// <summary>
        /// Snapshot of the node's medal flags taken before this run changes them. The else-if chain
        /// in Initialize sets at most one, the highest.
        /// </summary>
        bool previouslyEarnedGold = false;
        bool previouslyEarnedSilver = false;
        bool previouslyEarnedBronze = false;
        /// <summary>
        /// Pads a value below 10 with one leading zero, so 7 gives "07" and 12 gives "12". A
        /// negative value also takes the prefix, so -3 gives "0-3".
        /// </summary>
        private string buildString(int num)
        {
            if (num < 10)
            {
                string str = "0" + num.ToString();
                return str;
            }
            else
                return num.ToString();
        }

        #region initializers
        /// <summary>
        /// IsPopup keeps the screens beneath this one alive and drawn, which lets the darkened game
        /// show through.
        /// </summary>
        public CircuitVictoryResultScreen(CircuitGame currentGame)
        {
            this.circuitGame = currentGame;

            IsPopup = true;
        }


        public override void Initialize()
        {
            try
            {
                // Fades in over half a second and disappears at once when exiting.
                TransitionOnTime = TimeSpan.FromSeconds(0.5);
                TransitionOffTime = TimeSpan.FromSeconds(0.0);

                // Both prompts read the player-1 input key type. Their drawing is driven from
                // Draw, but the actual confirm and cancel come from HandleInput.
                this.pressAToContinue = new PressA(ScreenManager.textFont,
                    this.ScreenManager.AButton, ScreenManager.KEY_AButton, GlobalSettings.standardPressAFontColor,
                    "continue", 700, 605, false)
                {
                    usePlayer1InputKeyType = true,
                    lockInputDetection = true
                };

                this.pressBToContinue = new PressA(ScreenManager.textFont,
                    this.ScreenManager.BButton, ScreenManager.KEY_BButton, GlobalSettings.standardPressAFontColor,
                    "retry", 290, 605, false)
                    {
                        usePlayer1InputKeyType = true,
                        lockInputDetection = true
                    };
               
                // Everything below works on the controlling player's current map node, so medal
                // and record changes are written straight into the map data that
                // DataManagement.Save persists.
                MapNode node = areaMapData.playerAvatars[globalSettings.activePlayers.GetControllingPlayer()].currentMapNode;

                // Rounds halves away from zero, so 2.5 becomes 3 instead of the banker's 2.
                currentEnergy = (int)Math.Round(this.circuitGame.BoardEnergy(), MidpointRounding.AwayFromZero);
                this.currentTotal = currentEnergy;
                currentLevelName = node.levelName;

                int area = (int)node.nodeArea;
                int level = node.levelNumberToLoad;

                currentLevelName = node.levelName;

                previousBest = (int)areaMapData.playerAvatars[globalSettings.activePlayers.GetControllingPlayer()].currentMapNode.previousBest;

                // Takes only the highest medal already held, for the small icon next to the
                // previous best.
                if (node.goldenEnergyObtained == true)
                {
                    previouslyEarnedGold = true;
                }
                else if (node.silverEnergyObtained == true)
                {
                    previouslyEarnedSilver = true;
                }
                else if (node.bronzeEnergyObtained == true)
                {
                    previouslyEarnedBronze = true;
                }
                
                // The test is strict, so matching the old best exactly is not a record and leaves
                // the stored best and the ranking untouched.
                if (currentTotal > previousBest)
                {
                    isNewRecord = true;
                    this.areaMapData.playerAvatars[globalSettings.activePlayers.GetControllingPlayer()].currentMapNode.previousBest = currentTotal;
                    LevelRanking.AddUpdatePlayer(GlobalSettings.currentCampaignType, node.levelNumberToLoad, areaMapData.playerAvatars[globalSettings.activePlayers.GetControllingPlayer()].playerName, LevelRanking.PlayerTypeEnum.LocalPlayer, currentTotal);
                }

                showGoldMedal = false;
                showSilverMedal = false;

                // The thresholds are checked from highest to lowest. For example, with gold at
                // 5000, silver at 3000 and 4000 energy, the node gets silver and the silver panel
                // is shown. A lower medal flag is not set when the node already holds a higher
                // one, but the panel still reflects this run's score.
                if (currentEnergy >= this.circuitGame.getBoard().GoldenEnergyAmount)
                {
                    node.goldenEnergyObtained = true;
                    showGoldMedal = true;
                }
                else if (currentEnergy >= this.circuitGame.getBoard().SilverEnergyAmount)
                {
                    // showSilverMedal is set even when gold was earned earlier, because the panel
                    // shows this run's result.
                    if (!node.goldenEnergyObtained)
                    {
                        node.silverEnergyObtained = true;
                    }
                        showSilverMedal = true;
                }
                else
                {
                    // Any score under the silver threshold counts as bronze. The panel defaults to
                    // bronze in Draw because neither show flag is set.
                    if (!node.silverEnergyObtained)
                    {
                        node.bronzeEnergyObtained = true;
                    }
                }
              
                currentLevelName = node.levelName;


                // The origin is half the text width with Y forced to 0, so the title is centered
                // horizontally and hangs down from levelPosition. An empty level name leaves
                // levelNameTitle empty.
                if (!String.IsNullOrEmpty(currentLevelName))
                {
                    levelNameTitle = TEXT_LEVEL + currentLevelName;
                    this.levelOrigin = ScreenManager.ocra14Font.MeasureString(levelNameTitle) / 2;
                    levelOrigin.Y = 0;
                }
                // The custom format groups digits with commas and keeps at least two digits, so
                // 12345 becomes "12,345" and 5 becomes "05". Pinning the culture to en-US keeps
                // the separator a comma on every system.
                currentEnergyValue = String.Format(System.Globalization.CultureInfo.CreateSpecificCulture("en-US"), @"{0:0,0}", currentEnergy);
                previousBestValue = TEXT_PREVIOUSBEST + (string.Format(System.Globalization.CultureInfo.CreateSpecificCulture("en-US"), @"{0:0,0}", previousBest) + " ");
                // Half the measured text size becomes the origin, so the score is centered on
                // scorePosition and the pulse scale in Draw grows and shrinks it about its middle.
                Vector2 tempEnergyMeasure = (ScreenManager.nuMilitia62WideFont.MeasureString(currentEnergyValue));
				scorePosition.X = GlobalSettings.ScreenWidth / 2;
                // The vertical offsets here are relative to backgroundImagePosition, which
                // LoadContent sets; the values computed use whatever that field holds when
                // Initialize runs.
                scorePosition.Y = backgroundImagePosition.Y - 40;
                scoreOrigin = tempEnergyMeasure;
                scoreOrigin.X /= 2;
                scoreOrigin.Y /= 2;
                
                Vector2 tempBestMeasure = ScreenManager.nuMilitia19WideFont.MeasureString(previousBestValue);
                // Shifts the text left so that the text, a 12-pixel gap and the small medal form
                // one row centered on the screen. For example, with 200-pixel text and a 100-pixel
                // medal scaled to 35, X = ScreenWidth/2 - 100 - 17.5 - 12.
                previousBestTextPosition.X = GlobalSettings.ScreenWidth / 2 - tempBestMeasure.X / 2 -
                    ((SharedTextureContent.medalGold.Width * tinyMedalScale) / 2) - 12;
                previousBestTextPosition.Y = backgroundImagePosition.Y + 186 - tempBestMeasure.Y / 2;

                // Starts at the right edge of the text, then adds the 12-pixel gap and half the
                // scaled medal width. Using the example above, that is text X + 200 + 17.5 + 12.
                highestMedalEarnedPosition.X = previousBestTextPosition.X + tempBestMeasure.X + ((SharedTextureContent.medalGold.Width * tinyMedalScale) / 2) +
                   12;
                highestMedalEarnedPosition.Y = backgroundImagePosition.Y + 190 - ((SharedTextureContent.medalGold.Height * tinyMedalScale) / 2);

                // Completion events and the save run here on every opening of the screen, before
                // any input, so the new best and medal flags are stored even if the player
                // retries.
                areaMapData.TriggerEventsOnCompletion(node, false);

                DataManagement.Save();

                base.Initialize();
            }
            catch
            {
                throw;
            }
        }

        #endregion


        #region file loader methods

        public override void LoadContent()
        {
            try
            {
                SharedTextureContent.LoadMedalTextures();
                menu_victory_gold_bg = BackgroundAssetLoader.GetTexture("Menus/victory/menu_victory_gold_bg");
                menu_victory_silver_bg = BackgroundAssetLoader.GetTexture("Menus/victory/menu_victory_silver_bg");
                menu_victory_bronze_bg = BackgroundAssetLoader.GetTexture("Menus/victory/menu_victory_bronze_bg");
                menu_victory_stage_record_badge = BackgroundAssetLoader.GetTexture("Menus/victory/menu_victory_stage_record_badge");
                this.menu_victory_stage_record = BackgroundAssetLoader.GetTexture("Menus/victory/menu_victory_stage_record_sm");
               
                // The gold panel's size sets the origin used for all three panels and the record
                // badge. They line up at the screen center only if they share its dimensions.
                backgroundImageOrigin.X = menu_victory_gold_bg.Width / 2;
                backgroundImageOrigin.Y = menu_victory_gold_bg.Height / 2;
                
                backgroundImagePosition.X = GlobalSettings.ScreenWidth / 2;
                backgroundImagePosition.Y = GlobalSettings.ScreenHeight / 2;
				
                
                newRecordImageOrigin.X = menu_victory_stage_record.Width / 2;
                newRecordImageOrigin.Y = menu_victory_stage_record.Height / 2;
                // Places the small record label with its top-left corner at (294, 219). The
                // position is stored as the label's center so its pulsing scale grows about its
                // middle.
                newRecordImagePosition.X = 294 + newRecordImageOrigin.X;
                newRecordImagePosition.Y = 219 + newRecordImageOrigin.Y;

                // Half the scaled medal size, used as the draw origin for the small medal icon.
                highestMedalEarnedOrigin.X = (SharedTextureContent.medalGold.Width * tinyMedalScale) / 2;
                highestMedalEarnedOrigin.Y = (SharedTextureContent.medalGold.Height * tinyMedalScale) / 2;
                
                base.LoadContent();
            }
            catch
            {
                throw;
            }
        }

        #endregion
        #region Update and Draw
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            if (pressAToContinue != null)
            {
                pressAToContinue.Update(gameTime);
            }

            if (pressBToContinue != null)
            {
                pressBToContinue.Update(gameTime);
            }

            // The pulse runs only on a new record; otherwise scoreFontScale and
            // newRecordTextureScale stay at 1.0.
            if (isNewRecord)
            {
                // At 0.25 per second the score goes from 1.0 to 0.95 in 0.2 s, then takes 0.4 s
                // for each full 0.95 to 1.05 swing. The record label moves by the same amount in
                // the opposite direction.
                double increment = .25;
                double min = .95f;
                double max = 1.05f;
                if (timerDirection == 0)
                {
                    this.newRecordScorePulseFactor -= gameTime.ElapsedGameTime.TotalSeconds * increment;
                    this.newRecordTextPulseFactor += gameTime.ElapsedGameTime.TotalSeconds * increment;

                }
                else
                {
                    newRecordScorePulseFactor += gameTime.ElapsedGameTime.TotalSeconds * increment;
                    newRecordTextPulseFactor -= gameTime.ElapsedGameTime.TotalSeconds * increment;
                }

                this.scoreFontScale = (float)(this.newRecordScorePulseFactor / 1.0f);
                newRecordTextureScale = (float)(newRecordTextPulseFactor / 1.0f);

                // Only the score scale is checked for reversal; the label factor mirrors it, so
                // the label swings between about 1.05 and 0.95.
                if (timerDirection == 0)
                {
                    if (this.scoreFontScale <= min)
                    {
                        timerDirection = 1;
                    }
                }
                else
                {
                    if (this.scoreFontScale >= max)
                    {
                        timerDirection = 0;
                    }
                }
            }
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            try
            {
                // The base class draws first, then the back buffer is faded, so everything below
                // sits on top of the dimmed screens underneath.
                base.Draw(gameTime);

                // bring up a hide for the screen.
                ScreenManager.FadeBackBufferToBlack((TransitionAlpha * 2) / 3);

                this.ScreenManager.SpriteBatch.Begin();

                // Drawn before the panel so the panel and text cover it.
                if (this.backgroundSnapshotTexture != null)
                {
                    this.ScreenManager.SpriteBatch.Draw(this.backgroundSnapshotTexture, Vector2.Zero, snapshotColor);
                }

                //draw the panel:
                if (this.showGoldMedal)
                {
                    this.ScreenManager.SpriteBatch.Draw(menu_victory_gold_bg, this.backgroundImagePosition, null, Color.White, 0.0f, this.backgroundImageOrigin, 1.0f, SpriteEffects.None, 0.0f);
                }
                else if (this.showSilverMedal)
                {
                    this.ScreenManager.SpriteBatch.Draw(menu_victory_silver_bg, this.backgroundImagePosition, null, Color.White, 0.0f, this.backgroundImageOrigin, 1.0f, SpriteEffects.None, 0.0f);
                }
                else
                {
                    this.ScreenManager.SpriteBatch.Draw(menu_victory_bronze_bg, this.backgroundImagePosition, null, Color.White, 0.0f, this.backgroundImageOrigin, 1.0f, SpriteEffects.None, 0.0f);
                }

                // The badge uses the panel's position and origin, so it overlays the panel
                // exactly. The small label is drawn at its own position with the pulsing scale.
                if (this.isNewRecord)
                {
                    this.ScreenManager.SpriteBatch.Draw(menu_victory_stage_record_badge, this.backgroundImagePosition, null, Color.White, 0.0f, this.backgroundImageOrigin, 1.0f, SpriteEffects.None, 0.0f);
                    this.ScreenManager.SpriteBatch.Draw(this.menu_victory_stage_record, this.newRecordImagePosition, null, Color.White, 0.0f, this.newRecordImageOrigin, this.newRecordTextureScale, SpriteEffects.None, 0.0f);
                    
                }
                //draw the score
                this.ScreenManager.SpriteBatch.DrawString(ScreenManager.nuMilitia62WideFont, currentEnergyValue, this.scorePosition, energyValueColor, 0.0f, this.scoreOrigin, this.scoreFontScale, SpriteEffects.None, 0.0f);

                //draw level name
                this.ScreenManager.SpriteBatch.DrawString(ScreenManager.ocra14Font, levelNameTitle, this.levelPosition, levelNameColor, 0.0f, levelOrigin, 0.85f, SpriteEffects.None, 0.0f);

                //draw the previous best score
                if (previousBest > 0)
                {
                    // This whole block is skipped when the old best is 0, as on a level's first
                    // completion, so neither the text nor a medal appears.
                    this.ScreenManager.SpriteBatch.DrawString(ScreenManager.nuMilitia19WideFont, previousBestValue, previousBestTextPosition, previousBestColor);
                    // Shows only the highest medal held before this run, taken from the flags set
                    // in Initialize; with none of them set, no icon is drawn.
                    if (previouslyEarnedGold)
                    {
                        this.ScreenManager.SpriteBatch.Draw(SharedTextureContent.medalGold, highestMedalEarnedPosition, null, Color.White, 0.0f, this.highestMedalEarnedOrigin,
                            tinyMedalScale, SpriteEffects.None, 0.0f);
                    }
                    else if (previouslyEarnedSilver)
                    {
                        this.ScreenManager.SpriteBatch.Draw(SharedTextureContent.medalSilver, highestMedalEarnedPosition, null, Color.White, 0.0f, this.highestMedalEarnedOrigin,
                            tinyMedalScale, SpriteEffects.None, 0.0f);
                    }
                    else if (previouslyEarnedBronze)
                    {
                        this.ScreenManager.SpriteBatch.Draw(SharedTextureContent.medalBronze, highestMedalEarnedPosition, null, Color.White, 0.0f, this.highestMedalEarnedOrigin,
                            tinyMedalScale, SpriteEffects.None, 0.0f);
                    }
                }

                //draw UI messages
                this.pressAToContinue.DrawInBatch(this.ScreenManager.SpriteBatch, gameTime, 0.0f, TransitionAlpha);
                this.pressBToContinue.DrawInBatch(this.ScreenManager.SpriteBatch, gameTime, 0.0f, TransitionAlpha);

                // Ends the single batch begun above. The prompts are drawn inside it, so they must
                // come before this call.
                this.ScreenManager.SpriteBatch.End();
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Stops the background music and restores the dimmed volume when the screen's content is
        /// unloaded.
        /// </summary>
        public override void UnloadContent()
        {
            GameAudio.StopCurrentBGM();
            GameAudio.undimVoulme();
        }
        #endregion

        #region handle input
        /// <summary>
        /// Confirm is tested first, so if both confirm and cancel arrive in the same frame,
        /// continue wins.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            PlayerIndex player;
            if (input.PlayerInputConfirm(true, ControllingPlayer, out player))
            {
                ContinueSelected();
            }
            else if (input.PlayerInputCancel(true, ControllingPlayer, out player))
            {
                RestartGameSelected();
            }
        }

        #endregion

        

        /// <summary>
        /// Works on areaMapData.activatedNode rather than the player's current node used in
        /// Initialize. Completion events are triggered here a second time before the map data is
        /// updated.
        /// </summary>
        private void ContinueSelected()
        {
            MapNode node = areaMapData.activatedNode;

            #region map data
            areaMapData.TriggerEventsOnCompletion(node, false);

            //update the map data to current location.
            areaMapData.UpdateMapData();
            #endregion

            /* ok to just add the role selector screen because upon acceptance or save method,
             * exit of the screen will be automated for the time being.
             */
            string key = globalSettings.currentLevel[0].ToString();

            // With more than one player a RoleResultScreen is added on top of this one; a single
            // player goes straight to the billboard screen through the loading screen, passing no
            // controlling player.
            if (GlobalSettings.numPlayers > 1)
            {
                roleResultScreen = new RoleResultScreen(ref circuitGame);
                this.ScreenManager.AddScreen(roleResultScreen, ControllingPlayer);
            }
            else
            {
                LoadingScreen.Load(this.ScreenManager, true, null, BillboardManager.GetInstance(false, false, false));
            }
        }

        /// <summary>
        /// Exits this screen first, then loads a fresh EliminationRoomGame for the same controlling
        /// player. The record and medals saved in Initialize remain in place.
        /// </summary>
        private void RestartGameSelected()
        {
            ExitScreen();

            LoadingScreen.Load(this.ScreenManager,
                                                    true,
                                                    this.ControllingPlayer,
                                                    new EliminationRoomGame());
        }

    }
}
