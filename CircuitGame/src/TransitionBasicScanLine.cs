using CircuitGame.HelperRoutines;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using CircuitGame.OtherScreens;
using System.CodeDom.Compiler;
using CircuitGame.GameScreens.BillboardScreens;
using CircuitGame.GameStateData;
using CircuitGame.GameScreens;
using static CircuitGame.StorySequence;
using Microsoft.Xna.Framework.Input;
using System.Resources;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using CircuitGame.HelperRoutines;
using CircuitGame.GameScreens;
using CircuitGame.GameScreens.BillboardScreens;
using CircuitGame.GameStateData;


namespace CircuitGame
{
}
