/*
 * Reads DirectInput joysticks through SlimDX and answers XNA-style button queries for them. A
 * manager holds one state object per joystick in an array indexed by PlayerIndex, and each Update
 * advances every non-null entry. Each state object acquires its joystick when it is built, with
 * every axis scaled to -1000..1000. On each Update it keeps the previous poll and takes a new one,
 * so current and previous queries compare two consecutive frames. Every button query goes through
 * one translation table, which maps a Buttons value to a DirectInput button index, an axis band or
 * a hat angle.
 */
using System;
using System.Linq;
using SlimDX.DirectInput;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
// MonoGame's Input namespace has a Joystick and JoystickState of its own.
using Joystick = SlimDX.DirectInput.Joystick;
using JoystickState = SlimDX.DirectInput.JoystickState;

using SlimDX;
namespace CircuitGame
{
    /// <summary>
    /// Holds one DirectInputState per joystick, indexed by PlayerIndex, and updates each one every
    /// frame.
    /// </summary>
    public class DirectInputManager
    {

        public DirectInputState[] CurrentDirectInputStatesDefault;
        /// <summary>
        /// One slot per joystick, where slot i belongs to PlayerIndex i; entries may be null, and
        /// Update skips those slots.
        /// </summary>
        public DirectInputState[] CurrentDirectInputStates;

        /// <summary>
        /// Casts the PlayerIndex to its integer position, so PlayerIndex.Two reads slot 1; an index
        /// past the array's end throws, and an empty slot returns null.
        /// </summary>
        public DirectInputState this[PlayerIndex playerIndex]
        {
            get
            {
                return CurrentDirectInputStates[(int)playerIndex];
            }
        }

        /// <summary>
        /// Counts slots, not devices: an array that exists and has at least one slot gives true
        /// even when every slot is null.
        /// </summary>
        public bool HasActiveController()
        {
            // returns true if a game controller was found

            if (CurrentDirectInputStates != null && CurrentDirectInputStates.Length > 0)
                return true;

            return false;
        }

        public void Update(GameTime gameTime)
        {
            // A null or empty array means there is no joystick, so the whole frame is skipped.
            if (CurrentDirectInputStates != null && CurrentDirectInputStates.Length > 0)
            {
                int num = CurrentDirectInputStates.Length;
                // Each joystick's state reads its own POV hat, so nothing is copied here.
                for (int i = 0; i < num; i++)
                {
                    if (CurrentDirectInputStates[i] != null)
                    {
                        // Each state moves its current poll into its previous slot before polling
                        // again, so after this loop the Current and Previous queries compare
                        // consecutive frames.
                        CurrentDirectInputStates[i].Update(gameTime);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Wraps one acquired DirectInput joystick and answers Buttons queries against its current and
    /// previous polled states.
    /// </summary>
    public class DirectInputState
    {

        #region DirectInput
        /// <summary>
        /// Tells the query methods how to read a translated button: as a button index, as an X or Y
        /// axis position, or as an angle of the first hat; None marks a button with no mapping.
        /// </summary>
        enum DInputButtonTypeEnum
        {
            None = 0,
            Button,
            XAxis,
            YAxis,
            POV
        }

        public Joystick joystick;

        /// <summary>
        /// Both states start default-constructed, so queries made before the first Update read a
        /// default state rather than null.
        /// </summary>
        public JoystickState currentState = new JoystickState();
        public JoystickState lastState = new JoystickState();
        public PlayerIndex? playerIndex = null;

        private DirectInputManager parentManager;
        private DeviceInstance device;

        /// <summary>
        /// Creates its own DirectInput object, opens the device by instance GUID, gives every axis
        /// the range -1000 to 1000 and then acquires the device; the D-pad bands in TranslateButton
        /// depend on that range.
        /// </summary>
        public DirectInputState(ref DirectInputManager parentManager, DeviceInstance device, PlayerIndex playerIndex)
        {
            DirectInput di = new DirectInput();

            this.parentManager = parentManager;
            this.playerIndex = playerIndex;
            this.device = device;

            joystick = new Joystick(di, device.InstanceGuid);

            foreach (DeviceObjectInstance deviceObject in joystick.GetObjects())
            {
                // Tests the Axis flag bit of each device object, so only axes get the range;
                // buttons and hats are left as they are.
                if ((deviceObject.ObjectType & ObjectDeviceType.Axis) != 0)
                    joystick.GetObjectPropertiesById((int)deviceObject.ObjectType).SetRange(-1000, 1000);
            }

            // Acquired once here, because DirectInput only returns polled state for an acquired
            // device.
            joystick.Acquire();
        }

        /// <summary>
        /// Polls the device directly and leaves currentState and lastState untouched.
        /// </summary>
        public JoystickState GetCurrentState()
        {
            return joystick.GetCurrentState();
        }

        public void Update(GameTime gameTime)
        {
            // Order matters: the old current state must be saved before it is replaced, or
            // lastState would equal currentState and no press or release could be seen.
            lastState = currentState;
            currentState = joystick.GetCurrentState();
        }

        /// <summary>
        /// Looks up how the button maps, then tests the given state. For axis buttons a match is
        /// the exact end value or any position inside the band; for buttons and hats the band
        /// collapses to the single value. An unmapped button always reads as not down.
        /// </summary>
        private bool IsButtonDown(JoystickState state, Buttons button)
        {
            int value = -1;
            InputIntRange range = new InputIntRange();

            DInputButtonTypeEnum ButtonType = TranslateButton(button, out value, out range);

            // TranslateButton leaves Min and Max both at -1 for buttons and hats, so the band
            // shrinks to the single value; axis mappings have distinct bounds and keep them.
            if (range.Min == range.Max)
            {
                range.Min = value;
                range.Max = value;
            }

            // -1 marks a button that TranslateButton does not map.
            if (value != -1)
            {
                switch (ButtonType)
                {
                    case (DInputButtonTypeEnum.Button):
                        if (state.IsPressed(value))
                            return true;
                        else
                            return false;
                    case (DInputButtonTypeEnum.XAxis):
                        if (state.X == value)
                            return true;
                        // Example for DPadRight, whose band is 500 to 1000: X of 700 is down,
                        // while X of 499 or 0 is not.
                        if (state.X >= range.Min && state.X <= range.Max)
                            return true;
                        else
                            return false;
                    case (DInputButtonTypeEnum.YAxis):
                        if (state.Y == value)
                            return true;
                        // DPadUp uses the band -1000 to -500, so Y of -800 counts as down and Y of
                        // -400 does not.
                        if (state.Y >= range.Min && state.Y <= range.Max)
                            return true;
                        else
                            return false;
                    case (DInputButtonTypeEnum.POV):
                        int[] pov = state.GetPointOfViewControllers();
                        // Reads hat zero of this joystick, whichever player owns it.
                        if (pov[0] == value)
                            return true;
                        else
                            return false;
                }
                return false;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Mirror of IsButtonDown: an axis button is up only when the position lies outside its
        /// band, and a hat button is up whenever the first hat shows any other reading. Unmapped
        /// buttons also give false here, so for them neither query is true.
        /// </summary>
        private bool IsButtonUp(JoystickState state, Buttons button)
        {
            int value = -1;
            InputIntRange range = new InputIntRange();

            DInputButtonTypeEnum ButtonType = TranslateButton(button, out value, out range);

            if (range.Min == range.Max)
            {
                range.Min = value;
                range.Max = value;
            }

            if (value != -1)
            {
                switch (ButtonType)
                {
                    case (DInputButtonTypeEnum.Button):
                        return state.IsReleased(value);
                    case (DInputButtonTypeEnum.XAxis):
                        // For DPadRight, X of 499 is up and X of 500 is not, because both bounds
                        // belong to the down band.
                        if (state.X != value && (state.X < range.Min || state.X > range.Max))
                            return true;
                        else
                            return false;
                    case (DInputButtonTypeEnum.YAxis):
                        if (state.Y != value && (state.Y < range.Min || state.Y > range.Max))
                            return true;
                        else
                            return false;
                    case (DInputButtonTypeEnum.POV):
                        int[] pov = state.GetPointOfViewControllers();
                        return (pov[0] != value);
                }
                return false;
            }
            else
            {
                return false;
            }
        }

        public bool IsCurrentButtonDown(Buttons button)
        {
            return IsButtonDown(currentState, button);
        }

        public bool IsCurrentButtonUp(Buttons button)
        {
            return IsButtonUp(currentState, button);
        }

        /// <summary>
        /// Pairing a current query with a previous one for the same button, such as current down
        /// with previous up, detects a change between the last two Update calls.
        /// </summary>
        public bool WasPreviousButtonDown(Buttons button)
        {
            return IsButtonDown(lastState, button);
        }

        public bool WasPreviousButtonUp(Buttons button)
        {
            return IsButtonUp(lastState, button);
        }

        public TriggerDirectionStateEnum GetLeftStickPosition()
        {
            // Reads this joystick's own first hat, and only the
            // four exact cardinal angles; diagonals such as 4500 give NoneOrCentered.
            switch (currentState.GetPointOfViewControllers()[0])
            {
                // Hat angles come in hundredths of a degree clockwise from north, so 9000 is east
                // and 27000 is west.
                case 0:
                    return TriggerDirectionStateEnum.Up;
                case 18000:
                    return TriggerDirectionStateEnum.Down;
                case 27000:
                    return TriggerDirectionStateEnum.Left;
                case 9000:
                    return TriggerDirectionStateEnum.Right;
                default:
                    return TriggerDirectionStateEnum.NoneOrCentered;
            }
        }

        /// <summary>
        /// Single mapping table for every query: twelve buttons map to DirectInput button indices 0
        /// to 11, the four D-pad directions to bands on the X and Y axes, and the four
        /// left-thumbstick directions to cardinal angles of the first hat. Any other Buttons value
        /// gives None with Value -1.
        /// </summary>
        private DInputButtonTypeEnum TranslateButton(Buttons button, out int Value, out InputIntRange Range)
        {
            DInputButtonTypeEnum ButtonType = DInputButtonTypeEnum.None;
            // These defaults cover the unmapped case and give buttons and hats equal bounds, which
            // the callers treat as having no band.
            Value = -1;
            Range.Min = -1;
            Range.Max = -1;

            switch (button)
            {
                case (Buttons.X):
                    Value = 0;
                    ButtonType = DInputButtonTypeEnum.Button;
                    break;
                case (Buttons.A):
                    Value = 1;
                    ButtonType = DInputButtonTypeEnum.Button;
                    break;
                case (Buttons.B):
                    Value = 2;
                    ButtonType = DInputButtonTypeEnum.Button;
                    break;
                case (Buttons.Y):
                    Value = 3;
                    ButtonType = DInputButtonTypeEnum.Button;
                    break;
                case (Buttons.LeftShoulder):
                    Value = 4;
                    ButtonType = DInputButtonTypeEnum.Button;
                    break;
                case (Buttons.RightShoulder):
                    Value = 5;
                    ButtonType = DInputButtonTypeEnum.Button;
                    break;
                case (Buttons.LeftTrigger):
                    Value = 6;
                    ButtonType = DInputButtonTypeEnum.Button;
                    break;
                case (Buttons.RightTrigger):
                    Value = 7;
                    ButtonType = DInputButtonTypeEnum.Button;
                    break;
                case (Buttons.Back):
                    Value = 8;
                    ButtonType = DInputButtonTypeEnum.Button;
                    break;
                case (Buttons.Start):
                    Value = 9;
                    ButtonType = DInputButtonTypeEnum.Button;
                    break;
                case (Buttons.LeftStick):
                    Value = 10;
                    ButtonType = DInputButtonTypeEnum.Button;
                    break;
                case (Buttons.RightStick):
                    Value = 11;
                    ButtonType = DInputButtonTypeEnum.Button;
                    break;
                // Axis bands run from half deflection, 500, to the full 1000 of the range set in
                // the constructor; this table treats positive Y as down.
                case (Buttons.DPadDown):
                    Value = 1000;
                    Range.Min = 500;
                    Range.Max = 1000;
                    ButtonType = DInputButtonTypeEnum.YAxis;
                    break;
                case (Buttons.DPadUp):
                    Value = -1000;
                    Range.Min = -1000;
                    Range.Max = -500;
                    ButtonType = DInputButtonTypeEnum.YAxis;
                    break;
                case (Buttons.DPadLeft):
                    Value = -1000;
                    Range.Min = -1000;
                    Range.Max = -500;
                    ButtonType = DInputButtonTypeEnum.XAxis;
                    break;
                case (Buttons.DPadRight):
                    Value = 1000;
                    Range.Min = 500;
                    Range.Max = 1000;
                    ButtonType = DInputButtonTypeEnum.XAxis;
                    break;
                // The thumbstick directions read the hat rather than an axis, using the same four
                // angles as GetLeftStickPosition.
                case (Buttons.LeftThumbstickUp):
                    Value = 0;
                    ButtonType = DInputButtonTypeEnum.POV;
                    break;
                case (Buttons.LeftThumbstickDown):
                    Value = 18000;
                    ButtonType = DInputButtonTypeEnum.POV;
                    break;
                case (Buttons.LeftThumbstickLeft):
                    Value = 27000;
                    ButtonType = DInputButtonTypeEnum.POV;
                    break;
                case (Buttons.LeftThumbstickRight):
                    Value = 9000;
                    ButtonType = DInputButtonTypeEnum.POV;
                    break;
                default:
                    Value = -1;
                    ButtonType = DInputButtonTypeEnum.None;
                    break;
            }

            return ButtonType;
        }

        #endregion
    }

}
