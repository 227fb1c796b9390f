using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using CircuitGame.HelperRoutines;

namespace CircuitGame
{
}
