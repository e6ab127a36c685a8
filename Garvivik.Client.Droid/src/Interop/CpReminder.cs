/*
 * Holds one row of the calendar provider's Reminders table in a ContentValues object. Each setter
 * writes to both the row and a separate change set. As a result, GetChangedValues returns only the
 * columns set since creation or the last ClearChangedValues. ApplyResult stores the id taken from
 * an insert's result URI. Method and Minutes return a fallback when their column is missing; when
 * the row throws ObjectDisposedException, they also log the error and send a problem report.
 */
using System;
using Android.Content;
using Android.Provider;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Interop
{
    /// <summary>
    /// テーブル Reminders の仕様と適合する型
    /// </summary>
    public class CpReminder : IMutableCalendarProviderEntity
    {
        public const string TableName = "Reminders";

        public static CalendarProviderUri ContentUri { get; } = new CalendarProviderUri(CalendarContract.Reminders.ContentUri);

        public static CalendarProviderUri ContentUriForReminder(CalendarProviderReminderIdentifier id)
            => ContentUri.AppendId(id.UnsafeGetValue());

        private readonly ContentValues _values;

        CalendarProviderUri IMutableCalendarProviderEntity.ContentUri => ContentUri;
        /// <summary>
        /// The row URI is built from the current _id, so it needs an id loaded from the provider or
        /// set by ApplyResult.
        /// </summary>
        CalendarProviderUri IMutableCalendarProviderEntity.ContentUriWithId => ContentUriForReminder(Id);

        /// <summary>
        /// Columns to request when querying reminders, matching the keys the properties read.
        /// </summary>
        public static readonly string[] Projection = {
            "_id",
            "event_id",
            "method",
            "minutes",
        };

        /// <summary>
        /// _id
        /// </summary>
        public CalendarProviderReminderIdentifier Id => new(_values.GetAsLong("_id"));

        /// <summary>
        /// event_id
        /// </summary>
        public CalendarProviderEventIdentifier EventId
        {
            get => new(_values.GetAsLong("event_id")); 
            set
            {
                _values.Put("event_id", value.UnsafeGetValue());
                _changes.Put("event_id", value.UnsafeGetValue()); 
            }
        }

        /// <summary>
        /// method
        /// </summary>
        public RemindersMethod Method
        {
            // A missing or unreadable method column yields 0, cast to RemindersMethod.
            get => (RemindersMethod)GetWithSuppressObjectDisposedException<int>("method", fallbackValue: 0);
            set
            {
                _values.Put("method", (int)value);
                _changes.Put("method", (int)value);
            }
        }

        /// <summary>
        /// minutes
        /// </summary>
        public int Minutes
        {
            // A missing or unreadable minutes column yields −1.
            get => GetWithSuppressObjectDisposedException<int>("minutes", fallbackValue: -1);
            set
            {
                _values.Put("minutes", value);
                _changes.Put("minutes", value);
            }
        }

        public CpReminder()
            : this(new ContentValues())
        {
        }

        /// <summary>
        /// 変更された値だけ保持する
        /// </summary>
        private ContentValues _changes = new();

        /// <summary>
        /// The change set starts empty even when values holds a full row loaded from the provider,
        /// so only later setter calls count as changes.
        /// </summary>
        public CpReminder(ContentValues values)
        {
            _values = values;
        }

        public void ApplyResult(Android.Net.Uri result)
        {
            // ContentUris.ParseId reads the id from the last path segment of the insert result;
            // the id goes only into the row, not the change set.
            _values.Put("_id", ContentUris.ParseId(result));
        }

        public ContentValues GetChangedValues()
        {
            return _changes;
        }

        public void ClearChangedValues()
        {
            // A new empty set replaces the old one, so a ContentValues returned earlier by
            // GetChangedValues keeps its contents.
            _changes = new ContentValues();
        }

        private T GetWithSuppressObjectDisposedException<T>(string key, T fallbackValue, Func<ContentValues, string, T> getter = null)
        {
            try
            {
                // A missing key returns the fallback without calling the getter.
                if (!_values.ContainsKey(key))
                    return fallbackValue;
                // Without a custom getter, ContentValuesHelper.Get<T> reads the value.
                return (getter ?? ((v, k) => ContentValuesHelper.Get<T>(v, k)))(_values, key);
            }
            catch (ObjectDisposedException exception)
            {
                // Only ObjectDisposedException is handled here; other exceptions reach the caller.
                Logger.Error(exception, $"{key} の取得に失敗しました。");

                bool? containsKey = null;
                // Each diagnostic read has its own try, so a second failure leaves containsKey
                // null or the id text empty instead of stopping the report.
                try { containsKey = _values.ContainsKey(key); }
                catch (Exception) { }

                string FormatLong(Func<string> internalGetter)
                {
                    try
                    {
                        return internalGetter();
                    }
                    catch (Exception)
                    {
                        return "";
                    }
                }

                var id = FormatLong(() => _values.GetAsLong("_id").ToString());
                var eventId = FormatLong(() => _values.GetAsLong("event_id").ToString());
                var text = $"{nameof(CpReminder)} に対して {key} の取得に失敗しました。ContainsKey: {containsKey}, ID: {id}, EventId: {eventId}";
                text = Logger.StringifyException(text, exception);

                ProblemReport.Send(ProblemReportCategory.AndroidExternalCalendar, text);

                return fallbackValue;
            }
        }
    }
}
