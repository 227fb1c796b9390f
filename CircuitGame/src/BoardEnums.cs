/*
 * Declares board sizes, tile directions, tile shapes and tile animation states, plus the delegate
 * types for creature death and for tile energize and rotate events.
 */
using System;
using Microsoft.Xna.Framework;
using CircuitGame.GameScreens;
using Microsoft.Xna.Framework.Graphics;

namespace CircuitGame
{
    public enum BoardId
    {
        _8_X_5,
        _10_X_6,
        _12_X_7,
        _13_X_8,
        _15_X_9,
        _17_X_10,
        _19_X_11,
        _20_X_12,
        _22_X_13,
        _24_X_14,
        _26_X_15,
        _28_X_16,
        /// <summary>
        /// None is pinned at 9999, far past the sized boards, which take 0 to 11.
        /// </summary>
        None = 9999
    }

    public enum TileDirection
    {
        Up, Right, Down, Left
    }

    public enum PuzzleTileType
    {
        T, Corner, Straight, End, Cross, Corner_new
    }

    public enum PuzzleTileAnimState
    {
        normal,
        source,
        initalizingSource,
        infecting,
        infected,
        pulsing,
        neutralizing,
        neutralized
    }

    public enum SafeTileAnimStateEnum
    {
        Off, On
    }

    /// <summary>
    /// Handlers get the sender and a DeathEventArgs; the three tile delegates take plain EventArgs.
    /// </summary>
    public delegate void CreatureDeath(object sender, DeathEventArgs deathArgs);

    public delegate void TileEnergized(object sender, EventArgs eventArgs);

    public delegate void TileRotateCompleteHandler(object sender, EventArgs eventArgs);

    public delegate void TileRotateHandler(object sender, EventArgs eventArgs);
}
