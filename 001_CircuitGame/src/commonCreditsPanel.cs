using CircuitGame.GameScreens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using CircuitGame.HelperRoutines;
using CircuitGame.GameStateData.DataTypes;
using CircuitGame.HelperRoutines.AttachmentRoutines.Scripting;

namespace CircuitGame
{
}
