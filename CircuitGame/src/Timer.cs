using System;

namespace CircuitGame
{
    /// <summary>
    /// Handler signature for a finished countdown, in the usual sender and EventArgs form.
    /// </summary>
    public delegate void CountdownFinished(object sender, EventArgs e);
}
