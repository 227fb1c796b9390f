/*
 * Connects the game to the Steam platform through a wrapper: it starts the client, runs it each
 * frame, tracks whether the overlay is showing, and builds the fixed list of campaign
 * leaderboards. Update does two jobs each frame: it clears the overlay flag after a delay, and
 * while no level is being played it drives the nested LeaderboardObjects download queue. That
 * queue sends one friend-score download at a time and retries failures. Its completion callback
 * merges the returned scores into a cache keyed by leaderboard handle, then passes ranks to
 * LevelRanking and the mini leaderboard. InitalizeSteam must succeed first, since it creates these
 * objects and subscribes every callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SlimDX;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;


using CircuitGame.GameScreens;
using CircuitGame.GameScreens.BillboardScreens;

using CircuitGame.OtherScreens;



using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;

using BRAVITROSteamWrapper;

namespace CircuitGame.GameStateData
{
    public static class HostInterface
    {
        /// <summary>
        /// Shared suffix of the two campaign-wide leaderboard names; GetLeaderboardInfoList puts
        /// "(SP) " or "(MP) " in front of it.
        /// </summary>
        public const string LB_TOTALSCORE = "Total Scores";

        /// <summary>
        /// Copied into the debug flags handed to the wrapper in InitalizeSteam, so they must be set
        /// before that call to have any effect.
        /// </summary>
        public static bool cmdEnableLBScoreSentMsg = false;
        public static bool cmdEnableLBScoreRequestMsg = false;

        static public Steam                    Steam             = null;
        static public Steam.FileSystem         SteamFileSystem   = null;
        static public Steam.Leaderboards    SteamLeaderboards = null;
        
        /// <summary>
        /// Set at once when the overlay opens, but cleared only changeOverlayToFalseDuration
        /// seconds after it closes; see Update.
        /// </summary>
        public static bool hostOverlayVisible = false; 

        /// <summary>
        /// Account ID of the local user, read once in InitalizeSteam; the download callback
        /// compares each score entry with it to tell the host's own score from friends' scores.
        /// </summary>
        public static UInt32 HostPlayerID = 0;

        /// <summary>
        /// While true, Update skips the leaderboard queue, so no score download starts during play.
        /// </summary>
        public static bool gameIsPlaying = false;

        /// <summary>
        /// Countdown state for the overlay flag: the overlay-off event enables it and resets it to
        /// the full duration, the overlay-on event cancels it, and Update counts it down in
        /// seconds.
        /// </summary>
        private static bool changeOverlayToFalseEnabled = false;
        private static double changeOverlayToFalseTimer = 0;
        private static double changeOverlayToFalseDuration = 0.5;



        /// <summary>
        /// Creates the wrapper, file system and leaderboard objects, then initializes the client
        /// with the debug flags. Only on success does it read the user's ID and name and subscribe
        /// the callbacks; on failure it returns false with no handlers attached, so overlay and
        /// leaderboard events never reach this class.
        /// </summary>
        public static bool InitalizeSteam(bool showConsole)
        {
            HostInterface.Steam = new Steam(showConsole);
            HostInterface.SteamFileSystem = new Steam.FileSystem();
            HostInterface.SteamLeaderboards = new Steam.Leaderboards();

            DebugMessageFlags debugMessageFlags = new DebugMessageFlags { enableLBScoreSentMsg = cmdEnableLBScoreSentMsg, enableLBScoreRequestMsg = cmdEnableLBScoreRequestMsg };

            if (Steam.Initialize(debugMessageFlags))
            {
                Steam.debugMessageFlags = debugMessageFlags;
                HostInterface.HostPlayerID = Steam.BRAVITROGetUserAccountID();

                GlobalSettings.playerName = Steam.GetPlayersName();
                
                HostInterface.Steam.SteamOverlayOnEvent += new EventHandler(steam_SteamOverlayOn);
                HostInterface.Steam.SteamOverlayOffEvent += new EventHandler(steam_SteamOverlayOff);
                HostInterface.Steam.SteamUserStatsReceivedSuccessEvent += new EventHandler(Steam_SteamUserStatsReceivedSuccessEvent);
                HostInterface.Steam.SteamUserStatsReceivedFailedEvent += new EventHandler(Steam_SteamUserStatsReceivedFailedEvent);
                HostInterface.Steam.SteamUserStatsStoredSuccessEvent += new EventHandler(Steam_SteamUserStatsStoredSuccessEvent);
                HostInterface.Steam.SteamUserStatsStoredFailedEvent += new EventHandler(Steam_SteamUserStatsStoredFailedEvent);
                HostInterface.Steam.SteamLeaderboardFound += new EventHandler(Steam_SteamLeaderboardFound);
                
                Steam.SteamLeaderboardInitalizationComplete += new EventHandler(Steam_SteamLeaderboardInitalizationComplete);

                HostInterface.LeaderboardObjects.Initialize();


                return true;
            }

            return false;
        }

        /// <summary>
        /// Called every frame; does nothing until InitalizeSteam has created the client.
        /// </summary>
        public static void Update(GameTime gameTime)
        {
            if (HostInterface.Steam != null)
            {
                HostInterface.Steam.Update();
                
                if (gameIsPlaying == false)
                {
                    HostInterface.LeaderboardObjects.Update(gameTime);
                }

                //HOST OVERLAY FLAG ON 
                //simulates a delay in turning off the visability flag 
                //useful when shift-tab'ing out of steam overlay, and need time for 
                //keyboard handles to come back into game
                if (changeOverlayToFalseEnabled == true)
                {
                    // Example: with the 0.5 s duration at 60 frames per second (about 0.0167 s
                    // each), the flag clears after about 30 frames; an overlay-on event in between
                    // cancels the countdown and the flag stays true.
                    changeOverlayToFalseTimer -= gameTime.ElapsedGameTime.TotalSeconds;

                    if (changeOverlayToFalseTimer <= 0)
                    {
                        changeOverlayToFalseEnabled = false;
                        hostOverlayVisible = false;
                    }
                }
            }
        }




        /// <summary>
        /// Starts initialization of the whole catalogue (maxLB 0 means no cap, so 110 entries),
        /// only for the Steam host type.
        /// </summary>
        public static void InitalizeLeaderboards()
        {
            if (GlobalSettings.gameHostType == GameHostTypeEnum.Steam)
            {
                //CAMPAIGN LEADERBOARDS - 1 TOTAL SCORES AND N LEVELS
                List<LeaderboardInfo> leaderboardInfoList = HostInterface.GetLeaderboardInfoList(0);

                HostInterface.SteamLeaderboards.BeginInializeLeaderboards(ref leaderboardInfoList);
            }
        }

        /// <summary>
        /// Collects up to 14 leaderboard names from the map nodes and asks the wrapper to find or
        /// create each of them; runs only for the Steam host type.
        /// </summary>
        public static void BuildSteamLeaderboardsFromAreaMapData(ref AreaMapData mapdata)
        {
            if (GlobalSettings.gameHostType == GameHostTypeEnum.Steam)
            {
                List<string> leaderboardNameList = HostInterface.GetLeaderboadNameListFromMapData(14, ref mapdata);

                HostInterface.SteamLeaderboards.DEVFindOrCreateLeaderboardBatch(ref leaderboardNameList);
            }
            
        }

        /// <summary>
        /// Builds the capped catalogue and passes on just the names. The cap counts only per-level
        /// boards, so the two total-score boards always come on top: maxLB 5 yields 7 names.
        /// </summary>
        public static void BuildSteamLeaderboards(int maxLB)
        {
            if (GlobalSettings.gameHostType == GameHostTypeEnum.Steam)
            {
                //advanced builder with level rank
                List<LeaderboardInfo> leaderboardInfoList = HostInterface.GetLeaderboardInfoList(maxLB);

                //convert to basic builder
                List<string> leaderboardNames = new List<string>(leaderboardInfoList.Count);
                for (int i = 0; i < leaderboardInfoList.Count; i++)
                {
                    leaderboardNames.Add(leaderboardInfoList[i].leaderboardName);
                }

                HostInterface.SteamLeaderboards.DEVFindOrCreateLeaderboardBatch(ref leaderboardNames);
                
            }
        }

        /// <summary>
        /// Walks every area except AreaBillboard and None and takes each node's leaderboardName in
        /// dictionary order, skipping areas whose node list is null. A maxLB of 0 or less means no
        /// cap; otherwise the inner and outer checks both break once count reaches maxLB, so at
        /// most maxLB names come back.
        /// </summary>
        private static List<string> GetLeaderboadNameListFromMapData(int maxLB, ref AreaMapData mapdata)
        {
            List<string> leaderboardInfoList = new List<string>();
            #region A.  for each area in mapdata

            //loop through all areaNodes and turn them into LeaderboardInfo objects
            int count = 0; /// only make maxLB of these

            foreach (KeyValuePair<Area, List<MapNode>> val in mapdata.areaNodes)
            {
                if ((val.Key != Area.AreaBillboard) && (val.Key != Area.None))
                {
                    if (val.Value != null)
                    {
                        foreach (MapNode m in val.Value)
                        {
                            leaderboardInfoList.Add(m.leaderboardName);

                            count++;

                            if ((maxLB > 0) && (count >= maxLB))
                                break;
                        }
                    }
                }

                if ((maxLB > 0) && (count >= maxLB))
                    break;
            }

            #endregion // A  for each area in mapdata

            return leaderboardInfoList;

        }

        /// <summary>
        /// Builds the fixed catalogue: the SP and MP total-score boards first, then for each
        /// campaign type the levels of areas 1 to 6, with 4 levels in the first area and 10 in each
        /// of the other five. With maxLB 0 that is 2 + 2 × (4 + 5 × 10) = 110 entries. A positive
        /// maxLB stops after that many level entries; the two totals are not counted.
        /// </summary>
        public static List<LeaderboardInfo> GetLeaderboardInfoList(int maxLB)
        {
            List<LeaderboardInfo> leaderboardInfoList = new List<LeaderboardInfo>();

            //SP Option  (1 leaderboard)
            leaderboardInfoList.Add(
                new LeaderboardInfo(
                    "(SP) " + HostInterface.LB_TOTALSCORE, 
                    0,
                    0,
                    CampaignTypeEnum.SinglePlayer)
                );

            //MP Option (1 leaderboard)
            leaderboardInfoList.Add(
                new LeaderboardInfo(
                    "(MP) " + LB_TOTALSCORE,
                    0, 
                    0,
                    CampaignTypeEnum.MultyPlayer)
                );


            #region A.  for each SP and each MP
            int count = 0; /// only make maxLB of these
            for (int i = 0; i < 2; i++)
            {
                // The loop index is cast straight to CampaignTypeEnum, so the values 0 and 1
                // select the two campaign types; the name prefix is (MP) for MultyPlayer and (SP)
                // for the other.
                CampaignTypeEnum campaignType = (CampaignTypeEnum)i;

                string postFix = string.Empty;
                if (campaignType == CampaignTypeEnum.MultyPlayer)
                    postFix = "(MP)";
                else 
                    postFix = "(SP)";

                //split each area by area
                for (int areaI = 1; areaI < 7; areaI ++)
                {
                    string nextArea = AreaMap.ConvertAreaToFriendlyString((Area)areaI);
                    int numOfLevels = 10;  //Area 1 has 4 levels
                    if (areaI == 1)
                        numOfLevels = 4;


                    for (int areLevelI = 0; areLevelI < numOfLevels; areLevelI++)
                    {
                        // Zero-padded area.level code: areaI 1 and areLevelI 2 give "01.03", so a
                        // name reads like "(SP) <area name>: 01.03".
                        string v = areaI.ToString().PadLeft(2, '0') + "." + (areLevelI + 1).ToString().PadLeft(2, '0');

                        // The first number stored is the 1-based level within its area; the second
                        // is the level number that AreaLevels looks up from area, campaign type
                        // and zero-based index.
                        leaderboardInfoList.Add(new LeaderboardInfo(postFix + " " + nextArea + ": " + v,
                                                                   (UInt32)(areLevelI + 1),
                                                                   (UInt32)AreaMapData.AreaLevels.GetLevelNum((Area)areaI, campaignType, areLevelI),
                                                                   campaignType));

                        count++;

                        if ((maxLB > 0) && (count >= maxLB))
                            break;
                    }

                    if ((maxLB > 0) && (count >= maxLB))
                        break;
                }

                if ((maxLB > 0) && (count >= maxLB))
                    break;
            }

            #endregion // end for each SP, MP

            return leaderboardInfoList;
        }



        static void Steam_SteamUserStatsStoredSuccessEvent(object sender, EventArgs e)
        {
            
        }

        static void Steam_SteamUserStatsStoredFailedEvent(object sender, EventArgs e)
        {
            
        }

        static void Steam_SteamUserStatsReceivedSuccessEvent(object sender, EventArgs e)
        {
            
        }

        static void Steam_SteamUserStatsReceivedFailedEvent(object sender, EventArgs e)
        {
            
        }

        static void Steam_SteamLeaderboardInitalizationComplete(object sender, EventArgs e)
        {
        }

        static void Steam_SteamLeaderboardFound(object sender, EventArgs e)
        {
            // Each leaderboard-found notification uploads a score of 999 under the current user's
            // account ID.
            HostInterface.SteamLeaderboards.DEVUploadLeaderboardScore(Steam.BRAVITROGetUserAccountID(), 999);
        }


        /// <summary>
        /// Called when the steam overlay is "on"
        /// </summary>
        static void steam_SteamOverlayOn(object sender, EventArgs e)
        {
            hostOverlayVisible = true;
            changeOverlayToFalseEnabled = false;
        }

        /// <summary>
        /// Called when the steam overlay is "off"
        /// </summary>
        static void steam_SteamOverlayOff(object sender, EventArgs e)
        {
            // The flag is not cleared here; this arms the countdown that Update runs, and every
            // off event restarts it at the full duration.
            changeOverlayToFalseEnabled = true;
            changeOverlayToFalseTimer = changeOverlayToFalseDuration;
        }

        /// <summary>
        /// Keeps a cache of friend scores per leaderboard and a first-in, first-out queue of
        /// download requests. Only one download is in flight at a time: isDownloading is set when
        /// the wrapper accepts a request and cleared by the completion callback.
        /// </summary>
        public static class LeaderboardObjects
        {
            static public bool isDownloading = false;

            //leaderboard name -> dictonary of leaderboard scores
            private static Dictionary<UInt64, LeaderboardState> leaderboardScoreDict = new Dictionary<UInt64,LeaderboardState>();
            /// <summary>
            /// Cache entry per leaderboard handle. Because it is a struct, a copy read from the
            /// dictionary changes the stored entry only once it is assigned back, which the merge
            /// loop does; scoreDict is a reference, so entries added to it reach the cached
            /// dictionary directly.
            /// </summary>
            struct LeaderboardState
            {
                public LeaderboardInfo info;
                public DateTime lastUpdated;

                public Dictionary<UInt32, PlayerScoreInfo> scoreDict; //steam player ID as key

                public void UpdateTime()
                {
                    lastUpdated = DateTime.Now;
                }
            }

            /** QUEUE **/
            private const int MAX_ATTEMPT = 5;
            /// <summary>
            /// After a failed request the item waits this many seconds before it can be tried
            /// again. With MAX_ATTEMPT 5, an item gets at most five tries, the last at least 40
            /// seconds after the first, and is then dropped.
            /// </summary>
            private const int RETRY_DELAY_SEC = 10;

            /** UPDATE TIMERS **/
            private const int LB_ACTIVE_STALE_MIN = 2;  //stale if not updated in 2 minutes

            private const int LB_LAZY_STALE_MIN = 10;  //timeout for no active leaderboard requests, but need to update it anyway
            /// <summary>
            /// Example: once the queue has been empty for 3 minutes of game time with no download
            /// running, only the cached boards last updated 10 or more minutes ago are queued
            /// again.
            /// </summary>
            private const int LB_IDLE_DELAY_MIN = 3;      //stale if not updated in X minutes, but not utilized (viewed)

            /// <summary>
            /// Created by StartDownloadingScores; AddLBRequestToQueue uses it without a null check,
            /// so that call must come first.
            /// </summary>
            private static Queue<QueuedItem> leaderboardRequestQueue = null;
            /// <summary>
            /// Dequeue returns a copy, so Update changes attempts and readyTime on that copy and
            /// enqueues it again rather than editing the queue in place.
            /// </summary>
            struct QueuedItem {
                public int attempts;
                public DateTime readyTime;
                public LeaderboardInfo info;

                public QueuedItem(DateTime readyTime, LeaderboardInfo info)
                {
                    this.attempts = 0;
                    this.readyTime = readyTime;
                    this.info = info;
                }
            }

            /// <summary>
            /// Catalogue set by StartDownloadingScores; the download callback searches it by name
            /// to attach a LeaderboardInfo to a handle cached for the first time.
            /// </summary>
            private static List<LeaderboardInfo> leaderboardInfoList = null;

            /// <summary>
            /// Minutes of game time counted while the queue is empty and nothing is downloading;
            /// reset to zero whenever either condition stops holding.
            /// </summary>
            private static double idleTimer = 0;

            /// <summary>
            /// Hooks the completion callback, the only place where isDownloading returns to false;
            /// without it the queue would stall after its first accepted request.
            /// </summary>
            public static void Initialize()
            {
                Steam.SteamLeaderboardCompletedScoreDownload += new EventHandler<ExternalEventArgs>(Steam_SteamLeaderboardCompletedScoreDownload);
            }

            /// <summary>
            /// Called once at game start up.  Should be called before any calls to updateScores. Initalizes request queue and
            /// will download all available leaderboard info.
            /// </summary>
            static public void StartDownloadingScores()
            {
                if (isDownloading == true)
                {
                    throw new Exception("StartDownloadingScores() assumes it's the first download request.  But isDownloading = true, indicating another score request has already been made.  Make sure to only call StartDownloadingScores() once per game session, and for it to be the first LB score download call.");
                }

                //get list of leaderboards
                leaderboardInfoList = HostInterface.GetLeaderboardInfoList(0);

                if (leaderboardRequestQueue == null)
                    leaderboardRequestQueue = new Queue<QueuedItem>();

                //queue them up
                foreach (LeaderboardInfo info in leaderboardInfoList)
                {
                    // Every item is ready at once, but Update starts at most one per frame and
                    // then waits for that download's callback, so the 110 boards are fetched one
                    // after another.
                    QueuedItem item = new QueuedItem(DateTime.Now, info);
                    leaderboardRequestQueue.Enqueue(item);
                }
            }

            /// <summary>
            /// Will manage leaderboard request queue and attempt every X loops.
            /// </summary>
            public static void Update(GameTime gameTime)
            {
                // While a download is in flight nothing else is sent, and the idle timer stays at
                // zero.
                if (isDownloading == true)
                {
                    idleTimer = 0;
                    return;
                }

                if (leaderboardRequestQueue != null)
                {
                    if (leaderboardRequestQueue.Count > 0)
                    {
                        idleTimer = 0;
                        // Only the head is checked; if it is waiting out a retry delay, the items
                        // behind it wait too, even if they are ready.
                        if (DateTime.Compare(leaderboardRequestQueue.Peek().readyTime, DateTime.Now) <= 0)
                        {
                            QueuedItem i = leaderboardRequestQueue.Dequeue();
                            LeaderboardInfo info = i.info;

                            // A true return means the request was accepted and the callback will
                            // come later; false counts as a failed attempt.
                            if (BRAVITROSteamWrapper.Steam.Leaderboards.DownloadFriendLeaderboardScores(info) == true)
                            {
                                isDownloading = true;
                            }
                            else
                            {
                                i.attempts++;
                                // After the fifth failure the item is not queued again, and its
                                // board is not requested until something else adds it.
                                if (i.attempts < MAX_ATTEMPT)
                                {
                                    i.readyTime = DateTime.Now.AddSeconds(RETRY_DELAY_SEC);
                                    leaderboardRequestQueue.Enqueue(i);
                                }
                            }
                        }
                    }
                    else //Periodic Leaderboard Score Data Refresh (or update)
                    {
                        idleTimer += gameTime.ElapsedGameTime.TotalMinutes;
                        if (idleTimer >= LB_IDLE_DELAY_MIN)
                        {
                            idleTimer = 0;
                            // Only boards already in the cache are swept; a board that never
                            // downloaded successfully is not queued again here.
                            foreach (KeyValuePair<UInt64, LeaderboardState> vp in leaderboardScoreDict)
                            {
                                if (DateTime.Now.Subtract(vp.Value.lastUpdated).TotalMinutes >= LB_LAZY_STALE_MIN)
                                {
                                    AddLBRequestToQueue(vp.Value.info);
                                }
                            }
                        }
                        
                    }
                }
            }

            /// <summary>
            /// Checks whether the locally cached scores of a leaderboard are current.  If they are stale or a host refresh is forced,
            /// a download request is queued.  isFailure is set True if the leaderboard is not known locally.
            /// </summary>
            /// <param name="leaderboardName">Lb name to check</param>
            /// <param name="forceGetFromHost">True to bypass local cached lb scores and get it from host</param>
            /// <param name="isFailure">True if no cached scores exist for the leaderboard</param>
            /// <returns>True if the cached scores are current, False if they are being refreshed or not available</returns>
            public static bool RefreshLeaderboardScores(string leaderboardName, bool forceGetFromHost, out bool isFailure)
            {
                isFailure = false;

                //local search
                UInt64 hndle = BRAVITROSteamWrapper.Steam.Leaderboards.GetLeaderboardHandleByName(leaderboardName);
                // A handle of 0, or one never cached, sets isFailure and queues nothing. Example:
                // if the cache was updated 90 seconds ago, 1.5 < 2 minutes, so the method returns
                // true with no request. At 2 minutes or more, or when forced, the board is queued
                // (once, by name) and false is returned until a later call finds fresh data.
                if ((hndle > 0) && (leaderboardScoreDict.ContainsKey(hndle) == true))
                {
                    LeaderboardState state = leaderboardScoreDict[hndle];
                    if (forceGetFromHost == true || DateTime.Now.Subtract(state.lastUpdated).TotalMinutes >= LB_ACTIVE_STALE_MIN)
                    {
                        AddLBRequestToQueue(state.info);
                        return false;

                    }
                    else
                    {
                        return true;
                    }
                    
                    

                }
                else
                {
                    isFailure = true;
                    return false;
                }
            }

            /// <summary>
            /// Adds the request only if it's not in the queue already
            /// </summary>
            /// <param name="leaderboardInfo"></param>
            private static void AddLBRequestToQueue(LeaderboardInfo leaderboardInfo)
            {

                if (leaderboardRequestQueue.Count > 0)
                {
                    //already queued?
                    foreach (QueuedItem q in leaderboardRequestQueue)
                    {
                        // Duplicates are found by name with a linear scan; a new request joins the
                        // tail of the queue with a ready time of now.
                        if (q.info.leaderboardName == leaderboardInfo.leaderboardName)
                            return;
                    }
                }

                //add it
                QueuedItem i = new QueuedItem(DateTime.Now, leaderboardInfo);
                leaderboardRequestQueue.Enqueue(i);
            }

            /// <summary>
            /// Resets the active players to a single player 0, then sends a score of 0 with a third
            /// argument of true for every one of the 110 catalogue boards.
            /// </summary>
            public static void ResetAllLBScores(bool includeUnbeaten)
            {
                GlobalSettings.GetInstance().activePlayers.Clear();
                GlobalSettings.GetInstance().activePlayers.AddPlayer(0);

                AreaMapData map = AreaMapData.GetInstance();
                List<LeaderboardInfo> leaderboardInfoList = HostInterface.GetLeaderboardInfoList(0);
                foreach (LeaderboardInfo info in leaderboardInfoList)
                {
                    BRAVITROSteamWrapper.Steam.Leaderboards.UpdateScore(info.leaderboardName, 0, true);
                }
            }

            /// <summary>
            /// Callback for score request.  Updates leaderboardScoreDict
            /// </summary>
            static void Steam_SteamLeaderboardCompletedScoreDownload(object sender, ExternalEventArgs e)
            {
                if ((e != null) && (e.requestData.friendScoreList != null))
                {
                    //given list is in incorrect "rank" order, drop it into a dict based on steamID
                    Dictionary<UInt32, PlayerScoreInfo> newDict = new Dictionary<UInt32, PlayerScoreInfo>();
                    foreach (PlayerScoreInfo i in e.requestData.friendScoreList)
                    {
                        // Dictionary.Add throws if the same friendSteamID appears twice in one
                        // list.
                        newDict.Add(i.friendSteamID, i);
                    }

                    //use steam LBID as key, but dont' store it inside value
                    if (leaderboardScoreDict.ContainsKey(e.requestData.hndle) == false)  //"create" if needed
                    {
                        // If no catalogue entry has this name, the state is cached with a default
                        // LeaderboardInfo.
                        LeaderboardInfo l = new LeaderboardInfo();
                        foreach (LeaderboardInfo info in leaderboardInfoList)
                        {
                            if (info.leaderboardName == e.requestData.leaderboardName)
                            {
                                l = info;
                                break;
                            }
                        }

                        LeaderboardObjects.LeaderboardState state = new LeaderboardState
                        {
                            info = l,
                            lastUpdated = DateTime.Now,
                            scoreDict = newDict,
                        };
                        leaderboardScoreDict.Add(e.requestData.hndle, state);
                    }
                    else
                    {
                        leaderboardScoreDict[e.requestData.hndle].UpdateTime();
                        // Merges rather than replaces: players in the new list are added or
                        // overwritten, and players missing from it keep their cached scores.
                        foreach (KeyValuePair<UInt32, PlayerScoreInfo> vp in newDict)
                        {
                            LeaderboardObjects.LeaderboardState state = leaderboardScoreDict[e.requestData.hndle];
                            if (state.scoreDict.ContainsKey(vp.Key) == false)   //"create" player
                            {
                                state.scoreDict.Add(vp.Key, vp.Value);
                            }
                            else  //sub in new score info
                            {
                                state.scoreDict[vp.Key] = vp.Value;
                            }

                            state.lastUpdated = DateTime.Now;

                            // The updated copy is written back on each pass, because
                            // LeaderboardState is a struct.
                            leaderboardScoreDict[e.requestData.hndle] = state;
                        }
                    }

                    // Ranks are assigned from the cached scores, highest score first.
                    newDict = leaderboardScoreDict[e.requestData.hndle].scoreDict;

                    //update local persistent data
                    int rank = 1;
                    // Ranks come from the merged cache sorted by score, highest first, and every
                    // entry takes a rank, including the host and zero scores. Example: A 500, host
                    // 300, B 0 gives A rank 1, which is added to LevelRanking; the host rank 2,
                    // stored as the external rank; and B rank 3, skipped because its score is 0.
                    foreach (KeyValuePair<UInt32, PlayerScoreInfo> vp in newDict.OrderByDescending(p => p.Value.score))
                    {
                        PlayerScoreInfo lbps = vp.Value;
                        if (lbps.friendSteamID != HostInterface.HostPlayerID)
                        {
                            if (lbps.score > 0)
                            {
                                LevelRanking.AddUpdatePlayer(e.requestData.campaignType, (int)e.requestData.levelNum, lbps.friendName, LevelRanking.PlayerTypeEnum.SteamPlayer, lbps.score, rank);
                            }
                        }
                        else
                        {
                            LevelRanking.SetPlayersExternalRank(e.requestData.campaignType, (int)e.requestData.levelNum, lbps.friendName, rank);
                        }

                        rank++;
                    }

                    //refresh mini leaderboard
                    if (((BillboardManager.miniLeaderboardComponent != null) &&
                        (BillboardManager.miniLeaderboardComponent.currentMapNode != null)) &&
                        (BillboardManager.miniLeaderboardComponent.currentMapNode.levelNumberToLoad == e.requestData.levelNum))
                    {
                        // Redrawn only when the mini leaderboard is showing the level this
                        // download was for.
                        BillboardManager.miniLeaderboardComponent.Refresh(false);
                    }
                }

                // Cleared even when e or its list is null, so an empty or failed result does not
                // stall the queue.
                isDownloading = false;

                //remove refreshing icon
                global::CircuitGame.HelperRoutines.CommonScreenLoads.HideRefreshingIcon();
            }

        }
    }
}
