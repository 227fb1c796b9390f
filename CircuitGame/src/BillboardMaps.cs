using System.Xml.Serialization;
using CircuitGame.HelperRoutines;
using CircuitGame.CGInterfaces;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace CircuitGame
{
    /// <summary>
    /// The saved progress of one area map: its nodes keyed by level number, whether the area is
    /// unlocked, and its own states (videos played, last level launched ...). The live totals are
    /// counted from the nodes on every read; the Static totals keep the values of the last
    /// UpdateCalculations.
    /// </summary>
    [Serializable]
    public class BillboardMap : IBillboardMap
    {
        private bool isNotDefault;

        public bool IsEnabled { get; set; }
        public Area ID { get; set; }
        public Dictionary<int, IBillboardMapNode> MapNodes { get; set; }
        public NameValuePairData States { get; set; }

        public float totalEnergyAmountStatic { get; private set; }
        public int totalGoldMedalsStatic { get; private set; }
        public int totalSilverMedalsStatic { get; private set; }
        public int totalBronzeMedalsStatic { get; private set; }

        public BillboardMap(Area ID)
        {
            this.ID = ID;
            // The first area is open from the start (a progress reset keeps it open, DataManagement).
            IsEnabled = ID == Area.AreaOne;
            MapNodes = new Dictionary<int, IBillboardMapNode>();
            States = new NameValuePairData();
        }

        /// <summary>
        /// A map is not default once it was marked so, is unlocked, or holds a node that is not
        /// default.
        /// </summary>
        public bool IsNotDefault
        {
            get
            {
                if (isNotDefault || IsEnabled)
                {
                    return true;
                }
                foreach (IBillboardMapNode node in MapNodes.Values)
                {
                    if (node.IsNotDefault)
                    {
                        return true;
                    }
                }
                return false;
            }
            set { isNotDefault = value; }
        }

        /// <summary>
        /// Only solved nodes count (a skipped node does not), and a map without nodes is not
        /// solved.
        /// </summary>
        public bool AreAllNodesSolved
        {
            get
            {
                foreach (IBillboardMapNode node in MapNodes.Values)
                {
                    if (!node.isSolved)
                    {
                        return false;
                    }
                }
                return MapNodes.Count > 0;
            }
        }

        /// <summary>
        /// The sum of the nodes' best scores.
        /// </summary>
        public float totalEnergyAmount
        {
            get
            {
                float total = 0;
                foreach (IBillboardMapNode node in MapNodes.Values)
                {
                    total += node.previousBest;
                }
                return total;
            }
        }

        public int totalGoldMedals { get { return CountMedals(MedalTypeEnum.Gold); } }
        public int totalSilverMedals { get { return CountMedals(MedalTypeEnum.Silver); } }
        public int totalBronzeMedals { get { return CountMedals(MedalTypeEnum.Bronze); } }

        /// <summary>
        /// Each node counts once, for its highest medal.
        /// </summary>
        private int CountMedals(MedalTypeEnum medal)
        {
            int count = 0;
            foreach (IBillboardMapNode node in MapNodes.Values)
            {
                if (node.highestMedalEarned == medal)
                {
                    count++;
                }
            }
            return count;
        }

        public IBillboardMapNode this[int ID]
        {
            get { return MapNodes[ID]; }
        }

        public bool Exists(int NodeID)
        {
            return MapNodes.ContainsKey(NodeID);
        }

        /// <summary>
        /// Stores the node under its ID, replacing a node of the same ID.
        /// </summary>
        public IBillboardMap AddMapNode(IBillboardMapNode MapNode)
        {
            MapNodes[MapNode.ID] = MapNode;
            return this;
        }

        /// <summary>
        /// Copies the live totals into the Static ones.
        /// </summary>
        public void UpdateCalculations()
        {
            totalEnergyAmountStatic = totalEnergyAmount;
            totalGoldMedalsStatic = totalGoldMedals;
            totalSilverMedalsStatic = totalSilverMedals;
            totalBronzeMedalsStatic = totalBronzeMedals;
        }

        /// <summary>
        /// The element GameData.ToString writes for this map.
        /// </summary>
        internal XElement ToXml()
        {
            XElement mapNodes = new XElement("MapNodes");
            foreach (IBillboardMapNode node in MapNodes.Values)
            {
                mapNodes.Add(new XElement("BillboardMapNode",
                    new XAttribute("ID", node.ID),
                    new XAttribute("isSkipped", node.isSkipped),
                    new XAttribute("isSolved", node.isSolved),
                    new XAttribute("isLocked", node.isLocked),
                    new XAttribute("earnedGold", node.earnedGold),
                    new XAttribute("earnedSilver", node.earnedSilver),
                    new XAttribute("earnedBronze", node.earnedBronze),
                    new XAttribute("playsBeforeWin", node.playsBeforeWin),
                    new XAttribute("timeLevelPlayed", node.timeLevelPlayed),
                    new XAttribute("previousBest", node.previousBest),
                    new XAttribute("numberOfPlays", node.numberOfPlays)));
            }
            return new XElement("BillboardMap",
                new XAttribute("ID", ID),
                new XAttribute("IsEnabled", IsEnabled),
                new XAttribute("IsNotDefault", isNotDefault),
                States.ToXml("States"),
                mapNodes);
        }

        /// <summary>
        /// Reads the element ToXml writes: the map's flags and states are replaced, and each node
        /// in the element replaces the node of the same ID.
        /// </summary>
        public IBillboardMap UpdateFromXmlElement(XElement Element)
        {
            ID = (Area)Enum.Parse(typeof(Area), (string)Element.Attribute("ID"));
            IsEnabled = (bool)Element.Attribute("IsEnabled");
            isNotDefault = (bool)Element.Attribute("IsNotDefault");
            States = NameValuePairData.FromXml(Element.Element("States"));
            foreach (XElement nodeElement in Element.Element("MapNodes").Elements("BillboardMapNode"))
            {
                BillboardMapNode node = new BillboardMapNode((int)nodeElement.Attribute("ID"), (bool)nodeElement.Attribute("isLocked"));
                node.isSkipped = (bool)nodeElement.Attribute("isSkipped");
                node.isSolved = (bool)nodeElement.Attribute("isSolved");
                node.earnedGold = (bool)nodeElement.Attribute("earnedGold");
                node.earnedSilver = (bool)nodeElement.Attribute("earnedSilver");
                node.earnedBronze = (bool)nodeElement.Attribute("earnedBronze");
                node.playsBeforeWin = (int)nodeElement.Attribute("playsBeforeWin");
                node.timeLevelPlayed = (double)nodeElement.Attribute("timeLevelPlayed");
                node.previousBest = (int)nodeElement.Attribute("previousBest");
                node.numberOfPlays = (int)nodeElement.Attribute("numberOfPlays");
                AddMapNode(node);
            }
            return this;
        }
    }

    /// <summary>
    /// The saved progress of one level on an area map. A node can hold more than one medal flag
    /// (a later gold doesn't clear an earlier silver; ValidateDataStates tidies that up), so
    /// highestMedalEarned is the one that counts.
    /// </summary>
    [Serializable]
    public class BillboardMapNode : IBillboardMapNode
    {
        public int ID { get; set; }
        public bool isSkipped { get; set; }
        public bool isSolved { get; set; }
        public bool isLocked { get; set; }
        public bool earnedGold { get; set; }
        public bool earnedSilver { get; set; }
        public bool earnedBronze { get; set; }
        public int playsBeforeWin { get; set; }
        public double timeLevelPlayed { get; set; }
        public int previousBest { get; set; }
        public int numberOfPlays { get; set; }

        public BillboardMapNode(int levelId, bool isLocked)
        {
            this.ID = levelId;
            this.isLocked = isLocked;
        }

        public MedalTypeEnum highestMedalEarned
        {
            get
            {
                if (earnedGold)
                {
                    return MedalTypeEnum.Gold;
                }
                else if (earnedSilver)
                {
                    return MedalTypeEnum.Silver;
                }
                else if (earnedBronze)
                {
                    return MedalTypeEnum.Bronze;
                }
                return MedalTypeEnum.None;
            }
        }

        /// <summary>
        /// True once anything differs from a new unlocked node: a lock, a solve or skip, a medal,
        /// a play or a score.
        /// </summary>
        public bool IsNotDefault
        {
            get
            {
                return isSkipped || isSolved || isLocked || earnedGold || earnedSilver || earnedBronze ||
                    playsBeforeWin != 0 || timeLevelPlayed != 0 || previousBest != 0 || numberOfPlays != 0;
            }
        }
    }
}
