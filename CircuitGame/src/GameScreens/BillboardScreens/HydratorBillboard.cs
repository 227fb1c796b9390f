/*
 * Sets up one area-map billboard: a fixed scan-line transition and its video assets, textures for
 * enabled, disabled and out-of-stock states, arrow textures, and what happens when its map is
 * first fully solved. Solving lights the schematics and requests an infection video once, guarded
 * by the hydratorVideoPlayed state. After the video, PostVideoProcessing dims the schematics,
 * exits the map, starts the arrow flicker, records the flag, awards a Steam achievement and saves.
 * Reset clears the flag so the sequence can run again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CircuitGame.Transitions;
using CircuitGame.GameStateData;
using CircuitGame.HelperRoutines;

namespace CircuitGame.GameScreens.BillboardScreens
{
    public class HydratorBillboard : Billboard
    {
        public override BillboardTransitionTypeEnum BillboardTransitionType
        {
            get
            {
                return BillboardTransitionTypeEnum.ScanLine;
            }
        }

        public override string TransitionVideoBaseAssetName
        {
            get
            {
                return "video/transitions/Full Schematic Sequence";
            }
        }

        public override string TransitionVideoStencilAssetName
        {
            get
            {
                return "video/transitions/Alpha PDA";
            }
        }

        public HydratorBillboard(float StartingX, float StartingY, Area ThisArea, ref ScreenManager screenManager)
            : base(StartingX, StartingY, ThisArea, 0.0F, 0.0F, ref screenManager)
        {
            BillboardMap = new HydratorBillboardMap(this.screenManager, area);
            BillboardMap.GameLaunchedEvent += new System.EventHandler<LevelLoadEventHandler>(BillboardMap_GameLaunchedEvent);

            enabledBillboardPath = "Map/Billboards/billboard_hydrator";
            disabledBillboardPath = "Map/Billboards/billboard_hydrator_slouhette";
            outOfStockBillboardPath = "Map/Billboards/billboard_hydrator_outofstocl";
        }

        public override void LoadContent()
        {
            RefreshAssetsByState();

            // The arrow textures feed the FlickerTransition built in PostVideoProcessing, so
            // LoadContent has to run before that.
            arrow_right_off = CommonFileRoutines.BackgroundAssetLoader.GetTexture("Map/Billboards/billboard_hydrator_off_arrow");
            arrow_right_on = CommonFileRoutines.BackgroundAssetLoader.GetTexture("Map/Billboards/billboard_hydrator_on_arrow");

            base.LoadContent();
        }

        public override bool PreActivateProcessing()
        {
            return base.PreActivateProcessing();
        }

        public override bool Activated()
        {
            return base.Activated();
        }

        protected override bool FirstFullySolvedMapProcessing()
        {
            // The flag is only written true in PostVideoProcessing. If the video never finishes,
            // this branch runs again on the next full solve. The method returns true whether or
            // not a video was requested.
            if(!BillboardMap.SDBillboardMap.States.GetValueAsBool("hydratorVideoPlayed"))
            {
                this.BillboardMap.LightUpSchematics();
                OnVideoRequestedEvent(this, new VideoRequestedEventHandler("video/Infection_hydrator", string.Empty, 2.0d, true));
                DataManagement.Save();
            }

            return true;
        }

        public override bool PostVideoProcessing()
        {
            this.BillboardMap.DimSchematics();

            OnMapExitedOnComplete(this, null);

            // This is built anew on each call, replacing any earlier arrowFlickerOnTransition.
            arrowFlickerOnTransition = new FlickerTransition(screenManager.SpriteBatch, Vector2.Zero, arrow_right_off, arrow_right_on, 0.25d, 0.0d, float.MaxValue, 0.25d, 0.25d, 5);
            arrowFlickerOnTransition.Start(3.0d);

            BillboardMap.SDBillboardMap.States = BillboardMap.SDBillboardMap.States.SetValue("hydratorVideoPlayed", true);

            // Achievements are given only on Steam hosts, and any campaign type other than
            // SinglePlayer counts as the multiplayer award.
            if (GlobalSettings.gameHostType == GameHostTypeEnum.Steam)
            {
                if (GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayer)
                {
                    AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.CompletedAreaFiveSP);
                }
                else
                {
                    AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.CompletedAreaFiveMP);
                }
            }

            // Saving after both the flag and the achievement lets both persist.
            DataManagement.Save();

            return true;
        }

        public override void Reset()
        {
            // The flag is cleared before base.Reset, so the next first full solve plays the video
            // again.
            BillboardMap.SDBillboardMap.States = BillboardMap.SDBillboardMap.States.SetValue("hydratorVideoPlayed", false);
            base.Reset();
        }

        public override void RunTest()
        {
            // This test path requests the same video directly, skipping the hydratorVideoPlayed
            // check and the save.
            SolveAll();
            BillboardMap.LightUpSchematics();
            OnVideoRequestedEvent(this, new VideoRequestedEventHandler("video/Infection_hydrator", string.Empty, 2.0d, true));
            base.RunTest();
        }
    }
}
