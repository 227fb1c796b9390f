#region File Description

/* 
 * File:GlobalSettings.cs 
 * Part of "The Abyss Of The Neon Teraheadron" project
 *         
 * Used to store all globally accessible settings of the game. This class
 *      is a singleton so only one is needed.
 */
#endregion
#region Using Directives

using System;
using System.Collections.Generic;
using QuabeTo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

#endregion
namespace CircuitGame
{



    /// <summary>
    /// Global settings is a class that contains the values that are accessible
    /// globablly. These values are used to determine the state of the game; for 
    /// example - the number of players playing, or the level of dificulty that 
    /// the program is currently set to.
    /// </summary>
    public class GlobalSettings
    {
        // Frames per second of an AnimSprite that is given no duration (0).
        public const float DEFAULT_ANIM_FRAME_RATE = 30f;

        public static class UpgradeSettings
        {
            public static string CurrentAssemblyVersion = string.Empty;
            public static string NewAssemblyVersion = string.Empty;
            public static bool UpgradeFrom1To2 = false;
            public static bool UpgradeFrom2To3 = false;
            public static bool UploadSavedScoresToSteamHost = false;
            public static bool UploadAchievementsToSteamHost = false;
            public static bool CanConvertFromStandaloneToSteam = false;
            public static bool PCUpdateAvailable = false;

        }

        /// <summary>
        /// Silly shit related to optimizations.
        /// </summary>
        public static class OptimizationSettings
        {
            // This shit honestly seems to slow things down on all platforms. Yay!
            // This is set to false on every platform for now.
            public const bool forceGen0GCCollectionInScreenManager = false;
            public const int frameCountBeforeForcedCollection = 60;


            public static int framesSinceLastForcedCollection = 0;

            public static bool inLostFocusStateOnVideo = false;
        }

        /// <summary>
        /// Every member here is const, so its value is copied into referencing code at compile
        /// time. Other assemblies see a changed value only after they are rebuilt.
        /// </summary>
        public static class GSConsts
        {
            // These can probably go to false (if the devs aren't around) when we do a release.
            public const bool devMode = false;
            public const bool debugMode = true;
            // This enum governs the behavior of the game client, controlling what functionality is exposed to the end user.
            public const ReleaseTypeEnum releaseMode = ReleaseTypeEnum.Full;
            public const bool fakingBeta = false;
            /// <summary>
            /// This is width over height, about 1.778, computed as a float constant.
            /// </summary>
            public const float PREFERRED_AR = 16f / 9f;


            // This shit goes to false when we do a release.
            public const bool allowMultipleInstances = false;

            public const float pelletHitAnimationDurration = 0f;
            public const int startupDemoMessageFrequency = 7;

            // Tom Repsown animation time on Soft repsawn (in game, after being hit)
            public const float normalTomRespawnAnimationDurration = .5f;
            // Tom Repsown animation delay on Soft repsawn (in game, after being hit)
            public const float normalTomRespawnAnimationDelay = 0;

            // Tom Repsown animation time on Hard start (game start)
            public const float gameStartTomRespawnAnimationDurration = 1f;
            // Tom Repsown animation time on Hard start (game start) no energy sources -- tweak with caution
            public const float gameStartTomRespawnAnimationDurrationNoEnergySources = .5f;
            // Tom Repsown animation delay on Hard start (game start) 
            public const float gameStartTomRespawnAnimationDelay = 0.5f; // time until drone starts animation


            // Drone repsown time on Soft respawn (in game, after Tom destroyed one)
            public const float normalDroneRespawnAnimationDurration = 4.5f;
            // Drone repsown animation delay on Soft respawn (in game, after Tom destroyed one)
            public const float normalDroneRespawnAnimationDelay = 0;

            // Time until Drone reaches Tom on Hard start when there are NO energy sources
            public const float gameStartDroneAnimationLength = 1.5f;
            // Time until Drone reaches Tom on Hard start when there are no energy sources -- tweak with caution
            public const float gameStartDroneAnimationLengthNoEnergySources = .5f;
            // Drone animation delay on Hard start (game start)
            public const float gameStartDroneAnimationDelay = 0f; // time until drone starts animation      

            public const float sourceInitalizationAnimationDurration = 1f;


            /// <summary>
            /// Delay before checking for Victory or Defeat on a game ending event.  Cheap. Quick fix.
            /// </summary>
            public const float gameEndingEnergyCheckDurration = .2f;

            public const bool showRoleResults = true;

            public const bool devNetworkingEnabled = false;
            public const bool devNetworkingTestEnvironmentEnabled = false;
            public const bool devUseMiniScreenForNetworking = false;


            #region StartungIsh



            public const bool respawnWormInRandomPosition = false;
            public const bool respawnWormInClosestPosition = true;
            public const float wormRespawnTime = 2;
            public const int energyBarPenaltyOnDeathAmount = 100;
            /************************************
                * Energy Variables and setup 
                * * * * * */
            /// <summary>
            /// This bool switches between draining energy over time (on) or when drone killed (off).
            /// </summary>
            public const bool timeEnergyDrain = true;
            /// <summary>
            /// This bool switches between adding time of draining (off) or holding the
            /// time of infection value and adding time of draining to that (off).
            /// </summary>
            public const bool additivetimeEnergyDrain = false;
            /// <summary>
            /// Amount of time after a new source is started to being draining from it.
            /// </summary>
            public const float energyInfectionInitialDelay = .0001f;
            /// <summary>
            /// Amount of additional time between draining energy from a source.
            /// </summary>
            public const float energyInfectionDelay = .1f;
            /// <summary>
            /// Amount of time added to the infected timer when timeEnergyDrain is set to true.
            /// </summary>
            public const float energyAntidoteDelay = .1f;
            /// <summary>
            /// This value is used to determine if the energy should pusle. This does not 
            /// change when the infected timer changes.
            /// </summary>
            public const bool energyPulseOn = true;
            public const float energyPulseAnimTime = 1f;
            /// <summary>
            /// This value is detirmines how often the energy pusles in seconds.
            /// </summary>
            public const float energyPulsePeriod = 3f;
            /// <summary>
            /// This value determines how much energy is gained or lost by either usage or damage.
            /// </summary>
            public const float energyAbsorbAmount = 30;
            public const float energyAbsorbRadiusPadding = 30;
            public const float energGainOnDroneDestroy = 5;
            /// <summary>
            /// Spider respawn enabled or disabled.
            /// </summary>
            public const bool spiderRespawn = true;
            /// <summary>
            /// Spider respawn delay represents the delay between respawns.
            /// </summary>
            public const float spiderRespawnDelay = 20f;
            public const float spiderRespawnDelayEnergy = 5f;

            /// <summary>
            /// Spider respawn start delay represents the delay before the first spawns in.
            /// </summary>
            public const float spiderRespawnStartDelay = 2f;
            /// <summary>
            /// Spider respawn speedup is uses to gradually make the spiders respawn faster
            /// each time they respawn from the death of another spider.
            /// </summary>
            public const float spiderRespawnSpeedup = 12.5f;

            public const float stickyDurationBomb = 1.5f;

            #endregion

            #region Game Skip Reminder

            public const int skipReminderMessageTriggerCount = 4;
            public const double skipReminderMessageDelay = 120;
            public const bool skipReminderMessageUseDelay = true;

            #endregion

            #region Configuration


            #region Config File Defaults

            //Gameplay


            public const bool devValidateSentData = false;

            public const bool devShowAnimatedSpiders = true;
            public const bool devShowBarrierFor1Player = false;
            public const bool devTomBots = false;
            public const bool devUnlimitedEnergyPelets = false;
            public const bool devAllowDrawWithoutFocus = true;


            #endregion


            #endregion

        }

        #region Variables and Setup

        // Our singleton.
        private static GlobalSettings instance;

        /// <summary>
        /// The instance is created on the first call, which loads the level tables and builds the
        /// presets. Every instance member depends on that having happened.
        /// </summary>
        public static GlobalSettings GetInstance()
        {
            if (instance == null)
                instance = new GlobalSettings();

            return instance;
        }

        // Flags used to set if we're in a steam cloud issue or not
        public static bool inSteamCloudConflictState = false;
        public static bool inSteamCloudFailedState = false;
        public static bool inSteamDisconnectedState = false;

        /// <summary>
        /// The globalized setting to enable or disable the Tron Stars Story Mode.
        /// </summary>
        public static bool isStoryMode = false;

        public static bool gameStartupComplete = false;
        public static bool gameClosingOnHandledError = false;
        public static bool isMuted = false;
        public static bool isShowingPauseMenu = false;

        /// <summary>
        /// These are only starting values; a sync replaces them with the chosen preset's modes.
        /// </summary>
        public static Difficulty difficultyMode = Difficulty.Normal;
        public static SpiderSpeed spiderSpeedMode = SpiderSpeed.Normal;
        public static BoardSize boardSizeMode = BoardSize.Normal;
        public static TerritoryPresets currentPreset = TerritoryPresets.VanillaBean;

        /// <summary>
        /// Silver starts at 0 and is not derived from the 500 gold default until the silverEnergy
        /// setter runs with 0, which would then give 300.
        /// </summary>
        private static int _goldenEnergy = 500;
        private static int _silverEnergy = 0;
        #region goldenEnergy
        // Getter and setter for the global goldenEnergy
        /// <summary>
        /// This backing variable houses the value for the establishment of a GOLD level of
        /// multiplayer score. 
        /// </summary>
        /// <return>The gold level value of energy.</return>
        /// <value>This is the value that is input at the day one menu for the variable goldenEnergy.</value>
        public static int goldenEnergy
        {
            get { return _goldenEnergy; }
            set
            {
                _goldenEnergy = value;
            }
        }

        #endregion

        #region silverEnergy
        // Getter and setter for the global silverEnergy
        /// <summary>
        /// This backing variable houses the value for the establishment of a Silver level of
        /// multiplayer score.
        /// </summary>
        /// <return>The Silver level value of energy scored during multiplayer mode.</return>
        /// <value>This variable is set behind the scenes through a GOLD level value.</value>
        public static int silverEnergy
        {
            get { return _silverEnergy; }
            set
            {
                // A zero asks for silver to be derived from the gold value already held. Any other
                // value, negative included, is stored as given. When gold is also 0, the previous
                // silver value is kept, not cleared.
                if (value == 0)
                {
                    // Check to make sure goldenEnergy is actually set
                    if (_goldenEnergy != 0)
                    {
                        // Silver is golden /2 
                        // (Keep it an integer without rounding first)
                        double cal = (double)_goldenEnergy / 2d / 100d;

                        // Math.IEEERemainder rounds the quotient to the nearest integer rather
                        // than truncating it, so the absolute remainder of cal against 2 lands
                        // between 0.4 and 0.6 exactly when the fractional part of cal lies in that
                        // band, whatever its whole part is.
                        double remainder = Math.Abs(Math.IEEERemainder(cal, 2));
                        // The cast truncates, so this holds the whole hundreds of half the gold
                        // value before any bump is applied.
                        _silverEnergy = (int)cal;

                        // This bumps up only when the fraction of cal is roughly 0.4 to 0.6. Any
                        // other fraction is truncated, so this is not ordinary rounding.
                        if (remainder >= 0.4 && remainder <= 0.6)
                        {
                            _silverEnergy++;
                        }

                        // This returns silver to a multiple of 100. Gold 500 gives cal 2.5,
                        // remainder 0.5, so 2 is bumped to 3 and silver is 300. Gold 490 gives
                        // 2.45, which is inside the band, so silver is 300. Gold 550 gives 2.75,
                        // which is outside it, so silver is 200. Gold 600 gives 3.0, so silver is
                        // 300.
                        _silverEnergy *= 100;
                    }
                }
                else
                {
                    _silverEnergy = value;
                }
            }
        }

        #endregion

        #region Screen Height/Width stuffs

        /////////////////////////////////
        // Height and Width for each resolution
        /////////////////////////////////

        // Default it to 720p because yay 
        public static int ScreenWidth = 1280;
        public static int ScreenHeight = 720;

        /// <summary>
        /// Takes the current screen size and returns a 1.0f if standard, and a percentage of the 
        /// screen size if it's not.
        /// </summary>
        public static float ScreenScale
        {
            get
            {
                // Scale follows width only, against a fixed 1280 baseline that does not track the
                // ScreenWidth default. A width of 1920 gives 1.5 and a width of 640 gives 0.5,
                // whatever the height.
                if (ScreenWidth != 1280)
                {
                    // This value is the percentage of the current screen size / the initial set value.
                    return  (float)ScreenWidth / (float)1280;
                }
                // This will reset the value to 1.0f(100% scale) if the screen is 1280 width.
                else { return 1.0f; }
            }
            
        }

        #endregion

        /// <summary>
        /// In Territory the getter always returns true. Elsewhere it returns false unless the
        /// current campaign's states hold an inventedSticky entry, which also covers a null
        /// StoryDataDict or no entry for currentCampaignType. The setter writes only when that
        /// campaign entry exists, so otherwise the value is dropped. A value written during
        /// Territory is stored but never read back there.
        /// </summary>
        public bool inventedSticky
        {
            get
            {
                // Check to see if this value exists.
                if (gameMode != GameMode.Territory)
                {
                    if (DataManagement.CurrentGameData.StoryDataDict != null)
                    {
                        if (DataManagement.CurrentGameData.StoryDataDict.ContainsKey(currentCampaignType))
                        {
                            StoryData targetCampaignData = DataManagement.CurrentGameData.StoryDataDict[currentCampaignType];
                            NameValuePairData targetCampaignProductData = targetCampaignData.States;


                            if (targetCampaignProductData.HasEntry("inventedSticky"))
                            {
                                StoryData tDatas = DataManagement.CurrentGameData.StoryDataDict[currentCampaignType];
                                NameValuePairData tStates = tDatas.States;

                                return tStates.GetValueAsBool("inventedSticky");
                            }
                        }
                    }
                    return false;
                }
                // If this is a Territory game, we return true because all the functionality is turned on when we activate campaign type to
                // be Territory
                else return true;
            }
            set
            {
                // Set the entry.
                if (DataManagement.CurrentGameData.StoryDataDict.ContainsKey(currentCampaignType))
                {
                    // Same deal.
                    DataManagement.CurrentGameData.SetCampaignState(currentCampaignType, "inventedSticky", value);
                }
            }
        }

        /// <summary>
        /// This follows the same rules as inventedSticky, using the inventedEnergySteal entry.
        /// </summary>
        public bool inventedEnergySteal
        {
            get
            {
                // Check to see if this value exists.
                if (gameMode != GameMode.Territory)
                {
                    if (DataManagement.CurrentGameData.StoryDataDict != null)
                    {
                        if (DataManagement.CurrentGameData.StoryDataDict.ContainsKey(currentCampaignType))
                        {
                            StoryData targetCampaignData = DataManagement.CurrentGameData.StoryDataDict[currentCampaignType];
                            NameValuePairData targetCampaignProductData = targetCampaignData.States;


                            if (targetCampaignProductData.HasEntry("inventedEnergySteal"))
                            {
                                StoryData tDatas = DataManagement.CurrentGameData.StoryDataDict[currentCampaignType];
                                NameValuePairData tStates = tDatas.States;

                                return tStates.GetValueAsBool("inventedEnergySteal");
                            }
                        }
                    }
                    return false;
                }
                // If this is a Territory game, we return true because all the functionality is turned on when we activate campaign type to
                // be Territory
                else return true;
            }
            set
            {
                // Set the entry.
                if (DataManagement.CurrentGameData.StoryDataDict.ContainsKey(currentCampaignType))
                {
                    // Same deal.
                    DataManagement.CurrentGameData.SetCampaignState(currentCampaignType, "inventedEnergySteal", value);
                }
            }
        }


        public static int numPlayers = 1;
        public static string playerName = "TOM";
        public static int maxPlayers = 4;

        // Set default lives
        public static int numLivesTotal = 3;

        public static int saveSlotNumber = -1;
        public static int saveSlotNumberPrevious = -1;

        public static float boardScale = 0.55f;
        public static int wormLength = 1;

        public static float defaultGrindingSlowdownPercentPuzzle = 1.25f; // 25% slower while on a line
        public static float defaultGrindingSlowdownPercentTerritory = 1.35f; // 35% slower while on a line

        public static bool defaultSpiderDoubleKill = true; // Spider hit twice to die

        public static bool defaultInfiniteLives = false;

        public static bool defaultOnetimePulse = false;

        public static bool defaultWrapAround = false;

        public static bool defaultEnergyBarActive = false;
        public static bool defaultEnergyBarPenalty = false;

        public static bool defaultSendData = true;

        public static bool defaultEnableVibration = true;
        public static bool defaultEnableFullScreenMode = true;
        public static bool defaultShowInitialBetaMessage = true;
        public static bool defaultCheckVersion = true;
        public static bool defaultFSDisplayAsRecommended = true;
        public static bool defaultMultiplePlayesEnabled = true;

        public static float defaultMusicVolume = 1.5f;
        public static float defaultSoundVolume = 1.5f;

        public static bool isNewData = false;
        public static bool showAudioWarningMessage = false;

        public static bool firstAudioInitalize = false;

        public static bool onetimePulse = false;

        public static bool wrapAround = false;

        public static bool energyBarActive = false;
        public static bool energyBarPenaltyOnDeath = false;
        public static int initialEnergyBarAmount = 250;

        // Used to determine whether to show the elements of the emotional info like the icons in the middle
        // of the energy ring or the eyes that peek over the names of the players.
        public static bool enableEmotionSoundsOnMainMenu = false;

        // Used to disable the loading screen for the integration tests
        public static bool showLoadingScreen = true;

        // The variables that control the game.

        // The dimensions of the game board for Puzzle.dll
        public Vector2 puzzleGameBoardDim = new Vector2(13, 8);
        // The dimensions of the game board in Territory.dll
        public Vector2 territoryGameBoardDim = new Vector2(17, 10);

        /// <summary>
        /// These live values are replaced by SyncGlobalWithModeSettings and updateLevelSettings.
        /// The initializers only hold until one of those runs.
        /// </summary>
        public static int roundDurationInSeconds = 60;
        public static float percentSlugs = 0f;
        public static float percentSpiders = .4f;
        public static int minSpiderSpeed = 100;
        public static int maxSpiderSpeed = 200;
        public static int stickyMax = 2;
        public static float stickyDuration = 4f;
        public static int energySpiderCount = 0;
        public static int indestructableSpiderCount = 0;
        public static float shrapnelVelocity = 300f;
        /// <summary>
        /// Presets pick a shrapnel speed by position in this array: index 0 is 150, 2 is 300, 3 is
        /// 450 and 4 is 900. Reordering or shortening it changes or breaks the presets.
        /// </summary>
        public static float[] shrapnelSpeedlist = new float[] { 150, 225, 300, 450, 900 };

        public static GameMode gameMode = GameMode.Puzzle;
        public static GameHostTypeEnum gameHostType = GameHostTypeEnum.None;

        public static CampaignTypeEnum currentCampaignType = CampaignTypeEnum.SinglePlayerCampaign;



        // Testing variable: When 'true', game will will have special properties designed to simplify testing. 
        public bool testing = false;
        public bool recordInput = false;

        // Random spiders are great for high pressure situations.
        public bool useRandomLevels = false;

        public TerritoryMode territoryMode;
        public bool loadMapData;

        /// <summary>
        /// Bool governing if the cheat mode is enabled (num8 key.)
        /// </summary>
        public static bool cheatMode = false;

        /// <summary>
        /// Bool governing weither the 'work in progress' splash message should be shown once the player reaches a locked level.
        /// </summary>
        public static bool displayWIPwindow = true;

        // The in game font color for Press A message and the actioin ones.
        public static readonly Color standardPressAFontColor = new Color(145, 236, 244);
        public static readonly Color standardPressAFontColorDisabled = new Color(90, 90, 90);

        // Local to schematic player's game scope.
        public static GameScope currentGameScope = GameScope.Local;

        // Colors of the difrernt modes on the campaign schematic screen nodes perSE (for AVNT, not Tron Stars)
        public static readonly Color colorSchematicNormal   = Color.White;
        public static readonly Color colorSchematicLocked   = new Color(189, 218, 216);
        public static readonly Color colorSchematicSkipped  = new Color(136, 090, 138);
        public static readonly Color colorSchematicSkippedSelected = new Color(136, 090, 138);

        public static readonly Color colorSchematicInfected = new Color(150, 255, 001);
        public static readonly Color colorSchematicInfectedSelected = new Color(71, 157, 5);

        // Colors of the different modes on the leaderboard score averages nodes (for Tron stars, not AVNT)
        public static readonly Color colorLeaderboardNormal = new Color(189, 218, 216);
        public static readonly Color colorLeaderboardSkipped = new Color(136, 090, 138);
        public static readonly Color colorLeaderboardInfected = new Color(150, 255, 001);

        // Since we're putting the 'onMainMenu' bool that the Emotion UI checks here, we need to use a debug flag, otherwise we'll
        // hear the UI chime in 'STORY'/'CAMPAIGN' mode, and we don't want that.
        public static bool onMainMenu = false;

        #region Territory mode settings

        private GlobalSettings()
        {
            // Level numbers are 1-based and read back as index minus one, so both modes start on
            // level 1 rather than the array default of 0.
            for (int i = 0; i < currentLevel.Length; i++)
                currentLevel[i] = 1;

            // The puzzle table comes through the screen manager's content pipeline. The first
            // GetInstance call therefore has to come after that content manager can load assets.
            puzzleLevels = ScreenManager.GetInstance().Content.Load<List<Level>>("levels/pL1");
            // territoryLevels and TerritoryMode_Presets exist at this point because C# runs field
            // initializers before the constructor body, even though they are declared further
            // down.
            territoryLevels.Add(
                new Level(
                    new Vector2(17, 10),        // board Dimension
                    120,                          // timer threshold
                    0.0f,                       // slug percentage
                    0.0f,                       // spider percentage
                    100,                        // spider min speed
                    200,                        // spider max speed
                    0,                          // energy spiders
                    0));                        // indestructable spiders
            // descriptionA lines attach to whichever level was added last, so each block of lines
            // has to follow its own Add.
            territoryLevels[territoryLevels.Count - 1].descriptionA.Add("In the beginning, there was easy shit");

            territoryLevels.Add(
                new Level(
                    new Vector2(10, 6),        // board Dimension
                    120,                          // timer threshold
                    0.5f,                       // slug percentage
                    0.0f,                       // spider percentage
                    100,                        // spider min speed
                    200,                        // spider max speed
                    0,                          // energy spiders
                    0));                        // indestructable spiders
            territoryLevels[territoryLevels.Count - 1].descriptionA.Add("OK, so that was a bit ridiculous.");
            territoryLevels[territoryLevels.Count - 1].descriptionA.Add("...this is still somewhat easy.");

            territoryLevels.Add(
                            new Level(
                                new Vector2(12, 7),        // board Dimension
                                120,                          // timer threshold
                                0.4f,                       // slug percentage
                                0.0f,                       // spider percentage
                                100,                        // spider min speed
                                250,                        // spider max speed
                                1,                          // energy spiders
                                0));                        // indestructable spiders
            territoryLevels[territoryLevels.Count - 1].descriptionA.Add("Some spiders are energy hogs.");
            territoryLevels[territoryLevels.Count - 1].descriptionA.Add("If the energy doesn't flow,");
            territoryLevels[territoryLevels.Count - 1].descriptionA.Add("Kill the spider that glows");
            territoryLevels[territoryLevels.Count - 1].descriptionA.Add("(stuck spiders are vulnerable, cause a traffic accident!)");
            territoryLevels.Add(
                            new Level(
                                new Vector2(12, 7),        // board Dimension
                                120,                          // timer threshold
                                0.5f,                       // slug percentage
                                0.0f,                       // spider percentage
                                100,                        // spider min speed
                                250,                        // spider max speed
                                0,                          // energy spiders
                                2));                        // indestructable spiders

            territoryLevels[territoryLevels.Count - 1].descriptionA.Add("Some spiders simply refuse to die");

            territoryLevels.Add(
                new Level(
                    new Vector2(13, 8),        // board Dimension
                    120,                        // timer threshold
                    0.3f,                       // slug percentage
                    0.0f,                       // spider percentage
                    100,                        // spider min speed
                    200,                        // spider max speed
                    1,                          // energy spiders
                    0));                        // indestructable spiders

            territoryLevels.Add(
                new Level(
                    new Vector2(13, 8),        // board Dimension
                    120,                          // timer threshold
                    0.5f,                       // slug percentage
                    0.0f,                       // spider percentage
                    100,                        // spider min speed
                    250,                        // spider max speed
                    2,                          // energy spiders
                    1));                        // indestructable spiders
            territoryLevels.Add(
                new Level(
                    new Vector2(13, 8),        // board Dimension
                    120,                          // timer threshold
                    0.7f,                       // slug percentage
                    0.1f,                       // spider percentage
                    100,                        // spider min speed
                    300,                        // spider max speed
                    0,                          // energy spiders
                    1));                        // indestructable spiders
            territoryLevels.Add(
                new Level(
                    new Vector2(15, 9),        // board Dimension
                    120,                          // timer threshold
                    0.7f,                       // slug percentage
                    0.1f,                       // spider percentage
                    100,                        // spider min speed
                    300,                        // spider max speed
                    1,                          // energy spiders
                    2));                        // indestructable spiders
            territoryLevels.Add(
                new Level(
                    new Vector2(15, 9),        // board Dimension
                    120,                          // timer threshold
                    0.7f,                       // slug percentage
                    0.1f,                       // spider percentage
                    100,                        // spider min speed
                    400,                        // spider max speed
                    2,                          // energy spiders
                    2));                        // indestructable spiders
            territoryLevels.Add(
                new Level(
                    new Vector2(15, 9),        // board Dimension
                    120,                          // timer threshold
                    0.8f,                       // slug percentage
                    0.1f,                       // spider percentage
                    100,                        // spider min speed
                    350,                        // spider max speed
                    0,                          // energy spiders
                    3));                        // indestructable spiders


            // Presets are built exactly once, here. A second call would throw, because
            // Dictionary.Add rejects a key that is already present.
            BuildTerritoryPresets();
        }

        /// <summary> 
        /// ported from modesettings
        /// SetTerritoryPreset applies the preset to the active set of variables.
        /// </summary> 
        public void SetTerritoryPreset(GameSettingsMode gameSettingsMode)
        {
            // The preset always comes from currentPreset, so callers must set that before calling.
            localSettings = TerritoryMode_Presets[currentPreset];

            SyncGlobalWithModeSettings(gameSettingsMode, currentPreset);
        }
        /// <summary>
        /// Copies the existing preset settings and sets them to custom. 
        /// </summary>
        public void CopyAndSetToCustom()
        {

            // Custom is filled field by field from the current preset. Custom's boardSizes list
            // itself is not copied, so the copied boardSizeIndex is looked up in Custom's own
            // list. When currentPreset is already Custom, each line assigns a field to itself.
            TerritoryMode_Presets[TerritoryPresets.Custom].roundDuration = TerritoryMode_Presets[currentPreset].roundDuration;
            TerritoryMode_Presets[TerritoryPresets.Custom].percentSlugs = TerritoryMode_Presets[currentPreset].percentSlugs;
            TerritoryMode_Presets[TerritoryPresets.Custom].percentSpiders = TerritoryMode_Presets[currentPreset].percentSpiders;
            TerritoryMode_Presets[TerritoryPresets.Custom].spiderSpeed = TerritoryMode_Presets[currentPreset].spiderSpeed;

            TerritoryMode_Presets[TerritoryPresets.Custom].numStickyPellets = TerritoryMode_Presets[currentPreset].numStickyPellets;
            TerritoryMode_Presets[TerritoryPresets.Custom].durationStickyPellets = TerritoryMode_Presets[currentPreset].durationStickyPellets;
            TerritoryMode_Presets[TerritoryPresets.Custom].boardSize = TerritoryMode_Presets[currentPreset].boardSize;

            TerritoryMode_Presets[TerritoryPresets.Custom].boardSizeMode = TerritoryMode_Presets[currentPreset].boardSizeMode;
            TerritoryMode_Presets[TerritoryPresets.Custom].spiderSpeedMode = TerritoryMode_Presets[currentPreset].spiderSpeedMode;
            TerritoryMode_Presets[TerritoryPresets.Custom].difficultyMode = TerritoryMode_Presets[currentPreset].difficultyMode;

            TerritoryMode_Presets[TerritoryPresets.Custom].presetMode = TerritoryMode_Presets[currentPreset].presetMode;
            TerritoryMode_Presets[TerritoryPresets.Custom].boardSizeIndex = TerritoryMode_Presets[currentPreset].boardSizeIndex;
            TerritoryMode_Presets[TerritoryPresets.Custom].shrapnelVelocity = TerritoryMode_Presets[currentPreset].shrapnelVelocity;
            TerritoryMode_Presets[TerritoryPresets.Custom].shrapnelSpeedMode = TerritoryMode_Presets[currentPreset].shrapnelSpeedMode;
            // This must stay after the presetMode copy above, which would otherwise leave Custom
            // labelled as the source preset.
            TerritoryMode_Presets[TerritoryPresets.Custom].presetMode = TerritoryPresets.Custom;

            // currentPreset has to switch before SetTerritoryPreset runs, since that method
            // applies whatever currentPreset names.
            currentPreset = TerritoryPresets.Custom;
            this.SetTerritoryPreset(GameSettingsMode.Local);

        }


        /// <summary>
        /// ported from modesettings
        /// SyncGlobalWithModeSettings sets the variables to version in the LocalSettings class.
        /// </summary>
        public void SyncGlobalWithModeSettings(GameSettingsMode settingsMode)
        {
            // This overload always syncs Custom, from the mode's own settings, whatever
            // currentPreset holds.
            SyncGlobalWithModeSettings(settingsMode, TerritoryPresets.Custom);
        }

        public void SyncGlobalWithModeSettings(GameSettingsMode settingsMode, TerritoryPresets mSet)
        {
            ModeSettings targetModeSettings;

            switch (settingsMode)
            {
                case GameSettingsMode.Online:
                    targetModeSettings = onlineSettings;
                    break;
                default:
                    targetModeSettings = localSettings;
                    break;
            }

            // A named preset is read from its own table; Custom is read from the chosen mode's
            // settings, where SetCustomMode and the callers put the custom values.
            if (mSet != TerritoryPresets.Custom)
                targetModeSettings = TerritoryMode_Presets[mSet];

            // These are all of the variables in GlobalSettings.SettingsMode
            roundDurationInSeconds = targetModeSettings.roundDuration;
            // Presets hold whole percentages, while the game values are fractions, hence the
            // division by 100.
            percentSlugs = targetModeSettings.percentSlugs / 100;
            percentSpiders = targetModeSettings.percentSpiders / 100;
            // The max speed is always twice the min before truncation. A spiderSpeed of 1 gives
            // 100 and 200, which match the field defaults.
            minSpiderSpeed = (int)(targetModeSettings.spiderSpeed * 100);
            maxSpiderSpeed = (int)(targetModeSettings.spiderSpeed * 200);
            stickyMax = targetModeSettings.numStickyPellets;
            stickyDuration = targetModeSettings.durationStickyPellets;
            // A single component can be written in place because puzzleGameBoardDim is a field.
            // boardSizeIndex must be a valid index into the preset's boardSizes list, or this
            // throws.
            puzzleGameBoardDim.X = targetModeSettings.boardSizes[targetModeSettings.boardSizeIndex].X;

            // For some stupid reason it has to be this wayTMH
            puzzleGameBoardDim.Y = targetModeSettings.boardSizes[targetModeSettings.boardSizeIndex].Y;
            difficultyMode = targetModeSettings.difficultyMode;
            spiderSpeedMode = targetModeSettings.spiderSpeedMode;
            boardSizeMode = targetModeSettings.boardSizeMode;
            shrapnelVelocity = targetModeSettings.shrapnelVelocity;

            // Vector2 is a struct, so this copies the value. Later writes to puzzleGameBoardDim do
            // not reach territoryGameBoardDim. After a sync, both modes use the preset's board
            // size.
            territoryGameBoardDim = puzzleGameBoardDim;
        }

        /// <summary>
        /// ported from modesettings
        /// Sets all the difficulty options to easier than normal.
        /// </summary>
        public void SetVeryEasyMode(GameSettingsMode settingsMode)
        {
            ModeSettings easySetting = TerritoryMode_Presets[TerritoryPresets.VanillaBean];
            SyncGlobalWithModeSettings(settingsMode, TerritoryPresets.VanillaBean);
        }

        /// <summary>
        /// ported from modesettings
        /// Sets all the difficulty options to easier than normal.
        /// </summary>
        public void SetEasyMode(GameSettingsMode settingsMode)
        {
            ModeSettings easySetting = TerritoryMode_Presets[TerritoryPresets.PanicRoom];
            SyncGlobalWithModeSettings(settingsMode, TerritoryPresets.PanicRoom);
        }

        /// <summary>
        /// ported from modesettings
        /// Sets all the difficulty options to the normal mode.
        /// </summary>
        public void SetNormalMode(GameSettingsMode settingsMode)
        {
            ModeSettings normalSetting = TerritoryMode_Presets[TerritoryPresets.LandGrab];
            SyncGlobalWithModeSettings(settingsMode, TerritoryPresets.LandGrab);
        }

        /// <summary>
        /// ported from modesettings
        /// Sets all the difficulty options to difficult. Not to be confused with the Hard
        ///  preset which is easier than VeryHard. Hard Hard!?!? REALLY?!?!? 
        /// </summary>
        public void SetHardMode(GameSettingsMode settingsMode)
        {
            ModeSettings hardSetting = TerritoryMode_Presets[TerritoryPresets.MineField];
            SyncGlobalWithModeSettings(settingsMode, TerritoryPresets.MineField);
        }

        /// <summary>
        /// ported from modesettings
        /// Sets all the settings to the most dificult possible outside of the custom
        ///  preset.
        /// </summary>
        public void SetVeryHardMode(GameSettingsMode settingsMode)
        {
            ModeSettings veryHardSetting = TerritoryMode_Presets[TerritoryPresets.SilverBullet];
            SyncGlobalWithModeSettings(settingsMode, TerritoryPresets.SilverBullet);
        }

        /// <summary>
        /// ported from modesettings
        /// Sets the difficulty to the settings saved in the local custom node.
        /// </summary>
        public void SetCustomMode(GameSettingsMode settingsMode)
        {
            ModeSettings targetModeSettings, targetCustomModeSettings;

            switch (settingsMode)
            {
                case GameSettingsMode.Online:
                    targetModeSettings = onlineSettings;
                    targetCustomModeSettings = onlineCustomSettings;
                    break;
                default:
                    targetModeSettings = localSettings;
                    targetCustomModeSettings = localCustomSettings;
                    break;
            }

            // This copies the saved custom values into the active settings for the chosen mode.
            // The shrapnel values are not copied.
            targetModeSettings.roundDuration = targetCustomModeSettings.roundDuration;
            targetModeSettings.percentSlugs = targetCustomModeSettings.percentSlugs;
            targetModeSettings.percentSpiders = targetCustomModeSettings.percentSpiders;
            targetModeSettings.spiderSpeed = targetCustomModeSettings.spiderSpeed;

            targetModeSettings.numStickyPellets = targetCustomModeSettings.numStickyPellets;
            targetModeSettings.durationStickyPellets = targetCustomModeSettings.durationStickyPellets;
            targetModeSettings.boardSize = targetCustomModeSettings.boardSize;

            targetModeSettings.boardSizeMode = targetCustomModeSettings.boardSizeMode;
            targetModeSettings.spiderSpeedMode = targetCustomModeSettings.spiderSpeedMode;
            // difficultyMode is forced to Custom rather than taken from the saved values.
            targetModeSettings.difficultyMode = Difficulty.Custom;

            targetModeSettings.boardSizeIndex = targetCustomModeSettings.boardSizeIndex;

            //Sync the rest of the settings.
            SyncGlobalWithModeSettings(settingsMode, TerritoryPresets.Custom);
        }

        /// <summary>
        /// ported from modesettings
        /// Saves the current preset to custom.
        /// </summary>
        public void SaveToCustom(GameSettingsMode settingsMode)
        {
            // just changes the settings to that instead. 
            // used by the custom difficulty setting
            ModeSettings targetModeSettings, targetCustomModeSettings;

            switch (settingsMode)
            {
                case GameSettingsMode.Online:
                    targetModeSettings = onlineSettings;
                    targetCustomModeSettings = onlineCustomSettings;
                    break;
                default:
                    targetModeSettings = localSettings;
                    targetCustomModeSettings = localCustomSettings;
                    break;
            }

            // This is the reverse of SetCustomMode. Difficulty and shrapnel values are not saved.
            targetCustomModeSettings.roundDuration = targetModeSettings.roundDuration;

            targetCustomModeSettings.percentSlugs = targetModeSettings.percentSlugs;
            targetCustomModeSettings.percentSpiders = targetModeSettings.percentSpiders;
            targetCustomModeSettings.spiderSpeed = targetModeSettings.spiderSpeed;

            targetCustomModeSettings.numStickyPellets = targetModeSettings.numStickyPellets;
            targetCustomModeSettings.durationStickyPellets = targetModeSettings.durationStickyPellets;

            targetCustomModeSettings.boardSize = targetModeSettings.boardSize;
            // These two come from the static game values, not from the active settings object, so
            // they reflect whatever was last synced or set.
            targetCustomModeSettings.spiderSpeedMode = spiderSpeedMode;
            targetCustomModeSettings.boardSizeMode = boardSizeMode;

            targetCustomModeSettings.boardSizeIndex = targetModeSettings.boardSizeIndex;
        }

        /// <summary>
        /// ported from modesettings
        /// Sets the difficulty the user selected.
        /// </summary>
        /// <param name="difficulty">Difficulty the user selected from the preset menu</param>
        public void SetDifficulty(Difficulty difficulty, GameSettingsMode settingsMode)
        {
            switch (difficulty)
            {
                case Difficulty.Normal:
                    SetNormalMode(settingsMode);
                    break;

                case Difficulty.Custom:
                    SetCustomMode(settingsMode);
                    break;

                case Difficulty.Easy:
                    SetEasyMode(settingsMode);
                    break;

                case Difficulty.Hard:
                    SetHardMode(settingsMode);
                    break;

                case Difficulty.VeryHard:
                    SetVeryHardMode(settingsMode);
                    break;
                case Difficulty.VeryEasy:
                    SetVeryEasyMode(settingsMode);
                    break;
            }

            // This has to run after the preset is applied, because the sync copies the preset's
            // own difficultyMode over the global one, and every built preset carries Normal. A
            // difficulty with no case above leaves the game values untouched but is still recorded
            // here.
            difficultyMode = difficulty;
        }

        /// <summary>
        /// ported from modesettings
        /// Returns the color corresponding to the difficulty passed in
        /// </summary>
        public Color GetDifficultyColor(Difficulty difficultySetting)
        {
            switch (difficultySetting)
            {
                case Difficulty.Normal:
                    return Color.White;
                case Difficulty.Custom:
                    return Color.RoyalBlue;
                case Difficulty.Hard:
                    return Color.Orange;
                case Difficulty.VeryHard:
                    return Color.Red;
                case Difficulty.Easy:
                    return Color.LightGreen;
                case Difficulty.VeryEasy:
                    return Color.Pink;
            }
            // Any difficulty without a case above falls back to white, the same as Normal.
            return Color.White;
        }

        /// <summary>
        /// Soon to depriciate
        /// Sets the content for the presets
        /// </summary>
        private void BuildTerritoryPresets()
        {
            // This walks the enum from VanillaBean through Custom inclusive, so it relies on those
            // values being contiguous with Custom last. A preset value outside that run gets no
            // entry, and looking it up throws KeyNotFoundException.
            for (TerritoryPresets i = TerritoryPresets.VanillaBean; i < TerritoryPresets.Custom + 1; i = i + 1)
                TerritoryMode_Presets.Add(i, new ModeSettings());

            // Vanilla Bean
            TerritoryMode_Presets[TerritoryPresets.VanillaBean].roundDuration = 60;

            // Fields a preset does not set keep the defaults of a new ModeSettings. VanillaBean
            // and Custom leave boardSize unset.
            TerritoryMode_Presets[TerritoryPresets.VanillaBean].boardSizeIndex = 5;
            TerritoryMode_Presets[TerritoryPresets.VanillaBean].numStickyPellets = 4;
            TerritoryMode_Presets[TerritoryPresets.VanillaBean].shrapnelVelocity = shrapnelSpeedlist[2];

            TerritoryMode_Presets[TerritoryPresets.VanillaBean].difficultyMode = Difficulty.Normal;
            TerritoryMode_Presets[TerritoryPresets.VanillaBean].presetMode = TerritoryPresets.VanillaBean;

            TerritoryMode_Presets[TerritoryPresets.VanillaBean].boardSizeMode = BoardSize.Normal;
            TerritoryMode_Presets[TerritoryPresets.VanillaBean].spiderSpeedMode = SpiderSpeed.Normal;
            TerritoryMode_Presets[TerritoryPresets.VanillaBean].shrapnelSpeedMode = ShrapnelSpeeds.Normal;
            TerritoryMode_Presets[TerritoryPresets.VanillaBean].percentSpiders = 0;
            // End VanillaBean

            // Panic Room
            TerritoryMode_Presets[TerritoryPresets.PanicRoom].roundDuration = 30;

            TerritoryMode_Presets[TerritoryPresets.PanicRoom].boardSizeIndex = 1;
            TerritoryMode_Presets[TerritoryPresets.PanicRoom].numStickyPellets = 4;
            TerritoryMode_Presets[TerritoryPresets.PanicRoom].shrapnelVelocity = shrapnelSpeedlist[3];
            TerritoryMode_Presets[TerritoryPresets.PanicRoom].presetMode = TerritoryPresets.PanicRoom;

            TerritoryMode_Presets[TerritoryPresets.PanicRoom].difficultyMode = Difficulty.Normal;
            TerritoryMode_Presets[TerritoryPresets.PanicRoom].boardSizeMode = BoardSize.Tiny;
            TerritoryMode_Presets[TerritoryPresets.PanicRoom].spiderSpeedMode = SpiderSpeed.Fast;
            TerritoryMode_Presets[TerritoryPresets.PanicRoom].shrapnelSpeedMode = ShrapnelSpeeds.Fast;
            TerritoryMode_Presets[TerritoryPresets.PanicRoom].percentSpiders = 0;
            TerritoryMode_Presets[TerritoryPresets.PanicRoom].boardSize = 0.5f;
            // End Panic Room

            // LandGrab
            TerritoryMode_Presets[TerritoryPresets.LandGrab].roundDuration = 30;

            TerritoryMode_Presets[TerritoryPresets.LandGrab].boardSizeIndex = 9;
            TerritoryMode_Presets[TerritoryPresets.LandGrab].numStickyPellets = 0;
            TerritoryMode_Presets[TerritoryPresets.LandGrab].shrapnelVelocity = shrapnelSpeedlist[2];
            TerritoryMode_Presets[TerritoryPresets.LandGrab].presetMode = TerritoryPresets.LandGrab;

            TerritoryMode_Presets[TerritoryPresets.LandGrab].difficultyMode = Difficulty.Normal;
            TerritoryMode_Presets[TerritoryPresets.LandGrab].boardSizeMode = BoardSize.Huge;
            TerritoryMode_Presets[TerritoryPresets.LandGrab].spiderSpeedMode = SpiderSpeed.Normal;
            TerritoryMode_Presets[TerritoryPresets.LandGrab].shrapnelSpeedMode = ShrapnelSpeeds.Normal;
            TerritoryMode_Presets[TerritoryPresets.LandGrab].percentSpiders = 0;
            TerritoryMode_Presets[TerritoryPresets.LandGrab].boardSize = 1.5f;
            // End LandGrab
            #region MineField
            // MineField
            TerritoryMode_Presets[TerritoryPresets.MineField].roundDuration = 90;

            TerritoryMode_Presets[TerritoryPresets.MineField].boardSizeIndex = 7;
            TerritoryMode_Presets[TerritoryPresets.MineField].numStickyPellets = 8;
            TerritoryMode_Presets[TerritoryPresets.MineField].shrapnelVelocity = shrapnelSpeedlist[0];
            TerritoryMode_Presets[TerritoryPresets.MineField].presetMode = TerritoryPresets.MineField;

            TerritoryMode_Presets[TerritoryPresets.MineField].difficultyMode = Difficulty.Normal;
            TerritoryMode_Presets[TerritoryPresets.MineField].boardSizeMode = BoardSize.Large;
            TerritoryMode_Presets[TerritoryPresets.MineField].spiderSpeedMode = SpiderSpeed.VerySlow;
            TerritoryMode_Presets[TerritoryPresets.MineField].shrapnelSpeedMode = ShrapnelSpeeds.VerySlow;
            TerritoryMode_Presets[TerritoryPresets.MineField].percentSpiders = 0;
            // End MineField
            #endregion

            #region SilverBullet
            // SilverBullet
            TerritoryMode_Presets[TerritoryPresets.SilverBullet].roundDuration = 60;

            TerritoryMode_Presets[TerritoryPresets.SilverBullet].boardSizeIndex = 3;
            TerritoryMode_Presets[TerritoryPresets.SilverBullet].numStickyPellets = 2;
            TerritoryMode_Presets[TerritoryPresets.SilverBullet].shrapnelVelocity = shrapnelSpeedlist[4];
            TerritoryMode_Presets[TerritoryPresets.SilverBullet].presetMode = TerritoryPresets.SilverBullet;

            TerritoryMode_Presets[TerritoryPresets.SilverBullet].difficultyMode = Difficulty.Normal;
            TerritoryMode_Presets[TerritoryPresets.SilverBullet].boardSizeMode = BoardSize.Small;
            TerritoryMode_Presets[TerritoryPresets.SilverBullet].spiderSpeedMode = SpiderSpeed.VeryFast;
            TerritoryMode_Presets[TerritoryPresets.SilverBullet].shrapnelSpeedMode = ShrapnelSpeeds.VeryFast;
            TerritoryMode_Presets[TerritoryPresets.SilverBullet].percentSpiders = 0;
            TerritoryMode_Presets[TerritoryPresets.SilverBullet].boardSize = 1.25f;
            // End SilverBullet
            #endregion

            #region Custom
            // Custom
            TerritoryMode_Presets[TerritoryPresets.Custom].roundDuration = 60;

            TerritoryMode_Presets[TerritoryPresets.Custom].boardSizeIndex = 5;
            TerritoryMode_Presets[TerritoryPresets.Custom].numStickyPellets = 4;
            TerritoryMode_Presets[TerritoryPresets.Custom].shrapnelVelocity = shrapnelSpeedlist[2];
            TerritoryMode_Presets[TerritoryPresets.Custom].presetMode = TerritoryPresets.Custom;

            TerritoryMode_Presets[TerritoryPresets.Custom].difficultyMode = Difficulty.Normal;
            TerritoryMode_Presets[TerritoryPresets.Custom].boardSizeMode = BoardSize.Normal;
            TerritoryMode_Presets[TerritoryPresets.Custom].spiderSpeedMode = SpiderSpeed.Normal;
            TerritoryMode_Presets[TerritoryPresets.Custom].shrapnelSpeedMode = ShrapnelSpeeds.Normal;
            TerritoryMode_Presets[TerritoryPresets.Custom].percentSpiders = 0;
            // End Custom
            #endregion

        }

        /// <summary>
        /// This function updates the variables pertaining to the current game mode (online/local,
        ///  territory/puzzle) after setting a level, for instance with a level transition like in story mode.
        /// </summary>
        /// <param name="levelNum">The new level to update local variables with.</param>
        /// <param name="gameMode">The gameMode to update the variables with.</param>
        public void updateLevelSettings(int levelNum, GameMode gameMode)
        {
            // levelNum is 1-based. 1 reads the first table entry, and 0 or a number past the
            // table's count throws ArgumentOutOfRangeException. Any mode other than Puzzle reads
            // the territory table. The parameter hides the static gameMode, which this method
            // leaves unchanged. Both board dimensions receive the same level value.
            List<Level> levels;

            // Sets the levels either equal to the puzzle levels or territory levels depending on which one the player is using.
            if (gameMode == GameMode.Puzzle)
                levels = puzzleLevels;
            else
                levels = territoryLevels;
            // Sets the settings according to what is present in the level class.
            territoryGameBoardDim = levels[levelNum - 1].boardDimension;
            puzzleGameBoardDim = levels[levelNum - 1].boardDimension;
            roundDurationInSeconds = levels[levelNum - 1].timeLimit;
            percentSlugs = levels[levelNum - 1].slugPercentage;
            percentSpiders = levels[levelNum - 1].spiderPercentage;
            minSpiderSpeed = levels[levelNum - 1].spiderMinSpeed;
            maxSpiderSpeed = levels[levelNum - 1].spiderMaxSpeed;
            // currentLevel has two entries, so only GameMode values whose integer is 0 or 1 are
            // valid here. The number is stored 1-based, because getCurrentLevel subtracts one
            // again.
            currentLevel[(int)gameMode] = levelNum;
            energySpiderCount = levels[levelNum - 1].energySpiderCount;
            indestructableSpiderCount = levels[levelNum - 1].indestructableSpiderCount;
            DataManagement.CurrentGameData.Options["infiniteLives"] = levels[levelNum - 1].infiniteLives;


            energyBarActive = levels[levelNum - 1].energyBarActive;
            // This check must follow the infiniteLives write above. An active energy bar forces
            // both the death penalty and infinite lives, whatever the level table said.
            if (energyBarActive)
            {
                energyBarPenaltyOnDeath = true;
                DataManagement.CurrentGameData.Options["infiniteLives"] = true;
            }

            initialEnergyBarAmount = levels[levelNum - 1].initialEnergyBarAmount;
            // Gold must be stored before silver, because a silver value of 0 is derived from
            // whatever gold holds at that moment.
            goldenEnergy = levels[levelNum - 1].goldenEnergy;

            // When set to 0 in the leve file the silver energy value is calculated.
            silverEnergy = levels[levelNum - 1].silverEnergy;

            onetimePulse = levels[levelNum - 1].onetimePulse;
            wrapAround = levels[levelNum - 1].wrapAround;

            // Override numLivesTotal with the table value
            energyStartTiles = levels[levelNum - 1].engergyStartTiles;
            numLivesTotal = levels[levelNum - 1].numLivesTotal;
        stickyMax = levels[levelNum - 1].stickyMax;
stickyDuration = levels[levelNum - 1].stickyDuration;
        }

        public Level getCurrentLevel()
        {
            // This reads the static gameMode, so the result follows whichever mode was last set
            // globally.
            return getCurrentLevel(gameMode);
        }

        public Level getCurrentLevel(GameMode gameMode)
        {
            // This reads the level number stored for the mode, minus one. Because the constructor
            // starts both modes at 1, it works before any level is chosen, as long as the table is
            // not empty.
            if (gameMode == GameMode.Puzzle)
                return puzzleLevels[currentLevel[(int)gameMode] - 1];
            return territoryLevels[currentLevel[(int)gameMode] - 1];
        }

        /// <summary>
        /// This holds one ModeSettings per preset, filled once by BuildTerritoryPresets. Looking up
        /// a key it did not add throws KeyNotFoundException.
        /// </summary>
        private Dictionary<TerritoryPresets, ModeSettings> TerritoryMode_Presets = new Dictionary<TerritoryPresets, ModeSettings>();

        public bool[] playerNovice = new bool[4];
        public Players activePlayers = new Players();

        // The level number per game mode (1 = level one, 2 = level 2.....)
        public int[] currentLevel = new int[2];
        public List<Level> territoryLevels = new List<Level>();
        public List<Level> puzzleLevels = new List<Level>();

        // Settings object holding online settings.
        public ModeSettings onlineSettings = new ModeSettings();

        // Custom settings for online games.
        public ModeSettings onlineCustomSettings = new ModeSettings();
        // LocalSettings object - input from menu hold here on leaving the options menu, then
        //  copied to the static variables for use in the game.
        public ModeSettings localSettings = new ModeSettings();
        public ModeSettings localCustomSettings = new ModeSettings();

        // Map news currently being shown on the multiplayer lobby screen.
        public MapNews mapNews = MapNews.GetInstance();

        public bool territoryPlayed;

        /// <summary>
        /// This stays null until updateLevelSettings assigns it from a level.
        /// </summary>
        public List<Vector2> energyStartTiles;

        #endregion

        #endregion

    }
}
