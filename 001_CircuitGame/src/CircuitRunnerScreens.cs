using Microsoft.Xna.Framework;
using CircuitGame.GameScreens;
using Microsoft.Xna.Framework.Graphics;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.GamerServices;
using CircuitGame.CGInput;
using CircuitGame.Audio;
using CircuitGame.GameStateData;
using CircuitGame.HelperRoutines.Camera;
using CircuitGame.HelperRoutines.Camera.WormGameCamera;

namespace CircuitGame
{
}
