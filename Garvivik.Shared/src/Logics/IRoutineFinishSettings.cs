/*
 * States when a repetition ends, by count or by end date, and tests a count or a date against that
 * limit.
 */
#nullable enable

namespace Garvivik.Shared.Logics
{
    public interface IRoutineFinishSettings
    {
        RepeatFinishType FinishType { get; }

        int? RepeatCount { get; }

        UserDate? RepeatEndsOn { get; }

        bool IsOver(RepeatCount repeatCount);

        bool IsOver(UserDate date);
    }
}
