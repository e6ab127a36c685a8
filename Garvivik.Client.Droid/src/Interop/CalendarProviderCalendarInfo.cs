/*
 * Wraps one Android calendar-provider calendar together with its stored external calendar record,
 * its position in the provider's list and its per-user display settings, and exposes it through
 * the app's external-calendar interfaces. The identity and stored record stay fixed, while the
 * provider row, index and settings can be swapped in place by UpdateIfNeeded during a refresh.
 * Schedules are read through a repository opened on the platform calendar service, and sorting
 * uses the provider index. Subclasses decide the category and the order within it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Droid.Interop
{
    public abstract class CalendarProviderCalendarInfo
        : IReadableExternalCalendar , ISortableExternalCalendar, IComparable<CalendarProviderCalendarInfo>, ICalendarItemSource<ClientExternalCalendarId>
    {
        protected ExternalCalendarData ExternalCalendarData { get; }
        protected CpCalendar CalendarProviderCalendar { get; private set; }
        protected int Index { get; private set; }
        public ClientExternalCalendarId Id => ExternalCalendarData.ExternalCalendarId;
        public CalendarProviderCalendarIdentifier CalendarProviderId => CalendarProviderCalendar.Id;
        public CalendarType CalendarType => CalendarType.External;
        public ExternalCalendarType ExternalCalendarType => ExternalCalendarType.Android;
        public string Key => ExternalCalendarToken.UnsafeGetValue(CalendarProviderCalendar.Token);
        public ExternalCalendarToken Token => new(ExternalCalendarData.Token);
        public string AccountType => CalendarProviderCalendar.AccountType;
        public string AccountName => CalendarProviderCalendar.AccountName;
        public virtual string Name => CalendarProviderCalendar.CalendarDisplayName;
        /// <summary>
        /// A color set in the settings wins; without one, the provider's own calendar color is
        /// converted into a Color.
        /// </summary>
        public virtual Color Color => Settings.Color ?? new Color(CalendarProviderCalendar.CalendarColor);
        public bool CanEdit => CalendarProviderCalendar.CanEdit;
        public bool IsGoogleAccount => CalendarProviderCalendar.IsGoogleAccount;
        public CalendarItemSourceSettings Settings { get; private set; }

        protected abstract CalendarItemSourceCategory Category { get; }
        protected abstract int OrderInCategory { get; }

        /// <summary>
        /// Copies the stored record, provider row and index of an existing instance and pairs them
        /// with new settings, so only the settings differ from the source.
        /// </summary>
        public CalendarProviderCalendarInfo([NotNull] CalendarProviderCalendarInfo cpCalendar, [NotNull] CalendarItemSourceSettings settings)
            : this(cpCalendar.ExternalCalendarData, cpCalendar.CalendarProviderCalendar, cpCalendar.Index, settings) { }

        public CalendarProviderCalendarInfo([NotNull] ExternalCalendarData externalCalendarData, [NotNull] CpCalendar cpCalendar, int index, [NotNull] CalendarItemSourceSettings settings)
        {
            ExternalCalendarData = externalCalendarData;
            CalendarProviderCalendar = cpCalendar;
            Index = index;
            Settings = settings;
        }

        /// <summary>
        /// Returns true when any tracked part changed, so the caller can tell whether a refresh
        /// altered anything. For example, the same provider row with index 2 becoming 3 updates
        /// Index and returns true. Settings are replaced as a whole only when ApplyColor,
        /// IsVisible, Color or Position differ; other settings fields alone do not count as a
        /// change.
        /// </summary>
        public bool UpdateIfNeeded(CpCalendar cpCalendar, int index, [NotNull] CalendarItemSourceSettings settings)
        {
            var result = false;
            if (!CalendarProviderCalendar.Equals(cpCalendar))
            {
                CalendarProviderCalendar = cpCalendar;
                result = true;
            }

            if (Index != index)
            {
                Index = index;
                result = true;
            }

            if (Settings.ApplyColor != settings.ApplyColor
                || Settings.IsVisible != settings.IsVisible
                || Settings.Color != settings.Color
                || Settings.Position != settings.Position)
            {
                Settings = settings;
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Renames the held provider row in place before writing it back, so this instance reports
        /// the new name even before any refresh.
        /// </summary>
        public void Update(string name)
        {
            CalendarProviderCalendar.CalendarDisplayName = name;
            using (var repo = PlatformGarvivikApplication.Current.CalendarProviderCalendarService.CreateRepository())
            {
                repo.Update(CalendarProviderCalendar);
            }
        }

        public IReadOnlyList<IExternalItem> FetchSchedules(UserDate fromDate, UserDate toDate)
            => FetchSchedules(fromDate, toDate, new[] { this });

        /// <summary>
        /// Queries every given calendar in one repository call for the date range; an empty list
        /// returns at once without opening a repository.
        /// </summary>
        public static IReadOnlyList<IExternalItem> FetchSchedules(UserDate fromDate, UserDate toDate, IReadOnlyList<CalendarProviderCalendarInfo> calendars)
        {
            if (calendars.Count == 0) return Array.Empty<IExternalItem>();

            using var repo = PlatformGarvivikApplication.Current.CalendarProviderCalendarService.CreateRepository();

            var bundles = repo.GetSchedules(
                UserDateTime.ToDateTimeOffset(fromDate.ToUserDateTime()),
                UserDateTime.ToDateTimeOffset(toDate.ToUserDateTime()),
                calendars.Select(x => x.CalendarProviderCalendar.Id).ToArray());

            // Events keyed by id, with duplicates collapsed, are handed to every CreateSchedule
            // call along with the still-open repository.
            var eventCache = bundles.Select(x => x.Event).ToDistinctedDictionary(x => x.Id);

            var results = bundles
                .Select(x => CalendarProviderBridge.CreateSchedule(x, repo, eventCache))
                .WhereNotNull()
                .ToArray();

            return results;
        }

        /// <summary>
        /// Ordering follows the provider's list position that Refresh assigned, not the name or
        /// settings.
        /// </summary>
        public int CompareTo(CalendarProviderCalendarInfo other) => Index.CompareTo(other.Index);

        int? ISortableExternalCalendar.TryCompareTo(ISortableExternalCalendar other)
            => other is ReadableCalendarProviderCalendar cpOter ? CompareTo(cpOter) : (int?)null;

        bool ICalendarItemSource.CanEdit => CanEdit;
        int ICalendarItemSource.OrderInCategory => OrderInCategory;
        CalendarItemSourceCategory ICalendarItemSource.Category => Category;
        /// <summary>
        /// Uses the numeric value of the Android calendar type to rank this source against other
        /// external calendar types.
        /// </summary>
        int ISortableExternalCalendar.CalendarTypeOrder => (int)ExternalCalendarType;
    }
}
