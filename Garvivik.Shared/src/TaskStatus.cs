/*
 * Three status codes numbered 1 to 3, zero left undefined.
 */
#nullable enable
using System.Collections.Immutable;

namespace Garvivik.Shared
{
    public enum TaskStatus
    {
        Initial = 1,
        Incompleted = 2,
        Finished = 3,
    }
}
