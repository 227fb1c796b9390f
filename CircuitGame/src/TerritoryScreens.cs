/*
 * Declares territory modes and presets; NumPresets is 6, the count of presets before it, Custom
 * included.
 */
using Microsoft.Xna.Framework;
using CircuitGame.GameScreens;

namespace CircuitGame
{
    public enum TerritoryMode
    {
        Campaign, Battle, FreeForAll, Single
    }

    public enum TerritoryPresets
    {
        VanillaBean,
        PanicRoom,
        LandGrab,
        MineField,
        SilverBullet,
        Custom,
        NumPresets
    }
}
