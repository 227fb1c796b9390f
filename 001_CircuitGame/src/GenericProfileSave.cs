using CircuitGame.GlobalDataManager;
using CircuitGame.HelperRoutines;
using CircuitGame.CGFactories;
using CircuitGame.GameStateData;
using CircuitGame.GameStateData.DataTypes;
using CircuitGame.GameScreens.BillboardScreens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace CircuitGame
{
}
