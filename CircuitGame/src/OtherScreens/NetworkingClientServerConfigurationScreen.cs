/*
 * Lets a player choose to host or join a networked game, then carries every message between host
 * and clients over TCP. HandleInput drives a state machine held in currentNetworkState. From None
 * the player picks Host or Client. The host binds one listening HostObject per free port, and an
 * accepted client's socket lands in that listener's clientDO. The client edits an IP and port,
 * connects, opens its own listener and sends that port so the host can connect back; each link
 * thus uses one socket per direction. Incoming bytes reach ReceiveDone, which decodes a
 * MessageObject header and routes it by message type, sub-type and current state to screens
 * reached through CommonScreenLoads, while Talk, TalkToClient and BroadcastMessageToClients send,
 * and the nested structs encode game state in a fixed field order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using CircuitGame.HelperRoutines;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Xna.Framework.Storage;
using System.IO;

namespace CircuitGame.OtherScreens
{
	/// <summary>
	/// This screen provides network related game starting options.
	/// </summary>
	public class NetworkingClientServerConfigurationScreen : GameScreen
	{
		/// <summary>
		/// Size of every receive buffer and of each BeginReceive read. ReceiveDone treats a read
		/// shorter than this as the end of a message and a full-length read as a message that
		/// continues in the next read.
		/// </summary>
		public const int DATACHUNK_SIZE = 2048;
		/// <summary>
		/// Instance handed out by GetInstance. The constructor overwrites it, so after two
		/// constructions GetInstance returns the second one, not the first.
		/// </summary>
		private static NetworkingClientServerConfigurationScreen NCSCScreen;
		/// <summary>
		/// Counter shared by every instance. Only SerializeMessage advances it; the socket send
		/// paths do not use it.
		/// </summary>
		private static int MessageID = 0;
		private GlobalSettings globalSettings = null;
		private ScreenManager screenManager = null;
		/// <summary>
		/// Choice shown in the None state, flipped by Left or Right; true means Host and false
		/// means Client.
		/// </summary>
		private bool isHostToggle = true;
		/// <summary>
		/// Chooses which input branch runs, what Draw shows and how ReceiveDone routes each
		/// message. Socket callbacks read and write it as well as the game loop.
		/// </summary>
		private NetworkStateEnum currentNetworkState = NetworkStateEnum.None;
		/// <summary>
		/// Only seeds the two endpoints built in the ClientReadyToConnectToHost step. Both get
		/// other addresses before any socket connects with them.
		/// </summary>
		private IPAddress ipAddress = IPAddress.Parse("192.168.1.5");
		/// <summary>
		/// Host side: one entry per listening port that bound successfully. Update removes entries
		/// whose client dropped, and Talk sends through each entry's hostToClientDO.
		/// </summary>
		private List<HostObject> hostObjectList = new List<HostObject>();
		/// <summary>
		/// Host side: accepted clients keyed by the player index given to them in
		/// AcceptNewClientDone. TalkToClient looks clients up here, and BroadcastMessageToClients
		/// walks every entry.
		/// </summary>
		private Dictionary<PlayerIndex, HostObject> clientDict = new Dictionary<PlayerIndex, HostObject>();
		/// <summary>
		/// Client side listener that the host connects back to. ConnectToHostDone builds a fresh
		/// socket, binds it to the first free client port and starts accepting on it.
		/// </summary>
		private Socket tcpClientHost;
		/// <summary>
		/// Parallel to MessageList: entry i is the offset at which Draw places message i.
		/// AddOutputMessage appends to both lists together, so their counts stay equal.
		/// </summary>
		private List<Vector2> MessagePositionList = new List<Vector2>();
		private List<string> MessageList = new List<string>();
		/// <summary>
		/// Ports the host tries to bind, in order. The client also cycles through them as presets
		/// with Left and Right, and the first one is the default port of the host endpoint.
		/// </summary>
		private int[] hostPortArray = new int[] { 9999, 10000, 10001, 10002, 10003, 10004, 10005, 10006, 10007, 10008, 10009 };
		/// <summary>
		/// Ports the client tries, in order, when it binds the listener the host will connect back
		/// to.
		/// </summary>
		private int[] clientPortArray = new int[] { 11000, 11001, 11002, 11003, 11004, 11005, 11006, 11007, 11008, 11009, 11010 };
		/// <summary>
		/// Last player index given to an accepted client. It starts at 0 because the host is
		/// PlayerIndex.One, so the first client gets 1, which is PlayerIndex.Two.
		/// </summary>
		private int lastPlayerIndex = 0;
		/// <summary>
		/// Client side: its clientDO socket connects to the host and carries everything the client
		/// sends.
		/// </summary>
		private HostObject clientHostObject = new HostObject();
		/// <summary>
		/// Host IP text the client edits in ClientConfigureHostSettings. Initialize replaces it
		/// with this machine's address when one is found, and it is parsed only when the client
		/// connects.
		/// </summary>
		private string hostIP = "127.0.0.1";
		/// <summary>
		/// Port kept as text so typing can build it one digit at a time. The default is the first
		/// entry of hostPortArray.
		/// </summary>
		private string hostPort = "9999";
		/// <summary>
		/// Which settings line is selected: 0 is the IP line and 1 is the port line.
		/// </summary>
		private int _configOptionIndex = 0;
		/// <summary>
		/// False until the first typed character on the selected line. That first character clears
		/// the old text, and the characters after it append.
		/// </summary>
		private bool currentSettingChanging = false;
		/// <summary>
		/// Chat line being typed. Only the letters A to Z and space are ever appended to it.
		/// </summary>
		private StringBuilder chatSB = new StringBuilder();
		/// <summary>
		/// Key accepted on the frame it went down. A held key is not repeated until it is released
		/// and this field is reset to None.
		/// </summary>
		private Keys lastKeyPressed = Keys.None;
		/// <summary>
		/// Position in hostPortArray for the Left/Right port presets; it wraps at both ends.
		/// </summary>
		private int hostPreConfigPostIndex = 0;
		/// <summary>
		/// Index the host assigned to this client, taken from the ClientPlayerInfo message.
		/// </summary>
		private PlayerIndex clientPlayerIndex;
		/// <summary>
		/// Event sub-types held by QueueMessage until FlushQueuedMessages broadcasts them.
		/// </summary>
		private Queue<EventMessageData> queuedEventMessages = new Queue<EventMessageData>();

		/// <summary>
		/// Moving to another line resets currentSettingChanging, so typing on the newly selected
		/// line replaces its text instead of appending. Setting the same value leaves the flag as
		/// it is.
		/// </summary>
		private int configOptionIndex
		{
			get { return _configOptionIndex; }
			set
			{
				if (_configOptionIndex != value)
				{
					currentSettingChanging = false;
				}
				_configOptionIndex = value;
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		public NetworkingClientServerConfigurationScreen()
		{
			// Caches the shared settings and screen manager singletons that Draw and the menu
			// transitions use.
			this.globalSettings = GlobalSettings.GetInstance();
			this.screenManager = ScreenManager.GetInstance();
			NCSCScreen = this;
		}

		/// <summary>
		/// Gets an instance of the NetworkingClientServerConfigurationScreen.
		/// </summary>
		public static NetworkingClientServerConfigurationScreen GetInstance()
		{
			// Creates the screen on first use; the constructor itself stores the new instance in
			// NCSCScreen.
			if (NCSCScreen == null)
			{
				NCSCScreen = new NetworkingClientServerConfigurationScreen();
			}

			return NCSCScreen;
		}

		/// <summary>
		/// Pre-fills the host IP text with this machine's local address. When no address is found,
		/// the default text stays.
		/// </summary>
		public override void Initialize()
		{
			IPAddress localIP = null;
			if (CommonNetworkRoutines.TryGetLocalIP(out localIP))
			{
				this.hostIP = localIP.ToString();
			}

			base.Initialize();
		}

		/// <summary>
		/// Handles user input for starting a game.
		/// </summary>
		public override void HandleInput(InputState input)
		{
			// Default value for the out parameters below; each input check that reports a press
			// overwrites it with the player who pressed.
			PlayerIndex playerIndex = PlayerIndex.One;

			switch (this.currentNetworkState)
			{
				#region None
				// First state. Left or Right flips Host/Client, Cancel goes back to the main menu
				// as a single local player, and Confirm acts on the current choice.
				case NetworkStateEnum.None:
					//wrap the input handling in a try/catch so that we don't have to fully test out everything we
					//are checking the input for...
					try
					{
						//check for player input
						if ((input.PlayerInputLeft(true) == true) ||
							 (input.PlayerInputRight(true) == true))
						{
							//toggle our Host/Client option 
							this.isHostToggle = !this.isHostToggle;
						}
						else if (input.PlayerInputCancel(true, null, out playerIndex) == true)
						{
							//remove the screen and take us back to the main menu
							this.ScreenManager.RemoveScreen(this);
							// Restores a one-player setup before the main menu loads.
							globalSettings.activePlayers.AddPlayer(0);
							GlobalSettings.numPlayers = 1;
							CommonScreenLoads.LoadMainMenu(this.ScreenManager);
						}
						else if (input.PlayerInputConfirm(true, null, out playerIndex))
						{
							// Host branch: bind listeners and start the game at once, so clients
							// join while the host is already in it.
							if (this.isHostToggle == true)
							{
								//Host is *ALWAYS* playerIndex = 0

								//do whatever we need to do to be the host
								IPAddress localIP = null;
								// A local address is required to bind. The endpoint starts with
								// the first host port and is retargeted on each pass of the loop
								// below.
								if (CommonNetworkRoutines.TryGetLocalIP(out localIP))
								{
									//test out the first port to start with
									IPEndPoint ipEndPoint = new IPEndPoint(localIP, this.hostPortArray[0]);
									AddOutputMessage("Host IP: " + ipEndPoint.Address.ToString());

									//found a local IP address, now try to bind each port...
									bool connectedSuccessfully = false;
									// Tries every port in hostPortArray and does not stop at the
									// first success. Each port that binds gets its own HostObject
									// and accept loop; for example, if all eleven bind, eleven
									// listeners accept clients.
									for (int i = 0, iLimit = this.hostPortArray.Length; i < iLimit; i++)
									{
										ipEndPoint.Port = this.hostPortArray[i];
										if (StartListening(ref ipEndPoint) == true)
										{
											connectedSuccessfully = true;
											AddOutputMessage("Listening on " + ipEndPoint.Port);
										}
									}

									// One bound port is enough to host; the state becomes Host and
									// the territory battle game starts with the host as
									// PlayerIndex.One.
									if (connectedSuccessfully == true)
									{
										this.currentNetworkState = NetworkStateEnum.Host;
										CommonScreenLoads.StartTerritoryGame(playerIndex, TerritoryMode.Battle, true, true, PlayerIndex.One);
									}
									else
									{
										AddOutputMessage("Couldn't open a port for the Host!  This is bad...restart game, and debug to fix :)");
									}
								}
								else
								{
									AddOutputMessage("Couldn't get the local IP address.");
								}
							}
							else
							{
								//this is a client
								this.currentNetworkState = NetworkStateEnum.ClientConfigureHostSettings;
								// Selects the IP line. The property clears currentSettingChanging
								// only if the index actually changes.
								this.configOptionIndex = 0;
							}
						}
					}
					catch (Exception ex)
					{
						// Failures here are only logged. The state keeps whatever value it had
						// when the exception was thrown, so a failure before it changed leaves the
						// player in None to try again.
						Debug.WriteLine(ex.ToString());
					}
					break;
				#endregion
				#region Host
				// Host state. Space sends a test chat line to every client, Ctrl+C enters chat
				// mode and tells the clients to do the same, and Ctrl+P starts the game again.
				case NetworkStateEnum.Host:
					//here we handle user inputs while in a hosting state
					if (input.IsKeyPress(true, Keys.Space, null, out playerIndex) == true)
					{
						//maybe we send a message to the client
						Talk(MessageTypeEnum.Chat, Encoding.ASCII.GetBytes("Message from Host"), PlayerIndex.One);
					}
					else if (input.IsKeyPress(false, Keys.LeftControl, null, out playerIndex) == true)
					{
						//start a chat with all clients
						if (input.IsKeyPress(true, Keys.C, null, out playerIndex) == true)
						{
							//disable mouse control for clients...
							this.currentNetworkState = NetworkStateEnum.HostChat;
							this.chatSB.Clear();
							// Empty payload. A client in the Client state switches to ClientChat
							// when ReceiveDone sees EnableClientChat.
							Talk(MessageTypeEnum.System, SubMessageTypeEnum.EnableClientChat, Encoding.ASCII.GetBytes(string.Empty), playerIndex);
						}
						else if (input.IsKeyPress(true, Keys.P, null, out playerIndex) == true)
						{
							CommonScreenLoads.StartTerritoryGame(playerIndex, TerritoryMode.Battle, true, true, PlayerIndex.One);
						}
					}
					break;
				#endregion
				#region ClientConfigureHostSettings
				// Client is editing the host IP and port. Up/Down selects the line, Left/Right
				// cycles port presets, Cancel clears the line, digits and periods type, and
				// Confirm moves on.
				case NetworkStateEnum.ClientConfigureHostSettings:
					//here we handle user inputs while the client is configuring the Host IP address
					if (input.PlayerInputConfirm(true, null, out playerIndex))
					{
						// Confirm only changes state. The connection attempt runs on the next
						// HandleInput call, in the ClientReadyToConnectToHost branch.
						this.currentNetworkState = NetworkStateEnum.ClientReadyToConnectToHost;
					}
					else
					{
						//adjust configOptionIndex
						if (input.PlayerInputDown(true))
						{
							// There are two lines, so Down wraps from the port line back to the IP
							// line: 1 + 1 = 2 is greater than 1, which gives 0.
							this.configOptionIndex++;
							if (this.configOptionIndex > 1)
							{
								this.configOptionIndex = 0;
							}
						}
						else if (input.PlayerInputUp(true))
						{
							// Up wraps the other way: 0 - 1 = -1 is less than 0, which gives 1.
							this.configOptionIndex--;
							if (this.configOptionIndex < 0)
							{
								this.configOptionIndex = 1;
							}
						}
						else if (input.PlayerInputCancel(true, null, out playerIndex))
						{
							//cancel is now being used to clear the setting line
							if (this.configOptionIndex == 0)
							{
								// Cancel empties only the selected line's text; the other line
								// keeps its value.
								this.hostIP = string.Empty;
							}
							else
							{
								this.hostPort = string.Empty;
							}
						}
						else
						{
							// Left and Right act only on the port line, stepping through the
							// hostPortArray presets.
							if ((this.configOptionIndex == 1) && (input.PlayerInputLeft(true)))
							{
								// Stepping left from index 0 wraps to the last preset, index 10 of
								// the eleven ports.
								this.hostPreConfigPostIndex--;
								if (this.hostPreConfigPostIndex < 0)
								{
									this.hostPreConfigPostIndex = this.hostPortArray.Length - 1;
								}
								this.hostPort = this.hostPortArray[this.hostPreConfigPostIndex].ToString();
								// Clearing the flag makes the next typed digit replace the preset
								// instead of appending to it, for example typing 8 after a preset
								// gives "8".
								this.currentSettingChanging = false;
							}
							else if ((this.configOptionIndex == 1) && (input.PlayerInputRight(true)))
							{
								// Stepping right past index 10 wraps back to index 0.
								this.hostPreConfigPostIndex++;
								if (this.hostPreConfigPostIndex >= this.hostPortArray.Length)
								{
									this.hostPreConfigPostIndex = 0;
								}
								this.hostPort = this.hostPortArray[this.hostPreConfigPostIndex].ToString();
								this.currentSettingChanging = false;
							}
							else
							{
								// Reads the first keyboard's state directly. Only a frame with
								// exactly one key down is considered, so key combinations type
								// nothing.
								Keys[] pressedKeys = input.CurrentKeyboardStates[(int)PlayerIndex.One].GetPressedKeys();
								// Once the input state no longer reports the remembered key, it is
								// forgotten, so the same character can be typed twice in a row
								// after a release.
								if (this.lastKeyPressed != Keys.None)
								{
									if (input.IsKeyPress(false, this.lastKeyPressed, null, out playerIndex) == false)
									{
										this.lastKeyPressed = Keys.None;
									}
								}

								// Needs a single key that differs from the one remembered from
								// earlier frames, which stops a held key from repeating every
								// frame.
								if ((pressedKeys.Length == 1) && (pressedKeys[0] != this.lastKeyPressed))
								{
									// Accepts top-row digits, keypad digits and both period keys;
									// any other key is ignored.
									if (((pressedKeys[0] >= Keys.D0) && (pressedKeys[0] <= Keys.D9)) ||
										 ((pressedKeys[0] >= Keys.NumPad0) && (pressedKeys[0] <= Keys.NumPad9) || 
										 pressedKeys[0] == Keys.OemPeriod || pressedKeys[0] == Keys.Decimal))
									{
										string testString = string.Empty;
										if ((pressedKeys[0] != Keys.OemPeriod) && (pressedKeys[0] != Keys.Decimal))
										{
											// A digit key's enum name ends in its digit, so the
											// last character is taken: D7 gives "7" and NumPad3
											// gives "3".
											testString = pressedKeys[0].ToString().Substring(pressedKeys[0].ToString().Length - 1);
										}
										else
										{
											testString = ".";
										}

										// The first character typed on a line replaces that line's
										// old text.
										if (this.currentSettingChanging == false)
										{
											if (this.configOptionIndex == 0)
											{
												this.hostIP = string.Empty;
											}
											else
											{
												this.hostPort = string.Empty;
											}

											this.currentSettingChanging = true;
										}

										if (this.configOptionIndex == 0)
										{
											// IP text is capped at 16 characters, which leaves
											// room for a dotted IPv4 address of at most 15.
											if (this.hostIP.Length < 16)
											{
												this.hostIP += testString;
											}
										}
										else
										{
											// The port line takes digits only, at most five,
											// enough for 65535; a typed period is dropped there.
											if ((testString != ".") && (this.hostPort.Length < 5))
											{
												this.hostPort += testString;
											}
										}

										// Remembers the accepted key so it is not typed again
										// while held.
										this.lastKeyPressed = pressedKeys[0];
									}
								}
							}
						}
					}

					break;
				#endregion
				#region ClientReadyToConnectToHost
				// Runs on the HandleInput call after Confirm. It validates the typed IP, applies
				// the typed port if valid, starts an asynchronous connect and moves to
				// ClientWaitingForHost or back to editing.
				case NetworkStateEnum.ClientReadyToConnectToHost:
					//here we handle checking connection availabilty
					//so we initialize a tcp Socket to connect with...
					IPEndPoint clientIPEndPoint = new IPEndPoint(this.ipAddress, this.clientPortArray[0]);
					IPEndPoint hostIPEndPoint = new IPEndPoint(this.ipAddress, this.hostPortArray[0]);
					// ConnectToHostDone later replaces this socket with a new one before binding.
					this.tcpClientHost = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

					//which clientPort is open...
					bool clientPortIsOpen = false;
					int iLimit2 = this.clientPortArray.Length;

					//now loop through port numbers and see if we can finally use one...
					//since we are the client, we want to try this.clientPortArray[i-n] ports for a local endPoint
					clientIPEndPoint.Address = IPAddress.Parse("127.0.0.1");
					clientIPEndPoint.Port = this.clientPortArray[0];

					for (int i = 0; i < iLimit2; i++)
					{
						try
						{
							//set the port number to be one we can test
							clientIPEndPoint.Port = this.clientPortArray[i];

							//cool, we have found a port that will work, so we don't need to look any more at the moment...
							clientPortIsOpen = true;
							break;
						}
						catch (Exception ex)
						{
							Debug.WriteLine(ex.ToString());
							//this port is already open...so we want to test another one...
							continue;
						}
					}

					if (clientPortIsOpen)
					{
						//if we we can open a port, we want to try to connect to the hostIP...
						clientPortIsOpen = false;

						//now lets test the parsing ability
						IPAddress test;
						// Only a literal IP address passes TryParse; a host name fails here and
						// sends the player back to editing.
						if (IPAddress.TryParse(this.hostIP, out test))
						{
							//change the endpoint before we try connecting
							hostIPEndPoint.Address = test;

							int parsedPort;
							// A port that is not a number or lies outside the valid range keeps
							// the endpoint's default, the first host port. For example, "70000"
							// fails the range check and the default port is used.
							if (int.TryParse(this.hostPort, out parsedPort) && (parsedPort >= IPEndPoint.MinPort) && (parsedPort <= IPEndPoint.MaxPort))
							{
								hostIPEndPoint.Port = parsedPort;
							}

							//from this point on, we will keep around the initialized clientHostObject and create any needed Sockets...
							this.clientHostObject.clientDO.workSocket.BeginConnect(hostIPEndPoint, new AsyncCallback(ConnectToHostDone), this.clientHostObject);

							// BeginConnect above returns at once. ConnectToHostDone completes it
							// later, and a failure there puts the state back to
							// ClientConfigureHostSettings.
							AddOutputMessage("Connecting To: " + hostIPEndPoint.ToString());
							
							//we're ok to wait for the host to connect...
							clientPortIsOpen = true;
						}
						else
						{
							AddOutputMessage("'" + this.hostIP + "' is an invalid IP or DNS.");
						}
					}
					else
					{
						AddOutputMessage("Unable to Connect to Host");
					}

					// Waiting for the host lets ReceiveDone act on ClientPlayerInfo. Any failure
					// in this step returns to editing so another IP or port can be tried.
					if (clientPortIsOpen == true)
					{
						//now wait for the host to connect back...
						this.currentNetworkState = NetworkStateEnum.ClientWaitingForHost;
					}
					else
					{
						//otherwise, go back to resetting the host configuration
						//let the user pick another IP/Port
						this.currentNetworkState = NetworkStateEnum.ClientConfigureHostSettings;
					}
					break;
				#endregion
				#region Client
				// Client state. Space and the four directions send chat text to the host, Ctrl+C
				// enters chat mode locally, and Ctrl+P starts the game on the client side.
				case NetworkStateEnum.Client:
					//here we handle user inputs while in a client state
					if (input.IsKeyPress(true, Keys.Space, null, out playerIndex) == true)
					{
						//send a message to the host
						Talk(MessageTypeEnum.Chat, Encoding.ASCII.GetBytes("Message from Client"), playerIndex);
					}
					else if (input.PlayerInputDown(true))
					{
						//send this message back to the host
						Talk(MessageTypeEnum.Chat, Encoding.ASCII.GetBytes("Down"), playerIndex);
					}
					else if (input.PlayerInputUp(true))
					{
						//send this message back to the host
						Talk(MessageTypeEnum.Chat, Encoding.ASCII.GetBytes("Up"), playerIndex);
					}
					else if (input.PlayerInputLeft(true))
					{
						//send this message back to the host
						Talk(MessageTypeEnum.Chat, Encoding.ASCII.GetBytes("Left"), playerIndex);
					}
					else if (input.PlayerInputRight(true))
					{
						//send this message back to the host
						Talk(MessageTypeEnum.Chat, Encoding.ASCII.GetBytes("Right"), playerIndex);
					}
					else if (input.IsKeyPress(false, Keys.LeftControl, null, out playerIndex) == true)
					{
						if (input.IsKeyPress(true, Keys.C, null, out playerIndex) == true)
						{
							//host is starting a chat with everyone
							//disable mouse control for clients...
							this.currentNetworkState = NetworkStateEnum.ClientChat;
							this.chatSB.Clear();
						}
						else if (input.IsKeyPress(true, Keys.P, null, out playerIndex) == true)
						{
							// Starts the territory battle game in its client role.
							CommonScreenLoads.StartTerritoryGame(playerIndex, TerritoryMode.Battle, true, false, PlayerIndex.Two);
						}
					}
					break;
				#endregion
				#region Chat
				// Both chat states share typing and sending; only leaving chat differs, since the
				// host also tells the clients to leave it.
				case NetworkStateEnum.HostChat:
				case NetworkStateEnum.ClientChat:
					if (input.IsKeyPress(false, Keys.LeftControl, null, out playerIndex) == true)
					{
						//check to see if we are disabling chat
						if (input.IsKeyPress(true, Keys.C, null, out playerIndex) == true)
						{
							if (this.currentNetworkState == NetworkStateEnum.ClientChat)
							{
								//host has done something special to renable mouse control...
								this.currentNetworkState = NetworkStateEnum.Client;
							}
							else if (this.currentNetworkState == NetworkStateEnum.HostChat)
							{
								//host has done something special to renable mouse control...
								this.currentNetworkState = NetworkStateEnum.Host;

								//tell the client's to also renable mouse control...
								Talk(MessageTypeEnum.System, SubMessageTypeEnum.DisableClientChat, Encoding.ASCII.GetBytes(string.Empty), PlayerIndex.One);
							}
							// This break leaves the whole switch, so the typing code below is
							// skipped for the frame in which chat is left.
							break;
						}
					}

					// Confirm echoes the typed line locally and sends it; an empty line is neither
					// shown nor sent.
					if (input.PlayerInputConfirm(true, null, out playerIndex))
					{
						if (this.chatSB.Length > 0)
						{
							string hostString = "";
							AddOutputMessage("Self: " + this.chatSB.ToString());
							//send chat text to all clients/host as needed...
							if (this.currentNetworkState == NetworkStateEnum.HostChat)
							{
								// Host lines carry this prefix. A client's line gets its sender's
								// endpoint as prefix when the host relays it in ReceiveDone.
								hostString = "HOST: ";
							}
							// Talk picks the host or client sockets from the current state.
							Talk(MessageTypeEnum.Chat, Encoding.ASCII.GetBytes(hostString + this.chatSB.ToString()), playerIndex);
							this.chatSB.Clear();
						}
					}
					else
					{
						// Same single-key handling as the settings editor, but only letters and
						// space are typed here.
						Keys[] pressedKeys = input.CurrentKeyboardStates[(int)PlayerIndex.One].GetPressedKeys();
						if (this.lastKeyPressed != Keys.None)
						{
							if (input.IsKeyPress(false, this.lastKeyPressed, null, out playerIndex) == false)
							{
								this.lastKeyPressed = Keys.None;
							}
						}

						if ((pressedKeys.Length == 1) && (pressedKeys[0] != this.lastKeyPressed))
						{
							if (((pressedKeys[0] >= Keys.A) && (pressedKeys[0] <= Keys.Z)) ||
								 (pressedKeys[0] == Keys.Space))
							{
								string letter = string.Empty;
								if ((pressedKeys[0] >= Keys.A) && (pressedKeys[0] <= Keys.Z))
								{
									// A letter key's enum name is the upper-case letter itself, so
									// Keys.H appends "H".
									letter = pressedKeys[0].ToString();
								}
								else
								{
									letter = " ";
								}

								this.chatSB.Append(letter);

								this.lastKeyPressed = pressedKeys[0];
							}
						}
					}
					break;
				#endregion
			}

			base.HandleInput(input);
		}

		/// <summary>
		/// On the host, each frame checks every listener's client socket and recycles those whose
		/// client has disconnected. This runs only in the Host state, so the check pauses while in
		/// HostChat.
		/// </summary>
		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			if (this.currentNetworkState == NetworkStateEnum.Host)
			{
				//do we have anyone DC's from this point
				//we can remove them from the clientDictionary too...
				if (this.hostObjectList != null)
				{
					List<IPEndPoint> ipEndPointList = new List<IPEndPoint>();
					int hostLength = this.hostObjectList.Count;
					// Walks backwards so RemoveAt(i) does not shift entries that have not been
					// visited yet.
					for (int i = hostLength - 1; i >= 0; i--)
					{
						if (this.hostObjectList[i] != null)
						{
							// playerIndex is set only once a client has been accepted, so idle
							// listeners are skipped.
							if ((this.hostObjectList[i].playerIndex != null) && (this.hostObjectList[i].clientDO.workSocket.Connected == false))
							{
								// Removes the player from the lobby screen and tells the other
								// clients, naming the leaver as playerOfInterest and leaving it
								// out of the broadcast.
								CommonScreenLoads.PlayersScreenNetworkedInstance.RemoveRemotePlayer((PlayerIndex)this.hostObjectList[i].playerIndex);

								BroadcastMessageToClients(MessageTypeEnum.System, SubMessageTypeEnum.ClientStatusLeave, null, (PlayerIndex)this.hostObjectList[i].playerIndex, (PlayerIndex)this.hostObjectList[i].playerIndex);
								if ((int)this.hostObjectList[i].playerIndex != this.lastPlayerIndex)
								{
									this.lastPlayerIndex = (int)this.hostObjectList[i].playerIndex - 1;
								}

								// Dropping the key frees this index, because AcceptNewClientDone
								// skips only keys still present in clientDict.
								this.clientDict.Remove((PlayerIndex)this.hostObjectList[i].playerIndex);
								ipEndPointList.Add((IPEndPoint)this.hostObjectList[i].clientDO.workSocket.LocalEndPoint);

								// Disconnect(true) leaves each socket reusable; the receiving
								// socket is closed after that.
								if (this.hostObjectList[i].hostToClientDO.workSocket.Connected)
								{
									this.hostObjectList[i].hostToClientDO.workSocket.Disconnect(true);
								}
								if (this.hostObjectList[i].clientDO.workSocket.Connected)
								{
									this.hostObjectList[i].clientDO.workSocket.Disconnect(true);
								}
								this.hostObjectList[i].clientDO.workSocket.Close();

								//start listening again...
								this.hostObjectList[i].hostDO.workSocket.Listen(100);
								// The listener still holds its bound port, so it starts accepting
								// again with the same HostObject as its state.
								this.hostObjectList[i].hostDO.workSocket.BeginAccept(new AsyncCallback(AcceptNewClientDone), this.hostObjectList[i]);
								this.hostObjectList.RemoveAt(i);
							}
						}
					}

				}
			}

			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
		}

		/// <summary>
		/// Handles drawing the components of this screen.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			// Draws a status line, then the state's settings or chat marker, then the message log
			// starting below whatever height the state used.
			this.screenManager.SpriteBatch.Begin();

			Vector2 drawPoint = Vector2.Zero;
			Vector2 drawingIndex = Vector2.Zero;
			Vector2 drawingIndexEnd = Vector2.Zero;

			if (this.currentNetworkState == NetworkStateEnum.None)
			{
				this.screenManager.SpriteBatch.DrawString(this.screenManager.terminalFont, "Host/Client: " + (this.isHostToggle ? "Host" : "Client") , Vector2.Zero, Color.White);
			}
			else
			{
				switch (this.currentNetworkState)
				{
					case NetworkStateEnum.Host:
					case NetworkStateEnum.HostChat:
						this.screenManager.SpriteBatch.DrawString(this.screenManager.terminalFont, "Host", Vector2.Zero, Color.White);

						// The chat-mode label sits 30 pixels under the title.
						if (this.currentNetworkState == NetworkStateEnum.HostChat)
						{
							drawingIndex.Y += 30f;
							this.screenManager.SpriteBatch.DrawString(this.screenManager.terminalFont, "Chat Mode", drawingIndex, Color.Gray);
						}
						break;
					case NetworkStateEnum.Client:
					case NetworkStateEnum.ClientChat:
					case NetworkStateEnum.ClientConfigureHostSettings:
					case NetworkStateEnum.ClientReadyToConnectToHost:
						this.screenManager.SpriteBatch.DrawString(this.screenManager.terminalFont, "Client", Vector2.Zero, Color.White);

						switch (this.currentNetworkState)
						{
							case NetworkStateEnum.ClientReadyToConnectToHost:
								//separate thread will probably be here working on it...
								break;
							// Labels are drawn at x 0 and their values at x 150, with rows 20
							// apart. The selected line's value is drawn in light blue.
							case NetworkStateEnum.ClientConfigureHostSettings:
								{
									//draw host at its IP address...
									drawingIndex.Y += 20f;
									drawingIndexEnd.Y += 20f;
									drawingIndexEnd.X = 150f;
									this.screenManager.SpriteBatch.DrawString(this.screenManager.terminalFont, "Host IP: ", drawingIndex, Color.White);

									this.screenManager.SpriteBatch.DrawString(this.screenManager.terminalFont, this.hostIP.ToString(), drawingIndexEnd,
									  ((this.configOptionIndex == 0) ? Color.LightBlue : Color.White));

									//draw host at its port number...
									drawingIndex.Y += 20f;
									drawingIndexEnd.Y += 20f;
									this.screenManager.SpriteBatch.DrawString(this.screenManager.terminalFont, "Host Port: ", drawingIndex, Color.White);
									this.screenManager.SpriteBatch.DrawString(this.screenManager.terminalFont, this.hostPort.ToString(), drawingIndexEnd,
										((this.configOptionIndex == 1) ? Color.LightBlue : Color.White));

									//give user instructions on how to change the host settings...
									drawingIndex.Y += 40f;
									drawingIndexEnd.Y += 40f;
									// Help text is drawn at half scale with 15-pixel rows.
									this.screenManager.SpriteBatch.DrawString(this.screenManager.terminalFont, "Start typing to change highlighted setting's value", drawingIndex, Color.White, 
										0f, Vector2.Zero, .5f, SpriteEffects.None, 0f);
									drawingIndex.Y += 15f;
									drawingIndexEnd.Y += 15f;
									this.screenManager.SpriteBatch.DrawString(this.screenManager.terminalFont, "Up/Down:", drawingIndex, Color.White,
										0f, Vector2.Zero, .5f, SpriteEffects.None, 0f);
									this.screenManager.SpriteBatch.DrawString(this.screenManager.terminalFont, "Move Between Settings", drawingIndexEnd, Color.White,
										0f, Vector2.Zero, .5f, SpriteEffects.None, 0f);

									if (this.configOptionIndex == 1)
									{
										//only display this when we are highlighting the host port number
										//the host ip setting doesn't have presets like the port numbers...
										drawingIndex.Y += 15f;
										drawingIndexEnd.Y += 15f;
										this.screenManager.SpriteBatch.DrawString(this.screenManager.terminalFont, "Left/Right:", drawingIndex, Color.White,
											0f, Vector2.Zero, .5f, SpriteEffects.None, 0f);
										this.screenManager.SpriteBatch.DrawString(this.screenManager.terminalFont, "Scroll Between Port Number Presets", drawingIndexEnd, Color.White,
											0f, Vector2.Zero, .5f, SpriteEffects.None, 0f);
										drawingIndex.Y += 15f;
										drawingIndexEnd.Y += 15f;
									}

									drawingIndex.Y += 15f;
									drawingIndexEnd.Y += 15f;
									this.screenManager.SpriteBatch.DrawString(this.screenManager.terminalFont, "Confirm:", drawingIndex, Color.White,
										0f, Vector2.Zero, .5f, SpriteEffects.None, 0f);
									this.screenManager.SpriteBatch.DrawString(this.screenManager.terminalFont, "Accept Settings and Connect to Host", drawingIndexEnd, Color.White,
										0f, Vector2.Zero, .5f, SpriteEffects.None, 0f);
								}
								break;
							case NetworkStateEnum.ClientChat:
								drawingIndex.Y += 30f;
								this.screenManager.SpriteBatch.DrawString(this.screenManager.terminalFont, "Chat Mode", drawingIndex, Color.Gray);
								break;
							default:
								break;
						}
						break;
				}

				// The log starts below the state's header: drawingIndex.Y holds how far the header
				// went down. With the IP line selected the settings use 20 + 20 + 40 + 15 + 15 =
				// 110, so the first message, at offset 30, lands at y 140.
				drawPoint.Y = drawPoint.Y + drawingIndex.Y;
				drawingIndex = drawPoint;
				// Each message is drawn at half scale at its stored offset plus the header height.
				int iLimit = this.MessagePositionList.Count;
				if (iLimit > 0)
				{
					for (int i = 0; i < iLimit; i++)
					{
						drawingIndex = this.MessagePositionList[i] + drawPoint;
						this.screenManager.SpriteBatch.DrawString(this.screenManager.terminalFont, this.MessageList[i], drawingIndex, Color.White, 
							0f, Vector2.Zero, .5f, SpriteEffects.None, 0f);
					}
				}

				if ((this.currentNetworkState == NetworkStateEnum.HostChat) ||
					 (this.currentNetworkState == NetworkStateEnum.ClientChat))
				{
					// The typed chat line goes 30 below the last drawn message; with no messages,
					// drawingIndex is still just drawPoint.
					if (this.chatSB.Length > 0)
					{
						drawingIndex.Y += 30f;
						this.screenManager.SpriteBatch.DrawString(this.screenManager.terminalFont, "Self: " + this.chatSB.ToString(), drawingIndex, Color.White,
							0f, Vector2.Zero, .5f, SpriteEffects.None, 0f);
					}
				}
			}

			this.screenManager.SpriteBatch.End();

			base.Draw(gameTime);
		}

		/// <summary>
		/// Sets up the server to listen to new client connections...
		/// </summary>
		private bool StartListening(ref IPEndPoint hostEndPoint)
		{
			// Binds a new HostObject's listener to the endpoint, listens with a backlog of 100 and
			// starts accepting. The HostObject joins hostObjectList only after all three steps
			// succeed. A bind failure, such as a port already in use, is logged and returns false
			// so the caller moves to the next port.
			try
			{
				HostObject hostObject = new HostObject();

				//Bind the socket to localEndPoint...
				hostObject.hostDO.workSocket.Bind(hostEndPoint);
				hostObject.hostDO.workSocket.Listen(100);
				hostObject.hostDO.workSocket.BeginAccept(new AsyncCallback(AcceptNewClientDone), hostObject);
				this.hostObjectList.Add(hostObject);

				return true;
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex.ToString());
				return false;
			}
		}

		/// <summary>
		/// Completes an accept on a host listener. It stores the client socket in that listener's
		/// HostObject, gives it the next unused player index, starts its receive loop, records it
		/// in clientDict and adds the remote player to the lobby. The sending connection back to
		/// the client is opened later, when the client's ClientPort message arrives.
		/// </summary>
		private void AcceptNewClientDone(IAsyncResult result)
		{
			if (result.IsCompleted)
			{
				HostObject hostObject = (HostObject)result.AsyncState;

				hostObject.clientDO.workSocket = hostObject.hostDO.workSocket.EndAccept(result);

				// Next index after the last one given out. For example, with clients 1 and 2
				// connected and lastPlayerIndex at 2, the newcomer gets 3, which is
				// PlayerIndex.Four; the loop below skips any index still in clientDict.
				this.lastPlayerIndex++;

				//make sure we aren't overwriting some other index already in this dictionary
				while (this.clientDict.ContainsKey((PlayerIndex)this.lastPlayerIndex) == true)
				{
					this.lastPlayerIndex++;
				}
				hostObject.playerIndex = (PlayerIndex)this.lastPlayerIndex;

				// Enter the listening loop.
				// Get the rest of the data.
				hostObject.clientDO.workSocket.BeginReceive(hostObject.clientDO.buffer, 0, DATACHUNK_SIZE, SocketFlags.None, new AsyncCallback(ReceiveDone), hostObject);

				// Guards against a duplicate key; the loop above already chose an index not in the
				// dictionary.
				if (this.clientDict.ContainsKey((PlayerIndex)hostObject.playerIndex) == false)
				{
					this.clientDict.Add((PlayerIndex)hostObject.playerIndex, hostObject);
				}

				CommonScreenLoads.PlayersScreenNetworkedInstance.AddRemotePlayer((PlayerIndex)this.lastPlayerIndex);
			}
		}

		/// <summary>
		/// Once the client dequeues his own tcp port in a talk back message...
		/// </summary>
		private void AcceptHostAsClientDone(IAsyncResult result)
		{
			// Client side. Completes the host's connection back to this client's listener and
			// starts reading from it with a new HostObject whose clientDO holds that connection.
			// The HostObject is kept only as the state of the pending receive.
			if (result.IsCompleted)
			{
				Socket clientsideSocket = (Socket)result.AsyncState;

				Socket hostSocket = clientsideSocket.EndAccept(result);
				HostObject hostObject = new HostObject();

				//since we don't need to do any more work to create a hostclient object and all the requisite sockets, 
				//lets reuse the host object for this task...
				hostObject.clientDO.workSocket = hostSocket;
				try
				{
					hostObject.clientDO.workSocket.BeginReceive(hostObject.clientDO.buffer, 0, DATACHUNK_SIZE, SocketFlags.None, new AsyncCallback(ReceiveDone), hostObject);
				}
				catch (Exception ex)
				{
					Debug.WriteLine(ex.ToString());
				}

				AddOutputMessage("Host Connected Back");
			}
		}

		/// <summary>
		/// Host side. Finishes connecting hostToClientDO to the client's listening port, then sends
		/// the client its assigned index in ClientPlayerInfo, the message that moves a waiting
		/// client into the game. Errors are only logged.
		/// </summary>
		private void ConnectBackToClientDone(IAsyncResult result)
		{
			if (result.IsCompleted)
			{
				//here we establish the connection back to the client so we can talk to them...
				try
				{
					HostObject hostObject = (HostObject)result.AsyncState;
					hostObject.hostToClientDO.workSocket.EndConnect(result);
					TalkToClient(MessageTypeEnum.System, SubMessageTypeEnum.ClientPlayerInfo, null, (PlayerIndex)hostObject.playerIndex, (PlayerIndex)hostObject.playerIndex);

					//now we handle telling the players about each other...
					//we should base host mode on players...
					if (this.clientDict.Count > 1)
					{
						// With more than one client, each other client is sent ClientStatusJoin
						// naming the newcomer.
						foreach (KeyValuePair<PlayerIndex, HostObject> keyPair in this.clientDict)
						{
							if (keyPair.Key != (PlayerIndex)hostObject.playerIndex)
							{
								//tell each client about the other clients
								TalkToClient(MessageTypeEnum.System, SubMessageTypeEnum.ClientStatusJoin, null, keyPair.Key, (PlayerIndex)hostObject.playerIndex);

								//this shouldn't have a routine yet because we haven't setup a client sockets yet to receive through...
								TalkToClient(MessageTypeEnum.System, SubMessageTypeEnum.ClientStatusJoin, null, (PlayerIndex)hostObject.playerIndex, (PlayerIndex)hostObject.playerIndex);
							}
						}
					}
				}
				catch (Exception ex)
				{
					Debug.WriteLine(ex.ToString());
				}
			}
		}

		/// <summary>
		/// Client side. Finishes the connect to the host, binds a listener on the first free port
		/// in clientPortArray, starts accepting the host's connection back, and sends that port to
		/// the host as a ClientPort system message.
		/// </summary>
		private void ConnectToHostDone(IAsyncResult result)
		{
			if (result.IsCompleted)
			{
				try
				{
					this.clientHostObject = (HostObject)result.AsyncState;
					this.clientHostObject.clientDO.workSocket.EndConnect(result);

					//at this point we have connected to the host, so lets test our ability to try and reconnect back
					//to ourself on another port, and then send that port number back to the host machine where it will try to connect back to us...
					IPAddress clientIPAddress = null;
					// If no local address is found, nothing is sent and the state stays
					// ClientWaitingForHost.
					if (CommonNetworkRoutines.TryGetLocalIP(out clientIPAddress))
					{
						// The port given here is replaced by the loop before any bind is
						// attempted.
						IPEndPoint clientLocalEndPoint = new IPEndPoint(clientIPAddress, 9998);
						this.tcpClientHost = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

						//which clientPort is open...
						bool clientPortIsOpen = false;
						int iLimit = this.clientPortArray.Length;
						// The first port that binds and listens wins. A failed Bind throws, is
						// logged, and the loop moves on to the next port.
						for (int i = 0; i < iLimit; i++)
						{
							try
							{
								//now loop through port numbers and see if we can finally use one...
								clientLocalEndPoint.Port = this.clientPortArray[i];

								//now try to bind here
								this.tcpClientHost.Bind(clientLocalEndPoint);
								this.tcpClientHost.Listen(100);

								//cool, we have found a port that will work, so we don't need to look any more at the moment...
								clientPortIsOpen = true;
								break;
							}
							catch (Exception ex)
							{
								Debug.WriteLine(ex.ToString());
								//this port is already open...so we want to test another one...
								continue;
							}
						}

						if (clientPortIsOpen == true)
						{
							// The payload is a BinaryFormatter-serialized NetworkMessageData that
							// the host reads back with DeSerializeToObject in its ClientPort case.
							// Talk sends through clientHostObject because the state is
							// ClientWaitingForHost.
							this.tcpClientHost.Listen(100);
							this.tcpClientHost.BeginAccept(new AsyncCallback(AcceptHostAsClientDone), this.tcpClientHost);

							//we have to let the Host know which port we're listening for it on...
							Talk(MessageTypeEnum.System, SubMessageTypeEnum.ClientPort, SerializeObject(new NetworkMessageData(clientLocalEndPoint.Port)), PlayerIndex.One);
						}
						else
						{
							AddOutputMessage("Failed to Configure a Connection for the Host");
						}
					}
				}
				catch (Exception ex)
				{
					// Any failure, including a refused connection thrown by EndConnect, is shown
					// on screen and returns the player to editing the host settings.
					AddOutputMessage("Error: " + ex.ToString());
					this.currentNetworkState = NetworkStateEnum.ClientConfigureHostSettings;
				}
			}
		}

		/// <summary>
		/// Completes a send that Talk or TalkToClient started on a host-to-client socket; EndSend
		/// raises any send error as an exception.
		/// </summary>
		private void SendToClientDone(IAsyncResult result)
		{
			if (result.IsCompleted)
			{
				HostObject hostObject = (HostObject)result.AsyncState;

				int bytesSent = hostObject.hostToClientDO.workSocket.EndSend(result);
			}
		}

		/// <summary>
		/// Completes a send that Talk started on the client's connection to the host.
		/// </summary>
		private void SendToHostDone(IAsyncResult result)
		{
			if (result.IsCompleted)
			{
				HostObject hostObject = (HostObject)result.AsyncState;

				int bytesSent = hostObject.clientDO.workSocket.EndSend(result);
			}
		}

		/// <summary>
		/// Completes one read on a receiving socket, decodes and dispatches a message when the read
		/// ends it, and in its finally block tries to post the next read so the loop keeps going.
		/// Host and client both use this for every incoming message.
		/// </summary>
		private void ReceiveDone(IAsyncResult result)
		{
			if (result.IsCompleted)
			{
				//adding in try/catch block to deal with errors and whatnot
				//HostObject gets passed in so we can hopefully figure out if its a client or host socket we were talking to...
				HostObject hostObject = (HostObject)result.AsyncState;
				// Host and client both keep their receiving socket in clientDO, so one handler
				// serves both roles.
				Socket handler = hostObject.clientDO.workSocket;
				bool hadTryCatchError = false;
				try
				{
					//at this point, result contains the original config values...
					int bytesRead = 0;
					// A dead peer makes EndReceive throw. Returning from here still runs the
					// finally block below, which tries to post another read and only logs it if
					// that fails.
					try
					{
						//check to see if the client is dead...if so, we won't be able to end our receive...
						bytesRead = handler.EndReceive(result);
					}
					catch (SocketException sex)
					{
						//this will happen when our client has died...SocketError.ConnectionReset 
						Debug.WriteLine(sex.ToString());
						AddOutputMessage("Client Died.  " + hostObject.clientDO.workSocket.LocalEndPoint.ToString());

						return;
					}
					catch (Exception ex)
					{
						//anyother error, just return without doing anything much...
						Debug.WriteLine(ex.ToString());

						return;
					}

					// A zero-byte read means the peer closed the connection. Nothing is decoded,
					// but the finally block still tries another read.
					if (bytesRead > 0)
					{
						// Bytes accumulate in clientDO.data until a read shorter than
						// DATACHUNK_SIZE arrives.
						hostObject.clientDO.AddBytes(hostObject.clientDO.buffer);

						//serialize data is:
						//ID of Message Type
						//Of Type, serialize the Message of the given type...
						if (bytesRead < NetworkingClientServerConfigurationScreen.DATACHUNK_SIZE)
						{
							// SetValues reads the 10-byte header written by MessageObject.GetBytes
							// and takes the rest as messageValue.
							MessageObject messageObject = MessageObject.Empty;
							try
							{
								messageObject.SetValues(hostObject.clientDO.data.ToArray());
							}
							catch (System.Runtime.Serialization.SerializationException exx)
							{
								// Bytes that cannot be decoded are dropped, so the next message
								// starts from an empty buffer.
								Debug.WriteLine(exx.ToString());
								hostObject.clientDO.ClearData();
								return;
							}
							catch (Exception ex)
							{
								Debug.WriteLine(ex.ToString());
								hostObject.clientDO.ClearData();
								return;
							}

							switch (messageObject.messageType)
							{
								// The host shows a client's chat line and relays it to the
								// clients, prefixed with the sender's endpoint, which it also
								// passes to Talk as the one to leave out. A client just shows the
								// line. Trailing NULs from the fixed buffer are trimmed in both
								// cases.
								case MessageTypeEnum.Chat:
									//text
									if ((this.currentNetworkState == NetworkStateEnum.Host) || (this.currentNetworkState == NetworkStateEnum.HostChat))
									{
										//host needs to send to all clients
										string chatText = hostObject.clientDO.workSocket.RemoteEndPoint.ToString() + ": " + Encoding.ASCII.GetString(messageObject.messageValue).TrimEnd('\0');
										AddOutputMessage(chatText);
										Talk(MessageTypeEnum.Chat, SubMessageTypeEnum.None, Encoding.ASCII.GetBytes(chatText), PlayerIndex.One, hostObject.clientDO.workSocket.RemoteEndPoint);
									}
									else
									{
										AddOutputMessage(Encoding.ASCII.GetString(messageObject.messageValue).TrimEnd('\0'));
									}
									break;
								// Events are acted on only in the Client state. EventPlayerDied
								// and EventRestartGame do nothing here, and the other two carry
								// BinaryFormatter payloads read with DeSerializeToObject.
								case MessageTypeEnum.Event:
									switch (this.currentNetworkState)
									{
										case NetworkingClientServerConfigurationScreen.NetworkStateEnum.Client:
											switch (messageObject.subMessageType)
											{
												case NetworkingClientServerConfigurationScreen.SubMessageTypeEnum.EventPlayerDied:
													break;
												case NetworkingClientServerConfigurationScreen.SubMessageTypeEnum.EventRestartGame:
													break;
												case NetworkingClientServerConfigurationScreen.SubMessageTypeEnum.EventGameEnded:
													// A payload the binder rejects comes back as null,
													// and the cast then throws into the outer catch,
													// which drops the buffered data.
													TerritoryEndGameData territoryEndGameData = (TerritoryEndGameData)DeSerializeToObject(messageObject.messageValue);
													CommonScreenLoads.EliminationRoomGameNetworkedInstance.LoadTerritoryVictoryScreen(territoryEndGameData.winningPlayer, territoryEndGameData.territoryCount, territoryEndGameData.territoryPlaces, territoryEndGameData.tileCount, territoryEndGameData.isDominationWin);
													break;
												case NetworkingClientServerConfigurationScreen.SubMessageTypeEnum.EventLoadResultScreen:
													CommonScreenLoads.LoadRoleResultScreenNetworked((List<RollResultsData>)DeSerializeToObject(messageObject.messageValue));
													break;
											}
											break;
									}
									break;
								case MessageTypeEnum.System:
									//System commands to client or host to update other things...
									switch (messageObject.subMessageType)
									{
										// ClientPort reaches the host from a newly connected
										// client. The host connects hostToClientDO to that
										// client's address at the port in the payload, and
										// ConnectBackToClientDone continues from there.
										case SubMessageTypeEnum.ClientPort:
											//some client is sending back a port, so we need to talk to them
											//through it too, so lets connect to them...
											hostObject.hostToClientDO.workSocket.BeginConnect(((IPEndPoint)hostObject.clientDO.workSocket.RemoteEndPoint).Address, ((NetworkMessageData)DeSerializeToObject(messageObject.messageValue)).port, new AsyncCallback(ConnectBackToClientDone), hostObject);

											AddOutputMessage("Client Connected.  " + hostObject.clientDO.workSocket.LocalEndPoint.ToString());
											break;
										default:
											// Other system messages depend on whether this side
											// hosts, plays as a client or is still waiting for its
											// player index.
											switch (this.currentNetworkState)
											{
												// Host: a lobby change from a client is applied to
												// that client's own index on the lobby screen. Every
												// case except ClientGameInitalized is then
												// rebroadcast to the other clients naming that
												// client.
												case NetworkingClientServerConfigurationScreen.NetworkStateEnum.Host:
													bool addToBroadcast = false;
													switch (messageObject.subMessageType)
													{
														case SubMessageTypeEnum.ClientStatusJoin:
															//player wants to join, currently this is already done kinda...
															CommonScreenLoads.PlayersScreenNetworkedInstance.AddRemotePlayer((PlayerIndex)hostObject.playerIndex);
															addToBroadcast = true;
															break;
														case SubMessageTypeEnum.ClientStatusLeave:
															//player wants to leave
															CommonScreenLoads.PlayersScreenNetworkedInstance.RemoveRemotePlayer((PlayerIndex)hostObject.playerIndex);
															addToBroadcast = true;
															break;
														case SubMessageTypeEnum.ClientStatusReady:
															//game does check to see if we need to start a new thread yet...
															CommonScreenLoads.PlayersScreenNetworkedInstance.SetRemotePlayerReady((int)hostObject.playerIndex);
															addToBroadcast = true;
															break;
														case SubMessageTypeEnum.ClientStatusNotReady:
															CommonScreenLoads.PlayersScreenNetworkedInstance.SetRemotePlayerNotReady((int)hostObject.playerIndex);
															addToBroadcast = true;
															break;
														case SubMessageTypeEnum.ClientSetDifficultyStud:
															CommonScreenLoads.PlayersScreenNetworkedInstance.SetRemotePlayerDifficulty((int)hostObject.playerIndex, false);
															addToBroadcast = true;
															break;
														case SubMessageTypeEnum.ClientSetDifficultyNoob:
															CommonScreenLoads.PlayersScreenNetworkedInstance.SetRemotePlayerDifficulty((int)hostObject.playerIndex, true);
															addToBroadcast = true;
															break;
														case SubMessageTypeEnum.ClientGameInitalized:
															//when a client is finished initalizing its game data after a host has told it to load a game we will ge this one
															CommonScreenLoads.EliminationRoomGameNetworkedInstance.allClientsReady = true;
															break;
													}

													if (addToBroadcast == true)
													{
														//send data to all clients (other then myself) to add/remove/ready/notready me...											
														BroadcastMessageToClients(MessageTypeEnum.System, messageObject.subMessageType, null, (PlayerIndex)hostObject.playerIndex, (PlayerIndex)hostObject.playerIndex);
													}
													break;
												// Client: the host names the affected player in
												// playerOfInterest, so these act on that index
												// rather than on the sender.
												case NetworkingClientServerConfigurationScreen.NetworkStateEnum.Client:
												case NetworkingClientServerConfigurationScreen.NetworkStateEnum.ClientChat:
													//handle updates here from host or other clients...
													switch (messageObject.subMessageType)
													{
														case SubMessageTypeEnum.EnableClientChat:
															this.currentNetworkState = NetworkingClientServerConfigurationScreen.NetworkStateEnum.ClientChat;
															break;
														case SubMessageTypeEnum.DisableClientChat:
															this.currentNetworkState = NetworkingClientServerConfigurationScreen.NetworkStateEnum.Client;
															break;
														case SubMessageTypeEnum.ClientStatusJoin:
															//when client gets this, it should know to add a new client to its list and to the player screen to display
															//when the host wants to test messaging all clients, this can lead to the cause of an IndexOutOfRange exception on ReceiveDone()
															CommonScreenLoads.PlayersScreenNetworkedInstance.AddRemotePlayer((PlayerIndex)messageObject.playerOfInterest);
															break;
														case SubMessageTypeEnum.ClientStatusLeave:
															//when client gets this, it should know to remove a client to its list and the player screen
															CommonScreenLoads.PlayersScreenNetworkedInstance.RemoveRemotePlayer((PlayerIndex)messageObject.playerOfInterest);
															break;
														case SubMessageTypeEnum.ClientStatusReady:
															CommonScreenLoads.PlayersScreenNetworkedInstance.SetRemotePlayerReady((int)messageObject.playerOfInterest);
															break;
														case SubMessageTypeEnum.ClientStatusNotReady:
															CommonScreenLoads.PlayersScreenNetworkedInstance.SetRemotePlayerNotReady((int)messageObject.playerOfInterest);
															break;
														case SubMessageTypeEnum.ClientSetDifficultyStud:
															CommonScreenLoads.PlayersScreenNetworkedInstance.SetRemotePlayerDifficulty((int)messageObject.playerOfInterest, false);
															break;
														case SubMessageTypeEnum.ClientSetDifficultyNoob:
															CommonScreenLoads.PlayersScreenNetworkedInstance.SetRemotePlayerDifficulty((int)messageObject.playerOfInterest, true);
															break;
														// The payload is a serialized List<byte>, passed on
														// to the lobby screen as it is.
														case SubMessageTypeEnum.HostAllPlayersReady:
															//host has the green light to go...
															CommonScreenLoads.PlayersScreenNetworkedInstance.HostStartedGame((List<byte>)DeSerializeToObject(messageObject.messageValue));
															break;
														case SubMessageTypeEnum.HostStartGame:
															//host has pressed start and we need to begin as well...
															CommonScreenLoads.ElimRoomMenuScreenNetworkedInstance.HostStartedGame();
															break;
													}
													break;
												// ClientWaitingForHost accepts only
												// ClientPlayerInfo; every other system message is
												// ignored until it arrives.
												case NetworkingClientServerConfigurationScreen.NetworkStateEnum.ClientWaitingForHost:
													switch (messageObject.subMessageType)
													{
														case SubMessageTypeEnum.ClientPlayerInfo:
															// A failure in the input remap is only logged; the
															// state still changes and the game still starts
															// below.
															try
															{
																this.clientPlayerIndex = messageObject.playerOfInterest;
																//re-assign the first player index to the last input index
																PlayerInputMaps.MapPlayerIndexToInputIndex(PlayerIndex.One, PlayerIndex.Four);
																//now re-assign the client player index to the first input index
																PlayerInputMaps.MapPlayerIndexToInputIndex(this.clientPlayerIndex, PlayerIndex.One);
															}
															catch (Exception ex)
															{
																Debug.WriteLine(ex.ToString());
															}

															//client has been identified by value, no needing to wait any longer, start game...
															this.currentNetworkState = NetworkStateEnum.Client;
															CommonScreenLoads.StartTerritoryGame(this.clientPlayerIndex, TerritoryMode.Battle, true, false, this.clientPlayerIndex);
															break;
													}
													break;
											}
											break;
									}
									break;
								// The host applies a client's direction to the player named in
								// playerOfInterest. The client applies MoveStart and
								// PlayerArrivedAtNode from the host, but only when that index
								// exists in worms.
								case MessageTypeEnum.Movement:
									switch (this.currentNetworkState)
									{
										case NetworkStateEnum.Host:
											switch (messageObject.subMessageType)
											{
												case SubMessageTypeEnum.MovementDown:
													CommonScreenLoads.EliminationRoomGameNetworkedInstance.PlayerMoveDirection(CommonScreenLoads.EliminationRoomGameNetworkedInstance.worms[(int)messageObject.playerOfInterest], Direction.Down);
													break;
												case SubMessageTypeEnum.MovementLeft:
													CommonScreenLoads.EliminationRoomGameNetworkedInstance.PlayerMoveDirection(CommonScreenLoads.EliminationRoomGameNetworkedInstance.worms[(int)messageObject.playerOfInterest], Direction.Left);
													break;
												case SubMessageTypeEnum.MovementRight:
													CommonScreenLoads.EliminationRoomGameNetworkedInstance.PlayerMoveDirection(CommonScreenLoads.EliminationRoomGameNetworkedInstance.worms[(int)messageObject.playerOfInterest], Direction.Right);
													break;
												case SubMessageTypeEnum.MovementUp:
													CommonScreenLoads.EliminationRoomGameNetworkedInstance.PlayerMoveDirection(CommonScreenLoads.EliminationRoomGameNetworkedInstance.worms[(int)messageObject.playerOfInterest], Direction.Up);
													break;
											}
											break;
										case NetworkStateEnum.Client:
											switch (messageObject.subMessageType)
											{
												case SubMessageTypeEnum.MoveStart:
													// The bounds check skips a player the client's game
													// has not created.
													if ((CommonScreenLoads.EliminationRoomGameNetworkedInstance.worms != null) && (CommonScreenLoads.EliminationRoomGameNetworkedInstance.worms.Count > (int)messageObject.playerOfInterest))
													{
														((TomClient)CommonScreenLoads.EliminationRoomGameNetworkedInstance.worms[(int)messageObject.playerOfInterest]).MoveStart((Vector2)DeSerializeToObject(messageObject.messageValue));
													}
													break;
												case SubMessageTypeEnum.PlayerArrivedAtNode:
													//during a move we must adapt the clients final position to the host at every node
													if ((CommonScreenLoads.EliminationRoomGameNetworkedInstance.worms != null) && (CommonScreenLoads.EliminationRoomGameNetworkedInstance.worms.Count > (int)messageObject.playerOfInterest))
													{
														TomMessageData tomMessageData = (TomMessageData)DeSerializeToObject(messageObject.messageValue);
														((TomClient)CommonScreenLoads.EliminationRoomGameNetworkedInstance.worms[(int)messageObject.playerOfInterest]).SetBoardPosition(tomMessageData.boardPosition);
													}
													break;
											}
											break;
									}
									break;
								// SyncData is acted on only by a client. Host and HostChat accept
								// it and do nothing.
								case MessageTypeEnum.SyncData:
									switch (this.currentNetworkState)
									{
										case NetworkStateEnum.Host:
											//not implemented
											break;
										case NetworkStateEnum.HostChat:
											//not implemented
											break;
										case NetworkStateEnum.Client:
											switch (messageObject.subMessageType)
											{
												// CurrentGameData is decoded by
												// GameMessageData.SetValues, the hand-written
												// layout, not by BinaryFormatter. It is skipped
												// until the game has built its players.
												case SubMessageTypeEnum.CurrentGameData:
													if ((CommonScreenLoads.EliminationRoomGameNetworkedInstance.worms != null) && (CommonScreenLoads.EliminationRoomGameNetworkedInstance.worms.Count > 0))
													{
														//clock value syncing
														GameMessageData gameMessageData = new GameMessageData();
														gameMessageData.SetValues(messageObject.messageValue);
														// The clock and scoreboard are applied first, then
														// changed edges, changed tiles and each player's
														// state, in the order the payload lists them.
														CommonScreenLoads.EliminationRoomGameNetworkedInstance.SyncClock(gameMessageData.hurryUp, gameMessageData.hurryUpColorOn, gameMessageData.currentClockValue);
														//sync each players scoreboard position...
														CommonScreenLoads.EliminationRoomGameNetworkedInstance.SyncScoreboard(gameMessageData.scorePositions, gameMessageData.territoryCount);

														//update individual tile states on the host side
														if ((gameMessageData.changedEdgeList != null) && (gameMessageData.changedEdgeList.Count > 0))
														{
															// changedEdgeList[i] and edgeComponentList[i] are
															// paired by position: edge i takes component i's
															// color. Edges are looked up on the board of
															// worms[0].
															Edge edge;
															int indexLen = gameMessageData.changedEdgeList.Count;
															for (int i = 0; i < indexLen; i++)
															{
																edge = CommonScreenLoads.EliminationRoomGameNetworkedInstance.worms[0].board.getEdge(gameMessageData.changedEdgeList[i]);
																edge.graphCore.color = gameMessageData.edgeComponentList[i].color;
															}
														}

														if ((gameMessageData.changedTileList != null) && (gameMessageData.changedTileList.Count > 0))
														{
															TileMessageData tileMessageData;
															Node node;
															int indexLen = gameMessageData.changedTileList.Count;
															for (int i = 0; i < indexLen; i++)
															{
																tileMessageData = gameMessageData.changedTileList[i];
																// Tiles are addressed by their node's grid
																// coordinates; nodes without a territory tile are
																// skipped.
																node = CommonScreenLoads.EliminationRoomGameNetworkedInstance.worms[0].board.nodes[tileMessageData.nodeIndexX, tileMessageData.nodeIndexY];
																if (node.territoryTile != null)
																{
																	node.territoryTile.energySource = tileMessageData.energySource;
																	node.territoryTile.energizing = tileMessageData.energizing;
																	node.territoryTile.energized = tileMessageData.energized;
																	// A null owner clears ownership. An owner index
																	// beyond the worms list is ignored, and the tile
																	// keeps its old owner.
																	if (tileMessageData.owningPlayerIndex != null)
																	{
																		int tempIndex = (int)tileMessageData.owningPlayerIndex;
																		if (CommonScreenLoads.EliminationRoomGameNetworkedInstance.worms.Count > tempIndex)
																		{
																			node.territoryTile.Owner = CommonScreenLoads.EliminationRoomGameNetworkedInstance.worms[tempIndex];
																		}
																	}
																	else
																	{
																		node.territoryTile.Owner = null;
																	}
																	node.territoryTile.locked = tileMessageData.locked;
																}
															}
														}

														//sync each player's own state...
														if ((gameMessageData.tomMessageDataList != null) && (gameMessageData.tomMessageDataList.Count > 0))
														{
															TomMessageData tomData;
															TomClient tomClient;
															int indexLen = gameMessageData.tomMessageDataList.Count;
															for (int i = 0; i < indexLen; i++)
															{
																tomData = gameMessageData.tomMessageDataList[i];
																// Entries for players not present in worms are
																// skipped.
																int tomIndex = (int)tomData.playerIndex;
																if (CommonScreenLoads.EliminationRoomGameNetworkedInstance.worms.Count > tomIndex)
																{
																	tomClient = (TomClient)CommonScreenLoads.EliminationRoomGameNetworkedInstance.worms[tomIndex];
																	tomClient.screenPosition = tomData.screenPosition;
																	tomClient.BoardPosition = tomData.boardPosition;
																	tomClient.prevBoardPosition = tomData.prevBoardPosition;
																	tomClient.grinding = tomData.grinding;
																	tomClient.taggedPoints = tomData.taggedPointsList;
																	tomClient.trapped = tomData.trapped;
																	// The trap timer and color are copied only while
																	// trapped; otherwise they keep their old values.
																	if (tomClient.trapped)
																	{
																		tomClient.trappedTimeLeft = tomData.trappedTimeLeft;
																		tomClient.trappedColor = tomData.trappedColor;
																	}
																}
															}
														}
													}
													break;
												// Same handling as the matching cases under
												// Movement.
												case NetworkingClientServerConfigurationScreen.SubMessageTypeEnum.PlayerArrivedAtNode:
													if ((CommonScreenLoads.EliminationRoomGameNetworkedInstance.worms != null) && (CommonScreenLoads.EliminationRoomGameNetworkedInstance.worms.Count > (int)messageObject.playerOfInterest))
													{
														TomMessageData tomMessageData = (TomMessageData)DeSerializeToObject(messageObject.messageValue);
														((TomClient)CommonScreenLoads.EliminationRoomGameNetworkedInstance.worms[(int)messageObject.playerOfInterest]).SetBoardPosition(tomMessageData.boardPosition);
													}
													break;
												case SubMessageTypeEnum.MoveStart:
													if ((CommonScreenLoads.EliminationRoomGameNetworkedInstance.worms != null) && (CommonScreenLoads.EliminationRoomGameNetworkedInstance.worms.Count > (int)messageObject.playerOfInterest))
													{
														((TomClient)CommonScreenLoads.EliminationRoomGameNetworkedInstance.worms[(int)messageObject.playerOfInterest]).MoveStart((Vector2)DeSerializeToObject(messageObject.messageValue));
													}
													break;
											}
											break;
									}
									break;
								// The host relays a client's grind start or end to every client,
								// leaving none out, and then applies it locally. Clients apply it
								// with PlayerGrindingRemote, and only clients handle
								// GrindStartNewEdge.
								case MessageTypeEnum.Grind:
									switch (this.currentNetworkState)
									{
										case NetworkStateEnum.Host:
											switch (messageObject.subMessageType)
											{
												case SubMessageTypeEnum.GrindStart:
													//handle player beginning to grind on host, turn around and send it to all other clients...
													BroadcastMessageToClients(messageObject.messageType, messageObject.subMessageType, messageObject.messageValue, null, (PlayerIndex)messageObject.playerOfInterest);
													CommonScreenLoads.EliminationRoomGameNetworkedInstance.PlayerGrinding(CommonScreenLoads.EliminationRoomGameNetworkedInstance.worms[(int)messageObject.playerOfInterest], true);
													break;
												case SubMessageTypeEnum.GrindEnd:
													BroadcastMessageToClients(messageObject.messageType, messageObject.subMessageType, messageObject.messageValue, null, (PlayerIndex)messageObject.playerOfInterest);
													CommonScreenLoads.EliminationRoomGameNetworkedInstance.PlayerGrinding(CommonScreenLoads.EliminationRoomGameNetworkedInstance.worms[(int)messageObject.playerOfInterest], false);
													break;
											}
											break;
										case NetworkStateEnum.Client:
											switch (messageObject.subMessageType)
											{
												case SubMessageTypeEnum.GrindStart:
													CommonScreenLoads.EliminationRoomGameNetworkedInstance.PlayerGrindingRemote(CommonScreenLoads.EliminationRoomGameNetworkedInstance.worms[(int)messageObject.playerOfInterest], true);
													break;
												case SubMessageTypeEnum.GrindEnd:
													CommonScreenLoads.EliminationRoomGameNetworkedInstance.PlayerGrindingRemote(CommonScreenLoads.EliminationRoomGameNetworkedInstance.worms[(int)messageObject.playerOfInterest], false);
													break;
												case NetworkingClientServerConfigurationScreen.SubMessageTypeEnum.GrindStartNewEdge:
													CommonScreenLoads.EliminationRoomGameNetworkedInstance.worms[(int)messageObject.playerOfInterest].startNewEdgeGrind();
													break;
											}
											break;
									}
									break;
							}

							// Reached after every decoded message, handled or not, so the next
							// message starts from empty data.
							hostObject.clientDO.ClearData();
						}
					}
				}
				catch (Exception ex)
				{
					//an error occurred, so clear the data...
					Debug.WriteLine(ex.ToString());
					// Clearing is guarded too, and hadTryCatchError records that the failure was
					// handled.
					try
					{
						hostObject.clientDO.ClearData();
						hadTryCatchError = true;
					}
					catch (Exception tryCatchEx)
					{
						Debug.WriteLine(tryCatchEx.ToString());
						//we still should allow the loop to keep going...
					}
				}
				finally
				{
					//Listen for next message...
					try
					{
						// After a handled error, the next read is posted only while the socket is
						// still connected; otherwise it is posted in every case.
						if ((hadTryCatchError == false) || handler.Connected)
						{
							//always try to reset the buffer
							handler.BeginReceive(hostObject.clientDO.buffer, 0, DATACHUNK_SIZE, SocketFlags.None, new AsyncCallback(ReceiveDone), hostObject);
						}
					}
					catch (Exception ex)
					{
						Debug.WriteLine(ex.ToString());
					}
				}
			}
		}

		/// <summary>
		/// Adds a message to have displayed on screen.
		/// </summary>
		private void AddOutputMessage(string Message)
		{
			// Each message sits 20 pixels below the previous one and the first at 30, giving
			// offsets 30, 50, 70 and so on. Draw then shifts them down by the header height.
			if (MessagePositionList.Count > 0)
			{
				this.MessagePositionList.Add(Vector2.Add(this.MessagePositionList[this.MessagePositionList.Count - 1], new Vector2(0, 20)));
			}
			else
			{
				this.MessagePositionList.Add(new Vector2(0, 30));
			}

			this.MessageList.Add(Message);
		}

		/// <summary>
		/// Host only. Frames one message with MessageObject.GetBytes and sends it through the
		/// chosen client's hostToClientDO, skipping the send if that connection is not up. A player
		/// index missing from clientDict throws KeyNotFoundException, which is logged, and the
		/// message is dropped.
		/// </summary>
		private void TalkToClient(MessageTypeEnum MessageType, SubMessageTypeEnum SubMessageType, byte[] Message, PlayerIndex clientPlayerIndex, PlayerIndex playerOfInterest)
		{
			try
			{
				//talk only goes to clients
				int MessageIDCount = -1;
				MessageObject messageObject = MessageObject.Empty;
				messageObject.MessageID = ++MessageIDCount;
				messageObject.messageType = MessageType;
				messageObject.subMessageType = SubMessageType;
				messageObject.messageValue = Message;
				messageObject.playerOfInterest = playerOfInterest;

				byte[] byteData = messageObject.GetBytes();

				HostObject clientDictHostObject = this.clientDict[clientPlayerIndex];
				if (clientDictHostObject.hostToClientDO.workSocket.Connected == true)
				{
					clientDictHostObject.hostToClientDO.workSocket.BeginSend(byteData, 0, byteData.Length, SocketFlags.None, new AsyncCallback(SendToClientDone), clientDictHostObject);
				}
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Shorthand for a message with no sub-type.
		/// </summary>
		private void Talk(MessageTypeEnum MessageType, byte[] Message, PlayerIndex playerOfInterest)
		{
			Talk(MessageType, SubMessageTypeEnum.None, Message, playerOfInterest);
		}

		private void Talk(MessageTypeEnum MessageType, SubMessageTypeEnum SubMessageType, byte[] Message, PlayerIndex playerOfInterest)
		{
			Talk(MessageType, SubMessageType, Message, playerOfInterest, null);
		}

		/// <summary>
		/// Frames the message and sends it according to role. The host sends on every listener's
		/// hostToClientDO except the one whose client RemoteEndPoint is addressToExlude, and a
		/// client sends on its single host connection. In None, ClientConfigureHostSettings or
		/// ClientReadyToConnectToHost nothing is sent.
		/// </summary>
		private void Talk(MessageTypeEnum MessageType, SubMessageTypeEnum SubMessageType, byte[] Message, PlayerIndex playerOfInterest, EndPoint addressToExlude)
		{
			try
			{
				int MessageIDCount = -1;
				MessageObject messageObject = MessageObject.Empty;
				messageObject.MessageID = ++MessageIDCount;
				messageObject.messageType = MessageType;
				messageObject.subMessageType = SubMessageType;
				messageObject.messageValue = Message;
				messageObject.playerOfInterest = playerOfInterest;

				byte[] byteData = messageObject.GetBytes();

				// Host and HostChat both send through the listeners; listeners with no live return
				// connection are skipped.
				if ((this.currentNetworkState == NetworkStateEnum.Host) ||
					 (this.currentNetworkState == NetworkStateEnum.HostChat))
				{
					int iLimit = this.hostObjectList.Count;
					for (int i = 0; i < iLimit; i++)
					{
						//send data to the correct client
						if ((addressToExlude == null) || (this.hostObjectList[i].clientDO.workSocket.RemoteEndPoint != addressToExlude))
						{
							//if we are the host, we need to talk through the hostToClientDO.workSocket
							if (this.hostObjectList[i].hostToClientDO.workSocket.Connected == true)
							{
								this.hostObjectList[i].hostToClientDO.workSocket.BeginSend(byteData, 0, byteData.Length, SocketFlags.None, new AsyncCallback(SendToClientDone), this.hostObjectList[i]);
							}
						}
					}
				}
				else if ((this.currentNetworkState == NetworkStateEnum.Client) ||
						  (this.currentNetworkState == NetworkStateEnum.ClientChat) ||
						  (this.currentNetworkState == NetworkStateEnum.ClientWaitingForHost))
				{
					//if we are the client, we need to talk through the clientDO.workSocket...
					this.clientHostObject.clientDO.workSocket.BeginSend(byteData, 0, byteData.Length, SocketFlags.None, new AsyncCallback(SendToHostDone), this.clientHostObject);
				}
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex.ToString());
			}
		}

		/// <summary>
		/// Sends a Message to the Host. Only clients send anything;
		/// calls made on the host are ignored.
		/// </summary>
		public void SendMessageToHost(MessageTypeEnum MessageType, SubMessageTypeEnum SubMessageType, byte[] Message, PlayerIndex playerOfInterest)
		{
			//only client's can execute this functionality
			if (this.currentNetworkState == NetworkStateEnum.Client)
			{
				// Only the plain Client state sends. In ClientChat or ClientWaitingForHost this
				// call sends nothing.
				Talk(MessageType, SubMessageType, Message, playerOfInterest);
			}
		}

		/// <summary>
		/// Broadcast a Message to all connected Clients, optionally excluding one of them.
		/// </summary>
		public void BroadcastMessageToClients(MessageTypeEnum MessageType, SubMessageTypeEnum SubMessageType, byte[] Message, PlayerIndex? clientToExcludePlayerIndex = null, PlayerIndex playerOfInterest = PlayerIndex.One)
		{
			// Sends one TalkToClient per entry in clientDict, skipping the excluded index. For
			// example, with clients Two, Three and Four and Three excluded, two sends go out;
			// clients without a live return connection are skipped inside TalkToClient.
			foreach (KeyValuePair<PlayerIndex, HostObject> keyPair in this.clientDict)
			{
				if (clientToExcludePlayerIndex.HasValue)
				{
					if (keyPair.Key == (PlayerIndex)clientToExcludePlayerIndex)
					{
						continue;
					}
				}

				TalkToClient(MessageType, SubMessageType, Message, keyPair.Key, playerOfInterest);
			}
		}

		/// <summary>
		/// Holds an event until FlushQueuedMessages; nothing is sent here.
		/// </summary>
		public void QueueMessage(SubMessageTypeEnum eventMessageType, PlayerIndex playerOfInterest)
		{
			this.queuedEventMessages.Enqueue(new EventMessageData(eventMessageType, playerOfInterest));
		}

		/// <summary>
		/// Drains the queue in arrival order and broadcasts each event to every client with no
		/// payload. The broadcasts go through the screen instance held by CommonScreenLoads rather
		/// than through this.
		/// </summary>
		public void FlushQueuedMessages()
		{
			while (this.queuedEventMessages.Count > 0)
			{
				EventMessageData eventMessageData = this.queuedEventMessages.Dequeue();
				CommonScreenLoads.NetworkingClientServerConfigurationScreenInstance.BroadcastMessageToClients(MessageTypeEnum.Event, eventMessageData.eventMessageType, null, null, eventMessageData.playerOfInterest);
			}
		}

		/// <summary>
		/// Flow is None to Host, or None to ClientConfigureHostSettings, then
		/// ClientReadyToConnectToHost, ClientWaitingForHost and Client. HostChat and ClientChat
		/// toggle with Host and Client.
		/// </summary>
		private enum NetworkStateEnum
		{
			None,
			Host,
			HostChat,
			Client,
			ClientChat,
			ClientConfigureHostSettings,
			ClientReadyToConnectToHost,
			ClientWaitingForHost
		}

		/// <summary>
		/// A socket together with its fixed receive buffer and the bytes gathered across reads
		/// until a message is complete.
		/// </summary>
		public class DataObject
		{
			public const int BUFFER_SIZE = NetworkingClientServerConfigurationScreen.DATACHUNK_SIZE;
			public byte[] buffer = new byte[NetworkingClientServerConfigurationScreen.DATACHUNK_SIZE];
			public List<byte> data = new List<byte>(NetworkingClientServerConfigurationScreen.DATACHUNK_SIZE);
			public Socket workSocket = null;

			/// <summary>
			/// Adds the bytes to the bytes already being stored...
			/// </summary>
			public void AddBytes(byte[] buffer)
			{
				this.data.AddRange(buffer);
			}

			public void ClearData()
			{
				// Replaces the list rather than clearing it, so an array already taken from the
				// old list keeps its contents.
				this.data = new List<byte>(NetworkingClientServerConfigurationScreen.DATACHUNK_SIZE);
			}

			/// <summary>
			/// Decodes the gathered bytes as ASCII with NULs turned into spaces; returns an empty
			/// string when nothing has been gathered.
			/// </summary>
			public string GetValue()
			{
				string returnValue = string.Empty;
				if (this.data.Count > 0)
				{
					returnValue = Encoding.ASCII.GetString(this.data.ToArray(), 0, this.data.Count);
					returnValue = returnValue.Replace('\0', ' ');
				}
				return returnValue;
			}
		}

		/// <summary>
		/// Need a time to store the completed client object before we hand them off to 
		/// the clientDict, plus, this is how we will maintain our two sockets per client per server...
		/// </summary>
		public class HostObject
		{
			/// <summary>
			/// Initializes all three data objects with an unbound/unconnected Socket...
			/// </summary>
			public HostObject()
			{
				// Each role uses its own socket. On the host, hostDO listens, clientDO holds the
				// accepted connection that is read, and hostToClientDO carries sends to that
				// client. On a client, clientHostObject.clientDO is the outgoing connection to the
				// host.
				this.hostDO = new DataObject();
				this.clientDO = new DataObject();
				this.hostToClientDO = new DataObject();

				this.hostDO.workSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				this.clientDO.workSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
				this.hostToClientDO.workSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			}

			public DataObject hostDO;
			public DataObject clientDO;
			public DataObject hostToClientDO;

			/// <summary>
			/// Null until a client is accepted; Update uses this to tell idle listeners from
			/// connected ones.
			/// </summary>
			public PlayerIndex? playerIndex = null;
		}

		/// <summary>
		/// Sent as a 16-bit value in the message header, so both ends need the same member order;
		/// reordering members changes what a received value means.
		/// </summary>
		public enum MessageTypeEnum
		{
			Unknown,
			Chat,
			System,
			Movement,
			Grind,
			Event,
			SyncData
		}

		/// <summary>
		/// Also sent as 16 bits by position. GrindPlayerPressStart and GrindPlayerPressStop are
		/// aliases with the same values as GrindStart and GrindEnd, not new codes.
		/// </summary>
		public enum SubMessageTypeEnum
		{
			None,
			EnableClientChat,
			DisableClientChat,
			HostAllPlayersReady,
			HostStartGame,
			ClientPort,
			ClientPlayerInfo,
			ClientStatusJoin,
			ClientStatusReady,
			ClientStatusNotReady,
			ClientStatusLeave,
			ClientSetDifficultyStud,
			ClientSetDifficultyNoob,
			ClientGameInitalized,
			MovementUp,
			MovementDown,
			MovementLeft,
			MovementRight,
			MoveStart,
			CurrentPlayerData,
			CurrentGameData,
			PlayerArrivedAtNode,
			GrindStart,
			GrindStartNewEdge,
			GrindEnd,
			EventPlayerDied,
			EventGameEnded,
			EventLoadResultScreen,
			EventRestartGame,
			GrindPlayerPressStart = GrindStart,
			GrindPlayerPressStop = GrindEnd
		}

		/// <summary>
		/// Wire frame: a 4-byte ID, a 16-bit type, a 16-bit sub-type, a 16-bit player, then the raw
		/// payload, all in BitConverter's machine byte order.
		/// </summary>
		[Serializable]
		public struct MessageObject
		{
			/// <summary>
			/// Default-valued frame. Since this is a struct, Empty returns a copy, so callers that
			/// set fields on it do not change the shared value.
			/// </summary>
			private static MessageObject _Empty = new MessageObject();

			private int _MessageID;
			private MessageTypeEnum _messageType;
			private SubMessageTypeEnum _subMessageType;
			private PlayerIndex _playerOfInterest;
			private byte[] _messageValue;

			public static MessageObject Empty
			{
				get { return NetworkingClientServerConfigurationScreen.MessageObject._Empty; }
			}

			public MessageObject(int MessageID, byte[] messageValue, PlayerIndex playerOfInterest)
				: this(MessageID, MessageTypeEnum.Chat, messageValue, playerOfInterest)
			{
			}
			public MessageObject(int MessageID, MessageTypeEnum MessageType, byte[] messageValue, PlayerIndex playerOfInterest)
				: this(MessageID, MessageType, SubMessageTypeEnum.None, messageValue, playerOfInterest)
			{
			}
			public MessageObject(int MessageID, MessageTypeEnum MessageType, SubMessageTypeEnum SubMessageType, byte[] messageValue, PlayerIndex playerOfInterest)
			{
				this._MessageID = MessageID;
				this._messageType = MessageType;
				this._subMessageType = SubMessageType;
				this._messageValue = messageValue;
				this._playerOfInterest = playerOfInterest;
			}

			public int MessageID
			{
				get { return this._MessageID; }
				set { this._MessageID = value; }
			}

			public MessageTypeEnum messageType
			{
				get { return this._messageType; }
				set { this._messageType = value; }
			}

			public SubMessageTypeEnum subMessageType
			{
				get { return this._subMessageType; }
				set { this._subMessageType = value; }
			}

			public PlayerIndex playerOfInterest
			{
				get { return this._playerOfInterest; }
				set { this._playerOfInterest = value; }
			}

			public byte[] messageValue
			{
				get { return this._messageValue; }
				set { this._messageValue = value; }
			}

			/// <summary>
			/// For example, a chat from player Two with a 5-byte payload gives 4 + 2 + 2 + 2 + 5 =
			/// 15 bytes, and a null payload gives just the 10 header bytes.
			/// </summary>
			public byte[] GetBytes()
			{
				List<byte> byteList = new List<byte>();
				byteList.AddRange(BitConverter.GetBytes(this._MessageID));
				byteList.AddRange(BitConverter.GetBytes((short)this._messageType));
				byteList.AddRange(BitConverter.GetBytes((short)this._subMessageType));
				byteList.AddRange(BitConverter.GetBytes((short)this._playerOfInterest));

				//the message value could be null
				if (this._messageValue != null)
				{
					byteList.AddRange(this._messageValue);
				}

				return byteList.ToArray();
			}

			/// <summary>
			/// Assigns a byte[] to the current object.
			/// Returns the ending index of fields
			/// </summary>
			public int SetValues(byte[] data)
			{
				// Reads the header fields back in GetBytes order, copies the bytes after offset 10
				// into messageValue, and returns 10, the header length. Fewer than 10 bytes makes
				// BitConverter throw, which ReceiveDone catches.
				int idx = 0;
				this._MessageID = BitConverter.ToInt32(data, idx);
				idx += 4;
				this._messageType = (MessageTypeEnum)BitConverter.ToInt16(data, idx);
				idx += 2;
				this._subMessageType = (SubMessageTypeEnum)BitConverter.ToInt16(data, idx);
				idx += 2;
				this._playerOfInterest = (PlayerIndex)BitConverter.ToInt16(data, idx);
				idx += 2;

				this._messageValue = new byte[data.Length - idx + 1];
				Array.Copy(data, idx, this._messageValue, 0, (data.Length - idx));

				return idx;
			}
		}

		/// <summary>
		/// One player's position and state. GetBytes writes the fields in a fixed order with
		/// counted lists, and SetValues has to read them in exactly that order.
		/// </summary>
		[Serializable, StructLayout(LayoutKind.Sequential)]
		public struct TomMessageData
		{
			private PlayerIndex _playerIndex;
			private Vector2 _screenPosition;
			private Vector2 _boardPosition;
			private Vector2 _prevBoardPosition;
			private List<Vector2> _taggedPointsList;
			private List<StickyMessageData> _stickyMessageDataList;
			private bool _grinding;
			private bool _moving;
			private bool _trapped;
			private float _trappedTimeLeft;
			private Color _trappedColor;

			/// <summary>
			/// Fills the trap fields with not trapped, zero time left and white.
			/// </summary>
			public TomMessageData(
				PlayerIndex playerIndex,
				Vector2 screenPosition, Vector2 boardPosition,
				Vector2 prevBoardPosition,
				bool grinding, bool moving,
				List<Vector2> taggedPointsList,
				List<StickyMessageData> stickyMessageDataList)
				: this(
				playerIndex,
				screenPosition, boardPosition,
				prevBoardPosition,
				grinding, moving,
				taggedPointsList,
				stickyMessageDataList,
				false,
				0f,
				Color.White)
			{
			}

			public TomMessageData(
				PlayerIndex playerIndex,
				Vector2 screenPosition, Vector2 boardPosition,
				Vector2 prevBoardPosition,
				bool grinding, bool moving,
				List<Vector2> taggedPoints,
				List<StickyMessageData> stickyMessageDataList,
				bool trapped,
				float trappedTimeLeft,
				Color trappedColor)
			{
				this._playerIndex = playerIndex;
				this._screenPosition = screenPosition;
				this._boardPosition = boardPosition;
				this._prevBoardPosition = prevBoardPosition;
				this._grinding = grinding;
				this._moving = moving;
				this._taggedPointsList = taggedPoints;
				this._stickyMessageDataList = stickyMessageDataList;
				this._trapped = trapped;
				this._trappedTimeLeft = trappedTimeLeft;
				this._trappedColor = trappedColor;
			}

			public PlayerIndex playerIndex
			{
				get { return this._playerIndex; }
				set { this._playerIndex = value; }
			}

			public Vector2 screenPosition
			{
				get { return this._screenPosition; }
				set { this._screenPosition = value; }
			}

			public Vector2 boardPosition
			{
				get { return this._boardPosition; }
				set { this._boardPosition = value; }
			}

			public Vector2 prevBoardPosition
			{
				get { return this._prevBoardPosition; }
				set { this._prevBoardPosition = value; }
			}

			public List<Vector2> taggedPointsList
			{
				get { return this._taggedPointsList; }
				set { this._taggedPointsList = value; }
			}

			public List<StickyMessageData> stickyMessageDataList
			{
				get { return this._stickyMessageDataList; }
				set { this._stickyMessageDataList = value; }
			}

			public bool grinding
			{
				get { return this._grinding; }
				set { this._grinding = value; }
			}

			public bool moving
			{
				get { return this._moving; }
				set { this._moving = value; }
			}

			public bool trapped
			{
				get { return this._trapped; }
				set { this._trapped = value; }
			}

			public float trappedTimeLeft
			{
				get { return this._trappedTimeLeft; }
				set { this._trappedTimeLeft = value; }
			}

			public Color trappedColor
			{
				get { return this._trappedColor; }
				set { this._trappedColor = value; }
			}

			/// <summary>
			/// Layout: a 2-byte player index, six floats for the three positions, three one-byte
			/// bools, a float timer and four color bytes, 37 bytes in all. Then come a count with
			/// X/Y floats per tagged point, and a count with each sticky entry's own bytes. Both
			/// lists must be non-null; with both empty the total is 37 + 4 + 4 = 45 bytes.
			/// </summary>
			public byte[] GetBytes()
			{
				List<byte> byteList = new List<byte>();

				//get the bytes for each thing in the struct that isn't a raw byte[] or containing a raw byte[]
				byteList.AddRange(BitConverter.GetBytes((short)this._playerIndex));
				byteList.AddRange(BitConverter.GetBytes(this._screenPosition.X));
				byteList.AddRange(BitConverter.GetBytes(this._screenPosition.Y));
				byteList.AddRange(BitConverter.GetBytes(this._boardPosition.X));
				byteList.AddRange(BitConverter.GetBytes(this._boardPosition.Y));
				byteList.AddRange(BitConverter.GetBytes(this._prevBoardPosition.X));
				byteList.AddRange(BitConverter.GetBytes(this._prevBoardPosition.Y));
				byteList.AddRange(BitConverter.GetBytes(this._grinding));
				byteList.AddRange(BitConverter.GetBytes(this._moving));
				byteList.AddRange(BitConverter.GetBytes(this._trapped));
				byteList.AddRange(BitConverter.GetBytes(this._trappedTimeLeft));
				byteList.Add(this._trappedColor.R);
				byteList.Add(this._trappedColor.G);
				byteList.Add(this._trappedColor.B);
				byteList.Add(this._trappedColor.A);
				int len = this._taggedPointsList.Count;
				byteList.AddRange(BitConverter.GetBytes(len));
				if (len > 0)
				{
					for (int i = 0; i < len; i++)
					{
						byteList.AddRange(BitConverter.GetBytes(this._taggedPointsList[i].X));
						byteList.AddRange(BitConverter.GetBytes(this._taggedPointsList[i].Y));
					}
				}
				len = this._stickyMessageDataList.Count;
				byteList.AddRange(BitConverter.GetBytes(len));
				if (len > 0)
				{
					for (int i = 0; i < len; i++)
					{
						byteList.AddRange(this._stickyMessageDataList[i].GetBytes());
					}
				}
				return byteList.ToArray();
			}

			/// <summary>
			/// Returns how many bytes it consumed so a caller reading a list can step to the next
			/// entry. For example, two tagged points and no sticky entries consume 37 + 4 + 16 + 4
			/// = 61 bytes.
			/// </summary>
			public int SetValues(byte[] data, int StartingIndex)
			{
				//it is all or nothing with one message...
				int tempIndex = StartingIndex;
				this._playerIndex = (PlayerIndex)BitConverter.ToInt16(data, StartingIndex);
				StartingIndex += 2;
				this._screenPosition.X = BitConverter.ToSingle(data, StartingIndex);
				StartingIndex += 4;
				this._screenPosition.Y = BitConverter.ToSingle(data, StartingIndex);
				StartingIndex += 4;
				this._boardPosition.X = BitConverter.ToSingle(data, StartingIndex);
				StartingIndex += 4;
				this._boardPosition.Y = BitConverter.ToSingle(data, StartingIndex);
				StartingIndex += 4;
				this._prevBoardPosition.X = BitConverter.ToSingle(data, StartingIndex);
				StartingIndex += 4;
				this._prevBoardPosition.Y = BitConverter.ToSingle(data, StartingIndex);
				StartingIndex += 4;
				this._grinding = BitConverter.ToBoolean(data, StartingIndex);
				StartingIndex += 1;
				this._moving = BitConverter.ToBoolean(data, StartingIndex);
				StartingIndex += 1;
				this._trapped = BitConverter.ToBoolean(data, StartingIndex);
				StartingIndex += 1;
				this._trappedTimeLeft = BitConverter.ToSingle(data, StartingIndex);
				StartingIndex += 4;
				this._trappedColor.R = data[StartingIndex];
				StartingIndex += 1;
				this._trappedColor.G = data[StartingIndex];
				StartingIndex += 1;
				this._trappedColor.B = data[StartingIndex];
				StartingIndex += 1;
				this._trappedColor.A = data[StartingIndex];
				StartingIndex += 1;
				int len = BitConverter.ToInt32(data, StartingIndex);
				StartingIndex += 4;
				// Each tagged point takes 8 bytes, so after the loop the index jumps past all of
				// them at once.
				int byteCount = len * 8;
				this._taggedPointsList = new List<Vector2>();
				if (len > 0)
				{
					int idx = StartingIndex;
					for (int i = 0; i < len; i++)
					{
						Vector2 point = Vector2.Zero;
						point.X = BitConverter.ToSingle(data, idx);
						idx += 4;
						point.Y = BitConverter.ToSingle(data, idx);
						idx += 4;

						this._taggedPointsList.Add(point);
					}
				}
				StartingIndex += byteCount;
				len = BitConverter.ToInt32(data, StartingIndex);
				StartingIndex += 4;
				byteCount = 0;
				if (len > 0)
				{
					int idx = StartingIndex;
					int localByteCount = 0;
					this._stickyMessageDataList = new List<StickyMessageData>();
					for (int i = 0; i < len; i++)
					{
						StickyMessageData point;
						point = new StickyMessageData();
						localByteCount = point.SetValues(data, idx);
						this._stickyMessageDataList.Add(point);

						idx += localByteCount;
						byteCount += localByteCount;
					}
				}
				else
				{
					// An empty sticky list reads back as null, not as an empty list.
					this._stickyMessageDataList = null;
				}
				StartingIndex += byteCount;

				return StartingIndex - tempIndex;
			}
		}

		/// <summary>
		/// Carries the client's listening port in the ClientPort message; it travels through
		/// BinaryFormatter, not a hand-written layout.
		/// </summary>
		[Serializable, StructLayout(LayoutKind.Sequential)]
		public struct NetworkMessageData
		{
			private int _port;

			public NetworkMessageData(int port)
			{
				this._port = port;
			}

			/// <summary>
			/// Gets or sets the port of the NetworkMessageData
			/// </summary>
			public int port
			{
				get { return this._port; }
				set { this._port = value; }
			}

			/// <summary>
			/// Marshal.SizeOf of the boxed struct, which for its single int field is 4 bytes.
			/// </summary>
			public int SizeOf()
			{
				return Marshal.SizeOf(this);
			}
		}

		/// <summary>
		/// Snapshot sent with CurrentGameData: clock, scoreboard, changed edges and tiles, edge
		/// components and player states, hand-encoded as counted collections.
		/// </summary>
		[Serializable, StructLayout(LayoutKind.Sequential)]
		public struct GameMessageData
		{
			private bool _hurryUp;
			private bool _hurryUpColorOn;
			private float _currentClockValue;
			private Vector2[] _scorePositions;
			private short[] _territoryCount;
			private List<short> _changedEdgeList;
			private List<TileMessageData> _changedTileList;
			private List<GraphComponentCore> _edgeComponentList;
			private List<TomMessageData> _tomMessageDataList;

			public GameMessageData(bool hurryUp, bool hurryUpColorOn, float currentClockValue, Vector2[] scorePositions, short[] territoryCount, List<TileMessageData> changedTileList, List<short> changedEdgeList, List<GraphComponentCore> edgeComponentList, List<TomMessageData> tomMessageDataList)
			{
				this._hurryUp = hurryUp;
				this._hurryUpColorOn = hurryUpColorOn;
				this._currentClockValue = currentClockValue;
				this._scorePositions = scorePositions;
				this._territoryCount = territoryCount;
				this._changedTileList = changedTileList;
				this._changedEdgeList = changedEdgeList;
				this._edgeComponentList = edgeComponentList;
				this._tomMessageDataList = tomMessageDataList;
			}

			public bool hurryUp
			{
				get { return this._hurryUp; }
				set { this._hurryUp = value; }
			}

			public bool hurryUpColorOn
			{
				get { return this._hurryUpColorOn; }
				set { this._hurryUpColorOn = value; }
			}

			public float currentClockValue
			{
				get { return this._currentClockValue; }
				set { this._currentClockValue = value; }
			}

			public Vector2[] scorePositions
			{
				get { return this._scorePositions; }
				set { this._scorePositions = value; }
			}

			public short[] territoryCount
			{
				get { return this._territoryCount; }
				set { this._territoryCount = value; }
			}

			public List<short> changedEdgeList
			{
				get { return this._changedEdgeList; }
				set { this._changedEdgeList = value; }
			}

			public List<TileMessageData> changedTileList
			{
				get { return this._changedTileList; }
				set { this._changedTileList = value; }
			}

			public List<GraphComponentCore> edgeComponentList
			{
				get { return this._edgeComponentList; }
				set { this._edgeComponentList = value; }
			}

			public List<TomMessageData> tomMessageDataList
			{
				get { return this._tomMessageDataList; }
				set { this._tomMessageDataList = value; }
			}

			/// <summary>
			/// Layout: two bools and a float clock, then each collection as a 4-byte count followed
			/// by its items. Score positions take 8 bytes each, territory counts and changed edges
			/// 2 each, and tiles, edge components and players their own variable sizes. Every
			/// collection must be non-null here.
			/// </summary>
			public byte[] GetBytes()
			{
				List<byte> byteList = new List<byte>();
				byteList.AddRange(BitConverter.GetBytes(this._hurryUp));
				byteList.AddRange(BitConverter.GetBytes(this._hurryUpColorOn));
				byteList.AddRange(BitConverter.GetBytes(this._currentClockValue));

				int len = this._scorePositions.Length;
				byteList.AddRange(BitConverter.GetBytes(len));
				if (len > 0)
				{
					for (int i = 0; i < len; i++)
					{
						byteList.AddRange(BitConverter.GetBytes(this._scorePositions[i].X));
						byteList.AddRange(BitConverter.GetBytes(this._scorePositions[i].Y));
					}
				}
				len = this._territoryCount.Length;
				byteList.AddRange(BitConverter.GetBytes(len));
				if (len > 0)
				{
					for (int i = 0; i < len; i++)
					{
						byteList.AddRange(BitConverter.GetBytes(this._territoryCount[i]));
					}
				}
				len = this._changedEdgeList.Count;
				byteList.AddRange(BitConverter.GetBytes(len));
				if (len > 0)
				{
					for (int i = 0; i < len; i++)
					{
						byteList.AddRange(BitConverter.GetBytes(this._changedEdgeList[i]));
					}
				}
				len = this._changedTileList.Count;
				byteList.AddRange(BitConverter.GetBytes(len));
				if (len > 0)
				{
					for (int i = 0; i < len; i++)
					{
						byteList.AddRange(this._changedTileList[i].GetBytes());
					}
				}
				len = this._edgeComponentList.Count;
				byteList.AddRange(BitConverter.GetBytes(len));
				if (len > 0)
				{
					for (int i = 0; i < len; i++)
					{
						byteList.AddRange(this._edgeComponentList[i].GetBytes());
					}
				}
				len = this._tomMessageDataList.Count;
				byteList.AddRange(BitConverter.GetBytes(len));
				if (len > 0)
				{
					for (int i = 0; i < len; i++)
					{
						byteList.AddRange(this._tomMessageDataList[i].GetBytes());
					}
				}
				return byteList.ToArray();
			}

			/// <summary>
			/// Reads from offset 0 in GetBytes order. The fixed part ends at 6, so the first count
			/// is at 6 and its items begin at 10; for example, two score positions fill bytes 10 to
			/// 25 and the territory count sits at 26.
			/// </summary>
			public void SetValues(byte[] data)
			{
				this._hurryUp = BitConverter.ToBoolean(data, 0);
				this._hurryUpColorOn = BitConverter.ToBoolean(data, 1);
				this._currentClockValue = BitConverter.ToSingle(data, 2);
				int len = BitConverter.ToInt32(data, 6);
				int StartingIndex = 10;
				// Fixed-size items are skipped by count times size after each loop; variable-size
				// items add up the byte counts that each SetValues returns.
				int byteCount = len * 8;
				if (len > 0)
				{
					int it = StartingIndex;
					int incAmountx = 4;
					int incAmounty = 4;
					this._scorePositions = new Vector2[len];
					for (int i = 0; i < len; i++)
					{
						this._scorePositions[i].X = BitConverter.ToSingle(data, it);
						it += incAmountx;
						this._scorePositions[i].Y = BitConverter.ToSingle(data, it);
						it += incAmounty;
					}
				}
				else
				{
					// An empty collection reads back as null. ReceiveDone null-checks the edge,
					// tile and player lists before using them.
					this._scorePositions = null;
				}
				StartingIndex += byteCount;
				len = BitConverter.ToInt32(data, StartingIndex);
				StartingIndex += 4;
				byteCount = len * 2;
				if (len > 0)
				{
					int it = StartingIndex;
					int incAmount = 2;
					this._territoryCount = new short[len];
					for (int i = 0; i < len; i++)
					{
						this._territoryCount[i] = BitConverter.ToInt16(data, it);
						it += incAmount;
					}
				}
				else
				{
					this._territoryCount = null;
				}
				StartingIndex += byteCount;
				len = BitConverter.ToInt32(data, StartingIndex);
				StartingIndex += 4;
				byteCount = len * 2;
				if (len > 0)
				{
					int it = StartingIndex;
					int incAmount = 2;
					this._changedEdgeList = new List<short>();
					for (int i = 0; i < len; i++)
					{
						this._changedEdgeList.Add(BitConverter.ToInt16(data, it));
						it += incAmount;
					}
				}
				else
				{
					this._changedEdgeList = null;
				}
				StartingIndex += byteCount;
				len = BitConverter.ToInt32(data, StartingIndex);
				StartingIndex += 4;
				byteCount = 0;
				if (len > 0)
				{
					int it = StartingIndex;
					int localByteCountx = 0;
					this._changedTileList = new List<TileMessageData>();
					for (int i = 0; i < len; i++)
					{
						TileMessageData point;
						point = new TileMessageData();
						// Each entry reports its own length, so the read position and the running
						// total both advance by it.
						localByteCountx = point.SetValues(data, it);
						this._changedTileList.Add(point);

						it += localByteCountx;
						byteCount += localByteCountx;
					}
				}
				else
				{
					this._changedTileList = null;
				}
				StartingIndex += byteCount;
				len = BitConverter.ToInt32(data, StartingIndex);
				StartingIndex += 4;
				byteCount = 0;
				if (len > 0)
				{
					int it = StartingIndex;
					int localByteCountx = 0;
					this._edgeComponentList = new List<GraphComponentCore>();
					for (int i = 0; i < len; i++)
					{
						GraphComponentCore point = new GraphComponentCore();
						localByteCountx = point.SetValues(data, it);
						this._edgeComponentList.Add(point);

						it += localByteCountx;
						byteCount += localByteCountx;
					}
				}
				else
				{
					this._edgeComponentList = null;
				}
				StartingIndex += byteCount;
				len = BitConverter.ToInt32(data, StartingIndex);
				StartingIndex += 4;
				byteCount = 0;
				if (len > 0)
				{
					int it = StartingIndex;
					int localByteCountx = 0;
					this._tomMessageDataList = new List<TomMessageData>();
					for (int i = 0; i < len; i++)
					{
						TomMessageData point;
						point = new TomMessageData();
						localByteCountx = point.SetValues(data, it);
						this._tomMessageDataList.Add(point);

						it += localByteCountx;
						byteCount += localByteCountx;
					}
				}
				else
				{
					this._tomMessageDataList = null;
				}
			}
		}

		/// <summary>
		/// Changed tile state addressed by its node's grid position; always 10 bytes on the wire.
		/// </summary>
		[Serializable, StructLayout(LayoutKind.Sequential)]
		public struct TileMessageData
		{
			private short _nodeIndexX;
			private short _nodeIndexY;
			private bool _energySource;
			private bool _energized;
			private bool _energizing;
			private bool _locked;
			private PlayerIndex? _owningPlayerIndex;

			public TileMessageData(short nodeIndexX, short nodeIndexY, bool energySource, bool energized, bool energizing, bool locked, PlayerIndex? owningPlayerIndex)
			{
				this._nodeIndexX = nodeIndexX;
				this._nodeIndexY = nodeIndexY;
				this._energySource = energySource;
				this._energized = energized;
				this._energizing = energizing;
				this._locked = locked;
				this._owningPlayerIndex = owningPlayerIndex;
			}

			public short nodeIndexX
			{
				get { return this._nodeIndexX; }
				set { this._nodeIndexX = value; }
			}

			public short nodeIndexY
			{
				get { return this._nodeIndexY; }
				set { this._nodeIndexY = value; }
			}

			public bool energySource
			{
				get { return this._energySource; }
				set { this._energySource = value; }
			}

			public bool energized
			{
				get { return this._energized; }
				set { this._energized = value; }
			}

			public bool energizing
			{
				get { return this._energizing; }
				set { this._energizing = value; }
			}

			public bool locked
			{
				get { return this._locked; }
				set { this._locked = value; }
			}

			public PlayerIndex? owningPlayerIndex
			{
				get { return this._owningPlayerIndex; }
				set { this._owningPlayerIndex = value; }
			}

			public byte[] GetBytes()
			{
				List<byte> byteList = new List<byte>();
				byteList.AddRange(BitConverter.GetBytes(this._nodeIndexX));
				byteList.AddRange(BitConverter.GetBytes(this._nodeIndexY));
				byteList.AddRange(BitConverter.GetBytes(this._energySource));
				byteList.AddRange(BitConverter.GetBytes(this._energized));
				byteList.AddRange(BitConverter.GetBytes(this._energizing));
				byteList.AddRange(BitConverter.GetBytes(this._locked));
				// No owner is written as -1, since a nullable value has no direct byte form.
				byteList.AddRange(BitConverter.GetBytes(this._owningPlayerIndex.HasValue ? (short)this._owningPlayerIndex.Value : (short)-1));
				return byteList.ToArray();
			}

			public int SetValues(byte[] data, int StartingIndex)
			{
				//it is all or nothing with one message...
				int tempIndex = StartingIndex;
				this._nodeIndexX = BitConverter.ToInt16(data, StartingIndex);
				StartingIndex += 2;
				this._nodeIndexY = BitConverter.ToInt16(data, StartingIndex);
				StartingIndex += 2;
				this._energySource = BitConverter.ToBoolean(data, StartingIndex);
				StartingIndex += 1;
				this._energized = BitConverter.ToBoolean(data, StartingIndex);
				StartingIndex += 1;
				this._energizing = BitConverter.ToBoolean(data, StartingIndex);
				StartingIndex += 1;
				this._locked = BitConverter.ToBoolean(data, StartingIndex);
				StartingIndex += 1;
				short owningIndex = BitConverter.ToInt16(data, StartingIndex);
				// Any negative value reads back as no owner: -1 gives null and 2 gives
				// PlayerIndex.Three.
				this._owningPlayerIndex = (owningIndex < 0) ? (PlayerIndex?)null : (PlayerIndex)owningIndex;
				StartingIndex += 2;

				return StartingIndex - tempIndex;
			}
		}

		/// <summary>
		/// Used to hold data about Pellets that Tom is sharing with the Host...
		/// </summary>
		[Serializable, StructLayout(LayoutKind.Sequential)]
		public struct StickyMessageData
		{
			private short _pelletIndex;
			private bool _enabled;
			private Color _pelletColor;
			private Vector2 _screenPosition;
			private Vector2 _boardPosition;
			private List<ShrapnelMessageData> _shrapnelMessageDataList;

			public StickyMessageData(short pelletIndex, bool enabled, Color pelletColor, Vector2 screenPosition, Vector2 boardPosition, List<ShrapnelMessageData> shrapnelMessageDataList)
			{
				this._pelletIndex = pelletIndex;
				this._enabled = enabled;
				this._pelletColor = pelletColor;
				this._screenPosition = screenPosition;
				this._boardPosition = boardPosition;
				this._shrapnelMessageDataList = shrapnelMessageDataList;
			}

			public short pelletIndex
			{
				get { return this._pelletIndex; }
				set { this._pelletIndex = value; }
			}

			public bool enabled
			{
				get { return this._enabled; }
				set { this._enabled = value; }
			}

			public Color pelletColor
			{
				get { return this._pelletColor; }
				set { this._pelletColor = value; }
			}

			public Vector2 screenPosition
			{
				get { return this._screenPosition; }
				set { this._screenPosition = value; }
			}

			public Vector2 boardPosition
			{
				get { return this._boardPosition; }
				set { this._boardPosition = value; }
			}

			public List<ShrapnelMessageData> shrapnelMessageDataList
			{
				get { return this._shrapnelMessageDataList; }
				set { this._shrapnelMessageDataList = value; }
			}

			/// <summary>
			/// Layout: a 2-byte index, a bool, four color bytes and four floats, 23 bytes in all,
			/// then a shrapnel count and entries. A null shrapnel list is written as count 0, and
			/// one 23-byte shrapnel entry makes 23 + 4 + 23 = 50 bytes.
			/// </summary>
			public byte[] GetBytes()
			{
				List<byte> byteList = new List<byte>();
				byteList.AddRange(BitConverter.GetBytes(this._pelletIndex));
				byteList.AddRange(BitConverter.GetBytes(this._enabled));
				byteList.Add(this._pelletColor.R);
				byteList.Add(this._pelletColor.G);
				byteList.Add(this._pelletColor.B);
				byteList.Add(this._pelletColor.A);
				byteList.AddRange(BitConverter.GetBytes(this._screenPosition.X));
				byteList.AddRange(BitConverter.GetBytes(this._screenPosition.Y));
				byteList.AddRange(BitConverter.GetBytes(this._boardPosition.X));
				byteList.AddRange(BitConverter.GetBytes(this._boardPosition.Y));
				int len = 0;
				if (this._shrapnelMessageDataList != null)
				{
					len = this._shrapnelMessageDataList.Count;
				}
				byteList.AddRange(BitConverter.GetBytes(len));
				if (len > 0)
				{
					for (int i = 0; i < len; i++)
					{
						byteList.AddRange(this._shrapnelMessageDataList[i].GetBytes());
					}
				}
				//shrapnel is a special case for an Array of Arrays...
				return byteList.ToArray();
			}

			/// <summary>
			/// Mirror of GetBytes. Returns the bytes consumed, and a zero count reads back as a
			/// null list.
			/// </summary>
			public int SetValues(byte[] data, int StartingIndex)
			{
				//it is all or nothing with one message...
				int tempIndex = StartingIndex;
				this._pelletIndex = BitConverter.ToInt16(data, StartingIndex);
				StartingIndex += 2;
				this._enabled = BitConverter.ToBoolean(data, StartingIndex);
				StartingIndex += 1;
				this._pelletColor.R = data[StartingIndex];
				StartingIndex += 1;
				this._pelletColor.G = data[StartingIndex];
				StartingIndex += 1;
				this._pelletColor.B = data[StartingIndex];
				StartingIndex += 1;
				this._pelletColor.A = data[StartingIndex];
				StartingIndex += 1;
				this._screenPosition.X = BitConverter.ToSingle(data, StartingIndex);
				StartingIndex += 4;
				this._screenPosition.Y = BitConverter.ToSingle(data, StartingIndex);
				StartingIndex += 4;
				this._boardPosition.X = BitConverter.ToSingle(data, StartingIndex);
				StartingIndex += 4;
				this._boardPosition.Y = BitConverter.ToSingle(data, StartingIndex);
				StartingIndex += 4;

				int len = BitConverter.ToInt32(data, StartingIndex);
				StartingIndex += 4;
				int byteCount = 0;
				if (len > 0)
				{
					int it = StartingIndex;
					int localByteCount = 0;
					this._shrapnelMessageDataList = new List<ShrapnelMessageData>();
					for (int i = 0; i < len; i++)
					{
						ShrapnelMessageData point;
						point = new ShrapnelMessageData();
						localByteCount = point.SetValues(data, it);
						this._shrapnelMessageDataList.Add(point);

						it += localByteCount;
						byteCount += localByteCount;
					}
				}
				else
				{
					this._shrapnelMessageDataList = null;
				}
				StartingIndex += byteCount;

				return StartingIndex - tempIndex;
			}
		}

		/// <summary>
		/// Used to hold data about ShrapnelObjects that Tom is sharing with the Host...
		/// </summary>
		[Serializable, StructLayout(LayoutKind.Sequential)]
		public struct ShrapnelMessageData
		{
			private short _shrapnelIndex;
			private bool _enabled;
			private Color _shrapnelColor;
			private Vector2 _screenPosition;
			private Vector2 _boardPosition;

			public ShrapnelMessageData(short shrapnelIndex, bool enabled, Color shrapnelColor, Vector2 screenPosition, Vector2 boardPosition)
			{
				this._shrapnelIndex = shrapnelIndex;
				this._enabled = enabled;
				this._shrapnelColor = shrapnelColor;
				this._screenPosition = screenPosition;
				this._boardPosition = boardPosition;
			}

			public short shrapnelIndex
			{
				get { return this._shrapnelIndex; }
				set { this._shrapnelIndex = value; }
			}

			public bool enabled
			{
				get { return this._enabled; }
				set { this._enabled = value; }
			}

			public Color shrapnelColor
			{
				get { return this._shrapnelColor; }
				set { this._shrapnelColor = value; }
			}

			public Vector2 screenPosition
			{
				get { return this._screenPosition; }
				set { this._screenPosition = value; }
			}

			public Vector2 boardPosition
			{
				get { return this._boardPosition; }
				set { this._boardPosition = value; }
			}

			/// <summary>
			/// Fixed 23 bytes: a 2-byte index, a 1-byte bool, 4 color bytes and four 4-byte floats.
			/// </summary>
			public byte[] GetBytes()
			{
				List<byte> byteList = new List<byte>();
				byteList.AddRange(BitConverter.GetBytes(this._shrapnelIndex));
				byteList.AddRange(BitConverter.GetBytes(this._enabled));
				byteList.Add(this._shrapnelColor.R);
				byteList.Add(this._shrapnelColor.G);
				byteList.Add(this._shrapnelColor.B);
				byteList.Add(this._shrapnelColor.A);
				byteList.AddRange(BitConverter.GetBytes(this._screenPosition.X));
				byteList.AddRange(BitConverter.GetBytes(this._screenPosition.Y));
				byteList.AddRange(BitConverter.GetBytes(this._boardPosition.X));
				byteList.AddRange(BitConverter.GetBytes(this._boardPosition.Y));

				return byteList.ToArray();
			}

			/// <summary>
			/// Returns 23 on every call, since every field has a fixed size.
			/// </summary>
			public int SetValues(byte[] data, int StartingIndex)
			{
				//it is all or nothing with one message...
				int tempIndex = StartingIndex;
				this._shrapnelIndex = BitConverter.ToInt16(data, StartingIndex);
				StartingIndex += 2;
				this._enabled = BitConverter.ToBoolean(data, StartingIndex);
				StartingIndex += 1;
				this._shrapnelColor.R = data[StartingIndex];
				StartingIndex += 1;
				this._shrapnelColor.G = data[StartingIndex];
				StartingIndex += 1;
				this._shrapnelColor.B = data[StartingIndex];
				StartingIndex += 1;
				this._shrapnelColor.A = data[StartingIndex];
				StartingIndex += 1;
				this._screenPosition.X = BitConverter.ToSingle(data, StartingIndex);
				StartingIndex += 4;
				this._screenPosition.Y = BitConverter.ToSingle(data, StartingIndex);
				StartingIndex += 4;
				this._boardPosition.X = BitConverter.ToSingle(data, StartingIndex);
				StartingIndex += 4;
				this._boardPosition.Y = BitConverter.ToSingle(data, StartingIndex);
				StartingIndex += 4;

				return StartingIndex - tempIndex;
			}
		}

		/// <summary>
		/// Pairs an event sub-type with the player it concerns while it waits in
		/// queuedEventMessages.
		/// </summary>
		[Serializable, StructLayout(LayoutKind.Sequential)]
		public struct EventMessageData
		{
			private SubMessageTypeEnum _eventMessageType;
			private PlayerIndex _playerOfInterest;

			public EventMessageData(SubMessageTypeEnum eventMessageType, PlayerIndex playerOfInterest)
			{
				this._eventMessageType = eventMessageType;
				this._playerOfInterest = playerOfInterest;
			}

			public SubMessageTypeEnum eventMessageType
			{
				get { return this._eventMessageType; }
				set { this._eventMessageType = value; }
			}

			public PlayerIndex playerOfInterest
			{
				get { return this._playerOfInterest; }
				set { this._playerOfInterest = value; }
			}
		}

		/// <summary>
		/// Payload of EventGameEnded, carried by BinaryFormatter; ReceiveDone passes its fields
		/// straight to the victory screen.
		/// </summary>
		[Serializable, StructLayout(LayoutKind.Sequential)]
		public struct TerritoryEndGameData
		{
			private bool _isDominationWin;
			private short _winningPlayer;
			private short[] _territoryCount;
			private short[] _territoryPlaces;
			private short _tileCount;

			public TerritoryEndGameData(short winningPlayer, short[] territoryCount, short[] territoryPlaces, short tileCount, bool isDominationWin)
			{
				this._winningPlayer = winningPlayer;
				this._territoryCount = territoryCount;
				this._territoryPlaces = territoryPlaces;
				this._tileCount = tileCount;
				this._isDominationWin = isDominationWin;
			}

			public bool isDominationWin
			{
				get { return this._isDominationWin; }
				set { this._isDominationWin = value; }
			}

			public short winningPlayer
			{
				get { return this._winningPlayer; }
				set { this._winningPlayer = value; }
			}

			public short[] territoryCount
			{
				get { return this._territoryCount; }
				set { this._territoryCount = value; }
			}

			public short[] territoryPlaces
			{
				get { return this._territoryPlaces; }
				set { this._territoryPlaces = value; }
			}

			public short tileCount
			{
				get { return this._tileCount; }
				set { this._tileCount = value; }
			}
		}


		/// <summary>
		/// A list of these is the EventLoadResultScreen payload, carried by BinaryFormatter.
		/// </summary>
		[Serializable, StructLayout(LayoutKind.Sequential)]
		public struct RollResultsData
		{
			private PlayerIndex _playerIndex;
			private RoleTypes _roleType;
			private int _achievedRoleValue;

			public RollResultsData(PlayerIndex playerIndex, RoleTypes roleType, int achievedRoleValue)
			{
				this._playerIndex = playerIndex;
				this._roleType = roleType;
				this._achievedRoleValue = achievedRoleValue;
			}

			public PlayerIndex playerIndex
			{
				get { return this._playerIndex; }
				set { this._playerIndex = value; }
			}

			public RoleTypes roleType
			{
				get { return this._roleType; }
				set { this._roleType = value; }
			}

			public int achievedRoleValue
			{
				get { return this._achievedRoleValue; }
				set { this._achievedRoleValue = value; }
			}
		}

		/// <summary>
		/// Lets the formatter build only the types that message payloads carry: this screen's
		/// message structs, Vector2, Color, enums, primitives, and lists and arrays of them. Any other
		/// type in the bytes stops the read.
		/// </summary>
		private sealed class PayloadBinder : System.Runtime.Serialization.SerializationBinder
		{
			/// <summary>
			/// Resolves the named type and accepts it only if IsPayloadType does. An unknown or
			/// disallowed type throws, which DeSerializeToObject catches and turns into null.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				Type type = Type.GetType(typeName + ", " + assemblyName, false);
				if (type == null || !IsPayloadType(type))
					throw new System.Runtime.Serialization.SerializationException("Not a message payload type: " + typeName);
				return type;
			}

			/// <summary>
			/// Unwraps arrays and List&lt;T&gt; to their element type, so
			/// List&lt;TileMessageData&gt; is judged by TileMessageData. Other types pass only as
			/// primitives, enums, Vector2, Color or structs declared inside this screen.
			/// </summary>
			private static bool IsPayloadType(Type type)
			{
				if (type.IsArray)
					return IsPayloadType(type.GetElementType());
				if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
					return IsPayloadType(type.GetGenericArguments()[0]);
				return type.IsPrimitive || type.IsEnum || type == typeof(Vector2) || type == typeof(Color) || (type.IsValueType && type.DeclaringType == typeof(NetworkingClientServerConfigurationScreen));
			}
		}

		/// <summary>
		/// Deserializes a BinaryFormatter payload through PayloadBinder. Any failure, including a
		/// rejected type or a null array, is logged and returns null, so callers that cast the
		/// result to a struct throw on that null.
		/// </summary>
		public static object DeSerializeToObject(byte[] data)
		{
			try
			{
				BinaryFormatter formatter = new BinaryFormatter();
				formatter.Binder = new PayloadBinder();
				MemoryStream stream = new MemoryStream();
				stream.Write(data, 0, data.Length);
				stream.Position = 0;
				Object obj = formatter.Deserialize(stream);
				stream.Close();
				return obj;
			}
			catch (Exception ex)
			{
				Debug.WriteLine(ex.ToString());
				return null;
			}
		}

		/// <summary>
		/// Writes the object with BinaryFormatter and copies the stream into a new array. A type
		/// not marked Serializable makes Serialize throw to the caller, since nothing here catches
		/// it.
		/// </summary>
		public static byte[] SerializeObject(Object ObjectToSerialize)
		{
			BinaryFormatter formatter = new BinaryFormatter();
			MemoryStream stream = new MemoryStream();
			formatter.Serialize(stream, ObjectToSerialize);
			stream.Position = 0;

			byte[] returnValue = new byte[stream.Length];
			stream.Read(returnValue, 0, (int)stream.Length);
			stream.Close();
			return returnValue;
		}

		/// <summary>
		/// Wraps the arguments in a MessageObject under the next shared MessageID and serializes
		/// the whole struct with BinaryFormatter, unlike the fixed layout of GetBytes. The ID used
		/// is returned through newMessageID: the first call gives 0, the next 1.
		/// </summary>
		public static byte[] SerializeMessage(MessageTypeEnum MessageType, SubMessageTypeEnum SubMessageType, byte[] Message, PlayerIndex playerOfInterest, out int newMessageID)
		{
			newMessageID = -1;
			BinaryFormatter formatter = new BinaryFormatter();
			MemoryStream stream = new MemoryStream();
			newMessageID = NetworkingClientServerConfigurationScreen.MessageID++;
			MessageObject massageObject = new MessageObject(newMessageID, MessageType, SubMessageType, Message, playerOfInterest);
			formatter.Serialize(stream, massageObject);
			stream.Position = 0;

			byte[] returnValue = new byte[stream.Length];
			stream.Read(returnValue, 0, (int)stream.Length);
			stream.Close();
			return returnValue;
		}
	}
}
