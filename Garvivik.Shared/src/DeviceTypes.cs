/*
 * Packs a platform in the low byte and a form factor in the second byte, so one value such as
 * iPhone (iOS | Phone = 0x101) carries both.
 */
#nullable enable
using System;
using System.Collections.Immutable;
using System.ComponentModel;

namespace Garvivik.Shared
{
    [Flags]
    public enum DeviceTypes
    {
        Unknown = 0,
        iOS = 1 << 0,
        Android = 1 << 1,
        Reserved1 = 1 << 2,
        Reserved2 = 1 << 3,
        [EditorBrowsable(EditorBrowsableState.Never)]
        PlatformMask = 0xff >> 0,
        Phone = 1 << 8,
        Tablet = 1 << 9,
        Reserved3 = 1 << 10,
        Reserved4 = 1 << 11,
        [EditorBrowsable(EditorBrowsableState.Never)]
        DeviceMask = 0xff00 >> 0,

        // 組み合わせパターン
        iPhone = iOS | Phone,
        iPad = iOS | Tablet,
    }
}
