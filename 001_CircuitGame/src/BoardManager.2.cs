using Microsoft.Xna.Framework;
using CircuitGame.HelperRoutines;

namespace CircuitGame
{
}
