/*
 * Checks in the background whether the running build matches the newest release version stored in
 * a MySQL database, and raises an update-available flag in global settings when it does not.
 * BeginCheckIsVersionLatest runs CheckIsVersionLatest on a thread-pool task and hands its result
 * and error flag to VersionCheckDone. As a side effect, CheckIsVersionLatest records the current
 * and database versions in GlobalSettings.UpgradeSettings. It turns any failure into an error
 * result instead of throwing.
 */
using System;
using System.Data;
using System.Configuration;
using System.Reflection;
using System.Threading.Tasks;
namespace CircuitGame.HelperRoutines
{
    public static class CommonDatabaseRoutines
    {
        /// <summary>
        ///  This will be used to make the game start loading and won't blow up because it needs to communicate
        ///  over the network.
        /// </summary>
        public static void BeginCheckIsVersionLatest()
        {
            // Arguments are evaluated left to right, so CheckIsVersionLatest has already set
            // isError when it is passed on. Nothing awaits the task, so the caller continues at
            // once and the flag may be set later from another thread.
            Task.Run(() => VersionCheckDone(CheckIsVersionLatest(out bool isError), isError));
        }

        /// <summary>
        /// Sets PCUpdateAvailable only when the check succeeded and found a newer version. An error
        /// leaves the flag untouched.
        /// </summary>
        public static void VersionCheckDone(bool isLatest, bool isError)
        {
            if (isLatest)
            {
                return;
            }
            if (isError)
            {
                return;
            }

            GlobalSettings.UpgradeSettings.PCUpdateAvailable = true;
        }

        /// <summary>
        /// Returns true when no upgrade is needed: when the host type is Steam, when the procedure
        /// returns no rows, or when the database version is equal or older. Returns false with
        /// isError set on any exception.
        /// </summary>
        public static bool CheckIsVersionLatest(out bool isError)
        {
            isError = false;
            try
            {
                if (GlobalSettings.gameHostType == GameHostTypeEnum.Steam)
                {
                    return true;
                }

                // The base connection string comes from the executable's appSettings. A missing
                // key makes the settings lookup return null, and the exception that follows is
                // reported as an error.
                Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                KeyValueConfigurationElement misfitsConn = config.AppSettings.Settings["MisfitsConnectionString"];
                string misfitsConnectionString = misfitsConn.Value + "UID=<db_user>;PASSWORD=<db_password>;check parameters=false";
                Version exeVersion = Assembly.GetExecutingAssembly().GetName().Version;
                // Stored before the database call, so the current version is recorded even when
                // the check later fails.
                GlobalSettings.UpgradeSettings.CurrentAssemblyVersion = exeVersion.ToString();
                
                using (MySql.Data.MySqlClient.MySqlConnection conn = new MySql.Data.MySqlClient.MySqlConnection(misfitsConnectionString))
                {
                    using (MySql.Data.MySqlClient.MySqlCommand cmd = conn.CreateCommand())
                    {
                        MySql.Data.MySqlClient.MySqlDataReader reader = null;
                        // Calls a stored procedure and reads only its first row, which must
                        // contain a PCProdVer column.
                        cmd.CommandText = "get_CurrentVersions";
                        cmd.CommandType = System.Data.CommandType.StoredProcedure;

                        conn.Open();
                        reader = cmd.ExecuteReader();

                        // An empty result is treated as up to date, not as an error.
                        if (reader.HasRows)
                        {
                            string databaseAssemblyVersion = string.Empty;

                            reader.Read();
                            // A null or empty PCProdVer leads to the "expected field" exception
                            // below, and so to an error result.
                            if (reader["PCProdVer"] != DBNull.Value)
                            {
                                databaseAssemblyVersion = reader["PCProdVer"].ToString(); 
                            }

                            if (!string.IsNullOrEmpty(databaseAssemblyVersion))
                            {
                                GlobalSettings.UpgradeSettings.NewAssemblyVersion = databaseAssemblyVersion;
                                // The versions are compared as text first, so a database value
                                // must match the assembly version's string exactly to take this
                                // early return.
                                if (exeVersion.ToString() == databaseAssemblyVersion)
                                {
                                    return true;
                                }
                                else
                                {
                                    // Otherwise the database version must have exactly four
                                    // integer parts. Anything else throws and becomes an error
                                    // result.
                                    string[] versionArray = databaseAssemblyVersion.Split(new char[] { '.' });
                                    if (versionArray.Length != 4)
                                    {
                                        throw new Exception("Version value was incorrect (expected 4 parts, in the format of x.x.x.x: " + databaseAssemblyVersion);
                                    }
                                    int dbMajorVersion = 0;
                                    int dbMajorRevision = 0;
                                    int dbMinorVersion = 0;
                                    int dbMinorRevision = 0;
                                    if (!int.TryParse(versionArray[0], out dbMajorVersion))
                                    {
                                        throw new Exception("Couldn't parse Major part of version: " + databaseAssemblyVersion);
                                    }
                                    if (!int.TryParse(versionArray[1], out dbMajorRevision))
                                    {
                                        throw new Exception("Couldn't parse Major Revision part of version: " + databaseAssemblyVersion);
                                    }
                                    if (!int.TryParse(versionArray[2], out dbMinorVersion))
                                    {
                                        throw new Exception("Couldn't parse Minor part of version: " + databaseAssemblyVersion);
                                    }
                                    if (!int.TryParse(versionArray[3], out dbMinorRevision))
                                    {
                                        throw new Exception("Couldn't parse Minor Revision part of version: " + databaseAssemblyVersion);
                                    }

                                    bool isExeUpgradeRequired = false;
                                    if (dbMajorVersion > exeVersion.Major)
                                    {
                                        isExeUpgradeRequired = true;
                                    }
                                    else if (dbMajorVersion == exeVersion.Major)
                                    {
                                        if (dbMajorRevision > exeVersion.Minor)
                                        {
                                            isExeUpgradeRequired = true;
                                        }
                                        else if (dbMajorRevision == exeVersion.Minor)
                                        {
                                            if (dbMinorVersion > exeVersion.Build)
                                            {
                                                isExeUpgradeRequired = true;
                                            }
                                            else if (dbMinorVersion == exeVersion.Build)
                                            {
                                                if (dbMinorRevision > exeVersion.Revision)
                                            {
                                                isExeUpgradeRequired = true;
                                            }
                                            }
                                        }
                                    }

                                    if (isExeUpgradeRequired)
                                    {
                                        return false;
                                    }
                                    else
                                    {
                                        return true;
                                    }
                                }
                            }
                            else { throw new Exception("Couldn't find expected field!"); }
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Every failure, from connection errors to malformed versions, is reported as not
                // latest with isError set, and VersionCheckDone then does nothing.
                isError = true;
                return false;
            }
        }
    }
}
