// Stand-in for XNA 4.0's Microsoft.Xna.Framework.GamerServices (Xbox LIVE / Games for Windows
// sign-in), which MonoGame doesn't have. Only the member the game calls; no gamer ever signs in.
namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// A profile signed in on one controller.
    /// </summary>
    public class SignedInGamer
    {
        public PlayerIndex PlayerIndex { get; set; }
    }
}
