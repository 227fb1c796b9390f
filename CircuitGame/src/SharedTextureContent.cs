/*
 * Holds game-wide textures in static fields and builds content paths for the level-select
 * schematics of six areas. LGC stores a ContentManager, which the medal and infection-burst
 * loaders use for direct, null-guarded loads. The four schematic lists are filled differently:
 * their loaders queue asset groups on BackgroundAssetLoader, and LoadedCallBack appends each
 * returned texture to the list named by the group key. The path getters either list every state of
 * every level, or, through GetAreaAssetPathsByState, only the state each saved billboard node is
 * in now. Territory, multiplayer and extras groups are queued at most once each, guarded by flags
 * that UnloadExtraMenuAssets can reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;
using CircuitGame.OtherScreens;
using CircuitGame.CGInterfaces;
using static CircuitGame.GlobalSettings;

namespace CircuitGame
{
    /// <summary>
    /// This class is intended to load assets that are shared throughout the game for less load time
    /// By default this is static and it will not be tracked by progress loader
    /// </summary>
    public static class SharedTextureContent
    {
        #region Properties

        /// <summary>
        /// Level Select Medal Sprites
        /// </summary>
        public static Texture2D medalGold, medalSilver, medalBronze, medalGold_sm, medalSilver_sm, medalBronze_sm;

        #region Schematics Textures

        /// <summary>
        /// Each list is created empty when its group is queued and is filled later by
        /// LoadedCallBack. A non-null list means loading was requested, not that it has finished.
        /// </summary>
        public static List<Texture2D> SidewalkTextures;
        public static List<Texture2D> TeleporterTextures;
        public static List<Texture2D> HydratorTextures;
        public static List<Texture2D> HoloSuitTextures;

        #endregion

        /// <summary>
        /// Infection burst particle texture
        /// </summary>
        public static AnimSprite infectionBurstAnimation;

        #endregion

        #region content

        /// <summary>
        /// Set by LGC. LoadMedalTextures and LoadInfectionBurstAnimation call Load on it directly,
        /// so LGC has to run before either of them.
        /// </summary>
        public static ContentManager Content;

        #endregion

        #region Asset Load Status

        /// <summary>
        /// Each flag is set as soon as its group is handed to the loader, not when loading
        /// completes. A second call made while the group is still loading therefore queues nothing.
        /// </summary>
        public static bool territoryAssetsLoaded;
        public static bool mpAssetsLoaded;
        public static bool extraMenuAssetsLoaded;

        #endregion

        #region methods
        /// <summary>
        /// Only stores the manager; nothing is loaded here.
        /// </summary>
        public static void LGC(ContentManager content)
        {
            // Trying to prevent shared content from being loaded before
            //  content manager is properly mapped

            Content = content;
        }

        /// <summary>
        /// load medal sprites
        /// </summary>
        public static void LoadMedalTextures()
        {
            // Each texture is null-checked on its own. A repeat call loads only the ones still
            // missing and leaves already-set fields untouched.
            if (medalGold == null)
            {
                medalGold = Content.Load<Texture2D>("medal_gold");
            }

            if (medalSilver == null)
            {
                medalSilver = Content.Load<Texture2D>("medal_silver");
            }

            if (medalBronze == null)
            {
                medalBronze = Content.Load<Texture2D>("medal_bronze");
            }

            if (medalGold_sm == null)
            {
                medalGold_sm = Content.Load<Texture2D>("medal_sm_gold");
            }

            if (medalSilver_sm == null)
            {
                medalSilver_sm = Content.Load<Texture2D>("medal_sm_silver");
            }

            if (medalBronze_sm == null)
            {
                medalBronze_sm = Content.Load<Texture2D>("medal_sm_bronze");
            }
        }

        /// <summary>
        /// load the infection burst animation spritesheet/particle anim
        /// </summary>
        public static void LoadInfectionBurstAnimation()
        {
            // Built once; later calls keep the existing AnimSprite instance.
            if (infectionBurstAnimation == null)
            {
                infectionBurstAnimation = new AnimSprite(Content.Load<Texture2D>("board/infection_burst_ss"), 160, 160);
            }
        }

        public static void LoadSidewalkSchematics()
        {
            // The list is created right here, before any texture arrives. This null check
            // therefore also stops a second call from queuing the same group again while it is
            // still loading.
            if (SidewalkTextures == null)
            {
                // 10 levels × 4 states × 2 images (normal and selected) gives 80 paths, which is
                // the capacity reserved below.
                int levelCount = 10;
                int stateCount = 4;
                SidewalkTextures = new List<Texture2D>();
                List<string> Assets = new List<string>(levelCount*stateCount*2);
                string headString = "Map/Schematics/sidewalk/sidewalk_lvl";
                for (int i = 0; i < levelCount; i++)
                {
                    for (int j = 0; j < stateCount; j++)
                    {
                        // State 0 uses these defaults and state 2 the locked pair. States 1 and 3
                        // pick the same infected suffixes, so each level's infected pair is added
                        // twice.
                        string levelStateString = "_normal";
                        string levelStateSelectedString = "_unlocked_selected";
                        if (j == 1)
                        {
                            levelStateString = "_infected";
                            levelStateSelectedString = "_infected_selected";
                        }
                        else if (j == 2)
                        {
                            levelStateString = "_locked";
                            levelStateSelectedString = "_locked_selected";
                        }
                        else if (j == 3)
                        {
                            levelStateString = "_infected";
                            levelStateSelectedString = "_infected_selected";
                        }

                        // Levels are numbered from 1 in the path. For i = 2 and j = 2 this gives
                        // headString + "3_locked" and headString + "3_locked_selected".
                        string tempLevelStatePath = headString + (i + 1).ToString() + levelStateString;
                        string tempLevelStateSelectedPath = headString + (i + 1).ToString() + levelStateSelectedString;
                        // Pairs go in normal then selected. In Assets the path for level i, state
                        // j and variant v (0 normal, 1 selected) sits at index (i*4 + j)*2 + v.
                        Assets.Add(tempLevelStatePath);
                        Assets.Add(tempLevelStateSelectedPath);
                    }
                }

                // LoadedCallBack is shared by all four schematic groups. The key passed to
                // QueueAssets is what routes these textures into SidewalkTextures.
                BackgroundAssetLoader.AssetGroupLoadedDelegate localLoadedCallBack = new BackgroundAssetLoader.AssetGroupLoadedDelegate(LoadedCallBack);
                BackgroundAssetLoader.QueueAssets("SIDEWALK", Assets, localLoadedCallBack);
            }
        }

        public static void LoadTeleporterSchematics()
        {
            // Same scheme as the sidewalk loader with the teleporter base path. Unlike the
            // sidewalk loader, state 0's selected image uses the plain "_selected" suffix.
            if (TeleporterTextures == null)
            {
                int levelCount = 10;
                int stateCount = 4;
                TeleporterTextures = new List<Texture2D>();
                List<string> Assets = new List<string>(levelCount * stateCount * 2);
                string headString = "Map/Schematics/teleporter/telepporter_lvl";
                for (int i = 0; i < levelCount; i++)
                {
                    for (int j = 0; j < stateCount; j++)
                    {
                        string levelStateString = "_normal";
                        string levelStateSelectedString = "_selected";
                        if (j == 1)
                        {
                            levelStateString = "_infected";
                            levelStateSelectedString = "_infected_selected";
                        }
                        else if (j == 2)
                        {
                            levelStateString = "_locked";
                            levelStateSelectedString = "_locked_selected";
                        }
                        else if (j == 3)
                        {
                            levelStateString = "_infected";
                            levelStateSelectedString = "_infected_selected";
                        }

                        string tempLevelStatePath = headString + (i + 1).ToString() + levelStateString;
                        string tempLevelStateSelectedPath = headString + (i + 1).ToString() + levelStateSelectedString;
                        Assets.Add(tempLevelStatePath);
                        Assets.Add(tempLevelStateSelectedPath);
                    }
                }

                BackgroundAssetLoader.AssetGroupLoadedDelegate localLoadedCallBack = new BackgroundAssetLoader.AssetGroupLoadedDelegate(LoadedCallBack);
                // The key must match the "TELEPORTER" case in LoadedCallBack, or the loaded
                // textures are never stored in TeleporterTextures.
                BackgroundAssetLoader.QueueAssets("TELEPORTER", Assets, localLoadedCallBack);
            }
        }

        public static void LoadHydratorSchematics()
        {
            // Guarded the same way as the other schematic loaders: the list exists from the moment
            // the group is queued.
            if (HydratorTextures == null)
            {
                int levelCount = 10;
                int stateCount = 4;
                HydratorTextures = new List<Texture2D>();
                List<string> Assets = new List<string>(levelCount * stateCount * 2);
                string headString = "Map/Schematics/hydrator/level_";
                for (int i = 0; i < levelCount; i++)
                {
                    for (int j = 0; j < stateCount; j++)
                    {
                        // State 0 uses "_unlocked_" and "_selected" here, and the locked state
                        // uses "_locked_normal". These differ from the sidewalk and teleporter
                        // suffixes, so each area's suffix set has to be kept as it is.
                        string levelStateString = "_unlocked_";
                        string levelStateSelectedString = "_selected";
                        if (j == 1)
                        {
                            levelStateString = "_infected";
                            levelStateSelectedString = "_infected_selected";
                        }
                        else if (j == 2)
                        {
                            levelStateString = "_locked_normal";
                            levelStateSelectedString = "_locked_selected";
                        }
                        else if (j == 3)
                        {
                            levelStateString = "_infected";
                            levelStateSelectedString = "_infected_selected";
                        }

                        string tempLevelStatePath = headString + (i + 1).ToString() + levelStateString;
                        string tempLevelStateSelectedPath = headString + (i + 1).ToString() + levelStateSelectedString;
                        Assets.Add(tempLevelStatePath);
                        Assets.Add(tempLevelStateSelectedPath);
                    }
                }

                BackgroundAssetLoader.AssetGroupLoadedDelegate localLoadedCallBack = new BackgroundAssetLoader.AssetGroupLoadedDelegate(LoadedCallBack);
                // Routed by the "HYDRATOR" key to HydratorTextures when the group completes.
                BackgroundAssetLoader.QueueAssets("HYDRATOR", Assets, localLoadedCallBack);
            }
        }

        public static void LoadHoloSuitSchematics()
        {
            // HoloSuit group: the same 80-path layout under the holosuit base path.
            if (HoloSuitTextures == null)
            {
                int levelCount = 10;
                int stateCount = 4;
                HoloSuitTextures = new List<Texture2D>();
                List<string> Assets = new List<string>(levelCount * stateCount * 2);
                string headString = "Map/Schematics/holosuit/level_";
                for (int i = 0; i < levelCount; i++)
                {
                    for (int j = 0; j < stateCount; j++)
                    {
                        // State 0 here uses "_unlocked_normal" and "_unlocked_selected", and the
                        // locked state uses "_locked_normal" and "_locked_selected".
                        string levelStateString = "_unlocked_normal";
                        string levelStateSelectedString = "_unlocked_selected";
                        if (j == 1)
                        {
                            levelStateString = "_infected";
                            levelStateSelectedString = "_infected_selected";
                        }
                        else if (j == 2)
                        {
                            levelStateString = "_locked_normal";
                            levelStateSelectedString = "_locked_selected";
                        }
                        else if (j == 3)
                        {
                            levelStateString = "_infected";
                            levelStateSelectedString = "_infected_selected";
                        }

                        string tempLevelStatePath = headString + (i + 1).ToString() + levelStateString;
                        string tempLevelStateSelectedPath = headString + (i + 1).ToString() + levelStateSelectedString;
                        Assets.Add(tempLevelStatePath);
                        Assets.Add(tempLevelStateSelectedPath);
                    }
                }

                BackgroundAssetLoader.AssetGroupLoadedDelegate localLoadedCallBack = new BackgroundAssetLoader.AssetGroupLoadedDelegate(LoadedCallBack);
                // Routed by the "HOLOSUIT" key to HoloSuitTextures when the group completes.
                BackgroundAssetLoader.QueueAssets("HOLOSUIT", Assets, localLoadedCallBack);
            }
        }

        /// <summary>
        /// Returns paths without loading anything: 4 levels × 4 states × 2 images, which is 32
        /// entries, in the same level-major, normal-then-selected order as the loaders.
        /// </summary>
        public static List<string> GetPOTSchematicsAssetPaths()
        {
            List<string> returnList = new List<string>(16);
            string headString = "Map/Schematics/level_";
            for (int i = 0; i < 4; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    string levelStateString = "_normal";
                    string levelStateSelectedString = "_unlocked_selected";
                    if (j == 1)
                    {
                        // Infected states use the "_white" variants of the infected images.
                        levelStateString = "_infected_normal_white";
                        levelStateSelectedString = "_infected_selected_white";
                    }
                    else if (j == 2)
                    {
                        // Level 1 (i = 0) has no locked images in this list. Its state 2 keeps the
                        // default suffixes, so its normal pair is listed twice.
                        if (i > 0)
                        {
                            levelStateString = "_locked_normal";
                            levelStateSelectedString = "_locked_selected";
                        }
                    }
                    else if (j == 3)
                    {
                        levelStateString = "_infected_normal_white";
                        levelStateSelectedString = "_infected_selected_white";
                    }

                    string tempLevelStatePath = headString + (i + 1).ToString() + levelStateString;
                    string tempLevelStateSelectedPath = headString + (i + 1).ToString() + levelStateSelectedString;
                    returnList.Add(tempLevelStatePath);
                    returnList.Add(tempLevelStateSelectedPath);
                }
            }

            return returnList;
        }

        /// <summary>
        /// Produces the same 80 paths, in the same order, that LoadTeleporterSchematics queues, but
        /// only returns them and touches no texture list.
        /// </summary>
        public static List<string> GetTeleporterSchematicsAssetPaths()
        {
            int levelCount = 10;
            int stateCount = 4;
            List<string> Assets = new List<string>(levelCount * stateCount * 2);
            string headString = "Map/Schematics/teleporter/telepporter_lvl";
            for (int i = 0; i < levelCount; i++)
            {
                for (int j = 0; j < stateCount; j++)
                {
                    string levelStateString = "_normal";
                    string levelStateSelectedString = "_selected";
                    if (j == 1)
                    {
                        levelStateString = "_infected";
                        levelStateSelectedString = "_infected_selected";
                    }
                    else if (j == 2)
                    {
                        levelStateString = "_locked";
                        levelStateSelectedString = "_locked_selected";
                    }
                    else if (j == 3)
                    {
                        levelStateString = "_infected";
                        levelStateSelectedString = "_infected_selected";
                    }

                    string tempLevelStatePath = headString + (i + 1).ToString() + levelStateString;
                    string tempLevelStateSelectedPath = headString + (i + 1).ToString() + levelStateSelectedString;
                    Assets.Add(tempLevelStatePath);
                    Assets.Add(tempLevelStateSelectedPath);
                }
            }

            return Assets;
        }

        /// <summary>
        /// Returns the 80 sidewalk paths exactly as LoadSidewalkSchematics builds them, without
        /// queuing a load.
        /// </summary>
        public static List<string> GetSidewalkSchematicsAssetPaths()
        {
            int levelCount = 10;
            int stateCount = 4;
            List<string> Assets = new List<string>(levelCount * stateCount * 2);
            string headString = "Map/Schematics/sidewalk/sidewalk_lvl";
            for (int i = 0; i < levelCount; i++)
            {
                for (int j = 0; j < stateCount; j++)
                {
                    string levelStateString = "_normal";
                    string levelStateSelectedString = "_unlocked_selected";
                    if (j == 1)
                    {
                        levelStateString = "_infected";
                        levelStateSelectedString = "_infected_selected";
                    }
                    else if (j == 2)
                    {
                        levelStateString = "_locked";
                        levelStateSelectedString = "_locked_selected";
                    }
                    else if (j == 3)
                    {
                        levelStateString = "_infected";
                        levelStateSelectedString = "_infected_selected";
                    }

                    string tempLevelStatePath = headString + (i + 1).ToString() + levelStateString;
                    string tempLevelStateSelectedPath = headString + (i + 1).ToString() + levelStateSelectedString;
                    Assets.Add(tempLevelStatePath);
                    Assets.Add(tempLevelStateSelectedPath);
                }
            }

            return Assets;
        }

        /// <summary>
        /// Returns the 80 holosuit paths exactly as LoadHoloSuitSchematics builds them, without
        /// queuing a load.
        /// </summary>
        public static List<string> GetHoloSuitSchematicsAssetPaths()
        {
            int levelCount = 10;
            int stateCount = 4;
            List<string> Assets = new List<string>(levelCount * stateCount * 2);
            string headString = "Map/Schematics/holosuit/level_";
            for (int i = 0; i < levelCount; i++)
            {
                for (int j = 0; j < stateCount; j++)
                {
                    string levelStateString = "_unlocked_normal";
                    string levelStateSelectedString = "_unlocked_selected";
                    if (j == 1)
                    {
                        levelStateString = "_infected";
                        levelStateSelectedString = "_infected_selected";
                    }
                    else if (j == 2)
                    {
                        levelStateString = "_locked_normal";
                        levelStateSelectedString = "_locked_selected";
                    }
                    else if (j == 3)
                    {
                        levelStateString = "_infected";
                        levelStateSelectedString = "_infected_selected";
                    }

                    string tempLevelStatePath = headString + (i + 1).ToString() + levelStateString;
                    string tempLevelStateSelectedPath = headString + (i + 1).ToString() + levelStateSelectedString;
                    Assets.Add(tempLevelStatePath);
                    Assets.Add(tempLevelStateSelectedPath);
                }
            }

            return Assets;
        }

        /// <summary>
        /// Returns the 80 hydrator paths exactly as LoadHydratorSchematics builds them, without
        /// queuing a load.
        /// </summary>
        public static List<string> GetHydratorSchematicsAssetPaths()
        {
            int levelCount = 10;
            int stateCount = 4;
            List<string> Assets = new List<string>(levelCount * stateCount * 2);
            string headString = "Map/Schematics/hydrator/level_";
            for (int i = 0; i < levelCount; i++)
            {
                for (int j = 0; j < stateCount; j++)
                {
                    string levelStateString = "_unlocked_";
                    string levelStateSelectedString = "_selected";
                    if (j == 1)
                    {
                        levelStateString = "_infected";
                        levelStateSelectedString = "_infected_selected";
                    }
                    else if (j == 2)
                    {
                        levelStateString = "_locked_normal";
                        levelStateSelectedString = "_locked_selected";
                    }
                    else if (j == 3)
                    {
                        levelStateString = "_infected";
                        levelStateSelectedString = "_infected_selected";
                    }

                    string tempLevelStatePath = headString + (i + 1).ToString() + levelStateString;
                    string tempLevelStateSelectedPath = headString + (i + 1).ToString() + levelStateSelectedString;
                    Assets.Add(tempLevelStatePath);
                    Assets.Add(tempLevelStateSelectedPath);
                }
            }

            return Assets;
        }

        /// <summary>
        /// Builds 80 paths for 10 city levels. It follows the same first-level rule as the POT
        /// list: state 2 of level 1 keeps the unlocked suffixes.
        /// </summary>
        public static List<string> GetCOTSchematicsAssetPaths()
        {
            List<string> returnList = new List<string>(16);
            string headString = "Map/Schematics/city/lelvel_";
            for (int i = 0; i < 10; i++)
            {
                for (int j = 0; j < 4; j++)
                {
                    string levelStateString = "_unlocked";
                    string levelStateSelectedString = "_unlocked_selected";
                    if (j == 1)
                    {
                        levelStateString = "_infected";
                        levelStateSelectedString = "_infected_selected";
                    }
                    else if (j == 2)
                    {
                        // Only levels from 2 up get locked images; for i = 0 the default
                        // "_unlocked" pair is repeated instead.
                        if (i > 0)
                        {
                            levelStateString = "_locked";
                            levelStateSelectedString = "_locked_selected";
                        }
                    }
                    else if (j == 3)
                    {
                        levelStateString = "_infected";
                        levelStateSelectedString = "_infected_selected";
                    }

                    string tempLevelStatePath = headString + (i + 1).ToString() + levelStateString;
                    string tempLevelStateSelectedPath = headString + (i + 1).ToString() + levelStateSelectedString;
                    returnList.Add(tempLevelStatePath);
                    returnList.Add(tempLevelStateSelectedPath);
                }
            }

            return returnList;
        }

        /// <summary>
        /// Returns a duplicate-free list of areas: each campaign's last activated billboard area,
        /// the next area when that area's map reports AreAllNodesSolved, and AreaOne as the
        /// fallback.
        /// </summary>
        public static List<Area> GetAreasMostLikelyToVisit()
        {
            List<Area> returnList = new List<Area>();
            // Without any story data the else branch below returns just AreaOne.
            if (DataManagement.CurrentGameData.StoryDataDict != null)
            {
                bool SinglePlayerKeyExists = DataManagement.CurrentGameData.StoryDataDict.ContainsKey(CampaignTypeEnum.SinglePlayerCampaign);
                bool MultiPlayerKeyExists = DataManagement.CurrentGameData.StoryDataDict.ContainsKey(CampaignTypeEnum.MultiPlayerCampaign);

                Area areaSP = Area.None;
                Area areaMP = Area.None;
                object oTemp = null;

                if (SinglePlayerKeyExists)
                {
                    // The saved state is stored as an object, so it has to unbox to Area. A
                    // missing key or campaign leaves the area at Area.None.
                    if (DataManagement.CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].States.TryGetValue("LastActivatedBillboardArea", out oTemp))
                    {
                        areaSP = (Area)oTemp;
                        if (!returnList.Contains(areaSP))
                        {
                            returnList.Add(areaSP);
                        }
                    }
                }

                if (MultiPlayerKeyExists)
                {
                    if (DataManagement.CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].States.TryGetValue("LastActivatedBillboardArea", out oTemp))
                    {
                        areaMP = (Area)oTemp;
                        if (!returnList.Contains(areaMP))
                        {
                            returnList.Add(areaMP);
                        }
                    }
                }

                // If either campaign has no recorded area, AreaOne is added and the next-area step
                // is skipped. Example: the single-player area is AreaThree and there is no
                // multiplayer entry, so the result is [AreaThree, AreaOne].
                if (areaSP == Area.None || areaMP == Area.None)
                {
                    if (!returnList.Contains(Area.AreaOne))
                    {
                        returnList.Add(Area.AreaOne);
                    }

                    return returnList;
                }

                // AreaOne and AreaSix never add a following area. Any other area adds the area
                // whose numeric value is one higher, but only when its billboard map's
                // AreAllNodesSolved is true.
                switch (areaSP)
                {
                    case Area.AreaOne:
                        break;
                    case Area.AreaSix:
                        break;
                    default:
                        if (DataManagement.CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards.MapDict != null)
                        {
                            var currentBillboardMap = DataManagement.CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards[areaSP];
                            if (currentBillboardMap.AreAllNodesSolved)
                            {
                                // Example: areaSP is AreaThree and its map is solved, so
                                // (Area)((int)AreaThree + 1) is appended if it is not already
                                // listed.
                                Area nextArea = (Area)(((int)areaSP) + 1);
                                if (!returnList.Contains(nextArea))
                                {
                                    returnList.Add(nextArea);
                                }
                            }
                        }
                        break;
                }

                // Same rule for the multiplayer campaign. Contains keeps an area that the
                // single-player pass already added from appearing twice.
                switch (areaMP)
                {
                    case Area.AreaOne:
                        break;
                    case Area.AreaSix:
                        break;
                    default:
                        if (DataManagement.CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards.MapDict != null)
                        {
                            var currentBillboardMap = DataManagement.CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign].Billboards[areaMP];
                            if (currentBillboardMap.AreAllNodesSolved)
                            {
                                Area nextArea = (Area)(((int)areaMP) + 1);
                                if (!returnList.Contains(nextArea))
                                {
                                    returnList.Add(nextArea);
                                }
                            }
                        }
                        break;
                }
            }
            else
            {
                // No story data at all: only AreaOne is suggested.
                returnList.Add(Area.AreaOne);
            }

            return returnList;
        }

        public static List<string> GetPOTSchematicsAssetPathsByState()
        {
            // Suffix pairs are passed in the order normal, infected, locked, skipped. Skipped
            // nodes reuse the infected "_white" images, because the last pair repeats the infected
            // pair.
            return GetAreaAssetPathsByState(Area.AreaOne, "Map/Schematics/level_",
                "_normal", "_unlocked_selected",
                "_infected_normal_white", "_infected_selected_white",
                "_locked_normal", "_locked_selected",
                "_infected_normal_white", "_infected_selected_white");
        }

        /// <summary>
        /// Teleporter suffixes for AreaTwo. Skipped nodes get the infected images, the same as
        /// solved nodes.
        /// </summary>
        public static List<string> GetTeleporterSchematicsAssetPathsByState()
        {
            return GetAreaAssetPathsByState(Area.AreaTwo, "Map/Schematics/teleporter/telepporter_lvl",
                "_normal", "_selected",
                "_infected", "_infected_selected",
                "_locked", "_locked_selected",
                "_infected", "_infected_selected");
        }

        /// <summary>
        /// Sidewalk suffixes for AreaThree, with the same normal/infected/locked/skipped ordering.
        /// </summary>
        public static List<string> GetSidewalkSchematicsAssetPathsByState()
        {
            return GetAreaAssetPathsByState(Area.AreaThree, "Map/Schematics/sidewalk/sidewalk_lvl",
                "_normal", "_unlocked_selected",
                "_infected", "_infected_selected",
                "_locked", "_locked_selected",
                "_infected", "_infected_selected");
        }

        /// <summary>
        /// HoloSuit suffixes for AreaFour. Normal and locked use the "_normal" forms that the
        /// holosuit loader also uses.
        /// </summary>
        public static List<string> GetHoloSuitSchematicsAssetPathsByState()
        {
            return GetAreaAssetPathsByState(Area.AreaFour, "Map/Schematics/holosuit/level_",
                "_unlocked_normal", "_unlocked_selected",
                "_infected", "_infected_selected",
                "_locked_normal", "_locked_selected",
                "_infected", "_infected_selected");
        }

        /// <summary>
        /// Hydrator suffixes for AreaFive, matching the strings LoadHydratorSchematics builds for
        /// each state.
        /// </summary>
        public static List<string> GetHydratorSchematicsAssetPathsByState()
        {
            return GetAreaAssetPathsByState(Area.AreaFive, "Map/Schematics/hydrator/level_",
                "_unlocked_", "_selected",
                "_infected", "_infected_selected",
                "_locked_normal", "_locked_selected",
                "_infected", "_infected_selected");
        }

        /// <summary>
        /// City suffixes for AreaSix. Unlike GetCOTSchematicsAssetPaths, level 1 here can get the
        /// locked pair if its node is locked.
        /// </summary>
        public static List<string> GetCOTSchematicsAssetPathsByState()
        {
            return GetAreaAssetPathsByState(Area.AreaSix, "Map/Schematics/city/lelvel_",
                "_unlocked", "_unlocked_selected",
                "_infected", "_infected_selected",
                "_locked", "_locked_selected",
                "_infected", "_infected_selected");
        }

        /// <summary>
        /// Builds one normal/selected path pair per billboard node of one area, using the state the
        /// node is in now, across both campaigns. Unlike the fixed getters, it lists only images
        /// that saved progress can currently show.
        /// </summary>
        private static List<string> GetAreaAssetPathsByState(Area area, string baseAssetPath,
            string normalPathEnd, string normalSelectedPathEnd,
            string infectedPathEnd, string infectedSelectedPathEnd,
            string lockedPathEnd, string lockedSelectedPathEnd,
            string skippedPathEnd, string skippedSelectedPathEnd)
        {
            // Room for 40 paths; the list still grows if more are needed.
            List<string> ReturnList = new List<string>(40);

            if (DataManagement.CurrentGameData.StoryDataDict != null)
            {
                // Pass 0 reads the single-player campaign and pass 1 the multiplayer one. A
                // campaign missing from StoryDataDict is skipped with continue.
                for (int i = 0; i < 2; i++)
                {
                    StoryData CurrentStoryData = new StoryData();
                    IBillboardMap CurrentBillboardAreaMap = null;

                    int[] AreaLevels = null;
                    if (i == 0)
                    {
                        if (DataManagement.CurrentGameData.StoryDataDict.ContainsKey(CampaignTypeEnum.SinglePlayerCampaign))
                        {
                            CurrentStoryData = DataManagement.CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign];
                            // AreaLevels lists this area's level IDs in order. A node's position
                            // in that array, not its ID, becomes the level number in the path.
                            AreaLevels = AreaMapData.AreaLevels.GetLevelsByArea(area, CampaignTypeEnum.SinglePlayerCampaign);
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else if (i == 1)
                    {
                        if (DataManagement.CurrentGameData.StoryDataDict.ContainsKey(CampaignTypeEnum.MultiPlayerCampaign))
                        {
                            CurrentStoryData = DataManagement.CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign];
                            AreaLevels = AreaMapData.AreaLevels.GetLevelsByArea(area, CampaignTypeEnum.MultiPlayerCampaign);
                        }
                        else
                        {
                            continue;
                        }
                    }

                    // An area with no billboard map, or with a disabled one, adds nothing for that
                    // campaign.
                    if (CurrentStoryData.Billboards.MapDict.ContainsKey(area))
                    {
                        CurrentBillboardAreaMap = CurrentStoryData.Billboards.MapDict[area];
                        if (CurrentBillboardAreaMap.IsEnabled)
                        {
                            Dictionary<int, IBillboardMapNode>.Enumerator NodeEnumerator = CurrentBillboardAreaMap.MapNodes.GetEnumerator();
                            while (NodeEnumerator.MoveNext())
                            {
                                IBillboardMapNode currentNode = NodeEnumerator.Current.Value;
                                // Nodes whose ID is not one of this area's levels are ignored.
                                if (AreaLevels.Contains(currentNode.ID))
                                {
                                    int nodeIndex = -1;
                                    // Finds the node's position. Example: AreaLevels {12, 15, 18}
                                    // and node ID 15 give nodeIndex 1 and level number 2 in the
                                    // path.
                                    for (int j = 0; j < AreaLevels.Length; j++)
                                    {
                                        if (AreaLevels[j] == currentNode.ID)
                                        {
                                            nodeIndex = j;
                                            break;
                                        }
                                    }

                                    if (nodeIndex > -1)
                                    {
                                        string stateString = string.Empty;
                                        string stateSelectedString = string.Empty;

                                        // Locked takes priority over every other flag. Among
                                        // unlocked nodes solved beats skipped, solved nodes use
                                        // the infected suffixes, and a node that is neither gets
                                        // the normal pair.
                                        if (!currentNode.isLocked)
                                        {
                                            if (currentNode.isSolved)
                                            {
                                                stateString = infectedPathEnd;
                                                stateSelectedString = infectedSelectedPathEnd;
                                            }
                                            else if (currentNode.isSkipped)
                                            {
                                                stateString = skippedPathEnd;
                                                stateSelectedString = skippedSelectedPathEnd;
                                            }
                                            else
                                            {
                                                stateString = normalPathEnd;
                                                stateSelectedString = normalSelectedPathEnd;
                                            }
                                        }
                                        else
                                        {
                                            stateString = lockedPathEnd;
                                            stateSelectedString = lockedSelectedPathEnd;
                                        }


                                        // Example: base "Map/Schematics/level_", nodeIndex 1 and a
                                        // solved node give
                                        // "Map/Schematics/level_2_infected_normal_white".
                                        string tempLevelStatePath = baseAssetPath + (nodeIndex + 1).ToString() + stateString;
                                        string tempLevelStateSelectedPath = baseAssetPath + (nodeIndex + 1).ToString() + stateSelectedString;

                                        // Both campaigns can hold the same node in the same state,
                                        // so each path is added only once. Two campaigns with the
                                        // same solved node yield a single pair.
                                        if (!ReturnList.Contains(tempLevelStatePath))
                                        {
                                            ReturnList.Add(tempLevelStatePath);
                                        }

                                        if (!ReturnList.Contains(tempLevelStateSelectedPath))
                                        {
                                            ReturnList.Add(tempLevelStateSelectedPath);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Empty when StoryDataDict is null or no campaign has an enabled map for the area.
            return ReturnList;
        }

        /// <summary>
        /// Queues the territory group with no completion callback.
        /// </summary>
        public static void LoadTerritoryAssets()
        {
            LoadTerritoryAssets(null);
        }

        /// <summary>
        /// completedCBMethod may be null, as the parameterless overload passes; it is handed to the
        /// loader unchanged.
        /// </summary>
        public static void LoadTerritoryAssets(BackgroundAssetLoader.AssetGroupLoadedDelegate completedCBMethod)
        {
            if (!territoryAssetsLoaded)
            {
                // Asset names from five screen and UI types are gathered into one
                // "TerritoryAssets" group so they load together.
                List<string> assetList = new List<string>();

                assetList.AddRange(ElimRoomMenuScreen.GetAssetNameList());
                assetList.AddRange(TerritoryVictoryScreen.GetAssetNameList());
                assetList.AddRange(UberClaimScreen.GetAssetNameList());
                assetList.AddRange(TerritoryTile.GetAssetNameList());
                assetList.AddRange(Scoreboard.GetAssetNameList());

                BackgroundAssetLoader.ProgressTrackedAssets("TerritoryAssets", assetList, completedCBMethod);
                territoryAssetsLoaded = true;
            }
        }

        /// <summary>
        /// Queues the multiplayer group with no completion callback.
        /// </summary>
        public static void LoadMPAssets()
        {
            LoadMPAssets(null);
        }

        public static void LoadMPAssets(BackgroundAssetLoader.AssetGroupLoadedDelegate completedCBMethod)
        {
            if (!mpAssetsLoaded)
            {
                // Role result screen, descriptor and panel names form the "MPAssets" group; a
                // repeat call adds nothing while mpAssetsLoaded is set.
                List<string> assetList = new List<string>();

                assetList.AddRange(RoleResultScreen.GetAssetNameList());
                assetList.AddRange(RoleDescriptor.GetAssetNameList());
                assetList.AddRange(RoleResultPanel.GetAssetNameList());

                BackgroundAssetLoader.ProgressTrackedAssets("MPAssets", assetList, completedCBMethod);
                mpAssetsLoaded = true;
            }
        }

        /// <summary>
        /// Queues the extras video menu assets once and passes no callback.
        /// </summary>
        public static void LoadExtraMenuAssets()
        {
            if (!extraMenuAssetsLoaded)
            {
                List<string> assetList = new List<string>();

                assetList.AddRange(ExtrasVideoMenuScreen.GetAssetNameList());

                BackgroundAssetLoader.ProgressTrackedAssets("ExtraMenuAssets", assetList, null);
                extraMenuAssetsLoaded = true;
            }
        }

        /// <summary>
        /// Forgets the extras textures plus the credits script's assets, which LoadExtraMenuAssets
        /// does not queue itself. Clearing the flag lets the next LoadExtraMenuAssets call queue
        /// the group again.
        /// </summary>
        public static void UnloadExtraMenuAssets()
        {
            // Does nothing unless the extras group is currently marked as queued.
            if (extraMenuAssetsLoaded)
            {
                List<string> assetList = new List<string>();

                assetList.AddRange(ExtrasVideoMenuScreen.GetAssetNameList());
                assetList.AddRange(PictureViewerScriptBuilder.CreditsScript.GetAssetNameList());

                BackgroundAssetLoader.ForgetTextures(assetList);
                extraMenuAssetsLoaded = false;
            }
        }

        /// <summary>
        /// Passed to QueueAssets by the four schematic loaders. The key picks the target list, and
        /// each path is turned into a texture with GetTexture and appended in the order of
        /// assetPathList.
        /// </summary>
        private static void LoadedCallBack(string key, List<string> assetPathList)
        {
            // A null or empty path list adds nothing.
            if (assetPathList != null && assetPathList.Count > 0)
            {
                foreach (string path in assetPathList)
                {
                    // A key other than the four schematic keys matches no case, so every list is
                    // left unchanged. Each matching list was created before its group was queued,
                    // so it is non-null here.
                    switch (key)
                    {
                        case "SIDEWALK":
                            SidewalkTextures.Add(BackgroundAssetLoader.GetTexture(path));
                            break;
                        case "TELEPORTER":
                            TeleporterTextures.Add(BackgroundAssetLoader.GetTexture(path));
                            break;
                        case "HYDRATOR":
                            HydratorTextures.Add(BackgroundAssetLoader.GetTexture(path));
                            break;
                        case "HOLOSUIT":
                            HoloSuitTextures.Add(BackgroundAssetLoader.GetTexture(path));
                            break;
                    }
                }
            }
        }

        #endregion
    }
}
