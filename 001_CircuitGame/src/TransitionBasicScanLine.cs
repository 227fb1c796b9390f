using CircuitGame.HelperRoutines;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using System.Xml.Serialization;
using CircuitGame.OtherScreens;
using System.CodeDom.Compiler;
using System.Windows.Forms;
using CircuitGame.GameScreens.BillboardScreens;
using CircuitGame.CGLogin;
using CircuitGame.GameStateData;
using CircuitGame.GameScreens.Billboard_Screens;
using CircuitGame.GameScreens;
using CircuitGame.StorySequence;
using CircuitGame.HelperRoutines.AttachmentRoutines.Scripting;
using CircuitGame.HelperRoutines.NameValuePair;
using CircuitGame.GameScreens.BillboardScreens.EmotionSensitive;
using CircuitGame.CGDebugging;
using CircuitGame.StorySequence.Conversation;
using CircuitGame.CGInput;
using CircuitGame.GameStateData.DataTypes;
using Microsoft.Xna.Framework.Input;
using GamePad = CircuitGame.CGInput.GamePad;
using System.Resources;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Circuitgame;
using CircuitGame.HelperRoutines;
using CircuitGame.CGLogin;
using CircuitGame.GameScreens;
using CircuitGame.GameScreens.BillboardScreens;
using CircuitGame.GameScreens.Billboard_Screens;
using CircuitGame.GameStateData;


namespace CircuitGame
{
}
