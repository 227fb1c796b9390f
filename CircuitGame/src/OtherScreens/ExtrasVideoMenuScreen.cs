/*
 * Builds the extras video menu with seven entries: the intro is always unlocked, and each area's
 * entry is locked unless that area's "...VideoPlayed" flag is true in either the single-player or
 * the multiplayer story data. Selecting an entry maps its number to a video asset, stops all audio
 * and starts a new VideoManager. While that manager's state is anything but Stopped, input, update
 * and draw go to the video instead of the menu. On the first menu draw after playback ends, the
 * menu music restarts if it is not already playing.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;
#endregion

namespace CircuitGame.OtherScreens
{
    /// <summary>
    /// The extras video screen lists the game's videos and plays
    /// the ones the player has unlocked.
    /// </summary>
    class ExtrasVideoMenuScreen : MenuScreen
    {
        #region Assets
        /// <summary>
        /// Null until the first selection, and replaced by a new instance on each selection. Its
        /// currentState decides whether the video or the menu gets control.
        /// </summary>
        private VideoManager vidManager;

        private Texture2D thumbIntro;
        private Texture2D thumbPOT;
        private Texture2D thumbTP;
        private Texture2D thumbSW;
        private Texture2D thumbHS;
        private Texture2D thumbHY;
        private Texture2D thumbCOT;
        private Texture2D thumbLocked;


        /// <summary>
        /// Lists the same nine texture paths that Initialize loads.
        /// </summary>
        public static List<string> GetAssetNameList() {
            return new List<string>() { 
					"Menus/videos/title_videos", 
					"Menus/videos/video_frame_locked", 
					"Menus/videos/intro_thumb",
					"Menus/videos/POT_thumb",
                    "Menus/videos/teleporter_thumb",
                    "Menus/videos/sidewalk_thumb",
                    "Menus/videos/holoSuit_thumb",
                    "Menus/videos/hydrator_thumb",
                    "Menus/videos/ending_thumb"
				};
        }
        #endregion

        /// <summary>
        /// Set on each frame the video owns the screen, so Draw can spot the first frame after it
        /// ends.
        /// </summary>
        private bool videoWasDrawnLastFrame = false;

        /// <summary>
        /// Left as empty StoryData when the saved game has no entry for that campaign, so
        /// IsVideoLocked can still read them.
        /// </summary>
        StoryData spData = new StoryData();
        StoryData mpData = new StoryData();

        #region Initialization
        /// <summary>
        /// Constructor.
        /// </summary>
        public ExtrasVideoMenuScreen()
            : base("")
        {}

        /// <summary>
        /// Sets up the video entries ready to display.
        /// </summary>
        public override void Initialize()
        {
            this.menuLayout = MenuLayoutEnum.ListWithImageBox;
            this.highlightBarType = HighlightBarTypeEnum.ExtraVideoBar;

            // Get the texture for the tab images.
            this.titleImage = BackgroundAssetLoader.GetTexture("Menus/videos/title_videos");
            thumbLocked = BackgroundAssetLoader.GetTexture("Menus/videos/video_frame_locked");
            thumbIntro = BackgroundAssetLoader.GetTexture("Menus/videos/intro_thumb");
            thumbPOT = BackgroundAssetLoader.GetTexture("Menus/videos/POT_thumb");
            thumbTP = BackgroundAssetLoader.GetTexture("Menus/videos/teleporter_thumb");
            thumbSW = BackgroundAssetLoader.GetTexture("Menus/videos/sidewalk_thumb");
            thumbHS = BackgroundAssetLoader.GetTexture("Menus/videos/holoSuit_thumb");
            thumbHY = BackgroundAssetLoader.GetTexture("Menus/videos/hydrator_thumb");
            thumbCOT = BackgroundAssetLoader.GetTexture("Menus/videos/ending_thumb");

            // Create the video data for each video entry.
            if (DataManagement.CurrentGameData.StoryDataDict != null)
            {
                if (DataManagement.CurrentGameData.StoryDataDict.ContainsKey(CampaignTypeEnum.SinglePlayerCampaign))
                {
                    spData = DataManagement.CurrentGameData.StoryDataDict[CampaignTypeEnum.SinglePlayerCampaign];
                }
                if (DataManagement.CurrentGameData.StoryDataDict.ContainsKey(CampaignTypeEnum.MultiPlayerCampaign))
                {
                    mpData = DataManagement.CurrentGameData.StoryDataDict[CampaignTypeEnum.MultiPlayerCampaign];
                }
            }
            // first entry is the intro, which is always unlocked
            MenuEntry cur = new MenuEntry("Intro", 0);
            cur.Locked = false;
            cur.IconNormal = this.thumbIntro;
            cur.IconLocked = this.thumbLocked;
            cur.Selected += new EventHandler<PlayerIndexEventArgs>(menuEntry_Selected);
            MenuEntries.Add(cur);
            // area one - pet of tomorrow
            cur = new MenuEntry("Pet of Tomorrow", 1);
            cur.Locked = IsVideoLocked(Area.AreaOne);
            cur.IconNormal = this.thumbPOT;
            cur.IconLocked = this.thumbLocked;
            cur.Selected += new EventHandler<PlayerIndexEventArgs>(menuEntry_Selected);
            MenuEntries.Add(cur);
            // area two - teleporter
            cur = new MenuEntry("Teleporter", 2);
            cur.Locked = IsVideoLocked(Area.AreaTwo);
            cur.IconNormal = this.thumbTP;
            cur.IconLocked = this.thumbLocked;
            cur.Selected += new EventHandler<PlayerIndexEventArgs>(menuEntry_Selected);
            MenuEntries.Add(cur);
            // area three - sidewalk
            cur = new MenuEntry("Sidewalk of Tomorrow", 3);
            cur.Locked = IsVideoLocked(Area.AreaThree);
            cur.IconNormal = this.thumbSW;
            cur.IconLocked = this.thumbLocked;
            cur.Selected += new EventHandler<PlayerIndexEventArgs>(menuEntry_Selected);
            MenuEntries.Add(cur);
            // area four - holo-suit
            cur = new MenuEntry("Holo-Suit", 4);
            cur.Locked = IsVideoLocked(Area.AreaFour);
            cur.IconNormal = this.thumbHS;
            cur.IconLocked = this.thumbLocked;
            cur.Selected += new EventHandler<PlayerIndexEventArgs>(menuEntry_Selected);
            MenuEntries.Add(cur);
            // area five - hydrator
            cur = new MenuEntry("Hydrator", 5);
            cur.Locked = IsVideoLocked(Area.AreaFive);
            cur.IconNormal = this.thumbHY;
            cur.IconLocked = this.thumbLocked;
            cur.Selected += new EventHandler<PlayerIndexEventArgs>(menuEntry_Selected);
            MenuEntries.Add(cur);
            // area six - city of tomorrow
            cur = new MenuEntry("City of Tomorrow", 6);
            cur.Locked = IsVideoLocked(Area.AreaSix);
            cur.IconNormal = this.thumbCOT;
            cur.IconLocked = this.thumbLocked;
            cur.Selected += new EventHandler<PlayerIndexEventArgs>(menuEntry_Selected);
            MenuEntries.Add(cur);

            // Runs after all entries are added, so the base menu sees the full list.
            base.Initialize();
        }
        #endregion

        #region Handle Input

        /// <summary>
        /// Returns false (unlocked) as soon as either campaign has the area's flag stored as true;
        /// otherwise it returns true. For AreaOne the flag is "dofVideoPlayed", the same name
        /// DOFBillboard stores after its video.
        /// </summary>
        private bool IsVideoLocked(Area area)
        {
            if (DataManagement.CurrentGameData.StoryDataDict != null)
            {
                string stateName = String.Empty;
                switch (area)
                {
                    case Area.AreaOne:
                        stateName = "dofVideoPlayed";
                        break;
                    case Area.AreaTwo:
                        stateName = "teleporterVideoPlayed";
                        break;
                    case Area.AreaThree:
                        stateName = "sidewalkVideoPlayed";
                        break;
                    case Area.AreaFour:
                        stateName = "holoVideoPlayed";
                        break;
                    case Area.AreaFive:
                        stateName = "hydratorVideoPlayed";
                        break;
                    case Area.AreaSix:
                        stateName = "cotVideoPlayed";
                        break;
                    default:
                        break;
                }
                // sp check
                if (spData.Billboards.MapDict != null && spData.Billboards.MapDict.ContainsKey(area))
                {
                    // HasEntry is checked before reading, so a missing flag counts as locked
                    // rather than being read.
                    if (spData.Billboards.MapDict[area].States.HasEntry(stateName))
                    {
                        if (spData.Billboards.MapDict[area].States.GetValueAsBool(stateName))
                        {
                            return false;
                        }
                    }
                }
                // mp check
                if (mpData.Billboards.MapDict != null && mpData.Billboards.MapDict.ContainsKey(area))
                {
                    if (mpData.Billboards.MapDict[area].States.HasEntry(stateName))
                    {
                        if (mpData.Billboards.MapDict[area].States.GetValueAsBool(stateName))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Passes input to the playing video, or to the menu when no video is playing.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // A paused video still counts as playing here, so the menu gets no input until the
            // video reaches Stopped.
            if (vidManager != null && vidManager.currentState != Microsoft.Xna.Framework.Media.MediaState.Stopped)
            {
                vidManager.HandlePlayerInput(input,null);
                return;
            }
            else
            {
                base.HandleInput(input);
            }
        }

        #endregion

        #region Update and Draw
        /// <summary>
        /// Updates the video, and updates the menu only while no video is playing.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            bool isVideoOn = false;

            if (vidManager != null)
            {
                // The state is read before vidManager.Update, so on the update where the video
                // stops the menu is still skipped and resumes on the next one.
                isVideoOn = (vidManager.currentState != Microsoft.Xna.Framework.Media.MediaState.Stopped);
                vidManager.Update(gameTime);
            }
            if (!isVideoOn)
            {
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            }
        }

        /// <summary>
        /// Draws the playing video, or the menu when no video is playing.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            bool isVideoOn = false;

            // When paused, nothing is drawn, but isVideoOn stays true, so the menu stays hidden as
            // well.
            if (vidManager != null && vidManager.currentState != Microsoft.Xna.Framework.Media.MediaState.Stopped)
            {
                isVideoOn = true;
                if (vidManager.currentState != Microsoft.Xna.Framework.Media.MediaState.Paused)
                {
                    // required to draw video.
                    ScreenManager.SpriteBatch.Begin();
                    vidManager.Draw(ScreenManager.SpriteBatch, gameTime);
                    ScreenManager.SpriteBatch.End();
                }
            }
            if (!isVideoOn)
            {
                // Runs once per video, on the first menu frame after playback, because the flag is
                // cleared straight away.
                if (this.videoWasDrawnLastFrame)
                {
                    this.videoWasDrawnLastFrame = false;
                    if (!GameAudio.IsBGMPlaying(BGMtracks.BGMstage_dexterity2))
                    {
                        GameAudio.PlayBGM(BGMtracks.BGMstage_dexterity2);
                    }
                }
                base.Draw(gameTime);
            }
            else
            {
                this.videoWasDrawnLastFrame = true;
            }

        }

        #endregion
        #region Public Event Handlers

        /// <summary>
        /// Numbers 0 to 6 start a video. Any other integer leaves goVid false, so nothing happens;
        /// a value that does not parse as an integer throws.
        /// </summary>
        void menuEntry_Selected(object sender, PlayerIndexEventArgs e)
        {
            int cur = -1;
            if (Int32.TryParse(e.Data.ToString(), out cur))
            {
                bool goVid = false;
                string genVid = String.Empty;
                switch (cur)
                {
                    case 0:
                        goVid = true;
                        genVid = "video/game_intro";
                        break;
                    case 1:
                        goVid = true;
                        genVid = "video/Infection_Dog";
                        break;
                    case 2:
                        goVid = true;
                        genVid = "video/Infection_teleporter";
                        break;
                    case 3:
                        goVid = true;
                        genVid = "video/Infection_sidewalk";
                        break;
                    case 4:
                        goVid = true;
                        genVid = "video/Infection_holo-suit";
                        break;
                    case 5:
                        goVid = true;
                        genVid = "video/Infection_hydrator";
                        break;
                    case 6:
                        goVid = true;
                        genVid = "video/ENDING FINAL";
                        break;
                }
                if (goVid)
                {
                    // All music and sound effects are stopped before the video manager is created
                    // and started.
                    GameAudio.StopWorldMapBGM();
                    GameAudio.StopCurrentBGM();
                    GameAudio.StopAllSFX();
                    vidManager = new VideoManager(ScreenManager.Game.Content, genVid);
                    vidManager.enablePlayerSkip = true;
                    vidManager.Start();
                    return;
                }
            }
            else
            {
                throw new Exception("An invalid tag was specified for this video menu entry.  Provide each entry with a unique int value to identify the video to launch.");
            }

        }

        /// <summary>
        /// Treats the selection as a cancel by forwarding it to OnCancel.
        /// </summary>
        void menuEntryBack_Selected(object sender, PlayerIndexEventArgs e)
        {
            OnCancel(sender, e);
        }

        #endregion
    }
}
