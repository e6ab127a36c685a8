/*
 * Two routine kinds numbered 1 and 2, leaving zero undefined.
 */
#nullable enable
using System.Collections.Immutable;

namespace Garvivik.Shared
{
    public enum AnomalyRoutineType
    {
        Schedule = 1,
        Task = 2,
    }
}
