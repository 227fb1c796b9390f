/*
 * Declares input slots, an integer range, the input actions an AutoInput timeline holds, and input
 * device and controller kinds.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace CircuitGame
{
    public enum InputIndex
    {
        InputOne, InputTwo, InputThree, InputFour
    }

    public struct InputIntRange
    {
        public int Min;
        public int Max;
    }

    public enum InputType
    {
        None,
        MoveUp,
        MoveRight,
        MoveDown,
        MoveLeft,
        StartGrind,
        StopGrind,
        DropPellet,
        StopPellet,
        SwitchPlayer,
        Message
    }

    public enum InputTypeEnum
    {
        None,
        AllKeyboard,
        Keyboard,
        Controller,
        ControllerAndAllKeyboard,
        /// <summary>
        /// InputNull is another name for None, value 0.
        /// </summary>
        InputNull = None
    }

    public enum ControllerTypeEnum
    {
        /// <summary>
        /// None is an alias of NotAController (0), not a separate kind.
        /// </summary>
        NotAController, XInputGamePadStyle, DInputStyle, None = NotAController
    }

    public enum TriggerDirectionStateEnum
    {
        NoneOrCentered, Left, Right, Up, Down
    }
}
