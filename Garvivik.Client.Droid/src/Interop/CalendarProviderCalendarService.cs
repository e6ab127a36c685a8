/*
 * Gives the app access to the Android calendar provider: it checks calendar permissions, creates
 * repositories over the context's content resolver, and looks up single schedules by provider
 * instance id or by a history identifier. SetEnabled records a process-wide enabled flag,
 * registers or drops a content observer, and on request refreshes the calendar set and asks the
 * app to reload calendar items and refetch external items. The Calendars set is created once here
 * and kept for the life of the service.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using AndroidX.Core.Content;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Interop;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;
using Console = System.Console;

namespace Garvivik.Client.Droid.Interop
{
    public sealed class CalendarProviderCalendarService : IExternalCalendarService, IDisposable
    {
        /// <summary>
        /// Static, so the enabled state is shared by every instance and readable without a service
        /// reference.
        /// </summary>
        public static bool IsEnabled { get; private set; }
        ExternalCalendarType IExternalCalendarService.SupportedCalendarType => ExternalCalendarType.Android;

        public CalendarProviderCalendarSet Calendars { get; }
        public CalendarProviderContentObserver ContentObserver => _calendarContentObserver;
        private readonly Context _context;
        private CalendarProviderContentObserver _calendarContentObserver;

        /// <summary>
        /// Both read and write permission must be granted; either one missing counts as not
        /// authorized.
        /// </summary>
        public bool IsAuthorized =>
            ContextCompat.CheckSelfPermission(_context, "android.permission.READ_CALENDAR") == Permission.Granted
            && ContextCompat.CheckSelfPermission(_context, "android.permission.WRITE_CALENDAR") == Permission.Granted;

        public AndroidPermission[] RequiredPermissions => new[]
        {
            AndroidPermission.ReadCalendar,
            AndroidPermission.WriteCalendar
        };

        public CalendarProviderCalendarService(Context context)
        {
            _context = context;
            Calendars = new CalendarProviderCalendarSet();
        }

        public ICalendarProviderRepository CreateRepository() => new CalendarProviderRepository(_context.ContentResolver);

        /// <summary>
        /// Enabled only when permissions are granted and the user preference to show OS calendars
        /// is on; no refresh is triggered here.
        /// </summary>
        public void SetEnabledByPreference()
            => SetEnabled(IsAuthorized && GarvivikApplication.Current.UserContext.UserAppPreference.ShowOSCalendar.Value, false);

        /// <summary>
        /// The flag is stored even when permissions are missing, but an observer exists only while
        /// both authorized and enabled. A single observer is created and registered once and then
        /// reused; otherwise any existing one is unregistered and dropped.
        /// </summary>
        public void SetEnabled(bool isEnabled, bool needRefresh)
        {
            IsEnabled = isEnabled;

            if (IsAuthorized && isEnabled)
            {
                if (_calendarContentObserver == null)
                {
                    _calendarContentObserver = new CalendarProviderContentObserver(_context);
                    _calendarContentObserver.Register();
                }
            }
            else
            {
                _calendarContentObserver?.UnRegister();
                _calendarContentObserver = null;
            }

            if (!needRefresh) return;
            // The calendar list is re-read only when authorized, while the item reload and
            // external refetch below run in either case.
            if (IsAuthorized)
            {
                Calendars.Refresh(GarvivikApplication.Current.Calendar.CalendarSetItems.CalendarSetId);
            }

            GarvivikApplication.Current.Calendar.CalendarSetItems.Reload();
            ExternalCalendarHelper.RefetchAllExternalItems<CalendarProviderCalendarItemProvider>();
        }

        /// <summary>
        /// Returns null when the repository finds no bundle for the id; the repository is disposed
        /// before returning.
        /// </summary>
        public ReadableCalendarProviderSchedule GetSchedule(CalendarProviderInstanceIdentifier id)
        {
            using (var repo = CreateRepository())
            {
                var bundle = repo.GetSchedule(id);
                if (bundle != null)
                {
                    return CalendarProviderBridge.CreateSchedule(bundle, repo);
                }
            }

            return null;
        }

        IReadOnlyList<IExternalSchedule> IExternalCalendarService.GetSchedulesByHistoryIdentifier(string historyIdentifier)
        {
            // The history identifier is split into account type, account name, calendar name and
            // event start, and the calendar is matched on all three names.
            var (accountType, accountName, calendarName, eventStart) = CalendarProviderBridge.Parse(historyIdentifier);
            var calendar = Calendars.GetCalendar(accountType, accountName, calendarName);
            if (calendar == null)
            {
                return Array.Empty<IExternalSchedule>();
            }

            using var repo = CreateRepository();
            // Only the first schedule starting at that time in the matched calendar is used, so
            // the result holds at most one item; each lookup failure yields an empty array.
            var bundle = repo.GetFirstScheduleByEventStart(eventStart, new[] { calendar.CalendarProviderId });
            if (bundle == null)
            {
                return Array.Empty<IExternalSchedule>();
            }

            var result = CalendarProviderBridge.CreateSchedule(bundle, repo);
            if (result == null)
            {
                return Array.Empty<IExternalSchedule>();
            }

            return new[] { result };
        }

        IExternalSchedule IExternalCalendarService.GetScheduleByIdentifier(ExternalItemKey key)
        {
            var id = CalendarProviderBridge.Parse(key);
            return GetSchedule(id);
        }

        public void Dispose()
        {
            // Unregisters the observer if one is registered.
            _calendarContentObserver?.UnRegister();
        }
    }
}
