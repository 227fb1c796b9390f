/*
 * Builds the extras menu: a title image taken from the background asset loader, entries for videos
 * and credits, and a leaderboards entry added only under Steam. Credits stay locked until a saved
 * option records that they were shown. Selecting an entry pushes the matching screen. Cancelling
 * removes this screen, resets the player setup, restores the main-menu picture viewer and unloads
 * the extras assets.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using AVNTSteamWrapper;
using CircuitGame.GameStateData;
using CircuitGame.HelperRoutines;

namespace CircuitGame.OtherScreens
{
    internal class ExtrasMenuScreen : MenuScreen
    {
        
        /// <summary>
        /// Lists the asset paths a caller can queue before showing this screen, so that Initialize
        /// finds the title already cached; GetTexture returns null for a path that is neither
        /// cached nor queued.
        /// </summary>
        public static List<string> GetAssetNameList()
        {
            return new List<string>
            {
                @"Menus/extras/title_extras"
            };
        }

        public ExtrasMenuScreen ()
            : base ("")
        {
        }

        public override void Initialize()
        {
            highlightBarType = HighlightBarTypeEnum.DefaultBar;
            titleImage = CommonFileRoutines.BackgroundAssetLoader.GetTexture("Menus/extras/title_extras");
            
            MenuEntry videosMenu = new MenuEntry("Videos...");
            MenuEntry conceptArtMenu = new MenuEntry("Concept Art");
            MenuEntry creditsEntry = new MenuEntry("Credits");
            // Locked when no story data is loaded or the creditsShown option is false, which is
            // also its value when the option is absent.
            creditsEntry.Locked = isCreditsLocked();

            videosMenu.Selected += videosMenuEntry_Selected;
            conceptArtMenu.Selected += conceptArtMenuEntry_Selected;
            creditsEntry.Selected += creditsMenuEntry_Selected;

            MenuEntries.Add(videosMenu);
            // Entries appear in the order they are added, so the Steam entry, when present, comes
            // last.
            MenuEntries.Add(creditsEntry);

            switch (GlobalSettings.gameHostType)
            {
                case GameHostTypeEnum.Steam:
                    MenuEntry leaderboardsEntry = new MenuEntry("Leaderboards/Achievements");
                    leaderboardsEntry.Selected += steamLeaderboards_Selected;
                    MenuEntries.Add(leaderboardsEntry);
                    break;
            }
            base.Initialize();
        }
        /// <summary>
        /// Disables the option until the credits have been shown.
        /// </summary>
        private bool isCreditsLocked()
        {
            return (
                (DataManagement.CurrentGameData.StoryDataDict == null)
                || (!DataManagement.GetGameOptionBool("creditsShown", false)));
        }
        /// <summary>
        /// When the user cancels the extras menu, return to the main menu picture viewer.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {

            ScreenManager.RemoveScreen(this);


            // Player 0 is added and the player count is set to one before the main menu is
            // rebuilt.
            GlobalSettings.GetInstance().activePlayers.AddPlayer(0);
            GlobalSettings.numPlayers = 1;


            CommonScreenLoads.ShowBackgroundScreen(BackgroundScreenTypeEnum.EmbededPictureViewer);
            CommonScreenLoads.ShowPictureViewer(Direction.Right, true, PictureViewerScriptBuilder.MainMenuScript);
            CommonScreenLoads.PictureViewer.currentViewerImageStyle = ViewerImageStyleEnum.Scripted;
            SharedTextureContent.UnloadExtraMenuAssets();

            base.OnCancel(playerIndex);
        }



        void videosMenuEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            this.ScreenManager.AddScreen(new ExtrasVideoMenuScreen(), e.PlayerIndex);
        }

        void conceptArtMenuEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
        }
        void creditsMenuEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            // The background screen is hidden before the credits screen is pushed on top.
            CommonScreenLoads.HideBackgroundScreen();
            ScreenManager.AddScreen(new CreditsScreen(false), e.PlayerIndex);
        }

        void backMenuEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(sender, e);
        }

        void steamLeaderboards_Selected(object sender, PlayerIndexEventArgs e)
        {
            // When the Steam overlay is disabled, it opens the community achievements web page
            // through CommonNetworkRoutines instead.
            if (HostInterface.Steam.AVNTIsOverlayEnabled())
            {
                HostInterface.Steam.AVNTActivateStatsOverlay();
            }
            else
            {
                Steam.AVNTGetUserAccountID();
                CommonNetworkRoutines.OpenWebsite("http://steamcommunity.com/stats/AVirusNamedTom/achievements/");
            }
        }
    }
}
