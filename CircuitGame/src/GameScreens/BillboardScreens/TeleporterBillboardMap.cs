/*
 * Sets up the teleporter billboard map by giving the area's first ten nodes their schematic states
 * before the base map content loads. Each node gets eight consecutive teleporter schematic asset
 * paths, grouped into four pairs, one pair per state.
 */
using System.Collections.Generic;
using CircuitGame.CGInterfaces;

namespace CircuitGame.GameScreens.BillboardScreens
{

    public class TeleporterBillboardMap : AreaMap
    {
        public TeleporterBillboardMap(ScreenManager screenManager, Area area) : base(screenManager, area) { }
        public override void LoadContent()
        {
            enableConnectionLines = true;
            title = "Teleporter";

            List<INodeState> infoList = null;

            List<string> schematicsAssetPaths = SharedTextureContent.GetTeleporterSchematicsAssetPaths();
            int nodeCount = 0;
            // i takes the values 0, 8, …, 72, so there are ten passes; the third pass (i = 16)
            // uses paths 16 to 23. There must be at least eighty paths and ten area nodes, or the
            // indexing throws.
            for (int i = 0; i < 80; i += 8)
            {
                // A new list is made on each pass, so no two nodes are given the same list object.
                infoList = new List<INodeState>();
                SchematicNode newNode = null;
                //When building schematics we will use the different states assigned to the objects to properly build the textures to match the slices of the schmematic that make up the object.
                newNode = new SchematicNode(schematicsAssetPaths[i], schematicsAssetPaths[i + 1], 225f, 0f, 225f, 0f);
                infoList.Add(newNode);
                newNode = new SchematicNode(schematicsAssetPaths[i + 2], schematicsAssetPaths[i + 3], 225f, 0f, 225f, 0f);
                infoList.Add(newNode);
                newNode = new SchematicNode(schematicsAssetPaths[i + 4], schematicsAssetPaths[i + 5], 225f, 0f, 225f, 0f);
                infoList.Add(newNode);
                newNode = new SchematicNode(schematicsAssetPaths[i + 6], schematicsAssetPaths[i + 7], 225f, 0f, 225f, 0f);
                infoList.Add(newNode);

                areaMapData.areaNodes[area][nodeCount].applyStateNodeList(infoList);
                areaMapData.areaNodes[area][nodeCount].RefreshNodeStateTextures();

                nodeCount++;
            }

            // The base content loads only after all ten nodes have their states.
            base.LoadContent();
        }
    }
}
