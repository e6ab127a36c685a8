/*
 * Generates the dates of a repeating routine from its settings, start date and finish settings,
 * pairing each date with its repeat count; the first and last dates and GetDate may be null.
 */
#nullable enable
using System.Collections.Generic;

namespace Garvivik.Shared.Logics
{
    public interface IRoutineDateProvider
    {
        IRepeatSettings RepeatSettings { get; }

        UserDate RepeatStartsOn { get; }

        IRoutineFinishSettings FinishSettings { get; }

        (UserDate Date, RepeatCount Count)? FirstValidDate { get; }

        (UserDate Date, RepeatCount Count)? LastValidDate { get; }

        IEnumerable<(UserDate Date, RepeatCount Count)> EnumerateDates();

        UserDate? GetDate(RepeatCount count);
    }
}
