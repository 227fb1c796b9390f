using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#region used books
using CircuitGame.HelperRoutines;
using System.Windows;
#endregion



#if XBOX || XBOX_INPUT
using Keys = CircuitGame.Keys;
#else
using Keys = Microsoft.Xna.Framework.Input.Keys;
#endif

namespace CircuitGame
{
}
