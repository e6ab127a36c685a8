/*
 * Wraps one Instances row, a single occurrence of an event, and exposes its id, its event's id and
 * its begin and end times; it has no setters and no change tracking. The URI helpers append begin
 * and end as Unix milliseconds, and the search form also appends the search text. Begin and End
 * read through GetWithSuppressObjectDisposedException, which falls back to the current clock time
 * for an absent column and reports a disposed row instead of throwing. Id and EventId read the row
 * directly.
 */
using System;
using Android.Content;
using Android.Net;
using Android.Provider;
using Garvivik.Client.Diagnostics;
using Garvivik.Shared;
using Uri = Android.Net.Uri;

namespace Garvivik.Client.Droid.Interop {
    /// <summary>
    /// インスタンスの情報を扱うクラス
    /// </summary>
    /// <remarks>
    /// AndroidのCalendarProviderのInterop。
    ///
    /// CalendarProviderのインスタンスのデータについては以下を参照してください。
    /// https://developer.android.com/guide/topics/providers/calendar-provider
    /// </remarks>
    public class CpInstance
    {
        /// <summary>
        /// CalendarContract.InstancesColumns.ContentUriのラッパー
        /// </summary>
        public static CalendarProviderUri ContentUri { get; } = new CalendarProviderUri(CalendarContract.Instances.ContentUri);

        /// <summary>
        /// Begin is appended before end, so the hour after the epoch gives segments 0 and 3600000.
        /// </summary>
        public static CalendarProviderUri ContentUriForTerm(System.DateTimeOffset begin, System.DateTimeOffset end) => ContentUri.AppendId(begin.ToUnixTimeMilliseconds()).AppendId(end.ToUnixTimeMilliseconds());

        public static CalendarProviderUri ContentUriForSearch(System.DateTimeOffset begin, System.DateTimeOffset end, string searchString) => new CalendarProviderUri(CalendarContract.Instances.ContentSearchUri).AppendId(begin.ToUnixTimeMilliseconds()).AppendId(end.ToUnixTimeMilliseconds()).AppendPath(searchString);

        public const string TableName = "Instances";

        /// <summary>
        /// インスタンスに対して要求する列名
        /// </summary>
        public static readonly string[] Projection = {
            "_id",
            "event_id",
            "begin",
            "end",
            "ownerAccount",
        };

        /// <summary>
        /// IContentValuesの委譲先
        /// </summary>
        private readonly ContentValues _values;

        public CpInstance(ContentValues values)
        {
            _values = values;
        }

        /// <summary>
        /// Read straight from the row, without the key check and disposal guard that Begin and End
        /// use.
        /// </summary>
        public CalendarProviderInstanceIdentifier Id => new CalendarProviderInstanceIdentifier(_values.GetAsLong("_id"));

        public CalendarProviderEventIdentifier EventId => new CalendarProviderEventIdentifier(_values.GetAsLong("event_id"));

        /// <summary>
        /// インスタンスの開始時刻
        /// </summary>
        public DateTimeOffset Begin =>
            DateTimeOffset.FromUnixTimeMilliseconds(
                GetWithSuppressObjectDisposedException("begin", GarvivikApplication.Current.Clock.Now().DateTimeOffset.ToUnixTimeMilliseconds()));

        /// <summary>
        /// インスタンスの終了時刻
        /// </summary>
        public DateTimeOffset End =>
            DateTimeOffset.FromUnixTimeMilliseconds(
                GetWithSuppressObjectDisposedException("end", GarvivikApplication.Current.Clock.Now().DateTimeOffset.ToUnixTimeMilliseconds()));

        /// <summary>
        /// Bypasses the key check and disposal handling, so an absent key or a disposed row behaves
        /// however ContentValuesHelper does.
        /// </summary>
        internal T UnsafeGetRawValue<T>(string key) => ContentValuesHelper.Get<T>(_values, key);

        /// <summary>
        /// Catches every exception type, unlike the event and calendar wrappers, so any failure
        /// while reading context gives an empty string.
        /// </summary>
        private static string UnwrapGetException<T>(Func<string> internalGetter)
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

        /// <summary>
        /// 値の取得に失敗した旨をLoggerに出力して、fallbackValueを返します。
        /// </summary>
        private T GetWithSuppressObjectDisposedException<T>(string key,
                                                            T fallbackValue,
                                                            Func<ContentValues, string, T> getter = null)
        {
            try
            {
                // An absent key returns the caller's fallback, which is the current clock time for
                // Begin and End; only ObjectDisposedException is handled below.
                return _values.ContainsKey(key) ? (getter ?? ContentValuesHelper.Get<T>)(_values, key) : fallbackValue;
            }
            catch (ObjectDisposedException e)
            {
                Logger.Error(e, $"{key} の取得に失敗しました。");

                // Asked again only for the report; it stays null, shown as an empty value, if that
                // read fails.
                bool? containsKey = null;
                try {
                    containsKey = _values.ContainsKey(key);
                } catch (Exception) {}

                // The instance's own ids and owner are gathered as context; any exception while
                // reading one leaves that field empty.
                var id = UnwrapGetException<T>(() => _values.GetAsLong("_id").ToString());
                var eventId = UnwrapGetException<T>(() => _values.GetAsLong("event_id").ToString());
                var ownerAccount = UnwrapGetException<T>(() => _values.GetAsString("ownerAccount") ?? "");

                var message = $"{nameof(CpInstance)} に対して {key} の取得に失敗しました。ContainsKey: {containsKey}, ID: {id}, EventId: {eventId}, OwnerAccount: {ownerAccount}";
                message = Logger.StringifyException(message, e);

                // The report is sent and the fallback returned, so a disposed row reads as if
                // begin or end were absent.
                ProblemReport.Send(ProblemReportCategory.AndroidExternalCalendar, message);
                return fallbackValue;
            }
        }
    }
}
