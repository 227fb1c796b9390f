using Microsoft.Xna.Framework;

namespace CircuitGame
{
}
