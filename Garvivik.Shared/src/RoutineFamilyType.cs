/*
 * Four family kinds numbered 1 to 4, zero left undefined.
 */
#nullable enable
using System.Collections.Immutable;

namespace Garvivik.Shared
{
    public enum RoutineFamilyType
    {
        Routine = 1,
        Anomaly = 2,
        RoutineSubtask = 3,
        AnomalySubtask = 4,
    }
}
