using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CircuitGame;
using CircuitGame.GameScreens;
using CircuitGame.HelperRoutines;
using CircuitGame.CGInterfaces;

namespace CircuitGame
{
}
