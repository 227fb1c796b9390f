/*
 * Runs the start-up loading sequence as a chain of story elements, each of which reports when it
 * has finished through the itemDone event. LoadScreenItem is the shared base: it counts completed
 * sub-steps to give a completion fraction, and it refuses every skip. StartUpAssetLoadStory
 * gathers asset paths from many screens and game objects and hands them to BackgroundAssetLoader.
 * It then draws a progress bar from the loader's percentage and finishes when the loader's
 * callback arrives. StartUpHostProcessing sets up achievements, and leaderboards on Steam, then
 * finishes at once. UpgradeStoryPromptConvertDataStandaloneToSteam shows a two-option import menu
 * only when upgrade conditions hold, applies the choice on confirm, then finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;
using CircuitGame.OtherScreens;
using CircuitGame.GameStateData;

namespace CircuitGame
{
    /// <summary>
    /// Base for loading steps. A subclass calls OnSubItemDone for each finished sub-step and
    /// OnItemDone once its whole step is over, and listeners on itemDone move the sequence forward.
    /// </summary>
    public class LoadScreenItem : StoryElement
    {
        public event System.EventHandler itemDone;
        public event System.EventHandler<LoadingScreenSpash.ItemDoneEvent> subItemDone;

        /// <summary>
        /// Returns a fraction from 0 to 1, not a percent. With 5 sub-items and 2 done it gives 2/5
        /// = 0.4, and with 7 done it is clamped to 1.0. With 0 done it gives 0.0. If
        /// numberOfSubItems were 0 while some are done, the second test fails and 1.0 is returned,
        /// so no division by zero is reached.
        /// </summary>
        public float GetCompletedPercentage()
        {
            if (numberOfCompletedSubItems > 0)
            {
                if (numberOfCompletedSubItems <= this.numberOfSubItems)
                {
                    return (float)this.numberOfCompletedSubItems / (float)this.numberOfSubItems;
                }
                else
                {
                    return 1.0f;
                }
            }
            else
            {
                return 0.0f;
            }
        }

        /// <summary>
        /// Defaults to 1 so the fraction is defined even for items that never set it;
        /// StartUpAssetLoadStory raises it to 5.
        /// </summary>
        protected int numberOfSubItems = 1; 
        /// <summary>
        /// Set to true by OnItemDone.
        /// </summary>
        protected bool isDone;
        protected int numberOfCompletedSubItems;

        /// <summary>
        /// Private, so outside code must go through the constructor that takes a background
        /// texture.
        /// </summary>
        private LoadScreenItem()
            : base()
        {

        }

        /// <summary>
        /// Stores the backdrop drawn by the base story element; the other subclasses in this file
        /// pass null.
        /// </summary>
        public LoadScreenItem(Texture2D backgroundTexture)
        {
            this.backgroundTexture = backgroundTexture;
        }

        /// <summary>
        /// Zeroes the sub-item count first, so the completion fraction restarts at 0 before the
        /// base reset runs.
        /// </summary>
        public override void Reset()
        {
            numberOfCompletedSubItems = 0;

            base.Reset();
        }

        /// <summary>
        /// Marks the item done before raising the event, so a handler that inspects this item
        /// already sees it finished. With no subscribers the flag is still set and nothing is
        /// raised.
        /// </summary>
        protected void OnItemDone(object sender, EventArgs e)
        {
            isDone = true;

            if (this.itemDone != null)
            {
                this.itemDone(sender, e);
            }
        }

        /// <summary>
        /// Increments the count before raising, so a handler calling GetCompletedPercentage sees
        /// the new value.
        /// </summary>
        protected void OnSubItemDone(object sender, LoadingScreenSpash.ItemDoneEvent e)
        {
            numberOfCompletedSubItems++;

            if (this.subItemDone != null)
            {
                this.subItemDone(sender, e);
            }
        }

        /// <summary>
        /// Returns false for every skip type, so no loading step can be skipped by the player.
        /// </summary>
        public override bool AllowSkip(StorySkipTypeEnum storySkipType)
        {
            return (false);
        }
    }

    /// <summary>
    /// Loads the shared start-up assets in the background while drawing a progress bar over the
    /// backdrop, and finishes through the DoneLoading callback.
    /// </summary>
    public class StartUpAssetLoadStory : LoadScreenItem
    {
        private const string MSG_LOADING = "Loading...";

        private Texture2D pbBack;
        private Texture2D pbFront;
        private List<string> assetPathList = new List<string>();

        private Vector2 pbBackPosition = Vector2.Zero;
        private Vector2 pbFrontPosition = Vector2.Zero;
        private Vector2 msgPosition = Vector2.Zero;
        private Vector2 pbBackOrigin = Vector2.Zero;
        private Vector2 pbFrontOrigin = Vector2.Zero;
        private Vector2 msgOrigin = Vector2.Zero;

        public StartUpAssetLoadStory(Texture2D backgroundTexture)
            : base(backgroundTexture)
        {
            numberOfSubItems = 5;
            pbBack = ScreenManager.GetInstance().Content.Load<Texture2D>("loading_bar_bbg");
            pbFront = ScreenManager.GetInstance().Content.Load<Texture2D>("loading_bar_inner");

            // The bar is centered horizontally by integer pixel math. For a 1280-wide back buffer
            // and a 400-wide bar, x = 640 - 200 = 440, and y is fixed at 600.
            pbBackPosition = new Vector2( ScreenManager.GetInstance().GraphicsDevice.PresentationParameters.BackBufferWidth / 2 - pbBack.Width / 2, 600);
            pbFrontPosition = pbBackPosition;
            msgPosition = new Vector2(ScreenManager.GetInstance().GraphicsDevice.PresentationParameters.BackBufferWidth / 2, 525);
            // Only the Y origins are set, so both bars are vertically centered on y 600. X origin
            // stays 0, so scaling the front bar stretches it rightward from the same left edge as
            // the back bar.
            pbBackOrigin.Y = pbBack.Height / 2;
            pbFrontOrigin.Y = pbFront.Height / 2;
            // Half the measured text size, so the text is centered on msgPosition.
            msgOrigin = ScreenManager.GetInstance().menuFont30.MeasureString(MSG_LOADING) / 2.0f;
        }

        /// <summary>
        /// Sets up loaders and shared content, then builds the full path list, then hands it off in
        /// one call. base.Start runs only after loading has been queued.
        /// </summary>
        public override void Start()
        {
            BackgroundAssetLoader.Initialize();

            VideoAssetLoader.Initialize();
            PictureViewerScriptBuilder.InitalizeScripts();
            SharedTextureContent.LoadMedalTextures();
            SharedTextureContent.LoadInfectionBurstAnimation();

            // The AddRange order sets the order in which paths reach the loader; paths that appear
            // in more than one source list are kept as duplicates here.
            assetPathList.AddRange(PictureViewerComponent.GetAssetNameList());
            assetPathList.AddRange(MenuScreen.GetAssetNameList());
            assetPathList.AddRange(MainMenuScreen.GetAssetNameList());
            assetPathList.AddRange(PauseMenuScreen.GetAssetNameList());
            assetPathList.AddRange(ExtrasMenuScreen.GetAssetNameList());
            assetPathList.AddRange(OptionsMenuScreen.GetAssetNameList());
            assetPathList.AddRange(AreaMap.GetAssetNameList());
            assetPathList.AddRange(GameScreens.BillboardScreens.BillboardManager.GetAssetPathList());
            assetPathList.AddRange(GameScreens.BillboardScreens.Billboard.GetAssetNameList());
            assetPathList.AddRange(GameScreens.BillboardScreens.Billboard.GetAssetNameListByState());
            assetPathList.AddRange(SharedTextureContent.GetPOTSchematicsAssetPathsByState());

            // Load the 'by state' assets for only the specified areas most likely to visit
            List<Area> mostLikelyAreasToVisit = SharedTextureContent.GetAreasMostLikelyToVisit();

            // Each by-state schematic set is queued only when its area is in the most-likely list;
            // sets for the other areas are not loaded by this step.
            if (mostLikelyAreasToVisit.Contains(Area.AreaTwo))
            {
                assetPathList.AddRange(SharedTextureContent.GetTeleporterSchematicsAssetPathsByState());
            }
            if (mostLikelyAreasToVisit.Contains(Area.AreaThree))
            {
                assetPathList.AddRange(SharedTextureContent.GetSidewalkSchematicsAssetPathsByState());
            }
            if (mostLikelyAreasToVisit.Contains(Area.AreaFour))
            {
                assetPathList.AddRange(SharedTextureContent.GetHoloSuitSchematicsAssetPathsByState());
            }
            if (mostLikelyAreasToVisit.Contains(Area.AreaFive))
            {
                assetPathList.AddRange(SharedTextureContent.GetHydratorSchematicsAssetPathsByState());
            }
            if (mostLikelyAreasToVisit.Contains(Area.AreaSix))
            {
                assetPathList.AddRange(SharedTextureContent.GetCOTSchematicsAssetPathsByState());
            }

            assetPathList.AddRange(CircuitGame.GetAssetNameList());
            assetPathList.AddRange(PuzzleTile.GetAssetNameList());
            assetPathList.AddRange(SafeNodeTile.GetAssetNameList());
            assetPathList.AddRange(Edge.GetAssetNameList());
            assetPathList.AddRange(PlayerLocationScreen.GetAssetNameList());
            assetPathList.AddRange(PlayersScreen.GetAssetNameList());
            assetPathList.AddRange(MessageBoxScreen.GetAssetNameList());
            assetPathList.AddRange(Creature.GetAssetNameList());
            assetPathList.AddRange(SpotLight.GetAssetNameList());
            assetPathList.AddRange(SearchLine.GetAssetNameList());
            assetPathList.AddRange(EnergyBumper.GetAssetNameList());
            assetPathList.AddRange(Tom.GetAssetNameList());
            assetPathList.AddRange(MapCreature.GetAssetNameList());
            assetPathList.AddRange(SlugSegment.GetAssetNameList());
            assetPathList.AddRange(StickyPellet.GetAssetNameList());
            assetPathList.AddRange(BackgroundScreen.GetAssetNameList());
            BackgroundManagement.Initalize();
            assetPathList.AddRange(MiniLeaderboardComponent.GetAssetNameList());
            assetPathList.AddRange(CircuitVictoryResultScreen.GetAssetNameList());
            assetPathList.AddRange(PuzzleFailureScreen.GetAssetNameList());
            assetPathList.AddRange(GlitchEffect.GetAssetNameList());
            assetPathList.AddRange(ParticleEffect.GetAssetNameList());
            assetPathList.AddRange(SchematicGlitchEffect.GetAssetNameList());
            assetPathList.AddRange(SavingIcon.GetAssetNameList());

            // "StartUp" is the work key. Per its summary, DoneLoading is called with this key and
            // the list once every asset has loaded, which is what normally ends this item.
            BackgroundAssetLoader.ProgressTrackedAssets("StartUp", assetPathList, DoneLoading);

            base.Start();

            // With the loading screen turned off, the item reports done right after queuing, so
            // the sequence does not wait for the loader.
            if (GlobalSettings.showLoadingScreen == false)
            {
                OnItemDone(this, null);
            }
        }

        /// <summary>
        /// Draws the base backdrop, then the empty bar, then the green fill. The layer depths 0.2
        /// and 0.21 give the two bar sprites a fixed order when the batch sorts by depth.
        /// </summary>
        public override void DrawInBatch(GameTime gameTime, SpriteBatch spriteBatch)
        {
            base.DrawInBatch(gameTime, spriteBatch);

            spriteBatch.Draw(pbBack, pbBackPosition, null, Color.White, 0.0f, pbBackOrigin, Vector2.One, SpriteEffects.None, 0.2f);
            // The fill's X scale is the loader's percent divided by 100, so 45 percent draws the
            // inner texture at 0.45 of its width.
            spriteBatch.Draw(pbFront, pbFrontPosition, null, new Color(61, 233, 7), 0.0f, pbFrontOrigin, new Vector2(BackgroundAssetLoader.PercentageComplete() / 100.0f, 1.0f), SpriteEffects.None, 0.21f);
        }

        /// <summary>
        /// This method is called when all assets have been loaded for
        /// this work key.
        /// </summary>
        public void DoneLoading(string key, List<String> assetPathList)
        {
            // Configure the picture viewer to know that these images are done loading.
            PictureViewerScriptBuilder.MainMenuScript.assetsLoaded = true;
            PictureViewerScriptBuilder.CreditsScript.assetsLoaded = true;

            // Ends this item so listeners on itemDone can move to the next loading step.
            OnItemDone(this, null);
        }
    }

    /// <summary>
    /// Runs entirely inside Start and never calls base.Start, because it has nothing to show.
    /// </summary>
    public class StartUpHostProcessing : LoadScreenItem
    {
        public StartUpHostProcessing()
            : base(null)
        {

        }

        public override void Start()
        {
            AchievementManagement.Initalize();

            // Leaderboards are set up only for the Steam host. The item then reports done without
            // waiting on any callback from the score download.
            if (GlobalSettings.gameHostType == GameHostTypeEnum.Steam)
            {
                HostInterface.InitalizeLeaderboards();
                HostInterface.LeaderboardObjects.StartDownloadingScores();
            }

            OnItemDone(this, null);
        }
    }


    /// <summary>
    /// One-time menu that lets a Steam install import scores and settings left by a standalone PC
    /// install. When the upgrade conditions are not met, it finishes silently in Start.
    /// </summary>
    public class UpgradeStoryPromptConvertDataStandaloneToSteam : LoadScreenItem
    {
        private const string MSG_GREETING = "Thank you for installing the Steam version of our game!";
        private const string MSG_INFO1 = "It looks like you've played this game before on a Standalone PC version.";
        private const string MSG_INFO2 = "This screen will let you optionally import the data from that version into this one.";
        private const string MSG_PROMPT = "You have two upgrade options available:";
        private const string MSG_ONETIME = "(this is the ONLY opportunity you will be given to import your existing data!)";
        private const string MSG_SCREENTIP = "Screen Tip: Up/Down to Hightlight the Desired Option.  ENTER/A Button to Choose It.";
        private const string MSG_OPTION1 = "Option #1: Import Scores and Settings";
        private const string MSG_OPTION1DESC1 = "- Import Scores and Settings from the Standalone PC Version";
        private const string MSG_OPTION1DESC2 = "- Post Your Scores to the Steam Leaderboards";

        private const string MSG_OPTION2 = "Option #2: Start from Scratch";
        private const string MSG_OPTION2DESC1 = "- Scores and Settings will NOT be Imported";
        private const string MSG_OPTION2DESC2 = "- The Steam Version of the Game will Start as if You Had Never Played Before";

        /// <summary>
        /// The full colors are used for the option titles and the minor colors for their
        /// description lines, each picked by whether that option is highlighted.
        /// </summary>
        private static readonly Color SelectedColor = new Color(150, 255, 0);
        private static readonly Color UnselectedColor = new Color(80, 171, 176);
        private static readonly Color SelectedMinorColor = Color.LightGray;
        private static readonly Color UnselectedMinorColor = Color.Gray;

        private ScreenManager screenManager;
        /// <summary>
        /// Stays -1 until Start shows the menu, so neither option is highlighted before then; after
        /// that it is only ever 0 or 1.
        /// </summary>
        private int currentOptionIndex = -1;

        /// <summary>
        /// Every position is centered horizontally on the back buffer. Each origin is half the
        /// text's measured size, so each line is centered on its position.
        /// </summary>
        Vector2 greetingPosition = Vector2.Zero;
        Vector2 greetingOrigin = Vector2.Zero;
        Vector2 oneTimePosition = Vector2.Zero;
        Vector2 oneTimeOrigin = Vector2.Zero;

        Vector2 info1Position = Vector2.Zero;
        Vector2 info2Position = Vector2.Zero;

        Vector2 info1Origin = Vector2.Zero;
        Vector2 info2Origin = Vector2.Zero;

        Vector2 screenTipPosition = Vector2.Zero;
        Vector2 screenTipOrigin = Vector2.Zero;

        Vector2 promptPosition = Vector2.Zero;
        Vector2 promptOrigin = Vector2.Zero;

        Vector2 option1Position = Vector2.Zero;
        Vector2 option2Position = Vector2.Zero;
        Vector2 option1Desc1Position = Vector2.Zero;
        Vector2 option1Desc2Position = Vector2.Zero;
        Vector2 option2Desc1Position = Vector2.Zero;
        Vector2 option2Desc2Position = Vector2.Zero;

        Vector2 option1Origin = Vector2.Zero;
        Vector2 option2Origin = Vector2.Zero;
        Vector2 option1Desc1Origin = Vector2.Zero;
        Vector2 option1Desc2Origin = Vector2.Zero;
        Vector2 option2Desc1Origin = Vector2.Zero;
        Vector2 option2Desc2Origin = Vector2.Zero;

        public UpgradeStoryPromptConvertDataStandaloneToSteam()
            : base(null)
        {

        }

        /// <summary>
        /// Builds the layout only when the host is Steam and conversion is still allowed. Otherwise
        /// the item finishes at once, base.Start is skipped, and screenManager stays unset.
        /// </summary>
        public override void Start()
        {
            if (GlobalSettings.gameHostType == GameHostTypeEnum.Steam && GlobalSettings.UpgradeSettings.CanConvertFromStandaloneToSteam)
            {
                screenManager = ScreenManager.GetInstance();
                currentOptionIndex = 0;

                // Only the X coordinate follows the back buffer width; the Y values are fixed
                // pixel rows from 100 down to 675.
                greetingPosition = new Vector2(screenManager.GraphicsDevice.PresentationParameters.BackBufferWidth / 2, 100);
                info1Position = new Vector2(screenManager.GraphicsDevice.PresentationParameters.BackBufferWidth / 2, 175);
                info2Position = new Vector2(screenManager.GraphicsDevice.PresentationParameters.BackBufferWidth / 2, 210);
                promptPosition = new Vector2(screenManager.GraphicsDevice.PresentationParameters.BackBufferWidth / 2, 290);
                oneTimePosition = new Vector2(screenManager.GraphicsDevice.PresentationParameters.BackBufferWidth / 2, 320);
                screenTipPosition = new Vector2(screenManager.GraphicsDevice.PresentationParameters.BackBufferWidth / 2, 675);

                greetingOrigin = screenManager.menuFont30.MeasureString(MSG_GREETING) / 2.0f;
                info1Origin = screenManager.menuFont24.MeasureString(MSG_INFO1) / 2.0f;
                info2Origin = screenManager.menuFont24.MeasureString(MSG_INFO2) / 2.0f;
                promptOrigin = screenManager.menuFont24.MeasureString(MSG_PROMPT) / 2.0f;
                oneTimeOrigin = screenManager.menuFont24.MeasureString(MSG_ONETIME) / 2.0f;
                screenTipOrigin = screenManager.menuFont24.MeasureString(MSG_SCREENTIP) / 2.0f;

                option1Position = new Vector2(screenManager.GraphicsDevice.PresentationParameters.BackBufferWidth / 2, 385);
                option1Desc1Position = new Vector2(screenManager.GraphicsDevice.PresentationParameters.BackBufferWidth / 2, 425);
                option1Desc2Position = new Vector2(screenManager.GraphicsDevice.PresentationParameters.BackBufferWidth / 2, 455);
                option2Position = new Vector2(screenManager.GraphicsDevice.PresentationParameters.BackBufferWidth / 2, 520);
                option2Desc1Position = new Vector2(screenManager.GraphicsDevice.PresentationParameters.BackBufferWidth / 2, 555);
                option2Desc2Position = new Vector2(screenManager.GraphicsDevice.PresentationParameters.BackBufferWidth / 2, 585);


                option1Origin = screenManager.menuFont24.MeasureString(MSG_OPTION1) / 2.0f;
                option1Desc1Origin = screenManager.menuFont24.MeasureString(MSG_OPTION1DESC1) / 2.0f;
                option1Desc2Origin = screenManager.menuFont24.MeasureString(MSG_OPTION1DESC2) / 2.0f;
                option2Origin = screenManager.menuFont24.MeasureString(MSG_OPTION2) / 2.0f;
                option2Desc1Origin = screenManager.menuFont24.MeasureString(MSG_OPTION2DESC1) / 2.0f;
                option2Desc2Origin = screenManager.menuFont24.MeasureString(MSG_OPTION2DESC2) / 2.0f;

                base.Start();
            }
            else
            {
                OnItemDone(this, null);
            }
        }

        /// <summary>
        /// Down, up and confirm are tested as an else-if chain, so at most one of them acts per
        /// call; the method returns true on every call.
        /// </summary>
        public override bool HandlePlayerInput(InputState input)
        {
            PlayerIndex playerIndex;

            // This screen responds to input from any player.
            if (input.PlayerInputDown(true))
            {
                // Wraps downward: from option 1 a down press returns to option 0.
                currentOptionIndex++;
                if (currentOptionIndex > 1)
                {
                    currentOptionIndex = 0;
                }
            }
            else if (input.PlayerInputUp(true))
            {
                // Wraps upward: from option 0 an up press goes to option 1.
                currentOptionIndex--;
                if (currentOptionIndex < 0)
                {
                    currentOptionIndex = 1;
                }
            }
            else if (input.PlayerInputConfirm(true, null, out playerIndex))
            {
                // Index 0 is the import option and index 1 is start from scratch, matching the
                // highlight colors in DrawInBatch.
                if (currentOptionIndex == 0)
                {
                    // Do the import.
                    GlobalSettings.UpgradeSettings.CanConvertFromStandaloneToSteam = false;
                    // The conversion flag is cleared before DataManagement.Initialize runs. The
                    // upload flags are set afterwards, so imported scores and achievements are
                    // marked for posting to Steam.
                    DataManagement.Initialize(true, true);
                    GlobalSettings.UpgradeSettings.UploadSavedScoresToSteamHost = true;
                    GlobalSettings.UpgradeSettings.UploadAchievementsToSteamHost = true;
                }
                else
                {
                    // Don't import the scores but save the current global info so the decision can never be revisited.
                    GlobalSettings.UpgradeSettings.UploadSavedScoresToSteamHost = false;
                    GlobalSettings.UpgradeSettings.UploadAchievementsToSteamHost = false;
                    // Saves with both upload flags cleared, so nothing is posted to Steam for this
                    // choice.
                    DataManagement.Save(false);
                }

                // Both choices end the item right after confirm; the menu is not shown again
                // within this run.
                OnItemDone(this, null);
            }

            return true;
        }

        /// <summary>
        /// No per-frame logic of its own, since all state changes come from HandlePlayerInput.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        /// <summary>
        /// Draws all text at depth 0 and then calls the base draw. Origins are in unscaled text
        /// space, so lines drawn at 0.6 or 0.75 scale stay centered on their positions.
        /// </summary>
        public override void DrawInBatch(GameTime gameTime, SpriteBatch spriteBatch)
        {
            spriteBatch.DrawString(screenManager.menuFont30, MSG_GREETING, greetingPosition, Color.White, 0.0f, greetingOrigin, 1.0f, SpriteEffects.None, 0.0f);
            spriteBatch.DrawString(screenManager.menuFont24, MSG_INFO1, info1Position, Color.SlateGray, 0.0f, info1Origin, 1.0f, SpriteEffects.None, 0.0f);
            spriteBatch.DrawString(screenManager.menuFont24, MSG_INFO2, info2Position, Color.SlateGray, 0.0f, info2Origin, 1.0f, SpriteEffects.None, 0.0f);
            spriteBatch.DrawString(screenManager.menuFont24, MSG_PROMPT, promptPosition, Color.SlateGray, 0.0f, promptOrigin, 1.0f, SpriteEffects.None, 0.0f);
            spriteBatch.DrawString(screenManager.menuFont24, MSG_ONETIME, oneTimePosition, Color.DarkGray, 0.0f, oneTimeOrigin, 0.6f, SpriteEffects.None, 0.0f);
            spriteBatch.DrawString(screenManager.menuFont24, MSG_SCREENTIP, screenTipPosition, Color.Gray, 0.0f, screenTipOrigin, 0.75f, SpriteEffects.None, 0.0f);

            // MENU OPTION TITLE
            spriteBatch.DrawString(screenManager.menuFont24, MSG_OPTION1, option1Position, currentOptionIndex == 0 ? SelectedColor : UnselectedColor, 0.0f,
                option1Origin, 1.0f, SpriteEffects.None, 0.0f);
            // Each option's description lines use the minor colors and follow the same index test
            // as its title, so an option's title and descriptions highlight together.
            spriteBatch.DrawString(screenManager.menuFont24, MSG_OPTION1DESC1, option1Desc1Position, currentOptionIndex == 0 ? SelectedMinorColor : UnselectedMinorColor, 0.0f,
                option1Desc1Origin, 0.75f, SpriteEffects.None, 0.0f);
            spriteBatch.DrawString(screenManager.menuFont24, MSG_OPTION1DESC2, option1Desc2Position, currentOptionIndex == 0 ? SelectedMinorColor : UnselectedMinorColor, 0.0f,
                option1Desc2Origin, 0.75f, SpriteEffects.None, 0.0f);

            spriteBatch.DrawString(screenManager.menuFont24, MSG_OPTION2, option2Position, currentOptionIndex == 1 ? SelectedColor : UnselectedColor, 0.0f,
                option2Origin, 1.0f, SpriteEffects.None, 0.0f);
            spriteBatch.DrawString(screenManager.menuFont24, MSG_OPTION2DESC1, option2Desc1Position, currentOptionIndex == 1 ? SelectedMinorColor : UnselectedMinorColor, 0.0f,
                option2Desc1Origin, 0.75f, SpriteEffects.None, 0.0f);
            spriteBatch.DrawString(screenManager.menuFont24, MSG_OPTION2DESC2, option2Desc2Position, currentOptionIndex == 1 ? SelectedMinorColor : UnselectedMinorColor, 0.0f,
                option2Desc2Origin, 0.75f, SpriteEffects.None, 0.0f);

            base.DrawInBatch(gameTime, spriteBatch);
        }
    }
}
