/*
 * Gives the display text of each Rokuyo value.
 */
using System;

namespace Garvivik.Shared
{
    public static class RokuyoExtensions
    {
        public static string ToName(this Rokuyo rokuyo)
        {
            // Each case returns text identical to the member's identifier, written out explicitly
            // rather than produced by Enum.ToString.
            switch (rokuyo)
            {
                case Rokuyo.仏滅:
                    return "仏滅";
                case Rokuyo.先負:
                    return "先負";
                case Rokuyo.赤口:
                    return "赤口";
                case Rokuyo.先勝:
                    return "先勝";
                case Rokuyo.大安:
                    return "大安";
                case Rokuyo.友引:
                    return "友引";
                default:
                    // A value outside the six members, such as an integer cast to Rokuyo, throws
                    // ArgumentOutOfRangeException.
                    throw new ArgumentOutOfRangeException(nameof(rokuyo), rokuyo, null);
            }
        }
    }
}
