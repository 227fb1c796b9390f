/*
 * Pushes locally saved campaign progress to the Steam host and provides the story screens and
 * overlays that show around levels. UpgradeStoryLoadScoresToSteam posts each campaign's total
 * score in Start, then queues one entry per best level score and uploads one entry per Update
 * call. UpgradeStoryLoadAchievementsToSteam does all its work in Start, awarding area-completion
 * and medal achievements. Both loaders skip their work unless the host is Steam and their upgrade
 * setting is on, and both report completion through OnItemDone. OverlaySplashScreen draws keyed
 * OverlayItemStory images over its background, and StorySequenceLevel pairs the story shown before
 * a level with the story shown after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using CircuitGame.GameStateData;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;

namespace CircuitGame
{
    /// <summary>
    /// Load-screen item that uploads saved scores to Steam leaderboards. Start sends the two
    /// campaign totals at once and fills leaderboardInfoList with per-level best scores. Each later
    /// Update sends at most one entry, so a long list is spread across frames. The item finishes
    /// when the index passes the end of the list.
    /// </summary>
    public class UpgradeStoryLoadScoresToSteam : LoadScreenItem
    {
        private StoredData.SaveSlotInfo[] slotInfo = null;
        int firstFilledSlot = -1;
        public UpgradeStoryLoadScoresToSteam()
            : base(null)
        {
            
        }

        /// <summary>
        /// Pairs a leaderboard name with the score to post to it. ToString returns only the name,
        /// so the score does not appear when an entry is printed.
        /// </summary>
        struct LeaderboardScoreInfo
        {
            public string name;
            public int score;
            public LeaderboardScoreInfo( string name, int score)
            {
                this.name = name; this.score = score;
            }
            public override string ToString()
            {
                return name;
            }
        }
        /// <summary>
        /// Index of the entry Update handles next. It stays at -1 until then because Update
        /// increments it before reading, so the first call reads entry 0.
        /// </summary>
        int currentLeaderboardInfoIndex = -1;

        /// <summary>
        /// Entries are built in Start in the order campaign, then area, then map node, and Update
        /// sends them in that same order.
        /// </summary>
        List<LeaderboardScoreInfo> leaderboardInfoList = new List<LeaderboardScoreInfo>();


        public override void Start()
        {
            // Both conditions must hold. Otherwise the else branch ends the item at once, and
            // base.Start is never called.
            if ((GlobalSettings.gameHostType == GameHostTypeEnum.Steam) && GlobalSettings.UpgradeSettings.UploadSavedScoresToSteamHost)
            {
                if (DataManagement.isInitalized)
                {
                    if (DataManagement.CurrentGameData.StoryDataDict != null)
                    {
                        if (DataManagement.CurrentGameData.StoryDataDict.ContainsKey(CampaignTypeEnum.SinglePlayerCampaign))
                        {
                            // Campaign calculations are refreshed before totalEnergyAmountStatic
                            // is read, so the total posted to the leaderboard is computed from the
                            // current story data.
                            DataManagement.CurrentGameData.UpdateCampaignCalculations(CampaignTypeEnum.SinglePlayerCampaign);
                            string name = @"(SP) Total Scores";
                            Billboards bb = DataManagement.CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards;
                            BRAVITROSteamWrapper.Steam.Leaderboards.UpdateScore(name, (int)bb.totalEnergyAmountStatic, false);
                        }
                        if (DataManagement.CurrentGameData.StoryDataDict.ContainsKey(CampaignTypeEnum.MultiPlayerCampaign))
                        {
                            DataManagement.CurrentGameData.UpdateCampaignCalculations(CampaignTypeEnum.MultiPlayerCampaign);
                            string name = @"(MP) Total Scores";
                            Billboards bb = DataManagement.CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards;
                            BRAVITROSteamWrapper.Steam.Leaderboards.UpdateScore(name, (int)bb.totalEnergyAmountStatic, false);
                        }
                    }

                    string modeString;

                    GameStateData.HostInterface.GetLeaderboardInfoList(0);

                    modeString = string.Empty;

                    if (DataManagement.CurrentGameData.StoryDataDict != null)
                    {
                        for (int j = 0; j < 2; ++j)
                        {
                            CampaignTypeEnum cte = (CampaignTypeEnum)j;
                            if (DataManagement.CurrentGameData.StoryDataDict.ContainsKey(cte))
                            {
                                if (DataManagement.CurrentGameData.StoryDataDict[cte].Billboards.MapDict != null)
                                {
                                    modeString = (int)cte == 0 ? "(SP)" : "(MP)";
                                    foreach (KeyValuePair<Area, CGInterfaces.IBillboardMap> areakvp in DataManagement.CurrentGameData.StoryDataDict[cte].Billboards.MapDict)
                                    {
                                        Area currentArea = areakvp.Key;
                                        CGInterfaces.IBillboardMap bbm = areakvp.Value;
                                        int[] tempLevels = null;

                                        // Picks the list of level ids that belong to this area in
                                        // this campaign. Any area not listed hits default, and its
                                        // continue moves the enclosing foreach on to the next
                                        // area, so nodes of unlisted areas are never queued.
                                        switch (currentArea)
                                        {
                                            case Area.AreaOne:
                                                if ((int)cte == 0)
                                                {
                                                    tempLevels = AreaMapData.AreaLevels.AreaOneLevels.SPlevels;
                                                }
                                                else
                                                {
                                                    tempLevels = AreaMapData.AreaLevels.AreaOneLevels.MPlevels;
                                                }
                                                break;
                                            case Area.AreaTwo:
                                                if ((int)cte == 0)
                                                {
                                                    tempLevels = AreaMapData.AreaLevels.AreaTwoLevels.SPlevels;
                                                }
                                                else
                                                {
                                                    tempLevels = AreaMapData.AreaLevels.AreaTwoLevels.MPlevels;
                                                }
                                                break;
                                            case Area.AreaThree:
                                                if ((int)cte == 0)
                                                {
                                                    tempLevels = AreaMapData.AreaLevels.AreaThreeLevels.SPlevels;
                                                }
                                                else
                                                {
                                                    tempLevels = AreaMapData.AreaLevels.AreaThreeLevels.MPlevels;
                                                }
                                                break;
                                            case Area.AreaFour:
                                                if ((int)cte == 0)
                                                {
                                                    tempLevels = AreaMapData.AreaLevels.AreaFourLevels.SPlevels;
                                                }
                                                else
                                                {
                                                    tempLevels = AreaMapData.AreaLevels.AreaFourLevels.MPlevels;
                                                }
                                                break;
                                            case Area.AreaFive:
                                                if ((int)cte == 0)
                                                {
                                                    tempLevels = AreaMapData.AreaLevels.AreaFiveLevels.SPlevels;
                                                }
                                                else
                                                {
                                                    tempLevels = AreaMapData.AreaLevels.AreaFiveLevels.MPlevels;
                                                }
                                                break;
                                            case Area.AreaSix:
                                                if ((int)cte == 0)
                                                {
                                                    tempLevels = AreaMapData.AreaLevels.AreaSixLevels.SPlevels;
                                                }
                                                else
                                                {
                                                    tempLevels = AreaMapData.AreaLevels.AreaSixLevels.MPlevels;
                                                }
                                                break;
                                            default:
                                                continue;
                                        }

                                        string hrAreaName = AreaMap.ConvertAreaToFriendlyString(currentArea);

                                        foreach (KeyValuePair<int, CGInterfaces.IBillboardMapNode> mapNodeKVP in bbm.MapNodes)
                                        {
                                            int tempLevel = mapNodeKVP.Key;
                                            // Only map nodes whose key is one of the area's level
                                            // ids for this campaign get a leaderboard entry. Other
                                            // nodes in the same billboard map are skipped.
                                            if (tempLevels.Contains(tempLevel))
                                            {
                                                // GetRelativeIndex appears to be zero-based, and the
                                                // +1 turns it into the one-based level number used
                                                // in the board name.
                                                int relativeLevel = AreaMapData.AreaLevels.GetRelativeIndex(currentArea, cte, tempLevel) + 1;

                                                // Both parts are zero-padded to two digits. For
                                                // example, an area whose enum value is 3 and a
                                                // relative level of 5 give "03.05". That yields a
                                                // board name like "(SP) <friendly area name>:
                                                // 03.05".
                                                string relativeLevelString = ((int)currentArea).ToString().PadLeft(2, '0') + "." + relativeLevel.ToString().PadLeft(2, '0');

                                                // If we are here, it is a level in the current area we are allowed to enter.
                                                KeyValuePair<int, CGInterfaces.IBillboardMapNode> tempKvp = mapNodeKVP;
                                                CGInterfaces.IBillboardMapNode tempNode = tempKvp.Value;
                                                int tempScore = tempNode.previousBest;
                                                string name = modeString + " " + hrAreaName + ": " + relativeLevelString;
                                                leaderboardInfoList.Add(new LeaderboardScoreInfo(name,tempScore));
                                            }
                                        }

                                    }

                                }
                            }
                        }
                    }
                    // With entries queued, the item stays running so Update can send them. With
                    // none, the item completes here, and Update's isDone check then keeps it from
                    // doing anything.
                    if (leaderboardInfoList.Count > 0)
                    {
                        currentLeaderboardInfoIndex = -1;
                    }
                    else
                    {
                        OnItemDone(this, null);
                    }
                }
                else
                {
                    // Data not initialized: nothing can be read, so the item completes without
                    // uploading. base.Start still runs below.
                    OnItemDone(this, null);
                }



                // Reached in every Steam-enabled case, including after OnItemDone has already been
                // called above.
                base.Start();
            }
            else
            {
                OnItemDone(this, null);
            }
        }

        /// <summary>
        /// Each call advances one entry. An entry whose score is zero or negative is skipped but
        /// still uses up that call. For example, with 3 entries, calls 1 to 3 handle entries 0 to
        /// 2, and call 4 reaches Count and completes the item.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (!isDone)
            {
                ++currentLeaderboardInfoIndex;
                if (currentLeaderboardInfoIndex < leaderboardInfoList.Count)
                {
                    if (leaderboardInfoList[currentLeaderboardInfoIndex].score > 0)
                    {
                        BRAVITROSteamWrapper.Steam.Leaderboards.UpdateScore(leaderboardInfoList[currentLeaderboardInfoIndex].name, leaderboardInfoList[currentLeaderboardInfoIndex].score, false);   
                    }

                    
                }
                else
                {
                    OnItemDone(this, null);
                }
            }
            // The base update runs on every call, whether or not this item is done.
            base.Update(gameTime);
        }
        /// <summary>
        /// Rewinds the upload index so the next Update starts again from entry 0. The queued
        /// entries stay in the list.
        /// </summary>
        public override void Reset()
        {
            currentLeaderboardInfoIndex = -1;
            firstFilledSlot = -1;
            base.Reset();
        }
    }
    /// <summary>
    /// Load-screen item that awards Steam achievements from saved story progress. All checks happen
    /// inside Start, and the item completes in that same call. Nothing is left for Update to do.
    /// </summary>
    public class UpgradeStoryLoadAchievementsToSteam : LoadScreenItem
    {
        private StoredData.SaveSlotInfo[] slotInfo = null;
        int firstFilledSlot = -1;
        public UpgradeStoryLoadAchievementsToSteam()
            : base(null)
        {

        }

        public override void Start()
        {
            if ((GlobalSettings.gameHostType == GameHostTypeEnum.Steam) && GlobalSettings.UpgradeSettings.UploadAchievementsToSteamHost)
            {

                if( DataManagement.isInitalized && DataManagement.CurrentGameData.StoryDataDict!=null)
                {
                    // Lets see if we need to unlock level based achievements
    
                    for (int i = 0; i <= 1; ++i)
                    {
                        CampaignTypeEnum cte = (CampaignTypeEnum)( (i == 0) ? 0 : 1);
                        if ( DataManagement.CurrentGameData.StoryDataDict.ContainsKey(cte))
                        {
                            // Area enum values 1 through 6 are tried. Any value that has no
                            // matching achievement or billboard data is dropped by the catch
                            // below.
                            for (int j = 1; j <= 6; ++j)
                            {
                                try
                                {
                                    Area a = (Area)j;
                                    // Builds the achievement member name, for example "Completed"
                                    // + "AreaOne" + "SP" gives "CompletedAreaOneSP". If no member
                                    // has that name, Enum.Parse throws ArgumentException before
                                    // the area is checked, and the catch skips that area. An
                                    // exception raised while reading MapDict is caught the same
                                    // way.
                                    AchievementManagement.AchievementTypeEnum ateTemp = (AchievementManagement.AchievementTypeEnum)
                                        Enum.Parse(typeof(AchievementManagement.AchievementTypeEnum), "Completed" + a.ToString() + (cte == CampaignTypeEnum.SinglePlayerCampaign ? "SP" : "MP"));
                                    if (DataManagement.CurrentGameData.StoryDataDict[cte].Billboards.MapDict.ContainsKey(a))
                                    {
                                        Billboards b = DataManagement.CurrentGameData.StoryDataDict[cte].Billboards;
                                        // The area's achievement is awarded only when every node
                                        // in that area's billboard map is solved.
                                        if (b[a].AreAllNodesSolved)
                                        {
                                            AchievementManagement.AwardAchievement(ateTemp);
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                    // We could be parsing an area that doesn't exist, so don't die on exceptions
                                }
                            }
                        }
                    }

                    // Do SP Scores
                    if (DataManagement.CurrentGameData.StoryDataDict.ContainsKey(CampaignTypeEnum.SinglePlayerCampaign))
                    {
                        
                        // Medal totals are recalculated before they are read, so the thresholds
                        // below compare against current counts.
                        DataManagement.CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.UpdateCalculations();

                        // Bronze, silver and gold counts are added together and compared against
                        // 54. The all-gold check is nested inside, so it only runs once this
                        // combined threshold is met.
                        if (DataManagement.CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.totalBronzeMedalsStatic + 
                            DataManagement.CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.totalSilverMedalsStatic + 
                            DataManagement.CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.totalGoldMedalsStatic >= 54)
                        {
                            AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.CompleteInfectionSP);

                            if (DataManagement.CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.totalGoldMedalsStatic >= 54)
                            {
                                AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.EarnedAllGoldSP);
                            }
                        }
                    }
                    // Do MP Scores
                    if (DataManagement.CurrentGameData.StoryDataDict.ContainsKey(CampaignTypeEnum.MultiPlayerCampaign))
                    {
                        // Same recalculation and thresholds as the single-player block, but
                        // applied to the multi-player campaign's billboards and awarding the MP
                        // achievements.
                        DataManagement.CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.UpdateCalculations();

                        if (DataManagement.CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.totalBronzeMedalsStatic +
                            DataManagement.CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.totalSilverMedalsStatic +
                            DataManagement.CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.totalGoldMedalsStatic >= 54)
                        {
                            AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.CompleteInfectionMP);

                            if (DataManagement.CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.totalGoldMedalsStatic >= 54)
                            {
                                AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.EarnedAllGoldMP);
                            }

                        }
                    }

                }

                    

                    // Only called when the Steam and achievement-upload conditions hold.
                    base.Start();
            }
            // Runs in every case, gated or not, so this item always completes during Start.
            OnItemDone(this, null);
        }
        public override void Reset()
        {
            firstFilledSlot = -1;
            base.Reset();
        }
    }
    /// <summary>
    /// Splash screen that draws a set of named overlay images on top of its background. Overlays
    /// are registered once with AddOverlayItem and then turned on, off or tinted by key. Only
    /// active overlays are drawn, in the dictionary's enumeration order.
    /// </summary>
    public class OverlaySplashScreen : StorySplashScreen
    {
        public OverlaySplashScreen(string backgroundImagePath, float displayTime)
            : base(backgroundImagePath, null, displayTime,false)
        {
            
        }        
        /// <summary>
        /// Holds every registered overlay by key. Deactivating an overlay leaves it here, so it can
        /// be reactivated later without being added again.
        /// </summary>
        Dictionary<string, OverlayItemStory> overlayItemDict = new Dictionary<string, OverlayItemStory>();
        /// <summary>
        /// The background is drawn first so that every active overlay appears above it within the
        /// same sprite batch.
        /// </summary>
        public override void DrawInBatch(GameTime gameTime, SpriteBatch spriteBatch)
        {
            base.DrawInBatch(gameTime, spriteBatch);

            foreach (KeyValuePair<string, OverlayItemStory> kvp in overlayItemDict)
            {
                if (kvp.Value.isActive)
                {
                    ((OverlayItemStory)kvp.Value).DrawInBatch(gameTime, spriteBatch);
                }
            }
        }

        /// <summary>
        /// Adds the overlay, or replaces the one already under that key. The replacement keeps its
        /// own isActive and tint values, not those of the item it replaces.
        /// </summary>
        public void AddOverlayItem(string key, OverlayItemStory overlayItem)
        {
            if (!overlayItemDict.ContainsKey(key))
            {
                overlayItemDict.Add(key, overlayItem);
            }
            else
            {
                overlayItemDict[key] = overlayItem;
            }
        }
        /// <summary>
        /// Keys that were never added are ignored. Start runs on every activation, and it loads the
        /// overlay's texture the first time. Activating before drawing is what keeps DrawInBatch
        /// from receiving a null texture.
        /// </summary>
        public void ActivateOverlay(string key)
        {
            if (overlayItemDict.ContainsKey(key))
            {
                OverlayItemStory tempOverlay = (OverlayItemStory)overlayItemDict[key];
                tempOverlay.isActive = true;
                overlayItemDict[key] = tempOverlay;
                tempOverlay.Start();

            }
        }
        /// <summary>
        /// Only hides the overlay. Its loaded texture is kept, so reactivating it does not reload
        /// the image.
        /// </summary>
        public void DeActivateOverlay(string key)
        {
            if (overlayItemDict.ContainsKey(key))
            {
                OverlayItemStory tempOverlay = (OverlayItemStory)overlayItemDict[key];
                tempOverlay.isActive = false;
                overlayItemDict[key] = tempOverlay;
            }
        }
        /// <summary>
        /// The tint is passed to SpriteBatch.Draw as a color multiplier. White leaves the image
        /// unchanged, and other colors darken or shift it. Unknown keys are ignored.
        /// </summary>
        public void SetOverlayTint(string key, Color tintColor)
        {
            if (overlayItemDict.ContainsKey(key))
            {
                OverlayItemStory tempOverlay = (OverlayItemStory)overlayItemDict[key];
                tempOverlay.overlayTint = tintColor;
                overlayItemDict[key] = tempOverlay;

            }
        }


    }
    /// <summary>
    /// One overlay image used by OverlaySplashScreen. Its texture is loaded on Start and drawn
    /// full-size from the top-left corner with the current tint.
    /// </summary>
    public class OverlayItemStory : StoryElement
    {
        /// <summary>
        /// Read by OverlaySplashScreen to decide whether this overlay is drawn. It is set by
        /// ActivateOverlay and DeActivateOverlay.
        /// </summary>
        public bool isActive = false;
        public Color overlayTint = Color.White;

        String overlayImagePath = String.Empty;
        Texture2D overlayTexture = null;
        public OverlayItemStory(string overlayImagePath)
        {
            this.overlayImagePath = overlayImagePath;
            isActive = false;
        }
        /// <summary>
        /// Loads the texture only while it is still null, so repeated Start calls reuse the first
        /// loaded texture.
        /// </summary>
        public override void Start()
        {
            if (overlayTexture == null)
            {
                overlayTexture = BackgroundAssetLoader.GetOrLoadTexture(overlayImagePath);
            }
            base.Start();
        }
        public override void DrawInBatch(GameTime gameTime, SpriteBatch spriteBatch)
        {

            // Drawn at the screen origin at the texture's own size. Start must have run first, or
            // overlayTexture is still null when passed to Draw.
            spriteBatch.Draw(overlayTexture, Vector2.Zero, overlayTint);
            base.DrawInBatch(gameTime, spriteBatch);
        }
    }
    /// <summary>
    /// Holds the story shown before a level and the story shown after it. Either one may be null
    /// when the level has no such story.
    /// </summary>
    public class StorySequenceLevel
    {
        public StorySequence storyBefore = new StorySequence();
        public StorySequence storyAfter = new StorySequence();
        /// <summary>
        /// By default the before-story leads on to the level and the after-story leads on to the
        /// world map.
        /// </summary>
        public StorySequenceLevel()
        {
            storyBefore.post = StorySequencePost.Level;
            storyAfter.post = StorySequencePost.WorldMap;
        }
        /// <summary>
        /// Same as the three-argument constructor with a null background image.
        /// </summary>
        public StorySequenceLevel(StoryText storyTextBefore, StoryText storyTextAfter) : this(storyTextBefore,storyTextAfter,null)
        {
            
        }
        /// <summary>
        /// Chains to this() first, so both sequences already have their post targets set before
        /// text is added. A null story text replaces that whole sequence with null rather than
        /// leaving it empty, so callers must check storyBefore and storyAfter for null.
        /// </summary>
        public StorySequenceLevel(StoryText storyTextBefore, StoryText storyTextAfter, Texture2D BackgroundImage) : this()
        {
            if (storyTextBefore != null)
            {
                storyBefore.elements.Add(storyTextBefore);
            }
            else
            {
                storyBefore = null;
            }
            if (storyTextAfter != null)
            {
                storyAfter.elements.Add(storyTextAfter);
            }
            else
            {
                storyAfter = null;
            }
          
        }
    }
}
