/*
 * Fills the first ten nodes of the Holo-Suit area map with schematic states, building each node's
 * four states from consecutive pairs of asset paths, then calls the base map's loading.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.GamerServices;
using CircuitGame.CGInterfaces;

namespace CircuitGame.GameScreens.BillboardScreens
{
    public class HoloSuitBillboardMap : AreaMap
    {
        public HoloSuitBillboardMap(ScreenManager screenManager, Area area)
            : base(screenManager, area)
        {

        }

        public override void LoadContent()
        {
            enableConnectionLines = true;
            title = "Holo-Suit";
            List<INodeState> states = null;
            List<String> schems = SharedTextureContent.GetHoloSuitSchematicsAssetPaths();
            int nodeOffset = 0;
            // Ten passes of eight paths each: pass i=8 uses paths 8 to 15 for node 1, so the list
            // needs at least 80 entries and the area at least ten nodes.
            for (int i = 0; i < 80; i += 8)
            {
                states = new List<INodeState>();
                SchematicNode node = new SchematicNode(schems[i], schems[i + 1], 240f, 0f, 240f, 0f);
                states.Add(node);
                node = new SchematicNode(schems[i + 2], schems[i + 3], 240f, 0f, 240f, 0f);
                states.Add(node);
                node = new SchematicNode(schems[i + 4], schems[i + 5], 240f, 0f, 240f, 0f);
                states.Add(node);
                node = new SchematicNode(schems[i + 6], schems[i + 7], 240f, 0f, 240f, 0f);
                states.Add(node);


                areaMapData.areaNodes[area][nodeOffset].applyStateNodeList(states);
                // Refreshed only after applying, so the textures follow the new state list.
                areaMapData.areaNodes[area][nodeOffset].RefreshNodeStateTextures();
                nodeOffset++;
            }
            base.LoadContent();

        }


    }
}
