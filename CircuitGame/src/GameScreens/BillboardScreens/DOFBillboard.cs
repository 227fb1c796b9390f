/*
 * Runs the first area's world-map billboard. It records whether level 1 or 79 was launched, and
 * after such a game it shows a downward arrow hint once the lead player's node is solved. The
 * first time the map is fully solved it lights the schematics and requests a video;
 * PostVideoProcessing then dims them, exits the map, starts the right-arrow flicker, stores
 * "dofVideoPlayed" and may award an achievement. When the flicker ends, PostArrowFlicker can show
 * a sideways area hint once. Update animates whichever hint belongs to the current IsActive state,
 * and HandlePlayerInput takes the matching direction to fade it out.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using CircuitGame.Transitions;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;
using CircuitGame.GameStateData;

namespace CircuitGame.GameScreens.BillboardScreens
{
    /// <summary>
    /// Its one-shot flags are read from and written back to BillboardMap.SDBillboardMap.States, and
    /// Reset clears them.
    /// </summary>
    public class DOFBillboard : Billboard
    {
        #region Fields

        /// <summary>
        /// The level hint moves vertically and the area hint moves horizontally, each between a
        /// start and an end point set in LoadContent; the Current value is the one drawn.
        /// </summary>
        private Vector2 arrowLevelHintStartingPosition = Vector2.Zero;
        private Vector2 arrowLevelHintEndingPosition = Vector2.Zero;
        private Vector2 arrowLevelHintCurrentPosition = Vector2.Zero;
        private Vector2 arrowAreaHintStartingPosition = Vector2.Zero;
        private Vector2 arrowAreaHintEndingPosition = Vector2.Zero;
        private Vector2 arrowAreaHintCurrentPosition = Vector2.Zero;

        /// <summary>
        /// Speed multiplier shared by both hints. It grows 1% per update on the outward leg,
        /// shrinks 1% per update on the return leg, and goes back to 1 at either end.
        /// </summary>
        private float arrowHintMoveFactor = 1.0f;
        
        /// <summary>
        /// Seconds to pause at the far end before the return leg; it is set back to 0.01 after each
        /// pause.
        /// </summary>
        private double arrowHintBottomHold = 0.01f;

        /// <summary>
        /// True while the hint is on its return leg toward the start point: up for the level hint,
        /// left for the area hint.
        /// </summary>
        private bool moveArrowHintUp = false;
        private bool moveArrowHintLeft = false;

        private float arrowHintAlpha = 1.0f;

        /// <summary>
        /// Set by BillboardMap_GameLaunchedEvent and read by PostGameProcessing to decide whether
        /// the level hint may appear.
        /// </summary>
        private bool level1Started = false;

        private bool isShowingLevelArrowHint = false;
        private bool isShowingAreaArrowHint = false;
        /// <summary>
        /// The hold and fade flags are shared by both hints, so only one hint animates correctly at
        /// a time.
        /// </summary>
        private bool isHoldingArrowHint = false;
        private bool isFadingArrowHint = false;
        /// <summary>
        /// Applied only when drawing the area hint.
        /// </summary>
        private float arrowHintRotation = 0f;
        
        private Texture2D arrowHintTexture;

        #endregion 

        #region Properties

        /// <summary>
        /// Tells the base billboard which transition style to use; the two asset properties below
        /// name the videos for that transition.
        /// </summary>
        public override BillboardTransitionTypeEnum BillboardTransitionType
        {
            get
            {
                return BillboardTransitionTypeEnum.VideoFirstScanLineOther;
            }
        }

        public override string TransitionVideoBaseAssetName
        {
            get
            {
                return @"video/transitions/POT Sequence";
            }
        }

        public override string TransitionVideoStencilAssetName
        {
            get
            {
                return @"video/transitions/Alpha PDA";
            }
        }

        #endregion 

        #region Initialization

        /// <summary>
        /// Passes area one and the point (807, 39) to the base, the same point later given to the
        /// arrow flicker. Subscribing to GameLaunchedEvent lets level1Started be updated before
        /// each level starts.
        /// </summary>
        public DOFBillboard(float StartingX, float StartingY, ref ScreenManager screenManager)
            : base (StartingX,StartingY,Area.AreaOne,807f,39f,ref screenManager)
        {
            BillboardMap = new DOFBillboardMap(this.screenManager,this.area);
            BillboardMap.GameLaunchedEvent += new EventHandler<LevelLoadEventHandler>(BillboardMap_GameLaunchedEvent);

            // set the billboard look
            enabledBillboardPath = @"Map/Billboards/billboard_pet_nobk";
            outOfStockBillboardPath = @"Map/Billboards/billboard_pet_out_of_stock_nobk";
        }

        /// <summary>
        /// The arrow textures have to be loaded before PostVideoProcessing or RunTest builds a
        /// FlickerTransition from them.
        /// </summary>
        public override void LoadContent()
        {
            RefreshAssetsByState();
            arrow_right_off = BackgroundAssetLoader.GetTexture(@"Map/Billboards/billboard_arrow_off");
            arrow_right_on = BackgroundAssetLoader.GetTexture(@"Map/Billboards/billboard_arrow_on");
            arrowHintTexture = BackgroundAssetLoader.GetTexture(@"Map/Schematics/Schematic_arrow");

            // The level hint starts at (342, 169) and ends 60 px lower, at (342, 229).
            arrowLevelHintStartingPosition.X = 342f;
            arrowLevelHintStartingPosition.Y = 169f;
            arrowLevelHintEndingPosition = arrowLevelHintStartingPosition;
            arrowLevelHintEndingPosition.Y += 60f;
            arrowLevelHintCurrentPosition = arrowLevelHintStartingPosition;

            // A quarter turn counterclockwise, about the texture's top-left corner, because
            // Vector2.Zero is passed as the origin when drawing.
            arrowHintRotation = MathHelper.ToRadians(-90f);
            
            // The area hint starts at (1125, 400) and ends 60 px to the right, at (1185, 400).
            arrowAreaHintStartingPosition.X = 1125;
            arrowAreaHintStartingPosition.Y = 400f;
            arrowAreaHintEndingPosition = arrowAreaHintStartingPosition;
            arrowAreaHintEndingPosition.X += 60f;
            arrowAreaHintCurrentPosition = arrowAreaHintStartingPosition;
            
            // Runs after the hint positions are set, so the base loading works with the final
            // values.
            base.LoadContent();
        }

        #endregion 

        #region Handle Position Change

        public override void SlidePosition(Vector2 NetPositionChange)
        {
            base.SlidePosition(NetPositionChange);
        }

        #endregion 

        #region Handle Activation

        public override bool Activated()
        {
            try
            {
                return base.Activated();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool Deactivate()
        {
            return base.Deactivate();
        }

        #endregion
        
        #region Handle Input

        /// <summary>
        /// Each hint captures input until it starts fading. For the level hint, only a Down press
        /// is checked: it starts the fade and returns false, and any other input returns true
        /// without reaching the base.
        /// </summary>
        public override bool HandlePlayerInput(InputState input, PlayerIndex playerIndex, MapCreature playerAvatar, LocalNetworkGamer gamer)
        {
            if (isShowingLevelArrowHint && !isFadingArrowHint)
            {
                if (input.PlayerInputDown(true, playerIndex))
                {
                    arrowHintAlpha = 1.0f;
                    isFadingArrowHint = true;
                    return false;
                }
                return true;
            }
            else if ((arrowFlickerOnTransition != null && arrowFlickerOnTransition.hasStarted) || (isShowingAreaArrowHint && !isFadingArrowHint))
            {
                if (input.PlayerInputRight(true, playerIndex))
                {
                    arrowHintAlpha = 1.0f;
                    isFadingArrowHint = true;
                    OverrideBillboardManagerInput = false;
                    return false;
                }
                return true;
            }
            else
            {
                // Input reaches the base billboard only when neither hint is waiting for its key.
                return base.HandlePlayerInput(input, playerIndex, playerAvatar, gamer);
            }
            
        }

        #endregion

        #region Handle Update and Draw

        /// <summary>
        /// Hints animate only when no arrow flicker exists. The level hint runs while the billboard
        /// is active and the area hint runs while it is not, so each hint's fade only progresses in
        /// its own state.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (IsActive)
            {
                if (arrowFlickerOnTransition == null)
                {
                    if (isShowingLevelArrowHint)
                    {
                        if (!isHoldingArrowHint)
                        {
                            if (!moveArrowHintUp)
                            {
                                // The outward step starts at 3 px and grows 1% per update (3,
                                // 3.03, 3.0603, ...). The 60 px gap is covered after about 19
                                // updates, and the position is not clamped, so it can pass the end
                                // point slightly.
                                arrowLevelHintCurrentPosition.Y += 3f * arrowHintMoveFactor;
                                if (arrowLevelHintCurrentPosition.Y >= arrowLevelHintEndingPosition.Y)
                                {
                                    arrowHintMoveFactor = 1f;
                                    isHoldingArrowHint = true;
                                }
                                else
                                {
                                    arrowHintMoveFactor *= 1.01f;
                                }
                            }
                            else
                            {
                                // The return step starts at 2 px and shrinks 1% per update, which
                                // takes about 36 updates to cover 60 px. It then snaps to the
                                // start point exactly.
                                arrowLevelHintCurrentPosition.Y -= 2f * arrowHintMoveFactor;
                                if (arrowLevelHintCurrentPosition.Y <= arrowLevelHintStartingPosition.Y)
                                {
                                    arrowLevelHintCurrentPosition = arrowLevelHintStartingPosition;
                                    arrowHintMoveFactor = 1f;
                                    moveArrowHintUp = false;
                                }
                                else
                                {
                                    arrowHintMoveFactor *= .99f;
                                }
                            }
                        }
                        else if (isHoldingArrowHint)
                        {
                            // At 60 updates per second one frame is about 0.0167 s, which already
                            // exceeds the 0.01 s hold, so the pause usually lasts a single update.
                            arrowHintBottomHold -= gameTime.ElapsedGameTime.TotalSeconds;
                            if (arrowHintBottomHold <= 0d)
                            {
                                arrowHintBottomHold = .01f;
                                isHoldingArrowHint = false;
                                moveArrowHintUp = true;
                            }
                        }

                        // The fade runs alongside the motion. Alpha is multiplied by 0.8 each
                        // update, so it drops from 1 to 0.001 or below in 31 updates; then the
                        // hint is hidden and alpha is reset for next time.
                        if (isFadingArrowHint)
                        {
                            arrowHintAlpha *= .8f;
                            if (arrowHintAlpha <= 0.001f)
                            {
                                arrowHintAlpha = 1f;
                                isFadingArrowHint = false;
                                isShowingLevelArrowHint = false;
                            }
                        }
                    }
                }
            }
            else
            {
                if (arrowFlickerOnTransition == null)
                {
                    if (isShowingAreaArrowHint)
                    {
                        if (!isHoldingArrowHint)
                        {
                            if (!moveArrowHintLeft)
                            {
                                // Same motion as the level hint, applied on the X axis: about 19
                                // updates out and about 36 back for the 60 px gap.
                                arrowAreaHintCurrentPosition.X += 3f * arrowHintMoveFactor;
                                if (arrowAreaHintCurrentPosition.X >= arrowAreaHintEndingPosition.X)
                                {
                                    arrowHintMoveFactor = 1f;
                                    isHoldingArrowHint = true;
                                }
                                else
                                {
                                    arrowHintMoveFactor *= 1.01f;
                                }
                            }
                            else
                            {
                                arrowAreaHintCurrentPosition.X -= 2f * arrowHintMoveFactor;
                                if (arrowAreaHintCurrentPosition.X <= arrowAreaHintStartingPosition.X)
                                {
                                    arrowAreaHintCurrentPosition = arrowAreaHintStartingPosition;
                                    arrowHintMoveFactor = 1f;
                                    moveArrowHintLeft = false;
                                }
                                else
                                {
                                    arrowHintMoveFactor *= .99f;
                                }
                            }
                        }
                        else if (isHoldingArrowHint)
                        {
                            arrowHintBottomHold -= gameTime.ElapsedGameTime.TotalSeconds;
                            if (arrowHintBottomHold <= 0d)
                            {
                                arrowHintBottomHold = .01f;
                                isHoldingArrowHint = false;
                                moveArrowHintLeft = true;
                            }
                        }

                        if (isFadingArrowHint)
                        {
                            arrowHintAlpha *= .8f;
                            if (arrowHintAlpha <= 0.001f)
                            {
                                arrowHintAlpha = 1f;
                                isFadingArrowHint = false;
                                isShowingAreaArrowHint = false;
                            }
                        }
                    }
                }
            }
            // Called on every update, whatever the hint state.
            base.Update(gameTime);
        }

        /// <summary>
        /// While active, the billboard map is drawn instead of the base billboard, and the level
        /// hint is drawn on top of it.
        /// </summary>
        public override void DrawInBatch(SpriteBatch spriteBatch, GameTime gameTime, float globalScale)
        {
            if (IsActive)
            {
                this.BillboardMap.DrawInBatch(spriteBatch, gameTime);
                if (isShowingLevelArrowHint)
                {
                    // White, carrying the current fade alpha, passed through PreMultiplyAlpha
                    // before drawing.
                    Color drawColor = new Color(1f, 1f, 1f, arrowHintAlpha);
                    drawColor = CommonGraphicRoutines.PreMultiplyAlpha(drawColor);
                    spriteBatch.Draw(arrowHintTexture, arrowLevelHintCurrentPosition, drawColor);
                }
            }
            else
            {
                base.DrawInBatch(spriteBatch, gameTime, globalScale);
            
                if (isShowingAreaArrowHint)
                {
                    Color drawColor = new Color(1f, 1f, 1f, arrowHintAlpha);
                    drawColor = CommonGraphicRoutines.PreMultiplyAlpha(drawColor);
                    // Uses the overload that takes a rotation, so the area hint can be drawn
                    // turned.
                    spriteBatch.Draw(arrowHintTexture, arrowAreaHintCurrentPosition, null, drawColor, arrowHintRotation, Vector2.Zero, 1f, SpriteEffects.None, 0);
                }
            }
        }

        #endregion 

        /// <summary>
        /// Runs after a game. The level hint is shown at most once, and only when level 1 or 79 was
        /// the one launched.
        /// </summary>
        public override bool PostGameProcessing()
        {
            if (this.level1Started)
            {
                // Checks the first entry in playerAvatars; with no avatars, ElementAt(0) throws.
                if (areaMapData.playerAvatars[areaMapData.playerAvatars.ElementAt(0).Key].currentMapNode.isSolved)
                {
                    if (!this.BillboardMap.SDBillboardMap.States.GetValueAsBool("arrowHintShown"))
                    {
                        this.isShowingLevelArrowHint = true;
                        // Setting the flag straight away means later solved games never show the
                        // hint again until Reset.
                        this.BillboardMap.SDBillboardMap.States = this.BillboardMap.SDBillboardMap.States.SetValue("arrowHintShown", true);
                    }
                }
            }
            return base.PostGameProcessing();
        }

        #region Result Handling

        /// <summary>
        /// The "dofVideoPlayed" flag checked here is only set in PostVideoProcessing, so the video
        /// request repeats on later calls until that method runs. The method always returns true.
        /// </summary>
        protected override bool FirstFullySolvedMapProcessing()
        {
            // DOF PLAYED VIDEO
            if (!this.BillboardMap.SDBillboardMap.States.GetValueAsBool("dofVideoPlayed"))
            {
                this.BillboardMap.LightUpSchematics();
                OnVideoRequestedEvent(this, new VideoRequestedEventHandler(@"video/Infection_Dog", String.Empty, 2, true));
                // This writes to the story data of the current campaign for this billboard's area,
                // not to BillboardMap.SDBillboardMap.
                DataManagement.CurrentGameData.StoryDataDict[GlobalSettings.currentCampaignType].Billboards[this.area].States = DataManagement.CurrentGameData.StoryDataDict[GlobalSettings.currentCampaignType].Billboards[this.area].States.SetValue("platterWelcomeShown", true);
                
                DataManagement.Save();
            }
            return true;
        }

        /// <summary>
        /// Runs after the video. Setting OverrideBillboardManagerInput to true is what lets
        /// PostArrowFlicker show the area hint; the Right press in HandlePlayerInput clears it
        /// again.
        /// </summary>
        public override bool PostVideoProcessing()
        {
            this.BillboardMap.DimSchematics();
            // create flicker on instance
            OnMapExitedOnComplete(this, null);
            this.arrowFlickerOnTransition = new FlickerTransition(screenManager.SpriteBatch, new Vector2(807f, 39f), arrow_right_off, arrow_right_on, .25, 0, Single.MaxValue, .25, .25, 5);
            this.arrowFlickerOnTransition.Start(3d);
            this.OverrideBillboardManagerInput = true;

            // save state
            this.BillboardMap.SDBillboardMap.States = this.BillboardMap.SDBillboardMap.States.SetValue("dofVideoPlayed", true);
            // Achievements are awarded only for the Steam host type, choosing the single-player or
            // multiplayer variant from the current campaign.
            switch (GlobalSettings.gameHostType)
            {
                case GameHostTypeEnum.Steam:
                    if (GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayerCampaign)
                    {
                        AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.CompletedAreaOneSP);
                    }
                    else
                    {
                        AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.CompletedAreaOneMP);
                    }
                    break;
                default:
                    break;
            }

            // Saves once, after the flag and any achievement have been recorded.
            DataManagement.Save();
            return true;
        }

        #endregion 

        /// <summary>
        /// Clears every one-shot flag this billboard uses, so the hints, the video and the arrow
        /// flicker can all happen again.
        /// </summary>
        public override void Reset()
        {
            this.BillboardMap.SDBillboardMap.States = this.BillboardMap.SDBillboardMap.States.SetValue("arrowHintShown", false);
            this.BillboardMap.SDBillboardMap.States = this.BillboardMap.SDBillboardMap.States.SetValue("dofVideoPlayed", false);
            this.BillboardMap.SDBillboardMap.States = this.BillboardMap.SDBillboardMap.States.SetValue("TURNON_DOF_ARROW", false);
            this.BillboardMap.SDBillboardMap.States = this.BillboardMap.SDBillboardMap.States.SetValue("areaArrowHintShown", false);
            this.BillboardMap.SDBillboardMap.States = this.BillboardMap.SDBillboardMap.States.SetValue("dofVideoPlayed", false);

            base.Reset();
        }

        /// <summary>
        /// Repeats the visual part of PostVideoProcessing. It does not store flags, save, award
        /// achievements or set OverrideBillboardManagerInput, so the area hint appears only if that
        /// override is already true.
        /// </summary>
        public override void RunTest()
        {
            this.BillboardMap.DimSchematics();
            // create flicker on instance
            OnMapExitedOnComplete(this, null);
            this.arrowFlickerOnTransition = new FlickerTransition(screenManager.SpriteBatch, new Vector2(807f, 39f), arrow_right_off, arrow_right_on, .25, 0, Single.MaxValue, .25, .25, 5);
            this.arrowFlickerOnTransition.Start(3d);
            base.RunTest();
        }

        #region Delegate Handling

        protected override void BillboardMap_GameLaunchedEvent(object sender, LevelLoadEventHandler e)
        {
            // Cleared on every launch, so launching any level other than 1 or 79 leaves the flag
            // false.
            level1Started = false;
            int currentMapNodeID = e.playerAvatar.currentMapNode.levelNumberToLoad;
            if (currentMapNodeID == 1 || currentMapNodeID == 79)
            {
                level1Started = true;
            }
            base.BillboardMap_GameLaunchedEvent(sender, e);
        }
        
        #endregion 
        #region Billboard Power Managment

        /// <summary>
        /// Clears "TURNON_DOF_ARROW" first. The "areaArrowHintShown" flag is set even when the
        /// override is false, so in that case the area hint is skipped for good until Reset.
        /// </summary>
        protected override void PostArrowFlicker()
        {
            this.BillboardMap.SDBillboardMap.States = this.BillboardMap.SDBillboardMap.States.SetValue("TURNON_DOF_ARROW", false);
            if (!this.BillboardMap.SDBillboardMap.States.GetValueAsBool("areaArrowHintShown"))
            {
                if (this.OverrideBillboardManagerInput)
                {
                    this.isShowingAreaArrowHint = true;
                }
                this.BillboardMap.SDBillboardMap.States = this.BillboardMap.SDBillboardMap.States.SetValue("areaArrowHintShown", true);
            }
            base.PostArrowFlicker();
        }

        #endregion 
    }
}
