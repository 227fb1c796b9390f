/*
 * Keeps a local cache of earned achievements and relays new ones to Steam when the game runs under
 * the Steam host type. Initalize fills the cache by asking Steam about every enum value,
 * AwardAchievement unlocks and records an achievement once, and HasEarnedAchievement answers from
 * the cache. Under any other host type nothing is loaded or unlocked, and every query returns
 * false.
 */
using System;
using System.Linq;
using BRAVITROSteamWrapper;
using System.Collections.Generic;

namespace CircuitGame.GameStateData
{
    public static class AchievementManagement
    {
        /// <summary>
        /// Values are walked by integer from 0 up to EnumMaxMember, and each member's name is sent
        /// to Steam as the achievement name. EnumMaxMember must therefore stay last, and renaming a
        /// member changes the name used.
        /// </summary>
        public enum AchievementTypeEnum
        {
            //---STORY
            CompletedAreaOneSP,
            CompletedAreaOneMP,
            CompletedAreaTwoSP,
            CompletedAreaTwoMP,
            CompletedAreaThreeSP,
            CompletedAreaThreeMP,
            CompletedAreaFourSP,
            CompletedAreaFourMP,
            CompletedAreaFiveSP,
            CompletedAreaFiveMP,
            CompletedAreaSixSP,
            CompletedAreaSixMP,
            EarnedAllGoldSP,
            EarnedAllGoldMP,
            CompleteInfectionSP,
            CompleteInfectionMP,
            //---MULTIPLAYER
            InfectionDomination,
            //---SKILL
            //--SOLO
            EnergyChain5,
            EnergyChain10,
            EnergyChain20,
            ButtEnergyGrab,
            //--MULTIPLAYER            
            KeyboardTrioMP,
            //--SHARED            
            SoftBarrierSwap,
            FullOnBarrierSwap,
            OrbitingEnergy2,
            OrbitingEnergy3,
            OrbitingEnergy4,
            DieOnEntry,
            DestroyAllDrones3_6MP,//destroy all 'drones' except those dropped by an enemy by throwing them into a barrier or perimeter                                    
            BarrierTileTurn,
            FriendBlock, //friendly blocked on eraser (i.e blocked tile destroyed [or multiple] )
            BreakEnergyUI, //destroy 'all' tiles that are about to enter your energy UI
            BeatDevs,
            BeatDevsMP,
            NoEnergyStolen3_04,
            NoEnergyStolen4_05,
            NoEnergyStolen6_05,
            NoGlitchesDropped2_05,
            NoDeaths6_10,
            TerritoryGlitcher,
            TerritoryDestroyer,
            TerritorySurvivor,
            TerritoryTheif,
            TerritorySuicidal,
            AbsolutelyAmazing,
            CodeCruncher,
            Smart68RemoverAdvanced,
            Smart68RemoverMP,
            EnumMaxMember
        }

        #region static vars
        /// <summary>
        /// Filled by Initalize and AwardAchievement, and emptied only by Reset; Initalize appends
        /// without clearing it first.
        /// </summary>
        private static List<AchievementTypeEnum> earnedAchievementList = new List<AchievementTypeEnum>();
        #endregion

        #region Support Methods

        public static void Initalize()
        {
            GameHostTypeEnum hostType = GlobalSettings.gameHostType;
            switch (hostType)
            {
                
                //Achievements APIs
                case GameHostTypeEnum.Steam:
                    {
                        int max = (int)AchievementTypeEnum.EnumMaxMember;

                        for (int i = 0; i < max; i++)
                        {
                            AchievementTypeEnum achTemp = (AchievementTypeEnum)i;
                            string enumString = achTemp.ToString();
                            // Steam knows this one member under a different name; AwardAchievement
                            // applies the same mapping.
                            if (achTemp == AchievementTypeEnum.CompletedAreaOneSP)
                                enumString = "CompletedAreaOne";
                            if (Steam.Stats.HasEarnedAchievement(enumString))
                                earnedAchievementList.Add(achTemp);
                        }

                        break;
                    }
                default:
                    return;
                    
              }
        }
        /// <summary>
        /// An achievement already in the cache is not sent again. The cache entry is added only
        /// after UnlockAchievement returns, so if that call throws, the exception is discarded and
        /// a later call tries again.
        /// </summary>
        public static void AwardAchievement(AchievementTypeEnum achievementType)
        {
            try
            {
                if (!earnedAchievementList.Contains(achievementType))
                {
                    GameHostTypeEnum hostType = GlobalSettings.gameHostType;
                    // Host types other than Steam fall through the switch, so nothing is unlocked
                    // or cached.
                    switch (hostType)
                    {
                        //Achievements APIs
                        case GameHostTypeEnum.Steam:
                            {
                                string enumString = achievementType.ToString();
                                if (achievementType == AchievementTypeEnum.CompletedAreaOneSP)
                                    enumString = "CompletedAreaOne"; 
                                Steam.Stats.UnlockAchievement(enumString);
                                earnedAchievementList.Add(achievementType);
                                break;
                            }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Answers only from the cache, which holds Steam's state as read by Initalize plus any
        /// awards made since.
        /// </summary>
        public static bool HasEarnedAchievement(AchievementTypeEnum achievementType)
        {
            GameHostTypeEnum hostType = GlobalSettings.gameHostType;
            if (hostType == GameHostTypeEnum.Steam)
                return earnedAchievementList.Contains(achievementType);
            else
                return false;
        }

        public static void Reset()
        {
            earnedAchievementList.Clear();
        }
        #endregion

    }
}
