/*
 * Holds the campaign's area map as one shared instance: per-area graphs of level nodes and the
 * edges between them, the level-number tables for single- and multiplayer campaigns, and the
 * avatars that walk the map. Construction builds every area from MapConfiguration lists, turning
 * 1-based entry indices into positions and then into node links and unlock targets, after which
 * AddEdges turns each downstream link into an Edge. Completing or skipping a node goes through
 * TriggerEventsOnCompletion, which awards skip tokens and unlocks follow-on nodes with staggered
 * transitions. UpdateMapData then recolours nodes and enables edges from the solved, skipped and
 * visibility flags. Per-frame Update drives idle chatter between avatars, and HandlePlayerInput
 * moves every avatar in step with the one that received input, while skip tokens and medal totals
 * live in the current campaign's story data rather than here.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using QuabeTo;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

using System.Xml.Serialization;


namespace CircuitGame
{
    /// <summary>
    /// A single shared instance, created on the first GetInstance call, holds the map graph, the
    /// avatars and the chatter state; the constructor is private, so every caller goes through
    /// GetInstance.
    /// </summary>
    public class AreaMapData
    {
        /// <summary>
        /// Static lookup tables of level numbers per area and campaign. For a given area the SP and
        /// MP arrays are read as parallel lists: slot i in one corresponds to slot i in the other,
        /// which is how GetOtherCampaignLevelNum translates a level between campaigns. The arrays
        /// are public and writable, and GetLevelsByArea hands out the arrays themselves, so
        /// changing an element changes what every later lookup and map build sees.
        /// </summary>
        public static class AreaLevels
        {
            /// <summary>
            /// AreaOne has four slots per list, and InitializeAreaNodes reads indices 0 to 3 from
            /// whichever list it picks; removing an entry would make that build throw
            /// IndexOutOfRangeException.
            /// </summary>
            public static class AreaOneLevels
            {
                public static int[] SPlevels = new int[] { 1, 117, 54, 66 };
                public static int[] MPlevels = new int[] { 79, 80, 81, 120 };
            }

            /// <summary>
            /// Areas Two to Six each have ten slots per list, matching the ten MapConfiguration
            /// entries built for each area, which read indices 0 to 9.
            /// </summary>
            public static class AreaTwoLevels
            {
                public static int[] SPlevels = new int[] { 70, 64, 115, 73, 24, 56, 93, 69, 135, 140 };
                public static int[] MPlevels = new int[] { 87, 114, 92, 118, 138, 123, 4, 88, 83, 82 };
            }

            public static class AreaThreeLevels
            {
                public static int[] SPlevels = new int[] { 68, 61, 116, 39, 35, 108, 142, 76, 19, 85 };
                public static int[] MPlevels = new int[] { 106, 107, 84, 119, 103, 43, 122, 112, 113, 99 };
            }

            public static class AreaFourLevels
            {
                /// <summary>
                /// Both AreaFour lists begin with 89, so for that slot GetOtherCampaignLevelNum
                /// returns the same level number in either direction.
                /// </summary>
                public static int[] SPlevels = new int[] { 89, 28, 127, 44, 62, 97, 90, 58, 98, 141 };
                public static int[] MPlevels = new int[] { 89, 27, 132, 126, 129, 130, 125, 30, 131, 12 };
            }

            public static class AreaFiveLevels
            {
                public static int[] SPlevels = new int[] { 94, 96, 65, 163, 45, 102, 11, 143, 42, 146 };
                public static int[] MPlevels = new int[] { 63, 111, 147, 104, 101, 152, 139, 150, 148, 151 };
            }

            public static class AreaSixLevels
            {
                public static int[] SPlevels = new int[] { 100, 157, 145, 95, 86, 51, 105, 16, 32, 8 };
                public static int[] MPlevels = new int[] { 10, 160, 155, 153, 161, 149, 156, 158, 154, 162 };
            }

            /// <summary>
            /// Returns the level number stored at relativeIndex for the area and campaign. Only
            /// SinglePlayerCampaign selects the SP list; every other campaign value falls to the
            /// default and reads the MP list. Example: AreaTwo, SinglePlayerCampaign, index 2
            /// returns SPlevels[2] = 115, while any other campaign type at index 2 returns 92. An
            /// index outside the list throws IndexOutOfRangeException, and an area without a case
            /// below throws a general Exception naming the area.
            /// </summary>
            public static int GetLevelNum(Area area, CampaignTypeEnum campaignType, int relativeIndex)
            {
                switch (area)
                {
                    case Area.AreaOne:
                        switch (campaignType)
                        {
                            case CampaignTypeEnum.SinglePlayerCampaign:
                                return AreaLevels.AreaOneLevels.SPlevels[relativeIndex];
                            default:
                                return AreaLevels.AreaOneLevels.MPlevels[relativeIndex];
                        }
                    case Area.AreaTwo:
                        switch (campaignType)
                        {
                            case CampaignTypeEnum.SinglePlayerCampaign:
                                return AreaLevels.AreaTwoLevels.SPlevels[relativeIndex];
                            default:
                                return AreaLevels.AreaTwoLevels.MPlevels[relativeIndex];
                        }
                    case Area.AreaThree:
                        switch (campaignType)
                        {
                            case CampaignTypeEnum.SinglePlayerCampaign:
                                return AreaLevels.AreaThreeLevels.SPlevels[relativeIndex];
                            default:
                                return AreaLevels.AreaThreeLevels.MPlevels[relativeIndex];
                        }
                    case Area.AreaFour:
                        switch (campaignType)
                        {
                            case CampaignTypeEnum.SinglePlayerCampaign:
                                return AreaLevels.AreaFourLevels.SPlevels[relativeIndex];
                            default:
                                return AreaLevels.AreaFourLevels.MPlevels[relativeIndex];
                        }
                    case Area.AreaFive:
                        switch (campaignType)
                        {
                            case CampaignTypeEnum.SinglePlayerCampaign:
                                return AreaLevels.AreaFiveLevels.SPlevels[relativeIndex];
                            default:
                                return AreaLevels.AreaFiveLevels.MPlevels[relativeIndex];
                        }
                    case Area.AreaSix:
                        switch (campaignType)
                        {
                            case CampaignTypeEnum.SinglePlayerCampaign:
                                return AreaLevels.AreaSixLevels.SPlevels[relativeIndex];
                            default:
                                return AreaLevels.AreaSixLevels.MPlevels[relativeIndex];
                        }
                    // Areas outside AreaOne to AreaSix, such as WorldMap or AreaZero, end up here.
                    default:
                        throw new Exception("Area '" + area.ToString() + "' not supported by this logic.");
                }
            }

            /// <summary>
            /// Reverse of GetLevelNum: a linear scan for levelNum in the area's list, returning the
            /// first slot that holds it, or -1 when the level is absent or the area has no case. As
            /// in GetLevelNum, any campaign type other than SinglePlayerCampaign searches the MP
            /// list. Example: AreaThree with a multiplayer campaign and levelNum 84 returns 2,
            /// while levelNum 1 for AreaTwo returns -1 in either campaign.
            /// </summary>
            public static int GetRelativeIndex(Area area, CampaignTypeEnum campaignType, int levelNum)
            {
                switch (area)
                {
                    case Area.AreaOne:
                        switch (campaignType)
                        {
                            case CampaignTypeEnum.SinglePlayerCampaign:
                                // The length is cached in j once; returning inside the loop stops
                                // at the first match, so a number listed twice resolves to its
                                // lower slot.
                                for (int i = 0, j = AreaOneLevels.SPlevels.Length; i < j; i++)
                                {
                                    if (AreaLevels.AreaOneLevels.SPlevels[i] == levelNum) return i;
                                }
                                break;
                            default:
                                for (int i = 0, j = AreaOneLevels.MPlevels.Length; i < j; i++)
                                {
                                    if (AreaLevels.AreaOneLevels.MPlevels[i] == levelNum) return i;
                                }
                                break;
                        }
                        // Breaking out of the outer case rather than returning lets every
                        // unmatched search reach the single -1 at the end.
                        break;
                    case Area.AreaTwo:
                        switch (campaignType)
                        {
                            case CampaignTypeEnum.SinglePlayerCampaign:
                                for (int i = 0, j = AreaTwoLevels.SPlevels.Length; i < j; i++)
                                {
                                    if (AreaLevels.AreaTwoLevels.SPlevels[i] == levelNum) return i;
                                }
                                break;
                            default:
                                for (int i = 0, j = AreaTwoLevels.MPlevels.Length; i < j; i++)
                                {
                                    if (AreaLevels.AreaTwoLevels.MPlevels[i] == levelNum) return i;
                                }
                                break;
                        }
                        break;
                    case Area.AreaThree:
                        switch (campaignType)
                        {
                            case CampaignTypeEnum.SinglePlayerCampaign:
                                for (int i = 0, j = AreaThreeLevels.SPlevels.Length; i < j; i++)
                                {
                                    if (AreaLevels.AreaThreeLevels.SPlevels[i] == levelNum) return i;
                                }
                                break;
                            default:
                                for (int i = 0, j = AreaThreeLevels.MPlevels.Length; i < j; i++)
                                {
                                    if (AreaLevels.AreaThreeLevels.MPlevels[i] == levelNum) return i;
                                }
                                break;
                        }
                        break;
                    case Area.AreaFour:
                        switch (campaignType)
                        {
                            case CampaignTypeEnum.SinglePlayerCampaign:
                                for (int i = 0, j = AreaFourLevels.SPlevels.Length; i < j; i++)
                                {
                                    if (AreaLevels.AreaFourLevels.SPlevels[i] == levelNum) return i;
                                }
                                break;
                            default:
                                for (int i = 0, j = AreaFourLevels.MPlevels.Length; i < j; i++)
                                {
                                    if (AreaLevels.AreaFourLevels.MPlevels[i] == levelNum) return i;
                                }
                                break;
                        }
                        break;
                    case Area.AreaFive:
                        switch (campaignType)
                        {
                            case CampaignTypeEnum.SinglePlayerCampaign:
                                for (int i = 0, j = AreaFiveLevels.SPlevels.Length; i < j; i++)
                                {
                                    if (AreaLevels.AreaFiveLevels.SPlevels[i] == levelNum) return i;
                                }
                                break;
                            default:
                                for (int i = 0, j = AreaFiveLevels.MPlevels.Length; i < j; i++)
                                {
                                    if (AreaLevels.AreaFiveLevels.MPlevels[i] == levelNum) return i;
                                }
                                break;
                        }
                        break;
                    case Area.AreaSix:
                        switch (campaignType)
                        {
                            case CampaignTypeEnum.SinglePlayerCampaign:
                                for (int i = 0, j = AreaSixLevels.SPlevels.Length; i < j; i++)
                                {
                                    if (AreaLevels.AreaSixLevels.SPlevels[i] == levelNum) return i;
                                }
                                break;
                            default:
                                for (int i = 0, j = AreaSixLevels.MPlevels.Length; i < j; i++)
                                {
                                    if (AreaLevels.AreaSixLevels.MPlevels[i] == levelNum) return i;
                                }
                                break;
                        }
                        break;
                    default:
                        break;
                }
                // Callers must treat -1 as not found; GetOtherCampaignLevelNum checks for it
                // before indexing.
                return -1;
            }

            /// <summary>
            /// Returns the whole level array for an area and campaign, not a copy: arrays are
            /// reference types, so a caller writing into the result changes the shared table.
            /// Unlike GetLevelNum, this matches MultiPlayerCampaign explicitly, so a campaign type
            /// that is neither single- nor multiplayer breaks out and gets null, as does an area
            /// without a case.
            /// </summary>
            public static int[] GetLevelsByArea(Area area, CampaignTypeEnum campaignType)
            {
                switch (area)
                {
                    case Area.AreaOne:
                        switch (campaignType)
                        {
                            case CampaignTypeEnum.SinglePlayerCampaign:
                                return AreaLevels.AreaOneLevels.SPlevels;
                            case CampaignTypeEnum.MultiPlayerCampaign:
                                return AreaLevels.AreaOneLevels.MPlevels;
                        }
                        break;
                    case Area.AreaTwo:
                        switch (campaignType)
                        {
                            case CampaignTypeEnum.SinglePlayerCampaign:
                                return AreaLevels.AreaTwoLevels.SPlevels;
                            case CampaignTypeEnum.MultiPlayerCampaign:
                                return AreaLevels.AreaTwoLevels.MPlevels;
                        }
                        break;
                    case Area.AreaThree:
                        switch (campaignType)
                        {
                            case CampaignTypeEnum.SinglePlayerCampaign:
                                return AreaLevels.AreaThreeLevels.SPlevels;
                            case CampaignTypeEnum.MultiPlayerCampaign:
                                return AreaLevels.AreaThreeLevels.MPlevels;
                        }
                        break;
                    case Area.AreaFour:
                        switch (campaignType)
                        {
                            case CampaignTypeEnum.SinglePlayerCampaign:
                                return AreaLevels.AreaFourLevels.SPlevels;
                            case CampaignTypeEnum.MultiPlayerCampaign:
                                return AreaLevels.AreaFourLevels.MPlevels;
                        }
                        break;
                    case Area.AreaFive:
                        switch (campaignType)
                        {
                            case CampaignTypeEnum.SinglePlayerCampaign:
                                return AreaLevels.AreaFiveLevels.SPlevels;
                            case CampaignTypeEnum.MultiPlayerCampaign:
                                return AreaLevels.AreaFiveLevels.MPlevels;
                        }
                        break;
                    case Area.AreaSix:
                        switch (campaignType)
                        {
                            case CampaignTypeEnum.SinglePlayerCampaign:
                                return AreaLevels.AreaSixLevels.SPlevels;
                            case CampaignTypeEnum.MultiPlayerCampaign:
                                return AreaLevels.AreaSixLevels.MPlevels;
                        }
                        break;
                    default:
                        break;
                }
                // Reached for areas without a case and for campaign types with no explicit case;
                // callers must check for null before reading the array.
                return null;
            }

            /// <summary>
            /// Translates a level number from one campaign's list to the other for the same area by
            /// going through the shared slot index. Example: AreaTwo, single-player to multiplayer,
            /// level 115: GetRelativeIndex finds slot 2 in SPlevels, and GetLevelNum returns
            /// MPlevels[2] = 92. A level not found in thisCampaignType's list leaves the result at
            /// -1 without touching the other list.
            /// </summary>
            public static int GetOtherCampaignLevelNum(Area area, CampaignTypeEnum thisCampaignType, CampaignTypeEnum otherCampaignType, int thisLevel)
            {
                int otherLevel = -1;

                int relativeIndex = AreaLevels.GetRelativeIndex(area, thisCampaignType, thisLevel);
                // Skipping the lookup on -1 keeps GetLevelNum from indexing an array with a
                // negative slot, which would throw IndexOutOfRangeException.
                if (relativeIndex >= 0)
                {
                    otherLevel = AreaLevels.GetLevelNum(area, otherCampaignType, relativeIndex);
                }

                return otherLevel;
            }
        }

        /// <summary>
        /// The energy and medal totals are read-only views onto the Billboards of the story data
        /// for GlobalSettings.currentCampaignType, so they follow the campaign type and throw
        /// KeyNotFoundException if that campaign has no entry in StoryDataDict; InitializeWorldMap
        /// adds the entry when it is missing.
        /// </summary>
        public float totalEnergyAmount { get { Billboards b = DataManagement.CurrentGameData.StoryDataDict[GlobalSettings.currentCampaignType].Billboards; return b.totalEnergyAmountStatic; } }
        public int totalGoldMedals { get { Billboards b = DataManagement.CurrentGameData.StoryDataDict[GlobalSettings.currentCampaignType].Billboards; return b.totalGoldMedalsStatic; } }
        public int totalSilverMedals { get { Billboards b = DataManagement.CurrentGameData.StoryDataDict[GlobalSettings.currentCampaignType].Billboards; return b.totalSilverMedalsStatic; } }
        public int totalBronzeMedals { get { Billboards b = DataManagement.CurrentGameData.StoryDataDict[GlobalSettings.currentCampaignType].Billboards; return b.totalBronzeMedalsStatic; } }
        /// <summary>
        /// SkipTokens reads the current campaign's StoryData and, on set, fetches the entry,
        /// changes it and stores it back under the same key. The write-back keeps the change
        /// whether StoryData is a value type, where the local would be a detached copy, or a
        /// reference type. Both skipAreaNode and awardSkipTokens go through this setter.
        /// </summary>
        public int SkipTokens { get { return DataManagement.CurrentGameData.StoryDataDict[GlobalSettings.currentCampaignType].SkipTokens; } set { StoryData sd = DataManagement.CurrentGameData.StoryDataDict[GlobalSettings.currentCampaignType]; sd.SkipTokens = value; DataManagement.CurrentGameData.StoryDataDict[GlobalSettings.currentCampaignType] = sd; } }


        /// <summary>
        /// Content-relative folder ending in a slash, so a file name can be appended directly.
        /// </summary>
        public static string levelFilesRoot = "Content/levels/";

        /// <summary>
        /// Cached settings singleton; supplies activePlayers for avatar creation and mapNews for
        /// news updates on completion.
        /// </summary>
        private GlobalSettings globalSettings = GlobalSettings.GetInstance();

        /// <summary>
        /// Bounds in seconds for the random pause between chatter lines; ResetChatterTimer picks a
        /// value between them, so with 10 and 30 a random draw of 0.25 gives a 15 second wait.
        /// </summary>
        private double chatterDelayMin = 10;
        private double chatterDelayMax = 30;
        /// <summary>
        /// Minimum seconds a speaking avatar keeps its emotion; Update waits for both this and the
        /// end of the sound cue before resetting faces.
        /// </summary>
        private double chatterEmotionDuration = 0.25;
        /// <summary>
        /// Counts down in Update; reaching zero starts a new chatter line. Setting it to 0 makes
        /// the next frame start a reply.
        /// </summary>
        private double chatterTimer = 0;
        private double chatterEmotionTimer = 0;
        /// <summary>
        /// When true, the next chatter line is a reply: the previous listener speaks back to the
        /// previous speaker instead of a random pick.
        /// </summary>
        private bool chatterReply = false;
        /// <summary>
        /// True while the current line is aimed at another avatar, so the listener's face is reset
        /// afterwards and a reply may follow.
        /// </summary>
        private bool chattingToOtherTom = false;
        /// <summary>
        /// SFXtracks.None marks that no chatter line is in progress; Update only counts down the
        /// emotion timer while this holds a track.
        /// </summary>
        private SFXtracks currentChatterTrack = SFXtracks.None;
        /// <summary>
        /// Keys into playerAvatars, not list positions; the speaker's key, as a string, is also the
        /// key of its sound cue.
        /// </summary>
        private byte currentChatteringPlayer;
        private byte currentListeningPlayer;
        private EmotionEnum currentChatteringPlayerEmotion = EmotionEnum.None;
        private EmotionEnum currentListeningPlayerEmotion = EmotionEnum.None;
        private Random rnd = new Random();

        /// <summary>
        /// Nodes per area in the order they were added; AddEdges, UpdateNodeStatuses, getNode and
        /// areaCompletelyEnergized all walk these lists.
        /// </summary>
        public Dictionary<Area, List<MapNode>> areaNodes = new Dictionary<Area, List<MapNode>>();
        public Dictionary<Area, List<MapNode>> areaNodesDefault = new Dictionary<Area, List<MapNode>>();

        /// <summary>
        /// Edges per area, filled only by AddEdges; each area in areaNodes must have a key here
        /// because AddEdges indexes it directly.
        /// </summary>
        public Dictionary<Area, List<Edge>> areaEdges = new Dictionary<Area, List<Edge>>();

        /// <summary>
        /// Groups of nodes that stay hidden until a completed node names the zone in zoneToEnable.
        /// EnableZone indexes this dictionary directly, so any zone assigned to a node needs an
        /// entry here.
        /// </summary>
        public Dictionary<Zone, List<MapNode>> zoneNodes = new Dictionary<Zone, List<MapNode>>();
        /// <summary>
        /// All four channels at 255, which is opaque white.
        /// </summary>
        public Color fgTranspColor = new Color(255, 255, 255, 255);

        /// <summary>
        /// Avatars keyed by player slot number as returned by activePlayers.GetPlayers.
        /// HandlePlayerInput looks them up by casting a PlayerIndex to byte, so a lookup only
        /// succeeds when a slot with that number is active.
        /// </summary>
        public Dictionary<byte, MapCreature> playerAvatars = new Dictionary<byte, MapCreature>();

        /// <summary>
        /// Both flags are set to true by awardSkipTokens and by TriggerEventsOnCompletion when a
        /// skipped level is solved; nothing in this class sets them back to false.
        /// </summary>
        public bool skipTokenEarnedMessageReady = false;
        public bool skipTokenEarnedBackMessageReady = false;

        public MapNode activatedNode = null;
        public bool showPopUp = false;
        public string popUpMessage = "";

        public Texture2D bgTexture;
        public Texture2D fgTexture;

        /// <summary>
        /// Nodes whose unlock animation was started by the last TriggerEventsOnCompletion; created
        /// on first use, cleared and refilled on each later unlock, and walked by StopTransition.
        /// </summary>
        private List<MapNode> nodeInTransition;

        /// <summary>
        /// Lets callers test for the singleton without GetInstance creating it as a side effect.
        /// </summary>
        public static bool instanceExists() { return instance != null; }
        private static AreaMapData instance = null;
        private AreaMapData()
        {
            InitializeWorldMap();
            InitializeCharacters();
            ResetChatterTimer();
        }

        /// <summary>
        /// Total node count across all areas, summing each area list's Count.
        /// </summary>
        private int nodesCount()
        {
            int count = 0;
            foreach (Area area in areaNodes.Keys)
            {
                count += areaNodes[area].Count;
            }
            return count;
        }

        public void LoadData()
        {
        }

        private void LoadMapDataCallback(IAsyncResult result)
        {
        }

        [Obsolete("Use the DataManagement class to save")]
        public void PrepareSaveData()
        {
        }

        public void SaveData()
        {
        }

        private void SaveMapDataCallback(IAsyncResult result)
        {
        }

        /// <summary>
        /// Builds a standalone fourteen-node map under AreaZero, replacing all node, edge and zone
        /// data, with twelve of the nodes hidden in a zone that node n3 reveals when completed.
        /// </summary>
        public void InitializeDemoMap()
        {
            // Clearing first matters because the Add calls below throw ArgumentException on a key
            // that is already present.
            areaNodes.Clear();
            areaEdges.Clear();
            zoneNodes.Clear();

            // Each position is written in one frame of coordinates and shifted by (128, 70), so
            // the first node sits at (46, 34). The remaining numeric arguments are passed to
            // MapNode as they stand.
            MapNode n1 = new MapNode(Area.AreaZero, new Vector2(174, 104) - new Vector2(128, 70), 53, 200, 1, 1, 0);
            MapNode n2 = new MapNode(Area.AreaZero, new Vector2(230, 235) - new Vector2(128, 70), 66, 0, 3, 3, 2);
            MapNode n3 = new MapNode(Area.AreaZero, new Vector2(270, 108) - new Vector2(128, 70), 54, 300, 2, 2, 1);
            MapNode n4 = new MapNode(Area.AreaZero, new Vector2(396, 280) - new Vector2(128, 70), 55, 0, 4, 4, 3);
            MapNode n5 = new MapNode(Area.AreaZero, new Vector2(861, 225) - new Vector2(128, 70), 24, 0, 8, -1, 6);
            MapNode n6 = new MapNode(Area.AreaZero, new Vector2(921, 435) - new Vector2(128, 70), 35, 0, 13, -1, 11);

            //new row
            MapNode n7 = new MapNode(Area.AreaZero, new Vector2(672, 176) - new Vector2(128, 70), 56, 0, 7, -1, 5);
            MapNode n8 = new MapNode(Area.AreaZero, new Vector2(749, 350) - new Vector2(128, 70), 69, 0, 11, -1, 10);
            MapNode n9 = new MapNode(Area.AreaZero, new Vector2(418, 392) - new Vector2(128, 70), 67, 0, 12, -1, 8);
            MapNode n10 = new MapNode(Area.AreaZero, new Vector2(1033, 253) - new Vector2(128, 70), 70, 0, 6, -1, 7);
            MapNode n11 = new MapNode(Area.AreaZero, new Vector2(1081, 404) - new Vector2(128, 70), 59, 10, 9, -1, 12);
            MapNode n12 = new MapNode(Area.AreaZero, new Vector2(545, 126) - new Vector2(128, 70), 68, 10, 5, -1, 4);
            MapNode n13 = new MapNode(Area.AreaZero, new Vector2(575, 369) - new Vector2(128, 70), 45, 10, 10, -1, 9);
            MapNode n14 = new MapNode(Area.AreaZero, new Vector2(676, 499) - new Vector2(128, 70), 63, 0, 14, -1, 13);

            //node connections.

            n1.addNextNode(n3);
            // Links form the path n1, n3, n2, n4, after which the graph branches; each addNextNode
            // call becomes one Edge once AddEdges runs.
            n3.addNextNode(n2);
            n2.addNextNode(n4);

            // n4 forks into n9 and n12; n12 forks into n13 and n7; n7 into n8 and n5; n5 into n6
            // and n10.
            n4.addNextNode(n9);
            n4.addNextNode(n12);

            n12.addNextNode(n13);
            n12.addNextNode(n7);

            n7.addNextNode(n8);
            n7.addNextNode(n5);

            n5.addNextNode(n6);
            n5.addNextNode(n10);

            n10.addNextNode(n11);

            n13.addNextNode(n14);
            // n13 and n6 both lead into n14, so two branches rejoin at the same end node.
            n6.addNextNode(n14);

            areaNodes.Add(Area.AreaZero, new List<MapNode>());
            areaEdges.Add(Area.AreaZero, new List<Edge>());

            // The insertion order here, not the variable numbering, is the order in which AddEdges
            // creates edges and the status updates visit nodes.
            areaNodes[Area.AreaZero].Add(n1);
            areaNodes[Area.AreaZero].Add(n3);
            areaNodes[Area.AreaZero].Add(n2);
            areaNodes[Area.AreaZero].Add(n4);
            areaNodes[Area.AreaZero].Add(n5);
            areaNodes[Area.AreaZero].Add(n7);
            areaNodes[Area.AreaZero].Add(n8);
            areaNodes[Area.AreaZero].Add(n9);
            areaNodes[Area.AreaZero].Add(n6);
            areaNodes[Area.AreaZero].Add(n10);
            areaNodes[Area.AreaZero].Add(n11);
            areaNodes[Area.AreaZero].Add(n12);
            areaNodes[Area.AreaZero].Add(n13);
            areaNodes[Area.AreaZero].Add(n14);

            // Must follow the links and list setup above: AddEdges reads each node's
            // downstreamNodes and appends to areaEdges for every area key in areaNodes.
            AddEdges();

            // Every node except n1 and n3 goes into the zone, so these two are the only ones
            // DisableZoneNodes leaves untouched.
            zoneNodes.Add(Zone.AreaZero_ZoneTwo, new List<MapNode>());
            zoneNodes[Zone.AreaZero_ZoneTwo].Add(n2);
            zoneNodes[Zone.AreaZero_ZoneTwo].Add(n4);
            zoneNodes[Zone.AreaZero_ZoneTwo].Add(n5);
            zoneNodes[Zone.AreaZero_ZoneTwo].Add(n7);
            zoneNodes[Zone.AreaZero_ZoneTwo].Add(n8);
            zoneNodes[Zone.AreaZero_ZoneTwo].Add(n9);
            zoneNodes[Zone.AreaZero_ZoneTwo].Add(n6);
            zoneNodes[Zone.AreaZero_ZoneTwo].Add(n10);
            zoneNodes[Zone.AreaZero_ZoneTwo].Add(n11);
            zoneNodes[Zone.AreaZero_ZoneTwo].Add(n12);
            zoneNodes[Zone.AreaZero_ZoneTwo].Add(n13);
            zoneNodes[Zone.AreaZero_ZoneTwo].Add(n14);

            // Completing n3 makes TriggerEventsOnCompletion reveal this zone and, on its first
            // solve, award 20 skip tokens.
            n3.zoneToEnable = Zone.AreaZero_ZoneTwo;
            n3.skipTokenReward = 20;
            n2.billboardIndex = 1;
            // Hiding the zone last means the nodes already sit in areaNodes and have edges;
            // UpdateEdgeStatuses then disables every edge touching a hidden node.
            DisableZoneNodes(zoneNodes[Zone.AreaZero_ZoneTwo]);
        }

        /// <summary>
        /// Rebuilds the full campaign map: makes sure the current campaign has story data, clears
        /// all map collections, builds areas One to Six, adds two linked world-map nodes, creates
        /// every edge in one pass, marks the area edges as drawable while unsolved, and saves.
        /// </summary>
        public void InitializeWorldMap()
        {
            // This reset leaves chatterTimer at 0; the constructor follows with ResetChatterTimer,
            // but a later direct call does not, so the next Update then starts a chatter line at
            // once.
            ResetChatterStates();

            // Both a null dictionary and a missing key for the current campaign type lead to
            // AddCampaign; the SkipTokens and medal properties index StoryDataDict by that same
            // key.
            if (DataManagement.CurrentGameData.StoryDataDict == null)
            {
                DataManagement.CurrentGameData.AddCampaign(GlobalSettings.currentCampaignType);
            }
            else if (!DataManagement.CurrentGameData.StoryDataDict.ContainsKey(GlobalSettings.currentCampaignType))
            {
                DataManagement.CurrentGameData.AddCampaign(GlobalSettings.currentCampaignType);
            }

            // All four collections are cleared because the builders below use Dictionary.Add,
            // which throws if an area key survived from an earlier call.
            areaNodes.Clear();
            areaNodesDefault.Clear();
            areaEdges.Clear();
            zoneNodes.Clear();

            // A null area with resetArea false builds every area from One to Six and registers
            // each in areaNodes and areaEdges.
            InitializeAreaNodes(null, false, false);

            MapNode n1 = new MapNode(Area.WorldMap, new Vector2(0, 200), -1, 0);
            MapNode n2 = new MapNode(Area.WorldMap, new Vector2(1280, 200), -1, 0);
            MapNode n3 = new MapNode(Area.WorldMap, new Vector2(1280, 200), -1, 0);
            MapNode n4 = new MapNode(Area.WorldMap, new Vector2(1280, 200), -1, 0);
            MapNode n5 = new MapNode(Area.WorldMap, new Vector2(1280, 200), -1, 0);
            MapNode n6 = new MapNode(Area.WorldMap, new Vector2(1280, 200), -1, 0);

            // Only n1 at (0, 200) and n2 at (1280, 200) are linked and registered under WorldMap.
            n1.addNextNode(n2);

            areaNodes.Add(Area.WorldMap, new List<MapNode>());
            areaEdges.Add(Area.WorldMap, new List<Edge>());

            areaNodes[Area.WorldMap].Add(n1);
            areaNodes[Area.WorldMap].Add(n2);

            // One AddEdges pass covers the world map and all six areas built above; calling it
            // again without clearing areaEdges would add a second edge for every link.
            AddEdges();

            // Setting allowEnableForUnsolvedNodePair on every edge of areas One to Six lets
            // UpdateEdgeStatuses enable them while both end nodes are unsolved, as long as both
            // are visible. These loops index areaEdges directly and rely on InitializeAreaNodes
            // having created all six keys.
            foreach (Edge item in areaEdges[Area.AreaOne])
            {
                item.allowEnableForUnsolvedNodePair = true;
            }
            foreach (Edge item in areaEdges[Area.AreaTwo])
            {
                item.allowEnableForUnsolvedNodePair = true;
            }
            foreach (Edge item in areaEdges[Area.AreaThree])
            {
                item.allowEnableForUnsolvedNodePair = true;
            }
            foreach (Edge item in areaEdges[Area.AreaFour])
            {
                item.allowEnableForUnsolvedNodePair = true;
            }
            foreach (Edge item in areaEdges[Area.AreaFive])
            {
                item.allowEnableForUnsolvedNodePair = true;
            }
            foreach (Edge item in areaEdges[Area.AreaSix])
            {
                item.allowEnableForUnsolvedNodePair = true;
            }

            // Persists the freshly prepared campaign data; the false argument is passed to
            // DataManagement.Save as it stands.
            DataManagement.Save(false);
        }

        /// <summary>
        /// Builds node graphs for every area (area null) or for one area. With resetArea false,
        /// nodes are created, linked and registered in areaNodes and areaEdges, so the area must
        /// not already be registered. With resetArea true, nodes are created again and their
        /// progress fields reset, but nothing is added to the dictionaries.
        /// preserveScoresAndStatsOnReset keeps medals, best result and play counts while still
        /// relocking and unsolving. The level list depends on GlobalSettings.numPlayers, while
        /// several music choices depend on the campaign type.
        /// </summary>
        public void InitializeAreaNodes(Area? areaToInitalize, bool resetArea, bool preserveScoresAndStatsOnReset)
        {
            #region Area1

            // A null areaToInitalize selects every area block; the lifted comparison with an enum
            // value is false for null, so the explicit null test is what lets a full build enter
            // each block.
            if (areaToInitalize == null || areaToInitalize == Area.AreaOne)
            {
                int[] Area1Levels;
                // More than one player selects the multiplayer list; the campaign type is not
                // consulted for this choice.
                if (GlobalSettings.numPlayers > 1)
                {
                    Area1Levels = AreaLevels.AreaOneLevels.MPlevels;
                }
                else
                {
                    Area1Levels = AreaLevels.AreaOneLevels.SPlevels;
                }

                // AreaOne is built by hand rather than through BuildMapNodes: four nodes in a
                // straight chain, each with its own screen position, background, barrier layout
                // and music.
                MapNode n1 = new MapNode(Area.AreaOne, new Vector2(295, 130), Area1Levels[0], 0, BackgroundItemEnum.Stock, -1, -1, -1, BoardBarrierLayoutEnum.None, BoardBarrierStyleEnum.BouncePass,BoardBarrierSideBias.RightOrBottom, MusicCategoryEnum.Puzzle);
                MapNode n2 = new MapNode(Area.AreaOne, new Vector2(195, 240), Area1Levels[1], 0, BackgroundItemEnum.Boxes, -1, -1, -1, BoardBarrierLayoutEnum.Vert, BoardBarrierStyleEnum.BouncePass, BoardBarrierSideBias.LeftOrTop, MusicCategoryEnum.Puzzle);
                MapNode n3 = new MapNode(Area.AreaOne, new Vector2(385, 320), Area1Levels[2], 0, BackgroundItemEnum.Misc, -1, -1, -1, BoardBarrierLayoutEnum.Vert, BoardBarrierStyleEnum.BouncePass, BoardBarrierSideBias.LeftOrTop, MusicCategoryEnum.Dexterity);
                MapNode n4 = new MapNode(Area.AreaOne, new Vector2(235, 410), Area1Levels[3], 0, BackgroundItemEnum.Stock, -1, -1, -1, BoardBarrierLayoutEnum.None, BoardBarrierStyleEnum.BouncePass, BoardBarrierSideBias.LeftOrTop, MusicCategoryEnum.Puzzle);

                // connectionPoint is set apart from the node position; BuildMapNodes does the same
                // from MapConfiguration.connectionPoint for the other areas.
                n1.connectionPoint = new Vector2(494, 213);
                n2.connectionPoint = new Vector2(435, 300);
                n3.connectionPoint = new Vector2(575, 400);
                n4.connectionPoint = new Vector2(685, 549);

                // Fixed names in the same area.slot format that BuildMapNodes derives for the
                // other areas.
                n1.levelName = "01.01";
                n2.levelName = "01.02";
                n3.levelName = "01.03";
                n4.levelName = "01.04";

                // State is written only for nodes whose stored data is new, or for all four on a
                // reset, so saved progress survives an ordinary rebuild. The first node starts
                // unlocked and the other three locked, and clearing IsNewStoredData marks the node
                // as initialised.
                if (n1.IsNewStoredData || resetArea)
                {
                    n1.IsNewStoredData = false;
                    n1.isLocked = false;
                    n1.isSolved = false;
                    n1.isSkipped = false;
                    // With preserveScoresAndStatsOnReset true, a reset relocks and unsolves the
                    // node but keeps its medals, best result and play counts.
                    if (!preserveScoresAndStatsOnReset)
                    {
                        n1.goldenEnergyObtained = false;
                        n1.silverEnergyObtained = false;
                        n1.bronzeEnergyObtained = false;
                        n1.previousBest = 0;
                        n1.playsBeforeWin = 0;
                        n1.numberOfPlays = 0;
                    }
                }
                if (n2.IsNewStoredData || resetArea)
                {
                    n2.IsNewStoredData = false;
                    n2.isLocked = true;
                    n2.isSolved = false;
                    n2.isSkipped = false;
                    if (!preserveScoresAndStatsOnReset)
                    {
                        n2.goldenEnergyObtained = false;
                        n2.silverEnergyObtained = false;
                        n2.bronzeEnergyObtained = false;
                        n2.previousBest = 0;
                        n2.playsBeforeWin = 0;
                        n2.numberOfPlays = 0;
                    }
                }
                if (n3.IsNewStoredData || resetArea)
                {
                    n3.IsNewStoredData = false;
                    n3.isLocked = true;
                    n3.isSolved = false;
                    n3.isSkipped = false;
                    if (!preserveScoresAndStatsOnReset)
                    {
                        n3.goldenEnergyObtained = false;
                        n3.silverEnergyObtained = false;
                        n3.bronzeEnergyObtained = false;
                        n3.previousBest = 0;
                        n3.playsBeforeWin = 0;
                        n3.numberOfPlays = 0;
                    }
                }
                if (n4.IsNewStoredData || resetArea)
                {
                    n4.IsNewStoredData = false;
                    n4.isLocked = true;
                    n4.isSolved = false;
                    n4.isSkipped = false;
                    if (!preserveScoresAndStatsOnReset)
                    {
                        n4.goldenEnergyObtained = false;
                        n4.silverEnergyObtained = false;
                        n4.bronzeEnergyObtained = false;
                        n4.previousBest = 0;
                        n4.playsBeforeWin = 0;
                        n4.numberOfPlays = 0;
                    }
                }

                // Links and unlock targets are only made on a first build; a reset only rewrites
                // the progress fields above.
                if (!resetArea)
                {
                    n1.addNextNode(n2);
                    n2.addNextNode(n3);
                    n3.addNextNode(n4);

                    // Completing each node unlocks the next one in the chain and carries the
                    // message shown for that unlock.
                    n1.AddNodeToEnable(n2);
                    n1.unlockMessage = "Mouth is now Accessible";
                    n2.AddNodeToEnable(n3);
                    n2.unlockMessage = "Heart is now Accessible";
                    n3.AddNodeToEnable(n4);
                    n3.unlockMessage = "Body is now Accessible";
                }

                // Dictionary.Add here throws if AreaOne is already present, which is why
                // rebuilding an existing area must pass resetArea true.
                if (!resetArea)
                {
                    areaNodes.Add(Area.AreaOne, new List<MapNode>());
                    areaEdges.Add(Area.AreaOne, new List<Edge>());

                    areaNodes[Area.AreaOne].Add(n1);
                    areaNodes[Area.AreaOne].Add(n2);
                    areaNodes[Area.AreaOne].Add(n3);
                    areaNodes[Area.AreaOne].Add(n4);
                }
            }
            #endregion

            #region Area2

            // AreaTwo and the areas after it are described as MapConfiguration lists and handed to
            // BuildFormattedMapNodes, which creates, names, resets and links the nodes.
            if (areaToInitalize == null || areaToInitalize == Area.AreaTwo)
            {
                int[] Area2Levels;
                if (GlobalSettings.numPlayers > 1)
                {
                    Area2Levels = AreaLevels.AreaTwoLevels.MPlevels;
                }
                else
                {
                    Area2Levels = AreaLevels.AreaTwoLevels.SPlevels;
                }

                // Each MapConfiguration's trailing ints become connectedIndices, 1-based like
                // indicesToUnlock: the second entry (…, 1) links to the first, and the fifth (…,
                // 4, 7) links to the fourth and seventh. The first entry unlocks entries 2, 3 and
                // 4 and is the only one with defaultLocked false, so it alone is open on a fresh
                // save. MapLayoutEnum.None keeps these screen positions as given.
                BuildFormattedMapNodes(Area.AreaTwo, MapLayoutEnum.None, resetArea, preserveScoresAndStatsOnReset,
                    new MapConfiguration(Area2Levels[0], new Vector2(481, 34))
                    {
                        connectionPoint = new Vector2(630, 134),

                        indicesToUnlock = new int[] { 2, 3, 4 },

                        storyIndex = 18,
                        skipTokenReward = 2,
                        barrierLayout = BoardBarrierLayoutEnum.Vert,
                        boardBarrierStyle = BoardBarrierStyleEnum.BouncePass,
                        musicCategory = MusicCategoryEnum.Puzzle, 
                        backgroundItem = BackgroundItemEnum.Stock,
                    },
                    new MapConfiguration(Area2Levels[1], new Vector2(394, 100), 1)
                    {
                        connectionPoint = new Vector2(560, 190),

                        indicesToUnlock = new int[] { 3 },

                        defaultLocked = true,

                        musicCategory = MusicCategoryEnum.Puzzle,
                        backgroundItem = BackgroundItemEnum.TvScreens,
                    },
                    new MapConfiguration(Area2Levels[2], new Vector2(255, 160), 2)
                    {
                        connectionPoint = new Vector2(485, 220),

                        indicesToUnlock = new int[] { 4 },

                        defaultLocked = true,

                        barrierLayout = BoardBarrierLayoutEnum.Vert,
                        boardBarrierStyle = BoardBarrierStyleEnum.BouncePass,
                        musicCategory = (GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayerCampaign) ? MusicCategoryEnum.Dexterity : MusicCategoryEnum.Puzzle,
                        backgroundItem = BackgroundItemEnum.Stock,
                    },
                    new MapConfiguration(Area2Levels[3], new Vector2(295, 220), 3)
                    {
                        connectionPoint = new Vector2(575, 260),

                        indicesToUnlock = new int[] { 5, 6 },

                        defaultLocked = true,

                        musicCategory = MusicCategoryEnum.Dexterity,
                        backgroundItem = BackgroundItemEnum.TvScreens,
                    }, 
                    new MapConfiguration(Area2Levels[4], new Vector2(225, 325), 4, 7)
                    {
                        connectionPoint = new Vector2(585, 350),

                        indicesToUnlock = new int[] { 6 },

                        defaultLocked = true,

                        musicCategory = MusicCategoryEnum.Dexterity,
                        backgroundItem = BackgroundItemEnum.TvScreens,
                    },
                    new MapConfiguration(Area2Levels[5], new Vector2(240, 436), 5)
                    {
                        connectionPoint = new Vector2(405, 554),

                        indicesToUnlock = new int[] { 7, 8, 9 },

                        defaultLocked = true,

                        storyIndex = 19,
                        musicCategory = MusicCategoryEnum.Puzzle,
                        backgroundItem = BackgroundItemEnum.Stock,
                    }, 
                    new MapConfiguration(Area2Levels[6], new Vector2(330, 450), 6)
                    {
                        connectionPoint = new Vector2(505, 545),

                        indicesToUnlock = new int[] { 8 },

                        defaultLocked = true,

                        musicCategory = MusicCategoryEnum.Dexterity,
                        backgroundItem = BackgroundItemEnum.Stock,
                    }, 
                    new MapConfiguration(Area2Levels[7], new Vector2(410, 370), 7, 4)
                    {
                        connectionPoint = new Vector2(560, 390),

                        indicesToUnlock = new int[] { 9, 10 },

                        defaultLocked = true,

                        barrierLayout = BoardBarrierLayoutEnum.Vert,
                        boardBarrierStyle = BoardBarrierStyleEnum.BouncePass,
                        boardBarrierSideBias = BoardBarrierSideBias.RightOrBottom,
                        musicCategory = MusicCategoryEnum.Puzzle,
                        backgroundItem = BackgroundItemEnum.TvScreens,
                    },
                    new MapConfiguration(Area2Levels[8], new Vector2(487, 300), 8)
                    {
                        connectionPoint = new Vector2(625, 450),

                        indicesToUnlock = new int[] { 10 },

                        defaultLocked = true,

                        musicCategory = MusicCategoryEnum.Dexterity,
                        backgroundItem = BackgroundItemEnum.Stock,
                    },
                    new MapConfiguration(Area2Levels[9], new Vector2(514, 500), 9, 8)
                    {
                        connectionPoint = new Vector2(695, 580),

                        defaultLocked = true,

                        musicCategory = MusicCategoryEnum.Puzzle,
                        backgroundItem = BackgroundItemEnum.Stock,
                    }
                );
            }

            #endregion

            #region Area3

            // AreaThree's first entry also sets energy thresholds: goldenEnergyOverride 500 goes
            // to the MapNode constructor and silverEnergyOverride 200 is set on the node
            // afterwards by BuildMapNodes.
            if (areaToInitalize == null || areaToInitalize == Area.AreaThree)
            {
                int[] Area3Levels;
                if (GlobalSettings.numPlayers > 1)
                {
                    Area3Levels = AreaLevels.AreaThreeLevels.MPlevels;
                }
                else
                {
                    Area3Levels = AreaLevels.AreaThreeLevels.SPlevels;
                }

                // The second entry (…, 1, 5) links to the first and fifth entries, and the last
                // (…, 9, 7) to the ninth and seventh; the first unlocks entries 2, 3 and 4 and the
                // tenth unlocks nothing.
                BuildFormattedMapNodes(Area.AreaThree, MapLayoutEnum.None, resetArea, preserveScoresAndStatsOnReset,
                    new MapConfiguration(Area3Levels[0], new Vector2(50, 235))
                    {
                        connectionPoint = new Vector2(100, 325),

                        indicesToUnlock = new int[] { 2, 3, 4 },

                        storyIndex = 20,
                        skipTokenReward = 2,
                        goldenEnergyOverride = 500,
                        silverEnergyOverride = 200,
                        barrierLayout = BoardBarrierLayoutEnum.Vert,
                        boardBarrierStyle = BoardBarrierStyleEnum.BouncePass,
                        boardBarrierSideBias = BoardBarrierSideBias.RightOrBottom,
                        musicCategory = MusicCategoryEnum.Puzzle,
                        backgroundItem = BackgroundItemEnum.Roses,
                    },
                    new MapConfiguration(Area3Levels[1], new Vector2(120, 260), 1, 5)
                    {
                        connectionPoint = new Vector2(325, 480),

                        indicesToUnlock = new int[] { 3, 4 },

                        defaultLocked = true,

                        barrierLayout = BoardBarrierLayoutEnum.Vert,
                        boardBarrierStyle = BoardBarrierStyleEnum.BouncePass,
                        boardBarrierSideBias = BoardBarrierSideBias.LeftOrTop,
                        musicCategory = MusicCategoryEnum.Puzzle,
                        backgroundItem = BackgroundItemEnum.BooksVertical,
                    },
                    new MapConfiguration(Area3Levels[2], new Vector2(80, 360), 2)
                    {
                        connectionPoint = new Vector2(245, 510),

                        indicesToUnlock = new int[] { 4 },

                        defaultLocked = true,

                        musicCategory = MusicCategoryEnum.Puzzle,
                        backgroundItem = BackgroundItemEnum.Roses,
                    },
                    new MapConfiguration(Area3Levels[3], new Vector2(220, 375), 3)
                    {
                        connectionPoint = new Vector2(380, 475),

                        indicesToUnlock = new int[] { 5, 6 },

                        defaultLocked = true,

                        musicCategory = MusicCategoryEnum.Puzzle,
                        backgroundItem = BackgroundItemEnum.BooksVertical,
                    },
                    new MapConfiguration(Area3Levels[4], new Vector2(260, 170), 4, 7)
                    {
                        connectionPoint = new Vector2(410, 305),

                        indicesToUnlock = new int[] { 6, 7 },

                        defaultLocked = true,

                        musicCategory = MusicCategoryEnum.Dexterity,
                        backgroundItem = BackgroundItemEnum.Roses,
                    },
                    new MapConfiguration(Area3Levels[5], new Vector2(415, 225), 5)
                    {
                        connectionPoint = new Vector2(606, 325),

                        indicesToUnlock = new int[] { 7, 8 },

                        defaultLocked = true,

                        storyIndex = 21,
                        
                        musicCategory = (GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayerCampaign) ? MusicCategoryEnum.Dexterity : MusicCategoryEnum.Puzzle,
                        backgroundItem = BackgroundItemEnum.BooksVertical,
                    },
                    new MapConfiguration(Area3Levels[6], new Vector2(400, 375), 6)
                    {
                        connectionPoint = new Vector2(565, 475),

                        indicesToUnlock = new int[] { 8, 9 },

                        defaultLocked = true,

                        barrierLayout = BoardBarrierLayoutEnum.Vert,
                        boardBarrierStyle = BoardBarrierStyleEnum.BouncePass,
                        boardBarrierSideBias = BoardBarrierSideBias.LeftOrTop,
                        
                        storyIndex = 22,
                        
                        musicCategory = (GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayerCampaign) ? MusicCategoryEnum.Dexterity : MusicCategoryEnum.Puzzle,
                        backgroundItem = BackgroundItemEnum.BooksHorizontal,
                    },
                    new MapConfiguration(Area3Levels[7], new Vector2(480, 470), 7)
                    {
                        connectionPoint = new Vector2(660, 570),

                        indicesToUnlock = new int[] { 9, 10 },

                        defaultLocked = true,

                        musicCategory = (GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayerCampaign) ? MusicCategoryEnum.Dexterity : MusicCategoryEnum.Puzzle,
                        backgroundItem = BackgroundItemEnum.BooksVertical,
                    },
                    new MapConfiguration(Area3Levels[8], new Vector2(560, 410), 8)
                    {
                        connectionPoint = new Vector2(730, 510),

                        indicesToUnlock = new int[] { 10 },

                        defaultLocked = true,

                        backgroundItem = BackgroundItemEnum.BooksHorizontal,
                        musicCategory = (GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayerCampaign) ? MusicCategoryEnum.Dexterity : MusicCategoryEnum.Puzzle,
                    },
                    new MapConfiguration(Area3Levels[9], new Vector2(560, 75), 9, 7)
                    {
                        connectionPoint = new Vector2(785, 190),

                        defaultLocked = true,

                        barrierLayout = BoardBarrierLayoutEnum.Vert,
                        boardBarrierStyle = BoardBarrierStyleEnum.BouncePass,
                        
                        musicCategory = MusicCategoryEnum.Puzzle,
                        backgroundItem = BackgroundItemEnum.BooksVertical,
                    }
                );
            }

            #endregion

            #region Area4

            // AreaFour's second entry unlocks four entries, 3 to 6, more than any other entry in
            // this area; the ninth unlocks only the tenth.
            if (areaToInitalize == null || areaToInitalize == Area.AreaFour)
            {
                int[] Area4Levels;
                if (GlobalSettings.numPlayers > 1)
                {
                    Area4Levels = AreaLevels.AreaFourLevels.MPlevels;
                }
                else
                {
                    Area4Levels = AreaLevels.AreaFourLevels.SPlevels;
                }

                // The tenth entry passes 9, 2, 9, 3, 5, 7 as connectedIndices; each listed index,
                // including the repeated 9, is resolved and handed to addNextNode in turn, linking
                // it to the ninth, second, third, fifth and seventh entries.
                BuildFormattedMapNodes(Area.AreaFour, MapLayoutEnum.None, resetArea, preserveScoresAndStatsOnReset,
                    new MapConfiguration(Area4Levels[0], new Vector2(203, 145))
                    {
                        connectionPoint = new Vector2(373, 225),

                        barrierLayout = BoardBarrierLayoutEnum.Vert,
                        boardBarrierStyle = BoardBarrierStyleEnum.BouncePass,
                        boardBarrierSideBias = BoardBarrierSideBias.RightOrBottom,

                        skipTokenReward = 2,

                        indicesToUnlock = new int[] { 2, 3, 4 },
                        storyIndex = 23,
                        musicCategory = MusicCategoryEnum.Puzzle, 
                        backgroundItem = BackgroundItemEnum.Money,
                    }, 
                    new MapConfiguration(Area4Levels[1], new Vector2(283, 145), 1)
                    {
                        connectionPoint = new Vector2(451, 225),

                        barrierLayout = BoardBarrierLayoutEnum.Vert,
                        boardBarrierStyle = BoardBarrierStyleEnum.BouncePass,
                        boardBarrierSideBias = BoardBarrierSideBias.LeftOrTop,

                        defaultLocked = true,

                        indicesToUnlock = new int[] { 3, 4, 5, 6 },

                        musicCategory = (GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayerCampaign) ?
                            MusicCategoryEnum.Puzzle : MusicCategoryEnum.Dexterity,
                        backgroundItem = BackgroundItemEnum.Ties,
                    }, 
                    new MapConfiguration(Area4Levels[2], new Vector2(463, 145), 2)
                    {
                        connectionPoint = new Vector2(618, 245),

                        barrierLayout = BoardBarrierLayoutEnum.Vert,
                        boardBarrierStyle = BoardBarrierStyleEnum.BouncePass,
                        boardBarrierSideBias = BoardBarrierSideBias.LeftOrTop,

                        defaultLocked = true,

                        indicesToUnlock = new int[] { 4, 5, 6 },

                        storyIndex = 24,
                        musicCategory = (GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayerCampaign) ? MusicCategoryEnum.Puzzle : MusicCategoryEnum.Dexterity,
                        backgroundItem = BackgroundItemEnum.Shoes,
                    }, 
                    new MapConfiguration(Area4Levels[3], new Vector2(553, 145), 3)
                    {
                        barrierLayout = BoardBarrierLayoutEnum.Vert,
                        boardBarrierStyle = BoardBarrierStyleEnum.BouncePass,
                        boardBarrierSideBias = BoardBarrierSideBias.LeftOrTop,

                        defaultLocked = true,
                        
                        indicesToUnlock = new int[] { 5, 6 },

                        connectionPoint = new Vector2(748, 225),
                        
                        musicCategory = MusicCategoryEnum.Puzzle,
                        backgroundItem = BackgroundItemEnum.Shoes,
                    }, 
                    new MapConfiguration(Area4Levels[4], new Vector2(333, 365), 4)
                    {
                        connectionPoint = new Vector2(491, 485),

                        defaultLocked = true,

                        indicesToUnlock = new int[] { 6, 7, 8 },

                        storyIndex = 25,
                        musicCategory = MusicCategoryEnum.Dexterity,
                        backgroundItem = BackgroundItemEnum.Ties,
                    }, 
                    new MapConfiguration(Area4Levels[5], new Vector2(313, 515), 5)
                    {
                        connectionPoint = new Vector2(478, 565),

                        defaultLocked = true,

                        indicesToUnlock = new int[] { 7, 8 },

                        musicCategory = MusicCategoryEnum.Dexterity,
                        backgroundItem = BackgroundItemEnum.Money,
                    }, 
                    new MapConfiguration(Area4Levels[6], new Vector2(415, 365), 6, 5)
                    {
                        defaultLocked = true,

                        indicesToUnlock = new int[] { 8, 9, 10 },

                        connectionPoint = new Vector2(583, 440),

                        musicCategory = MusicCategoryEnum.Puzzle,
                        backgroundItem = BackgroundItemEnum.Shoes,
                    }, 
                    new MapConfiguration(Area4Levels[7], new Vector2(437, 515), 7, 6)
                    {
                        defaultLocked = true,

                        indicesToUnlock = new int[] { 9, 10 },

                        connectionPoint = new Vector2(608, 628),
                        
                        musicCategory = MusicCategoryEnum.Dexterity,
                        backgroundItem = BackgroundItemEnum.Ties,
                    }, 
                    new MapConfiguration(Area4Levels[8], new Vector2(375, 80), 8)
                    {
                        defaultLocked = true,

                        indicesToUnlock = new int[] { 10 },

                        connectionPoint = new Vector2(538, 140),

                        musicCategory = MusicCategoryEnum.Dexterity,
                        backgroundItem = BackgroundItemEnum.Shoes,
                    }, 
                    new MapConfiguration(Area4Levels[9], new Vector2(373, 185), 9, 2, 9, 3, 5, 7)
                    {
                        defaultLocked = true,

                        connectionPoint = new Vector2(543, 295),

                        musicCategory = MusicCategoryEnum.Dexterity,
                        backgroundItem = BackgroundItemEnum.Ties,
                    }
                );
            }
            #endregion

            #region Area5

            // AreaFive's first entry unlocks 2, 3 and 4 and the second 3 to 6, down to the tenth,
            // which unlocks nothing; several entries pick Puzzle for the single-player campaign
            // and Dexterity otherwise, the reverse of AreaTwo's third entry.
            if (areaToInitalize == null || areaToInitalize == Area.AreaFive)
            {
                int[] Area5Levels;
                if (GlobalSettings.numPlayers > 1)
                {
                    Area5Levels = AreaLevels.AreaFiveLevels.MPlevels;
                }
                else
                {
                    Area5Levels = AreaLevels.AreaFiveLevels.SPlevels;
                }

                // buildingIndex 1 and newsIndex 5 on the first entry are passed to the MapNode
                // constructor; TriggerEventsOnCompletion hands node.newsIndex to
                // mapNews.setNewsFeed. The ninth entry (…, 8, 2) links to the eighth and second
                // entries, and the tenth (…, 9, 1) to the ninth and first.
                BuildFormattedMapNodes(Area.AreaFive, MapLayoutEnum.None, resetArea, preserveScoresAndStatsOnReset,
                    new MapConfiguration(Area5Levels[0], new Vector2(100, 235))
                    {
                        connectionPoint = new Vector2(278, 290),

                        indicesToUnlock = new int[] { 2, 3, 4 },

                        buildingIndex = 1,
                        newsIndex = 5,

                        skipTokenReward = 2,

                        storyIndex = 25,
                        musicCategory = (GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayerCampaign) ? MusicCategoryEnum.Dexterity : MusicCategoryEnum.Puzzle,
                        backgroundItem = BackgroundItemEnum.Futon,
                    }, 
                    new MapConfiguration(Area5Levels[1], new Vector2(230, 210), 1)
                    {
                        connectionPoint = new Vector2(420, 300),

                        defaultLocked = true,

                        indicesToUnlock = new int[] { 3, 4, 5, 6 },

                        boardBarrierStyle = BoardBarrierStyleEnum.BouncePass,
                        barrierLayout = BoardBarrierLayoutEnum.Vert,
                        boardBarrierSideBias = BoardBarrierSideBias.LeftOrTop,

                        musicCategory = (GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayerCampaign) ? MusicCategoryEnum.Puzzle : MusicCategoryEnum.Dexterity,
                        backgroundItem = BackgroundItemEnum.SpeakersAcousticFoam,
                    }, 
                    new MapConfiguration(Area5Levels[2], new Vector2(300, 80), 2)
                    {
                        connectionPoint = new Vector2(475, 145),

                        defaultLocked = true,

                        indicesToUnlock = new int[] { 4, 5, 6 },
                        musicCategory = MusicCategoryEnum.Dexterity,
                        backgroundItem = BackgroundItemEnum.SpeakersAcousticFoam,
                    }, 
                    new MapConfiguration(Area5Levels[3], new Vector2(370, 210), 3)
                    {
                        connectionPoint = new Vector2(570, 310),

                        defaultLocked = true,

                        indicesToUnlock = new int[] { 5, 6 },

                        boardBarrierStyle = BoardBarrierStyleEnum.BouncePass,
                        barrierLayout = BoardBarrierLayoutEnum.Vert,
                        boardBarrierSideBias = BoardBarrierSideBias.LeftOrTop,
                        backgroundItem = BackgroundItemEnum.Futon,
                        musicCategory = (GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayerCampaign) ? MusicCategoryEnum.Puzzle : MusicCategoryEnum.Dexterity,
                    }, 
                    new MapConfiguration(Area5Levels[4], new Vector2(520, 225), 4)
                    {
                        connectionPoint = new Vector2(580, 256),

                        defaultLocked = true,

                        indicesToUnlock = new int[] { 6, 7, 8 },

                        musicCategory = MusicCategoryEnum.Puzzle,
                        backgroundItem = BackgroundItemEnum.Futon,
                    }, 
                    new MapConfiguration(Area5Levels[5], new Vector2(520, 440), 5)
                    {
                        connectionPoint = new Vector2(670, 460),

                        defaultLocked = true,

                        indicesToUnlock = new int[] { 7, 8 },

                        musicCategory = (GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayerCampaign) ? MusicCategoryEnum.Puzzle : MusicCategoryEnum.Dexterity,
                        backgroundItem = BackgroundItemEnum.SpeakersAcousticFoam,
                    }, 
                    new MapConfiguration(Area5Levels[6], new Vector2(420, 375), 6, 4)
                    {
                        defaultLocked = true,

                        indicesToUnlock = new int[] { 8, 9, 10 },

                        connectionPoint = new Vector2(605, 405),

                        boardBarrierStyle = BoardBarrierStyleEnum.BouncePass,
                        barrierLayout = BoardBarrierLayoutEnum.Vert,
                        boardBarrierSideBias = BoardBarrierSideBias.LeftOrTop, 
                        musicCategory = MusicCategoryEnum.Dexterity,
                        backgroundItem = BackgroundItemEnum.BowTies,
                    }, 
                    new MapConfiguration(Area5Levels[7], new Vector2(290, 375), 7)
                    {
                        defaultLocked = true,

                        indicesToUnlock = new int[] { 9, 10 },

                        connectionPoint = new Vector2(485, 405),

                        boardBarrierStyle = BoardBarrierStyleEnum.BouncePass,
                        barrierLayout = BoardBarrierLayoutEnum.Vert,
                        boardBarrierSideBias = BoardBarrierSideBias.LeftOrTop,
                        musicCategory = MusicCategoryEnum.Dexterity,
                        backgroundItem = BackgroundItemEnum.SpeakersAcousticFoam,
                    }, 
                    new MapConfiguration(Area5Levels[8], new Vector2(165, 375), 8, 2)
                    {
                        connectionPoint = new Vector2(352, 525),

                        defaultLocked = true,

                        indicesToUnlock = new int[] { 10 },

                        musicCategory = MusicCategoryEnum.Dexterity,
                        backgroundItem = BackgroundItemEnum.SpeakersAcousticFoam,
                    }, 
                    new MapConfiguration(Area5Levels[9], new Vector2(35, 395), 9, 1)
                    {
                        connectionPoint = new Vector2(215, 570),
                        defaultLocked = true,

                        musicCategory = (GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayerCampaign) ? MusicCategoryEnum.Puzzle : MusicCategoryEnum.Dexterity,
                        backgroundItem = BackgroundItemEnum.Futon,
                    }
                );
            }

            #endregion

            #region Area6

            // AreaSix's first entry unlocks only entries 2 and 3 and rewards one skip token; from
            // there each entry unlocks the next two, down to the tenth, which unlocks nothing.
            if (areaToInitalize == null || areaToInitalize == Area.AreaSix)
            {
                int[] Area6Levels;
                if (GlobalSettings.numPlayers > 1)
                {
                    Area6Levels = AreaLevels.AreaSixLevels.MPlevels;
                }
                else
                {
                    Area6Levels = AreaLevels.AreaSixLevels.SPlevels;
                }

                // Each later entry links back to the one before it, and the seventh (…, 6, 4) also
                // links to the fourth.
                BuildFormattedMapNodes(Area.AreaSix, MapLayoutEnum.None, resetArea, preserveScoresAndStatsOnReset,
                    new MapConfiguration(Area6Levels[0], new Vector2(15, 450))
                    {
                        connectionPoint = new Vector2(185, 550),

                        buildingIndex = 1,
                        newsIndex = 5,

                        skipTokenReward = 1,

                        indicesToUnlock = new int[] { 2, 3 },

                        storyIndex = 26,
                        backgroundItem = BackgroundItemEnum.Boxes,
                        musicCategory = MusicCategoryEnum.Puzzle,
                    }, 
                    new MapConfiguration(Area6Levels[1], new Vector2(115, 300), 1)
                    {
                        connectionPoint = new Vector2(290, 315),

                        defaultLocked = true,

                        indicesToUnlock = new int[] { 3, 4 },

                        boardBarrierStyle = BoardBarrierStyleEnum.BouncePass,
                        barrierLayout = BoardBarrierLayoutEnum.Vert,
                        boardBarrierSideBias = BoardBarrierSideBias.LeftOrTop,

                        backgroundItem = BackgroundItemEnum.UsbHubs,
                        musicCategory = (GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayerCampaign) ? MusicCategoryEnum.Puzzle : MusicCategoryEnum.Dexterity,
                    }, 
                    new MapConfiguration(Area6Levels[2], new Vector2(225, 425), 2)
                    {
                        connectionPoint = new Vector2(370, 420),

                        defaultLocked = true,

                        indicesToUnlock = new int[] { 4, 5 },

                        backgroundItem = BackgroundItemEnum.Futon,
                        musicCategory = MusicCategoryEnum.Dexterity,
                    }, 
                    new MapConfiguration(Area6Levels[3], new Vector2(305, 500), 3)
                    {
                        connectionPoint = new Vector2(470, 530),

                        defaultLocked = true,

                        indicesToUnlock = new int[] { 5, 6 },

                        backgroundItem = BackgroundItemEnum.Boxes,
                        musicCategory = MusicCategoryEnum.Puzzle,
                    }, 
                    new MapConfiguration(Area6Levels[4], new Vector2(365, 325), 4)
                    {
                        connectionPoint = new Vector2(560, 345),

                        defaultLocked = true,

                        indicesToUnlock = new int[] { 6, 7 },

                        boardBarrierStyle = BoardBarrierStyleEnum.BouncePass,
                        barrierLayout = BoardBarrierLayoutEnum.Vert,
                        boardBarrierSideBias = BoardBarrierSideBias.LeftOrTop, 
                        backgroundItem = BackgroundItemEnum.FireWires,
                        musicCategory = (GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayerCampaign) ? MusicCategoryEnum.Puzzle : MusicCategoryEnum.Dexterity,
                    }, 
                    new MapConfiguration(Area6Levels[5], new Vector2(450, 425), 5)
                    {
                        connectionPoint = new Vector2(615, 505),

                        defaultLocked = true,

                        indicesToUnlock = new int[] { 7, 8 },

                        backgroundItem = BackgroundItemEnum.Futon,
                        musicCategory = (GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayerCampaign) ? MusicCategoryEnum.Puzzle : MusicCategoryEnum.Dexterity,
                    }, 
                    new MapConfiguration(Area6Levels[6], new Vector2(515, 240), 6, 4)
                    {
                        connectionPoint = new Vector2(700, 235),

                        defaultLocked = true,

                        indicesToUnlock = new int[] { 8, 9 },

                        backgroundItem = BackgroundItemEnum.SpeakersAcousticFoam,

                        musicCategory = (GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayerCampaign) ? MusicCategoryEnum.Puzzle :  MusicCategoryEnum.Dexterity,
                    }, 
                    new MapConfiguration(Area6Levels[7], new Vector2(595, 400), 7)
                    {
                        connectionPoint = new Vector2(740, 400),

                        defaultLocked = true,

                        indicesToUnlock = new int[] { 9, 10 },

                        backgroundItem = BackgroundItemEnum.BowTies,

                        musicCategory = (GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayerCampaign) ? MusicCategoryEnum.Puzzle : MusicCategoryEnum.Dexterity,
                    }, 
                    new MapConfiguration(Area6Levels[8], new Vector2(725, 425), 8)
                    {
                        connectionPoint = new Vector2(865, 430),

                        defaultLocked = true,

                        indicesToUnlock = new int[] { 10 },

                        backgroundItem = BackgroundItemEnum.Shoes,

                        musicCategory = MusicCategoryEnum.Puzzle,
                    }, 
                    new MapConfiguration(Area6Levels[9], new Vector2(845, 500), 9)
                    {
                        connectionPoint = new Vector2(920, 445),

                        defaultLocked = true,

                        backgroundItem = BackgroundItemEnum.Money,

                        musicCategory = MusicCategoryEnum.Dexterity,
                    }
                );
            }
            #endregion
        }

        /// <summary>
        /// Routes a configuration list to a builder by layout. None passes positions through
        /// unchanged to BuildMapNodes; the grid layouts first treat each nodePosition as a grid
        /// cell and scale it from a fixed top-left corner and spacing. A layout value without a
        /// case builds nothing.
        /// </summary>
        private void BuildFormattedMapNodes(Area area, MapLayoutEnum MapLayout, bool resetArea, bool preserveScoresAndStatsOnReset, params MapConfiguration[] MapConfigurations)
        {
            switch (MapLayout)
            {
                case MapLayoutEnum.None:
                    BuildMapNodes(area, resetArea, preserveScoresAndStatsOnReset, MapConfigurations);
                    break;

                // Grid3x2 uses corner (230, 165) and spacing (250, 270), so cell (1, 2) lands at
                // (480, 705); Grid4x3 keeps the corner with spacing (110, 110), putting cell (1,
                // 2) at (340, 385).
                case MapLayoutEnum.Grid3x2:
                    BuildMapNodeGrid(area, new Vector2(230, 165), new Vector2(250, 270), resetArea, preserveScoresAndStatsOnReset, MapConfigurations);
                    break;

                case MapLayoutEnum.Grid4x3:
                    BuildMapNodeGrid(area, new Vector2(230, 165), new Vector2(110, 110), resetArea, preserveScoresAndStatsOnReset, MapConfigurations);
                    break;
            }
        }

        /// <summary>
        /// Converts grid cells to screen positions and then delegates to BuildMapNodes. It
        /// overwrites nodePosition, connectedPositions and positionsToUnlock inside the
        /// MapConfiguration objects and arrays it is given, so a configuration passed through twice
        /// would be scaled twice. Index-based links need no conversion because BuildMapNodes
        /// resolves them from the already scaled nodePosition values.
        /// </summary>
        private void BuildMapNodeGrid(Area area, Vector2 gridPositionTL, Vector2 tileSpacing, bool resetArea, bool preserveScoresAndStatsOnReset, params MapConfiguration[] MapConfigurations)
        {
            int mapConfigLength = MapConfigurations.Length;

            for (int i = 0; i < mapConfigLength; i++)
            {
                MapConfiguration mapConfig = MapConfigurations[i];

                //Adjust the position to match the relative tile size provided, starting from the desired top left location
                mapConfig.nodePosition = gridPositionTL + new Vector2(mapConfig.nodePosition.X * tileSpacing.X, mapConfig.nodePosition.Y * tileSpacing.Y);
            }

            // Explicit positions in connectedPositions and positionsToUnlock are also given in
            // grid cells and must be scaled the same way, or they would match no node's key in
            // BuildMapNodes.
            for (int i = 0; i < mapConfigLength; i++)
            {
                MapConfiguration mapConfig = MapConfigurations[i];

                if (mapConfig.connectedPositions != null)
                {
                    int j = mapConfig.connectedPositions.Length;
                    for (int k = 0; k < j; k++)
                    {
                        mapConfig.connectedPositions[k] = gridPositionTL + new Vector2(mapConfig.connectedPositions[k].X * tileSpacing.X, mapConfig.connectedPositions[k].Y * tileSpacing.Y);
                    }
                }

                if (mapConfig.positionsToUnlock != null)
                {
                    int j = mapConfig.positionsToUnlock.Length;
                    for (int k = 0; k < j; k++)
                    {
                        mapConfig.positionsToUnlock[k] = gridPositionTL + new Vector2(mapConfig.positionsToUnlock[k].X * tileSpacing.X, mapConfig.positionsToUnlock[k].Y * tileSpacing.Y);
                    }
                }
            }

            BuildMapNodes(area, resetArea, preserveScoresAndStatsOnReset, MapConfigurations);
        }

        /// <summary>
        /// Creates one MapNode per configuration, then resolves 1-based indices into positions,
        /// then links nodes through a position lookup. The three passes run in this order so every
        /// node exists before any link is made, letting an entry link to a later one. Node
        /// positions double as keys, so two configurations in one call must not share a
        /// nodePosition.
        /// </summary>
        private void BuildMapNodes(Area area, bool resetArea, bool preserveScoresOnReset, params MapConfiguration[] MapConfigurations)
        {
            // The area's numeric enum value, left-padded to two digits in levelName: in an area
            // whose value is 3, the fourth node is named "03.04".
            string areaName = ((int)(area)).ToString();

            // On a reset the area's lists already exist and the new nodes are not added, so the
            // lists keep the node objects from the first build.
            if (!resetArea)
            {
                areaNodes.Add(area, new List<MapNode>());
                areaEdges.Add(area, new List<Edge>());
            }

            Dictionary<Vector2, MapNode> mapNodesByPosition = new Dictionary<Vector2, MapNode>();

            int configurationsCount = MapConfigurations.Length;

            //Create the nodes
            for (int i = 0; i < configurationsCount; ++i)
            {
                MapConfiguration mc = MapConfigurations[i];

                // The constructor receives level number, golden override, background, story, news
                // and building indices, barrier settings and music; levelName, skip reward, silver
                // override and connectionPoint are set afterwards in the initializer.
                MapNode node = new MapNode(area, mc.nodePosition, mc.levelNumber, mc.goldenEnergyOverride, mc.backgroundItem, mc.storyIndex, mc.newsIndex, mc.buildingIndex, mc.barrierLayout, mc.boardBarrierStyle, mc.boardBarrierSideBias, mc.musicCategory)
                {
                    levelName = areaName.PadLeft(2, '0') + "." + (i + 1).ToString().PadLeft(2, '0'),
                    skipTokenReward = mc.skipTokenReward,
                    silverEnergyOverride = mc.silverEnergyOverride,
                    connectionPoint = mc.connectionPoint,
                };

                // Progress fields are written only for nodes with fresh stored data or on a reset,
                // so a normal rebuild keeps saved progress. The lock, enabled and skipped states
                // come from the configuration defaults.
                if (node.IsNewStoredData || resetArea)
                {
                    node.IsNewStoredData = false;

                    node.isSolved = false;
                    node.isLocked = mc.defaultLocked;
                    node.enabled = mc.defaultEnabled;
                    node.isSkipped = mc.defaultSkipped;

                    // Scores and play statistics are cleared unless the caller asked to keep them.
                    if (!preserveScoresOnReset)
                    {
                        node.goldenEnergyObtained = false;
                        node.silverEnergyObtained = false;
                        node.bronzeEnergyObtained = false;

                        node.previousBest = 0;
                        node.playsBeforeWin = 0;
                        node.numberOfPlays = 0;
                    }
                }

                if (!resetArea)
                {
                    areaNodes[area].Add(node);
                }

                // Dictionary.Add throws ArgumentException on a duplicate position, so two entries
                // at the same spot in one area stop the build.
                mapNodesByPosition.Add(mc.nodePosition, node);
            }

            //Go back thru and for those configs that didn't provide a list of locations but instead referenced other nodes via their index,
            //fill in those by position now
            for (int j = 0; j < configurationsCount; ++j)
            {
                //Determine connected positions
                if (MapConfigurations[j].connectedPositions == null && MapConfigurations[j].connectedIndices != null && MapConfigurations[j].connectedIndices.Length > 0)
                {
                    // Indices are only used when no explicit positions were supplied. Each 1-based
                    // index k reads MapConfigurations[k - 1].nodePosition; an index of 0 or above
                    // the entry count throws IndexOutOfRangeException. The resolved array is
                    // stored back into the configuration.
                    MapConfigurations[j].connectedPositions = new Vector2[MapConfigurations[j].connectedIndices.Length];
                    for (int k = 0, l = MapConfigurations[j].connectedIndices.Length; k < l; ++k)
                    {
                        //adjust for 1 based indexing    
                        MapConfigurations[j].connectedPositions[k] = MapConfigurations[MapConfigurations[j].connectedIndices[k] - 1].nodePosition;
                    }
                }

                //Determine unlockable positions
                if (MapConfigurations[j].positionsToUnlock == null && MapConfigurations[j].indicesToUnlock != null && MapConfigurations[j].indicesToUnlock.Length > 0)
                {
                    // Unlock targets are resolved the same way: for AreaTwo's first entry,
                    // indicesToUnlock 2, 3, 4 become the positions of the second, third and fourth
                    // entries.
                    MapConfigurations[j].positionsToUnlock = new Vector2[MapConfigurations[j].indicesToUnlock.Length];
                    for (int k = 0, l = MapConfigurations[j].indicesToUnlock.Length; k < l; ++k)
                    {
                        //adjust for 1 based indexing
                        MapConfigurations[j].positionsToUnlock[k] = MapConfigurations[MapConfigurations[j].indicesToUnlock[k] - 1].nodePosition;
                    }
                }
            }

            //Link the nodes and unlockable nodes now that the nodes have been built
            for (int i = 0; i < configurationsCount; ++i)
            {
                // The lookup by position retrieves the node made for this entry in the first pass.
                MapNode node = mapNodesByPosition[MapConfigurations[i].nodePosition];

                if (MapConfigurations[i].connectedPositions != null)
                {
                    for (int j = 0, k = MapConfigurations[i].connectedPositions.Length; j < k; ++j)
                    {
                        // A position with no node in this call is skipped silently, so explicit
                        // positions outside the area produce no link.
                        if (mapNodesByPosition.ContainsKey(MapConfigurations[i].connectedPositions[j]))
                        {
                            MapNode nextNode = mapNodesByPosition[MapConfigurations[i].connectedPositions[j]];

                            node.addNextNode(nextNode);
                        }
                    }
                }

                if (MapConfigurations[i].positionsToUnlock != null)
                {
                    for (int j = 0, k = MapConfigurations[i].positionsToUnlock.Length; j < k; ++j)
                    {
                        if (mapNodesByPosition.ContainsKey(MapConfigurations[i].positionsToUnlock[j]))
                        {
                            MapNode nextNode = mapNodesByPosition[MapConfigurations[i].positionsToUnlock[j]];
                            
                            // AddNodeToEnable records the target on this node;
                            // TriggerEventsOnCompletion later walks nodesToEnable to unlock them.
                            node.AddNodeToEnable(nextNode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// None keeps positions as screen coordinates; the grid values make BuildFormattedMapNodes
        /// scale them with a fixed corner and spacing.
        /// </summary>
        private enum MapLayoutEnum
        {
            None,
            Grid3x2,
            Grid4x3
        }

        /// <summary>
        /// Mutable description of one map node before it exists. Object initializers set the
        /// optional fields, and the constructor sets level number, position and how to find linked
        /// nodes. BuildMapNodes and BuildMapNodeGrid write back into these objects, so each
        /// instance belongs to a single build call.
        /// </summary>
        private class MapConfiguration
        {
            /// <summary>
            /// Screen position under MapLayoutEnum.None, grid cell under a grid layout; also the
            /// key used to find this node when linking.
            /// </summary>
            public Vector2 nodePosition = Vector2.Zero;

            /// <summary>
            /// Nullable, so an entry that does not set it passes null to the node.
            /// </summary>
            public Vector2? connectionPoint = null;

            public int levelNumber = 0;

            /// <summary>
            /// Explicit link targets by position take priority; connectedIndices are used only when
            /// this is null.
            /// </summary>
            public Vector2[] connectedPositions = null;
            public int[] connectedIndices = null;

            /// <summary>
            /// Likewise, indicesToUnlock are resolved only when no explicit unlock positions were
            /// given.
            /// </summary>
            public Vector2[] positionsToUnlock = null;
            public int[] indicesToUnlock = null;

            /// <summary>
            /// These defaults are applied only when a node's stored data is new or the area is
            /// being reset; left as they are, a node starts enabled, unlocked and not skipped.
            /// </summary>
            public bool defaultEnabled = true;
            public bool defaultLocked = false;
            public bool defaultSkipped = false;
            
            /// <summary>
            /// Zero unless set; AreaThree's first entry uses 500 and 200.
            /// </summary>
            public int goldenEnergyOverride = 0;
            public int silverEnergyOverride = 0;

            public BackgroundItemEnum backgroundItem = BackgroundItemEnum.Hidden;

            public BoardBarrierLayoutEnum barrierLayout = BoardBarrierLayoutEnum.None;
            public BoardBarrierStyleEnum boardBarrierStyle = BoardBarrierStyleEnum.BouncePass;
            public BoardBarrierSideBias boardBarrierSideBias = BoardBarrierSideBias.RightOrBottom;
            
            /// <summary>
            /// No initializer, so an entry that does not set it gets the enum's zero value.
            /// </summary>
            public MusicCategoryEnum musicCategory;

            /// <summary>
            /// Each index stays -1 unless an entry sets it.
            /// </summary>
            public int storyIndex = -1;
            public int newsIndex = -1;
            public int buildingIndex = -1;

            /// <summary>
            /// Tokens awarded the first time the node is solved without having been skipped.
            /// </summary>
            public int skipTokenReward = 0;

            /// <summary>
            /// Private, so every configuration is built with a level number.
            /// </summary>
            private MapConfiguration()
            {
            }

            /// <summary>
            /// Defaults the position to Vector2.Zero and leaves both link sources null.
            /// </summary>
            public MapConfiguration(int LevelNumber): this(LevelNumber, Vector2.Zero)
            {
            }

            public MapConfiguration(int LevelNumber, Vector2 gridPosition): this(LevelNumber, gridPosition, null, null)
            {
            }

            public MapConfiguration(int LevelNumber, Vector2 gridPosition, Vector2[] connectedPositions): this (LevelNumber, gridPosition, connectedPositions, null)
            {
            }

            /// <summary>
            /// params lets entries list connected slot numbers directly, as in (level, position, 4,
            /// 7); when no ints follow, C# overload resolution picks the two-argument form instead.
            /// </summary>
            public MapConfiguration(int LevelNumber, Vector2 gridPosition, params int[] connectedIndices): this (LevelNumber, gridPosition, null, connectedIndices)
            {
            }

            /// <summary>
            /// All shorter constructors end here; either array may be null.
            /// </summary>
            public MapConfiguration(int LevelNumber, Vector2 gridPosition, Vector2[] connectedPositions, int[] connectedIndices)
            {
                this.levelNumber = LevelNumber;
                this.nodePosition = gridPosition;
                this.connectedPositions = connectedPositions;
                this.connectedIndices = connectedIndices;

            }
        }

        /// <summary>
        /// Rebuilds one MapCreature per active player. The loop counter i becomes the worm's
        /// PlayerIndex while playerSpot, the player's slot number, picks the colour and keys
        /// playerAvatars, so with active slots 0 and 2 the second worm gets PlayerIndex 1 but is
        /// stored under key 2. Afterwards the controlling player's current node shuffles the
        /// avatars; that lookup throws KeyNotFoundException if the controlling player is not among
        /// the active ones.
        /// </summary>
        public void InitializeCharacters()
        {
            playerAvatars.Clear();
            List<byte> players = globalSettings.activePlayers.GetPlayers();
            for (byte i = 0; i < players.Count; ++i)
            {
                byte playerSpot = players[i];
                Tom worm = new Tom((PlayerIndex)i);
                worm.Initialize(false, false, GlobalSettings.wormLength, Vector2.Zero, Tom.playerColors[playerSpot], playerSpot);
                playerAvatars.Add(playerSpot, new MapCreature(this, Vector2.Zero, Tom.playerColors[playerSpot], playerSpot, GlobalSettings.playerName, ref worm));
            }
            playerAvatars[globalSettings.activePlayers.GetControllingPlayer()].currentMapNode.ShuffleAvatars();
        }

        /// <summary>
        /// Applies the effects of finishing a node, by play or by skip. Token rules, traced: a
        /// first solve of a fresh node pays skipTokenReward; solving a node skipped earlier pays
        /// back one token and raises skipTokenEarnedBackMessageReady but not the reward;
        /// skipAreaNode sets isSkipped before calling here, so a skip earns neither; re-solving a
        /// solved node pays nothing. Then it updates the news feed and, if the node still has
        /// things to unlock, reveals its zone and unlocks its targets.
        /// </summary>
        public void TriggerEventsOnCompletion(MapNode node, bool skipped)
        {
            if (!node.isSolved && node.isSkipped && !skipped)
            {
                awardSkipTokens(1);
                skipTokenEarnedBackMessageReady = true;
            }
            
            if (!node.isSolved && !node.isSkipped)
            {
                awardSkipTokens(node.skipTokenReward);
            }
            
            // A skip leaves isSolved as it was, while a solve sets isSolved and flicker and clears
            // isSkipped, so the node then colours as solved rather than skipped.
            if (skipped)
            {
                node.isSkipped = true;
            }
            else
            {
                node.isSolved = true;
                node.flicker = true;
                node.isSkipped = false;
            }

            // Runs on every completion, including skips and repeat solves.
            globalSettings.mapNews.setNewsFeed(node.newsIndex);

            if (node.UnlocksStuff())
            {
                EnableZone(node.zoneToEnable);

                // The list is reused across completions; clearing it means StopTransition only
                // affects nodes from the latest unlock.
                if (nodeInTransition == null)
                {
                    nodeInTransition = new List<MapNode>();
                }
                else
                {
                    nodeInTransition.Clear();
                }

                if (node.nodesToEnable != null && node.nodesToEnable.Count > 0)
                {
                    double transitionDelay = 0;

                    // Only nodes that are still locked get an animation, each starting 0.5 seconds
                    // after the previous animated one: three locked targets start at 0, 0.5 and
                    // 1.0 seconds, and an already unlocked target in between does not advance the
                    // delay.
                    foreach (MapNode newNode in node.nodesToEnable)
                    {
                        //new nodes will appear in staggered order
                        if (newNode.isLocked == true)
                        {
                            newNode.unlockTransitionStartOffsetSec = transitionDelay;
                            nodeInTransition.Add(newNode);
                            newNode.currentTransitioningState = MapNode.StateTransitionTypeEnum.FromLockedToNormal;

                            transitionDelay += 0.5;
                        }

                        // Every target is made visible and unlocked, whether or not it was
                        // animated, and refreshes its state textures.
                        EnableNode(newNode);
                        newNode.RefreshNodeStateTextures();
                    }
                }
                // Clearing both fields makes this a one-time unlock: a later completion of the
                // same node finds no zone and no targets left here.
                node.zoneToEnable = Zone.None;
                node.nodesToEnable = null;
            }
        }

        /// <summary>
        /// Ends the unlock animation of the nodes recorded by the last TriggerEventsOnCompletion by
        /// setting their transition state to None; does nothing if no unlock has happened yet.
        /// </summary>
        public void StopTransition()
        {
            if (nodeInTransition != null)
            {
                foreach (MapNode n in nodeInTransition)
                {
                    n.currentTransitioningState = MapNode.StateTransitionTypeEnum.None;
                }
            }
        }

        /// <summary>
        /// Zone.None means the node reveals no zone; any other value must be a key in zoneNodes or
        /// the lookup throws KeyNotFoundException.
        /// </summary>
        private void EnableZone(Zone zone)
        {
            if (zone != Zone.None)
            {
                EnableZoneNodes(zoneNodes[zone]);
            }
        }

        /// <summary>
        /// A null target is ignored; otherwise the node becomes visible and unlocked, with its
        /// solved and skipped flags left alone.
        /// </summary>
        private void EnableNode(MapNode node)
        {
            if (node != null)
            {
                node.isVisible = true;
                node.isLocked = false;
            }
        }

        /// <summary>
        /// Hiding only changes visibility; lock and solve state are untouched, and
        /// UpdateEdgeStatuses disables edges to hidden nodes on its next run.
        /// </summary>
        private void DisableZoneNodes(List<MapNode> nodes)
        {
            foreach (MapNode node in nodes)
            {
                node.isVisible = false;
            }
        }

        public void EnableZoneNodes(List<MapNode> nodes)
        {
            foreach (MapNode node in nodes)
            {
                node.isVisible = true;
            }
        }

        /// <summary>
        /// Lazy singleton accessor: the first call runs the constructor, which builds the whole map
        /// and the avatars, and later calls return that same object.
        /// </summary>
        public static AreaMapData GetInstance()
        {
            if (instance == null)
            {
                instance = new AreaMapData();
            }
            return instance;
        }

        /// <summary>
        /// Edge states read only node flags and visibility, never node colours, so the two updates
        /// can run in either order; UpdateNodesAndEdges runs them the other way round with the same
        /// result.
        /// </summary>
        public void UpdateMapData()
        {
            UpdateNodeStatuses();
            UpdateEdgeStatuses();
        }

        /// <summary>
        /// Creates one disabled Edge for every downstream link of every node in every area and
        /// appends it to that area's edge list. It does not clear areaEdges, so each area key must
        /// exist and a second call without clearing adds duplicate edges. Edges stay disabled until
        /// UpdateEdgeStatuses enables them.
        /// </summary>
        public void AddEdges()
        {
            foreach (Area areaScan in areaNodes.Keys)
            {
                foreach (MapNode n1 in areaNodes[areaScan])
                {
                    foreach (MapNode n2 in n1.downstreamNodes)
                    {
                        Edge edge = new Edge(n1, n2, 0);
                        edge.Initialize();   // load content.
                        edge.enabled = false;

                        areaEdges[areaScan].Add(edge);
                    }
                }
            }
        }

        /// <summary>
        /// Sets each node's core colour from its flags, first match wins: skipped is purple even if
        /// also solved, then solved green, then a positive energyCost orange, then locked red, then
        /// a negative levelNumberToLoad yellow, otherwise cyan. Example: a locked, unsolved node
        /// with energyCost 5 shows orange, not red.
        /// </summary>
        public void UpdateNodeStatuses()
        {
            foreach (Area area in areaNodes.Keys)
            {
                foreach (MapNode node in areaNodes[area])
                {
                    if (node.isSkipped == true)
                    {
                        node.graphCore.color = Color.Purple;
                    }
                    else if (node.isSolved == true)
                    {
                        node.graphCore.color = Color.Green;
                    }
                    else if (node.energyCost > 0)
                    {
                        node.graphCore.color = Color.Orange;
                    }
                    else if (node.isLocked == true)
                    {
                        node.graphCore.color = Color.Red;
                    }
                    else if (node.levelNumberToLoad < 0)
                    {
                        node.graphCore.color = Color.Yellow;
                    }
                    else
                    {
                        node.graphCore.color = Color.Cyan;
                    }
                }
            }
        }

        /// <summary>
        /// Per-frame chatter driver, then avatar update. When chatterTimer runs out it picks one of
        /// three chatter tracks, schedules the next line, chooses a speaker and makes it happy.
        /// While a line is active it waits until both the emotion timer and the keyed sound cue
        /// have finished, then resets faces and, for a line aimed at another avatar, rolls a 50
        /// percent chance of an immediate reply. At least one avatar must exist whenever a line
        /// starts, since the speaker is picked with ElementAt.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            chatterTimer -= gameTime.ElapsedGameTime.TotalSeconds;
            // Pick somebody to say something
            if (chatterTimer <= 0)
            {
                Random rnd = new Random();
                // Next(0, 3) yields 0, 1 or 2, one value for each chatter track.
                int rndNum = rnd.Next(0, 3);
                currentChatterTrack = SFXtracks.None;
                switch (rndNum)
                {
                    case 0:
                        currentChatterTrack = SFXtracks.TomChatter1;
                        break;
                    case 1:
                        currentChatterTrack = SFXtracks.TomChatter2;
                        break;
                    case 2:
                        currentChatterTrack = SFXtracks.TomChatter3;
                        break;
                }

                // Rescheduling happens before the speaker is chosen, so a reply line also sets up
                // a fresh 10 to 30 second wait for the next unprompted line.
                ResetChatterTimer();

                // Select the player
                byte Player = 0;
                // On a reply the previous listener becomes the speaker; otherwise a random
                // dictionary position picks any avatar, including the last speaker.
                if (chatterReply)
                {
                    Player = currentListeningPlayer;
                }
                else
                {
                    rnd = new Random();
                    rndNum = rnd.Next(0, playerAvatars.Keys.Count);
                    var item = playerAvatars.ElementAt(rndNum);
                    Player = item.Key;
                }
                currentChatteringPlayerEmotion = EmotionEnum.Happy;
                playerAvatars[Player].worm.SetCurrentEmotion(currentChatteringPlayerEmotion);


                //Go in here if there are more than one player, always reply with a happy face
                if (currentChatteringPlayerEmotion == EmotionEnum.Happy && playerAvatars.Count > 1)
                {
                    rnd = new Random();
                    // A reply always addresses the other avatar, with rndNum forced to 0; a fresh
                    // line does so half the time through Next(0, 2).
                    if (!chatterReply)
                    {
                        rndNum = rnd.Next(0, 2);
                    }
                    else
                    {
                        rndNum = 0;
                    }
                    byte OtherPlayer = 0;
                    // Then, 50/50 it'll focus on another worm
                    if (rndNum == 0)
                    {
                        chattingToOtherTom = true;
                        // On a reply the roles swap: if A spoke to B, B now speaks back to A.
                        // Otherwise a random listener is drawn until it differs from the speaker,
                        // which ends because this branch needs more than one avatar.
                        if (chatterReply)
                        {
                            OtherPlayer = currentChatteringPlayer;
                        }
                        else
                        {
                            rnd = new Random();
                            rndNum = rnd.Next(0, playerAvatars.Keys.Count);
                            var item = playerAvatars.ElementAt(rndNum);
                            OtherPlayer = item.Key;
                            while (OtherPlayer == Player)
                            {
                                rndNum = rnd.Next(0, playerAvatars.Keys.Count);
                                OtherPlayer = playerAvatars.ElementAt(rndNum).Key;
                            }
                        }

                        // Eye tracking is only set when the two worms' offset positions differ;
                        // the look target is the listener's screen position plus its offset.
                        if (playerAvatars[Player].worm.currentOffsetPosition != playerAvatars[OtherPlayer].worm.currentOffsetPosition)
                        {
                            playerAvatars[Player].worm.SetCurrentEyeMovement(EyeMovementTypeEnum.LookAtTrack, playerAvatars[OtherPlayer].worm.ScreenPosition + playerAvatars[OtherPlayer].worm.currentOffsetPosition);
                        }
                        currentListeningPlayer = OtherPlayer;

                        // The listener shows a neutral, angry or scared face, chosen evenly, aimed
                        // at the speaker's position.
                        rndNum = new Random().Next(0, 3);
                        switch (rndNum)
                        {
                            case 0:
                                currentListeningPlayerEmotion = EmotionEnum.Neutral;
                                break;
                            case 1:
                                currentListeningPlayerEmotion = EmotionEnum.Angry;
                                break;
                            case 2:
                                currentListeningPlayerEmotion = EmotionEnum.Scared;
                                break;
                        }
                        playerAvatars[OtherPlayer].worm.SetCurrentEmotion(currentListeningPlayerEmotion, playerAvatars[Player].screenPosition + playerAvatars[Player].worm.currentOffsetPosition);
                    }
                }
                // The stored speaker key is read when the line ends, to reset the face and query
                // the keyed cue; chatterReply is cleared so one roll yields at most one reply.
                currentChatteringPlayer = Player;
                chatterReply = false;
                chatterEmotionTimer = chatterEmotionDuration;

                // The speaker's emotion is always Happy at this point, so the cue plays every
                // time, keyed by the speaker's number as a string.
                if (currentChatteringPlayerEmotion == EmotionEnum.Happy)
                {
                    GameAudio.PlaySFXCue(currentChatterTrack, currentChatteringPlayer.ToString());
                }
            }
            else if (currentChatterTrack != SFXtracks.None)
            {
                chatterEmotionTimer -= gameTime.ElapsedGameTime.TotalSeconds;
                // The cue is checked with the same player-number key that started it, so the face
                // stays until both the 0.25 second minimum and the audio have ended.
                if (chatterEmotionTimer <= 0 && !GameAudio.IsKeyedSFXCuePlaying(currentChatterTrack, currentChatteringPlayer.ToString()))
                {
                    currentChatterTrack = SFXtracks.None;
                    playerAvatars[currentChatteringPlayer].worm.SetCurrentEmotion(EmotionEnum.Neutral);
                    if (chattingToOtherTom)
                    {
                        playerAvatars[currentListeningPlayer].worm.SetCurrentEmotion(EmotionEnum.Neutral);
                    }

                    // 50/50 Reply
                    if (chattingToOtherTom)
                    {
                        // A zero roll sets chatterTimer to 0 and chatterReply, so the next frame
                        // starts a reply with roles swapped; since a reply also targets another
                        // avatar, it can itself be answered, each time with a 50 percent chance.
                        Random rnd = new Random();
                        int roll = rnd.Next(0, 2);
                        if (roll == 0)
                        {
                            chatterTimer = 0;
                            chatterReply = true;
                        }
                        chattingToOtherTom = false;
                    }
                }
            }

            // Every avatar is updated each frame, whatever the chatter state.
            foreach (byte player in playerAvatars.Keys)
            {
                playerAvatars[player].Update(gameTime);
            }
        }

        /// <summary>
        /// Handles one direction per call, checking down, right, left and up in that order. The
        /// avatar of the player who gave the input moves first; only if that move succeeds are all
        /// other avatars moved the same way, their own results ignored, and MoveHandled set. The
        /// avatar is looked up by casting playerIndex to byte, so an index with no avatar under
        /// that key throws KeyNotFoundException. phInput keeps its initial false, so callers learn
        /// about the move through MoveHandled.
        /// </summary>
        public bool HandlePlayerInput(InputState input, PlayerIndex playerIndex, MapCreature playerAvatar, LocalNetworkGamer gamer, out bool MoveHandled)
        {
            Boolean phInput = false;
            try
            {
                // MoveHandled is assigned first so the out parameter is set on every path,
                // including when no direction is pressed.
                MoveHandled = false;
                if (input.PlayerInputDown(false, playerIndex))
                {
                    if (playerAvatars[(byte)playerIndex].moveDown())
                    {
                        foreach (byte key in playerAvatars.Keys)
                        {
                            if (key != (byte)playerIndex)
                            {
                                playerAvatars[key].moveDown();
                            }
                        }
                        MoveHandled = true;
                    }
                }
                else if (input.PlayerInputRight(false, playerIndex))
                {
                    if (playerAvatars[(byte)playerIndex].moveRight())
                    {
                        foreach (byte key in playerAvatars.Keys)
                        {
                            if (key != (byte)playerIndex)
                            {
                                playerAvatars[key].moveRight();
                            }
                        }
                        MoveHandled = true;
                    }
                }
                else if (input.PlayerInputLeft(false, playerIndex))
                {
                    if (playerAvatars[(byte)playerIndex].moveLeft())
                    {
                        foreach (byte key in playerAvatars.Keys)
                        {
                            if (key != (byte)playerIndex)
                            {
                                playerAvatars[key].moveLeft();
                            }
                        }
                        MoveHandled = true;
                    }
                }
                else if (input.PlayerInputUp(false, playerIndex))
                {
                    if (playerAvatars[(byte)playerIndex].moveUp())
                    {
                        foreach (byte key in playerAvatars.Keys)
                        {
                            if (key != (byte)playerIndex)
                            {
                                playerAvatars[key].moveUp();
                            }
                        }
                        MoveHandled = true;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }

            return phInput;
        }

        /// <summary>
        /// Draws avatars from the last dictionary entry to the first, so the first entry is drawn
        /// last; ElementAt walks the dictionary's enumeration order for each index.
        /// </summary>
        public void DrawInBatch(GameTime gameTime, SpriteBatch spriteBatch)
        {
            for(int i = playerAvatars.Keys.Count - 1; i >= 0; i--)
            {
                playerAvatars.ElementAt(i).Value.Draw(spriteBatch, gameTime);
            }
        }

        /// <summary>
        /// Returns chatter to idle: no track, no reply pending, both faces tracked as neutral and
        /// the timer at 0, which starts a line on the next Update unless ResetChatterTimer runs
        /// first.
        /// </summary>
        private void ResetChatterStates()
        {
            chatterTimer = 0;
            chatterEmotionTimer = 0;
            chattingToOtherTom = false;
            chatterReply = false;
            currentChatterTrack = SFXtracks.None;
            currentChatteringPlayer = 0;
            currentListeningPlayer = 0;
            currentChatteringPlayerEmotion = EmotionEnum.Neutral;
            currentListeningPlayerEmotion = EmotionEnum.Neutral;
        }

        /// <summary>
        /// Picks a uniformly random wait between chatterDelayMin and chatterDelayMax: NextDouble
        /// returns a value in [0, 1), so with 10 and 30 the wait ranges from 10 up to, but not
        /// including, 30 seconds.
        /// </summary>
        private void ResetChatterTimer()
        {
            double range = chatterDelayMax - chatterDelayMin;
            double randomPercent = new Random().NextDouble();
            chatterTimer = chatterDelayMin + (range * randomPercent);
        }

        /// <summary>
        /// Plays the respawn animation on every avatar that has a worm; a null or empty dictionary
        /// does nothing. The numeric arguments are passed to FireRespawnAnimation as they stand.
        /// </summary>
        public void SpawnAvatars()
        {
            if (playerAvatars != null && playerAvatars.Count > 0)
            {
                foreach (var kvPair in playerAvatars)
                {
                    if (kvPair.Value.worm != null)
                    {
                        kvPair.Value.worm.FireRespawnAnimation(true, 0.5f, 0, false);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same visibility test as the first branch of UpdateEdgeStatuses, without
        /// changing the edge.
        /// </summary>
        public bool IsEdgeVisible(Edge edge)
        {
            //Only draw if the both nodes form the edge are currently visible
            if (!(edge.node1 as MapNode).isVisible || !(edge.node2 as MapNode).isVisible)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Decides each edge's state, first match wins: either end hidden disables it; an edge
        /// flagged allowEnableForUnsolvedNodePair is enabled; an edge touching a solved or skipped
        /// node is enabled; an edge touching a node that leads to the world map is enabled;
        /// anything else is disabled. Example: two visible, unsolved area nodes joined by a flagged
        /// edge, as InitializeWorldMap leaves every area edge, keep that edge enabled.
        /// </summary>
        public void UpdateEdgeStatuses()
        {
            foreach (Area area in areaEdges.Keys)
            {
                foreach (Edge edge in areaEdges[area])
                {
                    if (!(edge.node1 as MapNode).isVisible || !(edge.node2 as MapNode).isVisible)
                    {
                        //if one or the other nodes is hidden, disable the edge as well
                        DisableEdge(edge);
                    }
                    else if (edge.allowEnableForUnsolvedNodePair)
                    {
                        //allow this edge to be drawn since it's going through one of the elevators areas from the worldmap
                        EnableEdge(edge);
                    }
                    else if ((edge.node1 as MapNode).isSolved == true || 
                             (edge.node1 as MapNode).isSkipped == true ||
                             (edge.node2 as MapNode).isSolved == true ||
                             (edge.node2 as MapNode).isSkipped == true)
                    {
                        EnableEdge(edge);
                    }
                    else if ((edge.node1 as MapNode).leadsToWorldMap() == true || (edge.node2 as MapNode).leadsToWorldMap() == true)
                    {
                        EnableEdge(edge);
                    }
                    else if ((edge.node1 as MapNode).isSkipped == true || (edge.node2 as MapNode).isSkipped == true)
                    {
                        EnableEdge(edge);
                    }
                    else
                    {
                        DisableEdge(edge);
                    }
                }
            }
        }

        /// <summary>
        /// Enabled edges are drawn green and disabled ones dark red; colour and enabled flag are
        /// always changed together.
        /// </summary>
        private void EnableEdge(Edge edge)
        {
            edge.graphCore.color = Color.Green;
            edge.enabled = true;
        }

        private void DisableEdge(Edge edge)
        {
            edge.graphCore.color = Color.DarkRed;
            edge.enabled = false;
        }

        public void Reset()
        {

        }

        public void goUp()
        {
        }

        public void goLeft()
        {
        }

        /// <summary>
        /// Same work as UpdateMapData with edges first; the order does not change the outcome.
        /// </summary>
        public void UpdateNodesAndEdges()
        {
            UpdateEdgeStatuses();
            UpdateNodeStatuses();
        }

        /// <summary>
        /// Searches only node1's edge list and returns the first edge isBetween accepts for the
        /// pair, or null if none does.
        /// </summary>
        public Edge getEdge(Node node1, Node node2)
        {
            foreach (Edge edgeTest in node1.edges)
            {
                if (edgeTest.isBetween(node1, node2))
                {
                    return edgeTest;
                }
            }
            return null;
        }

        /// <summary>
        /// Finds an area's node by exact position match, hidden nodes included as the note below
        /// explains. An area missing from areaNodes throws KeyNotFoundException, and a position
        /// with no node gives null.
        /// </summary>
        public MapNode getNode(Vector2 position, Area areaMap)
        {
            foreach (MapNode node in areaNodes[areaMap])
            {
                if (node.boardPosition == position)
                {
                    //Always return a node even if it's not visible.  
                    //The purpose of this is because it allows the user to move their avatar onto hidden node locations
                    //after a new node location is unhidden.  This saves then from having to manually reposition their
                    //avatar whenever a new node is un-hidden that they are currently in.  If we fail to always return
                    //one here, the user would be stuck with their old location until they manually moved their avatar
                    //off of the old spot and back onto it again.
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// True when every node of the area is solved or skipped; an area with no nodes counts as
        /// completely energized, and an area missing from areaNodes throws KeyNotFoundException.
        /// </summary>
        public bool areaCompletelyEnergized(Area areaMap)
        {
            foreach (MapNode node in areaNodes[areaMap])
            {
                if (!node.isSolved && !node.isSkipped)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checks whether a skip is allowed and returns the message to show. The checks run in a
        /// fixed order and the first failing one sets the message: world map node, locked, already
        /// skipped, already solved, no tokens. Only when all pass is success true. Nothing is
        /// changed here; skipAreaNode performs the skip.
        /// </summary>
        public ReturnMessage skipAreaNodeAttempt(MapNode currentMapNode)
        {
            ReturnMessage prompt = new ReturnMessage();
            prompt.message = "Skip doesn't make sense here";
            prompt.success = false;

            if (currentMapNode.IsWorldMapNode())
            {
                prompt.message = "World Map areas can not be skipped.";
            }
            else if (currentMapNode.isLocked)
            {
                prompt.message = "Locked levels can not be skipped.";
            }
            else if (currentMapNode.isSkipped)
            {
                prompt.message = "This level is already skipped";
            }
            else if (currentMapNode.isSolved)
            {
                prompt.message = "This level is already solved";
            }
            else if (SkipTokens <= 0)
            {
                prompt.message = "You do not have any skip tokens!\r\n\r\nKeep playing to earn some...";
            }
            else if (!currentMapNode.isSolved && !currentMapNode.isSkipped)
            {
                prompt.message = "Use a skip token on current level?";
                prompt.success = true;
            }

            return prompt;
        }

        /// <summary>
        /// Performs the skip without repeating the checks, so callers run skipAreaNodeAttempt first
        /// and act only on success. isSkipped is set before TriggerEventsOnCompletion so that call
        /// pays no token reward, and the map colours and edges are refreshed afterwards.
        /// </summary>
        public void skipAreaNode(MapNode currentMapNode)
        {
            currentMapNode.isSkipped = true;

            //decrement skip token counter
            SkipTokens -= 1;

            TriggerEventsOnCompletion(currentMapNode, true);
            UpdateMapData();
        }

        /// <summary>
        /// Queues background loading of state textures for one area under the key "AreaUnlock".
        /// Areas outside AreaOne to AreaSix return early, a check that relies on the enum order;
        /// AreaOne passes it but has no case, so its list stays empty and nothing is queued.
        /// </summary>
        public void RefreshAreaNodeStateTextures(Area area, CampaignTypeEnum campaignType)
        {
            if (area < Area.AreaOne || area > Area.AreaSix)
            {
                return;
            }

            List<string> textures = new List<string>();

            switch (area)
            {
                case Area.AreaTwo:
                    textures.AddRange(SharedTextureContent.GetTeleporterSchematicsAssetPathsByState());
                    break;
                case Area.AreaThree:
                    textures.AddRange(SharedTextureContent.GetSidewalkSchematicsAssetPathsByState());
                    break;
                case Area.AreaFour:
                    textures.AddRange(SharedTextureContent.GetHoloSuitSchematicsAssetPathsByState());
                    break;
                case Area.AreaFive:
                    textures.AddRange(SharedTextureContent.GetHydratorSchematicsAssetPathsByState());
                    break;
                case Area.AreaSix:
                    textures.AddRange(SharedTextureContent.GetCOTSchematicsAssetPathsByState());
                    break;
            }

            if (textures.Count > 0)
            {
                HelperRoutines.CommonFileRoutines.BackgroundAssetLoader.ProgressTrackedAssets("AreaUnlock", textures, DoneLoading);
            }
        }

        public void DoneLoading(string key, List<string> assetPathList)
        {

        }

        /// <summary>
        /// Adds tokens through the SkipTokens setter and raises the earned-message flag; zero or
        /// negative amounts change nothing, so a node with skipTokenReward 0 shows no message.
        /// </summary>
        public void awardSkipTokens(int numSkips)
        {
            if (numSkips > 0)
            {
                SkipTokens += numSkips;
                skipTokenEarnedMessageReady = true;
            }
        }
    }
}
