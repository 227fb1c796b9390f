/*
 * Declares a menu screen that passes an empty string to the MenuScreen base constructor and adds
 * no members of its own.
 */
using CircuitGame.HelperRoutines;
using CircuitGame.GameScreens.BillboardScreens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CircuitGame.OtherScreens
{
    class ExtrasConceptArtMenuScreen : MenuScreen
    {
        public ExtrasConceptArtMenuScreen() : base("")
        {
        }
    }
}
