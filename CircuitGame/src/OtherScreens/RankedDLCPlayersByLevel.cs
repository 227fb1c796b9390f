/*
 * Keeps an in-memory leaderboard for each campaign type and level. LevelRanking routes every call
 * through a nested dictionary to one RankedPlayers per level. That object holds each Player both
 * by lookup key and in a score-sorted list whose ranks are renumbered after every add or update.
 * Filler entries with recognised names are stored under fixed keys, so the dev-score lookup can
 * find them later. TryGetSinglePlayerRankingList copies one level's list and cuts it to at most
 * eight rows around the controlling player. Player caches its score as text plus a measured
 * origin, so a screen font must exist before any Player is built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CircuitGame.GameScreens;
using QuabeTo;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CircuitGame.OtherScreens
{
    /// <summary>
    /// Process-wide cache of rankings; every public method here reads or writes the shared
    /// RankedPlayersByLevel map.
    /// </summary>
    static class LevelRanking
    {
        public static void AddUpdatePlayer(CampaignTypeEnum CampaignType, int LevelNum, string PlayerName, PlayerTypeEnum playerType, int Score)
        {
            LevelRanking.AddUpdatePlayer(CampaignType, LevelNum, PlayerName, playerType, Score, 0);
        }

        /// <summary>
        /// Creates the campaign and level entries on first use, so callers never need to register a
        /// level before adding scores. An ExternalRank of 0 means no external rank, which is what
        /// the shorter overload passes.
        /// </summary>
        public static void AddUpdatePlayer(CampaignTypeEnum CampaignType, int LevelNum, string PlayerName, PlayerTypeEnum playerType, int Score, int ExternalRank)
        {
            if (! LevelRanking.RankedPlayersByLevel.ContainsKey(CampaignType))
            {
                LevelRanking.RankedPlayersByLevel.Add(CampaignType, new Dictionary<int, RankedPlayers>());
            }
            // make sure we have the level entry
            if (! LevelRanking.RankedPlayersByLevel[CampaignType].ContainsKey(LevelNum))
            {
                LevelRanking.RankedPlayersByLevel[CampaignType].Add(LevelNum, new RankedPlayers());
            }

            // cache the entry
            RankedPlayersByLevel[CampaignType][LevelNum].AddUpdatePlayer(PlayerName, playerType, Score, ExternalRank);

        }


        /// <summary>
        /// Does nothing when the campaign or level has never been seen, rather than creating empty
        /// entries the way AddUpdatePlayer does.
        /// </summary>
        public static void SetPlayersExternalRank(CampaignTypeEnum CampaignType, int LevelNum, string PlayerName, int ExternalRank)
        {
            if (LevelRanking.RankedPlayersByLevel.ContainsKey(CampaignType) &&
                LevelRanking.RankedPlayersByLevel[CampaignType].ContainsKey(LevelNum))
            {
                LevelRanking.RankedPlayersByLevel[CampaignType][LevelNum].SetPlayersExternalRank(PlayerName, ExternalRank);
            }
        }

        /// <summary>
        /// Drops every campaign and level at once; unlike ClearThisPlayer, filler and other players
        /// go too.
        /// </summary>
        public static void Clear()
        {
            LevelRanking.RankedPlayersByLevel.Clear();
        }

        /// <summary>
        /// Walks every campaign and level and removes the local player from each, leaving other
        /// players and their stored ranks as they were.
        /// </summary>
        public static void ClearThisPlayer()
        {

            if (RankedPlayersByLevel != null && RankedPlayersByLevel.Count > 0)
            {
                foreach (KeyValuePair<CampaignTypeEnum, Dictionary<int, RankedPlayers>> item in RankedPlayersByLevel)
                {
                    if (item.Value != null)
                    {
                        if (item.Value.Count > 0)
                        {
                            foreach (KeyValuePair<int, RankedPlayers> item2 in item.Value)
                            {
                                RankedPlayers cachePlayer = item2.Value;
                                cachePlayer.RemoveLocalPlayer();
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Returns 0 when the level is unknown or the needed filler entries are missing. For
        /// TimJohnDLC the result is the larger of the FILLER_TIM and FILLER_JP scores, e.g. 900 and
        /// 1200 gives 1200; every other campaign uses the single FILLER_MA entry.
        /// </summary>
        public static int GetHigestDevScore(CampaignTypeEnum CampaignType, int LevelNum)
        {
            if (LevelRanking.RankedPlayersByLevel.ContainsKey(CampaignType) &&
                LevelRanking.RankedPlayersByLevel[CampaignType].ContainsKey(LevelNum))
            {
                if (CampaignType == CampaignTypeEnum.TimJohnDLC)
                {
                    // These searches only hit fillers whose names GetLookupKey mapped to a key,
                    // because those players are built with the key as their PlayerName.
                    Player MArk = RankedPlayersByLevel[CampaignType][LevelNum].SortedPlayerList.Find(FindTim);
                    Player JP = RankedPlayersByLevel[CampaignType][LevelNum].SortedPlayerList.Find(FindJP);
                    int scoreA = MArk != null ? MArk.PlayerScore : 0;
                    int scoreB = JP != null ? JP.PlayerScore : 0;

                    return Math.Max(scoreA, scoreB);
                }
                else
                {
                    Player scoreA = RankedPlayersByLevel[CampaignType][LevelNum].SortedPlayerList.Find(FindMisfit);
                    return scoreA == null ? 0 : scoreA.PlayerScore;
                }
            }
            return 0;
        }


        /// <summary>
        /// FillerPlayer entries get special key handling in RankedPlayers.GetLookupKey; the other
        /// types are keyed by their plain name.
        /// </summary>
        public enum PlayerTypeEnum { LocalPlayer, OtherSlotPlayer, SteamPlayer, FillerPlayer }

        /// <summary>
        /// Lookup keys for the recognised filler names; the Find predicates below compare the
        /// lowercased PlayerName with these.
        /// </summary>
        public const string FILLER_TIM = "12345";
        public const string FILLER_JP = "67890";
        public const string FILLER_MA = "173850";

        /// <summary>
        /// Matches filler players only, so a player of any other type whose name equals the key is
        /// never picked.
        /// </summary>
        private static bool FindMisfit(Player player)
        {
            if (player.PlayerType == PlayerTypeEnum.FillerPlayer)
            {
                string playerName = player.PlayerName.ToLower();
                if (playerName == FILLER_MA)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        private static bool FindTim(Player player)
        {
            if (player.PlayerType == PlayerTypeEnum.FillerPlayer)
            {
                string playerName = player.PlayerName.ToLower();
                if (playerName == FILLER_TIM)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        private static bool FindJP(Player player)
        {
            if (player.PlayerType == PlayerTypeEnum.FillerPlayer)
            {
                string playerName = player.PlayerName.ToLower();
                if (playerName == FILLER_JP)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Campaign type, then level number, then that level's ranking; levels are added lazily and
        /// removed only all at once by Clear.
        /// </summary>
        private static Dictionary<CampaignTypeEnum, Dictionary<int, RankedPlayers>> RankedPlayersByLevel = new Dictionary<CampaignTypeEnum, Dictionary<int, RankedPlayers>>();






        /// <summary>
        /// Returns false with a null list when nothing is cached for this level in the current
        /// campaign. Otherwise PlayerList is a fresh list, so trimming it leaves the cached order
        /// intact; lists shorter than 8 come back whole.
        /// </summary>
        public static bool TryGetSinglePlayerRankingList(int LevelNum, out List<Player> PlayerList)
        {
            GlobalSettings globals = GlobalSettings.GetInstance();
            PlayerList = null;
            // Name of the controlling player, used below to find their row. This runs before the
            // cache check, so AreaMapData and the active players must be set up even when false is
            // returned.
            string currentPlayerName = AreaMapData.GetInstance().playerAvatars[globals.activePlayers.GetControllingPlayer()].playerName;


            if (LevelRanking.RankedPlayersByLevel.ContainsKey(GlobalSettings.currentCampaignType) &&
                LevelRanking.RankedPlayersByLevel[GlobalSettings.currentCampaignType].ContainsKey(LevelNum))
            {
                PlayerList = new List<Player>();
                PlayerList.AddRange(RankedPlayersByLevel[GlobalSettings.currentCampaignType][LevelNum].SortedPlayerList.ToArray());

                if (PlayerList.Count >= 8)
                {
                    Player player = PlayerList.Find(item => item.PlayerName == currentPlayerName);
                    // A player ranked 8th or lower would fall off a plain top-eight cut, so a
                    // custom window is built: the leader, then seven consecutive rows containing
                    // the player. This relies on PlayerRank equalling list index plus one, as
                    // AddUpdatePlayer's renumbering sets it.
                    if (player != null && player.PlayerRank >= 8)
                    {
                        List<Player> Eight = new List<Player>();
                        Eight.Add(PlayerList[0]);   // first person
                        // Number of players ranked below this one, capped at 4, so at most four
                        // rows follow the player.
                        int playersLost = PlayerList.Count - player.PlayerRank;

                        if (playersLost > 4)
                            playersLost = 4;

                        // Trace: with 20 players and rank 10, playersLost is 4, after is 3, start
                        // is 7, giving indices 7 to 13 (ranks 8 to 14): two above, the player,
                        // four below. With rank 10 of 10, ranks 4 to 10 are shown. start is at
                        // least 1, so the leader is never repeated, and the last index never
                        // passes Count - 1.
                        int after = 7 - playersLost;

                        int start = player.PlayerRank - after;

                        for (int ctr = start, max = start + 7; ctr < max; ctr++)
                        {
                            Eight.Add(PlayerList[ctr]);
                        }

                        PlayerList = Eight;
                    }
                    else
                    {
                        // part way down the list, let it through
                        int Num = PlayerList.Count;
                        // Counting down keeps the remaining indices valid while removing, leaving
                        // ranks 1 to 8.
                        for (int ctr = Num - 1; ctr >= 8; ctr--)
                        {
                            PlayerList.RemoveAt(ctr);
                        }
                    }
                }

                return true;
            }

            return false;
        }

    }


    /// <summary>
    /// One level's leaderboard: PlayerLookupDict finds a player by key for updates, while
    /// SortedPlayerList holds the same Player objects in display order.
    /// </summary>
    class RankedPlayers
    {
        private Dictionary<string, Player> PlayerLookupDict = new Dictionary<string, Player>();
        public List<Player> SortedPlayerList = new List<Player>();



        /// <summary>
        /// Both adding and updating end with a full re-sort and renumbering from 1, so ranks stay
        /// consecutive after every call. An existing player's score is overwritten even when lower,
        /// and their type is left unchanged.
        /// </summary>
        public void AddUpdatePlayer(string PlayerName, LevelRanking.PlayerTypeEnum playerType, int Score, int ExternalRank)
        {
            // if theres no player, create
            string LookupKey = GetLookupKey(PlayerName, playerType);
            if (!PlayerLookupDict.ContainsKey(LookupKey))
            {
                // theres no player, add
                Player playerObj = null;

                if (playerType == LevelRanking.PlayerTypeEnum.FillerPlayer)
                {
                    // add as a filler - so we can control the order
                    playerObj = new Player(Score, LookupKey, PlayerName, playerType, ExternalRank);
                }
                else
                {
                    playerObj = new Player(Score, PlayerName, playerType, ExternalRank);
                }


                // Stored under the same key the existence check above used.
                PlayerLookupDict.Add(LookupKey, playerObj);
                SortedPlayerList.Add(playerObj);
            }
            else
            {
                // thyere is, update
                Player playerObj = PlayerLookupDict[LookupKey];
                playerObj.PlayerScore = Score;
                playerObj.ExternalRank = ExternalRank;
            }

            // resort player list
            SortedPlayerList.Sort(SortByScore);
            int ranking = 1;
            for (int ctr = 0, max = SortedPlayerList.Count; ctr < max; ctr++)
            {
                SortedPlayerList[ctr].PlayerRank = ranking++;
            }
        }

        /// <summary>
        /// Only filler players with one of the three recognised names, compared lowercased, get a
        /// fixed key. Any other player is keyed by the name exactly as given, so case matters
        /// there.
        /// </summary>
        private static string GetLookupKey(string PlayerName, LevelRanking.PlayerTypeEnum playerType)
        {
            if (playerType == LevelRanking.PlayerTypeEnum.FillerPlayer)
            {
                // use keys to order the fillers
                switch (PlayerName.ToLower())
                {
                    case "alex":
                        return LevelRanking.FILLER_TIM;
                    case "sam":
                        return LevelRanking.FILLER_JP;
                    case "studio team":
                        return LevelRanking.FILLER_MA;
                }
            }
            return PlayerName;
        }

        /// <summary>
        /// Uses PlayerName directly as the key, without GetLookupKey, and does not re-sort; the new
        /// value only affects order at the next AddUpdatePlayer.
        /// </summary>
        public void SetPlayersExternalRank(string PlayerName, int ExternalRank)
        {
            if (PlayerLookupDict.ContainsKey(PlayerName))
            {
                Player playerObj = PlayerLookupDict[PlayerName];
                playerObj.ExternalRank = ExternalRank;
            }
        }

        /// <summary>
        /// Removes the first LocalPlayer entry only, from both collections; the remaining players'
        /// ranks are not renumbered.
        /// </summary>
        public void RemoveLocalPlayer()
        {
            if (SortedPlayerList != null && SortedPlayerList.Count > 0)
            {
                foreach (Player itemPlayer in SortedPlayerList)
                {
                    if (itemPlayer.PlayerType == LevelRanking.PlayerTypeEnum.LocalPlayer)
                    {
                        if (PlayerLookupDict.ContainsKey(itemPlayer.PlayerName))
                        {
                            PlayerLookupDict.Remove(itemPlayer.PlayerName);
                        }

                        SortedPlayerList.Remove(itemPlayer);
                        // Leaving the loop right after removing is required, since continuing a
                        // foreach over a list that was just modified throws
                        // InvalidOperationException.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Comparison for List.Sort: nulls last, higher score first, then on a tie any positive
        /// ExternalRank beats 0 and a lower positive rank beats a higher one. Example: both on 500
        /// with ranks 3 and 0 puts the rank-3 player first; ranks 2 and 5 put rank 2 first.
        /// </summary>
        private int SortByScore(Player playerA, Player playerB)
        {
            if (playerA == null && playerB == null)
            {
                return 0;
            }
            else if (playerA == null)
            {
                return 1;
            }
            else if (playerB == null)
            {
                return -1;
            }

            if (playerA.PlayerScore > playerB.PlayerScore)
            {
                return -1;
            }
            else if (playerA.PlayerScore < playerB.PlayerScore)
            {
                return 1;
            }
            else
            {
                // same score - what priority?
                if (playerA.ExternalRank == 0 && playerB.ExternalRank == 0)
                {
                    return 0;
                }
                else if (playerA.ExternalRank > 0 && playerB.ExternalRank == 0)
                {
                    return -1;
                }
                else if (playerA.ExternalRank == 0 && playerB.ExternalRank > 0)
                {
                    return 1;
                }
                else if (playerA.ExternalRank < playerB.ExternalRank)
                {
                    return -1;
                }
                else if (playerA.ExternalRank > playerB.ExternalRank)
                {
                    return 1;
                }
                return 0;
            }
        }
    }

    /// <summary>
    /// Display-ready leaderboard row; setting PlayerScore also refreshes the score text and its
    /// measured origin.
    /// </summary>
    class Player
    {
        /// <summary>
        /// Longest display name kept whole; longer names are cut to 13 characters plus "...", which
        /// is exactly 16.
        /// </summary>
        private const int MAX_DISPLAY_LENGTH = 16;
        private const char DEFAULT_CHAR = '_';

        private int _PlayerRank;
        public int PlayerRank
        {
            get { return _PlayerRank; }
            set { _PlayerRank = value; }
        }
        private int _ExternalRank;
        public int ExternalRank
        {
            get { return _ExternalRank; }
            set { _ExternalRank = value; }
        }


        private int _PlayerScore;
        public int PlayerScore
        {
            get { return _PlayerScore; }
            // Assigning through this property keeps PlayerScoreValue and PlayerScoreOrigin in step
            // with the score.
            set { _PlayerScore = value; PlayerScoreValue = value.ToString(); }
        }

        private string _PlayerName;
        public string PlayerName
        {
            get { return _PlayerName; }
            private set { _PlayerName = value; }
        }

        private string _DisplayPlayerName;
        public string DisplayPlayerName
        {
            get { return _DisplayPlayerName; }
            private set
            {
                string Trimmed = value;
                // Example: a 20-character name becomes its first 13 characters followed by "...".
                // A null name throws here.
                if (Trimmed.Length > MAX_DISPLAY_LENGTH)
                {
                    Trimmed = Trimmed.Substring(0, MAX_DISPLAY_LENGTH - 3) +
                    "...";
                }

                _DisplayPlayerName = Trimmed;
            }
        }

        private string _PlayerScoreValue;
        public string PlayerScoreValue
        {
            get { return _PlayerScoreValue; }
            private set
            {
                _PlayerScoreValue = value;
                // Measures the text with the shared terminal font, so ScreenManager must have
                // loaded it before any Player, including a filler, is built.
                SpriteFont ControlledMenuFont = ScreenManager.GetInstance().terminalFont;
                Vector2 size = ControlledMenuFont.MeasureString(value.ToString());

                // Origin at the text's right end with Y 0; drawing with this origin puts the
                // text's right edge at the draw position, so scores line up on the right.
                _PlayerScoreOrigin.X = size.X;
                _PlayerScoreOrigin.Y = 0;
            }
        }

        private Vector2 _PlayerScoreOrigin;
        public Vector2 PlayerScoreOrigin
        {
            get { return _PlayerScoreOrigin; }
            private set { _PlayerScoreOrigin = value; }
        }

        private LevelRanking.PlayerTypeEnum _PlayerType;
        public LevelRanking.PlayerTypeEnum PlayerType
        {
            get { return _PlayerType; }
            set { _PlayerType = value; }
        }

        public Player(int PlayerScore, string PlayerName, LevelRanking.PlayerTypeEnum playerType)
            : this(PlayerScore, PlayerName, playerType, 0)
        { }

        public Player(int PlayerScore, string PlayerName, LevelRanking.PlayerTypeEnum playerType, int ExternalRank)
            : this(PlayerScore, PlayerName, PlayerName, playerType, ExternalRank)
        { }

        /// <summary>
        /// PlayerScore is assigned first, which triggers the font measurement; the shorter
        /// constructors pass 0 for ExternalRank and reuse PlayerName for display.
        /// </summary>
        public Player(int PlayerScore, string PlayerName, string DisplayPlayerName, LevelRanking.PlayerTypeEnum playerType, int ExternalRank)
        {
            this.PlayerScore = PlayerScore;
            this.PlayerName = PlayerName;
            this.DisplayPlayerName = DisplayPlayerName;
            this.PlayerType = playerType;
            this.ExternalRank = ExternalRank;
        }

        public override string ToString()
        {
            // Shows PlayerName, which for mapped fillers is the lookup key rather than the display
            // name.
            return PlayerName + ": " + PlayerScoreValue;
        }
    }
}
