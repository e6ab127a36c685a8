/*
 * Three shop kinds numbered from 0, so Default is also the zero default.
 */
#nullable enable
using System.Collections.Immutable;

namespace Garvivik.Shared
{
    public enum StampShopType
    {
        Default = 0,

        PresentForMen = 1,

        PresentForWomen = 2,
    }
}
