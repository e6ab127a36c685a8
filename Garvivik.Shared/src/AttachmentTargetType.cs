/*
 * Four kinds of attachment owner numbered 1 to 4, zero left undefined.
 */
#nullable enable
using System.Collections.Immutable;

namespace Garvivik.Shared
{
    public enum AttachmentTargetType
    {
        Schedule = 1,
        Note = 2,
        Diary = 3,
        Task = 4,
    }
}
