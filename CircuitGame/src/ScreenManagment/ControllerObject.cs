/*
 * Tracks one physical gamepad port, the player index its input is mapped to, and whether it reads
 * XInput-style GamePad states or a DirectInput-style state object. Update must run once per frame.
 * It moves the current GamePad state into the previous one, raises connect and disconnect events
 * on changes, counts down vibration, and then updates the nested AnalogInputState and any
 * directInputState. The button and direction queries compare the two stored states, so a "new
 * press" means new since the previous Update. AnalogInputState reads its parent's stored state and
 * fires left-thumbstick direction events with repeat delays.
 */
#region Using Statements
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Media;
#endregion

namespace CircuitGame.ScreenManagment
{
    public class ControllerObject
    {
        /// <summary>
        /// Hidden so that no controller is built without a port, which would leave analogInputState
        /// null.
        /// </summary>
        private ControllerObject()
        {
        }
        public ControllerObject(PlayerIndex realPlayerIndex)
        {
            // The analog helper keeps a back reference and reads this object's
            // currentGamePadState, isSet, controllerType and inputPlayerIndex on every update.
            analogInputState = new AnalogInputState(this);

            // Input starts mapped to the controller's own port until SetInput changes it.
            controllerRealPlayerIndex = realPlayerIndex;
            inputPlayerIndex = realPlayerIndex;
        }

        /// <summary>
        /// Resets the settings for this controller object.
        /// Typically used when a controller is disconnected after players
        /// are set to use it.
        /// </summary>
        public void Reset()
        {
            // With isSet false, AnalogInputState.Update does nothing. With NotAController,
            // IsButtonPress and IsButtonRelease return false.
            isSet = false;
            controllerType = ControllerTypeEnum.NotAController;
            inputPlayerIndex = controllerRealPlayerIndex;
            if (directInputState != null)
            {
                // The direct-input state follows the physical port, not the mapped input index.
                directInputState.playerIndex = controllerRealPlayerIndex;
            }
        }

        /// <summary>
        /// Sets the input type for this controller.
        /// </summary>
        /// <param name="controllerType">The input type for this controller.</param>
        public void SetInput(ControllerTypeEnum controllerType)
        {
            // Keeps the current port and mapping, changing only the type and marking the
            // controller as set.
            SetInput(controllerType, controllerRealPlayerIndex, inputPlayerIndex);
        }

        /// <summary>
        /// Sets the input type for this controller.
        /// </summary>
        /// <param name="controllerType">The input type for this controller.</param>
        /// <param name="controllerRealPlayerIndex">Sets the real player index for this controller.</param>
        /// <param name="inputPlayerIndex">Sets the player index to use as input for this controller.</param>
        public void SetInput(ControllerTypeEnum controllerType, PlayerIndex controllerRealPlayerIndex, PlayerIndex inputPlayerIndex)
        {
            isSet = true;
            this.controllerType = controllerType;
            this.controllerRealPlayerIndex = controllerRealPlayerIndex;
            this.inputPlayerIndex = inputPlayerIndex;

            if (directInputState != null)
            {
                directInputState.playerIndex = this.controllerRealPlayerIndex;
            }
        }

        public void EnableDisconnectedControllerEvents()
        {
            // Update also turns this back on by itself when the pad reconnects, so disabling lasts
            // only until the next connect.
            raiseControllerDisconnectedEvent = true;
        }

        public void DisableDisconnectedControllerEvents()
        {
            raiseControllerDisconnectedEvent = false;
        }

        public void Update(GameTime gameTime)
        {
            // The shift must come before the new read. Queries made between two Updates all see
            // the same pair of states.
            lastGamePadState = currentGamePadState;
            // Reads the physical port, never inputPlayerIndex, so remapping does not change which
            // pad is polled.
            currentGamePadState = GamePad.GetState(controllerRealPlayerIndex);

            // The disconnect event needs the flag, but the connect event always fires. Both pass
            // the port and the mapped index. The stored states start out default and not
            // connected, so the first Update with a pad plugged in raises the connect event.
            if (raiseControllerDisconnectedEvent && lastGamePadState.IsConnected && !currentGamePadState.IsConnected)
            {
                if (controllerDisconnectedEvent != null)
                {
                    controllerDisconnectedEvent(this, new ControllerEventArgs(controllerRealPlayerIndex, inputPlayerIndex));
                }
            }
            else if (!lastGamePadState.IsConnected && currentGamePadState.IsConnected)
            {
                if (controllerConnectedEvent != null)
                {
                    controllerConnectedEvent(this, new ControllerEventArgs(controllerRealPlayerIndex, inputPlayerIndex));
                }

                raiseControllerDisconnectedEvent = true;
            }

            if (vibratingStatus)
            {
                // Worked example: FireVibration(0.8f, 0.25) at 60 frames per second stops the
                // motors after about 15 Updates, once the remaining time drops to zero or below.
                vibrationTimers -= gameTime.ElapsedGameTime.TotalSeconds;

                if (vibrationTimers <= 0)
                {
                    vibratingStatus = false;

                    GamePad.SetVibration(controllerRealPlayerIndex, 0, 0);
                }
            }

            // Runs after the states are refreshed, so the analog logic sees this frame's stick
            // position.
            analogInputState.Update(gameTime);

            if (directInputState != null)
            {
                directInputState.Update(gameTime);
            }
        }

        /// <summary>
        /// With newPress true, the button must be down now and up in the previous state. With
        /// newPress false, down now is enough. The DInputStyle branch reads directInputState, so
        /// that object must be assigned before selecting that type.
        /// </summary>
        public bool IsButtonPress(bool newPress, Buttons button)
        {
            if (controllerType == ControllerTypeEnum.XInputGamePadStyle)
            {
                if (currentGamePadState.IsButtonDown(button))
                {
                    if (newPress)
                    {
                        if (lastGamePadState.IsButtonUp(button))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            else if (controllerType == ControllerTypeEnum.DInputStyle)
            {
                if (directInputState.IsCurrentButtonDown(button))
                {
                    if (newPress)
                    {
                        if (directInputState.WasPreviousButtonUp(button))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True only on the frame the button goes from down to up. Every other controller type gets
        /// false.
        /// </summary>
        public bool IsButtonRelease(Buttons button)
        {
            if (controllerType == ControllerTypeEnum.XInputGamePadStyle)
            {
                return currentGamePadState.IsButtonUp(button) && lastGamePadState.IsButtonDown(button);
            }
            else if (controllerType == ControllerTypeEnum.DInputStyle)
            {
                return directInputState.IsCurrentButtonUp(button) && directInputState.WasPreviousButtonDown(button);
            }

            return false;
        }

        /// <summary>
        /// Determines if the player is pressing a direction that is either 'up', 'down', 'left', or 'right' on the
        /// directional pad or left/right thumbstick.
        /// </summary>
        /// <param name="inputAction">
        /// If no direction is pressed or more than one direction is pressed (e.g.: up and left), then the direction with the most
        /// 'focus' for the player will be returned.  Depending on the input the player is entering, the focus will shift to the
        /// correct direction.
        /// </param>
        /// <returns>true if a direction is being pressed, otherwise false.</returns>
        public bool PlayerInputDirection(bool newPress, out Direction direction)
        {
            // Each stick axis must exceed 0.5 in magnitude to count. Values in the dead band fall
            // through to the d-pad checks.
            float InputThreshold = 0.5f;
            direction = Direction.None;

            // The XInput stick branch ignores newPress, so a held stick returns its direction on
            // every call.
            if (controllerType == ControllerTypeEnum.XInputGamePadStyle)
            {
                // Check for key press
                float absYAxis = Math.Abs(currentGamePadState.ThumbSticks.Left.Y);
                float absXAxis = Math.Abs(currentGamePadState.ThumbSticks.Left.X);

                // To determine it's not mixed up diagonal movement, it needs to meet a certain threshold.
                // For a diagonal to be allowed, the value must be at least 0.5f or the opposite value.
                bool isProcessingYAxis = false;
                bool isProcessingXAxis = false;

                // When both axes pass the threshold, the larger one wins, and ties go to the
                // vertical axis. Example: (X 0.8, Y -0.6) gives Right, and (X 0.6, Y 0.6) gives
                // Up.
                if (absYAxis > InputThreshold && absXAxis > InputThreshold)
                {
                    // Determine which of the two axis is higher.
                    // Y Axis is higher than the X axis.
                    //  Up and Down key will be processing only.
                    if (absYAxis > absXAxis)
                    {
                        isProcessingYAxis = true;
                    }
                    // X Axis is higher than the Y axis.
                    //  Left and Right key will be processing only.
                    else if (absYAxis < absXAxis)
                    {
                        isProcessingXAxis = true;
                    }
                    // Both Y and X axis has equal values
                    //  Only the Up/Down key will be allowed.
                    else
                    {
                        isProcessingYAxis = true;
                    }
                }
                else if (absYAxis > InputThreshold)
                {
                    isProcessingYAxis = true;
                }
                else if (absXAxis > InputThreshold)
                {
                    isProcessingXAxis = true;
                }

                if (isProcessingYAxis)
                {
                    // The chosen axis is already above 0.5 in magnitude, so "not above 0.5" here
                    // means below -0.5.
                    if (currentGamePadState.ThumbSticks.Left.Y > InputThreshold)
                    {
                        direction = Direction.Up;
                    }
                    else
                    {
                        direction = Direction.Down;
                    }
                }
                else if (isProcessingXAxis)
                {
                    if (currentGamePadState.ThumbSticks.Left.X > InputThreshold)
                    {
                        direction = Direction.Right;
                    }
                    else
                    {
                        direction = Direction.Left;
                    }
                }
            }
            else if (controllerType == ControllerTypeEnum.DInputStyle)
            {
                // Stick directions are checked as buttons in the fixed order Up, Down, Left,
                // Right, so the first one pressed in that order wins.
                if (IsButtonPress(newPress, Buttons.LeftThumbstickUp))
                {
                    direction = Direction.Up;
                }
                else if (IsButtonPress(newPress, Buttons.LeftThumbstickDown))
                {
                    direction = Direction.Down;
                }
                else if (IsButtonPress(newPress, Buttons.LeftThumbstickLeft))
                {
                    direction = Direction.Left;
                }
                else if (IsButtonPress(newPress, Buttons.LeftThumbstickRight))
                {
                    direction = Direction.Right;
                }
            }

            // The d-pad is used only when the stick gave no direction.
            if (direction == Direction.None)
            {
                bool buttonUpPressed = IsButtonPress(newPress, Buttons.DPadUp);
                bool buttonDownPressed = IsButtonPress(newPress, Buttons.DPadDown);
                bool buttonLeftPressed = IsButtonPress(newPress, Buttons.DPadLeft);
                bool buttonRightPressed = IsButtonPress(newPress, Buttons.DPadRight);
                bool ambiguousDirectionPress = false;

                // A direction held together with a perpendicular one is kept only if it was also
                // the last d-pad result. Otherwise the press is marked ambiguous. Example: with
                // last Left and Up+Left held, Up is ambiguous but the Left check keeps Left.
                if (buttonUpPressed)
                {
                    if (buttonLeftPressed || buttonRightPressed)
                    {
                        if (lastDPadDirection == Direction.Up)
                        {
                            direction = Direction.Up;
                        }
                        else
                        {
                            ambiguousDirectionPress = true;
                        }
                    }
                }
                if (direction == Direction.None)
                {
                    if (buttonDownPressed)
                    {
                        if (buttonLeftPressed || buttonRightPressed)
                        {
                            if (lastDPadDirection == Direction.Down)
                            {
                                direction = Direction.Down;
                            }
                            else
                            {
                                ambiguousDirectionPress = true;
                            }
                        }
                    }
                }
                if (direction == Direction.None)
                {
                    if (buttonLeftPressed)
                    {
                        if (buttonUpPressed || buttonDownPressed)
                        {
                            if (lastDPadDirection == Direction.Left)
                            {
                                direction = Direction.Left;
                            }
                            else
                            {
                                ambiguousDirectionPress = true;
                            }
                        }
                    }
                }
                if (direction == Direction.None)
                {
                    if (buttonRightPressed)
                    {
                        if (buttonUpPressed || buttonDownPressed)
                        {
                            if (lastDPadDirection == Direction.Right)
                            {
                                direction = Direction.Right;
                            }
                            else
                            {
                                ambiguousDirectionPress = true;
                            }
                        }
                    }
                }

                if (direction == Direction.None)
                {
                    // Multi direction press, attempt to use last direction 
                    if (ambiguousDirectionPress)
                    {
                        // Ambiguous presses take the opposite of the last result. Example: last
                        // Down with Up+Left held passes none of the checks above, and the switch
                        // gives Up.
                        if (lastDPadDirection != Direction.None)
                        {
                            switch (lastDPadDirection)
                            {
                                case Direction.Up:
                                    direction = Direction.Down;
                                    break;
                                case Direction.Down:
                                    direction = Direction.Up;
                                    break;
                                case Direction.Left:
                                    direction = Direction.Right;
                                    break;
                                case Direction.Right:
                                    direction = Direction.Left;
                                    break;
                            }
                        }
                        else
                        {
                            // Next(0, 2) returns 0 or 1. Zero prefers the pressed vertical
                            // direction, and one prefers the pressed horizontal direction.
                            Random rndChoice = new Random();
                            int randomChoice = rndChoice.Next(0, 2);

                            if (randomChoice == 0)
                            {
                                if (buttonUpPressed)
                                {
                                    direction = Direction.Up;
                                }
                                else if (buttonDownPressed)
                                {
                                    direction = Direction.Down;
                                }
                            }
                            else
                            {
                                if (buttonLeftPressed)
                                {
                                    direction = Direction.Left;
                                }
                                else if (buttonRightPressed)
                                {
                                    direction = Direction.Right;
                                }
                            }
                        }
                    }
                    // Single direction press
                    else
                    {
                        // Without a perpendicular pair, priority is Up, Down, Left, Right.
                        // Left+Right together gives Left.
                        if (buttonUpPressed)
                        {
                            direction = Direction.Up;
                        }
                        else if (buttonDownPressed)
                        {
                            direction = Direction.Down;
                        }
                        else if (buttonLeftPressed)
                        {
                            direction = Direction.Left;
                        }
                        else if (buttonRightPressed)
                        {
                            direction = Direction.Right;
                        }
                    }
                }

                // Stores None too whenever nothing is pressed. With newPress true, most frames
                // store None, so a fresh diagonal has no history and goes to the random choice.
                lastDPadDirection = direction;
            }

            if (direction != Direction.None)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each single-direction query checks the stick first, then the matching d-pad button. New
        /// presses, and every DInputStyle query, use the stick's button form. XNA reports the stick
        /// as virtual thumbstick buttons.
        /// </summary>
        public bool PlayerInputUp(bool newPress)
        {
            if (newPress || controllerType == ControllerTypeEnum.DInputStyle)
            {
                if (IsButtonPress(newPress, Buttons.LeftThumbstickUp))
                {
                    return true;
                }
            }
            else
            {
                // A held XInput query reads the raw stick. Example: Y 0.6 returns true, and Y 0.4
                // falls through to the d-pad.
                if (currentGamePadState.ThumbSticks.Left.Y > 0.5f)
                {
                    return true;
                }
            }

            return IsButtonPress(newPress, Buttons.DPadUp);
        }

        public bool PlayerInputDown(bool newPress)
        {
            if (newPress || controllerType == ControllerTypeEnum.DInputStyle)
            {
                if (IsButtonPress(newPress, Buttons.LeftThumbstickDown))
                {
                    return true;
                }
            }
            else
            {
                // Same rule as up, with the sign flipped: Y must be below -0.5.
                if (currentGamePadState.ThumbSticks.Left.Y < -0.5f)
                {
                    return true;
                }
            }

            return IsButtonPress(newPress, Buttons.DPadDown);
        }

        public bool PlayerInputRight(bool newPress)
        {
            if (newPress || controllerType == ControllerTypeEnum.DInputStyle)
            {
                if (IsButtonPress(newPress, Buttons.LeftThumbstickRight))
                {
                    return true;
                }
            }
            else
            {
                // Held right needs X above 0.5; otherwise the d-pad decides.
                if (currentGamePadState.ThumbSticks.Left.X > 0.5f)
                {
                    return true;
                }
            }

            return IsButtonPress(newPress, Buttons.DPadRight);
        }

        public bool PlayerInputLeft(bool newPress)
        {
            if (newPress || controllerType == ControllerTypeEnum.DInputStyle)
            {
                if (IsButtonPress(newPress, Buttons.LeftThumbstickLeft))
                {
                    return true;
                }
            }
            else
            {
                // Held left needs X below -0.5; otherwise the d-pad decides.
                if (currentGamePadState.ThumbSticks.Left.X < -0.5f)
                {
                    return true;
                }
            }

            return IsButtonPress(newPress, Buttons.DPadLeft);
        }

        /// <summary>
        /// Both motors get the same strength. A new call restarts the countdown, and Update zeroes
        /// the motors once it runs out.
        /// </summary>
        public void FireVibration(float vibrationStrength, double vibrationDuration)
        {
            vibratingStatus = true;
            vibrationTimers = vibrationDuration;
            GamePad.SetVibration(controllerRealPlayerIndex, vibrationStrength, vibrationStrength);
        }

        /// <summary>
        /// Produces text such as "One - Two - IsSet: True" (port, mapped index, set flag).
        /// </summary>
        public override string ToString()
        {
            string text = string.Empty;
            text = controllerRealPlayerIndex.ToString();
            text = text + " - " + inputPlayerIndex.ToString();
            text = text + " - IsSet: " + isSet.ToString();
            return text;
        }

        #region Class and Member Variables
        /// <summary>
        /// Selects which state source the queries read. Any value other than the two input styles
        /// makes the button queries return false.
        /// </summary>
        public ControllerTypeEnum controllerType;
        /// <summary>
        /// Null unless assigned from outside this class. The DInputStyle paths read it.
        /// </summary>
        public DirectInputState directInputState;
        public AnalogInputState analogInputState;
        public bool isSet;

        public PlayerIndex controllerRealPlayerIndex;
        /// <summary>
        /// The player index this controller's input counts as. It can differ from the port it is
        /// read from.
        /// </summary>
        public PlayerIndex inputPlayerIndex;
        public bool raiseControllerDisconnectedEvent = true;

        public bool vibratingStatus;
        /// <summary>
        /// Seconds of vibration left. It is decreased only while vibratingStatus is true.
        /// </summary>
        public double vibrationTimers;

        public event EventHandler<ControllerEventArgs> controllerDisconnectedEvent;
        public event EventHandler<ControllerEventArgs> controllerConnectedEvent;

        public GamePadState currentGamePadState = new GamePadState();
        public GamePadState lastGamePadState = new GamePadState();

        private bool isDPadDirectionLocked;
        /// <summary>
        /// The last result of the d-pad fallback in PlayerInputDirection, used to settle diagonal
        /// presses.
        /// </summary>
        private Direction lastDPadDirection = Direction.None;
        private double dPadLockDuration = 0.3f;
        private double dPadLockTimer = 0.0;
        #endregion

        /// <summary>
        ///  Controller event for controller related events
        /// </summary>
        public class ControllerEventArgs : EventArgs
        {
            private PlayerIndex _controllerRealPlayerIndex;
            private PlayerIndex _inputPlayerIndex;
            /// <summary>
            /// The constructor does not set this, so it keeps its default until the public setter
            /// is used.
            /// </summary>
            private InputTypeEnum _inputType;

            /// <summary>
            /// Information about the current port.  Static value that doesn't change.
            /// </summary>
            public PlayerIndex controllerRealPlayerIndex
            {
                get { return _controllerRealPlayerIndex; }
                private set { _controllerRealPlayerIndex = value; }
            }

            /// <summary>
            /// Player number player is actually reading input from.
            /// </summary>
            public PlayerIndex inputPlayerIndex
            {
                get { return _inputPlayerIndex; }
                private set { _inputPlayerIndex = value; }
            }

            /// <summary>
            /// Type of input the controller uses.
            /// </summary>
            public InputTypeEnum inputType
            {
                get { return _inputType; }
                set { _inputType = value; }
            }

            /// <summary>
            /// Constructor that forces us to send in a player index.
            /// </summary>
            /// <param name="controllerRealPlayerIndex">Physical port controller is plugged into.</param>
            public ControllerEventArgs(PlayerIndex controllerRealPlayerIndex, PlayerIndex inputPlayerIndex)
            {
                // Takes the port and the mapped index as they were when the event was raised.
                this.controllerRealPlayerIndex = controllerRealPlayerIndex;
                this.inputPlayerIndex = inputPlayerIndex;
            }
        }

        /// <summary>
        /// Contained class holding analog input information.
        /// </summary>
        public class AnalogInputState
        {
            /// <summary>
            /// Compared against |X| + |Y| of the left stick, not the vector length. Example: (0.15,
            /// 0.15) sums to 0.3 and passes.
            /// </summary>
            private const float TS_MOVETHRESHOLD_DEFAULT = 0.25f;

            #region Events
            /// <summary>
            /// Event handler used for thumbstick direction events.
            /// </summary>
            public event EventHandler<ThumbstickDirectionEventHandler> LTSDirectionEvent;
            #endregion

            #region Member and Class Variables
            public ControllerObject parentControllerObject;
            public float LTSMovementThreshold = TS_MOVETHRESHOLD_DEFAULT;
            public float RTSMovementThreshold = TS_MOVETHRESHOLD_DEFAULT;
            public double LTSDelayAfterFirstAnalogInput = 0.5; //The amount of time to wait after the player initially moves the left thumbstick before allowing additional ThumbstickDirectionEvents to fire
            public double LTSDelaySubsequentAnalogInput = 0.1f; //The amount of time to wait after the firing a ThumbstickDirectionEvent before allowing another event to be fired (in instances where the left thumbstick was moved but not returned to its neutral position in between ThumbstickDirectionEvents

            //This variable allows the game manager to define which core player is controlling this menu.  If set to null, all users can control it.
            private PlayerIndex? controllingPlayer = null;

            private bool _IsMonitoringLTS;
            /// <summary>
            /// Only the start and stop methods change this. Until monitoring starts, Update fires
            /// no stick events.
            /// </summary>
            public bool IsMonitoringLTS
            {
                get { return _IsMonitoringLTS; }
                private set { _IsMonitoringLTS = value; }
            }

            /// <summary>
            /// Together these fields form the repeat state: the held direction, whether input is
            /// active, whether the first delay has passed, whether an event may fire, and the time
            /// since the last allowed event.
            /// </summary>
            public TriggerDirectionStateEnum LTSPreviousDirection;
            public bool LTSInputBeingReceived = false;
            public bool LTSFirstAnalogDelayOccurred = false;
            public bool LTSCanFireAnalogInputEvent = false;
            public double LTSDelaySinceLastAllowedAnalogInput = 0;
            #endregion

            #region Constructors
            private AnalogInputState()
            {
            }

            public AnalogInputState(ControllerObject parentControllerObject)
            {
                this.parentControllerObject = parentControllerObject;
            }
            #endregion

            #region Public Methods
            /// <summary>
            /// A null value lets any mapped index drive this object. Otherwise Update returns early
            /// for other indexes.
            /// </summary>
            public void SetControllingPlayer(PlayerIndex? ControllingPlayer)
            {
                try
                {
                    controllingPlayer = ControllingPlayer;
                }
                catch (Exception)
                {
                    throw; //Do not swallow any exceptions relating to inappropriate input types.  They should be thrown 
                }
            }

            /// <summary>
            /// With EnableDualDelays false, repeats use the first delay too. Example: (0.3f, false,
            /// 0.4, 0.1) sets both delays to 0.4. The reset sets the fire permission, so a stick
            /// already held fires on the next Update.
            /// </summary>
            public void StartMonitoringLeftThumbstick(float MovementThresholdPercentage, bool EnableDualDelays, double LTSDelayAfterFirstAnalogInput, double LTSDelaySubsequentAnalogInput)
            {
                try
                {
                    LTSMovementThreshold = MovementThresholdPercentage;
                    this.LTSDelayAfterFirstAnalogInput = LTSDelayAfterFirstAnalogInput;
                    if (EnableDualDelays)
                    {
                        this.LTSDelaySubsequentAnalogInput = LTSDelaySubsequentAnalogInput;
                    }
                    else
                    {
                        this.LTSDelaySubsequentAnalogInput = LTSDelayAfterFirstAnalogInput;
                    }

                    ResetLTSInput();
                    IsMonitoringLTS = true;
                }
                catch (Exception)
                {
                    throw; //Do not swallow any exceptions relating to inappropriate input types.  They should be thrown up
                }
            }

            public void StopMonitoringLeftThumbstick()
            {
                try
                {
                    // Leaves the repeat state as it is; the next start call resets it.
                    IsMonitoringLTS = false;
                }
                catch (Exception)
                {
                    throw; //Do not swallow any exceptions relating to inappropriate input types.  They should be thrown 
                }
            }
            #endregion

            #region GameEngte Methods
            /// <summary>
            /// Runs only when the parent is set and, if a controlling player is chosen, only for
            /// that mapped index. It advances the repeat timer, then reads the stick direction and
            /// fires at most one event.
            /// </summary>
            public void Update(GameTime gameTime)
            {
                try
                {
                    if (parentControllerObject != null && parentControllerObject.isSet)
                    {
                        // Check for controllingPlayer input.  If it exists, override.
                        if (controllingPlayer.HasValue && controllingPlayer != parentControllerObject.inputPlayerIndex)
                        {
                            return;
                        }

                        // The timer block below runs for every controller type, because the flag
                        // is only cleared for DInputStyle afterwards.
                        bool useXInput = true;

                        GamePadState myCurrentGamePadState = parentControllerObject.currentGamePadState;

                        if (useXInput)
                        {
                            //Determine if there is any left thumbstick input this frame
                            if (LTSInputBeingReceived)
                            {
                                //Determine if sufficient time has passed to fire another LeftThumbstick movement and return an updated
                                //GamePadState comprising that allows for subsequent LeftThumbstick events to be monitored, if desired
                                LTSDelaySinceLastAllowedAnalogInput += gameTime.ElapsedGameTime.TotalSeconds;
                                // Worked timing with the defaults at 60 frames per second: a held
                                // direction fires on its first frame, again after about 0.5 s (30
                                // frames), then every 0.1 s (about 6 frames).
                                if (!LTSFirstAnalogDelayOccurred)
                                {
                                    if (LTSDelaySinceLastAllowedAnalogInput >= LTSDelayAfterFirstAnalogInput)
                                    {
                                        LTSFirstAnalogDelayOccurred = true;
                                        LTSDelaySinceLastAllowedAnalogInput = 0;
                                        LTSCanFireAnalogInputEvent = true;
                                    }
                                }
                                else if (LTSDelaySinceLastAllowedAnalogInput >= LTSDelaySubsequentAnalogInput)
                                {
                                    LTSDelaySinceLastAllowedAnalogInput = 0;
                                    LTSCanFireAnalogInputEvent = true;
                                }
                            }
                        }
                            
                        // DInputStyle controllers skip the stick event logic below entirely.
                        if (parentControllerObject.controllerType == ControllerTypeEnum.DInputStyle)
                        {
                            useXInput = false;
                        }

                        if (useXInput && IsMonitoringLTS)
                        {
                            // Any non-zero stick value enters here. The magnitude threshold is
                            // applied later, in GetLeftStickDirection.
                            if ((useXInput && (myCurrentGamePadState.ThumbSticks.Left.X != 0 || myCurrentGamePadState.ThumbSticks.Left.Y != 0)) || (!useXInput && parentControllerObject.directInputState.GetLeftStickPosition() != TriggerDirectionStateEnum.NoneOrCentered))
                            {
                                TriggerDirectionStateEnum currentDirection = TriggerDirectionStateEnum.NoneOrCentered;
                                currentDirection = GetLeftStickDirection(useXInput);

                                if (currentDirection != TriggerDirectionStateEnum.NoneOrCentered)
                                {
                                    // New input, or a change of direction, restarts the repeat
                                    // cycle. An unchanged direction just waits for the timer to
                                    // allow the next event.
                                    if (!LTSInputBeingReceived || currentDirection != LTSPreviousDirection)
                                    {
                                        bool reset = true;
                                        // Clears the static InputState.IsUsingKeyboard flag
                                        // whenever stick input starts or changes direction.
                                        InputState.IsUsingKeyboard = false;

                                        #region Determine if cancel input (no new input after delay expires and opposing direction of last input received)
                                        // A direct reversal, such as Left to Right, resets the
                                        // state and is swallowed for this frame. If it is still
                                        // held on the next frame, it counts as fresh input and
                                        // fires at once.
                                        if (LTSInputBeingReceived)
                                        {
                                            if (((currentDirection == TriggerDirectionStateEnum.Right && LTSPreviousDirection == TriggerDirectionStateEnum.Left)) ||
                                                ((currentDirection == TriggerDirectionStateEnum.Left && LTSPreviousDirection == TriggerDirectionStateEnum.Right)) ||
                                                ((currentDirection == TriggerDirectionStateEnum.Up && LTSPreviousDirection == TriggerDirectionStateEnum.Down)) ||
                                                ((currentDirection == TriggerDirectionStateEnum.Down && LTSPreviousDirection == TriggerDirectionStateEnum.Up)))
                                            {
                                                reset = false;
                                            }
                                        }
                                        #endregion

                                        ResetLTSInput();
                                        if (reset)
                                        {
                                            LTSInputBeingReceived = true;
                                            LTSPreviousDirection = currentDirection;
                                        }
                                        else
                                        {
                                            LTSCanFireAnalogInputEvent = false;
                                        }
                                    }

                                    // Check if we can fire the analog event to ignore subsequent identical events
                                    if (!LTSCanFireAnalogInputEvent) return;
                                    // The event carries the mapped input index, not the physical
                                    // port, together with the direction.
                                    if (LTSDirectionEvent != null) LTSDirectionEvent(this, new ThumbstickDirectionEventHandler(parentControllerObject.inputPlayerIndex, currentDirection));
                                    LTSCanFireAnalogInputEvent = false;
                                }
                                else
                                {
                                    // A stick off centre but below the magnitude threshold ends
                                    // the current input, so moving past the threshold again fires
                                    // at once.
                                    if (!LTSInputBeingReceived) return;
                                    ResetLTSInput();
                                }
                            }
                            else
                            {
                                // A centred stick clears an active input, re-arming the next move
                                // to fire immediately.
                                if (LTSInputBeingReceived) ResetLTSInput();
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
            #endregion

            #region Private Methods
            /// <summary>
            /// Classifies the stick into one of four directions. Atan2(X, -Y) gives 0 degrees for
            /// down, 90 for right, -90 for left and ±180 for up.
            /// </summary>
            private TriggerDirectionStateEnum GetLeftStickDirection(bool useAInput)
            {
                TriggerDirectionStateEnum direction = TriggerDirectionStateEnum.NoneOrCentered;

                if (useAInput)
                {
                    GamePadState currentGamePadState = parentControllerObject.currentGamePadState;

                    #region Determine if there is sufficient magnitude in the left thumbstick for processing
                    float absXAxis = Math.Abs(currentGamePadState.ThumbSticks.Left.X);
                    float absYAxis = Math.Abs(currentGamePadState.ThumbSticks.Left.Y);
                    float totalMagnitude = absXAxis + absYAxis;
                    #endregion

                    #region Determine angular offset of left thumbstick and process in one of four directions (up, down, left and right).  Only will consider one of those directions (no diagonals)
                    double angle = Math.Atan2((double)currentGamePadState.ThumbSticks.Left.X, (double)
                        (-currentGamePadState.ThumbSticks.Left.Y));
                    double angleAbs = MathHelper.ToDegrees((float)angle);

                    if (totalMagnitude >= LTSMovementThreshold)
                    {
                        // Boundaries at ±45 and ±135 go to Right or Left. Example: up-right (0.7,
                        // 0.7) gives atan2(0.7, -0.7) = 135 degrees, which is Right.
                        if (angleAbs >= 45 && angleAbs <= 135)
                            direction = TriggerDirectionStateEnum.Right;
                        else if (angleAbs >= -135 && angleAbs <= -45)
                            direction = TriggerDirectionStateEnum.Left;
                        else if (angleAbs < -135 || angleAbs > 135)
                            direction = TriggerDirectionStateEnum.Up;
                        else if (angleAbs > -45 && angleAbs < 45)
                            direction = TriggerDirectionStateEnum.Down;
                    }
                    #endregion
                }
                else
                {
                    // DirectInput returns its own stick position without the magnitude threshold
                    // or angle logic.
                    return parentControllerObject.directInputState.GetLeftStickPosition();
                }
                return direction;
            }

            private void ResetLTSInput()
            {
                try
                {
                    LTSInputBeingReceived = false;
                    LTSPreviousDirection = TriggerDirectionStateEnum.NoneOrCentered;
                    LTSDelaySinceLastAllowedAnalogInput = 0;
                    LTSFirstAnalogDelayOccurred = false;
                    // The fire permission is left on, so the next direction that qualifies fires
                    // without waiting for a delay.
                    LTSCanFireAnalogInputEvent = true;
                }
                catch (Exception)
                {
                    throw; //Do not swallow any exceptions relating to inappropriate input types.  They should be thrown 
                }
            }
            #endregion
        }
    }
}
