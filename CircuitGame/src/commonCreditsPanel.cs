using CircuitGame.GameScreens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CircuitGame.HelperRoutines;

namespace CircuitGame
{
}
