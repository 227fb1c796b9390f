/*
 * Starts the game unless another process with the same name is already running; in that case the
 * other copy is brought forward and this one exits. The game runs inside a using block. An
 * exception from Run is appended with a timestamp to an error log in a folder under the user's
 * documents, sent to the server through RemoteDataScreen, and marks the close as a handled error.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Diagnostics;
using CircuitGame.HelperRoutines;
using System.IO;
using CircuitGame.OtherScreens;

namespace CircuitGame
{
    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    static class Program
    {
        static void Main()
        {
            Process currentProcess = Process.GetCurrentProcess();  
			string assemblyName = ((AssemblyTitleAttribute)Attribute.GetCustomAttribute(
				Assembly.GetExecutingAssembly(),
				typeof(AssemblyTitleAttribute), false)).Title;

			// Another process with the same name (ordinal, case-sensitive compare) counts as a
			// running copy. On Windows its window is restored and brought forward (user32 is
			// Windows only), and this copy exits.
			Process process = Process.GetProcesses().Where(
				x =>
				x.Id != currentProcess.Id && x.ProcessName.Equals(
				currentProcess.ProcessName, StringComparison.Ordinal)).FirstOrDefault();
			if (process != null)
			{
				if (OperatingSystem.IsWindows())
				{
					InteropWrappers.ShowWindow(process.MainWindowHandle, 9);
					InteropWrappers.SetForegroundWindow(process.MainWindowHandle);
				}
				return;
			}

			// Leaving the using block disposes the game, whose Dispose override shuts Steam down
			// when Steam is the host.
			using (GameStateManagementGame game = new GameStateManagementGame())
            {
                try
                {
                    game.Run();

                }
                catch (Exception exp)
                {
                    // SpecialFolderOption.Create creates the personal folder if it is missing; the
                    // log then goes into a game subfolder that is created when absent.
                    string appPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create);
                    if (!string.IsNullOrEmpty(appPath))
                    {
                        appPath = Path.Combine(appPath, "aVirusNamedTom");
                        if (!System.IO.Directory.Exists(appPath))
                            System.IO.Directory.CreateDirectory(appPath);

                        appPath = Path.Combine(appPath, "aVirusNamedTom_error.log");
                        // FileMode.Append creates the file or opens it at its end, so each crash
                        // adds a timestamp, the full exception text and a blank line.
                        System.IO.FileStream errorLogStream = System.IO.File.Open(appPath, FileMode.Append);
                        StreamWriter errorLogFile = new StreamWriter(errorLogStream);
                        errorLogFile.WriteLine(DateTime.Now.ToString());
                        errorLogFile.WriteLine(exp.ToString());
                        errorLogFile.WriteLine();
                        errorLogFile.Close();
                        errorLogStream.Close();
                    }

                    #region Report error to serverside

                    // Any failure while reporting is swallowed so nothing further is thrown out of
                    // Main.
                    try
                    {
                        RemoteDataScreen.SendError(exp.Message, exp.StackTrace.ToString());
                    }
                    catch (Exception)
                    {
                    }

                    #endregion


                    // The game's exit handler reads this flag and then records the close as not
                    // normal.
                    GlobalSettings.gameClosingOnHandledError = true;
                }

            }
        }
    }
}
