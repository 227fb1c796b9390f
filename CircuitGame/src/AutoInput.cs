using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace CircuitGame
{
    /// <summary>
    /// AutoInput Structure
	/// Used to perform input events on a given time-line for testing, etc.
    /// </summary>
    public struct AutoInput
    {
        /// <summary>
        /// Point on the scripted time-line, in milliseconds, at which inputType fires.
        /// </summary>
        public int inputTimeMilliseconds;
        public InputType inputType;
    }
}
