using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace CircuitGame
{
#pragma warning disable 0809
}
#pragma warning  restore
