/*
 * Billboard for the teleporter area, with a scan-line transition video and its own arrow artwork.
 * The first time its map is fully solved, it lights the schematics and requests the infection
 * video. When the video ends, PostVideoProcessing dims the schematics, leaves the map, starts the
 * arrow flicker, records the "teleporterVideoPlayed" flag, awards an achievement on Steam hosts
 * and saves. Reset clears that flag so the video can play again.
 */
using System;
using CircuitGame.CGInterfaces;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;
using CircuitGame.Transitions;
using Microsoft.Xna.Framework;
using CircuitGame.GameStateData;

namespace CircuitGame.GameScreens.BillboardScreens
{
    public class TeleporterBillboard : Billboard
    {
        public override BillboardTransitionTypeEnum BillboardTransitionType
        {
            get
            {
                return BillboardTransitionTypeEnum.VideoFirstScanLineOther;
            }
        }

        public override string TransitionVideoBaseAssetName
        {
            get { return "video/transitions/Teleporter Sequence"; }
        }

        public override string TransitionVideoStencilAssetName
        {
            get { return "video/transitions/Alpha PDA"; }
        }

        /// <summary>
        /// Passes 666 and 553 to the base, the same pair that places the arrow flicker after the
        /// video.
        /// </summary>
        public TeleporterBillboard(float StartingX, float StartingY, Area ThisArea, ref ScreenManager screenManager)
            : base(StartingX, StartingY, ThisArea, 666, 553, ref screenManager)
        {
            // The map is created and its launch event wired here, so the map exists before
            // LoadContent needs it.
            BillboardMap = new TeleporterBillboardMap(this.screenManager, base.area);
            ((TeleporterBillboardMap)BillboardMap).GameLaunchedEvent += new EventHandler<LevelLoadEventHandler>(BillboardMap_GameLaunchedEvent);
            // For example, the disabled path comes out as
            // "Map/Billboards/billboard_teleporter_silouhette".
            enabledBillboardPath = "Map/Billboards/" + "billboard" + "_" + "teleporter";
            disabledBillboardPath = "Map/Billboards/" + "billboard" + "_" + "teleporter" + "_" + "silouhette";
            outOfStockBillboardPath = "Map/Billboards/" + "billboard" + "_" + "teleporter" + "_" + "out_of_stock"; ;
        }

        public override void LoadContent()
        {
            // Picks state-dependent assets before the arrow textures load and before the base
            // LoadContent runs.
            RefreshAssetsByState();

            arrow_right_off = BackgroundAssetLoader.GetTexture("Map/Billboards/billboard_teleporter_arrows_off");
            arrow_right_on = BackgroundAssetLoader.GetTexture("Map/Billboards/billboard_teleporter_arrows_on");

            base.LoadContent();
        }

        public override bool Activated()
        {
            return base.Activated();
        }

        protected override bool FirstFullySolvedMapProcessing()
        {
            // The persisted flag keeps the video from playing again on later full solves; true is
            // returned in either case.
            if (!BillboardMap.SDBillboardMap.States.GetValueAsBool("teleporterVideoPlayed"))
            {
                BillboardMap.LightUpSchematics();
                // The video ends up in PostVideoProcessing, which sets the flag that suppresses
                // this branch next time.
                OnVideoRequestedEvent(this, new VideoRequestedEventHandler("video/Infection_teleporter", string.Empty, 2, true));
            }
            return true;
        }        

        public override bool PostVideoProcessing()
        {
            BillboardMap.DimSchematics();
            OnMapExitedOnComplete(this, null);

            // The flicker uses the arrow textures loaded in LoadContent, so that method must have
            // run first.
            arrowFlickerOnTransition = 
                new FlickerTransition(screenManager.SpriteBatch, new Vector2(666, 553),
                arrow_right_off, arrow_right_on, 0.25f, 0f, float.MaxValue, 0.25, 0.25, 5);
            arrowFlickerOnTransition.Start(3f);

            // SetValue returns the updated States, which must be assigned back or the change is
            // lost.
            BillboardMap.SDBillboardMap.States = 
                BillboardMap.SDBillboardMap.States.SetValue("teleporterVideoPlayed", true);

            if (GlobalSettings.gameHostType == GameHostTypeEnum.Steam)
            {
                // Single-player campaigns get the SP achievement; any other campaign type gets the
                // MP one.
                if (GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayerCampaign)
                {
                    AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.CompletedAreaTwoSP);
                }
                else
                {                    
                    AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.CompletedAreaTwoMP);
                }
            }
            // Save runs after the flag is set, so the saved data records that the video has
            // played.
            DataManagement.Save();
            return true;
        }

        public override void Reset()
        {                                    
            // Clearing the flag lets FirstFullySolvedMapProcessing request the video again after a
            // reset.
            BillboardMap.SDBillboardMap.States =
                BillboardMap.SDBillboardMap.States.SetValue("teleporterVideoPlayed", false);

            base.Reset();
        }

        /// <summary>
        /// Solves everything and plays the video without checking or setting the flag, so the test
        /// can repeat.
        /// </summary>
        public override void RunTest()
        {
            SolveAll();
            BillboardMap.LightUpSchematics();
            OnVideoRequestedEvent(this, new VideoRequestedEventHandler("video/Infection_teleporter", string.Empty, 2, true));
        }
    }
}
