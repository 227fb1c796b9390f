/*
 * Declares the contracts for saved area-map progress and its level nodes, which BillboardMap and
 * BillboardMapNode fulfil, and INodeState for a node's textures and positions, normal and
 * selected. AddMapNode and UpdateFromXmlElement return the map, so calls can be chained.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace CircuitGame.CGInterfaces
{
    public interface IBillboardMap
    {
        bool Exists(int NodeID);
        bool IsEnabled { get; set; }
        bool IsNotDefault { get; set; }
        bool AreAllNodesSolved { get; }
        /// <summary>
        /// The Static totals stay fixed until UpdateCalculations copies the live ones, so the two
        /// differ once nodes change after the last call.
        /// </summary>
        float totalEnergyAmountStatic { get; }
        float totalEnergyAmount { get; }
        int totalGoldMedalsStatic { get; }
        int totalGoldMedals { get; }
        int totalSilverMedalsStatic { get; }
        int totalSilverMedals { get; }
        int totalBronzeMedalsStatic { get; }
        int totalBronzeMedals { get; }
        Area ID { get; set; }
        Dictionary<int, IBillboardMapNode> MapNodes { get; set; }
        NameValuePairData States { get; set; }
        /// <summary>
        /// In BillboardMap this reads the dictionary directly, so an unknown ID throws
        /// KeyNotFoundException; Exists checks first.
        /// </summary>
        IBillboardMapNode this[int ID] { get; }
        IBillboardMap AddMapNode(IBillboardMapNode MapNode);
        IBillboardMap UpdateFromXmlElement(XElement Element);
    }

    public interface IBillboardMapNode
    {
        int ID { get; set; }
        bool IsNotDefault { get; }
        bool isSkipped { get; set; }
        bool isSolved { get; set; }
        bool isLocked { get; set; }
        bool earnedGold { get; set; }
        bool earnedSilver { get; set; }
        bool earnedBronze { get; set; }
        int playsBeforeWin { get; set; }
        double timeLevelPlayed { get; set; }
        /// <summary>
        /// Derived from the medal flags, gold first: a node with gold and silver both set counts as
        /// gold.
        /// </summary>
        MedalTypeEnum highestMedalEarned { get; }
        int previousBest { get; set; }
        int numberOfPlays { get; set; }
    }

    public interface INodeState
    {
        string texturePath { get; set; }
        string textureSelectedPath { get; set; }
        Microsoft.Xna.Framework.Graphics.Texture2D texture { get; set; }
        Microsoft.Xna.Framework.Graphics.Texture2D textureSelected { get; set; }
        float posX { get; set; }
        float posY { get; set; }
        float posXSelected { get; set; }
        float posYSelected { get; set; }
        Microsoft.Xna.Framework.Rectangle? destRect { get; set; }
    }
}
