// Stand-in for SlimDX.DirectInput (Windows DirectInput joysticks), which has no Linux build. Only
// the members the game calls. GetDevices finds no device, so the game never opens a Joystick;
// keyboards and MonoGame's gamepads are read as before.
using System;
using System.Collections.Generic;

namespace SlimDX.DirectInput
{
    public enum DeviceClass
    {
        GameController
    }

    [Flags]
    public enum DeviceEnumerationFlags
    {
        AttachedOnly = 1
    }

    [Flags]
    public enum ObjectDeviceType
    {
        Axis = 1
    }

    public class DirectInput
    {
        public IList<DeviceInstance> GetDevices(DeviceClass deviceClass, DeviceEnumerationFlags enumerationFlags)
        {
            return new List<DeviceInstance>();
        }
    }

    public class DeviceInstance
    {
        public Guid InstanceGuid { get; set; }
    }

    public class DeviceObjectInstance
    {
        public ObjectDeviceType ObjectType { get; set; }
    }

    public class ObjectProperties
    {
        public int LowerRange { get; private set; }
        public int UpperRange { get; private set; }

        public void SetRange(int lowerRange, int upperRange)
        {
            LowerRange = lowerRange;
            UpperRange = upperRange;
        }
    }

    /// <summary>
    /// A joystick with no DirectInput behind it: it has no objects and always reads centred with
    /// no button down.
    /// </summary>
    public class Joystick
    {
        public Joystick(DirectInput directInput, Guid instanceGuid)
        {
        }

        public IList<DeviceObjectInstance> GetObjects()
        {
            return new List<DeviceObjectInstance>();
        }

        public ObjectProperties GetObjectPropertiesById(int objectId)
        {
            return new ObjectProperties();
        }

        public void Acquire()
        {
        }

        public JoystickState GetCurrentState()
        {
            return new JoystickState();
        }
    }

    public class JoystickState
    {
        private bool[] buttons = new bool[128];
        // -1 is a centred point-of-view hat.
        private int[] pointOfViewControllers = new int[] { -1, -1, -1, -1 };

        public int X { get; set; }
        public int Y { get; set; }

        public bool IsPressed(int button)
        {
            return buttons[button];
        }

        public bool IsReleased(int button)
        {
            return !buttons[button];
        }

        public int[] GetPointOfViewControllers()
        {
            return pointOfViewControllers;
        }
    }
}
