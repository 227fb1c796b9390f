// Stand-in for the Steam wrapper library the game was built against (namespaces BRAVITROSteamWrapper
// and AVNTSteamWrapper), which isn't in the repository. Only the members the game calls. Steam is
// not there: Initialize reports failure, the overlay is never enabled, nothing is found, downloaded,
// written or unlocked, and no event is ever raised. The game runs with host None.
using System;
using System.Collections.Generic;
using CircuitGame;

namespace BRAVITROSteamWrapper
{
    public class Steam
    {
        public DebugMessageFlags debugMessageFlags;

        public event EventHandler SteamOverlayOnEvent;
        public event EventHandler SteamOverlayOffEvent;
        public event EventHandler SteamUserStatsReceivedSuccessEvent;
        public event EventHandler SteamUserStatsReceivedFailedEvent;
        public event EventHandler SteamUserStatsStoredSuccessEvent;
        public event EventHandler SteamUserStatsStoredFailedEvent;
        public event EventHandler SteamLeaderboardFound;
        public event EventHandler SteamLeaderboardInitalizationComplete;

        /// <summary>
        /// Raised when a friend score download finishes.
        /// </summary>
        public static event EventHandler<ExternalEventArgs> SteamLeaderboardCompletedScoreDownload;

        public Steam(bool showConsole)
        {
        }

        /// <summary>
        /// Connects to the Steam client. False: there is no Steam client.
        /// </summary>
        public bool Initialize(DebugMessageFlags debugMessageFlags)
        {
            return false;
        }

        /// <summary>
        /// Runs Steam's callbacks once a frame.
        /// </summary>
        public void Update()
        {
        }

        public static void Shutdown()
        {
        }

        public static UInt32 BRAVITROGetUserAccountID()
        {
            return 0;
        }

        public static UInt32 AVNTGetUserAccountID()
        {
            return 0;
        }

        public string GetPlayersName()
        {
            return null;
        }

        public bool AVNTIsOverlayEnabled()
        {
            return false;
        }

        public void AVNTActivateStatsOverlay()
        {
        }

        public void ShowGlobalLeaderboard(string leaderboardName)
        {
        }

        public void OpenFullGameStorePage(uint appId)
        {
        }

        /// <summary>
        /// Steam Cloud files of the user.
        /// </summary>
        public class FileSystem
        {
            public bool DeleteFile(string fileName)
            {
                return false;
            }

            public string GetUserDataFolder()
            {
                return null;
            }

            public unsafe bool WriteFile(string fileName, byte* data, int length)
            {
                return false;
            }
        }

        public class Leaderboards
        {
            public static void UpdateScore(string leaderboardName, int score, bool forceUpdate)
            {
            }

            /// <summary>
            /// Starts a download of the friends' scores; true when it started and
            /// SteamLeaderboardCompletedScoreDownload will follow.
            /// </summary>
            public static bool DownloadFriendLeaderboardScores(LeaderboardInfo info)
            {
                return false;
            }

            /// <summary>
            /// The handle of a leaderboard already found, 0 for none.
            /// </summary>
            public static UInt64 GetLeaderboardHandleByName(string leaderboardName)
            {
                return 0;
            }

            public void BeginInializeLeaderboards(ref List<LeaderboardInfo> leaderboardInfoList)
            {
            }

            public void DEVFindOrCreateLeaderboardBatch(ref List<string> leaderboardNames)
            {
            }

            public void DEVUploadLeaderboardScore(UInt32 userAccountID, int score)
            {
            }
        }

        public static class Stats
        {
            public static void GetCurrentStats()
            {
            }

            public static bool HasEarnedAchievement(string achievementName)
            {
                return false;
            }

            public static void UnlockAchievement(string achievementName)
            {
            }

            public static void ResetStatsAndAchievements()
            {
            }

            public static void DumpStatsToConsole()
            {
            }
        }
    }

    public class DebugMessageFlags
    {
        public bool enableLBScoreSentMsg;
        public bool enableLBScoreRequestMsg;
    }

    /// <summary>
    /// One campaign leaderboard: its name and the level it ranks.
    /// </summary>
    public class LeaderboardInfo
    {
        public string leaderboardName;
        public uint levelIndex;
        public uint levelNum;
        public CampaignTypeEnum campaignType;

        public LeaderboardInfo()
        {
        }

        public LeaderboardInfo(string leaderboardName, uint levelIndex, uint levelNum, CampaignTypeEnum campaignType)
        {
            this.leaderboardName = leaderboardName;
            this.levelIndex = levelIndex;
            this.levelNum = levelNum;
            this.campaignType = campaignType;
        }
    }

    public class PlayerScoreInfo
    {
        public string friendName;
        public uint friendSteamID;
        public int score;
    }

    /// <summary>
    /// Result of a friend score download.
    /// </summary>
    public class ExternalEventArgs : EventArgs
    {
        public LeaderboardRequestData requestData;
    }

    public class LeaderboardRequestData
    {
        public UInt64 hndle;
        public string leaderboardName;
        public CampaignTypeEnum campaignType;
        public uint levelNum;
        public List<PlayerScoreInfo> friendScoreList;
    }
}

namespace AVNTSteamWrapper
{
    /// <summary>
    /// The same wrapper under its other name: HostInterface's BRAVITROSteamWrapper.Steam object is
    /// called with the AVNT-named members too.
    /// </summary>
    public class Steam : BRAVITROSteamWrapper.Steam
    {
        private Steam()
            : base(false)
        {
        }
    }
}
