using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Runtime.InteropServices;

namespace CircuitGame.HelperRoutines
{
    /// <summary>
    /// Native window calls used to bring the game window to the front (user32, Windows only) and
    /// to read and restore the state of the game's SDL window
    /// </summary>
    public static class InteropWrappers
    {
        /// <summary>
        /// MonoGame ships SDL2 under a platform file name that "SDL2" finds only on Windows.
        /// </summary>
        static InteropWrappers()
        {
            NativeLibrary.SetDllImportResolver(typeof(InteropWrappers).Assembly, (name, assembly, path) =>
                name == "SDL2" && !OperatingSystem.IsWindows() && NativeLibrary.TryLoad(OperatingSystem.IsMacOS() ? "libSDL2-2.0.0.dylib" : "libSDL2-2.0.so.0", assembly, path, out IntPtr handle) ? handle : IntPtr.Zero);
        }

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

        /// <summary>
        /// SDL_GetWindowFlags bit of a maximized window; GameWindow.Handle is the SDL window.
        /// </summary>
        public const uint SDL_WINDOW_MAXIMIZED = 0x00000080;

        [DllImport("SDL2", CallingConvention = CallingConvention.Cdecl)]
        public static extern uint SDL_GetWindowFlags(IntPtr window);

        [DllImport("SDL2", CallingConvention = CallingConvention.Cdecl)]
        public static extern void SDL_RestoreWindow(IntPtr window);
    }
}
