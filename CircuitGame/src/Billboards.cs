using System;
using System.Collections.Generic;
using CircuitGame.CGInterfaces;

namespace CircuitGame
{
    /// <summary>
    /// A campaign's area maps, keyed by area. The campaign totals (best scores and medals of all
    /// its maps) are set by UpdateCalculations and keep those values until it runs again.
    /// </summary>
    [Serializable]
    public class Billboards
    {
        public Dictionary<Area, IBillboardMap> MapDict = new Dictionary<Area, IBillboardMap>();

        public float totalEnergyAmountStatic { get; private set; }
        public int totalGoldMedalsStatic { get; private set; }
        public int totalSilverMedalsStatic { get; private set; }
        public int totalBronzeMedalsStatic { get; private set; }

        public IBillboardMap this[Area area]
        {
            get { return MapDict[area]; }
        }

        /// <summary>
        /// Stores the map under its ID, replacing a map of the same area.
        /// </summary>
        public void AddMap(BillboardMap Map)
        {
            MapDict[Map.ID] = Map;
        }

        /// <summary>
        /// Adds the node to the area's map (which must exist) and returns the node now stored
        /// there.
        /// </summary>
        public IBillboardMapNode AddMapNode(Area area, BillboardMapNode MapNode)
        {
            return MapDict[area].AddMapNode(MapNode)[MapNode.ID];
        }

        /// <summary>
        /// Brings every map's Static totals up to date and adds them up into the campaign's.
        /// </summary>
        public void UpdateCalculations()
        {
            totalEnergyAmountStatic = 0;
            totalGoldMedalsStatic = 0;
            totalSilverMedalsStatic = 0;
            totalBronzeMedalsStatic = 0;
            foreach (BillboardMap map in MapDict.Values)
            {
                map.UpdateCalculations();
                totalEnergyAmountStatic += map.totalEnergyAmountStatic;
                totalGoldMedalsStatic += map.totalGoldMedalsStatic;
                totalSilverMedalsStatic += map.totalSilverMedalsStatic;
                totalBronzeMedalsStatic += map.totalBronzeMedalsStatic;
            }
        }
    }
}
