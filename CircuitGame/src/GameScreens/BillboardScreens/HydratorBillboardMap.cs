/*
 * Builds the hydrator area map by giving each of its first ten node rows four schematic states,
 * each made from a consecutive pair of shared asset paths, and then hands off to the base map's
 * loading.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CircuitGame;
using CircuitGame.CGInterfaces;


namespace CircuitGame.GameScreens.BillboardScreens
{
    public class HydratorBillboardMap : AreaMap
    {
        public HydratorBillboardMap(ScreenManager screenManager, Area area)
            : base(screenManager, area)
        {

        }

        public override void LoadContent()
        {
            enableConnectionLines = true;
            title = "HYDRATOR";

            //set BillBoardState
            List<INodeState> SchematicStates = null;
            List<SchematicNode> SchematicNodes = new List<SchematicNode>();

            List<string> SchematicAssetPaths = SharedTextureContent.GetHydratorSchematicsAssetPaths();
            int row = 0;
            // Steps by 8 because each pass uses eight paths, two per node: i runs 0, 8, …, 72,
            // giving rows 0 to 9 and needing at least 80 paths; for example, row 3 reads paths 24
            // to 31.
            for (int i = 0; i < 80; i = i + 8)
            {

                // A new list per row keeps rows from sharing one state list.
                SchematicStates = new List<INodeState>();

                // Paths i and i+1 form this node's pair, with the same fixed 87 and 25 values
                // passed twice.
                SchematicNode n1 = new SchematicNode(SchematicAssetPaths[i], SchematicAssetPaths[i + 1], 87f, 25f, 87f, 25f);
                SchematicStates.Add(n1);

                SchematicNode n2 = new SchematicNode(SchematicAssetPaths[i + 2], SchematicAssetPaths[i + 3], 87f, 25f, 87f, 25f);
                SchematicStates.Add(n2);

                SchematicNode n3 = new SchematicNode(SchematicAssetPaths[i + 4], SchematicAssetPaths[i + 5], 87f, 25f, 87f, 25f);
                SchematicStates.Add(n3);

                SchematicNode n4 = new SchematicNode(SchematicAssetPaths[i + 6], SchematicAssetPaths[i + 7], 87f, 25f, 87f, 25f);
                SchematicStates.Add(n4);

                areaMapData.areaNodes[area][row].applyStateNodeList(SchematicStates);

                // Textures are refreshed only after the row's new states are applied.
                areaMapData.areaNodes[area][row].RefreshNodeStateTextures();
                row++;
            }

            base.LoadContent();
        }

    }
}
