using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using CircuitGame.CGInterfaces;
using static CircuitGame.GameStateData.HostInterface;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;
using CircuitGame.OtherScreens;
using CircuitGame.Transitions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace CircuitGame {
	/// <summary>
	/// One area's schematic map, covering node drawing, glitch effects, the connection line to the
	/// current node and launching levels.
	/// </summary>
	public class AreaMap {
		#region Variables

		public event EventHandler<LevelLoadEventHandler> GameLaunchedEvent;

		private string _title = string.Empty;
		protected AreaMapData areaMapData = AreaMapData.GetInstance();
		protected GlobalSettings globalSettings = GlobalSettings.GetInstance();
		
		//Billboard
		public IBillboardMap SDBillboardMap;

		public bool isEnabled {
			set { SDBillboardMap.IsEnabled = value; }
			// Reads as false when no billboard map was made, but the setter needs SDBillboardMap
			// to be non-null.
			get { return SDBillboardMap != null && SDBillboardMap.IsEnabled; }
		}

		public string title {
			get { return _title; }
			set { _title = value; }
		}
		protected ScreenManager screenManager;
		protected bool markedAsFullySolved = false;
		protected Area area = Area.None;
		protected float medalScale = 1.0f;
		protected bool enableConnectionLines;
		private int lineWidth = 2;
		private bool isLitUp = false;
		private List<Rectangle> lineRectList = new List<Rectangle>();
		private Texture2D pixelTexture;
		private Texture2D connectionDotTexture;
		private Vector2 connectionDotPosition = Vector2.Zero;
		private Vector2 connectionDotOrigin = Vector2.Zero;
		private Color titleColor = new Color(45, 77, 100);
		private Vector2 titlePosition = new Vector2(82, 24);

		private SchematicGlitchEffect schematicGlitchEffect;
		private Random rnd = new Random();
		private double schematicPopDelayMin = 1;
		private double schematicPopDelayMax = 5;
		private double schematicPopTimer;

		private const uint SteamAppId = 0; // placeholder

		#endregion //Variables

		/// <summary>
		/// Returns a friendly string title for users for the given area.
		/// </summary>
		public static string ConvertAreaToFriendlyString(Area area) {
			string rv = string.Empty;
			switch(area) {
				case Area.AreaOne:
					rv = "Pet of Tomorrow";
					break;
				case Area.AreaTwo:
					rv = "Teleporter";
					break;
				case Area.AreaThree:
					rv = "Sidewalk of the Future";
					break;
				case Area.AreaFour:
					rv = "Holo-Suit";
					break;
				case Area.AreaFive:
					rv = "Hydrator";
					break;
				case Area.AreaSix:
					rv = "City of Tomorrow";
					break;
				default:
					rv = area.ToString();
					break;
			}

			return rv;
		}

		public AreaMap(ScreenManager screenManager, Area area) {
			this.screenManager = screenManager;
			this.area = area;


			//Billboard System
			//------------
			
			//Creates a billboard if on current save data, otherwise instanciates it from campaign's current save
			if (DataManagement.CurrentGameData.StoryDataDict != null && DataManagement.CurrentGameData.StoryDataDict.ContainsKey(GlobalSettings.currentCampaignType)) {
				var storyData = DataManagement.CurrentGameData.StoryDataDict[GlobalSettings.currentCampaignType];
				if (!storyData.Exists(this.area)) {
					SDBillboardMap = DataManagement.CurrentGameData.StoryDataDict[GlobalSettings.currentCampaignType].AddAreaMap(this.area);
				} else {
					SDBillboardMap = DataManagement.CurrentGameData.StoryDataDict[GlobalSettings.currentCampaignType].Billboards[this.area];
				}
			}
		}

		//Should be a list of all the assets needed for the map
		public static List<string> GetAssetNameList() {
			//Start with map feature assets.
			List<string> assetNameList = new List<string>() {
				"Map/Schematics/dot",
				"Map/Samplers/header",
			};
			return assetNameList;
		}

		public virtual void LoadContent() {
			// Node 0 is the area's starting node, and a node stored under the area's name takes
			// its place.
			MapNode startNode = areaMapData.areaNodes[area][0];
			//If a map node has been saved to memory (very likely), use it instead.
			object obj = null;
			if (GameState.TryRetrieveStateData(area.ToString(), out obj)) {
				startNode = (MapNode)obj;
			}

			//Set starting node for player(s).
			foreach (byte key in areaMapData.playerAvatars.Keys) {
				areaMapData.playerAvatars[key].MoveToNodeInstant(startNode);
			}

			pixelTexture = new Texture2D(screenManager.GraphicsDevice, 1, 1);
			pixelTexture.SetData(new[] { Color.White });
			connectionDotTexture = BackgroundAssetLoader.GetTexture("Map/Schematics/dot");
			// Centres the dot's origin so it is drawn centred on the connection point.
			connectionDotOrigin.X = connectionDotTexture.Width / 2;
			connectionDotOrigin.Y = connectionDotTexture.Height / 2;

			
			
			//Setup schematic map transition.
			for (int i = 1; i < areaMapData.areaNodes[area].Count; i++) {
				if (areaMapData.areaNodes[area][i].transitionFromLockedToNormal == null) {
					areaMapData.areaNodes[area][i].transitionFromLockedToNormal = new BlinkTransition();
				}
			}


			//Setup random "pop" animation
			schematicGlitchEffect = new SchematicGlitchEffect(screenManager.GraphicsDevice, screenManager.Content);

			ResetGlitchTimer();

		}

		private void ResetGlitchTimer() {
			// The delay is uniform between min and max, so with 1 and 5 a draw of 0.5 gives 3
			// seconds.
			double deltaRand = schematicPopDelayMax- schematicPopDelayMin;
			double rand = rnd.NextDouble();
			schematicPopTimer = schematicPopDelayMin + deltaRand * rand;
		}

		public virtual void Update(GameTime gameTime) {
			//Update stage. Some nodes should be updated here. 
			schematicPopTimer -= gameTime.ElapsedGameTime.TotalSeconds;
			if (schematicPopTimer <= 0) {
				int totalSchematics = areaMapData.areaNodes[area].Count;
				// Any index may be picked, including nodes that do not qualify, and then no glitch
				// plays until the next timer.
				int rand = rnd.Next(0, totalSchematics);

				//If node exists, has been solved and is not current player node
				if (areaMapData.areaNodes[area][rand] != null && areaMapData.areaNodes[area][rand].isSolved && !areaMapData.areaNodes[area][rand].isSelected()) {
					//If node has not SelectedSchematic pull up...
					int randomGlitch = rnd.Next(0, 2);
					switch (randomGlitch) {
						case 0:
							GameAudio.PlaySFX(SFXtracks.SchematicGlitch);
							break;
						case 1:
							GameAudio.PlaySFX(SFXtracks.SchematicGlitch2);
							break;
					}
					schematicGlitchEffect.SetSchematic(rand);

				} //end if node exists and has been solved

				// Resets whether or not a glitch played, so attempts come about every 1 to 5
				// seconds.
				ResetGlitchTimer();
			} //end schematic update counter

			//Update glitch effect in every frame, just in case...
			if (schematicGlitchEffect != null) {
				schematicGlitchEffect.Update(gameTime);
			} //end glitch update

		} //end update function

		public virtual bool HandlePlayerInput(InputState input, PlayerIndex playerIndex, MapCreature playerAvatar, LocalNetworkGamer gamer) {
			PlayerIndex controllingPlayer;

			//Check if the player pressed a button
			if (input.PlayerInputConfirm(true, playerIndex, out controllingPlayer)) {

				// Locked nodes show a message and still use up the input.
				if (playerAvatar.currentMapNode.isLocked) {
					screenManager.AddScreen(new MessageBoxScreen("You need to unlock this level.", false), null);
					return true;
				} else if (playerAvatar.currentMapNode.levelNumberToLoad > 0) {
					//If the node would lead to a level, load the level please.
					areaMapData.activatedNode = playerAvatar.currentMapNode;

					areaMapData.StopTransition();

					// Records the launched level in the billboard state before saving, so the save
					// holds it.
					if (SDBillboardMap != null) {
						SDBillboardMap.States = SDBillboardMap.States.SetValue("LastActivatedLevel", playerAvatar.currentMapNode.levelNumberToLoad);
					}

					DataManagement.Save();

					GameAudio.PlaySFX(SFXtracks.LevelStart2);

					OnGameLaunchedEvent(this, new LevelLoadEventHandler(playerAvatar.currentMapNode.levelNumberToLoad, playerAvatar));
					return true;
				}//end if player clicks on map node which is locked
			}//end if control is valid
			return false;
		}//end HandlePlayerInput

		public virtual void DrawInBatch(SpriteBatch spriteBatch, GameTime gameTime) {
			//We should devote our whole time to drawing the nodes.

			spriteBatch.DrawString(screenManager.futura36BoldFont, title, titlePosition, titleColor);

			//Set up which player is to control the camera.
			byte currentPlayer = globalSettings.activePlayers.GetControllingPlayer();

			//Draw all the nodes. They'll place themselves automatically as per their own code.
			for (int i = 0; i < areaMapData.areaNodes[area].Count; i++) {
				MapNode node = areaMapData.areaNodes[area][i];
				node.Update(gameTime);
				SchematicNode schematicNode = (SchematicNode)node.currentStateNode;
				if (schematicNode != null && schematicNode.texture != null && schematicNode.textureSelected != null) {
					if (!schematicNode.destRect.HasValue) {
						// The current player's node, and every node while lit up, use the selected
						// texture.
						if (areaMapData.playerAvatars[currentPlayer].currentMapNode == node || isLitUp) {
							//Draw the "selected" version.
							spriteBatch.Draw(schematicNode.textureSelected, new Vector2(schematicNode.posXSelected, schematicNode.posYSelected), node.nodeTint);
						} else {
							// Only solved nodes go through the glitch effect, which gets the node
							// index to match the SetSchematic index.
							if (node.isSolved) {

								schematicGlitchEffect.Draw(spriteBatch, schematicNode.texture, new Vector2(schematicNode.posX, schematicNode.posY),
									Vector2.Zero, 1f, 0.0f, 1.0f, SpriteEffects.None, node.nodeTint,
									gameTime, Matrix.Identity, i);
								 
							} else {
								//Draw the regular version.
								spriteBatch.Draw(schematicNode.texture, new Vector2(schematicNode.posX, schematicNode.posY), node.nodeTint);
							}
						}
					} else {
						// When a destination rectangle is set, its size is kept but it is placed
						// at the selected position for both textures.
						Rectangle rect = schematicNode.destRect.Value;
						rect.X = (int)schematicNode.posXSelected;
						rect.Y = (int)schematicNode.posYSelected;

						if (areaMapData.playerAvatars[currentPlayer].currentMapNode == node || isLitUp) {
							//Draw the "selected" version.
							spriteBatch.Draw(schematicNode.textureSelected, rect, node.nodeTint);
						} else {
							//Draw the regular version.
							spriteBatch.Draw(schematicNode.texture, rect, node.nodeTint);
						}
					}
				}//end if schematic is not null
			}//end for each node

			// Lines are hidden while the schematics are lit up.
			if (enableConnectionLines && !isLitUp) {
				DrawLines(spriteBatch);
			}
		}//end function DrawInBatch

		private void DrawLines(SpriteBatch spriteBatch) {
			//Non-critical, but the line drawing should be separated from the nodes since
			//the nodes are drawn twice (sometimes)!
			foreach (Rectangle r in lineRectList) {
				// Lines and dot take the tint of the first avatar's current node, and the dot is
				// drawn once per rectangle at the same spot.
				spriteBatch.Draw(pixelTexture, r, areaMapData.playerAvatars[areaMapData.playerAvatars.ElementAt(0).Key].currentMapNode.nodeTint);
				spriteBatch.Draw(connectionDotTexture, connectionDotPosition, null, areaMapData.playerAvatars[areaMapData.playerAvatars.ElementAt(0).Key].currentMapNode.nodeTint, 0.0f, connectionDotOrigin, 1.0f, SpriteEffects.None, 0.0f);
			}
		}

		protected void OnGameLaunchedEvent(object sender, LevelLoadEventHandler e) {
			if (GameLaunchedEvent != null) {
				GameLaunchedEvent(sender, e);
			}
		}

		/// <summary>
		/// Node 0 is excluded, and a skipped node counts as done.
		/// </summary>
		public bool IsFullySolved() {
			try {
				if (!this.markedAsFullySolved) {
					for (int i = 1; i < areaMapData.areaNodes[area].Count; i++) {
						if (!areaMapData.areaNodes[area][i].isSolved && !areaMapData.areaNodes[area][i].isSkipped) {
							return false;
						}
					}
					// Once true, the result is cached and the nodes are not checked again.
					this.markedAsFullySolved = true;
				}
				return true;
			} catch(Exception) {
				throw;
			}
			
		}
		//Same check as IsFullySolved, but with the skip case removed.
		public bool IsFullySolvedNoSkips() {
			try {
				// The nodes are always checked, since a cached true from IsFullySolved may include skipped nodes.
				for (int i = 1; i < areaMapData.areaNodes[area].Count; i++) {
					if (!areaMapData.areaNodes[area][i].isSolved) {
						return false;
					}
				}
				return true;
			} catch(Exception) {
				throw;
			}
		}

		/// <summary>
		/// Uses the first avatar's node.
		/// </summary>
		public void PostNodeChange() {
			PostNodeChange(areaMapData.playerAvatars.ElementAt(0).Value.currentMapNode);
		}

		public void PostNodeChange(MapNode specifiedMapNode) {
			// Needs connectionPoint to have a value when lines are enabled.
			if (enableConnectionLines) {
				List<Vector2> lineList = new List<Vector2>();
				//First, make a hook thing out of the rectangular outline.
				//Do the lines first because the dot will draw on top of them.
				Vector2 averageNodePos = specifiedMapNode.connectionPoint.Value;
				// Builds a path from the node across to x 900, then to y 250, then across to x 945
				// minus lineWidth. A node at (300,100) gives (900,100), (900,250) and (943,250).
				Vector2 startPoint = Vector2.Add(averageNodePos, new Vector2(900 - averageNodePos.X, 0.0f));
				Vector2 midPoint = Vector2.Add(startPoint, new Vector2(0.0f, 250 - startPoint.Y));
				Vector2 endPoint = Vector2.Add(midPoint, new Vector2(945 - midPoint.X, 0.0f));
				endPoint.X -= lineWidth;
				// Points are added in pairs, one pair per segment, as BuildLineRectangles expects.
				lineList.Add(averageNodePos);
				lineList.Add(startPoint);
				lineList.Add(startPoint);
				lineList.Add(midPoint);
				lineList.Add(midPoint);
				lineList.Add(endPoint);
				BuildLineRectangles(lineList);
				connectionDotPosition = averageNodePos;
			}
		}//end function PostNodeChange

		public void LightUpSchematics() {
			for (int i = 0; i < areaMapData.areaNodes[area].Count; i++) {

				areaMapData.areaNodes[area][i].stateLikeSelected = true;
			}
			isLitUp = true;
		}

		public void DimSchematics() {
			for (int i = 0; i < areaMapData.areaNodes[area].Count; i++) {

				areaMapData.areaNodes[area][i].stateLikeSelected = false;
			}
			isLitUp = false;
		}

		private void BuildLineRectangles(List<Vector2> vectorList) {
			// Expects an even count, since an odd count would index past the end.
			lineRectList = new List<Rectangle>(vectorList.Count / 2);
			int count = vectorList.Count;
			Rectangle rect = new Rectangle();

			//Chances are that it's 2.
			//Note that it's "x + 2" because we're taking two vectors each time and making a rectangle of those two vectors.
			for (int i = 0; i < count; i += 2) {
				int vector1x = (int)vectorList[i].X;
				int vector2x = (int)vectorList[i + 1].X;
				int vector1y = (int)vectorList[i].Y;
				int vector2y = (int)vectorList[i + 1].Y;

				//Force a new rectangle in case we missed a particular area.
				rect.X = (int)vectorList[i].X;
				rect.Y = (int)vectorList[i].Y;
				rect.Width = lineWidth;
				rect.Height = lineWidth;

				//Do the horizontal lines first.
				if (vector1x != vector2x) {
					if (vector1x < vector2x) {
						rect.X = vector1x;
						rect.Width = vector2x - vector1x;
					} else {
						rect.X = vector2x;
						rect.Width = vector1x - vector2x;
					}
					//Ok, a normal rectangle's width is 0. So for some reason, we need extra.
					rect.Width += lineWidth;

					rect.Y = vector1y;
					if (lineWidth > 1) {
						// Centres the bar thickness on the line, so y 100 with width 2 starts at
						// 99.
						rect.Y -= (lineWidth / 2);
					}
				} else {
					rect.X = vector1x;
					if (vector1y > vector2y) {
						rect.Y = vector2y;
						rect.Height = vector1y - vector2y;
					} else {
						rect.Y = vector1y;
						rect.Height = vector2y - vector1y;
					}
					if (lineWidth > 1) {
						// Shifts the vertical bar up by half the width, matching the horizontal
						// ones, and the added height covers the joint.
						rect.Y -= (lineWidth / 2);
					}
					rect.Height += lineWidth;
				}

				lineRectList.Add(rect);
			}
		}//end function BuildLineRectangles

		private static void OpenStorePage(object sender, PlayerIndexEventArgs e) {
			if (GlobalSettings.gameHostType == GameHostTypeEnum.Steam) {
				if (Steam.AVNTIsOverlayEnabled()) {
					Steam.OpenFullGameStorePage(SteamAppId);
					return;
				}
				CommonNetworkRoutines.OpenWebsite("http://store.steampowered.com/app/" + SteamAppId + "/");
				return;
			}
			CommonNetworkRoutines.OpenWebsite("http://www.game-site.example/");
		}
	}//end class AreaMap

	/// <summary>
	/// A class representing Game Pad events.
	/// </summary>
	public class GamePadEventHandler : EventArgs {
		private PlayerIndex _playerIndex;
		public PlayerIndex playerIndex { get { return _playerIndex; } private set { _playerIndex = value; } }

		public GamePadEventHandler(PlayerIndex playerIndex) {
			this.playerIndex = playerIndex;
		}
	}

	/// <summary>
	/// Adds the thumbstick direction to the player index.
	/// </summary>
	public class ThumbstickDirectionEventHandler : GamePadEventHandler {

		private TriggerDirectionStateEnum _TSDirection;
		public TriggerDirectionStateEnum TSDirection { get { return _TSDirection; } private set { _TSDirection = value; } }

		public ThumbstickDirectionEventHandler(PlayerIndex playerIndex, TriggerDirectionStateEnum TSDirection)
			: base(playerIndex) {
			this.TSDirection = TSDirection;
		}
	}
}
