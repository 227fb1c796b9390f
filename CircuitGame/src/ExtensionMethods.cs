using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CircuitGame;

namespace CircuitGame
{
}
