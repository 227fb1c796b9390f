/*
 * Drives the holo-suit billboard: the constructor wires up its map, the launch event and three
 * state-specific artwork paths, and LoadContent refreshes artwork by state before loading the
 * arrow textures. On the first full solve, the infection video is requested only if the saved
 * holoVideoPlayed flag is unset. After the video, PostVideoProcessing dims the schematics, exits
 * the map, starts the arrow flicker, records the flag, awards an achievement on Steam and saves.
 * Reset clears the flag so the video can play again.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;
using CircuitGame.Transitions;
using CircuitGame.GameStateData;

namespace CircuitGame.GameScreens.BillboardScreens
{
    public class HoloSuitBillboard : Billboard
    {
        public override BillboardTransitionTypeEnum BillboardTransitionType => BillboardTransitionTypeEnum.ScanLine;

        /// <summary>
        /// The 95,289 passed to the base is the same spot where the arrow flicker is drawn after
        /// the video.
        /// </summary>
        public HoloSuitBillboard(float StartingX, float StartingY, Area ThisArea, ref ScreenManager screenManager)
            : base(StartingX, StartingY, ThisArea, 95, 289, ref screenManager)
        {
            BillboardMap = new HoloSuitBillboardMap(this.screenManager, area);
            BillboardMap.GameLaunchedEvent += BillboardMap_GameLaunchedEvent;

            enabledBillboardPath = "Map/Billboards/billboard_holo_suit_normal";
            disabledBillboardPath = "Map/Billboards/billboard_halo_suit_silouhette";
            outOfStockBillboardPath = "Map/Billboards/billboard_halo_suit_hk_out_stock";
        }

        public override void LoadContent()
        {
            RefreshAssetsByState();

            arrow_right_off = BackgroundAssetLoader.GetTexture("Map/Billboards/holosuit_arrow_off");
            arrow_right_on = BackgroundAssetLoader.GetTexture("Map/Billboards/holosuit_arrow_on");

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
            // The flag is only set in PostVideoProcessing, so each first-solve pass before then
            // requests the video again; the method returns true either way.
            if (!BillboardMap.SDBillboardMap.States.GetValueAsBool("holoVideoPlayed"))
            {
                BillboardMap.LightUpSchematics();

                OnVideoRequestedEvent(this, new VideoRequestedEventHandler("video/Infection_holo-suit", String.Empty, 2, true));
                DataManagement.Save();
            }

            return true;
        }

        public override bool PostVideoProcessing()
        {
            BillboardMap.DimSchematics();

            OnMapExitedOnComplete(this, null);

            arrowFlickerOnTransition = new FlickerTransition(screenManager.SpriteBatch, new Vector2(95, 289),
                arrow_right_off, arrow_right_on, 0.25, 0, float.MaxValue, 0.25, 0.25, 5);
            arrowFlickerOnTransition.Start(3);


            // SetValue's result is assigned back to States, so the flag is stored only through
            // this reassignment, before the save below.
            BillboardMap.SDBillboardMap.States = BillboardMap.SDBillboardMap.States.SetValue("holoVideoPlayed", true);

            // Only Steam hosts get the achievement, and which one depends on whether the campaign
            // is single-player or multiplayer.
            if (GlobalSettings.gameHostType == GameHostTypeEnum.Steam)
            {
                if (GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayer)
                {
                    AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.CompletedAreaFourSP);
                }
                else
                {
                    AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.CompletedAreaFourMP);
                }
            }

            DataManagement.Save();

            return true;
        }

        public override void Reset()
        {
            BillboardMap.SDBillboardMap.States = BillboardMap.SDBillboardMap.States.SetValue("holoVideoPlayed", false);
            base.Reset();
        }

        /// <summary>
        /// Solves everything and requests the video directly, without checking or setting the
        /// holoVideoPlayed flag.
        /// </summary>
        public override void RunTest()
        {
            SolveAll();
            BillboardMap.LightUpSchematics();

            OnVideoRequestedEvent(this, new VideoRequestedEventHandler("video/Infection_holo-suit", String.Empty, 2, true));

            base.RunTest();
        }
    }
}
