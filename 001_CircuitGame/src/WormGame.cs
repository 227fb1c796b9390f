using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GamePad = CircuitGame.CGInput.GamePad;
#region used books
using CircuitGame.HelperRoutines;
using CircuitGame.CGDebugging;
using CircuitGame.Books.MovieScriptBook;
using System.Windows;
using CircuitGame.GlobalDataManager;
#endregion



#if XBOX || XBOX_INPUT
using Keys = CircuitGame.Keys;
#else
using Keys = Microsoft.Xna.Framework.Input.Keys;
#endif

namespace CircuitGame
{
}
