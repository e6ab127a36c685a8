/*
 * Contract for one external calendar provider: it reports which calendar type it serves and looks
 * up external schedules by history identifier or by item key.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;

namespace Garvivik.Client.Interop
{
    public interface IExternalCalendarService
    {
        ExternalCalendarType SupportedCalendarType { get; }

        /// <summary>
        /// Annotated NotNull, so callers can iterate the result without a null check.
        /// </summary>
        [NotNull] IReadOnlyList<IExternalSchedule> GetSchedulesByHistoryIdentifier(string historyIdentifier);

        IExternalSchedule GetScheduleByIdentifier(ExternalItemKey key);
    }
}
