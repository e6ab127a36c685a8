/*
 * Two label kinds numbered 1 and 2, zero left undefined.
 */
#nullable enable
using System.Collections.Immutable;

namespace Garvivik.Shared
{
    public enum ProjectLabelType
    {
        Normal = 1,
        Global = 2,
    }
}
