using System;
using System.Xml.Linq;
using CircuitGame.CGInterfaces;

namespace CircuitGame
{
    /// <summary>
    /// One campaign's progress: its area maps, options, states and skip tokens. Callers copy it
    /// out of GameData.StoryDataDict, change it and store it back; a new one is already usable.
    /// </summary>
    [Serializable]
    public class StoryData
    {
        public Billboards Billboards = new Billboards();
        public NameValuePairData Options = new NameValuePairData();
        public NameValuePairData States = new NameValuePairData();
        public int SkipTokens;

        public void UpdateCalculations()
        {
            Billboards.UpdateCalculations();
        }

        public bool Exists(Area area)
        {
            return Billboards.MapDict.ContainsKey(area);
        }

        /// <summary>
        /// Adds a new map for the area and returns it.
        /// </summary>
        public IBillboardMap AddAreaMap(Area area)
        {
            BillboardMap map = new BillboardMap(area);
            Billboards.AddMap(map);
            return map;
        }

        internal XElement ToXml(string ElementName)
        {
            XElement billboards = new XElement("Billboards");
            foreach (BillboardMap map in Billboards.MapDict.Values)
            {
                billboards.Add(map.ToXml());
            }
            return new XElement(ElementName,
                new XAttribute("SkipTokens", SkipTokens),
                Options.ToXml("Options"),
                States.ToXml("States"),
                billboards);
        }

        internal static StoryData FromXml(XElement Element)
        {
            StoryData story = new StoryData();
            story.SkipTokens = (int)Element.Attribute("SkipTokens");
            story.Options = NameValuePairData.FromXml(Element.Element("Options"));
            story.States = NameValuePairData.FromXml(Element.Element("States"));
            foreach (XElement mapElement in Element.Element("Billboards").Elements("BillboardMap"))
            {
                story.Billboards.AddMap((BillboardMap)new BillboardMap(Area.None).UpdateFromXmlElement(mapElement));
            }
            return story;
        }
    }
}
