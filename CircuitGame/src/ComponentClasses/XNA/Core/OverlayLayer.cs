using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using CircuitGame.CGInterfaces;
using CircuitGame.GameScreens;


namespace CircuitGame.ComponentClasses.XNA.Core
{
}
