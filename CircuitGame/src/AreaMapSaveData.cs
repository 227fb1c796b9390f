using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;


namespace CircuitGame
{
#pragma warning disable 0809
    /// <summary>
    /// Structure that holds the Save Data for each Area Map
    /// </summary>
    [Obsolete("Use the DataManagement class to save")]
    public struct AreaMapSaveData
    {
        /// <summary>
        /// These area totals sit beside the per-node flags below and are stored independently of
        /// them.
        /// </summary>
        public int totalEnergy;
        public int totalGoldMedals;
        public int totalSilverMedals;
        public int totalBronzeMedals;
        public int totalSkipTokens;
        /// <summary>
        /// One entry per map node; in a default struct this list is null, since struct fields get
        /// no initializers.
        /// </summary>
        public List<MapNodeSaveData> mapNodesData;
    }

    /// <summary>
    /// Structure that holds the Save Data for each Map Node
    /// </summary>
    [Obsolete("Use the DataManagement class to save")]
    public struct MapNodeSaveData
    {
        /// <summary>
        /// Held as a float here, while IBillboardMapNode.previousBest is an int, so converting
        /// between them drops the fraction.
        /// </summary>
        public float previousBest;
        public bool energyCostZero;
        public bool isSolved;
        public bool isLocked;
        public bool isVisible;
        public Area destinationArea;
        public Zone zoneToEnable;
        public bool nodeToEnableIsNull;
        public bool goldenEnergyObtained;
        public bool silverEnergyObtained;
        public bool bronzeEnergyObtained;
    }
#pragma warning restore
}
