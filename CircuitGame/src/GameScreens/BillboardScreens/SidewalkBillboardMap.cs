using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CircuitGame.CGInterfaces;

namespace CircuitGame.GameScreens.BillboardScreens
{
    /// <summary>
    /// Map screen for the sidewalk area that gives the first ten nodes of its area new schematic
    /// states before running the base content loading.
    /// </summary>
    public class SidewalkBillboardMap : AreaMap
    {
        public SidewalkBillboardMap(ScreenManager screenManager, Area area) 
            : base(screenManager, area) { }

        public override void LoadContent()
        {
            enableConnectionLines = true;

            title = "SIDEWALK OF TOMORROW";
            List<INodeState> nodeStates = null;
            List<SchematicNode> schematicNodes = new List<SchematicNode>();

            List<String> schematicAssets = SharedTextureContent.GetSidewalkSchematicsAssetPaths();

            int currentTextureIndex = 0;

            // Runs ten times (0, 8, …, 72), and each pass reads eight consecutive asset paths, so
            // the asset list needs at least 80 entries; for example, the pass with numNodes 16
            // uses paths 16 to 23.
            for (int numNodes = 0; numNodes < 80; numNodes = numNodes + 8)
            {
                // A new list on every pass, so each area node gets its own four states rather than
                // a shared list.
                nodeStates = new List<INodeState>();

                // first SchematicNode set
                SchematicNode tempNode = new SchematicNode(schematicAssets[numNodes], schematicAssets[numNodes+1], 83, 0, 83, 0);
                // Each state pairs two consecutive paths, in order.
                nodeStates.Add(tempNode);

                // second SchematicNode set
                tempNode = new SchematicNode(schematicAssets[numNodes+2], schematicAssets[numNodes+3], 83, 0, 83, 0);
                nodeStates.Add(tempNode);

                // third SchematicNode set
                tempNode = new SchematicNode(schematicAssets[numNodes+4], schematicAssets[numNodes+5], 83, 0, 83, 0);
                nodeStates.Add(tempNode);

                // fourth SchematicNode set
                tempNode = new SchematicNode(schematicAssets[numNodes + 6], schematicAssets[numNodes + 7], 83, 0, 83, 0);
                nodeStates.Add(tempNode);

                // currentTextureIndex rises by one per pass, so nodes 0 to 9 each receive one
                // group; the area must hold at least ten nodes.
                areaMapData.areaNodes[area][currentTextureIndex].applyStateNodeList(nodeStates);
                areaMapData.areaNodes[area][currentTextureIndex].RefreshNodeStateTextures();
                ++currentTextureIndex;
            }
            base.LoadContent();
        }
    }
}
