using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Xml.Linq;
using CircuitGame.HelperRoutines;
using CircuitGame.OtherScreens;
using MySql.Data.MySqlClient;
using Xunit;

namespace CircuitGame.Tests
{
    // These need the database of CircuitGame/Database/misfits.sql running (.ci/run starts it).
    // They are in the game's collection so that the game's own check at start never sees the
    // versions they put in the table.
    [Collection("Game")]
    public class DatabaseTests
    {
        private readonly GameRunner runner;

        public DatabaseTests(GameRunner runner)
        {
            this.runner = runner;
        }

        [Theory]
        [InlineData(1, false)]
        [InlineData(0, true)]
        [InlineData(-1, true)]
        public void TheVersionCheckReportsAnUpdateOnlyForANewerVersionInTheDatabase(int compared, bool latest)
        {
            Version v = typeof(GameStateManagementGame).Assembly.GetName().Version;
            // Newer in the last part; older in the first part with larger later parts.
            string dbVersion = compared > 0 ? v.Major + "." + v.Minor + "." + v.Build + "." + (v.Revision + 1)
                : compared == 0 ? v.ToString() : (v.Major - 1) + ".9.9.9";
            Sql("DELETE FROM CurrentVersions; INSERT INTO CurrentVersions (PCProdVer) VALUES (@v)", dbVersion);
            try
            {
                bool isError = true;
                Assert.Equal(latest, runner.Do(() => CommonDatabaseRoutines.CheckIsVersionLatest(out isError)));
                Assert.False(isError);
            }
            finally
            {
                Sql("DELETE FROM CurrentVersions");
            }
        }

        [Fact]
        public void SendErrorAddsANewPlayerOnceAndFilesEveryMessageUnderIt()
        {
            // A real crash's message and stack trace, as Program.Main sends them: the filler scores
            // missing from a folder, read from deep inside a call chain.
            Exception crash = Record.Exception(() => LoadFillerScoresFrom(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")), 30));
            string first = crash.Message, second = "second " + Guid.NewGuid(), trace = crash.StackTrace;
            Assert.True(trace.Length > 2000);
            runner.Do(() => RemoteDataScreen.SendError(first, trace));
            List<object[]> found = Sql("SELECT p.PlayerID, p.PlayerTag, e.StackTrace FROM ErrorMessages e JOIN PlayerInfo p ON p.PlayerID = e.PlayerID WHERE e.Message = @v", first);
            Assert.Single(found);
            Assert.Equal(trace, found[0][2]);
            // This machine's player is taken out, so the next report comes from a new player.
            int oldId = Convert.ToInt32(found[0][0]);
            string tag = (string)found[0][1];
            Sql("DELETE FROM ErrorMessages WHERE PlayerID = @v; DELETE FROM PlayerInfo WHERE PlayerID = @v", oldId);
            try
            {
                runner.Do(() => RemoteDataScreen.SendError(first, trace));
                runner.Do(() => RemoteDataScreen.SendError(second, trace));
                List<object[]> players = Sql("SELECT PlayerID FROM PlayerInfo WHERE PlayerTag = @v", tag);
                Assert.Single(players);
                Assert.NotEqual(oldId, Convert.ToInt32(players[0][0]));
                List<object[]> rows = Sql("SELECT Message FROM ErrorMessages WHERE PlayerID = @v ORDER BY ErrorID", players[0][0]);
                Assert.Equal(new[] { first, second }, rows.ConvertAll(r => (string)r[0]));
            }
            finally
            {
                Sql("DELETE FROM ErrorMessages WHERE PlayerID IN (SELECT PlayerID FROM PlayerInfo WHERE PlayerTag = @v); DELETE FROM PlayerInfo WHERE PlayerTag = @v", tag);
            }
        }

        private static void LoadFillerScoresFrom(string folder, int depth)
        {
            if (depth == 0)
                XDocument.Load(Path.Combine(folder, "XML/FillerGameScores.xml"));
            else
                LoadFillerScoresFrom(folder, depth - 1);
        }

        // Runs SQL with one parameter @v as the report's user, on the database the game's config names.
        private static List<object[]> Sql(string sql, object v = null)
        {
            string connectionString = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None)
                .AppSettings.Settings["MisfitsConnectionString"].Value + "UID=<db-user>;PASSWORD=<db-password>";
            List<object[]> rows = new List<object[]>();
            using (MySqlConnection conn = new MySqlConnection(connectionString))
            using (MySqlCommand cmd = new MySqlCommand(sql, conn))
            {
                cmd.Parameters.AddWithValue("@v", v);
                conn.Open();
                using (MySqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        object[] row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
                }
            }
            return rows;
        }
    }
}
