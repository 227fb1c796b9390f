using Microsoft.Xna.Framework;
using CircuitGame.GameScreens;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.GamerServices;
using CircuitGame.GameStateData;

namespace CircuitGame
{
}
