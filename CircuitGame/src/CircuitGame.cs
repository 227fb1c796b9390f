/*
 * Runs one in-game screen: it owns the Board, the list of Tom objects steered by players, the
 * search lines and slugs on the board, and a HUD that shows energy as a row of capsules.
 * LoadContent fills static HUD textures once, and it must run before Initialize, which sizes the
 * capsule rectangles from those textures and starts the music. Each active Update drains energy,
 * counts energized tiles, and calls GameEndedOnFailure when a kill tile is energized or the bar is
 * depleted; otherwise it advances the board, particles, players and enemies. In Puzzle mode, Draw
 * eases the displayed energy toward the real energy and raises the depletion flag that the next
 * Update acts on. Local or networked input becomes movement, grinding and pellet actions, which
 * can be recorded with timestamps and written to a tutorial file.
 */
using QuabeTo;
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using CircuitGame.GameStateData;
using Microsoft.Xna.Framework.GamerServices;
using static CircuitGame.HelperRoutines.CommonFileRoutines;
using CircuitGame.HelperRoutines;
using System.IO;
using Microsoft.Xna.Framework.Content;
using CircuitGame.ScreenManagment;
using static CircuitGame.ScreenManagment.ControllerObject;
using Microsoft.Xna.Framework.Input;
using static CircuitGame.HelperRoutines.CommonScreenLoads;
namespace CircuitGame
{
	/// <summary>
	/// The base versions of the virtual hooks (SetGameOver, wormDied, checkVictoryCondition,
	/// StartHudEnergize) do nothing, and the protected parameterless constructor builds no board,
	/// so a derived screen has to supply these.
	/// </summary>
	public class CircuitGame : GameScreen
	{
		private const int NumberOfColors = 4;
		protected GraphicsDevice graphics;
		public GlobalSettings globalSettings;
		public ParticleEffectManager particleEffectManager;
		/// <summary>
		/// Passed both to SpriteBatch.Begin and to every Tom, SearchLine and Slug Draw call; the
		/// identity matrix leaves positions untransformed.
		/// </summary>
		protected Matrix screenMatrix = Matrix.Identity;
		protected Board board;
		protected static int livesTotal;
		/// <summary>
		/// In local play, entry i is steered by the i-th entry of globalSettings.activePlayers (see
		/// HandleInput); more than one entry makes IsMultiplayer true.
		/// </summary>
		public List<Tom> worms = new List<Tom>();
		public Dictionary<PlayerIndex, short> playerIndexToArrayIndexDict = new Dictionary<PlayerIndex, short>();
		protected int wormLength = 2;
		/// <summary>
		/// Seconds left in a board transition; Update counts it down, Draw fades to black in
		/// proportion to it, and movement is refused while it is above half of
		/// boardTransitionTotalTime.
		/// </summary>
		protected float boardTransitionTime;
		protected float boardTransitionTotalTime = 2f;
		public static string tutorialFilesRoot = "Content/tutorials/";
		// Networking state
		protected NetworkSession networkSession;
		protected PacketWriter packetWriter = new PacketWriter();
		protected PacketReader packetReader = new PacketReader();
		// Number of remote players who are ready to begin the game.
		protected byte remoteReadyCount;
		protected bool weAreReady;
		protected bool everyoneIsReady;
		protected bool attractMode = false;
		protected bool hasAnimBG = false;
		protected bool onVictoryLap = false;
		/// <summary>
		/// Sum of elapsed milliseconds over every active Update; recorded AutoInput entries take
		/// their timestamp from it.
		/// </summary>
		protected int inputTimeMilliseconds = 0;
		/// <summary>
		/// Remembers the last recorded action kind so that repeated grind or pellet inputs are not
		/// recorded twice in a row.
		/// </summary>
		protected InputType lastInput;
		public bool IsMultiplayer { get { return worms.Count > 1; } }
		/// <summary>
		/// Filled only while globalSettings.recordInput is set; WriteInputsToFile writes it out.
		/// </summary>
		protected List<AutoInput> inputList = new List<AutoInput>();
		private int numCapsulesPrev = 0;
		/// <summary>
		/// Seconds the displayed energy is held before Draw resumes easing it; Draw sets it to 1.5.
		/// </summary>
		private float energyDrainTimeDelay = 0;
		/// <summary>
		/// Starts true and becomes false once the displayed energy meets the real energy; while
		/// false, a gap above 20 arms the delay and sets it true again, so each catch-up gets at
		/// most one delay.
		/// </summary>
		private bool firstDrain = true;
		/// <summary>
		/// Text of the current energy chain drawn in the chain dialog; Update refreshes it together
		/// with its measured origin.
		/// </summary>
		private string currentEnergyChainValue = "0";
		protected Random rand;

		/// <summary>
		/// The values double as indices into energyCapsuleFillers and energyCapsuleContainers, so
		/// White (3) picks the white filler but the shadow container.
		/// </summary>
		private enum EnergyCapsuleColor
		{
			Normal = 0,
			Gold = 1,
			Silver = 2,
			White = 3,
		}

		/// <summary>
		/// Shared by all instances and reassigned by Draw to whichever filler is being drawn;
		/// Initialize reads its width and height, so LoadContent must have set it first or
		/// Initialize dereferences null.
		/// </summary>
		private static Texture2D energycapsule = null;
		private static Texture2D energycapsuleborder = null;

		/// <summary>
		/// The textures of the capsule borders/containers.
		/// [0] for GameMode.Puzzle (default)
		/// [1] for GameMode.Puzzle (gold change over)
		/// [2] for GameMode.Puzzle (silver change over)
		/// [3] for GameMode.Puzzle (shadow)
		/// </summary>
		private static Texture2D[] energyCapsuleContainers = null;

		/// <summary>
		/// The textures of the energy capsule fillers (highlights).
		/// [0] for GameMode.Puzzle (default)
		/// [1] for GameMode.Puzzle (gold change over)
		/// [2] for GameMode.Puzzle (silver change over)
		/// [3] for GameMode.Puzzle (white)
		/// </summary>
		private static Texture2D[] energyCapsuleFillers = null;
		protected static Texture2D capsuleGlowTexture1 = null; // Height is variable
		protected static Texture2D capsuleGlowTexture2 = null; // Height is variable
		protected static Texture2D hudGlowTexture1 = null;
		protected static Texture2D hudGlowTexture2 = null;

		protected static Texture2D energyChainDialogTexture = null;

		protected AreaMapData areaMapData;

		// Checks if we're in a Post-game activity.
		private bool _inPost = false;

		public bool inPost
		{
			get { return _inPost; }
			protected set { _inPost = value; }
		}

		/// <summary>
		/// Hides the base property: without a network session the base answer is used, while in a
		/// session the screen keeps updating until it exits, even when another screen covers it.
		/// </summary>
		private new bool IsScreenActive
		{
			get
			{
				if (networkSession == null)
				{
					return base.IsScreenActive;
				}
				return !IsExiting;
			}
		}

		protected bool preState = false; //does the tom go offscreen then twist ends (like normal game)

		// used to force game to end after tom hits a direction tile
		protected bool failureOnDirectRTHit = false;

		/// <summary>
		/// Loaded with gameEndFailureDelay (2.0 by default) by BeginGameFailure.
		/// </summary>
		protected double gameEndFailureTimer = 0;
		protected double gameEndFailureDelay = 2.0;
		/// <summary>
		/// Source rectangle that crops the filler texture to the partial capsule for the real
		/// energy; Update sets its height and Y in Puzzle mode.
		/// </summary>
		protected Rectangle currentEnergyRectangle = Rectangle.Empty;
		protected Rectangle currentGlowEnergyRectangle = Rectangle.Empty;
		/// <summary>
		/// Same cropping as currentEnergyRectangle, but for the displayed (eased) energy amount.
		/// </summary>
		protected Rectangle displayEnergyRectangle = Rectangle.Empty;
		protected Rectangle puzzleGlowHudRect = Rectangle.Empty;
		private int previousEnergyChainValue = 0;

		private Vector2 spritePosition = Vector2.Zero;

		private Vector2 greenSpritePosition = Vector2.Zero;

		/// <summary>
		/// Top-left corner of the energy chain dialog; the chain number is centred separately at
		/// energyChainValuePosition.
		/// </summary>
		private readonly Vector2 energyChainPosition = new Vector2(937f, 56f);

		private Vector2 currentEnergyRectOrigin = Vector2.Zero;

		private Vector2 displayEnergyRectOrigin = Vector2.Zero;

		private Vector2 energyChainValueOrigin = Vector2.Zero;

		private readonly Vector2 energyChainValuePosition = new Vector2(998.5f, 112f);

		/// <summary>
		/// Horizontal step between capsules: half the filler width plus energyWidthOffset, set in
		/// Initialize.
		/// </summary>
		private Vector2 energyWidth = Vector2.Zero;

		private Vector2 capsuleOrigin = Vector2.Zero;

		private Vector2 capsuleBorderOrigin = Vector2.Zero;

		/// <summary>
		/// Position of capsule 0; capsules are drawn with their origin at mid-height, so this Y is
		/// the vertical centre of the row.
		/// </summary>
		private readonly Vector2 basePosition = new Vector2(380.0f, 85.0f);

		private readonly Vector2 capsuleBorderPosition = new Vector2(0, 0);

		private readonly Vector2 energyWidthOffset = new Vector2(10.0f, 0.0f);
		
		protected Color hudGlowTintStart = Color.White;
		protected Color hudGlowTintCurrent = Color.White;
		protected Color hudGlowTintGoal = Color.White;

		/// <summary>
		/// Tint used on odd seconds for the partial capsule, which makes it blink against plain
		/// white.
		/// </summary>
		private readonly Color alternateEnergyColor = new Color(0.8f, 0.8f, 0.8f);
		
		protected Rectangle destrect = new Rectangle();
		protected Rectangle texrect = new Rectangle();
		/// <summary>
		/// Set when the last pause menu entry is chosen; it stops NewPauseMenu_PopupScreenRemoved
		/// from checking for disconnected controllers.
		/// </summary>
		private bool pauseQuitItemSelected = false;
		/// <summary>
		/// Cleared when loss of focus opens the pause menu, so the menu is not opened again every
		/// frame; cleared state is restored when the popup is removed.
		/// </summary>
		private bool isGameActive = true;
		/// <summary>
		/// Per player slot, whether a controller was connected when ShowPauseMenu ran; it is
		/// compared after the menu closes.
		/// </summary>
		private bool[] prePauseMenuControllerState = new bool[4];

		/// <summary>
		/// Creates no board and subscribes to no controller events, which is why AddEventHandlers
		/// and RemoveEventHandlers check board for null.
		/// </summary>
		protected CircuitGame()
		{
		}

		/// <summary>
		/// The board is built with this screen as its owner; the two controller subscriptions are
		/// removed again in UnloadContent.
		/// </summary>
		public CircuitGame(NetworkSession networkSession)
		{
			this.networkSession = networkSession;
			board = new Board(this);

			InputState.GetInstance().ControllerDisconnected += new EventHandler<ControllerObject.ControllerEventArgs>(EliminationRoomGame_ControllerDisconnected);
			InputState.GetInstance().ControllerConnected += new EventHandler<ControllerObject.ControllerEventArgs>(EliminationRoomGame_ControllerConnected);
		}

		public Board getBoard()
		{
			return board;
		}

		/// <summary>
		/// Starts audio on first use, grabs the shared singletons, and clears leftover particle
		/// effects. Music follows the mode: Territory music in Territory mode, otherwise the
		/// activated map node's category, otherwise Unknown.
		/// </summary>
		public override void Initialize()
		{
			if (GameAudio.AudioEnabled && !GameAudio.IsInitialized())
			{
				GameAudio.Initialize();
			}
			base.Initialize();
			globalSettings = GlobalSettings.GetInstance();
			particleEffectManager = ParticleEffectManager.GetInstance();
			particleEffectManager.clearAllParticleEffects();
			areaMapData = AreaMapData.GetInstance();

			GameAudio.StopCurrentBGM();
			if (GlobalSettings.gameMode == GameMode.Territory)
			{
				GameAudio.PlayRandomBGM(MusicCategoryEnum.Territory);
			}
			else if (areaMapData.activatedNode != null)
			{
				GameAudio.PlayRandomBGM(areaMapData.activatedNode.musicCategory);
			}
			else
			{
				GameAudio.PlayRandomBGM(MusicCategoryEnum.Unknown);
			}
			GameAudio.StopAllSFX();
			// The cropping rectangles start at full texture size; Update shrinks their heights in
			// Puzzle mode.
			this.currentEnergyRectangle = new Rectangle(0, 0, CircuitGame.energycapsule.Width, CircuitGame.energycapsule.Height);
			this.currentGlowEnergyRectangle = new Rectangle(0, 0, CircuitGame.capsuleGlowTexture2.Width, CircuitGame.capsuleGlowTexture2.Height);
			this.displayEnergyRectangle = new Rectangle(0, 0, CircuitGame.energycapsule.Width, CircuitGame.energycapsule.Height);
			// Integer half width plus 10; for example a 30 pixel wide filler gives a step of 25,
			// putting capsule 3 at x = 380 + 75 = 455.
			energyWidth = new Vector2(CircuitGame.energycapsule.Width / 2, 0) + energyWidthOffset;
			capsuleOrigin = new Vector2(0, CircuitGame.energycapsule.Height / 2);
		}

		/// <summary>
		/// A lighter setup used for attract mode: it skips audio and HUD rectangle sizing, and the
		/// set flag makes Update skip pulse sound handling.
		/// </summary>
		public void InitializeAttractMode()
		{
			base.Initialize();
			globalSettings = GlobalSettings.GetInstance();
			attractMode = true;
			particleEffectManager = ParticleEffectManager.GetInstance();
		}

		/// <summary>
		/// Resets the board before the objects on it, then the players, then every search line and
		/// slug; sameInitialState is passed through to the players and slugs.
		/// </summary>
		public virtual void Reset(bool sameInitialState)
		{
			board.Reset();
			foreach (Tom aWorm in worms)
			{
				aWorm.Reset(sameInitialState);
			}
			foreach (SearchLine aSearchLine in board.searchLines)
			{
				aSearchLine.Initialize();
			}
			foreach (Slug aSlug in board.slugs)
			{
				aSlug.Reset(sameInitialState);
			}
		}

		public virtual void NextLevel()
		{
			Initialize();
		}

		/// <summary>
		/// Paths of the assets this screen uses, in the form BackgroundAssetLoader.GetTexture
		/// takes; the list includes textures that LoadContent here does not fetch.
		/// </summary>
		public static List<string> GetAssetNameList()
		{			
			return new List<string>()
			{
				"board/hud/hud_container_normal",
				"board/hud/hud_container_gold",
				"board/hud/hud_container_silver",
				"board/hud/hud_container_shadow",
				"board/hud/hud_energy_normal",
				"board/hud/hud_energy_gold",
				"board/hud/hud_energy_silver",
				"board/hud/hud_energy_white",
				"board/hud/Capsule_Glow1",
				"board/hud/Capsule_Glow2_resize",
				"board/hud/HUD_Glow1_white",
				"board/hud/HUD_Glow2",
				"Menus/dialogs/energy_chain_popup",
				"board/hud/hud_bg",
				"board/hud/hud_territory_timer",
				"tutorials/tutorial_dialog_box_bg",
				"board/board_bg"
			};
		}

		/// <summary>
		/// The static HUD textures are loaded only when energyCapsuleContainers is still null, so
		/// later instances reuse the first set. Every component class then loads its own graphics
		/// before board.PostInit runs.
		/// </summary>
		public override void LoadContent()
		{
			graphics = ScreenManager.GraphicsDevice;
			ScreenSafe.LGC(graphics);
			if (energyCapsuleContainers == null)
			{
				CircuitGame.energyCapsuleContainers = new Texture2D[4];
				CircuitGame.energyCapsuleContainers[0] = BackgroundAssetLoader.GetTexture("board/hud/hud_container_normal");
				CircuitGame.energyCapsuleContainers[1] = BackgroundAssetLoader.GetTexture("board/hud/hud_container_gold");
				CircuitGame.energyCapsuleContainers[2] = BackgroundAssetLoader.GetTexture("board/hud/hud_container_silver");
				CircuitGame.energyCapsuleContainers[3] = BackgroundAssetLoader.GetTexture("board/hud/hud_container_shadow");

				CircuitGame.energyCapsuleFillers = new Texture2D[4];
				CircuitGame.energyCapsuleFillers[0] = BackgroundAssetLoader.GetTexture("board/hud/hud_energy_normal");
				CircuitGame.energyCapsuleFillers[1] = BackgroundAssetLoader.GetTexture("board/hud/hud_energy_gold");
				CircuitGame.energyCapsuleFillers[2] = BackgroundAssetLoader.GetTexture("board/hud/hud_energy_silver");
				CircuitGame.energyCapsuleFillers[3] = BackgroundAssetLoader.GetTexture("board/hud/hud_energy_white");

				// Starts the shared filler and border at the normal variants; Draw later switches
				// them per capsule.
				CircuitGame.energycapsule = CircuitGame.energyCapsuleFillers[0];
				CircuitGame.energycapsuleborder = CircuitGame.energyCapsuleContainers[0];

				CircuitGame.capsuleGlowTexture1 = BackgroundAssetLoader.GetTexture("board/hud/Capsule_Glow1");
				CircuitGame.capsuleGlowTexture2 = BackgroundAssetLoader.GetTexture("board/hud/Capsule_Glow2_resize");
				CircuitGame.hudGlowTexture1 = BackgroundAssetLoader.GetTexture("board/hud/HUD_Glow1_white");
				CircuitGame.hudGlowTexture2 = BackgroundAssetLoader.GetTexture("board/hud/HUD_Glow2");

				CircuitGame.energyChainDialogTexture = BackgroundAssetLoader.GetTexture("Menus/dialogs/energy_chain_popup");
			}

			// Centres the border vertically so it lines up with fillers drawn with capsuleOrigin.
			this.capsuleBorderOrigin = new Vector2(0f, CircuitGame.energycapsuleborder.Height / 2);

			board.LGC(ScreenManager.Content, graphics);
			SearchLine.LGC(ScreenManager.Content, graphics);
			BounceSearchLine.LGC(ScreenManager.Content, graphics);
			ChasingSearchLine.LGC(ScreenManager.Content, graphics);
			StickyBombSearcher.LGC(ScreenManager.Content, graphics);
			Slug.LGC(ScreenManager.Content, graphics);
			Clock.LGC(ScreenManager.Content, graphics);
			Scoreboard.LGC(ScreenManager.Content, graphics);
			Tom.LGC(ScreenManager.Content, graphics);
			SpotLight.LGC(ScreenManager.Content, graphics);
			ParticleEffect.LGC(ScreenManager.Content);

			//enemy spotlights
			board.PostInit();
		}

		/// <summary>
		/// Undoes the two subscriptions made in the public constructor, so a screen that has been
		/// unloaded no longer reacts to controller events.
		/// </summary>
		public override void UnloadContent()
		{
			InputState.GetInstance().ControllerDisconnected -= EliminationRoomGame_ControllerDisconnected;
			InputState.GetInstance().ControllerConnected -= EliminationRoomGame_ControllerConnected;
		}

		public override void AddEventHandlers()
		{
			base.AddEventHandlers();
			if (board != null)
			{
				board.AddEventHandlers();
			}
		}

		public override void RemoveEventHandlers()
		{
			base.RemoveEventHandlers();
			if (board != null)
			{
				board.RemoveEventHandlers();
			}
		}

		public float BoardEnergy()
		{
			return board.CurrentEnergyBarAmount;
		}

		/// <summary>
		/// Game logic runs only while the screen counts as active or preState is set; background
		/// animation updates in every case.
		/// </summary>
		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

			BackgroundManagement.Update(gameTime);

			if (IsScreenActive || preState)
			{
				// If local gamer, handles pausing when game window loses focus.
				// If host type is a Steam host, handles pausing when steam overlay appears.
				if ((GlobalSettings.currentGameScope == GameScope.Local && isGameActive && !ScreenManager.gameInstance.IsActive) ||
					(GlobalSettings.gameHostType == GameHostTypeEnum.Steam && HostInterface.hostOverlayVisible))
				{
					// Cleared before opening the menu so the condition fails on later frames until
					// NewPauseMenu_PopupScreenRemoved restores it.
					isGameActive = false;
					ShowPauseMenu(null);
				}
				inputTimeMilliseconds += gameTime.ElapsedGameTime.Milliseconds;

				// Recounted from zero each frame, so the count always matches the tiles' current
				// energized flags.
				board.energizedTileCount = 0;
				foreach (Node aNode in board.nodes)
				{
					if (aNode.puzzleTile != null && aNode.puzzleTile.energized)
					{
						board.energizedTileCount++;
					}

					//Tick down mystery timer.
					if (aNode.puzzleTile != null && aNode.puzzleTile.variant == PuzzleTileVariant.Mystery && aNode.puzzleTile.mysteryTileCountdown > 0.0f)
					{
						// Elapsed milliseconds become seconds; for example a 16 ms frame takes
						// 0.016 off the countdown.
						aNode.puzzleTile.mysteryTileCountdown -= gameTime.ElapsedGameTime.Milliseconds / 1000.0f;
					}
				}

				// In Puzzle mode outside attract mode, a paused level pulse is resumed, and the
				// pulse is stopped once no tile is energized.
				if (GlobalSettings.gameMode == GameMode.Puzzle && !attractMode)
				{
					if (GameAudio.currentlevelPulseSFX != null && GameAudio.currentlevelPulseSFX.IsPaused)
					{
						GameAudio.currentlevelPulseSFX.Resume();
					}
					if (board.energizedTileCount > 0)
					{
						if (!inPost && GameAudio.currentlevelPulseSFX != null && !GameAudio.currentlevelPulseSFX.IsPlaying)
						{
						}
					}
					else
					{
						if (GameAudio.currentlevelPulseSFX != null && GameAudio.currentlevelPulseSFX.IsPlaying)
						{
							GameAudio.StopPulse();
						}
					}
				}
				
				// Refreshes the chain text only for chains of 2 or more that differ from the
				// stored value. Otherwise a stored value is cleared, so the next frame with a
				// qualifying chain measures the string again.
				if (board.energyChain >= 2 && board.energyChain != previousEnergyChainValue)
				{
					previousEnergyChainValue = board.energyChain;
					currentEnergyChainValue = board.energyChain.ToString();
					// Half the measured string size, so the number is centred on
					// energyChainValuePosition.
					energyChainValueOrigin = ScreenManager.nuMilitia22Font.MeasureString(currentEnergyChainValue) / 2.0f;
				}
				else if (previousEnergyChainValue > 0)
				{
					previousEnergyChainValue = 0;
				}

				float capsDrain = 0;

				//Get the amount to drain based on time.
				capsDrain = 2.4f * gameTime.ElapsedGameTime.Milliseconds / 1000f;
				if (!onVictoryLap)
				{
					// 2.4 units per second; for example a 16 ms frame drains 2.4 × 16 / 1000 =
					// 0.0384. The victory lap suspends draining.
					board.CurrentEnergyBarAmount -= capsDrain;
				}

				// Failure ends the frame at once, so the board and players are not advanced after
				// the game has ended; testing mode skips this check.
				if (board.killTileEnergized == true && !globalSettings.testing)
				{
					GameEndedOnFailure();
					return;
				}

				// Bonus for solving rainbow tile.
				if (globalSettings.getCurrentLevel(GameMode.Puzzle).energyChainBonusAmt > 0 &&
					globalSettings.getCurrentLevel(GameMode.Puzzle).energyChainBonus == false &&
					GlobalSettings.gameMode == GameMode.Puzzle &&
					board.energyChain >= globalSettings.getCurrentLevel(GameMode.Puzzle).energyChainNeeded)
				{
					// Set once when a level with a positive bonus amount reaches its required
					// chain in Puzzle mode; the false check keeps it from being set again.
					globalSettings.getCurrentLevel(GameMode.Puzzle).energyChainBonus = true;
				}

				// Draw sets energyBarDepleted once the real energy is at or below zero, so
				// depletion ends the game on the Update after the frame that drew it.
				if (board.energyBarDepleted == true && !globalSettings.testing)
				{
					GameEndedOnFailure();
					return;
				}
				board.Update(gameTime);
				particleEffectManager.UpdateParticles(gameTime);

				// Players stop moving during post-game; enemies, the board and particles keep
				// updating.
				if (worms != null && !_inPost)
				{
					foreach (Tom aWorm in worms)
					{
						aWorm.Update(gameTime);
					}
				}
				foreach (SearchLine sl in board.searchLines)
				{
					sl.Update(gameTime);
				}
				foreach (Slug sl in board.slugs)
				{
					sl.Update(gameTime);
				}
				if (boardTransitionTime > 0)
				{
					boardTransitionTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
				}
				GameAudio.Update(gameTime);
				if (GlobalSettings.gameMode == GameMode.Puzzle)
				{
					// The height factor is treated as a percentage of the texture height; for
					// example factor 50 on a 40 pixel filler gives height 20 and Y 20, so the
					// source keeps the bottom half of the texture.
					this.displayEnergyRectangle.Height = board.capsuleHeightFactorDisplay * energycapsule.Height / 100;
					this.displayEnergyRectangle.Y = energycapsule.Height - displayEnergyRectangle.Height;					

					this.currentEnergyRectangle.Height = board.capsuleHeightFactorEnergy * energycapsule.Height / 100;
					this.currentEnergyRectangle.Y = energycapsule.Height - currentEnergyRectangle.Height;

					// Origin Y = slice height − half the texture height aligns the slice's bottom
					// with a full capsule drawn at mid-height; for example slice 10 on a 40 pixel
					// filler gives origin −10, so the slice spans the lower 10 pixels of the full
					// capsule.
					this.currentEnergyRectOrigin = new Vector2(0f, displayEnergyRectangle.Height - CircuitGame.energycapsule.Height / 2);
					this.displayEnergyRectOrigin = new Vector2(0f, currentEnergyRectangle.Height - CircuitGame.energycapsule.Height / 2);
				}
			}
		}

		/// <summary>
		/// For a Puzzle level started from the map, counts the play, counts it toward
		/// playsBeforeWin while the node is unsolved, and saves before the SetGameOver hook runs.
		/// </summary>
		public void GameEndedOnFailure()
		{

			if (GlobalSettings.gameMode == GameMode.Puzzle && areaMapData.activatedNode != null)
			{
				areaMapData.activatedNode.numberOfPlays += 1;
				if (areaMapData.activatedNode.isSolved == false)
				{
					areaMapData.activatedNode.playsBeforeWin += 1;
				}
				DataManagement.Save();
			}

			SetGameOver(null);
		}

		/// <summary>
		/// Without a network session, each active local player is paired by position with a Tom in
		/// worms. With a session, each local gamer's Tag holds its Tom. Either loop stops as soon
		/// as one player's input switches screens.
		/// </summary>
		public override void HandleInput(InputState input)
		{
			if (input == null)
				throw new ArgumentNullException("input");

			if (networkSession == null)
			{
				if (!inPost)
				{
					List<byte> activePlayers = globalSettings.activePlayers.GetPlayers();
					for (int i = 0; i < activePlayers.Count; i++)
					{
						byte playerIndex = activePlayers[i];
						if (!HandlePlayerInput(input, (PlayerIndex)playerIndex, worms[i], null))
						{
							break;
						}
					}
				}
			}
			else if (networkSession != null)
			{
				foreach (LocalNetworkGamer localNetworkGamer in networkSession.LocalGamers)
				{
					var tom = localNetworkGamer.Tag as Tom;
					var playerIndex = localNetworkGamer.SignedInGamer.PlayerIndex;
					if (!HandlePlayerInput(input, playerIndex, tom, localNetworkGamer))
					{
						break;
					}
				}

			}
		}

		/// <summary>
		/// Returns false when the input opened a pause menu or left the screen, telling HandleInput
		/// to stop processing further players this frame.
		/// </summary>
		private bool HandlePlayerInput(InputState input, PlayerIndex playerIndex, Tom playerWorm, LocalNetworkGamer gamer)
		{
			KeyboardState keyboardState = input.CurrentKeyboardStates[(int)playerIndex];
			GamePadState gamePadState = input.CurrentGamePadStates[(int)playerIndex];
			PlayerIndex playerIndexPtr;
			// Treated as disconnected only when the pad is off now but was connected before, so a
			// slot that never had a pad does not pause the game.
			bool controllerDisconnected = !gamePadState.IsConnected && input.GamePadWasConnected[(int)playerIndex];

			// During the countdown only pausing is handled; a pause or a lost controller adds the
			// pause menu directly, without the connection snapshot and handlers that ShowPauseMenu
			// sets up.
			if(ScreenState == ScreenState.CountDown)
			{
				if(input.PlayerInputPause(playerIndex, out playerIndexPtr) || controllerDisconnected)
				{
					ScreenManager.AddScreen(new PauseMenuScreen(this, playerIndex), playerIndex);
					return false;
				}
				if(input.IsKeyPress(true, Microsoft.Xna.Framework.Input.Keys.Escape, playerIndex, out playerIndexPtr))
				{
					ShowPauseMenu(playerIndexPtr);
					return false;
				}
			}
			else
			{
				Direction whichDirection = Direction.None;
				// A pause button opens the menu for that player, while Escape opens it with no
				// controlling player.
				if(input.PlayerInputPause(playerIndex, out playerIndexPtr))
				{
					ShowPauseMenu(playerIndex);
					return false;
				}
				if(input.IsKeyPress(true, Microsoft.Xna.Framework.Input.Keys.Escape, playerIndex, out playerIndexPtr))
				{
					ShowPauseMenu(null);
					return false;
				}
				// A direction takes precedence over Back. Back works only for player one, and it
				// loads EliminationRoomGame and removes this screen.
				if(input.PlayerInputDirection(false, playerIndex , out whichDirection))
				{
					PlayerMoveDirection(playerWorm, whichDirection);
				}
				else if(playerIndex == PlayerIndex.One && input.PlayerInputBack(true, playerIndex, out playerIndexPtr))
				{
					GameAudio.StopAllSFX();
					GameAudio.undimVoulme();
					LoadingScreen.Load(ScreenManager, true, playerIndex, new EliminationRoomGame());
					ScreenManager.RemoveScreen(this);
					return false;
				}
				// Start-grind input starts grinding; stop-grind input is checked only while the
				// Tom is already grinding.
				if(input.PlayerInputGrinding(false, playerIndex, out playerIndexPtr))
				{
					PlayerGrinding(playerWorm, true);
				}
				else if(playerWorm.grinding && input.PlayerInputStopGrind(playerIndex, out playerIndexPtr))
				{
					PlayerGrinding(playerWorm, false);
				}
				bool hasModifierKey = false;
				Microsoft.Xna.Framework.Input.Keys keyPressed = new Microsoft.Xna.Framework.Input.Keys();
				// When a keyboard modifier started the drop, that key is remembered so its release
				// can end dropping even without an end-drop input.
				if(input.PlayerInputStartDropSticky(true, playerIndex, out playerIndexPtr, out hasModifierKey, out keyPressed))
				{
					if(hasModifierKey)
					{
						playerWorm.kbUsedToDropSticky = true;
						playerWorm.kbKeyUsedToDropSticky = keyPressed;
					}
					else
					{
						playerWorm.kbUsedToDropSticky = false;
						playerWorm.kbKeyUsedToDropSticky = (Microsoft.Xna.Framework.Input.Keys)0;
					}
					PlayerDropPellet(playerWorm, true);
				}
				else if(playerWorm.dropping)
				{
					if(input.PlayerInputEndDropSticky(playerIndex, out playerIndexPtr))
					{
						PlayerDropPellet(playerWorm, false);
					}
					else if(playerWorm.kbUsedToDropSticky && input.IsKeyUp(playerWorm.kbKeyUsedToDropSticky, playerIndex, out playerIndexPtr))
					{
						PlayerDropPellet(playerWorm, false);
					}
				}
			}
			
			// Saved only on paths that return true, and these saved states are what the Tom
			// compares against next frame.
			playerWorm.oldState = keyboardState;
			playerWorm.oldPadState = gamePadState;
			return true;
		}

		/// <summary>
		/// Records which controller slots are connected before the menu opens, then hooks the
		/// menu's removal and its last entry (treated as quit) before showing it.
		/// </summary>
		private void ShowPauseMenu(PlayerIndex? controllingPlayer)
		{
			InputState inputInstance = InputState.GetInstance();
			int controllerObjIndex;
			for (int i = 0; i < 4; i++)
			{
				prePauseMenuControllerState[i] = false;

				// Scanning stops at the first slot with no input type, on the assumption that the
				// slots after it are unused.
				if (inputInstance.inputTypes[i] == InputTypeEnum.None) { break; }

				if (inputInstance.inputTypes[i] == InputTypeEnum.Controller || 
					inputInstance.inputTypes[i] == InputTypeEnum.ControllerAndAllKeyboard)
				{
					controllerObjIndex = -1;
					if (inputInstance.TryGetControllerObjectByPlayerPosition((PlayerIndex)i, out controllerObjIndex))
					{
						prePauseMenuControllerState[i] = inputInstance.controllerObjects[controllerObjIndex].currentGamePadState.IsConnected;
					}
				}
			}

			// With no controlling player the menu object gets the default PlayerIndex (One), while
			// AddScreen still receives null.
			PlayerIndex pauseMenuPlayerIndex = new PlayerIndex();
			if(controllingPlayer != null)
			{
				pauseMenuPlayerIndex = controllingPlayer.Value;
			}

			var pauseMenu = new PauseMenuScreen(this, pauseMenuPlayerIndex);
			if (GlobalSettings.gameMode == GameMode.Puzzle)
			{
				pauseMenu.selectedEntry = 0;
			}
			else if (GlobalSettings.gameMode == GameMode.Territory)
			{
				pauseMenu.selectedEntry = 0;
			}

			pauseMenu.PopupScreenRemoved += NewPauseMenu_PopupScreenRemoved;
			pauseMenu.MenuEntries[pauseMenu.MenuEntries.Count - 1].Selected += PauseScreen_QuitGameMenuEntrySelected;
			ScreenManager.AddScreen(pauseMenu, controllingPlayer);
		}

		/// <summary>
		/// Movement is recorded with the running timestamp when recording is on; the Direction.None
		/// case records InputType.None.
		/// </summary>
		public void PlayerMoveDirection(Tom playerWorm, Direction direction)
		{
			// Refused while the Tom is already moving or during the first half of a transition;
			// with the default 2 second total, input returns once boardTransitionTime drops to 1
			// or below.
			if (!playerWorm.isMoving() && !(boardTransitionTime > boardTransitionTotalTime / 2f))
			{
				AutoInput input;
				input.inputTimeMilliseconds = inputTimeMilliseconds;
				input.inputType = InputType.None;
				switch (direction)
				{
					case Direction.Down:
						playerWorm.moveDown();
						input.inputType = InputType.MoveDown;
						lastInput = InputType.MoveDown;
						break;
					case Direction.Up:
						playerWorm.moveUp();
						input.inputType = InputType.MoveUp;
						lastInput = InputType.MoveUp;
						break;
					case Direction.Left:
						playerWorm.moveLeft();
						input.inputType = InputType.MoveLeft;
						lastInput = InputType.MoveLeft;
						break;
					case Direction.Right:
						playerWorm.moveRight();
						input.inputType = InputType.MoveRight;
						lastInput = InputType.MoveRight;
						break;
				}
				if (globalSettings.recordInput)
				{
					inputList.Add(input);
				}
			}
		}

		/// <summary>
		/// Start requests begin grinding only when the Tom's current graph component is not safe.
		/// Repeated requests of the same kind are recorded once, until a different input kind is
		/// recorded between them.
		/// </summary>
		public virtual void PlayerGrinding(Tom playerWorm, bool isGrinding)
		{
			AutoInput input = new AutoInput();
			input.inputTimeMilliseconds = inputTimeMilliseconds;
			if (isGrinding)
			{
				if (!playerWorm.currentGraphComp.isSafe())
				{
					playerWorm.startGrinding();
					input.inputType = InputType.StartGrind;
				}
				if (globalSettings.recordInput && lastInput != InputType.StartGrind)
				{
					inputList.Add(input);
				}
				lastInput = InputType.StartGrind;
			}
			else
			{
				// Puzzle mode stops at once; in Territory mode a moving Tom only sets
				// delayStopGrind, so the stop is deferred until the move is over.
				if (GlobalSettings.gameMode == GameMode.Puzzle)
				{
					playerWorm.stopGrinding();
				}
				else if (GlobalSettings.gameMode == GameMode.Territory)
				{
					//if tom is moving and grinding keeps coming on & off, need to make tom keep moving & not grind when button is up
					if (playerWorm.isMoving())
					{
						playerWorm.delayStopGrind = true;
					}
					else
					{
						playerWorm.stopGrinding();
					}
				}
				input.inputType = InputType.StopGrind;
				if (globalSettings.recordInput && lastInput != InputType.StopGrind)
				{
					inputList.Add(input);
				}
				lastInput = InputType.StopGrind;
			}
		}

		public void PlayTileRotationSound()
		{
			// Next(0, 5) returns 0 to 4, so each of the five swipe effects can play and the
			// default case is not reached.
			Random random = new Random();
			SFXtracks sfxtracksPlayed = SFXtracks.None;
			int dataRead = random.Next(0, 5);
			switch (dataRead)
			{
				case 0:
					sfxtracksPlayed = SFXtracks.RotateTileSwipe2;
					break;
				case 1:
					sfxtracksPlayed = SFXtracks.RotateTileSwipe3;
					break;
				case 2:
					sfxtracksPlayed = SFXtracks.RotateTileSwipe4;
					break;
				case 3:
					sfxtracksPlayed = SFXtracks.RotateTileSwipe5;
					break;
				case 4:
					sfxtracksPlayed = SFXtracks.RotateTileSwipe6;
					break;
				default:
					break;
			}
			GameAudio.PlaySFX(sfxtracksPlayed);
		}

		// drops a sticky pellet
		protected void PlayerDropPellet(Tom playerWorm, bool dropPellet)
		{
			// Dropping needs an unsafe graph component and a free pellet. Stopping always runs,
			// and both actions are recorded once per run of identical inputs.
			AutoInput input;
			input.inputTimeMilliseconds = inputTimeMilliseconds;
			if (dropPellet)
			{
				// don't drop pellets while still setting up the level or if the worm has no pellets
				if (!playerWorm.currentGraphComp.isSafe() && playerWorm.HasAFreePellet())
				{
					playerWorm.startDropping();
					playerWorm.dropPellet(false);
					input.inputType = InputType.DropPellet;
					if (globalSettings.recordInput && lastInput != InputType.DropPellet)
					{
						inputList.Add(input);
					}
					lastInput = InputType.DropPellet;
				}
			}
			else
			{
				playerWorm.stopDropping();
				input.inputType = InputType.StopPellet;
				if (globalSettings.recordInput && lastInput != InputType.StopPellet)
				{
					inputList.Add(input);
				}
				lastInput = InputType.StopPellet;
			}
		}

		// Used for outputting input list for the recorded tutorial auto-playthroughs.
		public void WriteInputsToFile(string file)
		{
			// The name is appended to tutorialFilesRoot, and FileMode.Create overwrites any
			// existing file.
			string completeFileLocation = tutorialFilesRoot + file;
			FileStream fileStream = new FileStream(completeFileLocation, FileMode.Create, FileAccess.ReadWrite);
			StreamWriter outStream = new StreamWriter(fileStream);
			for (int i = 0; i < inputList.Count; i++)
			{
				// Each line holds the millisecond timestamp, a tab, then the InputType as its
				// integer value.
				outStream.Write("{0}\t{1}", inputList[i].inputTimeMilliseconds, (int)inputList[i].inputType);
				outStream.WriteLine();
			}
			outStream.Close();
			fileStream.Close();
		}

		public override void Draw(GameTime gameTime)
		{
			// BackToFront sorting means layer depth decides overlap: borders at 0.2 draw over
			// fillers at 0.22, and sprites left at depth 0, such as the chain dialog, draw in
			// front.
			ScreenManager.SpriteBatch.Begin(SpriteSortMode.BackToFront, BlendState.AlphaBlend, null, null, null, null, screenMatrix);
			BackgroundManagement.DrawInBatch(ScreenManager.SpriteBatch, gameTime);
			board.Draw(gameTime, ScreenManager.SpriteBatch);
			particleEffectManager.DrawParticles(ScreenManager.SpriteBatch);
			if (worms != null)
			{
				foreach (Tom aWorm in worms)
				{
					aWorm.Draw(ScreenManager.SpriteBatch, gameTime, screenMatrix);
				}
			}
			foreach (SearchLine sl in board.searchLines)
			{
				sl.Draw(gameTime, ScreenManager.SpriteBatch, screenMatrix);
			}
			foreach (Slug sl in board.slugs)
			{
				sl.Draw(ScreenManager.SpriteBatch, gameTime, screenMatrix);
			}

			// Draws a foreground effect if one is defined. (editable in level data).
			if (board.fgTexture != null)
			{
				ScreenManager.SpriteBatch.Draw(board.fgTexture, Vector2.Zero, board.fgTranspColor);
			}

			if (GlobalSettings.gameMode == GameMode.Puzzle)
			{
				// Alternates every whole second between 0 and 1, driving the blinking of the
				// partial capsule.
				int currentTime = gameTime.TotalGameTime.Seconds % 2;
				Color colorToUse = Color.Red;
				CircuitGame.energycapsule = CircuitGame.energyCapsuleFillers[3];

				// While the displayed amount is at or above the real one (draining), the displayed
				// extent is drawn in red from the white filler, then the real extent in normal
				// colours. While gaining, the real extent is green and the displayed extent uses
				// normal colours.
				if (this.board.CurrentDisplayBarAmount >= this.board.CurrentEnergyBarAmount)
				{
					// The loop includes the count itself, so index count draws the partial capsule
					// through the cropping rectangle, after all full capsules.
					for (int i = 0; i <= board.numberFilledCapsulesDisplay; i++)
					{
						if (i < board.numberFilledCapsulesDisplay)
						{
							ScreenManager.SpriteBatch.Draw(CircuitGame.energycapsule, basePosition + (i * energyWidth) + capsuleBorderPosition, null, colorToUse, 0.0f, capsuleOrigin, 1f, SpriteEffects.None, 0.22f);
						}
						else
						{
							ScreenManager.SpriteBatch.Draw(CircuitGame.energycapsule, basePosition + (i * energyWidth) + capsuleBorderPosition, displayEnergyRectangle, colorToUse, 0f, currentEnergyRectOrigin, 1f, SpriteEffects.None, 0.22f);
						}
					}
					colorToUse = Color.White;
					for (int j = 0; j <= board.numberFilledCapsulesEnergy; j++)
					{
						EnergyCapsuleColor energyCapColor = EnergyCapsuleColor.Normal;
						// Gold is tested first, so an index equal to both goldNumber and
						// silverNumber draws gold.
						if (j == board.goldNumber)
						{
							energyCapColor = EnergyCapsuleColor.Gold;
						}
						else if (j == board.silverNumber)
						{
							energyCapColor = EnergyCapsuleColor.Silver;
						}

						CircuitGame.energycapsule = CircuitGame.energyCapsuleFillers[(int)energyCapColor];
						if (j < board.numberFilledCapsulesEnergy)
						{
							ScreenManager.SpriteBatch.Draw(CircuitGame.energycapsule, basePosition + j * energyWidth + capsuleBorderPosition, null, colorToUse, 0.0f, capsuleOrigin, 1f, SpriteEffects.None, 0.22f);
						}
						else
						{
							// With no full capsules left, the partial capsule flashes red on odd
							// seconds; otherwise any partial capsule after the first uses
							// alternateEnergyColor on odd seconds.
							if (board.numberFilledCapsulesEnergy == 0 && currentTime == 1)
							{
								CircuitGame.energycapsule = CircuitGame.energyCapsuleFillers[3];
								colorToUse = Color.Red;
							} 
							else if(j != 0 && currentTime == 1)
							{
								colorToUse = alternateEnergyColor;
							}
							ScreenManager.SpriteBatch.Draw(CircuitGame.energycapsule, basePosition + j * energyWidth + capsuleBorderPosition, currentEnergyRectangle, colorToUse, 0f, displayEnergyRectOrigin, 1f, SpriteEffects.None, 0.22f);
						}
					}
				}
				else
				{
					colorToUse = Color.Green;
					CircuitGame.energycapsule = CircuitGame.energyCapsuleFillers[3];
					for (int k = 0; k <= board.numberFilledCapsulesEnergy; k++)
					{
						if (k < board.numberFilledCapsulesEnergy)
						{
							ScreenManager.SpriteBatch.Draw(CircuitGame.energycapsule, basePosition + (k * energyWidth) + capsuleBorderPosition, null, colorToUse, 0f, capsuleOrigin, 1f, SpriteEffects.None, 0.22f);
						}
						else
						{
							ScreenManager.SpriteBatch.Draw(CircuitGame.energycapsule, basePosition + (k * energyWidth) + capsuleBorderPosition, currentEnergyRectangle, colorToUse, 0f, displayEnergyRectOrigin, 1f, SpriteEffects.None, 0.22f);
						}
					}
					colorToUse = Color.White;
					for (int l = 0; l <= board.numberFilledCapsulesDisplay; l++)
					{
						EnergyCapsuleColor energyCapColor = EnergyCapsuleColor.Normal;
						if (l == board.goldNumber)
						{
							energyCapColor = EnergyCapsuleColor.Gold;
						}
						else if (l == board.silverNumber)
						{
							energyCapColor = EnergyCapsuleColor.Silver;
						}

						CircuitGame.energycapsule = CircuitGame.energyCapsuleFillers[(int)energyCapColor];
						if (l < board.numberFilledCapsulesDisplay)
						{
							ScreenManager.SpriteBatch.Draw(CircuitGame.energycapsule, basePosition + (l * energyWidth) + capsuleBorderPosition, null, colorToUse, 0.0f, capsuleOrigin, 1f, SpriteEffects.None, 0.22f);
						}
						else
						{
							if (board.numberFilledCapsulesEnergy == 0 && currentTime == 1)
							{
								colorToUse = Color.Red;
								CircuitGame.energycapsule = CircuitGame.energyCapsuleFillers[3];

							}
							else if (l != 0 && currentTime == 1)
							{
								colorToUse = alternateEnergyColor;
							}
							ScreenManager.SpriteBatch.Draw(CircuitGame.energycapsule, basePosition + (l * energyWidth) + capsuleBorderPosition, displayEnergyRectangle, colorToUse, 0f, currentEnergyRectOrigin, 1f, SpriteEffects.None, 0.22f);
						}
					}
				}

				// Ten containers are always drawn, indices 0 to 9, with gold and silver chosen the
				// same way as the fillers.
				for (int m = 0; m <= 9; m++)
				{
					EnergyCapsuleColor energyCapColor = EnergyCapsuleColor.Normal;
					if (m == this.board.goldNumber)
					{
						energyCapColor = EnergyCapsuleColor.Gold;
					}
					else if (m == this.board.silverNumber)
					{
						energyCapColor = EnergyCapsuleColor.Silver;
					}
					CircuitGame.energycapsuleborder = CircuitGame.energyCapsuleContainers[(int)energyCapColor];
					ScreenManager.SpriteBatch.Draw(CircuitGame.energycapsuleborder, basePosition + (m * energyWidth), null, Color.White, 0f, capsuleBorderOrigin, Vector2.One, SpriteEffects.None, 0.2f);
				}
				
				// A jump of more than 20 between displayed and real energy holds the display for
				// 1.5 seconds before easing starts.
				if (!firstDrain && Math.Abs(this.board.CurrentDisplayBarAmount - this.board.CurrentEnergyBarAmount) > 20f)
				{
					energyDrainTimeDelay = 1.5f;
					firstDrain = true;
				}

				if (energyDrainTimeDelay > 0)
				{
					energyDrainTimeDelay -= gameTime.ElapsedGameTime.Milliseconds / 1000.0f;
				}
				else if (this.board.CurrentDisplayBarAmount > this.board.CurrentEnergyBarAmount)
				{
					if (this.board.CurrentDisplayBarAmount - this.board.CurrentEnergyBarAmount <= 5.0f)
					{
						this.board.CurrentDisplayBarAmount = this.board.CurrentEnergyBarAmount;
						firstDrain = false;
					}
					else
					{
						this.board.CurrentDisplayBarAmount -= 5f;
					}
				}
				else if (this.board.CurrentDisplayBarAmount < this.board.CurrentEnergyBarAmount)
				{
					if (this.board.CurrentEnergyBarAmount - this.board.CurrentDisplayBarAmount <= 5.0f)
					{
						this.board.CurrentDisplayBarAmount = this.board.CurrentEnergyBarAmount;
						firstDrain = false;
					}
					else
					{
						this.board.CurrentDisplayBarAmount += 5.0f;
					}
				}

				// Raised here, during drawing, and read by the next Update.
				if (this.board.CurrentEnergyBarAmount <= 0)
				{
					board.energyBarDepleted = true;
				}

				// Shown for chains of 2 or more, and while the board keeps the last chain visible.
				if (board.energyChain >= 2 || board.isShowingLastChain)
				{
					float dialogScale = 1f;
					float dialogAlpha;
					// Fully opaque while the countdown is above 1; below that it fades from 1 to
					// 0.5, for example countdown 0.4 gives 0.7. For the last chain it holds at
					// 0.5, then follows the timer down to 0.
					if (board.energyChainCountdown > 1f)
					{
						dialogAlpha = 1f;
					}
					else if (!board.isShowingLastChain)
					{
						dialogAlpha = board.energyChainCountdown * 0.5f + 0.5f;
					}
					else if (board.showlastChainTimer > 0.5)
					{
						dialogAlpha = 0.5f;
					}
					else
					{
						dialogAlpha = (float)board.showlastChainTimer;
					}

					Color dialogTint = Color.White;
					Color textColor = Color.White;
					byte r = 0, g = 0, b = 0;

					// Each chain length from 2 to 13 has its own tint, chains of 14 or more share
					// the default, and 0 or 1 share the base tint.
					switch (board.energyChain)
					{
						case 0:
						case 1:
							r = 127;
							g = 127;
							b = 127;
							break;
						case 2:
							r = 144;
							g = 237;
							b = 243;
							break;
						case 3:
							r = 112;
							g = 237;
							b = 184;
							break;
						case 4:
							r = 80;
							g = 236;
							b = 124;
							break;
						case 5:
							r = 47;
							g = 236;
							b = 65;
							break;
						case 6:
							r = 15;
							g = 235;
							b = 5;
							break;
						case 7:
							r = 75;
							g = 240;
							b = 4;
							break;
						case 8:
							r = 135;
							g = 245;
							b = 3;
							break;
						case 9:
							r = 195;
							g = 250;
							b = 1;
							break;
						case 10:
							r = 255;
							g = 255;
							b = 0;
							break;
						case 11:
							r = 255;
							g = 226;
							b = 1;
							break;
						case 12:
							r = 255;
							g = 197;
							b = 2;
							break;
						case 13:
							r = 255;
							g = 168;
							b = 2;
							break;
						default:
							r = 255;
							g = 139;
							b = 3;
							break;
					}
					// As the countdown falls the tint is blended toward the chain 0–1 tint; for
					// example countdown 0.4 gives factor 0.6, so a red of 144 becomes 144 − 17 ×
					// 0.6 ≈ 133.
					if (!board.isShowingLastChain && dialogAlpha < 1)
					{
						int _r = 127 - r;
						int _g = 127 - g;
						int _b = 127 - b;
						float _colorRampFactor = 1f - board.energyChainCountdown;
						r = (byte)(r + _r * _colorRampFactor);
						g = (byte)(g + _g * _colorRampFactor);
						b = (byte)(b + _b * _colorRampFactor);
					}
					dialogTint.R = r;
					dialogTint.G = g;
					dialogTint.B = b;
					dialogTint.A = (byte)(255f * dialogAlpha);
					textColor.A = (byte)(255f * dialogAlpha);
					// BlendState.AlphaBlend expects premultiplied colours, so both colours are
					// premultiplied before drawing; the dialog texture takes the plain white
					// colour and the number takes the chain tint.
					dialogTint = CommonGraphicRoutines.PreMultiplyAlpha(dialogTint);
					textColor = CommonGraphicRoutines.PreMultiplyAlpha(textColor);
					ScreenManager.SpriteBatch.Draw(energyChainDialogTexture, energyChainPosition, textColor);
					ScreenManager.SpriteBatch.DrawString(ScreenManager.nuMilitia22Font, currentEnergyChainValue, energyChainValuePosition, dialogTint, 0f, energyChainValueOrigin, dialogScale, SpriteEffects.None, 0f);

				}
				numCapsulesPrev = board.numberFilledCapsulesEnergy;
			}

			ScreenManager.SpriteBatch.End();
			// Fades in proportion to the remaining transition; for example 1 second left of 2
			// gives 127.
			ScreenManager.FadeBackBufferToBlack((int)(255f * boardTransitionTime / boardTransitionTotalTime));
			base.Draw(gameTime);
		}

		public virtual void StartHudEnergize(Color GlowColor)
		{

		}

		/// <summary>
		/// Always returns false.
		/// </summary>
		public bool checkElimationSurvived()
		{
			return false;
		}

		public virtual void wormDied(Tom worm, Vector2 speed)
		{

		}

		public virtual void checkVictoryCondition()
		{


		}

		/// <summary>
		/// Called by GameEndedOnFailure with null; the base version does nothing.
		/// </summary>
		public virtual void SetGameOver(string gameOverMessage)
		{

		}

		/// <summary>
		/// Sets the failure flag and loads gameEndFailureTimer with gameEndFailureDelay; when
		/// asked, it also sets the board's relativeDepthTimer to 1.
		/// </summary>
		public void BeginGameFailure(bool resetRelativeDepth)
		{
			failureOnDirectRTHit = true;
			gameEndFailureTimer = gameEndFailureDelay;
            if (resetRelativeDepth)
            {
                this.board.relativeDepthTimer = 1f;
            }
		}

		private void PauseScreen_QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
		{
			pauseQuitItemSelected = true;
		}

		/// <summary>
		/// Restores isGameActive so losing focus can pause again. Unless quit was chosen, it
		/// reports the first controller slot that is a controller, or was connected at pause, and
		/// is now disconnected with its disconnect event enabled.
		/// </summary>
		private void NewPauseMenu_PopupScreenRemoved(object sender, EventArgs e)
		{
			if(!isGameActive)
			{
				isGameActive = true;
			}
			if (!pauseQuitItemSelected)
			{
				// Check if any controller that was connected when pausing got disconnected while in pause menu
				InputState inputInstance = InputState.GetInstance();
				InputTypeEnum[] _inputTypes = inputInstance.inputTypes;

				for (int i = 0; i < _inputTypes.Length; i++)
				{
					if (_inputTypes[i] == InputTypeEnum.Controller || prePauseMenuControllerState[i])
					{
						int controllerObjIndex = -1;

						if (inputInstance.TryGetControllerObjectByPlayerPosition((PlayerIndex)i, out controllerObjIndex) &&
							inputInstance.controllerObjects[controllerObjIndex].raiseControllerDisconnectedEvent &&
							!inputInstance.controllerObjects[controllerObjIndex].currentGamePadState.IsConnected)
						{
							Messages.ShowControllerDisconnectedMessage((PlayerIndex)i, _inputTypes[i]);
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Raised when a controller is disconnected while in-game (and not paused)
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void EliminationRoomGame_ControllerDisconnected(object sender, ControllerObject.ControllerEventArgs e)
		{
			// Shows the warning only when no warning is already up and the pause menu is not
			// showing, so one disconnect does not stack messages.
			if (!Messages.isControllerDisconectedWarningShowing && !GlobalSettings.isShowingPauseMenu)
			{
				Messages.ShowControllerDisconnectedMessage(e.inputPlayerIndex, e.inputType);
			}
		}

		/// <summary>
		/// Raised when a controller is connected while in-game (but not paused, otherwise handler is unregistered)
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void EliminationRoomGame_ControllerConnected(object sender, ControllerObject.ControllerEventArgs e)
		{
			// Hides the warning only when the reconnected controller belongs to the same player
			// the warning was shown for.
			if (Messages.isControllerDisconectedWarningShowing && Messages.disconnectedPlayerIndex != null && Messages.disconnectedPlayerIndex == e.inputPlayerIndex)
			{
				Messages.HideControllerDisconnectedMessage();
			}
		}
	}
}
