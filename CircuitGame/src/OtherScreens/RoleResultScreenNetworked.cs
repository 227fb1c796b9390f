/*
 * Networked version of the role result screen; it adds no members and inherits all loading,
 * drawing and input handling.
 */
using System.Windows;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using CircuitGame.GameScreens.BillboardScreens;
using CircuitGame.HelperRoutines;
using static CircuitGame.HelperRoutines.CommonFileRoutines;

namespace CircuitGame.OtherScreens
{
    public class RoleResultScreenNetworked : RoleResultScreen
    {
        /// <summary>
        /// Passes the game straight to the base constructor.
        /// </summary>
        public RoleResultScreenNetworked(ref CircuitGame curcuitGame) : base(ref curcuitGame)
        {
        }
    }

}
