using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CircuitGame.CGInterfaces;
using CircuitGame.GameScreens;

namespace CircuitGame.ComponentClasses.XNA.Core
{
}
