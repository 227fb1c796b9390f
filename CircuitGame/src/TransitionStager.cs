using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using CircuitGame.HelperRoutines;
using CircuitGame.CGInterfaces;

namespace CircuitGame
{
}
