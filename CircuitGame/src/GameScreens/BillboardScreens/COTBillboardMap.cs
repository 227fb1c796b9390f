/*
 * Loads the "City of Tomorrow" area map by turning schematic texture asset paths into state lists
 * for the area's nodes, then finishes with the base map loading. Paths are used in groups of
 * eight, giving four schematics to each of ten nodes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CircuitGame.CGInterfaces;

namespace CircuitGame.GameScreens.BillboardScreens {
    public class COTBillboardMap : AreaMap {

        public COTBillboardMap(ScreenManager screenManager, Area area) : base(screenManager, area) {
        }//constructor

        public override void LoadContent() {
            // Load map content
            enableConnectionLines = true;

            this.title = "City of Tomorrow";

            List<INodeState> cotSchematics = null;

            List<String> assetPaths = SharedTextureContent.GetCOTSchematicsAssetPaths();

            int count = 0;
            // Ten passes, with i = 0, 8, ..., 72, so assetPaths needs at least 80 entries and the
            // area at least ten nodes. For example, pass i = 16 uses paths 16 to 23 for node 2.
            for(int i = 0; i < 80; i = i + 8){
                // Each node is handed its own new list object.
                cotSchematics = new List<INodeState>();

                // Each schematic takes two consecutive paths: i and i + 1, then i + 2 and i + 3,
                // and so on.
                SchematicNode schematic = new SchematicNode(assetPaths[i], assetPaths[i + 1], -70.0f, 38f, -70.0f, 38f);
                cotSchematics.Add(schematic);

                schematic = new SchematicNode(assetPaths[i + 2], assetPaths[i + 3], -70.0f, 38f, -70.0f, 38f);
                cotSchematics.Add(schematic);

                schematic = new SchematicNode(assetPaths[i + 4], assetPaths[i + 5], -70.0f, 38f, -70.0f, 38f);
                cotSchematics.Add(schematic);

                schematic = new SchematicNode(assetPaths[i + 6], assetPaths[i + 7], -70.0f, 38f, -70.0f, 38f);
                cotSchematics.Add(schematic);

                areaMapData.areaNodes[area][count].applyStateNodeList(cotSchematics);
                // Textures are refreshed right after the new state list is applied to the same
                // node.
                areaMapData.areaNodes[area][count].RefreshNodeStateTextures();

                count++;
            }

            // Call base to finish map content loading
            base.LoadContent();
        }


    }
}
