using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;
using CircuitGame.GameScreens;
using CircuitGame.GameScreens.BillboardScreens;
using CircuitGame.HelperRoutines;
using Microsoft.Xna.Framework.Media;
using CircuitGame.GameStateData;
using static CircuitGame.StorySequence;
#region needed books
#endregion

namespace CircuitGame
{
}
