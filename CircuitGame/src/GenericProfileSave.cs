using CircuitGame.HelperRoutines;
using CircuitGame.GameStateData;
using CircuitGame.GameScreens.BillboardScreens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace CircuitGame
{
}
