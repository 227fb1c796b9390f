using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Runtime.InteropServices;

namespace CircuitGame.HelperRoutines
{
    /// <summary>
    /// Native window calls used to bring the game window to the front
    /// </summary>
    public static class InteropWrappers
    {
        /// <summary>
        /// ShowWindow command values; restoring a minimized window first lets the foreground call
        /// show it.
        /// </summary>
        public const int SW_SHOWMAXIMIZED = 3;
        public const int SW_RESTORE = 9;

        /// <summary>
        /// Returns false when Windows refuses the change, so focus is not guaranteed after the
        /// call.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);
    }
}
