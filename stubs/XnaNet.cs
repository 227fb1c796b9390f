// Stand-in for XNA 4.0's Microsoft.Xna.Framework.Net (LIVE network sessions), which MonoGame
// doesn't have. Only the members the game calls; the game never opens a session (it passes null).
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public class NetworkSession
    {
        /// <summary>
        /// The gamers playing on this machine.
        /// </summary>
        public List<LocalNetworkGamer> LocalGamers { get; } = new List<LocalNetworkGamer>();
    }

    public class LocalNetworkGamer
    {
        /// <summary>
        /// Free for the game to attach its own object to the gamer.
        /// </summary>
        public object Tag { get; set; }

        public SignedInGamer SignedInGamer { get; set; }
    }

    /// <summary>
    /// Reads incoming session packets; there are none without a session.
    /// </summary>
    public class PacketReader
    {
    }

    /// <summary>
    /// Builds outgoing session packets; nothing is sent without a session.
    /// </summary>
    public class PacketWriter
    {
    }
}
