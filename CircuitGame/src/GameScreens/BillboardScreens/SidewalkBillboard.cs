/*
 * Defines the sidewalk billboard on the map: it chooses a scanline transition and its video
 * assets, builds its own map, and reacts once every tile of that map is solved. The first full
 * solve lights the schematics and requests the infection video, unless the stored
 * "sidewalkVideoPlayed" flag is already set. After the video, the schematics dim, the map closes,
 * the arrow flickers, the flag is set and the game is saved. Reset clears the flag so the video
 * can play again.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using CircuitGame.Transitions;
using CircuitGame.GameScreens.BillboardScreens;
using CircuitGame.GameStateData;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;

namespace CircuitGame.GameScreens.BillboardScreens
{
    public class SidewalkBillboard : Billboard
    {

        /// <summary>
        /// Billboards can have extensions for tests and event handling. Each will have its own special operations, so each 
        /// is handled by a derived class of Billboard.
        /// 
        /// For this type of Billboard, a scanline transition is used for presenting it.
        /// </summary>
        public override BillboardTransitionTypeEnum BillboardTransitionType { get { return BillboardTransitionTypeEnum.ScanLine; } }

        public override string TransitionVideoBaseAssetName
        {
            get
            {
                return "video/transitions/Full Schematic Sequence";
            }
        }

        public override string TransitionVideoStencilAssetName { get { return "video/transitions/Alpha PDA"; } }

        /// <summary>
        /// This constructor will create a billboard map instance, and handle the event for when the game is launched from the map.
        /// </summary>
        /// <param name="StartingX">The X coordinate of the billboard</param>
        /// <param name="StartingY">The Y coordinate of the billboard.</param>
        public SidewalkBillboard(float StartingX, float StartingY, Area ThisArea, ref ScreenManager screenManager) : base(StartingX, StartingY, ThisArea, 1004F, 71F, ref screenManager)
        {
            // The map is created before the handler is attached, so launches from it reach
            // BillboardMap_GameLaunchedEvent.
            BillboardMap = new SidewalkBillboardMap(this.screenManager, area);
            BillboardMap.GameLaunchedEvent += new EventHandler<LevelLoadEventHandler>(BillboardMap_GameLaunchedEvent);

            enabledBillboardPath = @"Map/Billboards/billboard_sidewalk";
            disabledBillboardPath = @"Map/Billboards/billboard_sidewalk_silouhette";
            outOfStockBillboardPath = @"Map/Billboards/billboard_sidewalk_out_of_stock";
        }

        public override void LoadContent()
        {
            // RefreshAssetsByState runs first and can use the enabled, disabled and out-of-stock
            // paths the constructor set.
            RefreshAssetsByState();

            // This off/on pair is what the flicker transition in PostVideoProcessing alternates
            // between.
            arrow_right_off = BackgroundAssetLoader.GetTexture(@"Map/Billboards/billboard_arrows_sidewalk_off");
            arrow_right_on = BackgroundAssetLoader.GetTexture(@"Map/Billboards/billboard_arrows_sidewalk_on");

            base.LoadContent();
        }

        public override bool Activated()
        {
            return base.Activated();
        }

      

        // Run these additions when all specific sidewalk tiles are added
        protected override bool FirstFullySolvedMapProcessing()
        {
            // The flag keeps the video to one showing per saved state; the method returns true
            // whether or not the video is requested.
            if (!BillboardMap.SDBillboardMap.States.GetValueAsBool("sidewalkVideoPlayed"))
            {
                this.BillboardMap.LightUpSchematics();

                this.OnVideoRequestedEvent(this, new VideoRequestedEventHandler(@"video/Infection_sidewalk", "", 2, true));
            }

            return true;
        }

        public override bool PostVideoProcessing()
        {
            this.BillboardMap.DimSchematics();
            // Null is passed as the event argument when leaving the map.
            this.OnMapExitedOnComplete(this, null);

            // The flicker is drawn at (1004, 71), the same pair the constructor passes to the base
            // class.
            arrowFlickerOnTransition = new FlickerTransition(screenManager.SpriteBatch,
                new Vector2(1004, 71),
                arrow_right_off,
                arrow_right_on,
                .25, 0, float.MaxValue, .25, .25, 5);
            arrowFlickerOnTransition.Start(3);

            // The flag is set here, after the video, and before DataManagement.Save below, so the
            // save records it.
            this.BillboardMap.SDBillboardMap.States = BillboardMap.SDBillboardMap.States.SetValue("sidewalkVideoPlayed", true);

            // Achievements are awarded only on the Steam host; any campaign type other than single
            // player gets the multiplayer achievement.
            if (GlobalSettings.gameHostType == GameHostTypeEnum.Steam)
            {
                if (GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayerCampaign)
                    AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.CompletedAreaThreeSP);
                else
                    AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.CompletedAreaThreeMP);
            }

            DataManagement.Save();

            return true;
        }

        public override void Reset()
        {
            // Clearing the flag lets FirstFullySolvedMapProcessing request the video again after a
            // reset.
            this.BillboardMap.SDBillboardMap.States = BillboardMap.SDBillboardMap.States.SetValue("sidewalkVideoPlayed", false);
            base.Reset();
        }

        public override void RunTest()
        {
            // Unlike FirstFullySolvedMapProcessing, this skips the flag check, so the video is
            // requested on every run.
            SolveAll();
            this.BillboardMap.LightUpSchematics();
            this.OnVideoRequestedEvent(this, new VideoRequestedEventHandler(@"video/Infection_sidewalk", "", 2, true));
        }
    }
}
