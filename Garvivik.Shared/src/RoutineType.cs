/*
 * Two routine kinds numbered 1 and 2, zero left undefined.
 */
#nullable enable

namespace Garvivik.Shared
{
    public enum RoutineType
    {
        Schedule = 1,
        Task = 2,
    }
}
