using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using CircuitGame.HelperRoutines;
using CircuitGame.GameStateData.DataTypes.SpriteRanges;
using CircuitGame.GameStateData.DataTypes.CustomRectangles;
using CircuitGame.Audio;

namespace CircuitGame
{
}
