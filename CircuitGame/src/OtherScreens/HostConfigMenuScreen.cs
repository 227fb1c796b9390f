/*
 * Builds a menu of Steam maintenance actions: generating leaderboards, downloading friend scores,
 * deleting the user save file, resetting stats and achievements, clearing leaderboard scores and
 * dumping stats. Most handlers make one call to HostInterface or the Steam wrapper and may report
 * through a MessageBoxScreen pushed onto ScreenManager. Friend scores are downloaded one
 * leaderboard at a time: the menu handler subscribes to the completion event and starts the first
 * request the wrapper accepts. Each completion unsubscribes, records friend scores into
 * LevelRanking, then resubscribes and starts the next. lbIndex, responseCount and scoreCount carry
 * progress across these calls until a summary box is shown.
 */
#region References

using System;
using System.Collections.Generic;
using BRAVITROSteamWrapper;
using CircuitGame;
using CircuitGame.GameStateData;
using Microsoft.Xna.Framework;

#endregion

namespace CircuitGame.OtherScreens
{
    internal class HostConfigMenuScreen : MenuScreen
    {
        #region Fields

        /// <summary>
        /// Completed downloads whose friend list held more than one entry; reset at the start of
        /// each friend-score run.
        /// </summary>
        private int responseCount;
        /// <summary>
        /// Entries other than the host player across those downloads, counted even when the score
        /// is zero or less.
        /// </summary>
        private int scoreCount;

        private List<LeaderboardInfo> leaderboardInfoList;
        /// <summary>
        /// Index of the next leaderboard to request; it advances past every attempted entry,
        /// accepted or not, and is -1 before any run.
        /// </summary>
        private int lbIndex = -1;

        #endregion

        #region Initialization

        /// <summary>
        /// Entries appear in the order they are added, each wired to one Selected handler below.
        /// </summary>
        public HostConfigMenuScreen()
            : base("Steam Tools - Use at Your Own Risk")
        {
            MenuEntry createLBMenuEntry = new MenuEntry("Generate Leaderboards");
            createLBMenuEntry.Selected += createLBMenuEntry_Selected;
            MenuEntries.Add(createLBMenuEntry);

            MenuEntry getFriendScoresMenuEntry = new MenuEntry("Get Friend Scores");
            getFriendScoresMenuEntry.Selected += getFriendScoresMenuEntry_Selected;
            MenuEntries.Add(getFriendScoresMenuEntry);

            MenuEntry deleteUserDataEntry = new MenuEntry("Delete User Data");
            deleteUserDataEntry.Selected += deleteUserDataMenuEntry_Selected;
            MenuEntries.Add(deleteUserDataEntry);

            MenuEntry achievementDataEntry = new MenuEntry("Delete Stats/Achievements");
            achievementDataEntry.Selected += achievementsDataMenuEntry_Selected;
            MenuEntries.Add(achievementDataEntry);

            MenuEntry lbClearDataEntry = new MenuEntry("Clear Leaderboards");
            lbClearDataEntry.Selected += lbClearDataMenuEntry_Selected;
            MenuEntries.Add(lbClearDataEntry);

            MenuEntry statsMenuEntry = new MenuEntry("Get All Stats");
            statsMenuEntry.Selected += getStatsMenuEntry_Selected;
            MenuEntries.Add(statsMenuEntry);

        }

        #endregion

        #region Handle Input

        void deleteUserDataMenuEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            MessageBoxScreen message;

            // Only a successful delete goes on to reset leaderboard scores (with false, unlike
            // Clear Leaderboards which passes true) and Steam stats; a failed delete changes
            // nothing else.
            if (HostInterface.SteamFileSystem.DeleteFile("User.dat"))
            {
                HostInterface.LeaderboardObjects.ResetAllLBScores(false);
                BRAVITROSteamWrapper.Steam.Stats.ResetStatsAndAchievements();
                message = new MessageBoxScreen("File Deleted", false);
            }
            else
            {
                message = new MessageBoxScreen("File Delete Failed", false);
            }
            
            ScreenManager.GetInstance().AddScreen(message, null);
        }

        void achievementsDataMenuEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            // Resets Steam's stats and achievements, then the local AchievementManagement state;
            // no message box is shown.
            BRAVITROSteamWrapper.Steam.Stats.ResetStatsAndAchievements();
            AchievementManagement.Reset();
        }

        void lbClearDataMenuEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            // Same reset as the user-data path but with true, and no confirmation is shown.
            HostInterface.LeaderboardObjects.ResetAllLBScores(true);
        }

        void getStatsMenuEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            Steam.Stats.DumpStatsToConsole();
        }



        void createLBMenuEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            int maxLB = 0;
            //Set to 0 to genreate them all
            HostInterface.BuildSteamLeaderboards(maxLB);



            // The branch depends on maxLB: with maxLB = 5 the box reads "First 5 Leaderboards..."
            // plus the warning, while 0 gives the ALL message.
            MessageBoxScreen message;

            if (maxLB != 0)
            {
                message = new MessageBoxScreen("First " + maxLB.ToString() + " Leaderboards Sent to Steam." +
                    "\r\nThis is an ASYNC call, and it might take a moment before they are ready to be used.\r\n\r\n" +
                    "WARNING: The code is configured to only generate the first " + maxLB.ToString() + " LBs.\r\n\r\n" +
                    "To change this, edit HostConfigMenuScreen and set maxLB to the number of LBs to create.", false);
            }
            else
            {
                message = new MessageBoxScreen("ALL Leaderboards Sent to Steam.\r\nThis is an ASYNC call, and it might take a moment before they are ready to be used.", false);
            }

            ScreenManager.GetInstance().AddScreen(message, null);

        }

        void getFriendScoresMenuEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            // Counters restart for each run so the final summary covers only this run.
            responseCount = 0;
            scoreCount = 0;

            leaderboardInfoList = HostInterface.GetLeaderboardInfoList(0);

            // Subscribed before any request is issued, so a completion raised for the first
            // request reaches the handler.
            Steam.SteamLeaderboardCompletedScoreDownload += new EventHandler<ExternalEventArgs>(Steam_SteamLeaderboardCompletedScoreDownload);

            // lbIndex is incremented on every attempt; the loop stops after the first accepted
            // request. If entries 0 and 1 return false and 2 returns true, lbIndex ends at 3 with
            // one download pending.
            for (lbIndex = 0; lbIndex < leaderboardInfoList.Count;)
            {
                    if (Steam.Leaderboards.DownloadFriendLeaderboardScores(leaderboardInfoList[lbIndex++]))
                    {
                        break;
                    }
            }
        }

        private void Steam_SteamLeaderboardCompletedScoreDownload(object sender, ExternalEventArgs e)
        {
            // Unsubscribing first keeps at most one subscription per pending request; it is added
            // back only if more leaderboards remain.
            Steam.SteamLeaderboardCompletedScoreDownload -= Steam_SteamLeaderboardCompletedScoreDownload;

            if (e != null)
            {
                // A list with one entry or fewer is skipped and not counted in responseCount.
                if (e.requestData.friendScoreList != null && e.requestData.friendScoreList.Count > 1)
                {
                    responseCount++;
                                    
                    foreach (PlayerScoreInfo playerScore in e.requestData.friendScoreList)
                    {
                        // The host's own entry is excluded from both scoreCount and the ranking.
                        if (playerScore.friendSteamID != HostInterface.HostPlayerID)
                        {
                            scoreCount++;

                            // Scores of zero or less are counted but not added to LevelRanking.
                            if (playerScore.score > 0)
                            {
                                LevelRanking.AddUpdatePlayer(
                                    e.requestData.campaignType, (int)e.requestData.levelNum, playerScore.friendName,
                                    LevelRanking.PlayerTypeEnum.SteamPlayer, playerScore.score);
                            }
                        }
                    }
                }
            }
            else
            {
                ScreenManager.GetInstance().AddScreen(new MessageBoxScreen("Error!  The request completed, but the request data couldn't be found.  This is a bug and needs to be addressed.", false), null);
            }

            // lbIndex already points past the request just completed, so reaching the end finishes
            // the run with the handler left unsubscribed.
            if (lbIndex >= leaderboardInfoList.Count)
            {
                ScreenManager.GetInstance().AddScreen(new MessageBoxScreen("Done.  Of the " + responseCount.ToString() + " LBs with friends, " + scoreCount.ToString() + " friend scores were downloaded", false), null);
            }
            else
            {
                Steam.SteamLeaderboardCompletedScoreDownload += new EventHandler<ExternalEventArgs>(Steam_SteamLeaderboardCompletedScoreDownload);
                // Same scan as the menu handler: refused requests are skipped until one is
                // accepted.
                for (; lbIndex < leaderboardInfoList.Count;)
                {
                        if (Steam.Leaderboards.DownloadFriendLeaderboardScores(leaderboardInfoList[lbIndex++]))
                        {
                            break;
                        }

                    // When every remaining request was refused, no completion will follow, so the
                    // handler unsubscribes and shows the summary here.
                    if (lbIndex >= leaderboardInfoList.Count)
                    {
                        Steam.SteamLeaderboardCompletedScoreDownload -= Steam_SteamLeaderboardCompletedScoreDownload;
                        ScreenManager.GetInstance().AddScreen(new MessageBoxScreen("Done.  Of the " + responseCount.ToString() + " LBs with friends, " + scoreCount.ToString() + " friend scores were downloaded", false), null);
                    }
                }
            }

        }

        #endregion

    }
}
