/*
 * Asks whether to upload the current save slot's data, with YES and NO toggled by left and right.
 * Confirming YES sends the data to a MySQL database through stored procedures and then opens a
 * survey page in the default browser, keyed by the player tag. NO or cancel exits. GetPlayerTag
 * builds an identifier from the volume serial number of the first ready fixed drive plus the slot
 * number, and TryGetPlayerID looks that tag up in PlayerInfo. SendData updates an existing record
 * or inserts a new one, while SendError registers the player if needed and logs an error message.
 * SendData's outcome lands in static fields that Draw reads to show a status line.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Data;
using System.IO;
using System.Management;
using System.Configuration;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using MySql.Data.MySqlClient;
using System.Diagnostics;
#endregion

namespace CircuitGame.OtherScreens
{
    class RemoteDataScreen : GameScreen
    {
        #region Fields
        /// <summary>
        /// Cached singleton used for the sprite batch and font in Draw.
        /// </summary>
        private ScreenManager screenManager;
        /// <summary>
        /// 0 means YES and 1 means NO; Draw highlights the matching word in blue.
        /// </summary>
        private int optionIndex = 0;
        /// <summary>
        /// Fixed, unscaled pixel offsets from the top-left corner of the screen.
        /// </summary>
        private Vector2 optionYesPosition = new Vector2(0, 30);
        private Vector2 optionNoPosition = new Vector2(50, 30);
        private Vector2 infoPosition = new Vector2(0, 60);
        private Vector2 messagePosition = new Vector2(0, 100);
        #endregion
        public RemoteDataScreen()
            : base()
        {
            screenManager = ScreenManager.GetInstance();
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex = PlayerIndex.One;
            // Right and left both wrap between the two options, so either key toggles YES and NO.
            if(input.PlayerInputRight(true, null))
            {
                optionIndex++;
                if (optionIndex > 1)
                {
                    optionIndex = 0;
                }
            }
            else if(input.PlayerInputLeft(true, null))
            {
                optionIndex--;
                if (optionIndex < 0)
                {
                    optionIndex = 1;
                }
            }
            else if (input.PlayerInputConfirm(true, null, out playerIndex))
            {
                if (optionIndex == 0)
                {
                    // Status flags are reset before each attempt so Draw reflects only the latest
                    // one.
                    isDataSent = false;
                    isError = false;
                    string playerTag = "";
                    // The browser opens only when SendData reports success, using the tag it
                    // produced.
                    if (SendData(GlobalSettings.saveSlotNumber,out playerTag))
                    {
                        OpenWebsite(playerTag);
                    }
                }
                else
                {
                    ExitScreen();
                }
            }
            else if (input.PlayerInputCancel(true, null, out playerIndex))
            {
                ExitScreen();
            }

            // Unlike the option message box, the base class receives input on every frame after
            // these branches.
            base.HandleInput(input);
        }

        public override void Draw(GameTime gameTime)
        {

            screenManager.SpriteBatch.Begin();
            screenManager.SpriteBatch.DrawString(screenManager.terminalFont, "Send Data?", Vector2.Zero, Color.White);
            screenManager.SpriteBatch.DrawString(screenManager.terminalFont, "YES", optionYesPosition, (optionIndex == 0) ? Color.Blue : Color.White);
            screenManager.SpriteBatch.DrawString(screenManager.terminalFont, "NO", optionNoPosition, (optionIndex == 1) ? Color.Blue : Color.White);

            screenManager.SpriteBatch.DrawString(screenManager.terminalFont, "The survey website will open in a broswer after sending the data", infoPosition, Color.White,0,Vector2.Zero,0.5f,SpriteEffects.None,0);

            // Success takes precedence over an error. If neither flag is set, no status line is
            // drawn.
            if (isDataSent)
            {
                screenManager.SpriteBatch.DrawString(screenManager.terminalFont, "Data Sent Successfully.  Press B to return to the main menu.", messagePosition, Color.White, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
            }
            else if (isError)
            {
                screenManager.SpriteBatch.DrawString(screenManager.terminalFont, errorMessage, messagePosition, Color.Red, 0, Vector2.Zero, 0.5f, SpriteEffects.None, 0);
            }
            screenManager.SpriteBatch.End();
            base.Draw(gameTime);
        }

        /// <summary>
        /// Static, so the status survives after the screen exits and is shared by every instance
        /// until the next YES confirm resets it.
        /// </summary>
        static bool isDataSent = false;
        static bool isError = false;
        static string errorMessage = string.Empty;

        public static bool SendData(int SlotNumber, out string playerTag)
        {
            // Assigned first so the out parameter is set even when an exception skips the rest.
            playerTag = "";
            try
            {
                // Get the name that identifies the current person
                playerTag = GetPlayerTag(SlotNumber);

                // Get the file contents;
                byte[] fileContents = StoredData.GetBinaryFileContents(SlotNumber);

                // Send the contents to the database
                if (fileContents != null)
                {
                    MemoryStream ms = new MemoryStream();
                    ms.Write(fileContents, 0, fileContents.Length);
                    ms.Position = 0;
                    ms.Close();

                    // If the MisfitsConnectionString setting is absent, reading .Value throws. The
                    // catch below then turns that into an error message.
                    Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                    int PlayerID = 0;
                    string connectionString = configuration.AppSettings.Settings["MisfitsConnectionString"].Value
                        +"UID=<db-user>;PASSWORD=<db-password>;check parameters=false";
                    MySqlConnection conn = new MySqlConnection(connectionString);
                    MySqlCommand cmd = conn.CreateCommand();

                    // check for an existing record:
                    if (TryGetPlayerID(playerTag, out PlayerID))
                    {
                        MySqlParameter[] devParams = new MySqlParameter[2];
                        devParams[0] = new MySqlParameter("PlayerID", MySqlDbType.Int32);
                        devParams[0].Value = PlayerID;
                        devParams[1] = new MySqlParameter("data", MySqlDbType.Blob);
                        // The Blob parameter is given the game data as a string.
                        devParams[1].Value = DataManagement.CurrentGameData.ToString();

                        cmd.CommandText = "upd_ClientData";
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddRange(devParams);

                        conn.Open();
                        // ExecuteReader only runs the procedure; its result is not read.
                        cmd.ExecuteReader();
                        conn.Close();
                    }
                    else
                    {
                        MySqlParameter[] devParams = new MySqlParameter[2];
                        devParams[0] = new MySqlParameter("PlayerTagArg", MySqlDbType.VarChar, 255);
                        devParams[0].Value = playerTag;
                        devParams[1] = new MySqlParameter("data", MySqlDbType.Blob);
                        devParams[1].Value = DataManagement.CurrentGameData.ToString();

                        cmd.CommandText = "ins_ClientData";
                        cmd.CommandType = CommandType.StoredProcedure;
                        cmd.Parameters.AddRange(devParams);

                        conn.Open();
                        cmd.ExecuteReader();
                        conn.Close();
                    }

                    // Reached only when no exception was thrown, so success means the procedure
                    // call returned.
                    isDataSent = true;
                    return true;
                }
                else
                {
                    isError = true;
                    errorMessage = "Couldn't prepare data to be sent (is NULL)";
                    return false;
                }

            }
            catch (Exception ex)
            {
                // Any failure, from configuration, connection or procedure, ends here, and its
                // message is drawn in red by Draw.
                isError = true;
                errorMessage = ex.Message;
                return false;
            }
        }


        /// <summary>
        /// This will send an error report to the database.  This can be stored for future 
        /// estimations of what types of system environments this game is able to run on.
        /// </summary>
        public static bool SendError(string Message, string StackTrace)
        {
            int playerID = 0;
            // Slot fallback: the current slot if it is at least 0, else the previous slot if at
            // least 0, else 0. For example, current -1 and previous 2 gives slot 2.
            string playerTag = GetPlayerTag(GlobalSettings.saveSlotNumber > -1 ? GlobalSettings.saveSlotNumber : GlobalSettings.saveSlotNumberPrevious > -1 ? GlobalSettings.saveSlotNumberPrevious : 0);

            // Send the contents to the database
            Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            string connectionString = configuration.AppSettings.Settings["MisfitsConnectionString"].Value
                +"UID=<db-user>;PASSWORD=<db-password>;check parameters=false";
            MySqlConnection conn = new MySqlConnection(connectionString);
            MySqlCommand cmd = conn.CreateCommand();

            // An unknown tag is registered through ins_AddNewPlayer, whose output parameter
            // returns the new ID.
            if (!TryGetPlayerID(playerTag, out playerID))
            {
                MySqlParameter[] devParams = new MySqlParameter[2];
                devParams[0] = new MySqlParameter("PlayerTag", MySqlDbType.VarChar, 255);
                devParams[0].Value = playerTag;
                devParams[1] = new MySqlParameter("PlaterID", MySqlDbType.Int32);
                devParams[1].Direction = ParameterDirection.Output;

                cmd.CommandText = "ins_AddNewPlayer";
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddRange(devParams);

                try
                {
                    conn.Open();
                    cmd.ExecuteNonQuery();
                    // If the insert fails, the exception is swallowed and playerID stays 0, so no
                    // error row is written below.
                    playerID = Convert.ToInt32(devParams[1].Value);
                }
                catch (Exception) { }
                finally
                {
                    // Closes only a connection that was actually opened, including after a
                    // failure.
                    if (conn.State != ConnectionState.Closed)
                    {
                        conn.Close();
                    }
                }
            }
            // Only a positive ID, found or newly created, leads to an error row.
            if (playerID > 0)
            {
                MySqlParameter[] devParams = new MySqlParameter[3];
                devParams[0] = new MySqlParameter("PlayerID", MySqlDbType.Int32);
                devParams[0].Value = playerID;
                devParams[1] = new MySqlParameter("Message", MySqlDbType.VarChar, 255);
                devParams[1].Value = Message;
                devParams[2] = new MySqlParameter("StackTrace", MySqlDbType.VarChar, 2000);
                devParams[2].Value = StackTrace;

                cmd.CommandText = "ins_ErrorMessage";
                cmd.CommandType = CommandType.StoredProcedure;
                // The same command object is reused after the add-player call, so its earlier
                // parameters must be removed first.
                cmd.Parameters.Clear();
                cmd.Parameters.AddRange(devParams);

                try
                {
                    conn.Open();
                    cmd.ExecuteNonQuery();
                }
                catch (Exception) { }
                finally
                {
                    if (conn.State != ConnectionState.Closed)
                    {
                        conn.Close();
                    }
                }
            }
            // Returns true whenever it reaches this point: database failures are swallowed, but
            // configuration errors before the try blocks propagate to the caller.
            return true;
        }

        private static string GetPlayerTag(int SlotNumber)
        {
            string tag = string.Empty;
            string diskLetter = string.Empty;

            // Use the first fixed drive that is ready
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                // Takes the first fixed, ready drive in the order DriveInfo.GetDrives returns.
                if (drive.DriveType == DriveType.Fixed && drive.IsReady)
                {
                    diskLetter = drive.Name;
                    // A drive name such as "C:\" becomes "C:", the form used as DeviceID in the
                    // WMI object path below.
                    diskLetter = diskLetter.Replace("\\", "");
                    diskLetter = diskLetter.Replace("//", "");
                    break;
                }
            }

            if (!string.IsNullOrEmpty(diskLetter))
            {
                try
                {
                    // Get the volume ID
                    ManagementObject disk = new ManagementObject("Win32_LogicalDisk.DeviceID='" + diskLetter + "'");
                    // Loads the disk's properties. A missing serial makes ToString throw, which
                    // the catch turns into NO_UNIQUE_ID.
                    disk.Get();
                    tag = disk.Properties["VolumeSerialNumber"].Value.ToString();
                    disk.Dispose();
                }
                catch (Exception)
                {
                    tag = "NO_UNIQUE_ID";
                }
            }
            else
            {
                tag = "NO_UNIQUE_ID";
            }

            // For example, serial ABCD1234 in slot 1 gives "ABCD1234_1". With no usable drive the
            // tag is "NO_UNIQUE_ID_" plus the slot, so all such machines share a tag per slot.
            return tag + "_" + SlotNumber.ToString();
        }

        private static bool TryGetPlayerID(string playerTag, out int playerID)
        {
            playerID = 0;
            try
            {
                Configuration configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                string connectionString = configuration.AppSettings.Settings["MisfitsConnectionString"].Value
                    +"UID=<db-user>;PASSWORD=<db-password>;check parameters=false";
                MySqlConnection conn = new MySqlConnection(connectionString);
                MySqlCommand cmd = conn.CreateCommand();
                conn.Open();
                // The tag is passed as a parameter, and only the first matching row is read.
                cmd.CommandText = "SELECT PlayerID FROM PlayerInfo WHERE PlayerTag = @PlayerTag;";
                cmd.Parameters.AddWithValue("@PlayerTag", playerTag);
                MySqlDataReader reader = cmd.ExecuteReader();
                // With no matching row the method returns false and playerID stays 0.
                if (reader.HasRows)
                {
                    reader.Read();
                    playerID = Convert.ToInt32(reader["PlayerID"]);
                    conn.Close();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any failure is reported as "not found". SendData then inserts and SendError then
                // tries to register a new player.
                return false;
            }
        }

        public static void OpenWebsite()
        {
            // Uses the same slot fallback as SendError so the survey and error records share a
            // tag.
            OpenWebsite(GetPlayerTag(GlobalSettings.saveSlotNumber > -1 ? GlobalSettings.saveSlotNumber : GlobalSettings.saveSlotNumberPrevious > -1 ? GlobalSettings.saveSlotNumberPrevious : 0));
        }

        public static void OpenWebsite(string playerTag)
        {
            // UseShellExecute lets the shell open the address in the default browser, with the tag
            // appended to the query string.
            Process.Start(new ProcessStartInfo("http://feedback.example/BetaSurveys/?playerID="+playerTag) { UseShellExecute = true });
        }
    }
}
