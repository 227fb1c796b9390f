#region File Description
//-----------------------------------------------------------------------------
// InputState.cs
//-----------------------------------------------------------------------------
#endregion

#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using CircuitGame.ScreenManagment;

#endregion

namespace CircuitGame
{
    /// <summary>
    /// Helper for reading input from keyboard and gamepad. This class tracks both
    /// the current and previous state of both input devices, and implements query
    /// properties for high level input actions such as "move up through the menu"
    /// or "pause the game".
    /// </summary>
    public class InputState
    {
        /// <summary>
        /// Sizes every per-slot array and bounds the loops in Update, yet ResetControllerObjects,
        /// ResetInputTypes and the thumbstick methods address slots 0 to 3 by literal index. A
        /// value above 4 leaves controllerObjects entries past index 3 null, and Update then
        /// dereferences them. A value below 4 makes those literal indexes throw.
        /// </summary>
        public const int MaxInputs = 4;
        #region Fields

        /// <summary>
        /// Simple accessor to our singleton
        /// </summary>
        public static InputState GetInstance()
        {
            // Returns the static instance built by the field initializer further down. The
            // constructor stays public, so an InputState made with new gets its own controller
            // objects and DirectInput manager. Player1IsKeyboard still reads only this static one.
            return instanceInputState;
        }

        /// <summary>
        /// Event that is invoked when left thumbstick exceeds
        /// threshold (either for the first time after after a long
        /// period of not moving the thumbstick, or when after already
        /// having exceeded the threshold for one or more frames)
        /// </summary>
        public event EventHandler<ThumbstickDirectionEventHandler> LTSDirectionEvent;

        /// <summary>
        /// Re-raised by InputState_controllerDisconnectedEvent with this InputState as sender. It
        /// fires only for player slots whose input type is Controller or ControllerAndAllKeyboard;
        /// disconnects on other slots are dropped.
        /// </summary>
        public event EventHandler<ControllerObject.ControllerEventArgs> ControllerDisconnected;

        /// <summary>
        /// Re-raised by InputState_controllerConnectedEvent under the same slot-type filter as
        /// ControllerDisconnected. The handler fills in the event's inputType before listeners see
        /// it.
        /// </summary>
        public event EventHandler<ControllerObject.ControllerEventArgs> ControllerConnected;

        /// <summary>
        /// Property indicating if the last interacted input type was the keyboard.
        /// Used for helping with screen prompt text for UI
        /// </summary>
        public static bool IsUsingKeyboard
        {
            // The backing field is static, so one flag is shared by every instance. IsKeyPress
            // sets it to true on a hit. IsButtonPress, the controller-connected handler and
            // thumbstick movement in PlayerInputKeyboardLeft set it to false.
            get { return _IsUsingKeyboard; }
            set { _IsUsingKeyboard = value; }
        }

        public static bool Player1IsKeyboard
        {
            // Looks only at player slot 0 of the static instance. Keyboard and AllKeyboard give
            // true, and ControllerAndAllKeyboard defers to whichever device was used last. Any
            // other type, or a missing instance, gives false.
            get
            {
                if (instanceInputState != null)
                {
                    if (instanceInputState.inputTypes[0] == InputTypeEnum.Keyboard ||
                        instanceInputState.inputTypes[0] == InputTypeEnum.AllKeyboard)
                    {
                        return true;
                    }
                    else if (instanceInputState.inputTypes[0] == InputTypeEnum.ControllerAndAllKeyboard)
                    {
                        return InputState.IsUsingKeyboard;
                    }
                }

                return false;
            }
        }
        /// <summary>
        /// Snapshot of each controller object's controllerType, taken at the end of
        /// ResetControllerObjects. Every reset replaces the whole array, so a reference kept from
        /// an earlier reset stops changing.
        /// </summary>
        public ControllerTypeEnum[] controllerTypesDefault;
        /// <summary>
        /// This class never assigns this array. IsButtonReleased indexes it by the translated
        /// player slot, so it has to be set to at least MaxInputs entries from outside before that
        /// method runs; otherwise the call throws.
        /// </summary>
        public ControllerTypeEnum[] controllerTypes;

        /// <summary>
        /// Input scheme per player slot, indexed by the untranslated PlayerIndex value. Every
        /// routing method branches on it. ResetInputTypes sets all four entries to None, and until
        /// something assigns them each entry holds the enum's zero value.
        /// </summary>
        public InputTypeEnum[] inputTypes;


        /// <summary>
        /// Keyboard snapshots per slot. Update copies Current into Last before reading fresh state,
        /// so a new press is Current down with Last up, and a release is the reverse. Every query
        /// made between two Updates sees the same pair.
        /// </summary>
        public readonly KeyboardState[] CurrentKeyboardStates;
        public readonly KeyboardState[] LastKeyboardStates;

        /// <summary>
        /// Raw XNA gamepad snapshots, rotated the same way as the keyboard arrays. Update uses the
        /// current entries for hot-plug detection, and IsButtonReleased and PlayerInputKeyboardLeft
        /// also read them.
        /// </summary>
        public readonly GamePadState[] CurrentGamePadStates;
        public readonly GamePadState[] LastGamePadStates;

        /// <summary>
        /// One object per XNA PlayerIndex, created once and reused by later resets. Lookups match
        /// each object's inputPlayerIndex rather than its array position, so the player slot an
        /// object serves can differ from where it sits in the array.
        /// </summary>
        public ControllerObject[] controllerObjects;

        /// <summary>
        /// Created together with the controller objects on the first reset and kept afterwards.
        /// Every DirectInputState built here receives this same manager by ref. Update drives it
        /// only while HasActiveController reports true.
        /// </summary>
        public DirectInputManager DIManager;

        /// <summary>
        /// Connection state seen for each slot on the previous main-menu Update, used to spot plug
        /// and unplug transitions. Each ResetControllerObjects replaces it with an all-false array.
        /// </summary>
        public bool[] GamePadWasConnected;
        /// <summary>
        /// Stays false until the end of the first pass through Update's slot loop. Because it flips
        /// after slot 0, only slot 0's first reading is recorded without triggering SetInput or
        /// Reset. ResetControllerObjects never clears it.
        /// </summary>
        bool isGPConnectedStateInitalized;

        //make this input type singleton instance - only should create once per game!
        private static InputState instanceInputState = new InputState();

        /// <summary>
        /// Starts as true, so the keyboard counts as the last-used device until a controller press
        /// or a controller connection clears it.
        /// </summary>
        private static bool _IsUsingKeyboard = true;

        #endregion
        #region Initialization
        /// <summary>
        /// Constructs a new input state.
        /// </summary>
        public InputState()
        {
            // Runs before the state arrays exist. This order works only because the reset touches
            // just controllerObjects, DIManager, controllerTypesDefault and GamePadWasConnected.
            // Anything added to it that reads inputTypes or the keyboard and gamepad arrays would
            // find them null here.
            ResetControllerObjects();

            // The readonly arrays can be assigned only in the constructor. Update later replaces
            // their elements, never the arrays themselves.
            CurrentKeyboardStates = new KeyboardState[MaxInputs];
            LastKeyboardStates = new KeyboardState[MaxInputs];
            CurrentGamePadStates = new GamePadState[MaxInputs];
            LastGamePadStates = new GamePadState[MaxInputs];
            inputTypes = new InputTypeEnum[MaxInputs];

            // Called last in construction. The routing methods index PlayerInputMaps.keyboardMap,
            // keyboardMapDefault and gamepadMap, so those tables have to be ready before any
            // query.
            PlayerInputMaps.Initialize();
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// On the first call it builds the DirectInput manager and four controller objects and
        /// wires their events; later calls only Reset the existing objects. Either way it then
        /// binds an XInput pad to each slot where XNA reports one connected. Each slot still
        /// unbound gets a DirectInput device by enumeration position. Finally it snapshots the
        /// resulting types and clears the connection history.
        /// </summary>
        public void ResetControllerObjects()
        {
            if (controllerObjects == null)
            {
                // Built only on the first call. DirectInputState objects created by later resets
                // therefore share the manager that earlier ones were given.
                DIManager = new DirectInputManager();

                controllerObjects = new ControllerObject[MaxInputs];
                controllerObjects[0] = new ControllerObject(PlayerIndex.One);
                controllerObjects[1] = new ControllerObject(PlayerIndex.Two);
                controllerObjects[2] = new ControllerObject(PlayerIndex.Three);
                controllerObjects[3] = new ControllerObject(PlayerIndex.Four);

                // Subscribing only inside the create branch keeps repeated resets from stacking
                // duplicate handlers. All four objects feed one forwarding handler, which
                // re-raises on LTSDirectionEvent with the original sender.
                controllerObjects[0].analogInputState.LTSDirectionEvent += new EventHandler<ThumbstickDirectionEventHandler>(analogInputState_LTSDirectionEvent);
                controllerObjects[1].analogInputState.LTSDirectionEvent += new EventHandler<ThumbstickDirectionEventHandler>(analogInputState_LTSDirectionEvent);
                controllerObjects[2].analogInputState.LTSDirectionEvent += new EventHandler<ThumbstickDirectionEventHandler>(analogInputState_LTSDirectionEvent);
                controllerObjects[3].analogInputState.LTSDirectionEvent += new EventHandler<ThumbstickDirectionEventHandler>(analogInputState_LTSDirectionEvent);

                // All four objects share each of the two connection handlers. The handlers tell
                // the objects apart only through the event args' inputPlayerIndex.
                controllerObjects[0].controllerDisconnectedEvent += new EventHandler<ControllerObject.ControllerEventArgs>(InputState_controllerDisconnectedEvent);
                controllerObjects[1].controllerDisconnectedEvent += new EventHandler<ControllerObject.ControllerEventArgs>(InputState_controllerDisconnectedEvent);
                controllerObjects[2].controllerDisconnectedEvent += new EventHandler<ControllerObject.ControllerEventArgs>(InputState_controllerDisconnectedEvent);
                controllerObjects[3].controllerDisconnectedEvent += new EventHandler<ControllerObject.ControllerEventArgs>(InputState_controllerDisconnectedEvent);

                controllerObjects[0].controllerConnectedEvent += new EventHandler<ControllerObject.ControllerEventArgs>(InputState_controllerConnectedEvent);
                controllerObjects[1].controllerConnectedEvent += new EventHandler<ControllerObject.ControllerEventArgs>(InputState_controllerConnectedEvent);
                controllerObjects[2].controllerConnectedEvent += new EventHandler<ControllerObject.ControllerEventArgs>(InputState_controllerConnectedEvent);
                controllerObjects[3].controllerConnectedEvent += new EventHandler<ControllerObject.ControllerEventArgs>(InputState_controllerConnectedEvent);
            }
            else
            {
                // Existing objects keep their event subscriptions on this path. The DirectInput
                // checks below test controllerType against None, so a type that survives Reset
                // would stop that slot from taking a DirectInput device.
                controllerObjects[0].Reset();
                controllerObjects[1].Reset();
                controllerObjects[2].Reset();
                controllerObjects[3].Reset();
            }

            controllerTypesDefault = new ControllerTypeEnum[MaxInputs];
            

            // XNA slots take priority. A connected pad binds controller object i as
            // XInputGamePadStyle, with both index arguments set to its own PlayerIndex. Slots
            // without a connected pad are left for the DirectInput pass below.
            GamePadState gps1 = Microsoft.Xna.Framework.Input.GamePad.GetState(PlayerIndex.One);
            if (gps1.IsConnected)
            {
                controllerObjects[0].SetInput(ControllerTypeEnum.XInputGamePadStyle, PlayerIndex.One, PlayerIndex.One);
            }


            GamePadState gps2 = Microsoft.Xna.Framework.Input.GamePad.GetState(PlayerIndex.Two);
            if (gps2.IsConnected)
            {
                controllerObjects[1].SetInput(ControllerTypeEnum.XInputGamePadStyle, PlayerIndex.Two, PlayerIndex.Two);
            }

            GamePadState gps3 = Microsoft.Xna.Framework.Input.GamePad.GetState(PlayerIndex.Three);
            if (gps3.IsConnected)
            {
                controllerObjects[2].SetInput(ControllerTypeEnum.XInputGamePadStyle, PlayerIndex.Three, PlayerIndex.Three);
            }

            GamePadState gps4 = Microsoft.Xna.Framework.Input.GamePad.GetState(PlayerIndex.Four);
            if (gps4.IsConnected)
            {
                controllerObjects[3].SetInput(ControllerTypeEnum.XInputGamePadStyle, PlayerIndex.Four, PlayerIndex.Four);
            }

            // Lists the attached DirectInput game controllers through SlimDX. A fresh DirectInput
            // object is created on each reset.
            SlimDX.DirectInput.DirectInput di = new SlimDX.DirectInput.DirectInput();
            IList<SlimDX.DirectInput.DeviceInstance> listOfDevices = di.GetDevices(SlimDX.DirectInput.DeviceClass.GameController, SlimDX.DirectInput.DeviceEnumerationFlags.AttachedOnly);
            // diPlayers ends up holding PlayerIndex values 0 up to the device count minus 1. So
            // Contains(PlayerIndex.Three) only means that at least three devices were found.
            // Positions of 4 or more cast to undefined PlayerIndex values, which the checks below
            // never ask about.
            List<PlayerIndex> diPlayers = new List<PlayerIndex>();

            int numDevices = listOfDevices.Count;
            if (numDevices > 0)
            {
                for (int i = 0; i < numDevices; i++)
                {
                    SlimDX.DirectInput.DeviceInstance instance = listOfDevices[i];
                    // Only the position is recorded. The device instance is read again later,
                    // straight from listOfDevices at the same position.
                    diPlayers.Add((PlayerIndex)i);
                }
            }

            // Device n can be paired only with controller object n. Example: an XInput pad sits on
            // slot One and two DirectInput devices are found. Slot One is skipped, slot Two takes
            // listOfDevices[1], and listOfDevices[0] is left unassigned.
            if (controllerObjects[0].controllerType == ControllerTypeEnum.None && diPlayers.Contains(PlayerIndex.One))
            {
                controllerObjects[0].controllerType = ControllerTypeEnum.DInputStyle;
                controllerObjects[0].directInputState = new DirectInputState(ref DIManager, listOfDevices[0], PlayerIndex.One);
            }

            if (controllerObjects[1].controllerType == ControllerTypeEnum.None && diPlayers.Contains(PlayerIndex.Two))
            {
                controllerObjects[1].controllerType = ControllerTypeEnum.DInputStyle;
                controllerObjects[1].directInputState = new DirectInputState(ref DIManager, listOfDevices[1], PlayerIndex.Two);
            }

            if (controllerObjects[2].controllerType == ControllerTypeEnum.None && diPlayers.Contains(PlayerIndex.Three))
            {
                controllerObjects[2].controllerType = ControllerTypeEnum.DInputStyle;
                controllerObjects[2].directInputState = new DirectInputState(ref DIManager, listOfDevices[2], PlayerIndex.Three);
            }

            if (controllerObjects[3].controllerType == ControllerTypeEnum.None && diPlayers.Contains(PlayerIndex.Four))
            {
                controllerObjects[3].controllerType = ControllerTypeEnum.DInputStyle;
                controllerObjects[3].directInputState = new DirectInputState(ref DIManager, listOfDevices[3], PlayerIndex.Four);
            }

            // Recorded after both probing passes. Each entry is XInputGamePadStyle, DInputStyle,
            // or whatever type the object already carried.
            controllerTypesDefault[0] = controllerObjects[0].controllerType;
            controllerTypesDefault[1] = controllerObjects[1].controllerType;
            controllerTypesDefault[2] = controllerObjects[2].controllerType;
            controllerTypesDefault[3] = controllerObjects[3].controllerType;

            // A fresh all-false history means the next main-menu Update treats every connected pad
            // as newly connected, once isGPConnectedStateInitalized is true, and calls SetInput on
            // it.
            GamePadWasConnected = new bool[MaxInputs];
        }

        /// <summary>
        /// Reads the latest state of the keyboard and gamepad.
        /// This method should be called only once per frame.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            // DirectInput state is refreshed first, then each controller object, then the raw XNA
            // snapshots. Queries made later in the frame see all three from the same Update.
            if(DIManager.HasActiveController())
                DIManager.Update(gameTime);

            for (int i = 0; i < MaxInputs; i++)
            {
                // Every controller object is updated whether bound or not, so all MaxInputs array
                // entries must be non-null.
                controllerObjects[i].Update(gameTime);
            }

            for (int i = 0; i < MaxInputs; i++)
            {
                // Rotating before reading is what makes the edge tests work. Without it Last would
                // never change, and a held key would read as a new press on every frame.
                LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];

                // The loop counter is cast straight to PlayerIndex, so array slot i holds XNA
                // PlayerIndex i with no PlayerInputMaps translation.
                CurrentKeyboardStates[i] = Keyboard.GetState((PlayerIndex)i);
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);

                // Hot-plug handling runs only while the main-menu flag is set. Elsewhere
                // GamePadWasConnected keeps its last main-menu values, so a change made meanwhile
                // shows up as a transition on returning to the menu.
                if (GlobalSettings.onMainMenu)
                {
                    if (CurrentGamePadStates[i].IsConnected)
                    {
                        if (GamePadWasConnected[i] == false && isGPConnectedStateInitalized)
                        {
                            // A pad that appears on slot i rebinds controller object i as
                            // XInputGamePadStyle with both indexes set to i. Example: a pad is
                            // plugged into slot 2 while the menu is open. That frame
                            // GamePadWasConnected[2] is false and IsConnected is true, so SetInput
                            // runs once. The flag then turns true, which stops repeats.
                            controllerObjects[i].SetInput(ControllerTypeEnum.XInputGamePadStyle, (PlayerIndex)i, (PlayerIndex)i);
                        }

                        GamePadWasConnected[i] = true;
                    }
                    else
                    {
                        if (isGPConnectedStateInitalized)
                        {
                            if (GamePadWasConnected[i] == true && isGPConnectedStateInitalized)
                            {
                                // A pad that was connected last frame and is gone now resets
                                // controller object i. Its flag then records the disconnect, so
                                // the Reset happens once.
                                controllerObjects[i].Reset();
                            }

                            GamePadWasConnected[i] = false;
                        }
                    }
                }

                if (!isGPConnectedStateInitalized)
                {
                    // Set inside the loop, so it turns true after slot 0 of the very first Update
                    // rather than after all slots.
                    isGPConnectedStateInitalized = true;
                }
            }
        }

        public void IgnoreControllerDisconnect(int inputSlotIndex)
        {
            // Finds the controller object serving the given slot number and turns off its
            // disconnect events. If no object serves that slot, nothing happens. The int is cast
            // to PlayerIndex with no range check.
            int foundIndex = -1;
            if (TryGetControllerObjectByPlayerPosition((PlayerIndex)inputSlotIndex, out foundIndex))
            {
                controllerObjects[foundIndex].DisableDisconnectedControllerEvents();
            }
        }

        

        public void ResetInputTypes()
        {
            // After this every slot is None. The controlling-player routes treat None as mixed
            // input: the slot's own bound key first, then the mapped button.
            inputTypes[0] = InputTypeEnum.None;
            inputTypes[1] = InputTypeEnum.None;
            inputTypes[2] = InputTypeEnum.None;
            inputTypes[3] = InputTypeEnum.None;
        }

        public bool IsKeyPress(bool newKeyPress, Keys key, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // Convenience overload that allows modifier keys. A hit also marks the keyboard as the
            // last-used device, which the inner call has already done.
            bool bo = IsKeyPress(newKeyPress, key, controllingPlayer, false, out playerIndex);
            if (bo)
            {
                _IsUsingKeyboard = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same as overloaded method, but allows for exceptions of not allowing key detection if they are a modifier key(for example, hotkeys containing these keys);
        /// </summary>
        /// <param name="newKeyPress"></param>
        /// <param name="key"></param>
        /// <param name="controllingPlayer"></param>
        /// <param name="disallowModifierKeys"></param>
        /// <param name="playerIndex"></param>
        /// <returns></returns>
        public bool IsKeyPress(bool newKeyPress, Keys key, PlayerIndex? controllingPlayer, bool disallowModifierKeys, out PlayerIndex playerIndex)
        {
            // Unlike IsKeyRelease, this uses the controlling player's value directly as the
            // keyboard array index, with no PlayerInputMaps lookup, so callers pass an
            // untranslated slot.
            if (controllingPlayer != null)
            {
                playerIndex = controllingPlayer.Value;
                int index = (int)playerIndex;
                // With disallowModifierKeys set, any held Alt, Control or Shift fails the whole
                // check before the requested key is looked at. Example: asking for Enter while
                // Left Shift is down returns false, and asking for LeftShift itself can then never
                // succeed.
                if (disallowModifierKeys && (CurrentKeyboardStates[index].IsKeyDown(Keys.LeftAlt) ||
                                             CurrentKeyboardStates[index].IsKeyDown(Keys.RightAlt) ||
                                             CurrentKeyboardStates[index].IsKeyDown(Keys.LeftControl) ||
                                             CurrentKeyboardStates[index].IsKeyDown(Keys.RightControl) ||
                                             CurrentKeyboardStates[index].IsKeyDown(Keys.LeftShift) ||
                                             CurrentKeyboardStates[index].IsKeyDown(Keys.RightShift)))
                {
                    return false;
                }

                bool foundKeyPress = false;

                if (newKeyPress)
                {
                    // A new press needs the key down now and up in the previous snapshot, so
                    // holding the key gives true only on its first frame.
                    foundKeyPress = CurrentKeyboardStates[index].IsKeyDown(key) &&
                                    LastKeyboardStates[index].IsKeyUp(key);
                    if (foundKeyPress)
                    {
                        _IsUsingKeyboard = true;
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                // Level check: true on every frame the key is held.
                foundKeyPress = CurrentKeyboardStates[index].IsKeyDown(key);
                if (foundKeyPress)
                {
                    _IsUsingKeyboard = true;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            //This routes to check for all controlling players - meaning any controller or keyboard setup will be checked
            else
            {
                // The slots are tried from One to Four in order, and the first hit wins, with
                // playerIndex naming that slot. If all miss, playerIndex is left as Four, because
                // each attempt assigns it before testing.
                return IsKeyPress(newKeyPress, key, PlayerIndex.One, disallowModifierKeys, out playerIndex)
                       || IsKeyPress(newKeyPress, key, PlayerIndex.Two, disallowModifierKeys, out playerIndex)
                       || IsKeyPress(newKeyPress, key, PlayerIndex.Three, disallowModifierKeys, out playerIndex)
                       || IsKeyPress(newKeyPress, key, PlayerIndex.Four, disallowModifierKeys, out playerIndex);
            }
        }

        /// <summary>
        /// Release differs in the fact that it assumes the input is a keyboard input only. This method
        /// doesn't check against other input types including gamepads. This method should be routed
        /// when looking for keyboard release input only.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="controllingPlayer"></param>
        /// <param name="playerIndex"></param>
        /// <returns></returns>
        public bool IsKeyRelease(Keys key, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {

            // Default for the out value; both branches overwrite it.
            playerIndex = 0;

            if (controllingPlayer.HasValue)
            {
                // Release checks translate the player through PlayerInputMaps and read the
                // keyboard snapshot at the translated index. .Value needs the map to return a
                // value; if it returns null, an InvalidOperationException is thrown.
                controllingPlayer = PlayerInputMaps.GetMappedIndex(controllingPlayer.Value);
                playerIndex = controllingPlayer.Value;
                int index = (int)playerIndex;
                // Release edge: up now and down in the previous snapshot, so it holds only on the
                // first frame after letting go.
                return CurrentKeyboardStates[index].IsKeyUp(key) &&
                       LastKeyboardStates[index].IsKeyDown(key);
            }
            //This routes to check for all controlling players - meaning any controller or keyboard setup will be checked
            else
            {
                // Tries One to Four, each translated by the recursive call. On a total miss,
                // playerIndex holds the translated value for Four.
                return IsKeyRelease(key, PlayerIndex.One, out playerIndex)
                       || IsKeyRelease(key, PlayerIndex.Two, out playerIndex)
                       || IsKeyRelease(key, PlayerIndex.Three, out playerIndex)
                       || IsKeyRelease(key, PlayerIndex.Four, out playerIndex);
            }
        }

        public bool IsKeyUp(Keys key, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {

            playerIndex = 0;

            if (controllingPlayer.HasValue)
            {
                // Same translation as IsKeyRelease, but a level test: true on every frame the key
                // is not held.
                controllingPlayer = PlayerInputMaps.GetMappedIndex(controllingPlayer.Value);
                playerIndex = controllingPlayer.Value;
                int index = (int)playerIndex;
                return CurrentKeyboardStates[index].IsKeyUp(key);
            }
            //This routes to check for all controlling players - meaning any controller or keyboard setup will be checked
            else
            {
                return IsKeyRelease(key, PlayerIndex.One, out playerIndex)
                       || IsKeyRelease(key, PlayerIndex.Two, out playerIndex)
                       || IsKeyRelease(key, PlayerIndex.Three, out playerIndex)
                       || IsKeyRelease(key, PlayerIndex.Four, out playerIndex);
            }
        }

        /// <summary>
        /// Checks for a button press on the controller object assigned to the player.
        /// This method does not understand different input types,
        /// it does not allow for the choice of a Generic Button setup to be chosen
        /// which will auto route to the keyboard input types associated with the player.
        /// This allows for a strict determination only checking for button input from controllers.
        /// </summary>
        /// <param name="controllingPlayer">
        /// Optional index specifying which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </param>
        public bool IsButtonPress(bool newButtonPress, Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // Default for the out value; the player branch reassigns it at once, and the
            // any-player branch leaves it to the recursive calls.
            playerIndex = PlayerIndex.One;

            if (controllingPlayer != null)
            {
                bool foundButtonPress = false;
                playerIndex = controllingPlayer.Value;
                int foundIndex = -1;
                // The button is checked on the controller object whose inputPlayerIndex matches
                // the player, not on the XNA pad with that index. When no object matches, the
                // result is false.
                if (TryGetControllerObjectByPlayerPosition(controllingPlayer.Value, out foundIndex))
                {
                    if (controllerObjects != null)
                    {
                        foundButtonPress = controllerObjects[foundIndex].IsButtonPress(newButtonPress, button);
                    }
                }

                if (foundButtonPress)
                {
                    // A button hit records the controller as the last-used device, which
                    // IsUsingKeyboard and Player1IsKeyboard then report.
                    _IsUsingKeyboard = false;
                    return true;
                }
                else
                {
                    return foundButtonPress;
                }
            }
            //This routes to check for all controlling players - meaning any controller or keyboard setup will be checked
            else
            {
                // Tries One to Four in order, and the first hit wins. playerIndex reads Four when
                // nothing matched.
                return IsButtonPress(newButtonPress, button, PlayerIndex.One, out playerIndex)
                       || IsButtonPress(newButtonPress, button, PlayerIndex.Two, out playerIndex)
                       || IsButtonPress(newButtonPress, button, PlayerIndex.Three, out playerIndex)
                       || IsButtonPress(newButtonPress, button, PlayerIndex.Four, out playerIndex);
            }
        }

        /// <summary>
        /// This method will get a ControllerObject if that controllerObject contains the player position
        /// as a member of their objects. This is how coordination works between game player selected controls and
        /// their corresponding controller or keyboard setups.
        /// </summary>
        /// <param name="inputIndexToFind"></param>
        /// <param name="elementIndex"></param>
        /// <returns></returns>
        public bool TryGetControllerObjectByPlayerPosition(PlayerIndex inputIndexToFind, out int elementIndex)
        {
            // Linear scan in array order, so if two objects share an inputPlayerIndex, the lower
            // array position wins. On a miss elementIndex is 0, which is a valid index, so callers
            // must check the return value before using it.
            elementIndex = 0;
            int numObjects = controllerObjects.Length;

            for (int i = 0; i < numObjects; i++)
            {
                if (controllerObjects[i].inputPlayerIndex == inputIndexToFind)
                {
                    elementIndex = i;
                    return true;
                }
            }

            return false;
        }

        public bool TryGetControllerObjectByRealIndex(PlayerIndex realIndexToFind, out int elementIndex)
        {
            // Same scan, keyed on controllerRealPlayerIndex, the value that PlayerInputConfirmAny
            // and PlayerInputCancelAny report, instead of the player slot.
            elementIndex = 0;
            int numObjects = controllerObjects.Length;

            for (int i = 0; i < numObjects; i++)
            {
                if (controllerObjects[i].controllerRealPlayerIndex == realIndexToFind)
                {
                    elementIndex = i;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// This release input differs from button press in that it assumes the input is gamepad/console input only.
        /// This method shouldn't be routed to if the checked input is for other input types.
        /// </summary>
        /// <param name="button"></param>
        /// <param name="controllingPlayer"></param>
        /// <param name="playerIndex"></param>
        /// <returns></returns>
        public bool IsButtonRelease(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                playerIndex = controllingPlayer.Value;
                int foundIndex = -1;
                // Short-circuit order matters: the lookup has to succeed before foundIndex is
                // used, because a miss leaves it at 0. The controller object decides whether a
                // release took place.
                return TryGetControllerObjectByPlayerPosition(controllingPlayer.Value, out foundIndex) && controllerObjects != null && controllerObjects[foundIndex].IsButtonRelease(button);
            }
            //This routes to check for all controlling players - meaning any controller or keyboard setup will be checked
            else
            {
                // Same first-hit order as IsButtonPress, with playerIndex ending at Four on a
                // total miss.
                return IsButtonRelease(button, PlayerIndex.One, out playerIndex)
                       || IsButtonRelease(button, PlayerIndex.Two, out playerIndex)
                       || IsButtonRelease(button, PlayerIndex.Three, out playerIndex)
                       || IsButtonRelease(button, PlayerIndex.Four, out playerIndex);
            }
        }

        public bool IsButtonReleased(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                controllingPlayer = PlayerInputMaps.GetMappedIndex(controllingPlayer.Value);
                playerIndex = controllingPlayer.Value;
                int index = (int)playerIndex;
                // Unlike IsButtonRelease, this bypasses the controller objects and reads raw state
                // at the translated index, choosing the source from controllerTypes. It is a level
                // test, true on every frame the button is up. Slot types other than
                // XInputGamePadStyle and DInputStyle give false.
                switch (controllerTypes[index])
                {
                    case ControllerTypeEnum.XInputGamePadStyle:
                        {
                            return CurrentGamePadStates[index].IsButtonUp(button);
                        }
                    case ControllerTypeEnum.DInputStyle:
                        {
                            // DirectInput state is read from DIManager.CurrentDirectInputStates at
                            // the same translated index, so that collection's positions have to
                            // line up with player slots.
                            return DIManager.CurrentDirectInputStates[index].IsCurrentButtonUp(button);
                        }
                }

                return false;
            }
            //This routes to check for all controlling players - meaning any controller or keyboard setup will be checked
            else
            {
                // Tries each player from One to Four in turn and returns on the first one that
                // reports the button up.
                return IsButtonReleased(button, PlayerIndex.One, out playerIndex)
                       || IsButtonReleased(button, PlayerIndex.Two, out playerIndex)
                       || IsButtonReleased(button, PlayerIndex.Three, out playerIndex)
                       || IsButtonReleased(button, PlayerIndex.Four, out playerIndex);
            }
        }


        /// <summary>
        /// This function understands input types and then returns results by using the corresponding controls for that input type.
        /// This method is aware of a controlling players input type setting, which allows a keyboard type to assume control of an
        /// xbox controller action, such as "Select" in the menu
        /// </summary>
        /// <param name="controllingPlayer"></param>
        /// <returns></returns>
        private bool RouteControllingPlayerPressInput(bool newPress, PlayerIndex controllingPlayer, PlayerActions playerAction, bool disallowModifierKeys, out PlayerIndex playerIndex, out bool isKBInput, out Keys detectedKBKey)
        {
            // Defaults reported when nothing matches, or when a button rather than a key matches:
            // player One, no keyboard input, no key.
            playerIndex = PlayerIndex.One;
            isKBInput = false;
            detectedKBKey = Keys.None;

            // Two indexes are in play. The translated one goes to button checks on controller
            // objects. The raw slot picks inputTypes, the keyboardMap row and the keyboard
            // snapshot. If the translation is null, IsButtonPress treats it as any player.
            PlayerIndex? controllingPlayerNull = PlayerInputMaps.GetMappedIndex(controllingPlayer);
            int inputPlayerEnumIndex = (int)controllingPlayer;

            // A Keyboard slot uses only its own bound key for the action and never looks at
            // buttons.
            if (inputTypes[inputPlayerEnumIndex] == InputTypeEnum.Keyboard)
            {
                if (IsKeyPress(newPress, PlayerInputMaps.keyboardMap[inputPlayerEnumIndex][playerAction], controllingPlayer, disallowModifierKeys, out playerIndex))
                {
                    isKBInput = true;
                    detectedKBKey = PlayerInputMaps.keyboardMap[inputPlayerEnumIndex][playerAction];
                    return true;
                }
                return false;
            }
            else if (inputTypes[inputPlayerEnumIndex] == InputTypeEnum.AllKeyboard)
            {
                // An AllKeyboard slot accepts the action's key from any of keyboard layouts 0 to
                // 2, read from this player's keyboard snapshot, and reports which key matched.
                if (IsKeyPressAny(newPress, playerAction, controllingPlayer, disallowModifierKeys, out playerIndex, out detectedKBKey))
                {
                    isKBInput = true;
                    return true;
                }
                else
                {
                    return false;
                }
            }


            // Most actions take a single pass through the loop. Directions without a gamepadMap
            // entry take two: pass 0 tries the left thumbstick and sets isDirectionalAction, and
            // pass 1 tries the D-pad and leaves it false, ending the loop. Example: Up on a
            // Controller slot with neither input active checks LeftThumbstickUp, then DPadUp, then
            // returns false.
            bool isDirectionalAction = false;

            int pass = 0;
            do
            {
                isDirectionalAction = false;

                Buttons button = Buttons.A;
                bool confirmDef = false;

                // The button comes from gamepadMap[0] whichever player is asking. Only actions
                // missing from that map use the built-in fallbacks below, and a mapped direction
                // gets a single pass.
                if (PlayerInputMaps.gamepadMap[0].ContainsKey(playerAction))
                {
                    button = PlayerInputMaps.gamepadMap[0][playerAction];
                }
                else
                {
                    switch (playerAction)
                    {
                        case (PlayerActions.Cancel):
                            {
                                // Cancel without a mapping falls back to the Start button.
                                button = Buttons.Start;
                                break;
                            }
                        case (PlayerActions.Up):
                            {
                                if (pass == 0)
                                {
                                    button = Buttons.LeftThumbstickUp;
                                    isDirectionalAction = true;
                                }
                                else if (pass == 1)
                                {
                                    button = Buttons.DPadUp;
                                }
                                break;
                            }
                        case (PlayerActions.Down):
                            {
                                if (pass == 0)
                                {
                                    button = Buttons.LeftThumbstickDown;
                                    isDirectionalAction = true;
                                }
                                else if (pass == 1)
                                {
                                    button = Buttons.DPadDown;
                                }
                                break;
                            }
                        case (PlayerActions.Left):
                            {
                                if (pass == 0)
                                {
                                    button = Buttons.LeftThumbstickLeft;
                                    isDirectionalAction = true;
                                }
                                else if (pass == 1)
                                {
                                    button = Buttons.DPadLeft;
                                }
                                break;
                            }
                        case (PlayerActions.Right):
                            {
                                if (pass == 0)
                                {
                                    button = Buttons.LeftThumbstickRight;
                                    isDirectionalAction = true;
                                }
                                else if (pass == 1)
                                {
                                    button = Buttons.DPadRight;
                                }
                                break;
                            }
                        default:
                            {
                                // Any other unmapped action has no button. confirmDef then
                                // suppresses every button check below, so only keyboard routes can
                                // match.
                                confirmDef = true;
                                break;
                            }
                    }
                }

                // Controller slots check only the button; the slot's keyboard bindings are
                // ignored.
                if (inputTypes[inputPlayerEnumIndex] == InputTypeEnum.Controller)
                {
                    //Handle Generic retrieval its possible for the confirm case to fall through
                    if (!confirmDef && IsButtonPress(newPress, button, controllingPlayerNull, out playerIndex))
                    {
                        return true;
                    }
                }
                else if (inputTypes[inputPlayerEnumIndex] == InputTypeEnum.ControllerAndAllKeyboard)
                {
                    // The button is tried first, then the action's key from any of layouts 0 to 2.
                    // For two-pass directions this keyboard check runs on both passes.
                    if (!confirmDef && IsButtonPress(newPress, button, controllingPlayerNull, out playerIndex))
                    {
                        return true;
                    }
                    else
                    {
                        if (IsKeyPressAny(newPress, playerAction, controllingPlayer, disallowModifierKeys, out playerIndex, out detectedKBKey))
                        {
                            isKBInput = true;
                            return true;
                        }
                    }
                }
                //Handle keyboard retrieval
                else
                {
                    // Remaining types, None included, try the slot's own bound key first and fall
                    // back to the button. A key hit sets isKBInput and detectedKBKey; a button hit
                    // leaves them at their defaults.
                    if (IsKeyPress(newPress, PlayerInputMaps.keyboardMap[inputPlayerEnumIndex][playerAction], controllingPlayer, disallowModifierKeys, out playerIndex))
                    {
                        isKBInput = true;
                        detectedKBKey = PlayerInputMaps.keyboardMap[inputPlayerEnumIndex][playerAction];
                        return true;
                    }
                    else
                    {
                        if (!confirmDef && IsButtonPress(newPress, button, controllingPlayerNull, out playerIndex))
                        {
                            return true;
                        }
                    }
                }

                // Counting passes is what switches the direction fallback from thumbstick on pass
                // 0 to D-pad on pass 1.
                pass++;
            } while (isDirectionalAction);

            return false;
        }

        private bool IsKeyPressAny(bool newPress, PlayerActions playerAction, PlayerIndex controllingPlayer, bool disallowModifierKeys, out PlayerIndex playerIndex, out Keys detectedKBKey)
        {
            // Defaults when none of the three layouts has a matching key.
            playerIndex = PlayerIndex.One;
            detectedKBKey = Keys.None;

            // Layouts 0, 1 and 2 are tried in order against this player's keyboard snapshot. A
            // layout whose entry for the action is Keys.None is skipped. The first key that
            // matches is returned through detectedKBKey.
            if (PlayerInputMaps.keyboardMap[0][playerAction] != Keys.None &&
                IsKeyPress(newPress, PlayerInputMaps.keyboardMap[0][playerAction], controllingPlayer, disallowModifierKeys, out playerIndex))
            {
                detectedKBKey = PlayerInputMaps.keyboardMap[0][playerAction];
                return true;
            }
            else if (PlayerInputMaps.keyboardMap[1][playerAction] != Keys.None &&
                IsKeyPress(newPress, PlayerInputMaps.keyboardMap[1][playerAction], controllingPlayer, disallowModifierKeys, out playerIndex))
            {
                detectedKBKey = PlayerInputMaps.keyboardMap[1][playerAction];
                return true;
            }
            else if (PlayerInputMaps.keyboardMap[2][playerAction] != Keys.None &&
                IsKeyPress(newPress, PlayerInputMaps.keyboardMap[2][playerAction], controllingPlayer, disallowModifierKeys, out playerIndex))
            {
                detectedKBKey = PlayerInputMaps.keyboardMap[2][playerAction];
                return true;
            }

            return false;
        }

        /// <summary>
        /// This function understands input types and then returns results by using the corresponding controls for that input type.
        /// </summary>
        /// <param name="newPress"></param>
        /// <param name="menuAction"></param>
        /// <returns></returns>
        private bool RouteGeneralPlayerPressInput(bool newPress, bool allowKBForGBInputType, PlayerActions playerAction, bool disallowModifierKeys, out PlayerIndex playerIndex, out bool isKBInput, out Keys detectedKBKey)
        {
            // Defaults reported when no slot matches, or when a button rather than a key matches.
            playerIndex = PlayerIndex.One;
            isKBInput = false;
            detectedKBKey = Keys.None;

            int numInputTypes = inputTypes.Length;
            // Slots are visited in order 0 to 3, and the first slot with a hit decides the result.
            // An earlier slot's binding therefore wins when two slots react to the same input.
            for (int i = 0; i < numInputTypes; i++)
            {
                bool isKBAction = false;
                if (inputTypes[i] == InputTypeEnum.Keyboard)
                {
                    // A Keyboard slot's bound key is checked on every keyboard snapshot, because
                    // the player is null. The key counts whichever slot's keyboard state shows it.
                    isKBAction = IsKeyPress(newPress, PlayerInputMaps.keyboardMap[i][playerAction], null, disallowModifierKeys, out playerIndex);
                    if (isKBAction)
                    {
                        isKBInput = true;
                        detectedKBKey = PlayerInputMaps.keyboardMap[i][playerAction];
                    }
                }
                else
                {
                    Buttons button = Buttons.A;

                    // Non-keyboard slots derive a single button from gamepadMap[0] or the
                    // fallbacks below. Directions here use only the thumbstick, with no D-pad
                    // pass.
                    if (PlayerInputMaps.gamepadMap[0].ContainsKey(playerAction))
                    {
                        button = PlayerInputMaps.gamepadMap[0][playerAction];
                    }
                    else
                    {
                        switch (playerAction)
                        {
                            case (PlayerActions.Cancel):
                                {
                                    button = Buttons.Start;
                                    break;
                                }
                            case (PlayerActions.Up):
                                {
                                    button = Buttons.LeftThumbstickUp;
                                    break;
                                }
                            case (PlayerActions.Down):
                                {
                                    button = Buttons.LeftThumbstickDown;
                                    break;
                                }
                            case (PlayerActions.Left):
                                {
                                    button = Buttons.LeftThumbstickLeft;
                                    break;
                                }
                            case (PlayerActions.Right):
                                {
                                    button = Buttons.LeftThumbstickRight;
                                    break;
                                }
                            default:
                                {
                                    // An action with neither a map entry nor a fallback skips
                                    // this non-Keyboard slot and moves on to the next slot.
                                    continue;
                                }
                        }
                    }

                    //Handle Generic retrieval
                    if (inputTypes[i] == InputTypeEnum.Controller)
                    {
                        // A Controller slot checks the button on the controller object serving its
                        // translated slot. A null translation makes IsButtonPress accept any
                        // player.
                        PlayerIndex? playerIndexNull = PlayerInputMaps.GetMappedIndex((PlayerIndex)i);
                        isKBAction = IsButtonPress(newPress, button, playerIndexNull, out playerIndex);
                    }
                    //Handle keyboard retrieval
                    else
                    {
                        // Every other type, such as AllKeyboard, ControllerAndAllKeyboard or None,
                        // tries default layouts 0 to 2 on any keyboard, then the button for
                        // players One to Four. This path reads keyboardMapDefault, not the current
                        // keyboardMap.
                        isKBAction = IsKeyPress(newPress, PlayerInputMaps.keyboardMapDefault[0][playerAction], null, disallowModifierKeys, out playerIndex);
                            if (isKBAction)
                            {
                                isKBInput = true;
                                detectedKBKey = PlayerInputMaps.keyboardMapDefault[0][playerAction];
                                return true;
                            } 
                            else
                            {
                                isKBAction = IsKeyPress(newPress, PlayerInputMaps.keyboardMapDefault[1][playerAction], null, disallowModifierKeys, out playerIndex);
                                if (isKBAction)
                                {
                                    isKBInput = true;
                                    detectedKBKey = PlayerInputMaps.keyboardMapDefault[1][playerAction];
                                    return true;
                                } 
                                else
                                {
                                    isKBAction = IsKeyPress(newPress, PlayerInputMaps.keyboardMapDefault[2][playerAction], null, disallowModifierKeys, out playerIndex);
                                    if (isKBAction)
                                    {
                                        isKBInput = true;
                                        detectedKBKey = PlayerInputMaps.keyboardMapDefault[2][playerAction];
                                        return true;
                                    }
                                    else
                                    {
                                        if (IsButtonPress(newPress, button, PlayerIndex.One, out playerIndex))
                                        {
                                            return true;
                                        }
                                        else if (IsButtonPress(newPress, button, PlayerIndex.Two, out playerIndex))
                                        {
                                            return true;
                                        }
                                        else if (IsButtonPress(newPress, button, PlayerIndex.Three, out playerIndex))
                                        {
                                            return true;
                                        }
                                        else
                                        {
                                            isKBAction = IsButtonPress(newPress, button, PlayerIndex.Four, out playerIndex);
                                            if (isKBAction)
                                            {
                                                return true; 
                                            }
                                            // Reaching this break means the slot matched nothing,
                                            // and the break leaves the slot loop. Slots after the
                                            // first one handled by this branch are never examined.
                                            // Example: with types Controller, None, Keyboard,
                                            // Keyboard, a miss on slots 0 and 1 ends the search
                                            // before the Keyboard slots.
                                            break;
                                        }
                                    }
                                }
                            }
                    }
                }

                // isKBAction also carries the Controller slot's button result, so a hit from
                // either the Keyboard or the Controller branch returns here.
                if (isKBAction)
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// This function understands input types and then returns results by using the corresponding controls for that input type.
        /// </summary>
        /// <param name="newPress"></param>
        /// <param name="menuAction"></param>
        /// <returns></returns>
        private bool RouteControllingPlayerReleaseInput(PlayerIndex controllingPlayer, PlayerActions playerAction, out PlayerIndex playerIndex)
        {
            // Mirrors RouteControllingPlayerPressInput: the translated index goes to button
            // checks, and the raw slot picks inputTypes and the keyboardMap row.
            playerIndex = PlayerIndex.One;
            PlayerIndex? controllingPlayerNull = PlayerInputMaps.GetMappedIndex(controllingPlayer);
            int inputPlayerEnumIndex = (int)controllingPlayer;

            //This route doesn't handle the complexity of allowing for navigation with multiple input types
            if (inputTypes[inputPlayerEnumIndex] == InputTypeEnum.Keyboard)
            {
                // Keyboard slots test only the release of their own bound key.
                return IsKeyRelease(PlayerInputMaps.keyboardMap[inputPlayerEnumIndex][playerAction], controllingPlayer, out playerIndex);
            }
            else
            {
                bool confirmDef = false;
                Buttons button = Buttons.A;
                // Button choice matches the press route, except that directions use only the
                // thumbstick. There is no D-pad pass on release.
                if (PlayerInputMaps.gamepadMap[0].ContainsKey(playerAction))
                {
                    button = PlayerInputMaps.gamepadMap[0][playerAction];
                }
                else
                {
                    switch (playerAction)
                    {
                        case (PlayerActions.Cancel):
                            {
                                button = Buttons.Start;
                                break;
                            }
                        case (PlayerActions.Up):
                            {
                                button = Buttons.LeftThumbstickUp;
                                break;
                            }
                        case (PlayerActions.Down):
                            {
                                button = Buttons.LeftThumbstickDown;
                                break;
                            }
                        case (PlayerActions.Left):
                            {
                                button = Buttons.LeftThumbstickLeft;
                                break;
                            }
                        case (PlayerActions.Right):
                            {
                                button = Buttons.LeftThumbstickRight;
                                break;
                            }
                        default:
                            {
                                // An unmapped action with no fallback disables every button check
                                // below.
                                confirmDef = true;
                                break;
                            }
                    }
                }

                if (inputTypes[inputPlayerEnumIndex] == InputTypeEnum.Controller)
                {
                    // Controller slots report only button releases, so an action with no button
                    // gives false.
                    if (confirmDef)
                    {
                        return false;
                    }
                    else
                    {
                        return IsButtonRelease(button, controllingPlayerNull, out playerIndex);
                    }
                }
                else if (inputTypes[inputPlayerEnumIndex] == InputTypeEnum.ControllerAndAllKeyboard)
                {
                    // Button release first, then release of the action's key in any of layouts 0
                    // to 2.
                    if (!confirmDef && IsButtonRelease(button, controllingPlayerNull, out playerIndex))
                    {
                        return true;
                    }

                    if (IskeyReleaseAny(playerAction, controllingPlayer, out playerIndex))
                    {
                        return true;
                    }
                }
                else if (inputTypes[inputPlayerEnumIndex] == InputTypeEnum.AllKeyboard)
                {
                    // AllKeyboard reaches this branch only after a button has been chosen, but it
                    // tests only key releases from layouts 0 to 2.
                    if (IskeyReleaseAny(playerAction, controllingPlayer, out playerIndex))
                    {
                        return true;
                    }
                }
                else
                {
                    // Remaining types, None included, test the slot's own key first and then the
                    // button.
                    if (IsKeyRelease(PlayerInputMaps.keyboardMap[inputPlayerEnumIndex][playerAction], controllingPlayer, out playerIndex))
                    {
                        return true;
                    }
                    else if (!confirmDef)
                    {
                        return IsButtonRelease(button, controllingPlayerNull, out playerIndex);
                    }
                }
            }

            // Reached when a ControllerAndAllKeyboard or AllKeyboard slot matched nothing, or when
            // a None-style slot missed its key and had no button.
            return false;
        }

        private bool IskeyReleaseAny(PlayerActions playerAction, PlayerIndex controllingPlayer, out PlayerIndex playerIndex)
        {
            playerIndex = PlayerIndex.One;

            // Key-release counterpart of IsKeyPressAny: layouts 0 to 2 in order, with Keys.None
            // entries skipped. IsKeyRelease translates the player before reading the snapshot.
            if (PlayerInputMaps.keyboardMap[0][playerAction] != Keys.None &&
                this.IsKeyRelease(PlayerInputMaps.keyboardMap[0][playerAction], controllingPlayer, out playerIndex))
            {
                return true;
            }
            else if (PlayerInputMaps.keyboardMap[1][playerAction] != Keys.None &&
                this.IsKeyRelease(PlayerInputMaps.keyboardMap[1][playerAction], controllingPlayer, out playerIndex))
            {
                return true;
            }
            else if (PlayerInputMaps.keyboardMap[2][playerAction] != Keys.None &&
                this.IsKeyRelease(PlayerInputMaps.keyboardMap[2][playerAction], controllingPlayer, out playerIndex))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// This function understands input types and then returns results by using the corresponding controls for that input type.
        /// </summary>
        /// <param name="newPress"></param>
        /// <param name="menuAction"></param>
        /// <returns></returns>
        private bool RouteGeneralPlayerReleaseInput(PlayerActions playerAction, out PlayerIndex playerIndex)
        {
            playerIndex = PlayerIndex.One;
            int numInputTypes = inputTypes.Length;
            // Slots are visited from 0 to 3, and the first hit wins, as in the press variant.
            for (int i = 0; i < numInputTypes; i++)
            {
                bool isKBAction = false;
                //This route doesn't handle the complexity of allowing for navigation with multiple input types
                if (inputTypes[i] == InputTypeEnum.Keyboard)
                {
                    // Keyboard slot keys are checked for release on any slot's keyboard state.
                    isKBAction = IsKeyRelease(PlayerInputMaps.keyboardMap[i][playerAction], null, out playerIndex);
                }
                else
                {
                    Buttons button = Buttons.A;
                    if (PlayerInputMaps.gamepadMap[0].ContainsKey(playerAction))
                    {
                        button = PlayerInputMaps.gamepadMap[0][playerAction];
                    }
                    else
                    {
                        switch (playerAction)
                        {
                            case (PlayerActions.Cancel):
                                {
                                    button = Buttons.Start;
                                    break;
                                }
                            case (PlayerActions.Up):
                                {
                                    button = Buttons.LeftThumbstickUp;
                                    break;
                                }
                            case (PlayerActions.Down):
                                {
                                    button = Buttons.LeftThumbstickDown;
                                    break;
                                }
                            case (PlayerActions.Left):
                                {
                                    button = Buttons.LeftThumbstickLeft;
                                    break;
                                }
                            case (PlayerActions.Right):
                                {
                                    button = Buttons.LeftThumbstickRight;
                                    break;
                                }
                            default:
                                {
                                    // Unlike the press variant, an action with no button ends the
                                    // whole call with false. A Keyboard slot later in the order is
                                    // then never examined.
                                    return false;
                                }
                        }
                    }

                    if (inputTypes[i] == InputTypeEnum.Controller)
                    {
                        // Controller slots pass the raw slot number straight to IsButtonRelease,
                        // with no PlayerInputMaps translation.
                        isKBAction = IsButtonRelease(button, new PlayerIndex?((PlayerIndex)i), out playerIndex);
                    }
                    else
                    {
                        // Other types try key releases from the current layouts 0 to 2 on any
                        // keyboard, then the button on players One to Four. This path reads
                        // keyboardMap, where the press route reads keyboardMapDefault.
                        if (IsKeyRelease(PlayerInputMaps.keyboardMap[0][playerAction], null, out playerIndex))
                        {
                            return true;
                        }
                        else if (IsKeyRelease(PlayerInputMaps.keyboardMap[1][playerAction], null, out playerIndex))
                        {
                            return true;
                        }
                        else if (IsKeyRelease(PlayerInputMaps.keyboardMap[2][playerAction], null, out playerIndex))
                        {
                            return true;
                        }
                        else if (IsButtonRelease(button, PlayerIndex.One, out playerIndex))
                        {
                            return true;
                        }
                        else if (IsButtonRelease(button, PlayerIndex.Two, out playerIndex))
                        {
                            return true;
                        }
                        else if (IsButtonRelease(button, PlayerIndex.Three, out playerIndex))
                        {
                            return true;
                        }
                        else
                        {
                            isKBAction = IsButtonRelease(button, PlayerIndex.Four, out playerIndex);
                            if (isKBAction)
                            {
                                return true;
                            }
                            // A full miss leaves the slot loop, so later slots are not examined.
                            break;
                        }
                    }
                }

                // Carries the Keyboard or Controller slot result, so a hit returns here.
                if (isKBAction)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks for a general press input action - called in screens.
        /// This function understands input types and then returns results by using the corresponding controls for that input type.
        /// </summary>
        /// <param name="controllingPlayer">
        /// Optional index specifying which player to read input for.
        /// If this is null, it will accept input from any player.
        /// </param>
        public bool PlayerInputConfirm(bool newPress, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // Passes false for allowKBConfirmForGBInputType.
            return PlayerInputConfirm(newPress, false, controllingPlayer, out playerIndex);
        }

        public bool PlayerInputConfirm(bool newPress, bool allowKBConfirmForGBInputType, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            playerIndex = PlayerIndex.One;

            bool isKBInput = false;
            Keys detectedKBKey = Keys.None;

            if (controllingPlayer.HasValue)
            {
                // A specific player goes through the controlling-player route. Confirm passes true
                // for disallowModifierKeys, so a Confirm key pressed with Alt, Control or Shift
                // held is ignored. The key and button details the route reports are discarded.
                return this.RouteControllingPlayerPressInput(newPress, controllingPlayer.Value, PlayerActions.Confirm, true, out playerIndex, out isKBInput, out detectedKBKey);
            }
            else
            {
                // With no player, every slot is examined through the general route, and
                // allowKBConfirmForGBInputType is handed on to it.
                return this.RouteGeneralPlayerPressInput(newPress, allowKBConfirmForGBInputType, PlayerActions.Confirm, true, out playerIndex, out isKBInput, out detectedKBKey);
            }
        }

        public bool PlayerInputConfirmAny(bool newPress, out PlayerIndex playerIndex)
        {
            playerIndex = PlayerIndex.One;

            // Input types and bindings play no part here. Enter on any keyboard slot counts first,
            // with modifiers allowed, and a hit marks the keyboard as last used.
            if (IsKeyPress(newPress, Keys.Enter, null, out playerIndex))
            {
                return true;
            }
            else
            {
                int numControllerObjects = MaxInputs;

                for (int i = 0; i < numControllerObjects; i++)
                {
                    // Next the A button is checked on each controller object in array order. A hit
                    // reports the object's controllerRealPlayerIndex rather than a player slot.
                    if (controllerObjects[i].IsButtonPress(newPress, Buttons.A))
                    {
                        playerIndex = controllerObjects[i].controllerRealPlayerIndex;
                        return true;
                    }
                }
            }

            // On a full miss, playerIndex is Four, left over from the any-player keyboard check.
            return false;
        }

        public bool IsOptionSelect(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // Fixed bindings: a new press of R on the player's keyboard slot, or of RightShoulder
            // on that player's controller object. The button is checked only when the key misses,
            // so playerIndex comes from the last check made.
            return IsKeyPress(true, Keys.R, controllingPlayer, out playerIndex) ||
                   IsButtonPress(true, Buttons.RightShoulder, controllingPlayer, out playerIndex);
        }

        public bool PlayerInputSkip(bool newPress, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            try
            {
                bool isKBInput = false;
                Keys detectedKBKey = Keys.None;

                if (controllingPlayer.HasValue)
                {
                    //Yes, we actually want to see if the controller Cancel is pressed too, since that "activates" skip
                    if (this.RouteControllingPlayerPressInput(newPress, controllingPlayer.Value, PlayerActions.Cancel, true, out playerIndex, out isKBInput, out detectedKBKey))
                    {
                        return true;
                    }
                    else
                    {
                        // Skip is checked only when Cancel missed, and both pass true for
                        // disallowModifierKeys.
                        return this.RouteControllingPlayerPressInput(newPress, controllingPlayer.Value, PlayerActions.Skip, true, out playerIndex, out isKBInput, out detectedKBKey);
                    }
                }
                else
                {
                    // With no player, Cancel is tried through every slot first, and then Skip.
                    if (this.RouteGeneralPlayerPressInput(newPress, false, PlayerActions.Cancel, true, out playerIndex, out isKBInput, out detectedKBKey))
                    {
                        return true;
                    }
                    else
                    {
                        return this.RouteGeneralPlayerPressInput(newPress, false, PlayerActions.Skip, true, out playerIndex, out isKBInput, out detectedKBKey);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public bool PlayerInputBack(bool newPress, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            try
            {
                bool isKBInput = false;
                Keys detectedKBKey = Keys.None;

                if (controllingPlayer.HasValue)
                {
                    // Back passes true for disallowModifierKeys and goes through the
                    // controlling-player route for one player, or through the general route across
                    // all slots.
                    return this.RouteControllingPlayerPressInput(newPress, controllingPlayer.Value, PlayerActions.Back, true, out playerIndex, out isKBInput, out detectedKBKey);
                }
                else
                {
                    return this.RouteGeneralPlayerPressInput(newPress, false, PlayerActions.Back, true, out playerIndex, out isKBInput, out detectedKBKey);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        //
        // Summary:
        //     Checks for a general press input action - called in screens.
        public bool PlayerInputCancel(bool newPress, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            bool isKBInput = false;
            Keys detectedKBKey = Keys.None;

            if (controllingPlayer.HasValue)
            {
                // Unlike Confirm, Skip and Back, Cancel passes false for disallowModifierKeys, so
                // a held modifier does not block it.
                return this.RouteControllingPlayerPressInput(newPress, controllingPlayer.Value, PlayerActions.Cancel, false, out playerIndex, out isKBInput, out detectedKBKey);
            }
            else
            {
                if (this.RouteGeneralPlayerPressInput(newPress, false, PlayerActions.Cancel, false, out playerIndex, out isKBInput, out detectedKBKey))
                {
                    return true;
                }
            }

            return false;
        }

        public bool PlayerInputCancelAny(bool newPress, out PlayerIndex playerIndex)
        {
            // Mirrors PlayerInputConfirmAny with Escape and the B button, ignoring input types and
            // bindings. On a full miss, playerIndex is Four from the keyboard check.
            playerIndex = PlayerIndex.One;

            if (IsKeyPress(newPress, Keys.Escape, null, out playerIndex))
            {
                return true;
            }
            else
            {
                int numControllerObjects = MaxInputs;

                for (int i = 0; i < numControllerObjects; i++)
                {
                    // The first controller object in array order that reports a B press wins, and
                    // its controllerRealPlayerIndex is reported.
                    if (controllerObjects[i].IsButtonPress(newPress, Buttons.B))
                    {
                        playerIndex = controllerObjects[i].controllerRealPlayerIndex;
                        return true;
                    }
                }
            }

            return false;
        }


        public bool PlayerInputGrinding(bool newPress, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            bool isKBInput = false;
            Keys detectedKBKey = Keys.None;

            if (controllingPlayer.HasValue)
            {
                // Grinding has two bindings, Grind and Grind2. The second is checked only when the
                // first misses, and modifier keys are allowed.
                return RouteControllingPlayerPressInput(newPress, controllingPlayer.Value, PlayerActions.Grind, false, out playerIndex, out isKBInput, out detectedKBKey) ||
                       RouteControllingPlayerPressInput(newPress, controllingPlayer.Value, PlayerActions.Grind2, false, out playerIndex, out isKBInput, out detectedKBKey);
            }
            else
            {
                // With no player, both bindings are searched across every slot through the general
                // route.
                return RouteGeneralPlayerPressInput(newPress, false, PlayerActions.Grind, false, out playerIndex, out isKBInput, out detectedKBKey) ||
                       RouteGeneralPlayerPressInput(newPress, false, PlayerActions.Grind2, false, out playerIndex, out isKBInput, out detectedKBKey);
            }
        }

        public bool PlayerInputStopGrind(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                // A release of either binding counts, so letting go of Grind reports true even
                // while Grind2 is still held.
                return RouteControllingPlayerReleaseInput(controllingPlayer.Value, PlayerActions.Grind, out playerIndex) ||
                       RouteControllingPlayerReleaseInput(controllingPlayer.Value, PlayerActions.Grind2, out playerIndex);
            }
            else
            {
                return RouteGeneralPlayerReleaseInput(PlayerActions.Grind, out playerIndex) ||
                       RouteGeneralPlayerReleaseInput(PlayerActions.Grind2, out playerIndex);
            }
        }

        public bool PlayerInputStartDropSticky(bool newPress, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex, out bool isKBInput, out Keys detectedKBKey)
        {
            if (controllingPlayer.HasValue)
            {
                // When Sticky misses, the Sticky2 attempt overwrites all three out values.
                // isKBInput and detectedKBKey then describe whichever binding was checked last.
                return RouteControllingPlayerPressInput(newPress, controllingPlayer.Value, PlayerActions.Sticky, false, out playerIndex, out isKBInput, out detectedKBKey) ||
                       RouteControllingPlayerPressInput(newPress, controllingPlayer.Value, PlayerActions.Sticky2, false, out playerIndex, out isKBInput, out detectedKBKey);
            }
            else
            {
                return RouteGeneralPlayerPressInput(newPress, false, PlayerActions.Sticky, false, out playerIndex, out isKBInput, out detectedKBKey) ||
                       RouteGeneralPlayerPressInput(newPress, false, PlayerActions.Sticky2, false, out playerIndex, out isKBInput, out detectedKBKey);
            }
        }

        public bool PlayerInputEndDropSticky(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                // Same two-binding release logic as PlayerInputStopGrind, using Sticky and
                // Sticky2.
                return RouteControllingPlayerReleaseInput(controllingPlayer.Value, PlayerActions.Sticky, out playerIndex) ||
                       RouteControllingPlayerReleaseInput(controllingPlayer.Value, PlayerActions.Sticky2, out playerIndex);
            }
            else
            {
                return RouteGeneralPlayerReleaseInput(PlayerActions.Sticky, out playerIndex) ||
                       RouteGeneralPlayerReleaseInput(PlayerActions.Sticky2, out playerIndex);
            }
        }

        public bool PlayerInputDirection(bool newPress, PlayerIndex? controllingPlayer, out Direction direction)
        {
            // Reports one direction per call. Keyboard and routed paths test in the order Up,
            // Down, Down2, Left, Right, and Down2 also yields Direction.Down. Example: Up and Left
            // both pressed gives Direction.Up. A controller object decides for itself which
            // direction it reports.
            direction = Direction.None;

            PlayerIndex playerIndex;
            bool isKBInput = false;
            Keys detectedKBKey = Keys.None;


            if (controllingPlayer.HasValue)
            {
                int controllingPlayerIndex = (int)controllingPlayer.Value;

                // A slot with a set type is handled by that type. A None slot falls to the
                // controlling-player chain further down.
                if (inputTypes[controllingPlayerIndex] != InputTypeEnum.None)
                {
                    if (inputTypes[controllingPlayerIndex] == InputTypeEnum.Controller ||
                       inputTypes[controllingPlayerIndex] == InputTypeEnum.ControllerAndAllKeyboard)
                    {
                        int foundIndex = -1;
                        if (TryGetControllerObjectByPlayerPosition(controllingPlayer.Value, out foundIndex))
                        {
                            // Controller-capable slots first ask the controller object serving the
                            // player for a direction. A Controller slot stops there on a miss,
                            // while ControllerAndAllKeyboard goes on to the keyboard layouts.
                            bool tempOut = controllerObjects[foundIndex].PlayerInputDirection(newPress, out direction);
                            if (tempOut)
                            {
                                return true;
                            }
                        }

                        if (inputTypes[controllingPlayerIndex] == InputTypeEnum.Controller)
                        {
                            return false;
                        }
                    }

                    if (inputTypes[controllingPlayerIndex] == InputTypeEnum.AllKeyboard ||
                        inputTypes[controllingPlayerIndex] == InputTypeEnum.ControllerAndAllKeyboard)
                    {
                        // Both keyboard-capable mixed types accept the direction keys from any of
                        // layouts 0 to 2 on this player's keyboard snapshot.
                        if (IsKeyPressAny(newPress, PlayerActions.Up, controllingPlayer.Value, false, out playerIndex, out detectedKBKey))
                        {
                            direction = Direction.Up;
                        }
                        else if (IsKeyPressAny(newPress, PlayerActions.Down, controllingPlayer.Value, false, out playerIndex, out detectedKBKey))
                        {
                            direction = Direction.Down;
                        }
                        else if (IsKeyPressAny(newPress, PlayerActions.Down2, controllingPlayer.Value, false, out playerIndex, out detectedKBKey))
                        {
                            direction = Direction.Down;
                        }
                        else if (IsKeyPressAny(newPress, PlayerActions.Left, controllingPlayer.Value, false, out playerIndex, out detectedKBKey))
                        {
                            direction = Direction.Left;
                        }
                        else if (IsKeyPressAny(newPress, PlayerActions.Right, controllingPlayer.Value, false, out playerIndex, out detectedKBKey))
                        {
                            direction = Direction.Right;
                        }
                    }
                    else if (inputTypes[controllingPlayerIndex] == InputTypeEnum.Keyboard)
                    {
                        // A Keyboard slot uses its own bound keys through the controlling-player
                        // route.
                        if (this.RouteControllingPlayerPressInput(newPress, controllingPlayer.Value, PlayerActions.Up, false, out playerIndex, out isKBInput, out detectedKBKey))
                        {
                            direction = Direction.Up;
                        }
                        else if (this.RouteControllingPlayerPressInput(newPress, controllingPlayer.Value, PlayerActions.Down, false, out playerIndex, out isKBInput, out detectedKBKey))
                        {
                            direction = Direction.Down;
                        }
                        else if (this.RouteControllingPlayerPressInput(newPress, controllingPlayer.Value, PlayerActions.Down2, false, out playerIndex, out isKBInput, out detectedKBKey))
                        {
                            direction = Direction.Down;
                        }
                        else if (this.RouteControllingPlayerPressInput(newPress, controllingPlayer.Value, PlayerActions.Left, false, out playerIndex, out isKBInput, out detectedKBKey))
                        {
                            direction = Direction.Left;
                        }
                        else if (this.RouteControllingPlayerPressInput(newPress, controllingPlayer.Value, PlayerActions.Right, false, out playerIndex, out isKBInput, out detectedKBKey))
                        {
                            direction = Direction.Right;
                        }
                        else
                        {
                            return false;
                        }
                    }

                    // A miss on the AllKeyboard or ControllerAndAllKeyboard path leaves the
                    // direction as None and falls through to the false return below.
                    if (direction != Direction.None)
                    {
                        return true;
                    }
                }
                else if (this.RouteControllingPlayerPressInput(newPress, controllingPlayer.Value, PlayerActions.Up, false, out playerIndex, out isKBInput, out detectedKBKey))
                {
                    // This chain runs only for a None slot, where the controlling-player route
                    // tries each action's slot key and then its button.
                    direction = Direction.Up;
                }
                else if (this.RouteControllingPlayerPressInput(newPress, controllingPlayer.Value, PlayerActions.Down, false, out playerIndex, out isKBInput, out detectedKBKey))
                {
                    direction = Direction.Down;
                }
                else if (this.RouteControllingPlayerPressInput(newPress, controllingPlayer.Value, PlayerActions.Down2, false, out playerIndex, out isKBInput, out detectedKBKey))
                {
                    direction = Direction.Down;
                }
                else if (this.RouteControllingPlayerPressInput(newPress, controllingPlayer.Value, PlayerActions.Left, false, out playerIndex, out isKBInput, out detectedKBKey))
                {
                    direction = Direction.Left;
                }
                else if (this.RouteControllingPlayerPressInput(newPress, controllingPlayer.Value, PlayerActions.Right, false, out playerIndex, out isKBInput, out detectedKBKey))
                {
                    direction = Direction.Right;
                }
                else
                {
                    return false;
                }

                if (direction != Direction.None)
                {
                    return true;
                }

                return false;
            }
            else
            {
                // With no player, each direction goes through the general route in the same
                // priority order, and the first slot to match wins.
                if (RouteGeneralPlayerPressInput(newPress, false, PlayerActions.Up, false, out playerIndex, out isKBInput, out detectedKBKey))
                {
                    direction = Direction.Up;
                }
                else if (RouteGeneralPlayerPressInput(newPress, false, PlayerActions.Down, false, out playerIndex, out isKBInput, out detectedKBKey))
                {
                    direction = Direction.Down;
                }
                else if (RouteGeneralPlayerPressInput(newPress, false, PlayerActions.Down2, false, out playerIndex, out isKBInput, out detectedKBKey))
                {
                    direction = Direction.Down;
                }
                else if (RouteGeneralPlayerPressInput(newPress, false, PlayerActions.Left, false, out playerIndex, out isKBInput, out detectedKBKey))
                {
                    direction = Direction.Left;
                }
                else if (RouteGeneralPlayerPressInput(newPress, false, PlayerActions.Right, false, out playerIndex, out isKBInput, out detectedKBKey))
                {
                    direction = Direction.Right;
                }

                // No match leaves Direction.None, so the result is false.
                return direction != Direction.None;
            }
        }

        public bool PlayerInputLeft(bool newPress, PlayerIndex? controllingPlayer = null)
        {
            PlayerIndex playerIndex;
            bool isKBInput = false;
            Keys detectedKBKey = Keys.None;


            if (controllingPlayer.HasValue)
            {
                // The translation runs before the type check. Even for Keyboard slots the mapped
                // value has to exist and be 0 to 3, because it indexes CurrentGamePadStates.
                PlayerIndex? controllingPlayerNull = PlayerInputMaps.GetMappedIndex(controllingPlayer.Value); 
                GamePadState gp = CurrentGamePadStates[(int)controllingPlayerNull.Value];

                int controllingPlayerIndex = (int)controllingPlayer.Value;

                // Controller, ControllerAndAllKeyboard and AllKeyboard are handled here. The
                // controller object is consulted unless the slot is AllKeyboard, and then the two
                // keyboard-capable types try the Left key of layouts 0 to 2.
                if (inputTypes[controllingPlayerIndex] == InputTypeEnum.Controller ||
                  inputTypes[controllingPlayerIndex] == InputTypeEnum.ControllerAndAllKeyboard ||
                  inputTypes[controllingPlayerIndex] == InputTypeEnum.AllKeyboard)
                {
                    int foundIndex = -1;
                    if (inputTypes[controllingPlayerIndex] != InputTypeEnum.AllKeyboard && TryGetControllerObjectByPlayerPosition(controllingPlayer.Value, out foundIndex))
                    {
                        if (controllerObjects[foundIndex].PlayerInputLeft(newPress))
                        {
                            return true;
                        }
                    }

                    if (inputTypes[controllingPlayerIndex] == InputTypeEnum.ControllerAndAllKeyboard ||
                        inputTypes[controllingPlayerIndex] == InputTypeEnum.AllKeyboard)
                    {
                        if (IsKeyPressAny(newPress, PlayerActions.Left, controllingPlayer.Value, false, out playerIndex, out detectedKBKey))
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    // Keyboard, None and any other type go through the controlling-player route.
                    // For an unmapped Left, that route adds the thumbstick-then-D-pad passes.
                    return RouteControllingPlayerPressInput(newPress, controllingPlayer.Value, PlayerActions.Left, false, out playerIndex, out isKBInput, out detectedKBKey);
                }

                // A slot whose controller object and keyboard layouts reported nothing ends here.
                return false;
            }
            else
            {
                // With no player, the general route checks every slot for Left.
                return RouteGeneralPlayerPressInput(newPress, false, PlayerActions.Left, false, out playerIndex, out isKBInput, out detectedKBKey);
            }
        }

        /// <summary>
        /// Same structure as PlayerInputLeft, with the Right bindings and the controller object's
        /// PlayerInputRight.
        /// </summary>
        public bool PlayerInputRight(bool newPress, PlayerIndex? controllingPlayer = null)
        {
            PlayerIndex playerIndex;
            bool isKBInput = false;
            Keys detectedKBKey = Keys.None;

            if (controllingPlayer.HasValue)
            {
                PlayerIndex? controllingPlayerNull = PlayerInputMaps.GetMappedIndex(controllingPlayer.Value);
                GamePadState gp = CurrentGamePadStates[(int)controllingPlayerNull.Value];

                int controllingPlayerIndex = (int)controllingPlayer.Value;

                if (inputTypes[controllingPlayerIndex] == InputTypeEnum.Controller ||
                   inputTypes[controllingPlayerIndex] == InputTypeEnum.ControllerAndAllKeyboard ||
                   inputTypes[controllingPlayerIndex] == InputTypeEnum.AllKeyboard)
                {
                    int foundIndex = -1;
                    if (inputTypes[controllingPlayerIndex] != InputTypeEnum.AllKeyboard && TryGetControllerObjectByPlayerPosition(controllingPlayer.Value, out foundIndex))
                    {
                        if (controllerObjects[foundIndex].PlayerInputRight(newPress))
                        {
                            return true;
                        }
                    }

                    if (inputTypes[controllingPlayerIndex] == InputTypeEnum.ControllerAndAllKeyboard ||
                        inputTypes[controllingPlayerIndex] == InputTypeEnum.AllKeyboard)
                    {
                        if (IsKeyPressAny(newPress, PlayerActions.Right, controllingPlayer.Value, false, out playerIndex, out detectedKBKey))
                        {
                            return true;
                        }
                    }
                }
                else
                {
                    return RouteControllingPlayerPressInput(newPress, controllingPlayer.Value, PlayerActions.Right, false, out playerIndex, out isKBInput, out detectedKBKey);
                }

                return false;
            }
            else
            {
                return RouteGeneralPlayerPressInput(newPress, false, PlayerActions.Right, false, out playerIndex, out isKBInput, out detectedKBKey);
            }
        }

        /// <summary>
        /// Designed for screens that need specific keyboard input actions
        /// </summary>
        /// <param name="newPress"></param>
        /// <param name="controllingPlayer"></param>
        /// <returns></returns>
        public bool PlayerInputKeyboardLeft(bool newPress, PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            if (controllingPlayer.HasValue)
            {
                // The result comes from the slot's bound key or from the D-pad on the player's
                // controller object. The translated index is used only to pick the gamepad
                // snapshot.
                PlayerIndex? controllingPlayerNull = PlayerInputMaps.GetMappedIndex(controllingPlayer.Value);

                int inputIndex = (int)controllingPlayer.Value;

                GamePadState gp = CurrentGamePadStates[(int)controllingPlayerNull.Value];

                bool thumbStick;
                if (newPress)
                {
                    thumbStick = IsButtonPress(newPress, Buttons.LeftThumbstickRight, controllingPlayer, out playerIndex);
                }
                else
                {
                    //Give some leeway to the TS sensitivity check
                    thumbStick = gp.ThumbSticks.Left.X > 0.5f;
                }

                //If it's a thumbstick routing, we also want to set the IsUsingKeyboard equal to false.
                if (thumbStick)
                {
                    // Thumbstick movement only marks the controller as last used; the returned
                    // value comes from the key and D-pad checks below.
                    _IsUsingKeyboard = false;
                }

                // The raw slot picks the keyboardMap row, IsKeyPress reads that same slot's
                // keyboard snapshot, and IsButtonPress looks for the controller object serving it.
                // A key hit sets IsUsingKeyboard back to true after the thumbstick step.
                bool kbCheck = IsKeyPress(newPress, PlayerInputMaps.keyboardMap[inputIndex][PlayerActions.Left], controllingPlayer, out playerIndex) ||
                               IsButtonPress(newPress, Buttons.DPadLeft, controllingPlayer, out playerIndex);
                if (kbCheck)
                {
                    return true;
                }

                return false;
            }
            else
            {
                // With no player, the Left key of layouts 0 to 2 on any keyboard slot counts, as
                // does D-pad Left on any player's controller object.
                return IsKeyPress(newPress, PlayerInputMaps.keyboardMap[0][PlayerActions.Left], controllingPlayer, out playerIndex) ||
                               IsKeyPress(newPress, PlayerInputMaps.keyboardMap[1][PlayerActions.Left], controllingPlayer, out playerIndex) ||
                               IsKeyPress(newPress, PlayerInputMaps.keyboardMap[2][PlayerActions.Left], controllingPlayer, out playerIndex) || 
                               IsButtonPress(newPress, Buttons.DPadLeft, controllingPlayer, out playerIndex);
            }
        }

        /// <summary>
        /// Designed for screens that need specific keyboard input actions
        /// </summary>
        /// <param name="newPress"></param>
        /// <param name="controllingPlayer"></param>
        /// <returns></returns>
        public bool PlayerInputKeyboardRight(bool newPress, PlayerIndex? controllingPlayer)
        {
            // Same as PlayerInputKeyboardLeft, without the thumbstick step.
            PlayerIndex playerIndex;
            if (controllingPlayer.HasValue)
            {
                PlayerIndex? controllingPlayerNull = PlayerInputMaps.GetMappedIndex(controllingPlayer.Value);

                int inputIndex = (int)controllingPlayer.Value;

                return IsKeyPress(newPress, PlayerInputMaps.keyboardMap[inputIndex][PlayerActions.Right], controllingPlayer, out playerIndex) || 
                               IsButtonPress(newPress, Buttons.DPadRight, controllingPlayer, out playerIndex);
            }
            else
            {
                return IsKeyPress(newPress, PlayerInputMaps.keyboardMap[0][PlayerActions.Right], controllingPlayer, out playerIndex) ||
                              IsKeyPress(newPress, PlayerInputMaps.keyboardMap[1][PlayerActions.Right], controllingPlayer, out playerIndex) ||
                           IsKeyPress(newPress, PlayerInputMaps.keyboardMap[2][PlayerActions.Right], controllingPlayer, out playerIndex) || 
                           IsButtonPress(newPress, Buttons.DPadRight, controllingPlayer, out playerIndex);
            }
        }


        /// <summary>
        /// Same structure as PlayerInputLeft, with the Up bindings and the controller object's
        /// PlayerInputUp.
        /// </summary>
        public bool PlayerInputUp(bool newPress, PlayerIndex? controllingPlayer = null)
        {
            PlayerIndex playerIndex;
            bool isKBInput = false;
            Keys detectedKBKey = Keys.None;

            if (controllingPlayer.HasValue)
            {
                PlayerIndex? controllingPlayerNull = PlayerInputMaps.GetMappedIndex(controllingPlayer.Value);
                GamePadState gp = CurrentGamePadStates[(int)controllingPlayerNull.Value];



                int controllingPlayerIndex = (int)controllingPlayer.Value;

                if (inputTypes[controllingPlayerIndex] == InputTypeEnum.Controller ||
                   inputTypes[controllingPlayerIndex] == InputTypeEnum.ControllerAndAllKeyboard ||
                   inputTypes[controllingPlayerIndex] == InputTypeEnum.AllKeyboard)
                {
                        int foundIndex = -1;
                        if (inputTypes[controllingPlayerIndex] != InputTypeEnum.AllKeyboard && TryGetControllerObjectByPlayerPosition(controllingPlayer.Value, out foundIndex))
                        {
                            if (controllerObjects[foundIndex].PlayerInputUp(newPress))
                            {
                                return true;
                            }
                        }

                        if (inputTypes[controllingPlayerIndex] == InputTypeEnum.ControllerAndAllKeyboard ||
                            inputTypes[controllingPlayerIndex] == InputTypeEnum.AllKeyboard)
                        {
                            if (IsKeyPressAny(newPress, PlayerActions.Up, controllingPlayer.Value, false, out playerIndex, out detectedKBKey))
                            {
                                return true;
                            }
                        }
                }
                else
                {
                    return RouteControllingPlayerPressInput(newPress, controllingPlayer.Value, PlayerActions.Up, false, out playerIndex, out isKBInput, out detectedKBKey);
                }

                return false;
            }
            else
            {
                return RouteGeneralPlayerPressInput(newPress, false, PlayerActions.Up, false, out playerIndex, out isKBInput, out detectedKBKey);
            }
        }

        /// <summary>
        /// Down counts either the Down or the Down2 binding on every path, checking Down first.
        /// </summary>
        public bool PlayerInputDown(bool newPress, PlayerIndex? controllingPlayer = null)
        {
            PlayerIndex playerIndex;
            bool isKBInput = false;
            Keys detectedKBKey = Keys.None;

            if (controllingPlayer.HasValue)
            {
                PlayerIndex? controllingPlayerNull = PlayerInputMaps.GetMappedIndex(controllingPlayer.Value);
                GamePadState gp = CurrentGamePadStates[(int)controllingPlayerNull.Value];

                int controllingPlayerIndex = (int)controllingPlayer.Value;

                if (inputTypes[controllingPlayerIndex] == InputTypeEnum.Controller ||
                   inputTypes[controllingPlayerIndex] == InputTypeEnum.ControllerAndAllKeyboard ||
                   inputTypes[controllingPlayerIndex] == InputTypeEnum.AllKeyboard)
                {
                        int foundIndex = -1;
                        if (inputTypes[controllingPlayerIndex] != InputTypeEnum.AllKeyboard && TryGetControllerObjectByPlayerPosition(controllingPlayer.Value, out foundIndex))
                        {
                            if (controllerObjects[foundIndex].PlayerInputDown(newPress))
                            {
                                return true;
                            }
                        }

                        if (inputTypes[controllingPlayerIndex] == InputTypeEnum.ControllerAndAllKeyboard ||
                            inputTypes[controllingPlayerIndex] == InputTypeEnum.AllKeyboard)
                        {
                            // A mixed slot accepts a Down or Down2 key from layouts 0 to 2 once
                            // its controller object has reported nothing.
                            if (IsKeyPressAny(newPress, PlayerActions.Down, controllingPlayer.Value, false, out playerIndex, out detectedKBKey) || 
                                IsKeyPressAny(newPress, PlayerActions.Down2, controllingPlayer.Value, false, out playerIndex, out detectedKBKey))
                            {
                                return true;
                            }
                        }
                }
                else
                {
                    return RouteControllingPlayerPressInput(newPress, controllingPlayer.Value, PlayerActions.Down, false, out playerIndex, out isKBInput, out detectedKBKey) || 
                           RouteControllingPlayerPressInput(newPress, controllingPlayer.Value, PlayerActions.Down2, false, out playerIndex, out isKBInput, out detectedKBKey);
                }

                return false;
            }
            else
            {
                return RouteGeneralPlayerPressInput(newPress, false, PlayerActions.Down, false, out playerIndex, out isKBInput, out detectedKBKey) ||
                       RouteGeneralPlayerPressInput(newPress, false, PlayerActions.Down2, false, out playerIndex, out isKBInput, out detectedKBKey);
            }
        }

        /// <summary>
        /// Designed for screens that need specific keyboard input actions
        /// </summary>
        /// <param name="newPress"></param>
        /// <param name="controllingPlayer"></param>
        /// <returns></returns>
        public bool PlayerInputKeyboardUp(bool newPress, PlayerIndex? controllingPlayer)
        {
            // Keyboard-oriented check: the slot's bound Up key, or D-pad Up on the player's
            // controller object.
            PlayerIndex playerIndex;
            bool foundButton = false;
            if (controllingPlayer.HasValue)
            {
                PlayerIndex? controllingPlayerNull = PlayerInputMaps.GetMappedIndex(controllingPlayer.Value);

                int inputIndex = (int)controllingPlayer.Value;
                foundButton = IsKeyPress(newPress, PlayerInputMaps.keyboardMap[inputIndex][PlayerActions.Up], controllingPlayer, out playerIndex) ||
                               IsButtonPress(newPress, Buttons.DPadUp, controllingPlayer, out playerIndex);

                if (foundButton)
                {
                    return true;
                }
            }
            else
            {
                foundButton = IsKeyPress(newPress, PlayerInputMaps.keyboardMap[0][PlayerActions.Up], controllingPlayer, out playerIndex) ||
                              IsKeyPress(newPress, PlayerInputMaps.keyboardMap[1][PlayerActions.Up], controllingPlayer, out playerIndex) ||
                           IsKeyPress(newPress, PlayerInputMaps.keyboardMap[2][PlayerActions.Up], controllingPlayer, out playerIndex) ||  
                           IsButtonPress(newPress, Buttons.DPadUp, controllingPlayer, out playerIndex);

                if (foundButton)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Designed for screens that need specific keyboard input actions
        /// </summary>
        /// <param name="newPress"></param>
        /// <param name="controllingPlayer"></param>
        /// <returns></returns>
        public bool PlayerInputKeyboardDown(bool newPress, PlayerIndex? controllingPlayer)
        {
            // With a player, the slot's Down or Down2 key counts, or D-pad Down on the player's
            // controller object.
            PlayerIndex playerIndex;

            if (controllingPlayer.HasValue)
            {
                PlayerIndex? controllingPlayerNull = PlayerInputMaps.GetMappedIndex(controllingPlayer.Value);

                int inputIndex = (int)controllingPlayer.Value;

                    return IsKeyPress(newPress, PlayerInputMaps.keyboardMap[inputIndex][PlayerActions.Down], controllingPlayer, out playerIndex) || 
                           IsKeyPress(newPress, PlayerInputMaps.keyboardMap[inputIndex][PlayerActions.Down2], controllingPlayer, out playerIndex) || 
                           IsButtonPress(newPress, Buttons.DPadDown, controllingPlayer, out playerIndex);
            }
            else
            {
                return IsKeyPress(newPress, PlayerInputMaps.keyboardMap[0][PlayerActions.Down], controllingPlayer, out playerIndex) ||
                              IsKeyPress(newPress, PlayerInputMaps.keyboardMap[1][PlayerActions.Down], controllingPlayer, out playerIndex) ||
                           IsKeyPress(newPress, PlayerInputMaps.keyboardMap[2][PlayerActions.Down], controllingPlayer, out playerIndex) || 
                       IsKeyPress(newPress, PlayerInputMaps.keyboardMap[2][PlayerActions.Down2], controllingPlayer, out playerIndex) || 
                           IsButtonPress(newPress, Buttons.DPadDown, controllingPlayer, out playerIndex);
            }
        }

        public bool PlayerInputPause(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            bool isKBInput = false;
            Keys detectedKBKey = Keys.None;

            if (controllingPlayer.HasValue)
            {
                // Pause is only ever queried as a new press, with modifier keys allowed.
                return RouteControllingPlayerPressInput(true, controllingPlayer.Value, PlayerActions.Pause, false, out playerIndex, out isKBInput, out detectedKBKey);
            }
            else
            {
                return RouteGeneralPlayerPressInput(true, false, PlayerActions.Pause, false, out playerIndex, out isKBInput, out detectedKBKey);
            }
        }

        public bool PlayerInputGamePadPause(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue)
            {
                PlayerIndex? controllingPlayerNull = PlayerInputMaps.GetMappedIndex(controllingPlayer.Value);

                // Button-only check: the Pause button comes from the gamepadMap row at the
                // translated index and is tested on the controller object serving the untranslated
                // player. Keyboard bindings are not consulted.
                return IsButtonPress(true, PlayerInputMaps.gamepadMap[(int)controllingPlayerNull.Value][PlayerActions.Pause], controllingPlayer, out playerIndex);
            }
            else
            {
                // With no player, the Pause button from each of the four gamepadMap rows is tested
                // against every player, so a Pause binding from any row counts for anyone.
                return IsButtonPress(true, PlayerInputMaps.gamepadMap[0][PlayerActions.Pause], controllingPlayer, out playerIndex) ||
                       IsButtonPress(true, PlayerInputMaps.gamepadMap[1][PlayerActions.Pause], controllingPlayer, out playerIndex) ||
                       IsButtonPress(true, PlayerInputMaps.gamepadMap[2][PlayerActions.Pause], controllingPlayer, out playerIndex) ||
                       IsButtonPress(true, PlayerInputMaps.gamepadMap[3][PlayerActions.Pause], controllingPlayer, out playerIndex);
            }
        }

        public void FireVibration(PlayerIndex playerIndex, float vibrationStrength, double vibrationDuration)
        {
            // Vibration needs the vibrationEnabled option, read with a second argument of true,
            // and a built controller array. Only Controller and ControllerAndAllKeyboard slots
            // vibrate, through the object serving that slot. Anything else is a silent no-op.
            if (DataManagement.GetGameOptionBool("vibrationEnabled", true) && controllerObjects != null)
            {
                if (inputTypes[(int)playerIndex] == InputTypeEnum.Controller ||
                    inputTypes[(int)playerIndex] == InputTypeEnum.ControllerAndAllKeyboard)
                {
                    int foundIndex = -1;
                    if (TryGetControllerObjectByPlayerPosition(playerIndex, out foundIndex))
                    {
                        controllerObjects[foundIndex].FireVibration(vibrationStrength, vibrationDuration);
                    }
                }
            }
        }

        #endregion
        #region Event Handling
        private void analogInputState_LTSDirectionEvent(object sender, ThumbstickDirectionEventHandler e)
        {
            // Re-raises a controller object's thumbstick event unchanged, keeping the original
            // sender. With no subscribers it does nothing.
            if (LTSDirectionEvent != null)
            {
                LTSDirectionEvent(sender, e);
            }
        }

        private void InputState_controllerConnectedEvent(object sender, ControllerObject.ControllerEventArgs e)
        {
            // Any connection marks the controller as last used, whatever the slot type.
            _IsUsingKeyboard = false;

            //If a KB/GP player uses this, any reconnect will set it as a gamepad option
            if (GlobalSettings.currentCampaignType == CampaignTypeEnum.Arcade &&
                inputTypes[(int)e.inputPlayerIndex] == InputTypeEnum.ControllerAndAllKeyboard)
            {
                int foundIndex = -1;
                if (TryGetControllerObjectByPlayerPosition(e.inputPlayerIndex, out foundIndex))
                {
                    // The single-argument SetInput rebinds that object as XInputGamePadStyle. This
                    // happens only in an Arcade campaign, for a ControllerAndAllKeyboard slot.
                    controllerObjects[foundIndex].SetInput(ControllerTypeEnum.XInputGamePadStyle);
                }
            }

            // e.inputPlayerIndex indexes inputTypes directly, so it must be 0 to 3. The args are
            // filled with the slot's type before listeners see them, and other slot types are not
            // reported.
            if (inputTypes[(int)e.inputPlayerIndex] == InputTypeEnum.Controller ||
                inputTypes[(int)e.inputPlayerIndex] == InputTypeEnum.ControllerAndAllKeyboard)
            {
                e.inputType = inputTypes[(int)e.inputPlayerIndex];

                if (ControllerConnected != null)
                {
                    ControllerConnected(this, e);
                }
            }
        }

        private void InputState_controllerDisconnectedEvent(object sender, ControllerObject.ControllerEventArgs e)
        {
            // Filtered like the connect handler, but it neither touches IsUsingKeyboard nor
            // rebinds anything.
            if (inputTypes[(int)e.inputPlayerIndex] == InputTypeEnum.Controller ||
              inputTypes[(int)e.inputPlayerIndex] == InputTypeEnum.ControllerAndAllKeyboard)
            {
                e.inputType = inputTypes[(int)e.inputPlayerIndex];

                if (ControllerDisconnected != null)
                {
                    ControllerDisconnected(this, e);
                }
            }
        }
        #endregion

        #region LeftThumbstickMonitoring
        /// <summary>
        /// Sets the controlling player to know which controller object to 
        /// assign the DirectionEvent handler to
        /// </summary>
        /// <param name="ControllingPlayer"></param>
        public void SetControllingPlayer(PlayerIndex? ControllingPlayer)
        {
            try
            {
                // Every controller object gets the same controlling player, and a null value is
                // passed on as is.
                controllerObjects[0].analogInputState.SetControllingPlayer(ControllingPlayer);
                controllerObjects[1].analogInputState.SetControllingPlayer(ControllingPlayer);
                controllerObjects[2].analogInputState.SetControllingPlayer(ControllingPlayer);
                controllerObjects[3].analogInputState.SetControllingPlayer(ControllingPlayer);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Starts monitoring the left sticks xy values to see if ThumbstickDirectionEvent should be fired
        /// based on parameter values.
        /// </summary>
        /// <param name="MovementThresholdPercentage">
        /// Sets the limit that the lts xy values must be 
        /// before we mark it as "active", this value is a percentage
        /// of the max location of x or y
        /// </param>
        /// <param name="EnableDualDelays">
        /// when this flag is set, the property LTSDelayAfterFirstAnalogInput determines the delay in milleseconds
        /// between the first ThumbstickDirectionEvent push (when the ltsy/x values first become active) and the 
        /// second ThumbstickDirectionEvent push (the delay in milleseconds between each consecutive ThumbstickDirectionEvent).
        /// This enables a first keypress pause followed by quick repeat keypresses. When this flag is false, ThumbstickDirectionEvent
        /// is pushed with every update cycle.
        /// </param>
        /// <param name="LTSDelayAfterFirstAnalogInput">
        /// determines the delay in milleseconds between the first ThumbstickDirectionEvent push (when the ltsy/x values first become active) and the 
        /// second ThumbstickDirectionEvent push (the delay in milleseconds between each consecutive ThumbstickDirectionEvent).
        /// This enables a first keypress pause followed by quick repeat keypresses. 
        /// </param>
        /// <param name="LTSDelaySubsequentAnalogInput"></param>
        public void StartMonitoringLeftThumbstick(float MovementThresholdPercentage, bool EnableDualDelays, double LTSDelayAfterFirstAnalogInput = 0.5, double LTSDelaySubsequentAnalogInput = 0.1)
        {
            try
            {
                // Forwards the same threshold, flag and delays to all four controller objects'
                // analog state. The default delays are passed on unchanged.
                controllerObjects[0].analogInputState.StartMonitoringLeftThumbstick(MovementThresholdPercentage, EnableDualDelays, LTSDelayAfterFirstAnalogInput, LTSDelaySubsequentAnalogInput);
                controllerObjects[1].analogInputState.StartMonitoringLeftThumbstick(MovementThresholdPercentage, EnableDualDelays, LTSDelayAfterFirstAnalogInput, LTSDelaySubsequentAnalogInput);
                controllerObjects[2].analogInputState.StartMonitoringLeftThumbstick(MovementThresholdPercentage, EnableDualDelays, LTSDelayAfterFirstAnalogInput, LTSDelaySubsequentAnalogInput);
                controllerObjects[3].analogInputState.StartMonitoringLeftThumbstick(MovementThresholdPercentage, EnableDualDelays, LTSDelayAfterFirstAnalogInput, LTSDelaySubsequentAnalogInput);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Stops monitoring LTS xy values to see if ThumbstickDirectionEvent should be fired
        /// </summary>
        public void StopMonitoringLeftThumbstick()
        {
            try
            {
                // Stops thumbstick monitoring on all four controller objects.
                controllerObjects[0].analogInputState.StopMonitoringLeftThumbstick();
                controllerObjects[1].analogInputState.StopMonitoringLeftThumbstick();
                controllerObjects[2].analogInputState.StopMonitoringLeftThumbstick();
                controllerObjects[3].analogInputState.StopMonitoringLeftThumbstick();
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion

        public int GetNumberOfKBPlayers()
        {
            // Counts the slots whose type involves the keyboard: Keyboard, AllKeyboard and
            // ControllerAndAllKeyboard. Example: types Controller, Keyboard,
            // ControllerAndAllKeyboard, None give 2. A null array gives 0.
            int num = 0;

            if (inputTypes != null)
            {
                foreach (InputTypeEnum inputType in inputTypes)
                {
                    switch(inputType)
                    {
                        case InputTypeEnum.Keyboard:
                        case InputTypeEnum.AllKeyboard:
                        case InputTypeEnum.ControllerAndAllKeyboard:
                            {
                                num++;
                                break;
                            }
                    }
                }
            }

            return num;
        }
    }
}
