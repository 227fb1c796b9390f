#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using CircuitGame.Sprites;
using CircuitGame.HelperRoutines;
using CircuitGame.CGLogin;
using CircuitGame.GameScreens;
using CircuitGame.GameScreens.Billboard_Screens;
#endregion

namespace CircuitGame
{
}
