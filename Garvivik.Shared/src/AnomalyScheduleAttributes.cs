/*
 * Three independent override flags on bits 1, 2 and 4, combinable with bitwise OR.
 */
#nullable enable
using System;

namespace Garvivik.Shared
{
    [Flags]
    public enum AnomalyScheduleAttributes
    {
        None = 0,
        OverrideLabel = 1,
        OverrideAttachmentFile = 2,
        OverrideReminder = 4,
    }
}
