/*
 * Draws and updates the billboard for one campaign area and the medal-and-score panel used on
 * billboards and save slots. COTBillboard builds a COTBillboardMap and sets three texture paths.
 * The first time the map is fully solved, it lights the map's schematics, requests the closing
 * story and saves a "cotVideoPlayed" flag. After the video it dims the schematics, awards an
 * achievement on Steam and saves. MedalScoreComponent lays out medal icons, two-digit counts and a
 * comma-grouped total, either at fixed billboard positions fed from live game data on every
 * Update, or offset from a given corner with values fixed at construction.
 */
using System.Xml.XPath;
using System.Xml.Serialization;
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;
using CircuitGame.HelperRoutines;
using CircuitGame.GameStateData;
using CircuitGame.GameScreens.BillboardScreens;

namespace CircuitGame.GameScreens.BillboardScreens
{
    public class COTBillboard : Billboard
    {
        /// <summary>
        /// The two zeros passed to the base constructor are fixed for this billboard; the caller
        /// supplies only the position, the area and the screen manager.
        /// </summary>
        public COTBillboard(float StartingX, float StartingY, Area ThisArea, ref ScreenManager screenManager)
            : base(StartingX, StartingY, ThisArea, 0, 0, ref screenManager)
        {
            // The base constructor has already run when this body starts, so the map is built from
            // the screenManager and area it left on the instance.
            BillboardMap = new COTBillboardMap(this.screenManager, area); // Data for mini-map on billboard

            BillboardMap.GameLaunchedEvent += new EventHandler<LevelLoadEventHandler>(BillboardMap_GameLaunchedEvent);

            // The billboard picks among these three content paths, one for each display state:
            // enabled, silhouette and closed.
            enabledBillboardPath = "Map/Billboards/billboard_city";
            disabledBillboardPath = "Map/Billboards/billboard_city_silhouette";
            outOfStockBillboardPath = "Map/Billboards/billboard_city_closed";
        }

        public override void LoadContent()
        {
            // Load assets based on saved state
            RefreshAssetsByState();
            base.LoadContent();
        }

        public override bool PreActivateProcessing()
        {
            return base.PreActivateProcessing();
        }

        protected override bool FirstFullySolvedMapProcessing()
        {
            // The flag is read from the map's saved state data, so it survives across sessions
            // once DataManagement.Save has run.
            NameValuePairData States = BillboardMap.SDBillboardMap.States;

            // Guards the one-time sequence; once the flag is set, later full solves skip straight
            // to returning true.
            if (States.GetValueAsBool("cotVideoPlayed") == false)
            {
                BillboardMap.LightUpSchematics();

                OnStoryRequestedEvent(this, new StoryRequestedEventHandler(LevelDescription.GetInstance().closingStory));

                // SetValue's result is stored back into States; later reads of the flag see the
                // value through this assignment.
                BillboardMap.SDBillboardMap.States = BillboardMap.SDBillboardMap.States.SetValue("cotVideoPlayed", true);

                DataManagement.Save(false);
            }

            return true;
        }

        public override bool PostVideoProcessing()
        {
            // Undoes the LightUpSchematics call made when the story was requested, and sets the
            // flag again whatever its earlier value.
            BillboardMap.DimSchematics();
            BillboardMap.SDBillboardMap.States = BillboardMap.SDBillboardMap.States.SetValue("cotVideoPlayed", true);

            // Award achievement
            if (GlobalSettings.gameHostType == GameHostTypeEnum.Steam)
            {
                // Only SinglePlayer maps to the SP achievement; every other campaign type gets the
                // MP one.
                if (GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayer)
                    AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.CompletedAreaSixSP);
                else
                    AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.CompletedAreaSixMP);
            }

            DataManagement.Save();
            return true;
        }

        public override bool PostGameProcessing()
        {
            return base.PostGameProcessing();
        }

        public override void Reset()
        {
            // Clearing the flag before the base reset lets the next full solve replay the
            // lighting, story and save.
            BillboardMap.SDBillboardMap.States = BillboardMap.SDBillboardMap.States.SetValue("cotVideoPlayed", false);
            base.Reset();
        }

        public override void RunTest()
        {
            // Runs the first-solve sequence directly with no flag check or save, then dims at once
            // instead of waiting for the video to finish.
            SolveAll();
            BillboardMap.LightUpSchematics();

            OnStoryRequestedEvent(this, new StoryRequestedEventHandler(LevelDescription.GetInstance().closingStory));

            BillboardMap.SDBillboardMap.States = BillboardMap.SDBillboardMap.States.SetValue("cotVideoPlayed", true);
            BillboardMap.DimSchematics();

            base.RunTest();
        }
    }

    /// <summary>
    /// Draws three medal icons, their counts and a total score. The two layouts differ in position,
    /// in whether text labels show, and in where the values come from.
    /// </summary>
    class MedalScoreComponent
    {
        public enum MedalScoreLayoutEnum
        {
            BillboardMap,
            SaveSlot
        }


        // Private members
        private readonly Vector2 medalOrigin = new Vector2(12.5f, 12.5f);

        /// <summary>
        /// Fixed billboard-map coordinates. Medal icons sit 77 px apart (703, 780, 857), and each
        /// count sits 24 px to the right of its icon.
        /// </summary>
        private readonly Vector2 medalLabelPosition = new Vector2(643, 49);
        private readonly Color txColor = new Color(190, 216, 213);

        private readonly Color totalScoreColor = new Color(45, 77, 100);
        private readonly Vector2 totalScoreLabelPosition = new Vector2(1020, 49);

        /// <summary>
        /// These fields are not readonly because the SaveSlot layout rewrites them in the
        /// constructor.
        /// </summary>
        private Vector2 medalGoldPosition = new Vector2(703, 49);
        private Vector2 medalSilverPosition = new Vector2(780, 49);
        private Vector2 medalBronzePosition = new Vector2(857, 49);

        private Vector2 medalGoldCountPosition = new Vector2(727, 49);
        private Vector2 medalSilverCountPosition = new Vector2(804, 49);
        private Vector2 medalBronzeCountPosition = new Vector2(881, 49);

        private Vector2 totalScorePosition = new Vector2(1090, 49);

        private Vector2 totalScoreOrigin = Vector2.Zero;
        private Vector2 totalScoreLabelOrigin = Vector2.Zero;

        private Vector2 totalGoldOrigin = Vector2.Zero;
        private Vector2 totalSilverOrigin = Vector2.Zero;
        private Vector2 totalBronzeOrigin = Vector2.Zero;

        /// <summary>
        /// Despite its name, this holds half the measured size of "Medals:" and serves as that
        /// label's draw origin, so the label is centred on its position.
        /// </summary>
        private Vector2 medalSize = Vector2.Zero;

        private int goldMedalCount;
        private int silverMedalCount;
        private int bronzeMedalCount;
        /// <summary>
        /// Declared as float, but Update assigns an int-truncated energy total, so in the
        /// BillboardMap layout it never carries a fraction.
        /// </summary>
        private float totalScore;

        private string totalScoreValue = string.Empty;

        private ScreenManager screenManager;
        private MedalScoreLayoutEnum componentLayout;

        private const string medalsLabel = "Medals:";
        private const string totalScoreLabel = "Total Score:  ";
        private const float medalScale = 1.0f;
        private const float textScale = 0.55f;
        private const float textRotation = 0f;

        private bool showDescriptiveText = true;
        private bool useGameDataValues = true;

        /// <summary>
        /// Uses the BillboardMap layout with zero values. That layout reads game data, so the first
        /// Update replaces the zeros.
        /// </summary>
        public MedalScoreComponent()
            : this(MedalScoreLayoutEnum.BillboardMap, Vector2.Zero, 0, 0, 0, 0)
        {
        }


        public MedalScoreComponent(MedalScoreLayoutEnum componentLayout, Vector2 componentTL, int goldMedalCount, int silverMedalCount, int bronzeMedalCount, 
                                    float totalScore)
        {
            // Medal textures are loaded here rather than in LoadContent, which is empty. The
            // constructor also needs ScreenManager's LoadContent to have run, because menuFont30
            // is only assigned there.
            SharedTextureContent.LoadMedalTextures();

            screenManager = ScreenManager.GetInstance();

            this.componentLayout = componentLayout;

            switch(componentLayout)
            {
                case MedalScoreLayoutEnum.BillboardMap:
                    showDescriptiveText = true;
                    useGameDataValues = true;
                    break;
                // For example, componentTL (100, 200) gives icons at x = 113, 163, 213 and counts
                // at 137, 187, 237, all at y = 200, with the score at (108, 230).
                case MedalScoreLayoutEnum.SaveSlot:
                    showDescriptiveText = false;
                    useGameDataValues = false;

                    // Adjust medal coords for component
                    medalGoldPosition.X = componentTL.X + 13;
                    medalGoldPosition.Y = componentTL.Y;

                    medalSilverPosition.X = medalGoldPosition.X + 50;
                    medalBronzePosition.X = medalSilverPosition.X + 50;

                    medalGoldCountPosition.X = medalGoldPosition.X + 24;
                    medalSilverCountPosition.X = medalSilverPosition.X + 24;
                    medalBronzeCountPosition.X = medalBronzePosition.X + 24;

                    // Chained assignment: every icon and count row takes the gold icon's Y, which
                    // is componentTL.Y.
                    medalSilverPosition.Y = medalBronzePosition.Y = medalGoldCountPosition.Y = medalSilverCountPosition.Y =
                        medalBronzeCountPosition.Y = medalGoldPosition.Y;

                    totalScorePosition.X = componentTL.X + 8;
                    totalScorePosition.Y = componentTL.Y + 30;
                    // A zero X origin left-aligns the score at its position instead of centring
                    // it.
                    totalScoreOrigin.X = 0; // no offset for score position
                    break;
            }

            // Initial values
            this.goldMedalCount = goldMedalCount;
            this.silverMedalCount = silverMedalCount;
            this.bronzeMedalCount = bronzeMedalCount;
            this.totalScore = totalScore;
            // Fixing en-US culture keeps a comma as the group separator on any machine. For
            // example, 12345.6 becomes "12,346" and 0 becomes "0".
            totalScoreValue = totalScore.ToString("#,##0", System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));

            // Centering calcs
            medalSize = screenManager.menuFont30.MeasureString(medalsLabel) * 0.5f;
            // Half the measured string is used as the origin, which centres each count on its
            // position. The origin is measured in unscaled font units, matching how SpriteBatch
            // applies origin before the 0.55 scale.
            totalGoldOrigin = screenManager.menuFont30.MeasureString(buildString(goldMedalCount)) * 0.5f;
            totalSilverOrigin = screenManager.menuFont30.MeasureString(buildString(silverMedalCount)) * 0.5f;
            totalBronzeOrigin = screenManager.menuFont30.MeasureString(buildString(bronzeMedalCount)) * 0.5f;
            totalScoreLabelOrigin = screenManager.menuFont30.MeasureString(totalScoreLabel) * 0.5f;
        }

        /// <summary>
        /// Pads only values below 10, so 7 becomes "07", 42 stays "42" and 123 stays "123".
        /// </summary>
        private string buildString(int medalCount)
        {
            // Two digits
            if (medalCount < 10)
            {
                string tmp = "0" + medalCount.ToString();

                return tmp;
            }
            else
                return medalCount.ToString();
        }

        public void LoadContent(ContentManager content)
        {
        }

        public void Update()
        {
            if (useGameDataValues)
            {
                // The campaign totals are recalculated first, so the static totals read on the
                // next lines are current for this frame.
                DataManagement.CurrentGameData.UpdateCampaignCalculations(GlobalSettings.currentCampaignType);

                bronzeMedalCount = DataManagement.CurrentGameData.StoryDataDict[GlobalSettings.currentCampaignType].Billboards.totalBronzeMedalsStatic;
                silverMedalCount = DataManagement.CurrentGameData.StoryDataDict[GlobalSettings.currentCampaignType].Billboards.totalSilverMedalsStatic;
                goldMedalCount = DataManagement.CurrentGameData.StoryDataDict[GlobalSettings.currentCampaignType].Billboards.totalGoldMedalsStatic;
                // The int cast drops any fraction of the energy total before formatting.
                totalScore = (int)DataManagement.CurrentGameData.StoryDataDict[GlobalSettings.currentCampaignType].Billboards.totalEnergyAmountStatic;

                // Format for thousands
                totalScoreValue = totalScore.ToString("#,##0", System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));

                // The origin is re-measured each update because the formatted score's width
                // changes as the value grows.
                totalScoreOrigin = screenManager.menuFont30.MeasureString(totalScoreValue) * 0.5f;

                switch(componentLayout)
                {
                    case MedalScoreLayoutEnum.SaveSlot:
                        totalScoreOrigin.X = 0;
                        break;
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // The "Medals:" and "Total Score:" labels appear only in the BillboardMap layout.
            // Icons, counts and the score value always draw.
            if (showDescriptiveText)
            {
                spriteBatch.DrawString(screenManager.menuFont30, medalsLabel, medalLabelPosition, txColor, textRotation, medalSize, textScale, SpriteEffects.None, 0.0f);
            }

            spriteBatch.Draw(SharedTextureContent.medalGold_sm, medalGoldPosition, null, Color.White, 0.0f, medalOrigin, medalScale, SpriteEffects.None, 0.0f);
            spriteBatch.Draw(SharedTextureContent.medalSilver_sm, medalSilverPosition, null, Color.White, 0.0f, medalOrigin, medalScale, SpriteEffects.None, 0.0f);
            spriteBatch.Draw(SharedTextureContent.medalBronze_sm, medalBronzePosition, null, Color.White, 0.0f, medalOrigin, medalScale, SpriteEffects.None, 0.0f);

            spriteBatch.DrawString(screenManager.menuFont30, buildString(goldMedalCount), medalGoldCountPosition, txColor, textRotation, totalGoldOrigin, textScale, SpriteEffects.None, 0.0f);
            spriteBatch.DrawString(screenManager.menuFont30, buildString(silverMedalCount), medalSilverCountPosition, txColor, textRotation, totalSilverOrigin, textScale, SpriteEffects.None, 0.0f);
            spriteBatch.DrawString(screenManager.menuFont30, buildString(bronzeMedalCount), medalBronzeCountPosition, txColor, textRotation, totalBronzeOrigin, textScale, SpriteEffects.None, 0.0f);

            if (showDescriptiveText)
            {
                spriteBatch.DrawString(screenManager.menuFont30, totalScoreLabel, totalScoreLabelPosition, totalScoreColor, textRotation, totalScoreLabelOrigin, textScale, SpriteEffects.None, 0.0f);
            }

            // totalScoreOrigin stays zero until Update measures the value. After that, the
            // billboard score is centred on (1090, 49).
            spriteBatch.DrawString(screenManager.menuFont30, totalScoreValue, totalScorePosition, totalScoreColor, textRotation, totalScoreOrigin, textScale, SpriteEffects.None, 0.0f);
        }
    }
}
