/*
 * Two reminder kinds numbered 1 and 2, leaving zero undefined.
 */
#nullable enable

namespace Garvivik.Shared
{
    public enum AnomalyRoutineReminderType
    {
        Start = 1,
        End = 2,
    }
}
