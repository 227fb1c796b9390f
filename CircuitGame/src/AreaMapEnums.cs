/*
 * Declares the enums that name area maps, zones, the states of a map node and medal ranks;
 * BillboardMap keys its saved progress by Area and ranks nodes by MedalTypeEnum.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using CircuitGame;
using CircuitGame.CGInterfaces;
using CircuitGame.GameScreens;
using CircuitGame.HelperRoutines;

namespace CircuitGame
{
    public enum Area
    {
        /// <summary>
        /// None is -1, so WorldMap is 0 and AreaZero, listed late, is 7.
        /// </summary>
        None = -1,
        WorldMap,
        AreaOne,
        AreaTwo,
        AreaThree,
        AreaFour,
        AreaFive,
        AreaSix,
        AreaZero,
        AreaBillboard
    }

    public enum Zone
    {
        None = -1,
        AreaZero_ZoneOne,
        AreaZero_ZoneTwo,
        AreaOne_ZoneOne,
        AreaOne_ZoneTwo,
        AreaTwo_ZoneOne,
        AreaTwo_ZoneTwo
    }

    public enum Nodestate
    {
        Unlocked_Normal,
        Unlocked_Selected,
        Infected_Normal,
        Infected_Selected,
        Locked_Normal,
        Locked_Selected
    }

    public enum MedalTypeEnum
    {
        None, Gold, Silver, Bronze
    }
}
