/*
 * Declares the barrier enums for boards: layout, side bias, style and edge layout; the using
 * aliases give them shorter names in this file.
 */
using Microsoft.Xna.Framework;
using CircuitGame.HelperRoutines;
using BarrierStyles = CircuitGame.BoardBarrierStyleEnum;
using BarrierLayouts = CircuitGame.BoardBarrierLayoutEnum;
using BarrierEdgeLayouts = CircuitGame.EdgeLayoutEnum;
using BarrierSides = CircuitGame.BoardBarrierSideBias;

namespace CircuitGame
{
    public enum BoardBarrierLayoutEnum
    {
        None, Vert, Horiz, Tri, Quad
    }

    public enum BoardBarrierSideBias
    {
        LeftOrTop, RightOrBottom
    }

    public enum BoardBarrierStyleEnum
    {
        NoneOrIgnore,
        BlockBefore,
        BlockBeforeAllowGrind,
        BlockPass,
        BlockPassAllowGrind,
        BounceBefore,
        BounceBeforeAllowGrind,
        BouncePass,
        BouncePassAllowGrind
    }

    public enum EdgeLayoutEnum
    {
        /// <summary>
        /// Horiz is 1 and Vert 2 here, the reverse of BoardBarrierLayoutEnum, so the two enums
        /// don't convert by number.
        /// </summary>
        Other, Horiz, Vert
    }
}
