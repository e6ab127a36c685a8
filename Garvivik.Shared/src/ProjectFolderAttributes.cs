/*
 * A single flag, System, in bit 0; None is zero.
 */
#nullable enable
using System;
using System.Collections.Immutable;

namespace Garvivik.Shared
{
    [Flags]
    public enum ProjectFolderAttributes
    {
        None = 0,
        System = 1,
    }
}
