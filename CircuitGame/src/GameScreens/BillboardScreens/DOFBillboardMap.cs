/*
 * Gives the "PET OF TOMORROW" billboard map its node artwork. LoadContent walks the first four
 * nodes of this area in order, builds four schematic states for each from consecutive pairs of
 * asset paths, and hands each list to its node before the base map loads. The schematic paths come
 * from the shared texture content, eight per node, so node N reads the paths starting at index
 * 8×(N−1). Connection lines and the title are set at the start of LoadContent, and the base
 * LoadContent runs only after every node has its states.
 */
using System.Collections.Generic;
using CircuitGame.CGInterfaces;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;

namespace CircuitGame.GameScreens.BillboardScreens
{
    /// <summary>
    /// Area map whose nodes draw from the POT schematic asset list, laid out in the fixed order
    /// that LoadContent expects.
    /// </summary>
    public class DOFBillboardMap : AreaMap
    {
        #region schematics
        
        private SchematicNode level_1_normal;
        private SchematicNode level_1_infected;
        private SchematicNode level_2_normal;
        private SchematicNode level_2_infected;
        private SchematicNode level_2_locked;
        private SchematicNode level_3_normal;
        private SchematicNode level_3_infected;
        private SchematicNode level_3_locked;
        private SchematicNode level_4_normal;
        private SchematicNode level_4_infected;
        private SchematicNode level_4_locked;

        private List<INodeState> dogSchematic_01 = new List<INodeState>();
        private List<INodeState> dogSchematic_02 = new List<INodeState>();
        private List<INodeState> dogSchematic_03 = new List<INodeState>();
        private List<INodeState> dogSchematic_04 = new List<INodeState>();
        #endregion
        /// <summary>
        /// Adds no setup of its own; all node configuration waits until LoadContent.
        /// </summary>
        public DOFBillboardMap(ScreenManager screenManager, Area area)
            : base(screenManager, area)
        {            
        }

        /// <summary>
        /// Each node block creates a new list rather than clearing the old one, because the
        /// previous list has already been handed to a node.
        /// </summary>
        public override void LoadContent()
        {
            enableConnectionLines = true;

            title = "PET OF TOMORROW";

            List<INodeState> nodeStatesList = null;
            List<SchematicNode> nodeList = new List<SchematicNode>();

            // The list must hold at least 32 paths, because the four blocks read indices 0–31 and
            // a shorter list throws when indexed.
            List<string> schematics = SharedTextureContent.GetPOTSchematicsAssetPaths();
            // Picks the entry in areaMapData.areaNodes[area] to configure, running 0 to 3, so the
            // area needs at least four nodes.
            int listIndex = 0;
            // Offset of the first path for the current node, where each node uses eight paths:
            // 0–7, 8–15, 16–23 and 24–31.
            int textureAssetIndex = 0;

            //node (1)
            nodeStatesList = new List<INodeState>();
            // Every SchematicNode takes two neighbouring paths plus four numbers, which are passed
            // exactly as written here.
            SchematicNode node = new SchematicNode(schematics[textureAssetIndex], schematics[textureAssetIndex + 1], 168, 95, 161, 20);
            nodeStatesList.Add(node);
            node = new SchematicNode(schematics[textureAssetIndex + 2], schematics[textureAssetIndex + 3], 168, 95, 161, 0 );           
            nodeStatesList.Add(node);
            node = new SchematicNode(schematics[textureAssetIndex + 4], schematics[textureAssetIndex + 5], 168, 95, 161, 0);
            nodeStatesList.Add(node);
            node = new SchematicNode(schematics[textureAssetIndex + 6], schematics[textureAssetIndex + 7], 168, 95, 161, 0);
            nodeStatesList.Add(node);

            // The states are applied before the refresh so that it rebuilds textures from the new
            // list.
            areaMapData.areaNodes[area][listIndex].applyStateNodeList(nodeStatesList);
            areaMapData.areaNodes[area][listIndex].RefreshNodeStateTextures();

            //node (2)
            listIndex++;
            // This is set to 8 here and later moved on with += 8; the two forms give the same
            // value because the first node used offset 0.
            textureAssetIndex = 8;
            nodeStatesList = new List<INodeState>();
            node = new SchematicNode(schematics[textureAssetIndex], schematics[textureAssetIndex + 1], 92, 196, -138, 190);
            nodeStatesList.Add(node);
            node = new SchematicNode(schematics[textureAssetIndex + 2], schematics[textureAssetIndex + 3], 93, 198, -185, 185);
            nodeStatesList.Add(node);
            node = new SchematicNode(schematics[textureAssetIndex + 4], schematics[textureAssetIndex + 5], 86, 191, -45, 191);
            nodeStatesList.Add(node);
            node = new SchematicNode(schematics[textureAssetIndex + 6], schematics[textureAssetIndex + 7], 93, 198, -185, 185);
            nodeStatesList.Add(node);            

            areaMapData.areaNodes[area][listIndex].applyStateNodeList(nodeStatesList);
            areaMapData.areaNodes[area][listIndex].RefreshNodeStateTextures();
                       

            //node (3)
            listIndex++;
            textureAssetIndex += 8;
            nodeStatesList = new List<INodeState>();
            node = new SchematicNode(schematics[textureAssetIndex], schematics[textureAssetIndex + 1], 214, 334, 214, 68);
            nodeStatesList.Add(node);
            node = new SchematicNode(schematics[textureAssetIndex + 2], schematics[textureAssetIndex + 3], 256, 334, 214, 0);
            nodeStatesList.Add(node);
            node = new SchematicNode(schematics[textureAssetIndex + 4], schematics[textureAssetIndex + 5], 208, 327, 208, 176);
            nodeStatesList.Add(node);
            node = new SchematicNode(schematics[textureAssetIndex + 6], schematics[textureAssetIndex + 7], 256, 334, 214, 0);
            nodeStatesList.Add(node);
            areaMapData.areaNodes[area][listIndex].applyStateNodeList(nodeStatesList);
            areaMapData.areaNodes[area][listIndex].RefreshNodeStateTextures();

            //node (4)
            listIndex++;
            textureAssetIndex += 8;
            nodeStatesList = new List<INodeState>();
            node = new SchematicNode(schematics[textureAssetIndex], schematics[textureAssetIndex + 1], 302, 293, -138, 293);
            nodeStatesList.Add(node);
            node = new SchematicNode(schematics[textureAssetIndex + 2], schematics[textureAssetIndex + 3], 302, 289, -144, 289);
            nodeStatesList.Add(node);
            node = new SchematicNode(schematics[textureAssetIndex + 4], schematics[textureAssetIndex + 5], 296, 287, -45, 287);
            nodeStatesList.Add(node);
            node = new SchematicNode(schematics[textureAssetIndex + 6], schematics[textureAssetIndex + 7], 302, 289, -144, 289);
            nodeStatesList.Add(node);

            areaMapData.areaNodes[area][listIndex].applyStateNodeList(nodeStatesList);
            areaMapData.areaNodes[area][listIndex].RefreshNodeStateTextures();

            // Runs last, so the base map starts from nodes that already have their states and
            // textures.
            base.LoadContent();
        }
    }
}
