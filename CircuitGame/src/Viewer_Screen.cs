using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using CircuitGame.HelperRoutines;
using CircuitGame.GameScreens;
using CircuitGame.CGInterfaces;

namespace CircuitGame
{
}
