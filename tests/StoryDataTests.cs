/*
 * These tests check the saved story progress model without running the game. A helper builds a
 * profile with one single-player campaign whose area one map holds three nodes. The tests change
 * node flags and check the map's own totals and the campaign totals. The map's totals follow the
 * flags at once, while the campaign's static totals change only when `UpdateCampaignCalculations`
 * runs. Two tests also compare a profile with its copy after an XML round trip and after a
 * `BinaryFormatter` round trip.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Linq;
using CircuitGame.CGInterfaces;
using Xunit;

namespace CircuitGame.Tests
{
    public class StoryDataTests
    {
        // A profile with one area map of three unlocked levels, built the way MapNode does it.
        private static GameData NewProfile(out Billboards billboards)
        {
            GameData data = new GameData();
            data.AddCampaign(CampaignTypeEnum.SinglePlayerCampaign);
            data.AddMapToCampaign(CampaignTypeEnum.SinglePlayerCampaign, Area.AreaOne, new BillboardMap(Area.AreaOne));
            // The campaign's billboards are handed back through the out parameter, so tests can
            // reach both the area map and the campaign's static totals.
            billboards = data.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards;
            for (int level = 1; level <= 3; level++)
            {
                // Nodes are added for levels 1 to 3. The tests index the map by these level
                // numbers, so `map[1]` is level 1's node.
                billboards.AddMapNode(Area.AreaOne, new BillboardMapNode(level, false));
            }
            return data;
        }

        [Fact]
        public void AWinWithAMedalASkipAndAReplayCountOncePerNodeInTheMapAndCampaignTotals()
        {
            Billboards billboards;
            GameData data = NewProfile(out billboards);
            IBillboardMap map = billboards[Area.AreaOne];

            // a win with silver (as CircuitVictoryResultScreen and TriggerEventsOnCompletion set it)
            map[1].isSolved = true;
            map[1].earnedSilver = true;
            map[1].previousBest = 1200;
            // Level 1 is the only node with a medal and a best score. So the map has one silver
            // and an energy total of 1200, its `previousBest`.
            Assert.Equal(1, map.totalSilverMedals);
            Assert.Equal(1200f, map.totalEnergyAmount);
            Assert.Equal(0, billboards.totalSilverMedalsStatic); // campaign totals wait for UpdateCalculations
            data.UpdateCampaignCalculations(CampaignTypeEnum.SinglePlayerCampaign);
            Assert.Equal(1, billboards.totalSilverMedalsStatic);
            Assert.Equal(1200f, billboards.totalEnergyAmountStatic);

            // a skip and a solve: a skipped node doesn't make the area solved
            map[2].isSkipped = true;
            map[3].isSolved = true;
            Assert.False(map.AreAllNodesSolved);

            // a replay with gold leaves the old silver flag set, but the node counts once, for gold
            map[1].earnedGold = true;
            map[1].previousBest = 1500;
            // After the replay, node 1 has both the silver and gold flags set. The recount places
            // it once, under its highest medal: gold 1, silver 0, energy 1500. The energy total
            // takes the new best; it does not add it to the old 1200.
            data.UpdateCampaignCalculations(CampaignTypeEnum.SinglePlayerCampaign);
            Assert.Equal(MedalTypeEnum.Gold, map[1].highestMedalEarned);
            Assert.Equal(1, billboards.totalGoldMedalsStatic);
            Assert.Equal(0, billboards.totalSilverMedalsStatic);
            Assert.Equal(1500f, billboards.totalEnergyAmountStatic);

            // solving the skipped node solves the area
            map[2].isSolved = true;
            Assert.True(map.AreAllNodesSolved);
        }

        [Fact]
        public void AProfileReadBackFromItsXmlHoldsTheSameProgressAndStateTypes()
        {
            Billboards billboards;
            GameData data = NewProfile(out billboards);
            // A built profile must differ from an empty one. Otherwise the equality checks after
            // the round trips would prove nothing.
            Assert.NotEqual(new GameData(), data);
            IBillboardMap map = billboards[Area.AreaOne];
            map.IsEnabled = true;
            map[2].isSkipped = true;
            map[1].earnedBronze = true;
            map[1].timeLevelPlayed = 12.5;
            // The map's `States` is replaced with what `SetValue` returns.
            map.States = map.States.SetValue("LastActivatedLevel", 2);
            data.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].States.SetValue("LastActivatedBillboardArea", Area.AreaOne);
            data.Options["musicVolume"] = 0.7f;

            GameData read = new GameData().UpdateFromXml(XDocument.Parse(data.ToString()));

            Assert.Equal(data, read);
            IBillboardMap readMap = read.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].Billboards[Area.AreaOne];
            // The skipped node comes back skipped and still unsolved, so skip and solve are stored
            // separately.
            Assert.True(readMap.IsEnabled && readMap[2].isSkipped && !readMap[2].isSolved);
            Assert.Equal(MedalTypeEnum.Bronze, readMap[1].highestMedalEarned);
            Assert.Equal(2, readMap.States.GetValueAsInt32("LastActivatedLevel"));
            object area;
            // The value comes back as an object. The cast on the next line checks that it was read
            // back as an `Area`.
            read.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign].States.TryGetValue("LastActivatedBillboardArea", out area);
            Assert.Equal(Area.AreaOne, (Area)area); // SharedTextureContent unboxes it
        }

        [Fact]
        public void AProfileSurvivesTheBinaryFormatterRoundTripThatDataManagementSaves()
        {
            Billboards billboards;
            GameData data = NewProfile(out billboards);
            billboards[Area.AreaOne][3].earnedGold = true;
            MemoryStream stream = new MemoryStream();
            new BinaryFormatter().Serialize(stream, data);
            // The stream is rewound so `Deserialize` reads from the first serialized byte and not
            // from the end.
            stream.Position = 0;
            GameData read = (GameData)new BinaryFormatter().Deserialize(stream);
            Assert.Equal(data, read);
            // Two empty profiles must also compare equal, so equality does not depend on the two
            // objects being one and the same instance.
            Assert.True(new GameData().Equals(new GameData()));
        }
    }
}
