/*
 * Runs the world-map screen as a singleton state machine. Players first slide along a strip of six
 * billboards over parallax scenery; once one is activated, they work on that billboard's node map,
 * where avatars move and levels launch. HandlePlayerInput, Update and Draw each switch on
 * currentManagerState. Billboard events, the video managers and the pause and message popups move
 * that state between sliding, scan-line or video transitions, tutorial and story playback, and
 * waiting on a launched game. After a game, the WaitingOnGame pass refreshes node textures,
 * recalculates and saves campaign data, checks achievements and uploads Steam scores. LoadContent
 * builds the billboards and textures that everything else indexes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using CircuitGame.GameScreens;
using static CircuitGame.HelperRoutines.CommonScreenLoads;
using CircuitGame.CGInterfaces;
using CircuitGame.OtherScreens;
using Microsoft.Xna.Framework.Content;
using CircuitGame.HelperRoutines;
using Microsoft.Xna.Framework.Input;
using System.Threading;
using static CircuitGame.HelperRoutines.CommonFileRoutines;
using CircuitGame.GameStateData;
using Microsoft.Xna.Framework.Media;
using static CircuitGame.HelperRoutines.CommonNetworkRoutines;

namespace CircuitGame.GameScreens.BillboardScreens
{
	/// <summary>
	/// Screen that owns the billboard strip and routes each player's input either to the current
	/// billboard or to its open map. The constructor is private, so instances come only from
	/// GetInstance.
	/// </summary>
	public class BillboardManager : GameScreen
	{
		/// <summary>
		/// Shared singleton. GetInstance replaces it only when it is null or when reinstantiation
		/// is requested.
		/// </summary>
		public static BillboardManager Instance = null;
		/// <summary>
		/// Static flag that makes LoadContent's one-time setup (billboards, textures, event wiring)
		/// run once per new instance. GetInstance sets it on creation and LoadContent clears it.
		/// </summary>
		private static bool IsNewInstance = true;
		/// <summary>
		/// Static, so the mini leaderboard outlives a reinstantiated manager. LoadContent rebuilds
		/// it only when it is missing or the save slot has changed.
		/// </summary>
		public static MiniLeaderboardComponent miniLeaderboardComponent = null;
		/// <summary>
		/// Copy of ScreenManager taken in LoadContent, because each billboard constructor receives
		/// it by ref.
		/// </summary>
		private ScreenManager screenManager;

		// Store app id (placeholder)
		private const uint STEAM_APP_ID = 0u;

		/// <summary>
		/// Private so callers must go through GetInstance and share Instance.
		/// </summary>
		private BillboardManager()
		{
		}

		/// <summary>
		/// Shortest overload: no reset, no reinstantiation, and the world-map music plays.
		/// </summary>
		public static BillboardManager GetInstance()
		{
			return GetInstance(false, false);
		}

		public static BillboardManager GetInstance(bool ResetToManagingBillboards)
		{
			return GetInstance(ResetToManagingBillboards, false);
		}

		public static BillboardManager GetInstance(bool ResetToManagingBillboards, bool ReInstatiate)
		{
			return GetInstance(ResetToManagingBillboards, ReInstatiate, true);
		}

		/// <summary>
		/// Every overload ends here, so each call stops the current music first and then restarts
		/// the world-map track unless PlayWorldBGM is false. A new instance starts in
		/// ManagingBillboards because that is the enum's first value and therefore the field
		/// default. The reset branch only applies to an instance that already existed.
		/// </summary>
		public static BillboardManager GetInstance(bool ResetToManagingBillboards, bool ReInstatiate, bool PlayWorldBGM)
		{
			GameAudio.StopCurrentBGM();

			if (PlayWorldBGM)
			{
				GameAudio.PlayWorldMapBGM();
			}

			if (Instance == null || ReInstatiate)
			{
				Instance = new BillboardManager();
				IsNewInstance = true;
			}
			else if (ResetToManagingBillboards)
			{
				// Closes any open billboard map before the state goes back to the strip, so the
				// map is not left active underneath.
				if (Instance.ActiveBillboard != null)
				{
					Instance.ActiveBillboard.Deactivate();
				}

				Instance.currentManagerState = ManagerStateEnum.ManagingBillboards;
			}

			return Instance;
		}

		/// <summary>
		/// Every value selects a different branch in HandlePlayerInput, Update and Draw. States
		/// with no branch in one of them simply do nothing there; for example,
		/// ShowingMessageBoxOverMap draws the map but takes no input.
		/// </summary>
		public enum ManagerStateEnum
		{
			ManagingBillboards,
			ManagingBillboardMap,
			WaitingOnGame,
			/// <summary>
			/// Held for exactly one Update, which then switches to WaitingOnGame. This delays the
			/// post-game block by one pass.
			/// </summary>
			WaitingOnGameIgnoreOnce,
			PlayingTutorial,
			PlayingVideo,
			PlayingStorySequence,
			ShowingMessageBoxOverMap,
			TransitionFromBillboardToSchematicVideo,
			TransitionFromBillboardToSchematicVertScanLine,
			TransitionFromBillboardToSchematicHorizScanLine,
			TransitionToMapFromVideo
		}

		/// <summary>
		/// X offset of the "select" prompt drawn on the billboard strip.
		/// </summary>
		private const int ABUTTON_XOFFSET_BILLBOARD = 100;
		/// <summary>
		/// Parallax factors applied to layout layers 0 to 3. Each Update's screen movement is
		/// multiplied by them, so the sky moves an eighth as far as the foreground.
		/// </summary>
		private const float LAYER1_MOVEFACTOR = 0.125f;
		private const float LAYER2_MOVEFACTOR = 0.25f;
		private const float LAYER3_MOVEFACTOR = 0.5f;
		private const float LAYER4_MOVEFACTOR = 1f;
		/// <summary>
		/// Serves both as the time of the second key on each slide curve and as the ratio at which
		/// Update ends a slide.
		/// </summary>
		private const float TRANSITION_B2B_TIME = 0.75f;
		/// <summary>
		/// Pixels moved per Update, not per second, so scan-line transitions run faster at higher
		/// frame rates.
		/// </summary>
		private const float TRANSITION_B2S_HORIZSCANLINE_SPEED = 50f;
		private const float TRANSITION_B2S_VERTSCANLINE_SPEED = 33f;
		/// <summary>
		/// Draw position handed to the mini leaderboard when it is created.
		/// </summary>
		private readonly Vector2 miniLBPosition = new Vector2(827f, -26f);

		/// <summary>
		/// Full-screen schematic backdrop. Draw puts it behind the mini leaderboard, and the second
		/// layer over it.
		/// </summary>
		private Texture2D billboardMapBackgroundLayer1;
		private Texture2D billboardMapBackgroundLayer2;

		// Tracks current state of manager.  Controls which areas get drawn and updated
		private ManagerStateEnum _currentManagerState;
		/// <summary>
		/// Besides storing the state, the setter hides the refreshing icon for every state except
		/// ManagingBillboardMap. Leaving the map by any route therefore clears the icon.
		/// </summary>
		private ManagerStateEnum currentManagerState
		{
			get { return _currentManagerState; }
			set
			{
				_currentManagerState = value;

				if (value != ManagerStateEnum.ManagingBillboardMap)
				{
					CommonScreenLoads.HideRefreshingIcon();
				}
			}
		}

		/// <summary>
		/// Filled once in LoadContent in fixed order. currentBillboardIndex indexes into it, and
		/// the strip input keeps that index between 0 and Count - 1.
		/// </summary>
		private List<Billboard> BillboardList = new List<Billboard>();
		/// <summary>
		/// Billboard whose map is open. It is set by ActivateCurrentBillboard and set to null
		/// whenever the map is closed through Deactivate.
		/// </summary>
		private Billboard ActiveBillboard;

		GlobalSettings globalSettings = GlobalSettings.GetInstance();
		AreaMapData areaMapData = AreaMapData.GetInstance();

		/// <summary>
		/// Together with moveTime, this sets how fast Update advances a slide. See the worked
		/// numbers there.
		/// </summary>
		private float transitionSpeed = 250;
		private float moveTime = 0.2f;

		/// <summary>
		/// Total offset the strip has scrolled. Slides and the LoadContent restore both add to it,
		/// and per-Update layer deltas are measured against it.
		/// </summary>
		private Vector2 screenPosition = Vector2.Zero;
		/// <summary>
		/// Screen position when the current slide began. Curve values are added to this fixed start
		/// rather than to the moving position.
		/// </summary>
		private Vector2 moveStartScreenPosition = Vector2.Zero;

		private Vector2 moveStartLayer1Position = Vector2.Zero;
		private Vector2 moveStartLayer2Position1 = Vector2.Zero;
		private Vector2 moveStartLayer2Position2 = Vector2.Zero;
		private Vector2 moveStartLayer2Position3 = Vector2.Zero;
		private Vector2 moveStartLayer3Position1 = Vector2.Zero;
		private Vector2 moveStartLayer3Position2 = Vector2.Zero;
		private Vector2 moveStartLayer3Position3 = Vector2.Zero;

		private Vector2 moveDestination = Vector2.Zero;

		/// <summary>
		/// True while a slide animates. Strip input is ignored and the "select" prompt is hidden
		/// until Update clears it.
		/// </summary>
		private bool areBillboardsSliding = false;
		private int currentBillboardIndex = 0;
		/// <summary>
		/// Set from the back-buffer size times globalScale. It is the distance step between
		/// billboards and also the divisor that scales slide speed.
		/// </summary>
		private float billboardSpacingX = 0f;
		private float billboardSpacingY = 0f;

		/// <summary>
		/// Set while a pause menu opened from the strip is showing. It hides the "select" prompt,
		/// and PauseScreen_PopupScreenRemoved clears it.
		/// </summary>
		private bool isShowingPauseMenu = false;

		/// <summary>
		/// Level recorded when a tutorial is requested. It is loaded once the tutorial video stops.
		/// </summary>
		private int levelToLoadAfterTutorial = -1;
		/// <summary>
		/// One entry per player slot: whether that slot's gamepad was connected when the pause menu
		/// opened. PostPauseMenu compares this against the state after the menu closes.
		/// </summary>
		private bool[] prePauseMenuControllerState = new bool[4];

		private PressA pressAToSelect;
		private MedalScoreComponent medalScoreComponent = new MedalScoreComponent();
		private PressA pressAOnBillboard;
		private PressA pressBOnBillboard;

		/// <summary>
		/// Scaled elapsed time of the current slide. Reset to 0 when the slide finishes.
		/// </summary>
		private float moveTimeCounter;
		private float moveDistanceTotal;

		// Both of these describe the movement of the background layers.
		private Vector2 landscapeLayer1Position = Vector2.Zero;
		private Vector2 landscapeLayer2Position1 = Vector2.Zero;
		private Vector2 landscapeLayer2Position2 = Vector2.Zero;
		private Vector2 landscapeLayer2Position3 = Vector2.Zero;
		private Vector2 landscapeLayer3Position1 = Vector2.Zero;
		private Vector2 landscapeLayer3Position2 = Vector2.Zero;
		private Vector2 landscapeLayer3Position3 = Vector2.Zero;

		private Vector2 moveDirectionVector = Vector2.Zero;

		/// <summary>
		/// Rebuilt for every slide with two keys: 0 at time 0, and the full offset between the two
		/// billboards at TRANSITION_B2B_TIME.
		/// </summary>
		private Curve transitionCurveX = new Curve();
		private Curve transitionCurveY = new Curve();

		/// <summary>
		/// Plays transition and requested videos. The video-related states read it without null
		/// checks in Update and Draw, so it must be assigned before entering them.
		/// </summary>
		private VideoManager vidManager;
		/// <summary>
		/// Exists only while a tutorial plays; Update sets it back to null when the tutorial stops.
		/// </summary>
		private TutorialVideoManager tutVidManager;
		private StenciledVideoManager stencilVidManager;

		private PauseMenuScreen PauseMenuScreen;
		/// <summary>
		/// Set when the pause menu's last (quit) entry is chosen, so PostPauseMenu skips the
		/// controller-disconnect check.
		/// </summary>
		private bool pauseQuitItemSelected = false;

		// Layout layers for the layer system
		private static LayoutLayer layoutLayer;

		// Levels 2 - global scaling up from virutal 1280x720 display

		public static float globalScale = 1;

		/// <summary>
		/// Line textures and the black overlay used by the two-phase scan-line transition from the
		/// strip to a map.
		/// </summary>
		private Texture2D scanLineHorizTexture;
		private Texture2D scanLineVertTexture;
		private Texture2D scanLineBackgroundTexture;
		/// <summary>
		/// Position of the moving scan line. The black overlay is drawn at the same position with
		/// scanLineBackgroundOrigin, so it trails the line and covers the ground already swept.
		/// </summary>
		private Vector2 scanLinePosition = Vector2.Zero;
		private Vector2 scanLineBackgroundPosition = Vector2.Zero;
		private Vector2 scanLineBackgroundOrigin = Vector2.Zero;
		/// <summary>
		/// Drawn over debugScreenRect whenever globalScale is not 1.
		/// </summary>
		private Texture2D debugScreenOverlay;
		private Rectangle debugScreenRect = Rectangle.Empty;

		/// <summary>
		/// Copied from the video request. While a video plays, the billboard map is drawn beneath
		/// it only when this is set.
		/// </summary>
		private bool drawBillboardMapBehindVideo = false;

		// Tracks if the user has moved across the map/nodes - semi-hack (not saveable) to get around issue that you have to move over the map twice before the leaderboards update without it
		private bool MoveDetected = false;

		/// <summary>
		/// One message box reused for every post-game message; only its text changes.
		/// </summary>
		MessageBoxScreen messageBox;

		/// <summary>
		/// Builds the texture paths this screen uses. Every texture the class fetches from
		/// BackgroundAssetLoader by name appears in this list.
		/// </summary>
		public static List<string> GetAssetPathList()
		{
			List<string> filePathsList = new List<string> {
				"Map/Billboards/hk_bldg_lyr_sky",
				"Map/Billboards/hk_bldg_lyr_bg_1",
				"Map/Billboards/hk_bldg_lyr_bg_2",
				"Map/Billboards/hk_bldg_lyr_mg_1",
				"Map/Billboards/hk_bldg_lyr_mg_2",
				"Map/Billboards/hk_bldg_lyr_fg_1",
				"Map/Billboards/hk_bldg_lyr_fg_2",
				"Map/Billboards/DebugScreenOverlay",
				"Map/Billboards/Scanline Horizontal",
				"Map/Billboards/Scanline Vertical",
				"Map/Billboards/BlackFullScreenOverlay",
				"Map/Schematics/bg",
				"Map/Schematics/bg_elements"
			};

			return filePathsList;
		}

		/// <summary>
		/// Builds the parallax scenery only for the "LAYERS" key; any other key does nothing.
		/// </summary>
		private static void AssetLoadedCallBack(string key, List<string> assetnameList)
		{
			switch (key)
			{
				case "LAYERS":
					// Assigning a fresh LayoutLayer throws away the previous one, so running this
					// again does not duplicate tiles.
					layoutLayer = new LayoutLayer(ScreenManager.GetInstance().Content, ref globalScale);

					// Layer 0 (sky) has two tiles 2000 units apart. Each later layer adds one tile
					// at the same spacing, up to five foreground tiles on layer 3. Add multiplies
					// each position by globalScale.
					layoutLayer.Add(0, new LayoutAsset(0, "Map/Billboards/hk_bldg_lyr_sky", "absolute", new Vector2(0, -280), "factor", 1));
					layoutLayer.Add(0, new LayoutAsset(1, "Map/Billboards/hk_bldg_lyr_sky", "absolute", new Vector2(2000, -280), "factor", 1));

					layoutLayer.Add(1, new LayoutAsset(0, "Map/Billboards/hk_bldg_lyr_bg_1", "absolute", new Vector2(0, -280), "factor", 1));
					layoutLayer.Add(1, new LayoutAsset(1, "Map/Billboards/hk_bldg_lyr_bg_2", "absolute", new Vector2(2000, -280), "factor", 1));
					layoutLayer.Add(1, new LayoutAsset(2, "Map/Billboards/hk_bldg_lyr_bg_1", "absolute", new Vector2(4000, -280), "factor", 1));

					layoutLayer.Add(2, new LayoutAsset(0, "Map/Billboards/hk_bldg_lyr_mg_1", "absolute", new Vector2(0, -1280), "factor", 1));
					layoutLayer.Add(2, new LayoutAsset(1, "Map/Billboards/hk_bldg_lyr_mg_2", "absolute", new Vector2(2000, -1280), "factor", 1));
					layoutLayer.Add(2, new LayoutAsset(2, "Map/Billboards/hk_bldg_lyr_mg_1", "absolute", new Vector2(4000, -1280), "factor", 1));
					layoutLayer.Add(2, new LayoutAsset(3, "Map/Billboards/hk_bldg_lyr_mg_2", "absolute", new Vector2(6000, -1280), "factor", 1));

					layoutLayer.Add(3, new LayoutAsset(0, "Map/Billboards/hk_bldg_lyr_fg_1", "absolute", new Vector2(0, -1280), "factor", 1));
					layoutLayer.Add(3, new LayoutAsset(1, "Map/Billboards/hk_bldg_lyr_fg_2", "absolute", new Vector2(2000, -1280), "factor", 1));
					// From index 2 on, the foreground tiles sit at Y -2000 instead of -1280, so
					// they start higher.
					layoutLayer.Add(3, new LayoutAsset(2, "Map/Billboards/hk_bldg_lyr_fg_1", "absolute", new Vector2(4000, -2000), "factor", 1));
					layoutLayer.Add(3, new LayoutAsset(3, "Map/Billboards/hk_bldg_lyr_fg_2", "absolute", new Vector2(6000, -2000), "factor", 1));
					layoutLayer.Add(3, new LayoutAsset(4, "Map/Billboards/hk_bldg_lyr_fg_1", "absolute", new Vector2(8000, -2000), "factor", 1));

					break;
			}
		}

		/// <summary>
		/// One texture cache plus layer-index to tile-index dictionaries, kept in a static field.
		/// It is a struct, so Add and Refresh must be called on that field itself; a copy would
		/// still share the dictionaries but not the scalar fields.
		/// </summary>
		private struct LayoutLayer
		{
			public Dictionary<int, Dictionary<int, LayoutAsset>> LayoutAssetDict;
			public Dictionary<string, Texture2D> TextureAssetDict;
			private ContentManager localContentManager;
			/// <summary>
			/// Copy of the scale taken when the struct was constructed; the ref parameter does not
			/// keep it linked to the source.
			/// </summary>
			private float GlobalScale;

			public LayoutLayer(ContentManager localContentManager, ref float GlobalScale)
			{
				this.localContentManager = localContentManager;
				LayoutAssetDict = new Dictionary<int, Dictionary<int, LayoutAsset>>();
				TextureAssetDict = new Dictionary<string, Texture2D>();
				this.GlobalScale = GlobalScale;
			}

			/// <summary>
			/// Registers one tile: it caches the texture by name, creates the layer dictionary on
			/// first use, then stores the tile with its scaled starting position.
			/// </summary>
			public void Add(int LayerIndex, LayoutAsset layoutAsset)
			{
				// Run through textures library to load the texture in after processing so we don't get repeats
				Texture2D Texture = BackgroundAssetLoader.GetTexture(layoutAsset.name);
				// Only the first texture stored under a name is kept, so repeated tiles share one
				// Texture2D.
				if (!TextureAssetDict.ContainsKey(layoutAsset.name))
				{
					TextureAssetDict.Add(layoutAsset.name, Texture);
				}

				// Load up the layout layer for adding
				if (!LayoutAssetDict.ContainsKey(LayerIndex))
				{
					LayoutAssetDict.Add(LayerIndex, new Dictionary<int, LayoutAsset>());
				}

				// Manage the layout layer for updating
				Dictionary<int, LayoutAsset> layoutAssetDictionary = LayoutAssetDict[LayerIndex];

				// Only add one instance of a given layout asset by index #
				if (!layoutAssetDictionary.ContainsKey(layoutAsset.index))
				{
					layoutAssetDictionary.Add(layoutAsset.index, layoutAsset);
				}

				// Spacing is universal so we need to take into account the 'largest' width/height and apply it accordingly
				if (layoutAssetDictionary.Count > 0)
				{
					// Example: globalScale 1.5 turns (2000, -280) into (3000, -420).
					Vector2 adjustedPosition = ((layoutAsset.position * globalScale));

					// Check for relativity if more than one is on the layout
					if (layoutAssetDictionary.Count > 1)
					{
						// We need to take into account the position type if it's relative we need to compute it as such, otherwise we use the position
						// specified
						string positionType = layoutAsset.positionType.ToLower();
						switch (positionType)
						{
							case "relative":
								Vector2 textureSize = new Vector2((Texture.Width * globalScale), Texture.Height * globalScale);

								// Relative tiles follow the previous entry in the layer. Example
								// at scale 1: if the previous tile is at X 2000 and this texture
								// is 2000 wide, an offset of 0 yields X 4000. Every Add call in
								// AssetLoadedCallBack passes "absolute", so this branch is not
								// reached there.
								adjustedPosition.X += layoutAssetDictionary.ElementAt((layoutAssetDictionary.Count - 2)).Value.currentPosition.X + (int)textureSize.X;
								break;
						}
					}

					// Both fields are set to the scaled value, so scrolling starts from the same
					// point where the tile was placed.
					layoutAsset.position = adjustedPosition;
					layoutAsset.currentPosition = layoutAsset.position;

					// Add
					layoutAssetDictionary[layoutAsset.index] = layoutAsset;

					LayoutAssetDict[LayerIndex] = layoutAssetDictionary;
				}
			}
			/// <summary>
			/// Adds moveFactor to every tile's current position in one layer. Movement is
			/// cumulative, so callers pass the change since the last call, not an absolute offset.
			/// An unknown layer index is ignored.
			/// </summary>
			public void Refresh(int LayerIndex, Vector2 moveFactor)
			{
				if (LayoutAssetDict != null && LayoutAssetDict.ContainsKey(LayerIndex))
				{
					// Go to refresh
					Dictionary<int, LayoutAsset> layoutAssetDictionary = LayoutAssetDict[LayerIndex];

					// Slide textures horizontally/vertically (make sure to set the vector correctly upon creation)
					int Count = layoutAssetDictionary.Count;
					for (int i = 0; i < Count; i++)
					{
						KeyValuePair<int, LayoutAsset> layoutAssetKVP = layoutAssetDictionary.ElementAt(i);
						LayoutAsset layoutAsset = layoutAssetKVP.Value;

						// LayoutAsset is a struct, so this changes a local copy. The next line
						// writes it back into the dictionary; without that, the move would be
						// lost.
						layoutAsset.currentPosition += moveFactor;

						layoutAssetDictionary[layoutAssetDictionary.ElementAt(i).Key] = layoutAsset;
					}

					LayoutAssetDict[LayerIndex] = layoutAssetDictionary;
				}
			}
		}

		/// <summary>
		/// Value type describing one tile. Any copy taken from a dictionary must be stored back for
		/// changes to take effect.
		/// </summary>
		private struct LayoutAsset
		{
			// Required
			public int index;
			public string name;

			// Optional
			public string positionType;
			public Vector2 position;
			public Vector2 currentPosition;
			public string scaleType;
			public float scale;

			/// <summary>
			/// Reads every field from XML attributes; index and scale go through Convert. All six
			/// attributes must be present, because .Value on a missing (null) attribute throws.
			/// </summary>
			public LayoutAsset(XAttribute indexAtt, XAttribute nameAtt, XAttribute positionTypeAtt, Vector2 position, XAttribute scaleTypeAtt, XAttribute scaleAtt) :
				this(Convert.ToInt32(indexAtt.Value), nameAtt.Value, positionTypeAtt.Value, position, scaleTypeAtt.Value, Convert.ToSingle(scaleAtt.Value)) { }

			public LayoutAsset(int index, string name, string positionType, Vector2 position, string scaleType, float scale)
			{
				this.index = index;
				this.name = name;
				this.positionType = positionType;
				this.position = position;
				this.currentPosition = position;
				this.scaleType = scaleType;
				this.scale = scale;
			}
		}

		/// <summary>
		/// Recomputes spacing and the debug rectangle from the current back buffer and puts each
		/// billboard back at its starting screen position.
		/// </summary>
		private void SetBillboardPositions()
		{
			float nextBillboardX = screenPosition.X;
			float nextBillboardY = 0;

			// Billboards multiplied by the static constant, FullScreenAdjustmentFactor, should provide
			// the actual screen width and height of the billboard area.  This is used to define the
			// distance between billboard areas.
			billboardSpacingX = ((Microsoft.Xna.Framework.GameComponent)this.ScreenManager).Game.GraphicsDevice.PresentationParameters.BackBufferWidth * globalScale;
			billboardSpacingY = ((Microsoft.Xna.Framework.GameComponent)this.ScreenManager).Game.GraphicsDevice.PresentationParameters.BackBufferHeight * globalScale;

			debugScreenRect = new Rectangle(0, 0, (int)billboardSpacingX, (int)billboardSpacingY);

			int BillboardCount = BillboardList.Count;

			for (int i = 0; i < BillboardCount; i++)
			{
				// Deactivate/Re-position billboards that have been activated already and are out of view
				BillboardList[i].CurrentBillboadScreenPosition = BillboardList[i].StartingBillboadScreenPosition;

				// Set up next screen
				nextBillboardX += billboardSpacingX * 2;

				// Mirrors the vertical pattern used in LoadContent, where the third step climbs by
				// two heights instead of one.
				if (i == 2)
				{
					nextBillboardY += billboardSpacingY * 2;
				}
				else
				{
					nextBillboardY -= billboardSpacingY;
				}
			}
		}

		private void LoadLayers()
		{
		}

		/// <summary>
		/// The first call on a new instance builds everything. Every call restores the strip to the
		/// last activated area and resets the mini leaderboard.
		/// </summary>
		public override void LoadContent()
		{
			if (IsNewInstance)
			{
				// Variable was not being loaded when the LoadContent was not in the overriden
				// edition below - brought down here.
				screenManager = this.ScreenManager;

				// In the multiplayer campaign, this prompt's input detection is locked. It reads
				// player one's key type.
				pressAToSelect = new PressA(ScreenManager.textFont, ScreenManager.AButton, ScreenManager.KEY_AButton, GlobalSettings.standardPressAFontColor, "select", ABUTTON_XOFFSET_BILLBOARD) { usePlayer1InputKeyType = true, lockInputDetection = GlobalSettings.currentCampaignType == CampaignTypeEnum.MultiPlayerCampaign };
				pressAOnBillboard = new PressA(ScreenManager.nuMilitia16Font, ScreenManager.AButton, ScreenManager.KEY_AButton, GlobalSettings.standardPressAFontColor, "infect", 750, 641, false);
				pressBOnBillboard = new PressA(ScreenManager.nuMilitia16Font, ScreenManager.BButton, ScreenManager.KEY_BButton, GlobalSettings.standardPressAFontColor, "back", 988, 641, false);

				#region HelperRoutines.CommonFileRoutines.BackgroundAssetLoader - assets

				debugScreenOverlay = BackgroundAssetLoader.GetTexture("Map/Billboards/DebugScreenOverlay");
				scanLineHorizTexture = BackgroundAssetLoader.GetTexture("Map/Billboards/Scanline Horizontal");
				scanLineVertTexture = BackgroundAssetLoader.GetTexture("Map/Billboards/Scanline Vertical");
				scanLineBackgroundTexture = BackgroundAssetLoader.GetTexture("Map/Billboards/BlackFullScreenOverlay");

				// Being all black to start deault to 0, Billboard size
				scanLineBackgroundOrigin.X = 0;
				scanLineBackgroundOrigin.Y = scanLineBackgroundTexture.Height;

				#endregion

				#region Set up Billboards

				// Horiz
				float nextBillboardX = screenPosition.X;
				// Vert
				float nextBillboardY = 0;

				// Billboards multiplied by the static constant, FullScreenAdjustmentFactor, should provide
				// the actual screen width and height of the billboard area.  This is used to define the
				// distance between billboard areas.
				billboardSpacingX = ((Microsoft.Xna.Framework.GameComponent)this.ScreenManager).Game.GraphicsDevice.PresentationParameters.BackBufferWidth * globalScale;
				billboardSpacingY = ((Microsoft.Xna.Framework.GameComponent)this.ScreenManager).Game.GraphicsDevice.PresentationParameters.BackBufferHeight * globalScale;

				debugScreenRect = new Rectangle(0, 0, (int)billboardSpacingX, (int)billboardSpacingY);

				#region Manual assignments
				// With a 1280x720 back buffer at scale 1, the six billboards land at (0,0),
				// (2560,-720), (5120,-2160), (7680,-720), (10240,-1440) and (12800,-2160). X steps
				// two screen widths each time, while Y follows the fixed pattern below.
				BillboardList.Add(new DOFBillboard(nextBillboardX, nextBillboardY, ref screenManager));

				// Horiz
				nextBillboardX += billboardSpacingX * 2;
				// Vert
				nextBillboardY -= billboardSpacingY;

				BillboardList.Add(new TeleporterBillboard(nextBillboardX, nextBillboardY, Area.AreaTwo, ref screenManager));

				// Horiz
				nextBillboardX += billboardSpacingX * 2;
				// Vert
				nextBillboardY -= billboardSpacingY * 2;

				BillboardList.Add(new SidewalkBillboard(nextBillboardX, nextBillboardY, Area.AreaThree, ref screenManager));

				// Horiz
				nextBillboardX += billboardSpacingX * 2;
				// Vert
				nextBillboardY += billboardSpacingY * 2;

				BillboardList.Add(new HoloSuitBillboard(nextBillboardX, nextBillboardY, Area.AreaFour, ref screenManager));

				// Horiz
				nextBillboardX += billboardSpacingX * 2;
				// Vert
				nextBillboardY -= billboardSpacingY;

				BillboardList.Add(new HydratorBillboard(nextBillboardX, nextBillboardY, Area.AreaFive, ref screenManager));

				// Horiz
				nextBillboardX += billboardSpacingX * 2;
				// Vert
				nextBillboardY -= billboardSpacingY;

				BillboardList.Add(new COTBillboard(nextBillboardX, nextBillboardY, Area.AreaSix, ref screenManager));
				#endregion

				// Each billboard loads its content, and its seven events are wired to this
				// manager's handlers. This runs only on a new instance, so reused instances are
				// not subscribed twice.
				foreach (Billboard billboardInstance in BillboardList)
				{
					billboardInstance.LoadContent();
					billboardInstance.GameLaunchedEvent += new EventHandler<LevelLoadEventHandler>(billboard_GameLaunchedEvent);
					billboardInstance.TutorialVideoRequestedEvent += new EventHandler<TutorialVideoRequestedEventHandler>(billboard_TutorialVideoRequestedEvent);
					billboardInstance.StenciledVideoRequestedEvent += new EventHandler<StencilVideoRequestedEventHandler>(billboard_StenciledVideoRequestedEvent);
					billboardInstance.VideoRequestedEvent += new EventHandler<VideoRequestedEventHandler>(billboard_VideoRequestedEvent);
					billboardInstance.MapExitedOnCompleteEvent += new EventHandler(billboard_MapExitedOnCompleted);

					billboardInstance.AreaUnlockRequested += new EventHandler<Billboard.AreaEventHandler>(billboard_AreaUnlockRequested);

					billboardInstance.StoryRequestedEvent += new EventHandler<StoryRequestedEventHandler>(billboard_StoryRequestedEvent);
				}

				#endregion

				#region HelperRoutines.CommonFileRoutines.BackgroundAssetLoader - billboard map assets

				billboardMapBackgroundLayer1 = BackgroundAssetLoader.GetTexture("Map/Schematics/bg");
				billboardMapBackgroundLayer2 = BackgroundAssetLoader.GetTexture("Map/Schematics/bg_elements");

				// Builds the parallax layers right away through the same callback used for the
				// "LAYERS" key.
				AssetLoadedCallBack("LAYERS", null);

				Tom.LGC(ScreenManager.Game.Content, ScreenManager.Game.GraphicsDevice);
				MapCreature.LoadGraphicsContent(ScreenManager.Game.Content);

				medalScoreComponent.LoadContent(screenManager.Game.Content);

				areaMapData.UpdateMapData();
				#endregion

				// Rebuilt when there is none yet, or when a previous save slot is recorded (above
				// -1) and differs from the current one. Example: slot 0 followed by slot 1
				// triggers a rebuild; a previous value of -1 keeps the existing one.
				if (miniLeaderboardComponent == null || ((GlobalSettings.saveSlotNumberPrevious > -1) && (GlobalSettings.saveSlotNumber != GlobalSettings.saveSlotNumberPrevious)))
				{
					miniLeaderboardComponent = new MiniLeaderboardComponent(screenManager, miniLBPosition);
					miniLeaderboardComponent.LoadContent();
					miniLeaderboardComponent.Visible = false;
				}

				IsNewInstance = false;
			}

			// Set the position of the billboards back to the previously activated area
			if (currentManagerState == ManagerStateEnum.ManagingBillboards)
			{
				// The area saved by ActivateCurrentBillboard is read back here, so reopening the
				// world map returns to that billboard.
				object BillboardIndex = null;
				if (DataManagement.CurrentGameData.StoryDataDict[GlobalSettings.currentCampaignType].States.TryGetValue("LastActivatedBillboardArea", out BillboardIndex))
				{
					Area billboardArea = Area.None;
					bool parsed = false;

					try
					{
						// The stored value is converted through its string form. A name that is
						// not an Area member throws; the empty catch then leaves
						// currentBillboardIndex unchanged.
						billboardArea = (Area)Enum.Parse(typeof(Area), BillboardIndex.ToString());
						parsed = true;
					}
					catch (Exception)
					{
					}

					if (parsed)
					{
						int BillboardCount = BillboardList.Count;

						for (int BillboardIndexInst = 0; BillboardIndexInst < BillboardCount; BillboardIndexInst++)
						{
							if (BillboardList[BillboardIndexInst].area == billboardArea)
							{
								currentBillboardIndex = BillboardIndexInst;

								// The first billboard sits at the starting screen position, so
								// only later ones need a shift. Example: AreaThree is at
								// (5120,-2160), so the whole scene shifts by (-5120, 2160) to
								// bring it into view.
								if (currentBillboardIndex > 0)
								{
									SetLayerPositionsUsingRelative(-BillboardList[currentBillboardIndex].CurrentBillboadScreenPosition.X, -BillboardList[currentBillboardIndex].CurrentBillboadScreenPosition.Y);
								}

								break;
							}
						}
					}
				}
			}

			if (miniLeaderboardComponent != null)
			{
				// Called on every load, including reused instances.
				miniLeaderboardComponent.Reset();
			}

			base.LoadContent();
		}

		public override void HandleInput(InputState input)
		{
			if (input == null)
			{
				throw new ArgumentNullException("input");
			}

			// Each active player is handled in list order, with the avatar at the same position in
			// playerAvatars. Player and avatar orders must therefore match.
			List<byte> activePlayers = globalSettings.activePlayers.GetPlayers();

			for (int i = 0; i < activePlayers.Count; i++)
			{
				// this grabs the 1-4 player indexer and the avatar associated with it
				byte activePlayerIndex = activePlayers[i];
				// A false result means this player opened a pause menu or closed the map. The
				// remaining players are skipped this frame so they do not act on the changed
				// state.
				if (!HandlePlayerInput(input, (PlayerIndex)activePlayerIndex, areaMapData.playerAvatars.ElementAt(i).Value, null)) return;
			}
		}

		/// <summary>
		/// Handles one player's input for the current state. It returns false only after showing a
		/// pause menu or closing the map; every other path returns true.
		/// </summary>
		protected virtual bool HandlePlayerInput(InputState input, PlayerIndex playerIndex, MapCreature playerAvatar, Microsoft.Xna.Framework.Net.LocalNetworkGamer gamer)
		{
			PlayerIndex playerIndexTriggered;

			switch (currentManagerState)
			{
				#region ManagingBillboards
				case ManagerStateEnum.ManagingBillboards:
					// Each active player's input runs this part of the manager in turn.  If one disconnects in the
					// middle of a transition - what should happen?.  We can go with what we have - if the source
					// controller (whatever that means) disconnects it's a pause issue and that's it.
					// This means that we will need player index information regarding which player requested the map.

					// try to see if the current billboard is handling it's own input - per-billboard basis
					// if billboard handles it, the manager skips the rest for this player
					if (!areBillboardsSliding)
					{
						#region Slider is quiet - we can do stuff

						// A billboard that overrides manager input gets first chance. If it
						// consumes the input, the strip ignores it.
						if (BillboardList[currentBillboardIndex].OverrideBillboardManagerInput && BillboardList[currentBillboardIndex].HandlePlayerInput(input, playerIndex, playerAvatar, gamer))
						{
							break;
						}
						else if (input.PlayerInputCancel(true, playerIndex, out playerIndexTriggered))
						{
							PlayerIndex playerRequestingInput = playerIndexTriggered;

							PlayerIndex playerIndexPause;

							// We don't care about these results either
							if (input.IsKeyPress(true, Keys.Escape, null, out playerIndexPause))
							{
								ShowPauseMenu(2, true, playerIndexPause);
							}
							else
							{
								playerIndexPause = playerRequestingInput;

								ShowPauseMenu(2, false, playerIndexPause);
							}

							return false;
						}
						else if (input.PlayerInputPause(playerIndex, out playerIndexTriggered))
						{
							PlayerIndex playerRequestingInput = playerIndexTriggered;

							PlayerIndex playerIndexPause;

							// We don't care about these results either
							if (input.IsKeyPress(true, Keys.Escape, null, out playerIndexPause))
							{
								ShowPauseMenu(0, true, playerIndexPause);
							}
							else
							{
								playerIndexPause = playerRequestingInput;

								ShowPauseMenu(0, false, playerIndexPause);
							}

							return false;
						}
						else if (input.PlayerInputRight(true, playerIndex))
						{
							// Moving right stops at the last billboard, and moving left stops at
							// the first, so the index never leaves the list.
							if (currentBillboardIndex < (BillboardList.Count - 1))
							{
								// Example from the first billboard to the second: (0,0) -
								// (2560,-720) = (-2560, 720). Sliding by this brings the next
								// billboard to where the current one was.
								moveDestination = BillboardList[currentBillboardIndex].CurrentBillboadScreenPosition - BillboardList[currentBillboardIndex + 1].CurrentBillboadScreenPosition;
								moveDirectionVector = moveDestination;
								moveDirectionVector.Normalize();

								// Let the position get reset
								moveDestination += screenPosition;

								moveDistanceTotal = Vector2.Distance(BillboardList[currentBillboardIndex].CurrentBillboadScreenPosition, BillboardList[currentBillboardIndex + 1].CurrentBillboadScreenPosition);

								moveStartScreenPosition = screenPosition;

								areBillboardsSliding = true;

								#region Calculate slide direction and visible location

								// Move X to the right
								moveDirectionVector.X = 1.0f;
								// The direction is reduced to a unit sign on each axis: X is fixed
								// by the key pressed, and Y takes the sign of the offset.
								moveDirectionVector.Y = moveDirectionVector.Y >= 0f ? 1 : -1;

								#endregion

								#region Calculate setup for destination prep + animation cue transition

								// Curve X runs from 0 to the full X offset at TRANSITION_B2B_TIME.
								// Update samples it as the slide ratio grows, and curve Y does the
								// same for Y.
								transitionCurveX.Keys.Clear();
								transitionCurveX.Keys.Add(new CurveKey(0f, 0));
								transitionCurveX.Keys.Add(new CurveKey(TRANSITION_B2B_TIME, BillboardList[currentBillboardIndex].CurrentBillboadScreenPosition.X - BillboardList[currentBillboardIndex + 1].CurrentBillboadScreenPosition.X));

								transitionCurveY.Keys.Clear();
								transitionCurveY.Keys.Add(new CurveKey(0f, 0));
								transitionCurveY.Keys.Add(new CurveKey(TRANSITION_B2B_TIME, BillboardList[currentBillboardIndex].CurrentBillboadScreenPosition.Y - BillboardList[currentBillboardIndex + 1].CurrentBillboadScreenPosition.Y));

								#endregion

								// The index moves at once, while the scenery catches up over the
								// following Updates. Update calls BillboardShown on the new index
								// when the slide ends.
								currentBillboardIndex++;
							}
						}
						else if (input.PlayerInputLeft(true, playerIndex))
						{
							if (currentBillboardIndex > 0)
							{
								moveDestination = BillboardList[currentBillboardIndex].CurrentBillboadScreenPosition - BillboardList[currentBillboardIndex - 1].CurrentBillboadScreenPosition;
								moveDirectionVector = moveDestination;
								moveDirectionVector.Normalize();

								// Let the position get reset
								moveDestination += screenPosition;

								moveDistanceTotal = Vector2.Distance(BillboardList[currentBillboardIndex - 1].CurrentBillboadScreenPosition, BillboardList[currentBillboardIndex].CurrentBillboadScreenPosition);

								moveStartScreenPosition = screenPosition;

								areBillboardsSliding = true;

								#region Calculate slide direction and visible location + FADE CUES

								// Move X to the left
								moveDirectionVector.X = -1.0f;
								moveDirectionVector.Y = moveDirectionVector.Y >= 0f ? 1 : -1;

								#endregion

								#region Calculate setup for destination prep + animation cue transition

								transitionCurveX.Keys.Clear();
								transitionCurveX.Keys.Add(new CurveKey(0, 0));
								transitionCurveX.Keys.Add(new CurveKey(TRANSITION_B2B_TIME, (BillboardList[currentBillboardIndex].CurrentBillboadScreenPosition.X - BillboardList[currentBillboardIndex - 1].CurrentBillboadScreenPosition.X)));

								transitionCurveY.Keys.Clear();
								transitionCurveY.Keys.Add(new CurveKey(0, 0));
								transitionCurveY.Keys.Add(new CurveKey(TRANSITION_B2B_TIME, (BillboardList[currentBillboardIndex].CurrentBillboadScreenPosition.Y - BillboardList[currentBillboardIndex - 1].CurrentBillboadScreenPosition.Y)));

								#endregion

								currentBillboardIndex--;
							}
						}
						else if (input.PlayerInputConfirm(true, playerIndex, out playerIndexTriggered) && BillboardList[currentBillboardIndex].PreActivateProcessing())
						{
							switch (BillboardList[currentBillboardIndex].BillboardTransitionType)
							{
								case BillboardTransitionTypeEnum.None:
									ActivateCurrentBillboard();
									break;
								case BillboardTransitionTypeEnum.ScanLine:
									// Starts the vertical sweep with the line just above the
									// screen. The overlay's origin sits half a line-height above
									// its bottom, so its lower edge tracks the middle of the line.
									scanLineBackgroundOrigin.X = 0;
									scanLineBackgroundOrigin.Y = scanLineBackgroundTexture.Height - (scanLineVertTexture.Height / 2);

									scanLinePosition.X = 0;
									scanLinePosition.Y = 0 - scanLineVertTexture.Height;

									currentManagerState = ManagerStateEnum.TransitionFromBillboardToSchematicVertScanLine;

									GameAudio.PlaySFX(SFXtracks.ScanLinesFastA);
									break;
								case BillboardTransitionTypeEnum.Video:
									string transitionVideoBaseAssetNameVid = BillboardList[currentBillboardIndex].TransitionVideoBaseAssetName;
									RunTransitionVideo2(transitionVideoBaseAssetNameVid);
									break;
								case BillboardTransitionTypeEnum.VideoFirstScanLineOther:
									Billboards billboards = DataManagement.CurrentGameData.StoryDataDict[GlobalSettings.currentCampaignType].Billboards;
									// The first activation of a billboard of this type plays its
									// transition video, and RunTransitionVideo2 stores the "shown"
									// flag. Later activations use the faster scan-line transition
									// instead.
									bool transitionVideoShownVFSO = System.Convert.ToBoolean(billboards[BillboardList[currentBillboardIndex].area].States["TransitionVideoShown"]);

									if (!transitionVideoShownVFSO)
									{
										string transitionVideoBaseAssetNameVFSO = BillboardList[currentBillboardIndex].TransitionVideoBaseAssetName;
										RunTransitionVideo2(transitionVideoBaseAssetNameVFSO);
									}
									else
									{
										scanLineBackgroundOrigin.X = 0;
										scanLineBackgroundOrigin.Y = scanLineBackgroundTexture.Height - (scanLineVertTexture.Height / 2);

										scanLinePosition.X = 0;
										scanLinePosition.Y = 0 - scanLineVertTexture.Height;

										GameAudio.PlaySFX(SFXtracks.ScanLinesFastA);

										currentManagerState = ManagerStateEnum.TransitionFromBillboardToSchematicVertScanLine;
									}

									break;
							}
						}

						break;

						#endregion
					}
					break;
				#endregion
				#region ManagingBillboardMap
				// Map input: the open billboard gets first chance, then avatar movement. Confirm
				// or cancel closes the map, pause opens the menu, and L shows the node's Steam
				// leaderboard.
				case ManagerStateEnum.ManagingBillboardMap:
					PlayerIndex playerIndexForAction;

					// User will not be able to select another action until they are done moving, where that is a
					// a. Just moving in the world
					// b. Moving towards playing the level selected from the world
					if (!playerAvatar.isMoving() && !playerAvatar.isSpawning())
					{
						if (ActiveBillboard.HandlePlayerInput(input, playerIndex, playerAvatar, gamer))
						{
							break;
						}

						// Fire off a leaderboard update if the player has moved
						if (MoveDetected)
						{
							// Fixup for the mini leaderboard - based on an old architecture that required player 1 being in control
							// at all times unless it was player 2 over-riding control
							miniLeaderboardComponent.SetNode(areaMapData.playerAvatars[areaMapData.playerAvatars.ElementAt(0).Key].currentMapNode, true);
							ActiveBillboard.BillboardMap.PostNodeChange();
						}

						// The node change after moving of the player index associated with the avatar auto-sets the gameplay player index to be this associated player index (authoritative)
						areaMapData.HandlePlayerInput(input, playerIndex, playerAvatar, gamer, out MoveDetected);

						// If the players isn't trying to move - we can act on these things yet
						if (!MoveDetected)
						{
							// Confirm and cancel both close the map. If the billboard refuses to
							// deactivate, the state stays the same but the method still returns
							// false.
							if (input.PlayerInputConfirm(true, playerIndex, out playerIndexTriggered) || input.PlayerInputCancel(true, playerIndex, out playerIndexTriggered))
							{
								// Deactivates the map picker and goes back to the area where the billboard is
								if (ActiveBillboard.Deactivate())
								{
									ActiveBillboard = null;

									currentManagerState = ManagerStateEnum.ManagingBillboards;
									miniLeaderboardComponent.Visible = false;
								}

								return false;
							}
							else if (input.PlayerInputCancel(true, playerIndex, out playerIndexTriggered))
							{
								PlayerIndex playerIndexPause = playerIndexTriggered;

								if (input.IsKeyPress(true, Keys.Escape, null, out playerIndexForAction))
								{
									ShowPauseMenu(2, true, playerIndexForAction);
								}
								else
								{
									ShowPauseMenu(2, false, playerIndexForAction);
									playerIndexForAction = playerIndexPause;
								}

								return false;
							}
							else if (input.PlayerInputPause(playerIndex, out playerIndexTriggered))
							{
								PlayerIndex playerIndexPause = playerIndexTriggered;

								if (input.IsKeyPress(true, Keys.Escape, null, out playerIndexForAction))
								{
									ShowPauseMenu(0, true, playerIndexForAction);
								}
								else
								{
									playerIndexForAction = playerIndexPause;

									ShowPauseMenu(0, false, playerIndexForAction);
								}

								return false;
							}

							// steam leaderboards for the current node
							if (GlobalSettings.gameHostType == GameHostTypeEnum.Steam && input.IsKeyPress(true, Keys.L, playerIndex, true, out playerIndexForAction))
							{
								// With the overlay available, the node's leaderboard opens inside
								// it; otherwise the leaderboard's web page is opened, addressed by
								// the handle looked up from the node's leaderboard name.
								bool usingOverlay = HostInterface.Steam.AVNTIsOverlayEnabled();

								if (usingOverlay)
								{
									HostInterface.Steam.ShowGlobalLeaderboard(areaMapData.playerAvatars[areaMapData.playerAvatars.ElementAt(0).Key].currentMapNode.leaderboardName);
								}
								else
								{
									ulong lbHandle = AVNTSteamWrapper.Steam.Leaderboards.GetLeaderboardHandleByName(areaMapData.playerAvatars[areaMapData.playerAvatars.ElementAt(0).Key].currentMapNode.leaderboardName);
									CommonNetworkRoutines.OpenWebsite("http://steamcommunity.com/stats/AVirusNamedTom/leaderboards/" + lbHandle);
								}
							}
						}
					}
					break;
				#endregion
				#region PlayingTutorial
				case ManagerStateEnum.PlayingTutorial:
					if (tutVidManager != null)
					{
						tutVidManager.HandlePlayerInput(input);
					}
					break;
				#endregion
				case ManagerStateEnum.PlayingVideo:
					// Once the video manager reports that it handled this input, the billboard's
					// post-video step runs.
					if (vidManager != null && vidManager.HandlePlayerInput(input, playerIndex))
					{
						PostVideoProcessing();
					}
					break;
				#region ManagingForAppropriatePostTransitions
				case ManagerStateEnum.TransitionFromBillboardToSchematicVideo:
					if (vidManager != null)
					{
						vidManager.HandlePlayerInput(input, playerIndex);
					}
					break; 
				#endregion
			}

			return true;
		}

		/// <summary>
		/// Advances the current state. The strip state animates slides; the waiting state performs
		/// the post-game work; the video and scan-line states move toward the map. The on-screen
		/// prompts update in every state.
		/// </summary>
		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			switch (currentManagerState)
			{
				#region ManagingBillboards
				case ManagerStateEnum.ManagingBillboards:

					int BillboardCount = BillboardList.Count;

					if (areBillboardsSliding)
					{
						// Need to see if we are headed towards the destination after adjusting the move time counter
						moveTimeCounter += ((float)gameTime.ElapsedGameTime.TotalSeconds * transitionSpeed) / billboardSpacingX;

						float transitionRatio = moveTimeCounter / moveTime;

						if (transitionRatio >= TRANSITION_B2B_TIME)
						{
							// The last step samples exactly at TRANSITION_B2B_TIME, so the scenery
							// ends at the full offset instead of wherever the final ratio
							// overshot.
							UpdateLayerPositionsUsingCurve(TRANSITION_B2B_TIME);

							moveTimeCounter = 0;
							areBillboardsSliding = false;

							BillboardList[currentBillboardIndex].BillboardShown();
						}
						else
						{
							UpdateLayerPositionsUsingCurve(transitionRatio);
						}
					}

					// Every billboard updates each frame, not just the visible one.
					for (int i = 0; i < BillboardCount; i++)
					{
						BillboardList[i].Update(gameTime);
					}

					break;
					#endregion
				#region ManagingBillboardMap
				case ManagerStateEnum.ManagingBillboardMap:

					if (medalScoreComponent != null) medalScoreComponent.Update();
					if (miniLeaderboardComponent != null) miniLeaderboardComponent.Update(gameTime);

					ActiveBillboard.Update(gameTime);

					areaMapData.Update(gameTime);

					break;
				#endregion
				#region WaitingOnGameIgnoreOnce
				// Passes once without doing anything; see PostStorySequence, which enters this
				// state.
				case ManagerStateEnum.WaitingOnGameIgnoreOnce:
					currentManagerState = ManagerStateEnum.WaitingOnGame;
					break;
				#endregion
				#region WaitingOnGame
				case ManagerStateEnum.WaitingOnGame:
					GameAudio.StopCurrentBGM();
					areaMapData.playerAvatars[areaMapData.playerAvatars.ElementAt(0).Key].currentMapNode.RefreshNodeStateTextures();
					areaMapData.playerAvatars[areaMapData.playerAvatars.ElementAt(0).Key].currentMapNode.CullStateTextures();

					// Forces recalc so that the newly founded family - which may or may not have been marked solved - is accounted for
					DataManagement.CurrentGameData.UpdateCampaignCalculations(GlobalSettings.currentCampaignType);
					DataManagement.Save();

					PostGameAchievementCheck(areaMapData.playerAvatars[areaMapData.playerAvatars.ElementAt(0).Key].currentMapNode);

					if (medalScoreComponent != null)
					{
						medalScoreComponent.Update();
					}

					// steam leaderboards - score uploading
					if (GlobalSettings.gameHostType == GameHostTypeEnum.Steam)
					{
						HostInterface.gameIsPlaying = false;

						// node scores
						AVNTSteamWrapper.Steam.Leaderboards.UpdateScore(areaMapData.playerAvatars[areaMapData.playerAvatars.ElementAt(0).Key].currentMapNode.leaderboardName, areaMapData.playerAvatars[areaMapData.playerAvatars.ElementAt(0).Key].currentMapNode.previousBest, false);

						// SP and MP total scores
						int leaderboardPoints = (int)DataManagement.CurrentGameData.StoryDataDict[GlobalSettings.currentCampaignType].Billboards.totalEnergyAmountStatic;
						AVNTSteamWrapper.Steam.Leaderboards.UpdateScore(((GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayerCampaign) ? "(SP) " : "(MP) ") + "Total Scores", leaderboardPoints, false);
					}

					// Add medals when appropriate and the pause menu if the is a forward traversal and this is not a one-off level - update med score component
					if (!ActiveBillboard.PostGameProcessing())
					{
						GameAudio.PlayWorldMapBGM();

						if (areaMapData.skipTokenEarnedMessageReady)
						{
							if (areaMapData.skipTokenEarnedBackMessageReady)
							{
								ShowPostGameMessage("You just beat a level you previously skipped\nand have earned your skip token back!\n\n(Total Skip Tokens: " + areaMapData.SkipTokens + ")");
							}
							else
							{
								ShowPostGameMessage("You just earned some skip tokens!\nYou can use them on the failure screen to skip a level.\nNot that YOU'LL need them...\n\n(Total Skip Tokens: " + areaMapData.SkipTokens + ")");
							}

							miniLeaderboardComponent.SetNode(areaMapData.playerAvatars[areaMapData.playerAvatars.ElementAt(0).Key].currentMapNode, true);
							miniLeaderboardComponent.Visible = true;
						}
						else
						{
							// Maintain these 2 lines of code at 1 point in the code
							currentManagerState = ManagerStateEnum.ManagingBillboardMap;
							miniLeaderboardComponent.SetNode(areaMapData.playerAvatars[areaMapData.playerAvatars.ElementAt(0).Key].currentMapNode, true);
							miniLeaderboardComponent.Visible = true;

							areaMapData.SpawnAvatars();
						}
					}

					break;
				#endregion

				#region PlayingTutorial
				case ManagerStateEnum.PlayingTutorial:
					tutVidManager.Update(gameTime);

					// The tutorial only defers the level: once it stops, the level recorded in
					// billboard_TutorialVideoRequestedEvent is loaded.
					if (tutVidManager.isStopped())
					{
						tutVidManager = null;

						GameAudio.StopCurrentBGM();
						LoadLevel(levelToLoadAfterTutorial);
					}
					break;
				#endregion
				case ManagerStateEnum.PlayingVideo:
					if (vidManager.currentState != MediaState.Stopped)
					{
						vidManager.Update(gameTime);
					}

					// A video that has never produced a frame also reads as stopped. Requiring
					// firstFrameAcquired keeps a just-started video from being treated as
					// finished, unless it was skipped.
					if ((vidManager.firstFrameAcquired && vidManager.currentState == MediaState.Stopped) || vidManager.stopDueToSkip)
					{
						PostVideoProcessing();
					}
					break;
				case ManagerStateEnum.TransitionFromBillboardToSchematicVideo:

					vidManager.Update(gameTime);

					// A skipped video goes straight to map control. A finished one moves to
					// TransitionToMapFromVideo, where the video keeps updating until FadeOutDone
					// sets the map state.
					if (vidManager.currentState == MediaState.Stopped)
					{
						ActivateCurrentBillboard();

						if (!vidManager.stopDueToSkip)
						{
							currentManagerState = ManagerStateEnum.TransitionToMapFromVideo;
						}
						else
						{
							currentManagerState = ManagerStateEnum.ManagingBillboardMap;
						}
					}
					break;
				case ManagerStateEnum.TransitionFromBillboardToSchematicVertScanLine:
					scanLinePosition.Y += TRANSITION_B2S_VERTSCANLINE_SPEED;

					// The line moves 33 pixels per Update. For example, a 66-pixel line starting
					// at -66 passes 720 after 24 Updates (-66 + 24 × 33 = 726).
					if (scanLinePosition.Y > 720)
					{
						// A partial activation opens the billboard and the leaderboard without
						// spawning avatars or saving. If it fails, the transition is abandoned and
						// the strip returns.
						if (ActivateCurrentBillboard(false))
						{
							GameAudio.PlaySFX(SFXtracks.ScanLinesFastB);

							currentManagerState = ManagerStateEnum.TransitionFromBillboardToSchematicHorizScanLine;

							// Try to stay consistent with 1280 x 720
							scanLinePosition.X = ScreenManager.Game.GraphicsDevice.PresentationParameters.BackBufferWidth;
							scanLinePosition.Y = 0;

							scanLineBackgroundOrigin.X = scanLineBackgroundTexture.Width - (scanLineHorizTexture.Width / 2);
							scanLineBackgroundOrigin.Y = 0;
						}
						else
						{
							currentManagerState = ManagerStateEnum.ManagingBillboards;
						}
					}
					break;
				case ManagerStateEnum.TransitionFromBillboardToSchematicHorizScanLine:
					scanLinePosition.X -= TRANSITION_B2S_HORIZSCANLINE_SPEED;

					// From X 1280, the line reaches -120 after 28 Updates at 50 pixels each. The
					// full activation then switches to map control and spawns avatars.
					if (scanLinePosition.X <= -120f)
					{
						ActivateCurrentBillboard();
					}
					break;

				#region Post-transition
				case ManagerStateEnum.TransitionToMapFromVideo:

					// Only the video updates here. The state changes when FadeOutDone fires.
					vidManager.Update(gameTime);

					break;

				#endregion
			}

			#region Update miscellaneous
			if (pressAToSelect != null)
			{
				pressAToSelect.Update(gameTime);
			}

			if (pressAOnBillboard != null)
			{
				pressAOnBillboard.Update(gameTime);
			}

			if (pressBOnBillboard != null)
			{
				pressBOnBillboard.Update(gameTime);
			}
			#endregion

			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
		}

		/// <summary>
		/// All drawing goes through one Immediate, alpha-blended batch, so later draws appear on
		/// top. The batch must still be open when the switch ends, because End is called after it.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			ScreenManager.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

			switch (currentManagerState)
			{
				#region Billboards
				// Strip states draw the parallax scenery, then all billboards, then whatever the
				// state overlays: the prompt, the transition video, or the vertical scan line.
				case ManagerStateEnum.ManagingBillboards:
				case ManagerStateEnum.TransitionFromBillboardToSchematicVideo:
				case ManagerStateEnum.TransitionFromBillboardToSchematicVertScanLine:
					// Background layers
					if (layoutLayer.LayoutAssetDict != null && layoutLayer.LayoutAssetDict.Count > 0)
					{
						// Layers and tiles are drawn in dictionary order, so layer 0 is drawn
						// first and sits behind later layers.
						foreach (KeyValuePair<int, Dictionary<int, LayoutAsset>> layer in layoutLayer.LayoutAssetDict)
						{
							foreach (KeyValuePair<int, LayoutAsset> layoutAssetKVP in layer.Value)
							{
								LayoutAsset layoutAsset = layoutAssetKVP.Value;

								ScreenManager.SpriteBatch.Draw(layoutLayer.TextureAssetDict[layoutAsset.name], layoutAsset.currentPosition, null, Color.White, 0f, Vector2.Zero, globalScale, SpriteEffects.None, 0f);
							}
						}
					}

					if (BillboardList != null && BillboardList.Count > 0)
					{
						int BillboardCount = BillboardList.Count;

						for (int i = 0; i < BillboardCount; i++)
						{
							BillboardList[i].DrawInBatch(ScreenManager.SpriteBatch, gameTime, globalScale);
						}
					}

					if (currentManagerState == ManagerStateEnum.ManagingBillboards)
					{
						// The "select" prompt appears only when nothing else owns the strip: no
						// slide, no pause menu, and no billboard overriding input.
						if (!areBillboardsSliding && !isShowingPauseMenu && !BillboardList[currentBillboardIndex].OverrideBillboardManagerInput)
						{
							pressAToSelect.DrawInBatch(ScreenManager.SpriteBatch, gameTime, 0f, TransitionAlpha);
						}
					}
					else if (currentManagerState == ManagerStateEnum.TransitionFromBillboardToSchematicVideo)
					{
						vidManager.Draw(ScreenManager.SpriteBatch, gameTime);
					}
					else if (currentManagerState == ManagerStateEnum.TransitionFromBillboardToSchematicVertScanLine)
					{
						ScreenManager.SpriteBatch.Draw(scanLineBackgroundTexture, scanLinePosition, null, Color.White, 0f, scanLineBackgroundOrigin, globalScale, SpriteEffects.None, 0f);
						ScreenManager.SpriteBatch.Draw(scanLineVertTexture, scanLinePosition, null, Color.White, 0f, Vector2.Zero, globalScale, SpriteEffects.None, 0f);
					}

					if (globalScale != 1f)
					{
						ScreenManager.SpriteBatch.Draw(debugScreenOverlay, debugScreenRect, Color.White);
					}
					break;
				#endregion
				#region Billboard map
				// Map states share one backdrop. The avatars draw only in ManagingBillboardMap;
				// the video and horizontal scan-line transitions draw on top of the map.
				case ManagerStateEnum.ManagingBillboardMap:
				case ManagerStateEnum.ShowingMessageBoxOverMap:
				case ManagerStateEnum.TransitionFromBillboardToSchematicHorizScanLine:
				case ManagerStateEnum.TransitionToMapFromVideo:
					ScreenManager.SpriteBatch.Draw(billboardMapBackgroundLayer1, Vector2.Zero, Color.White);

					// The mini leaderboard uses its own batch
					if (miniLeaderboardComponent.Visible)
					{
						// The leaderboard draws with its own batch, so the shared batch is ended
						// and then reopened with the same settings before the map's foreground
						// layer.
						screenManager.SpriteBatch.End();
						miniLeaderboardComponent.Draw(gameTime);
						screenManager.SpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
					}

					ScreenManager.SpriteBatch.Draw(billboardMapBackgroundLayer2, Vector2.Zero, Color.White);

					// The A and B prompts are hidden while a post-game message covers the map.
					if (currentManagerState != ManagerStateEnum.ShowingMessageBoxOverMap)
					{
						pressAOnBillboard.DrawInBatch(screenManager.SpriteBatch, gameTime, 0f, 255f);
						pressBOnBillboard.DrawInBatch(screenManager.SpriteBatch, gameTime, 0f, 255f);
					}

					medalScoreComponent.Draw(ScreenManager.SpriteBatch);
					ActiveBillboard.DrawInBatch(ScreenManager.SpriteBatch, gameTime, globalScale);

					if (currentManagerState == ManagerStateEnum.ManagingBillboardMap)
					{
						areaMapData.DrawInBatch(gameTime, ScreenManager.SpriteBatch);
					}

					if (currentManagerState == ManagerStateEnum.TransitionToMapFromVideo)
					{
						vidManager.Draw(ScreenManager.SpriteBatch, gameTime);
					}
					else if (currentManagerState == ManagerStateEnum.TransitionFromBillboardToSchematicHorizScanLine)
					{
						ScreenManager.SpriteBatch.Draw(scanLineBackgroundTexture, scanLinePosition, null, Color.White, 0f, scanLineBackgroundOrigin, globalScale, SpriteEffects.None, 0f);
						ScreenManager.SpriteBatch.Draw(scanLineHorizTexture, scanLinePosition, null, Color.White, 0f, Vector2.Zero, globalScale, SpriteEffects.None, 0f);
					}
					break;
				#endregion
				case ManagerStateEnum.PlayingTutorial:
					tutVidManager.Draw(ScreenManager.SpriteBatch, gameTime);
					break;
				case ManagerStateEnum.PlayingVideo:
					// When the request asked for it, the map backdrop, medals and billboard are
					// drawn under the video.
					if (drawBillboardMapBehindVideo)
					{
						ScreenManager.SpriteBatch.Draw(billboardMapBackgroundLayer1, Vector2.Zero, Color.White);
						ScreenManager.SpriteBatch.Draw(billboardMapBackgroundLayer2, Vector2.Zero, Color.White);
						medalScoreComponent.Draw(ScreenManager.SpriteBatch);
						ActiveBillboard.DrawInBatch(ScreenManager.SpriteBatch, gameTime, globalScale);
					}

					vidManager.Draw(ScreenManager.SpriteBatch, gameTime);
					break;
			}

			ScreenManager.SpriteBatch.End();

			base.Draw(gameTime);
		}

		/// <summary>
		/// Shows the single reused message box with new text and keeps the map drawn behind it. Its
		/// removal handler unsubscribes itself, so each showing holds one subscription.
		/// </summary>
		private void ShowPostGameMessage(string message)
		{
			if (messageBox == null)
			{
				messageBox = new MessageBoxScreen(message, false);
			}
			else
			{
				messageBox.message = message;
			}

			screenManager.AddScreen(messageBox, null);
			messageBox.PopupScreenRemoved += new EventHandler(messageBox_PopupScreenRemoved);

			// This state has no input or Update branch, so map control pauses until the message
			// box is removed.
			currentManagerState = BillboardManager.ManagerStateEnum.ShowingMessageBoxOverMap;
		}

		/// <summary>
		/// Acts only after a story sequence. The ignore-once state delays the post-game pass by one
		/// Update while the game loads.
		/// </summary>
		public void PostStorySequence()
		{
			if (currentManagerState == ManagerStateEnum.PlayingStorySequence)
			{
				currentManagerState = ManagerStateEnum.WaitingOnGameIgnoreOnce;

				GameAudio.StopWorldMapBGM();
				LoadingScreen.Load(screenManager, true, (PlayerIndex)globalSettings.activePlayers.GetControllingPlayer(), new EliminationRoomGame());
			}
		}

		/// <summary>
		/// Samples both slide curves at time and moves everything to moveStartScreenPosition plus
		/// that offset. Layout layers and billboards receive only the change since the previous
		/// sample, because their moves are cumulative.
		/// </summary>
		private void UpdateLayerPositionsUsingCurve(float time)
		{
			int BillboardCount = BillboardList.Count;

			Vector2 transitionAmount = Vector2.Zero;
			transitionAmount.X= transitionCurveX.Evaluate(time);
			transitionAmount.Y = transitionCurveY.Evaluate(time);

			Vector2 screenPositionResult = (moveStartScreenPosition + transitionAmount);
			Vector2 moveAmountResult = screenPositionResult - screenPosition;
			screenPosition = screenPositionResult;

			// Unlike the layout layers, this position is set absolutely from the slide's start.
			landscapeLayer1Position = moveStartLayer1Position + (transitionAmount * LAYER1_MOVEFACTOR);

			// Example: a step from (-1000, 280) to (-1080, 302) moves layer 0 by (-10, 2.75) and
			// layer 3 by the full (-80, 22).
			layoutLayer.Refresh(0, moveAmountResult * LAYER1_MOVEFACTOR);
			layoutLayer.Refresh(1, moveAmountResult * LAYER2_MOVEFACTOR);
			layoutLayer.Refresh(2, moveAmountResult * LAYER3_MOVEFACTOR);
			layoutLayer.Refresh(3, moveAmountResult * LAYER4_MOVEFACTOR);

			for (int i = 0; i < BillboardCount; i++)
			{
				BillboardList[i].SlidePosition(moveAmountResult);
			}
		}

		/// <summary>
		/// Shifts the strip in one step by a fixed offset, with the same per-layer factors used
		/// while sliding. LoadContent uses it to jump straight to the last activated billboard.
		/// </summary>
		private void SetLayerPositionsUsingRelative(float RelativeX, float RelativeY)
		{
			int BillboardCount = BillboardList.Count;

			Vector2 transitionAmount = new Vector2(RelativeX, RelativeY);

			Vector2 layerAdjustedTransitionAmount1 = transitionAmount * LAYER1_MOVEFACTOR;
			Vector2 layerAdjustedTransitionAmount2 = transitionAmount * LAYER2_MOVEFACTOR;
			Vector2 layerAdjustedTransitionAmount3 = transitionAmount * LAYER3_MOVEFACTOR;
			Vector2 layerAdjustedTransitionAmount4 = transitionAmount * LAYER4_MOVEFACTOR;

			screenPosition += transitionAmount;

			landscapeLayer1Position += transitionAmount;

			layoutLayer.Refresh(0, layerAdjustedTransitionAmount1);
			layoutLayer.Refresh(1, layerAdjustedTransitionAmount2);
			layoutLayer.Refresh(2, layerAdjustedTransitionAmount3);
			layoutLayer.Refresh(3, layerAdjustedTransitionAmount4);

			for (int i = 0; i < BillboardCount; i++)
			{
				BillboardList[i].SlidePosition(transitionAmount);
			}

			// The debug rectangle moves with the scenery, truncated to whole pixels.
			debugScreenRect.Y = debugScreenRect.Y + (int)transitionAmount.Y;
			debugScreenRect.X = debugScreenRect.X + (int)transitionAmount.X;
		}

		// Default to full activation
		private void ActivateCurrentBillboard()
		{
			ActivateCurrentBillboard(true);
		}

		/// <summary>
		/// Activates the current billboard and returns true on success. With FullyActivate false,
		/// it stops after showing the mini leaderboard, leaving the state and avatars for a later
		/// full call.
		/// </summary>
		private bool ActivateCurrentBillboard(bool FullyActivate)
		{
			if (BillboardList[currentBillboardIndex].PreActivateProcessing())
			{
				if (BillboardList[currentBillboardIndex].Activated())
				{
					ActiveBillboard = BillboardList[currentBillboardIndex];

					// This defaults based on the fact that all new loaded maps start on node ID 0
					miniLeaderboardComponent.Visible = true;
					
					// The mini leaderboard follows the first avatar's current node, the same node
					// used elsewhere in this class.
					miniLeaderboardComponent.SetNode(areaMapData.playerAvatars[areaMapData.playerAvatars.ElementAt(0).Key].currentMapNode, false);

					if (FullyActivate)
					{
						currentManagerState = ManagerStateEnum.ManagingBillboardMap;
						areaMapData.SpawnAvatars();

						// add the last billoard this player was on so we can restore it when they pull the map up next time
						StoryData e = DataManagement.CurrentGameData.StoryDataDict[GlobalSettings.currentCampaignType];
						NameValuePairData states = DataManagement.CurrentGameData.StoryDataDict[GlobalSettings.currentCampaignType].States;
						e.States = states.SetValue("LastActivatedBillboardArea", ActiveBillboard.area);
						DataManagement.CurrentGameData.StoryDataDict[GlobalSettings.currentCampaignType] = e;

						// Need to write the save
						DataManagement.Save();
					}
					return true;
				}
				else
				{
					return false;
				}
			}

			return false;
		}

		/// <summary>
		/// Either plays the pre-level story once or goes straight to the game. In both cases the
		/// state is set first, so Update knows what to do when control returns.
		/// </summary>
		private void LoadLevel(int levelToLoad)
		{
			try
			{
				globalSettings.updateLevelSettings(levelToLoad, GlobalSettings.gameMode);

				bool playPreLevelStory = false;
				// The key combines the node's level name with the campaign suffix; a level "L1" in
				// single player gives "playedEmailL1SP".
				string descriptionkey = "playedEmail" + areaMapData.activatedNode.levelName + ((GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayerCampaign) ? "SP" : "MP");

				// Only nodes with a story index of 0 or more have a story. The story always plays
				// while "multiplePlaysEnabled" is on (it defaults to on); otherwise it plays only
				// while the level's key is unset.
				if (areaMapData.activatedNode.storyIndex > -1)
				{
					playPreLevelStory = DataManagement.GetGameOptionBool("multiplePlaysEnabled", true);

					if (!playPreLevelStory)
					{
						playPreLevelStory = !DataManagement.GetGameOptionBool(descriptionkey, false);
					}
				}

				if (playPreLevelStory)
				{
					currentManagerState = ManagerStateEnum.PlayingStorySequence;

					#region Level Description on one screen, advance to the level
					LevelDescription levDescrip = LevelDescription.GetInstance();

					StorySequenceLevel level = levDescrip.GetActivatedStorySequenceLevel();

					LevelDescriptionScreen emailDescriptionScreen = new LevelDescriptionScreen(level.storyBefore, true);

					emailDescriptionScreen.TransitionOnTime = TimeSpan.FromSeconds(0.0);

					ScreenManager.AddScreen(emailDescriptionScreen, PlayerIndex.One);

					// Marks the story as seen and saves right away, so it is not shown again when
					// multiple plays are off.
					DataManagement.SetGameOption(descriptionkey, true);
					DataManagement.Save(false);
					#endregion
				}
				else
				{
					currentManagerState = ManagerStateEnum.WaitingOnGame;
					LoadingScreen.Load(screenManager, true, (PlayerIndex)globalSettings.activePlayers.GetControllingPlayer(), new EliminationRoomGame());
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Opens the pause menu for the current state. startingIndex picks the highlighted entry.
		/// allowAllInput leaves the menu open to every player; otherwise playerIndexOverride, or
		/// the controlling player, gets control.
		/// </summary>
		private void ShowPauseMenu(int startingIndex, bool allowAllInput, PlayerIndex? playerIndexOverride)
		{
			try
			{
				CommonScreenLoads.HideRefreshingIcon();

				// Added this for splitscreen - we need to make sure that if a controller is still connected - it's pause reads
				// It's connected, not how it WAS connected - important for multiple inputs and consistent controller behavior
				InputState input = InputState.GetInstance();

				byte counter;

				// Records each controller slot's connection state, up to the first empty slot.
				// Slots past that keep false from this pass.
				for (counter = 0; counter < 4; counter++)
				{
					prePauseMenuControllerState[counter] = false;

					if (input.inputTypes[counter] == InputTypeEnum.InputNull)
					{
						break;
					}
					else if (input.inputTypes[counter] == InputTypeEnum.Controller || input.inputTypes[counter] == InputTypeEnum.ControllerAndAllKeyboard)
					{
						int index = -1;

						if (input.TryGetControllerObjectByPlayerPosition((PlayerIndex)counter, out index))
						{
							prePauseMenuControllerState[counter] = input.controllerObjects[index].currentGamePadState.IsConnected;
						}
					}
				}

				// The strip and the map build different menus. Other states leave the previous
				// PauseMenuScreen in place.
				switch (currentManagerState)
				{
					case ManagerStateEnum.ManagingBillboards:
						PauseMenuScreen = new PauseMenuScreen(Area.WorldMap, (PlayerIndex)playerIndexOverride);

						break;
					case ManagerStateEnum.ManagingBillboardMap:
						PauseMenuScreen = new PauseMenuScreen(Area.AreaBillboard, (PlayerIndex)playerIndexOverride);

						break;
				}

				PlayerIndex? playerIndexForPause = null;

				// Previously if a game is disconnected - all input is allowed - should we maintain that, or no other player index events will
				// ever fire anyway
				if (allowAllInput == false)
				{
					// n-player issue - give it how we originally had now for billboard input
					if (playerIndexOverride == null)
					{
						playerIndexForPause = (PlayerIndex)globalSettings.activePlayers.GetControllingPlayer();
					}
					else
					{
						// This has n-player consideration baked in - if the player causing the NULL event is player 2, we should give control to player 2
						playerIndexForPause = playerIndexOverride;
					}
				}

				PauseMenuScreen.selectedEntry = startingIndex;
				// The last entry is treated as quit, so choosing it suppresses the disconnect
				// check in PostPauseMenu.
				PauseMenuScreen.MenuEntries[PauseMenuScreen.MenuEntries.Count - 1].Selected += PauseScreen_QuitGameMenuEntrySelected;
				ScreenManager.AddScreen(PauseMenuScreen, playerIndexForPause);

				switch (currentManagerState)
				{
					case ManagerStateEnum.ManagingBillboards:
						isShowingPauseMenu = true;

						PauseMenuScreen.PopupScreenRemoved += PauseScreen_PopupScreenRemoved;

						break;
					case ManagerStateEnum.ManagingBillboardMap:
						// On the map, entry 1 returns to the strip.
						PauseMenuScreen.MenuEntries[1].Selected += PauseScreen_ReturnToBillboardMenuEntrySelected;
						PauseMenuScreen.PopupScreenRemoved += PauseScreen_PopupScreenRemoved;
						break;
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		[Obsolete("Do not use this method.  It was for playing a stenciled video (the old Billbord to Map transition videos).  stencilVidManager (used by this method) is no longer \"hooked up\" in code.  RunTransitionVideo2() is the replacement for this method, and uses vidManager.")]
		private void RunTransitionVideo(string videoFileLocation, string stencilVideoFileLocation)
		{
			// Set up to check the video flag upon return
			Billboards billboards = DataManagement.CurrentGameData.StoryDataDict[GlobalSettings.currentCampaignType].Billboards;
			IBillboardMap bbm = billboards[BillboardList[currentBillboardIndex].area];

			bbm.States = billboards[BillboardList[currentBillboardIndex].area].States.SetValue("TransitionVideoShown", true);

			stencilVidManager = new StenciledVideoManager(screenManager.Content, videoFileLocation, stencilVideoFileLocation);

			stencilVidManager.enablePlayerSkip = true;

			stencilVidManager.fadeOutLastFrame = true;
			stencilVidManager.fadeOutTimerLength = 0.5;
			stencilVidManager.FadeOutDone += new EventHandler(stencilVidManager_FadeOutDone);

			stencilVidManager.Play();

			currentManagerState = ManagerStateEnum.TransitionFromBillboardToSchematicVideo;
		}

		/// <summary>
		/// Marks the area's transition video as shown, so later activations of a billboard that
		/// uses a video only the first time take the scan line instead. It then plays the video
		/// with skipping and a 0.5-second fade on the last frame.
		/// </summary>
		private void RunTransitionVideo2(string videoFileLocation)
		{
			// Set up to check the video flag upon return
			Billboards billboards = DataManagement.CurrentGameData.StoryDataDict[GlobalSettings.currentCampaignType].Billboards;
			IBillboardMap bbm = billboards[BillboardList[currentBillboardIndex].area];

			bbm.States = billboards[BillboardList[currentBillboardIndex].area].States.SetValue("TransitionVideoShown", true);
			vidManager = new VideoManager(ScreenManager.Game.Content, videoFileLocation);
			vidManager.enablePlayerSkip = true;

			vidManager.fadeOutLastFrame = true;
			vidManager.fadeOutTimerLength = 0.5;
			// FadeOutDone moves the state to ManagingBillboardMap and unsubscribes itself from
			// vidManager.
			vidManager.FadeOutDone += new EventHandler(stencilVidManager_FadeOutDone);

			vidManager.Start();

			currentManagerState = ManagerStateEnum.TransitionFromBillboardToSchematicVideo;
		}

		#region Event Handling
		/// <summary>
		/// Closes the map from the pause menu, but only if the billboard agrees to deactivate. It
		/// then removes the menu itself and runs the post-pause checks directly.
		/// </summary>
		private void PauseScreen_ReturnToBillboardMenuEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			try
			{
				if (ActiveBillboard.Deactivate())
				{
					ActiveBillboard = null;

					currentManagerState = ManagerStateEnum.ManagingBillboards;
					miniLeaderboardComponent.Visible = false;

					if (PauseMenuScreen != null)
					{
						screenManager.RemoveScreen(PauseMenuScreen);
					}

					PostPauseMenu();
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		private void PauseScreen_QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			pauseQuitItemSelected = true;
			miniLeaderboardComponent.Visible = false;
		}

		/// <summary>
		/// Runs the post-pause checks when the menu closes. On the strip, it also clears
		/// isShowingPauseMenu so the prompt returns.
		/// </summary>
		private void PauseScreen_PopupScreenRemoved(object sender, EventArgs e)
		{
			try
			{
				PostPauseMenu();

				switch (currentManagerState)
				{
					case ManagerStateEnum.ManagingBillboards:
						isShowingPauseMenu = false;
						break;
					case ManagerStateEnum.ManagingBillboardMap:
						break;
				}

			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Awards achievements after a solved node. The medal achievements need a billboard that is
		/// fully solved without skips and at least 54 medals. Example: 20 bronze + 10 silver + 24
		/// gold = 54 qualifies for the any-medal award; the gold award needs 54 golds alone.
		/// </summary>
		private void PostGameAchievementCheck(MapNode node)
		{
			if (node.isSolved)
			{
				if (ActiveBillboard.BillboardMap.IsFullySolvedNoSkips())
				{
					// Gold Medal Achievement
					if (areaMapData.totalGoldMedals >= 54)
					{
						AchievementManagement.AchievementTypeEnum achievement = (GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayerCampaign) ? AchievementManagement.AchievementTypeEnum.AbsolutelyAmazing : AchievementManagement.AchievementTypeEnum.CodeCruncher;
						AchievementManagement.AwardAchievement(achievement);
					}

					// Solved all level, skipped none acheivement
					if (areaMapData.totalBronzeMedals + areaMapData.totalSilverMedals + areaMapData.totalGoldMedals >= 54)
					{
						AchievementManagement.AchievementTypeEnum achievement = (GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayerCampaign) ? AchievementManagement.AchievementTypeEnum.Smart68RemoverAdvanced : AchievementManagement.AchievementTypeEnum.Smart68RemoverMP;
						AchievementManagement.AwardAchievement(achievement);
					}
				}

				//  area 3, > 3
				if (node.nodeArea == Area.AreaThree || node.nodeArea == Area.AreaFour || node.nodeArea == Area.AreaFive || node.nodeArea == Area.AreaSix)
				{
					if (GlobalSettings.currentCampaignType == CampaignTypeEnum.SinglePlayerCampaign && !AchievementManagement.HasEarnedAchievement(AchievementManagement.AchievementTypeEnum.BeatDevs))
					{
						int devScore = LevelRanking.GetHigestDevScore(GlobalSettings.currentCampaignType, node.levelNumberToLoad);

						if (devScore > 0 && node.previousBest > devScore)
						{
							AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.BeatDevs);
						}
					}
					else if (GlobalSettings.currentCampaignType == CampaignTypeEnum.MultiPlayerCampaign && !AchievementManagement.HasEarnedAchievement(AchievementManagement.AchievementTypeEnum.BeatDevsMP))
					{
						int devScore = LevelRanking.GetHigestDevScore(GlobalSettings.currentCampaignType, node.levelNumberToLoad);

						if (devScore > 0 && node.previousBest > devScore)
						{
							AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.BeatDevsMP);
						}
					}

					InputState inputState = InputState.GetInstance();

					// Awarded only when exactly three players are on keyboards.
					if (inputState.GetNumberOfKBPlayers() == 3)
					{
						AchievementManagement.AwardAchievement(AchievementManagement.AchievementTypeEnum.KeyboardTrioMP);
					}
				}
			}
		}

		/// <summary>
		/// Unsubscribes the popup handler; a new delegate for the same method removes the existing
		/// subscription. Unless quit was chosen, it then looks for a gamepad lost during the pause.
		/// </summary>
		private void PostPauseMenu()
		{
			PauseMenuScreen.PopupScreenRemoved -= new EventHandler(PauseScreen_PopupScreenRemoved);

			// Check to see if we have some type of controller input that has been removed since the pause was paused - we need to act on controllers that were already loaded, but do this gently
			if (!pauseQuitItemSelected)
			{
				InputState input = InputState.GetInstance();

				InputTypeEnum[] inputTypes = input.inputTypes;

				for (int counter = 0; counter < inputTypes.Length; counter++)
				{
					// A slot is checked if it is a controller now or was connected when pause
					// opened. Only the first disconnected controller found gets the message.
					if (inputTypes[counter] == InputTypeEnum.Controller || prePauseMenuControllerState[counter])
					{
						int index = -1;

						if (input.TryGetControllerObjectByPlayerPosition((PlayerIndex)counter, out index))
						{
							if (input.controllerObjects[index].raiseControllerDisconnectedEvent && input.controllerObjects[index].currentGamePadState.IsConnected == false)
							{
								// Shows the screen and sets back the controller event
								CommonScreenLoads.Messages.ShowControllerDisconnectedMessage((PlayerIndex)counter, inputTypes[counter]);

								return;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// If the billboard's post-video step returns false, control returns to the map; if it
		/// returns true, the state is left as it is.
		/// </summary>
		private void PostVideoProcessing()
		{
			GameAudio.StopCurrentBGM();

			if (!ActiveBillboard.PostVideoProcessing())
			{
				drawBillboardMapBehindVideo = false;
				currentManagerState = ManagerStateEnum.ManagingBillboardMap;
			}
		}

		/// <summary>
		/// Clears both skip-token flags so the next post-game pass does not show the message again,
		/// then returns control to the map and respawns avatars.
		/// </summary>
		void messageBox_PopupScreenRemoved(object sender, EventArgs e)
		{
			areaMapData.skipTokenEarnedMessageReady = false;
			areaMapData.skipTokenEarnedBackMessageReady = false;

			messageBox.PopupScreenRemoved -= new EventHandler(messageBox_PopupScreenRemoved);

			currentManagerState = BillboardManager.ManagerStateEnum.ManagingBillboardMap;
			miniLeaderboardComponent.Visible = true;
			areaMapData.SpawnAvatars();
		}

		/// <summary>
		/// Marks the game as playing on Steam (cleared again in WaitingOnGame), hides the
		/// leaderboard and loads the requested level.
		/// </summary>
		private void billboard_GameLaunchedEvent(object sender, LevelLoadEventHandler e)
		{
			GameAudio.StopWorldMapBGM();

			if (GlobalSettings.gameHostType == GameHostTypeEnum.Steam)
			{
				HostInterface.gameIsPlaying = true;
			}

			miniLeaderboardComponent.Visible = false;
			LoadLevel(e.level);
		}

		void billboard_StenciledVideoRequestedEvent(object sender, StencilVideoRequestedEventHandler e)
		{
			miniLeaderboardComponent.Visible = false;
		}

		/// <summary>
		/// Ends the video-to-map transition by handing control to the map.
		/// </summary>
		void stencilVidManager_FadeOutDone(object sender, EventArgs e)
		{
			currentManagerState = BillboardManager.ManagerStateEnum.ManagingBillboardMap;
			vidManager.FadeOutDone -= stencilVidManager_FadeOutDone;
		}

		/// <summary>
		/// Stops the world-map music and starts the tutorial with its own music track and pause
		/// points. The requested level is stored so Update can load it after the tutorial.
		/// </summary>
		void billboard_TutorialVideoRequestedEvent(object sender, TutorialVideoRequestedEventHandler e)
		{
			GameAudio.StopWorldMapBGM();

			miniLeaderboardComponent.Visible = false;

			currentManagerState = ManagerStateEnum.PlayingTutorial;
			levelToLoadAfterTutorial = e.level;

			tutVidManager = new TutorialVideoManager(ScreenManager.Game.Content, e.videoFileLocation, ScreenManager, e.pausePointsList, TutorialVideoManager.TimeFormatEnum.SecondsFrames);

			tutVidManager.BGMTrack = BGMtracks.BGMMindGames;
			// show the last frame only of the video, rather than a shifting set of normal controls
			// don't advance to a new frame after reaching the last frame
			tutVidManager.holdLastFrame = true;

			tutVidManager.Start();
		}

		/// <summary>
		/// Plays a requested video, skippable and without a fade, optionally after a still image.
		/// </summary>
		void billboard_VideoRequestedEvent(object sender, VideoRequestedEventHandler e)
		{
			if (GameAudio.WorldMapBGMIsPlaying())
			{
				GameAudio.StopWorldMapBGM();
			}

			miniLeaderboardComponent.Visible = false;

			vidManager = new VideoManager(ScreenManager.Game.Content, e.videoFileLocation);
			vidManager.enablePlayerSkip = true;
			vidManager.fadeOutLastFrame = false;

			vidManager.SetPreVideoImage(e.preVideoImageFileLocation, e.preVideoImageTimer);
			vidManager.Start();

			// Give the video thread a moment to start to acquire a frame
			Thread.Sleep(68);

			currentManagerState = BillboardManager.ManagerStateEnum.PlayingVideo;
			// Copied last, so Draw knows whether to show the map under the video.
			drawBillboardMapBehindVideo = e.drawBillboardMap;
		}

		/// <summary>
		/// Shows the requested story as a single instant screen for player one. PostStorySequence
		/// later acts on the PlayingStorySequence state set here.
		/// </summary>
		private void billboard_StoryRequestedEvent(object sender, StoryRequestedEventHandler e)
		{
			if (GameAudio.WorldMapBGMIsPlaying())
			{
				GameAudio.StopWorldMapBGM();
			}

			miniLeaderboardComponent.Visible = false;

			currentManagerState = BillboardManager.ManagerStateEnum.PlayingStorySequence;

			// Story is now just a one-off short step - we need to find a way to kick out the screen
			LevelDescriptionScreen emailDescriptionScreen = new LevelDescriptionScreen(e.story, true);

			emailDescriptionScreen.TransitionOnTime = TimeSpan.FromSeconds(0.0);

			ScreenManager.AddScreen(emailDescriptionScreen, PlayerIndex.One);
		}

		/// <summary>
		/// Enables only the first billboard whose area matches the request.
		/// </summary>
		void billboard_AreaUnlockRequested(object sender, Billboard.AreaEventHandler e)
		{
			foreach (Billboard bb in BillboardList)
			{
				if (bb.area == e.area)
				{
					bb.Enable();
					break;
				}
			}
		}

		/// <summary>
		/// Closes the completed map and unlocks the next area's billboard. ActiveBillboard is read
		/// after Deactivate, so it must stay assigned until the next area has been computed.
		/// </summary>
		void billboard_MapExitedOnCompleted(object sender, EventArgs e)
		{
			if (Instance.ActiveBillboard != null)
			{
				Instance.ActiveBillboard.Deactivate();
			}

			// Enable the next area's billboard
			int maxArea = 6;
			// The next area is the current area's numeric value plus one. An area whose value is 6
			// or more has no successor.
			int CurrentEnum = ((int)ActiveBillboard.area) + 1;
			if (CurrentEnum <= maxArea)
			{
				Area nextArea = (Area)CurrentEnum;

				foreach (Billboard bb in BillboardList)
				{
					if (bb.area == nextArea)
					{
						bb.Enable();

						// we need to reload the now updated state textures of the new department family - refresh to do this properly
						areaMapData.RefreshAreaNodeStateTextures(nextArea, GlobalSettings.currentCampaignType);

						break;
					}
				}
			}

			// Control returns to the strip with the world-map music restarted and the video
			// backdrop flag cleared.
			ActiveBillboard = null;

			currentManagerState = ManagerStateEnum.ManagingBillboards;

			drawBillboardMapBehindVideo = false;

			GameAudio.StopCurrentBGM();
			GameAudio.PlayWorldMapBGM();
		}

		/// <summary>
		/// Opens the game's store page: inside the Steam overlay when it is available, otherwise in
		/// the browser; on other hosts, a fixed website.
		/// </summary>
		private static void billboard_SpecialButtonHandler(object sender, PlayerIndexEventArgs e)
		{
			if (GlobalSettings.gameHostType == GameHostTypeEnum.Steam)
			{
				if (HostInterface.Steam.AVNTIsOverlayEnabled())
				{
					HostInterface.Steam.OpenFullGameStorePage(STEAM_APP_ID);
				}
				else
				{
					CommonNetworkRoutines.OpenWebsite("http://store.steampowered.com/app/" + STEAM_APP_ID + "/");
				}
			}
			else
			{
				CommonNetworkRoutines.OpenWebsite(@"http://www.game-studio.example/");
			}
		}
		#endregion
	}
}
