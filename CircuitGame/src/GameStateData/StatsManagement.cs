/*
 * Declares a stat enum and an integer table keyed by it. Initalize asks the Steam wrapper for
 * current stats only when gameHostType is Steam; any other host type does nothing.
 */
using System.Collections.Generic;
using static CircuitGame.GlobalSettings;
using CircuitGame.CGInterfaces;
using AVNTSteamWrapper;

namespace CircuitGame.GameStateData
{
    public static class StatsManagement
    {
        #region Properties

        public enum StatTypeEnum
        {
            CompletedLevel,

            /// <summary>
            /// Sits last, so its value equals the number of stats declared above it.
            /// </summary>
            EnumMaxMember
        }

        private static Dictionary<StatTypeEnum, int> statDict = new Dictionary<StatTypeEnum, int>();

        #endregion

        #region Methods

        public static void Initalize()
        {
            switch (GlobalSettings.gameHostType)
            {
                case GameHostTypeEnum.Steam:
                    {
                        Steam.Stats.GetCurrentStats();
                    }
                    break;
            }
        }

        #endregion
    }
}
