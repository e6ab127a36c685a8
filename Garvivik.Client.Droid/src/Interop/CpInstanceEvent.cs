/*
 * Represents one event row of the Android calendar provider, keeping its column values in a
 * ContentValues and a separate set of pending changes. After an insert, ApplyResult copies the
 * provider's new row id into both the stored values and Id, and callers take and reset the pending
 * changes with GetChangedValues and ClearChangedValues. Reads go through a guard that returns a
 * fallback when a key is missing or the underlying object has been disposed; the disposed case is
 * logged and reported along with account details.
 */
using Android.Database;
using Android.Content;
using System;
using System.Linq.Expressions;
using Android.Content.PM;
using System.Reactive.Linq;
using Android.Provider;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;
using Android.Graphics;
using EventsStatus = Android.Provider.EventsStatus;

#nullable enable
namespace Garvivik.Client.Droid.Interop
{
    public class CpInstanceEvent : IMutableCalendarProviderEntity
    {
        /// <summary>
        /// Name of the calendar provider table that this entity maps to.
        /// </summary>
        public const string TableName = "Events";

        static readonly CalendarProviderUri _contentExceptionUri;

        static readonly CalendarProviderUri _baseContentUri;

        public static readonly string[] Projection;

        public static CalendarProviderUri ContentUri { get; }

        CalendarProviderUri IMutableCalendarProviderEntity.ContentUri => ContentUri;

        CalendarProviderUri IMutableCalendarProviderEntity.ContentUriWithId { get; }

        public bool IsException { get; }

        public CalendarProviderEventIdentifier Id { get; private set; }

        public CalendarProviderCalendarIdentifier? CalendarId { get; set; }

        public string? Title { get; set; }

        public string? Description { get; set; }

        public string? EventLocation { get; set; }

        public int? EventColor { get; }

        public EventsStatus Status { get; set; }

        public TimeSpan? Duration { get; set; }

        public bool AllDay { get; set; }

        public CalendarProviderEventIdentifier? OriginalId { get; set; }

        public bool? OriginalAllDay { get; set; }

        public CalendarProviderRecurrenceRule? RecurrenceRule { get; set; }

        public string? EventTimezone { get; set; }

        public string? AccountType { get; }
        public string? AccountName { get; }

        public string CalendarDisplayName { get; }

        public string SyncId { get; }

        /// <summary>
        /// Column values of the row; ApplyResult writes the new _id here, and the guarded getter
        /// reads from here.
        /// </summary>
        private readonly ContentValues _values;

        /// <summary>
        /// GetChangedValues returns this as it is, under the null-forgiving operator.
        /// ClearChangedValues swaps in a new empty set instead of clearing the old one, so a set
        /// already handed out keeps its contents.
        /// </summary>
        ContentValues? _changes;

        CalendarProviderEventIdentifier _eventId;

        /// <summary>
        /// Takes the new row's _id from the URI the provider returned, in the stored column and in
        /// Id alike.
        /// </summary>
        public void ApplyResult(Android.Net.Uri result)
        {
            // ParseId reads the trailing numeric path segment, so a URI ending in /events/42 gives
            // 42.
            var id = ContentUris.ParseId(result);
            // The id is also stored as the _id column, so reads of that column agree with Id.
            _values.Put(CalendarContract.Events.InterfaceConsts.Id, id);
            Id = new CalendarProviderEventIdentifier(id);
        }

        public ContentValues GetChangedValues() => _changes!;

        public void ClearChangedValues() => _changes = new ContentValues();

        /// <summary>
        /// Android データベースのフィールドの生データを取得する。
        /// </summary>
        internal T? UnsafeGetRawValue<T>(string key)
            => _values.Get<T>(key);

        /// <summary>
        /// Returns the value under key. It returns fallbackValue when the key is absent or the
        /// ContentValues wrapper has been disposed. A custom getter can replace the default typed
        /// Get.
        /// </summary>
        protected T GetWithSuppressObjectDisposedException<T>(string key, T fallbackValue, Func<ContentValues, string, T>? getter = null)
        {
            try
            {
                // A missing column is not treated as an error; the fallback comes back without the
                // getter being called.
                if (!_values.ContainsKey(key))
                {
                    return fallbackValue;
                }

                getter = getter ?? (static (v, k) => v.Get<T>(k));

                return getter(_values, key);
            }
            catch (ObjectDisposedException objectDisposedException)
            {
                // Only ObjectDisposedException is caught here; any other exception from the getter
                // reaches the caller.
                Logger.Error(objectDisposedException, $"{key} の取得に失敗しました。");
                LogContentInformation(objectDisposedException);

                return fallbackValue;
            }

            void LogContentInformation(Exception? exception)
            {
                // Stays null if ContainsKey itself throws, so the report still gets built.
                bool? containsKey = default;

                try
                {
                    containsKey = _values.ContainsKey(key);
                }
                catch (Java.Lang.Exception) { }
                catch (ObjectDisposedException) { }

                string getAccountName()
                    => _values.GetAsString("account_name") ?? "";

                string getAccountType()
                    => _values.GetAsString("account_type") ?? "";

                string getOwnerAccount()
                    => _values.GetAsString("ownerAccount") ?? "";

                // Wraps each account lookup so that a second failure while building the message
                // gives an empty string instead of an exception.
                static string getOrEmpty(Func<string> internalGetter)
                {
                    try
                    {
                        return internalGetter();
                    }
                    catch (Java.Lang.Exception)
                    {
                        return "";
                    }
                    catch (ObjectDisposedException)
                    {
                        return "";
                    }
                }

                var message = $"{GetType().Name} に対して {key} の取得に失敗しました。ContainsKey: {containsKey}, AccountName: {getOrEmpty(getAccountName)}, AccountType: {getOrEmpty(getAccountType)}, OwnerAccount: {getOrEmpty(getOwnerAccount)}";

                if (exception is not null)
                {
                    message = Logger.StringifyException(message, exception);
                }

                Garvivik.Client.Diagnostics.ProblemReport.Send(ProblemReportCategory.AndroidExternalCalendar, message, null, null, null);
            }
        }
    }
}
