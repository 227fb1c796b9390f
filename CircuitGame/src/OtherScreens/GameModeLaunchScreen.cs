/*
 * Starts the single-player story, co-op story and versus modes, first loading the shared
 * multiplayer and territory texture sets when their SharedTextureContent flags show they are not
 * loaded. Each load reports back through a callback. While it runs, the launcher shows one shared
 * SimpleLoadingScreen, and the callback removes that screen and carries on. Versus chains two
 * loads, multiplayer assets then territory assets, before opening ElimRoomMenuScreen. When the
 * assets are already loaded, the callback is called directly with an empty key and a null list,
 * which the callbacks do not read.
 */
using System.Collections.Generic;
using CircuitGame.GameScreens.BillboardScreens;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace CircuitGame.OtherScreens
{
    /// <summary>
    /// A helper class dealing with launching the correct setting for single player, co-op, and
    /// versus modes.
    /// </summary>
    public static class GameModeLaunchScreen
    {
        /// <summary>
        /// A simple loading screen used for smooth transitioning between loading
        /// backgrounds assets if they are not loaded yet.
        /// </summary>
        private static readonly SimpleLoadingScreen simpleLoadingScreen = 
            new SimpleLoadingScreen();

        public static void LaunchSinglePlayerStory()
        {
            LoadingScreen.Load(ScreenManager.GetInstance(), true, null,
                // Add the screens we want loaded after the loading screen
                BillboardManager.GetInstance(true, true));
        }

        public static void LaunchCoOpStory()
        {
            if (!SharedTextureContent.mpAssetsLoaded)
            {
                SharedTextureContent.LoadMPAssets(CoOpStoryAssetsLoaded);
                // The shared loading screen stays on top until CoOpStoryAssetsLoaded removes it.
                ScreenManager.GetInstance().AddScreen(simpleLoadingScreen, null);
            }
            else
            {
                CoOpStoryAssetsLoaded(string.Empty, null);
            }
        }

        public static void LaunchVersus()
        {
            // Set by either load path so the loading screen is added once, whichever asset set was
            // missing.
            bool loadingBackgroundAssets = false;

            if (!SharedTextureContent.mpAssetsLoaded)
            {
                // Multiplayer assets come first. Their callback then checks the territory flag and
                // may start a second load while the same loading screen stays up.
                SharedTextureContent.LoadMPAssets(VersusMPAssetsLoaded);
                loadingBackgroundAssets = true;
            }
            else if (!SharedTextureContent.territoryAssetsLoaded)
            {
                SharedTextureContent.LoadTerritoryAssets(VersusGameAssetsLoaded);

                loadingBackgroundAssets = true;
            }
            else
            {
                VersusGameAssetsLoaded(string.Empty, null);
            }

            if (loadingBackgroundAssets)
            {
                ScreenManager.GetInstance().AddScreen(simpleLoadingScreen, null);
            }
        }

        #region Callback when background assets are loaded
        /// <summary>
        /// Used by both co-op paths; the key and asset list from the loader are ignored.
        /// </summary>
        private static void CoOpStoryAssetsLoaded(string key, List<string> assetPathList)
        {
            ScreenManager.GetInstance().RemoveScreen(simpleLoadingScreen);

            LoadingScreen.Load(ScreenManager.GetInstance(), true, null,
                // Add the screens we want loaded after the loading screen
                BillboardManager.GetInstance(true, true));
        }

        private static void VersusMPAssetsLoaded(string key, List<string> assetPathList)
        {
            // The territory flag is read again here, after the multiplayer load has finished.
            if (!SharedTextureContent.territoryAssetsLoaded)
            {
                SharedTextureContent.LoadTerritoryAssets(VersusGameAssetsLoaded);
            }
            else
            {
                VersusGameAssetsLoaded(string.Empty, null);
            }
        }

        private static void VersusGameAssetsLoaded(string key, List<string> assetPathList)
        {
            ScreenManager.GetInstance().RemoveScreen(simpleLoadingScreen);

            // Versus opens its room menu with PlayerIndex.One passed to AddScreen.
            ScreenManager.GetInstance().AddScreen(new ElimRoomMenuScreen(), PlayerIndex.One);
        }
        #endregion
    }
}
