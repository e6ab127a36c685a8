/*
 * A repetition rule made of an interval, a type and two optional parameters.
 */
#nullable enable
using System.Collections.Immutable;
using Garvivik.Shared.Requests.Synchronization;
using Garvivik.Shared.Responses;
using Garvivik.Shared.Serialization;

namespace Garvivik.Shared.Logics
{
    public interface IRepeatSettings
    {
        int RepeatInterval { get; }

        RepeatType RepeatType { get; }

        int? RepeatParameter1 { get; }

        int? RepeatParameter2 { get; }

        /// <summary>
        /// Combines the rule with a start date and finish settings into a provider that yields the
        /// actual dates.
        /// </summary>
        IRoutineDateProvider ToDateProvider(UserDate startDate, IRoutineFinishSettings finishSettings);
    }
}
