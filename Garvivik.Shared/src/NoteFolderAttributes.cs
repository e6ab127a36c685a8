/*
 * A single flag, Inbox, in bit 0; None is zero.
 */
#nullable enable
using System;

namespace Garvivik.Shared
{
    [Flags]
    public enum NoteFolderAttributes
    {
        None = 0,
        Inbox = 1,
    }
}
