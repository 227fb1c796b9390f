using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace CircuitGame
{
    /// <summary>
    /// Everything a save slot holds: the player's options and each campaign's story progress.
    /// DataManagement saves it with BinaryFormatter; ToString gives it as XML, which UpdateFromXml
    /// reads back. Two GameData are equal when their XML is, so "Equals(new GameData())" tells
    /// that nothing was loaded yet.
    /// </summary>
    [Serializable]
    public class GameData
    {
        public NameValuePairData Options = new NameValuePairData();
        public Dictionary<CampaignTypeEnum, StoryData> StoryDataDict = new Dictionary<CampaignTypeEnum, StoryData>();
        /// <summary>
        /// Nothing reads it; ResetData carries it over to the new data.
        /// </summary>
        public Dictionary<string, StoryData> FriendDataDict;
        public StoryData TerritoryData = new StoryData();
        public bool GameClosedNormally;
        public float Version;
        public DateTime LastTimePlayed;

        /// <summary>
        /// Adds an empty campaign unless it is there already.
        /// </summary>
        public void AddCampaign(CampaignTypeEnum campaignType)
        {
            if (StoryDataDict == null)
            {
                StoryDataDict = new Dictionary<CampaignTypeEnum, StoryData>();
            }
            if (!StoryDataDict.ContainsKey(campaignType))
            {
                StoryDataDict[campaignType] = new StoryData();
            }
        }

        public void AddMapToCampaign(CampaignTypeEnum campaignType, Area area, BillboardMap map)
        {
            StoryDataDict[campaignType].Billboards.MapDict[area] = map;
        }

        public void SetCampaignState(CampaignTypeEnum campaignType, string name, bool value)
        {
            StoryDataDict[campaignType].States.SetValue(name, value);
        }

        public void UpdateCampaignCalculations(CampaignTypeEnum campaignType)
        {
            StoryDataDict[campaignType].UpdateCalculations();
        }

        /// <summary>
        /// Returns a new GameData read from the XML that ToString writes; this one is left as it
        /// is (TryGetGameData reads another slot through CurrentGameData).
        /// </summary>
        public GameData UpdateFromXml(XDocument doc)
        {
            XElement root = doc.Root;
            GameData data = new GameData();
            data.Version = (float)root.Attribute("Version");
            data.GameClosedNormally = (bool)root.Attribute("GameClosedNormally");
            data.LastTimePlayed = (DateTime)root.Attribute("LastTimePlayed");
            data.Options = NameValuePairData.FromXml(root.Element("Options"));
            foreach (XElement storyElement in root.Element("StoryDataDict").Elements("StoryData"))
            {
                CampaignTypeEnum campaignType = (CampaignTypeEnum)Enum.Parse(typeof(CampaignTypeEnum), (string)storyElement.Attribute("Campaign"));
                data.StoryDataDict[campaignType] = StoryData.FromXml(storyElement);
            }
            data.TerritoryData = StoryData.FromXml(root.Element("TerritoryData"));
            return data;
        }

        public override string ToString()
        {
            XElement stories = new XElement("StoryDataDict");
            if (StoryDataDict != null)
            {
                foreach (KeyValuePair<CampaignTypeEnum, StoryData> story in StoryDataDict)
                {
                    XElement storyElement = story.Value.ToXml("StoryData");
                    storyElement.Add(new XAttribute("Campaign", story.Key));
                    stories.Add(storyElement);
                }
            }
            return new XDocument(new XElement("GameData",
                new XAttribute("Version", Version),
                new XAttribute("GameClosedNormally", GameClosedNormally),
                new XAttribute("LastTimePlayed", LastTimePlayed),
                Options.ToXml("Options"),
                stories,
                TerritoryData.ToXml("TerritoryData"))).ToString();
        }

        public override bool Equals(object obj)
        {
            return obj is GameData && obj.ToString() == ToString();
        }

        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }
    }
}
