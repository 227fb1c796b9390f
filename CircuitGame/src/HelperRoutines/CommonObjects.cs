/*
 * Holds one static ContentManager reference that any code can read.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
namespace CircuitGame.HelperRoutines
{
    public static class CommonObjects
    {
        static public ContentManager content;
    }
}
