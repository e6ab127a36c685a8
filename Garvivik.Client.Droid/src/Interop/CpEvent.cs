/*
 * Wraps one CalendarProvider event row held in a ContentValues and maps its columns to typed
 * properties: times from Unix milliseconds, flags from 0 or 1, and durations from RFC 2445 text.
 * Each setter writes the row and a parallel change set, and nullable setters store explicit nulls
 * so the change set can clear a column; GetChangedValues returns that set and ClearChangedValues
 * resets it. The event id lives in its own property, taken from the row or the caller and replaced
 * by ApplyResult after an insert. Most getters read through
 * GetWithSuppressObjectDisposedException, which gives a fallback for an absent column and reports
 * a disposed row instead of throwing.
 */
using System;
using System.Text;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Java.Lang;
using Java.Util;
using Garvivik.Client.Diagnostics;
using Garvivik.Shared;
using Exception = System.Exception;
using Math = System.Math;
using Uri = Android.Net.Uri;

namespace Garvivik.Client.Droid.Interop {
    /// <summary>
    /// イベントの情報を取り扱うクラス。
    /// </summary>
    /// <remarks>
    /// AndroidのCalendarProviderのInterop。
    ///
    /// CalendarProviderのイベントのデータについては以下を参照してください。
    /// https://developer.android.com/guide/topics/providers/calendar-provider
    /// </remarks>
    public class CpEvent : IMutableCalendarProviderEntity {
        /// <summary>
        /// Base URI for exceptions to recurring events, meaning single occurrences that were
        /// changed or cancelled; ContentExceptionUri appends the recurring event's id to it.
        /// </summary>
        private static readonly CalendarProviderUri _contentExceptionUri =
            new CalendarProviderUri (CalendarContract.Events.ContentExceptionUri);

        /// <summary>
        /// CalendarContract.EventsColumns.ContentUriのラッパー
        /// </summary>
        public static CalendarProviderUri ContentUri { get; } =
            new CalendarProviderUri (CalendarContract.Events.ContentUri);

        /// <summary>
        /// ContentUriに指定のIDを追加して返却しています
        /// </summary>
        public static CalendarProviderUri ContentUriForEvent(CalendarProviderEventIdentifier id) =>
            ContentUri.AppendId(id.UnsafeGetValue());

        /// <summary>
        /// ContentExceptionUriに指定のIDを追加して返却しています
        /// </summary>
        public static CalendarProviderUri ContentExceptionUri(CalendarProviderEventIdentifier id) =>
            _contentExceptionUri.AppendId(id.UnsafeGetValue());

        public const string TableName = "Events";

        /// <summary>
        /// イベントに対して要求する列名
        /// </summary>
        public static readonly string[] Projection = {
            CalendarContract.Events.InterfaceConsts.Id,
            CalendarContract.Events.InterfaceConsts.CalendarId,
            CalendarContract.Events.InterfaceConsts.Title,
            CalendarContract.Events.InterfaceConsts.Description,
            CalendarContract.Events.InterfaceConsts.EventLocation,
            CalendarContract.Events.InterfaceConsts.EventColor,
            CalendarContract.Events.InterfaceConsts.DisplayColor,
            CalendarContract.Events.InterfaceConsts.EventStatus,
            CalendarContract.Events.InterfaceConsts.Dtstart,
            CalendarContract.Events.InterfaceConsts.Dtend,
            CalendarContract.Events.InterfaceConsts.Duration,
            CalendarContract.Events.InterfaceConsts.EventTimezone,
            CalendarContract.Events.InterfaceConsts.EventEndTimezone,
            CalendarContract.Events.InterfaceConsts.AllDay,
            CalendarContract.Events.InterfaceConsts.Rrule,
            CalendarContract.Events.InterfaceConsts.Rdate,
            CalendarContract.Events.InterfaceConsts.OriginalId,
            CalendarContract.Events.InterfaceConsts.OriginalAllDay,
            CalendarContract.Events.InterfaceConsts.OriginalInstanceTime,
            CalendarContract.Events.InterfaceConsts.AccountType,
            CalendarContract.Events.InterfaceConsts.AccountName,
            CalendarContract.Events.InterfaceConsts.OwnerAccount,
            CalendarContract.Events.InterfaceConsts.CalendarDisplayName,
            "_sync_id",
        };

        /// <summary>
        /// IContentValuesの委譲先
        /// </summary>
        private readonly ContentValues _values;

        /// <summary>
        /// 変更状態
        /// </summary>
        private ContentValues? _changes = new ContentValues();

        /// <summary>_idがnullだった時を回避したコンストラクタ</summary>
        public CpEvent() {
            // No _id is read, so Id keeps its default value until ApplyResult sets it after an
            // insert; every column starts absent and the getters return their fallbacks.
            _values = new ContentValues();
        }

        public CpEvent(ContentValues values, CalendarProviderEventIdentifier? id = null) {
            _values = values;
            // A passed id wins over the row's _id column. CpEventInstanceBundle uses this because
            // in an Instances row _id belongs to the instance, not the event.
            Id = id ?? new CalendarProviderEventIdentifier(_values.GetAsLong(CalendarContract.Events.InterfaceConsts.Id));
        }

        /// <summary>
        /// True only when original_id holds a Java Long; an absent column, a stored null or another
        /// type gives false.
        /// </summary>
        public bool IsException => OriginalId.HasValue;

        CalendarProviderUri IMutableCalendarProviderEntity.ContentUri => ContentUri;

        CalendarProviderUri IMutableCalendarProviderEntity.ContentUriWithId =>
            ContentUriForEvent(this.Id);

        /// <summary>
        /// Returns the getter's text, or an empty string when the getter throws a Java-side or
        /// disposal exception, so reading report context can't abort the report; other exceptions
        /// still propagate.
        /// </summary>
        private static string UnwrapGetException<T>(Func<string> internalGetter) {
            try {
                return internalGetter();
            }
            catch (Java.Lang.Exception) {
                return "";
            }
            catch (ObjectDisposedException) {
                return "";
            }
        }

        /// <summary>
        /// ApplyResultで得られたUriから_idを使って自分のメタデータを更新します。
        /// </summary>
        public void ApplyResult (Uri result) {
            // The new id goes into both the row and the separate Id property, because Id is not
            // re-read from the row; the change set is left alone.
            var id = ContentUris.ParseId (result);
            _values.Put (CalendarContract.Events.InterfaceConsts.Id, id);
            this.Id = new CalendarProviderEventIdentifier(id);
        }

        /// <summary>
        /// Idは、Android側のIdを示します。ApplyResultで保存後のIdに更新されます。
        /// </summary>
        public CalendarProviderEventIdentifier Id { get; private set; }

        /// <summary>
        /// Eventが属するCalendarのIdを示します。
        /// </summary>
        public CalendarProviderCalendarIdentifier CalendarId {
            // Read straight from the row, without the key check and disposal guard that most other
            // getters use.
            get => new CalendarProviderCalendarIdentifier(_values.GetAsLong(CalendarContract.Events.InterfaceConsts.CalendarId));
            set {
                _values.Put(CalendarContract.Events.InterfaceConsts.CalendarId, value.UnsafeGetValue());
                _changes?.Put(CalendarContract.Events.InterfaceConsts.CalendarId, value.UnsafeGetValue());
            }
        }

        /// <summary>
        /// 変更したContentValuesに相当する情報を返却します
        /// </summary>
        public ContentValues GetChangedValues() => _changes!;

        /// <summary>
        /// 変更内容を初期化します
        /// </summary>
        public void ClearChangedValues() => _changes = new ContentValues();

        /// <summary>
        /// イベントのタイトルを示します。
        /// </summary>
        public string Title {
            // An absent title reads as an empty string, so callers can't tell an absent column
            // from an empty title; the other string properties follow the same rule.
            get => GetWithSuppressObjectDisposedException<string>(CalendarContract.Events.InterfaceConsts.Title, "");
            set {
                _values.Put(CalendarContract.Events.InterfaceConsts.Title, value);
                _changes?.Put(CalendarContract.Events.InterfaceConsts.Title, value);
            }
        }

        /// <summary>
        /// イベントの説明を示します。
        /// </summary>
        public string Description {
            get => GetWithSuppressObjectDisposedException<string>(CalendarContract.Events.InterfaceConsts.Description, "");
            set {
                _values.Put(CalendarContract.Events.InterfaceConsts.Description, value);
                _changes?.Put(CalendarContract.Events.InterfaceConsts.Description, value);
            }
        }

        /// <summary>
        /// イベント場所を示します。
        /// </summary>
        public string EventLocation {
            get =>
                GetWithSuppressObjectDisposedException<string>(CalendarContract.Events.InterfaceConsts.EventLocation, "");
            set {
                _values.Put(CalendarContract.Events.InterfaceConsts.EventLocation, value);
                _changes?.Put(CalendarContract.Events.InterfaceConsts.EventLocation, value);
            }
        }

        /// <summary>
        /// No setter exists, so the event colour never enters the change set.
        /// </summary>
        public int? EventColor {
            get =>
                GetWithSuppressObjectDisposedException(CalendarContract.Events.InterfaceConsts.EventColor,
                                                       (int?) null,
                                                       (values, key) =>
                                                       {
                                                           // Only a decimal Java string or a Java Long is
                                                           // accepted; any other stored type, including a Java
                                                           // Integer, and an absent column read as null. A long
                                                           // is narrowed to 32 bits, so 4279312947 becomes
                                                           // -15654349 with the same ARGB bits. A non-numeric
                                                           // string makes int.Parse throw through to the
                                                           // caller.
                                                           var raw = values.Get(key);
                                                           switch (raw) {
                                                               case Java.Lang.String javaString:
                                                                   return int.Parse(javaString.ToString());
                                                               case Java.Lang.Long javaLong:
                                                                   return javaLong.IntValue();
                                                               default:
                                                                   return null;
                                                           }
                                                       });
        }

        /// <summary>
        /// イベント状態を示します。
        /// 値が無い場合はTentativeとなります。
        /// </summary>
        public EventsStatus Status {
            // The stored integer is cast straight to EventsStatus, so a number outside the enum
            // gives an undefined value rather than an error.
            get =>
                (EventsStatus) GetWithSuppressObjectDisposedException(CalendarContract.Events.InterfaceConsts.EventStatus, (int) EventsStatus.Tentative);
            set {
                _values.Put(CalendarContract.Events.InterfaceConsts.EventStatus, (int) value);
                _changes?.Put(CalendarContract.Events.InterfaceConsts.EventStatus, (int) value);
            }
        }

        /// <summary>
        /// イベントの開始時刻(ミリ秒)を示します。
        /// </summary>
        public DateTimeOffset Start {
            // A row without dtstart reads as the current time from the application clock, so
            // repeated reads of such a row can differ.
            get =>
                DateTimeOffset.FromUnixTimeMilliseconds (
                    GetWithSuppressObjectDisposedException(CalendarContract.Events.InterfaceConsts.Dtstart, GarvivikApplication.Current.Clock.Now().DateTimeOffset.ToUnixTimeMilliseconds()));
            set {
                // Stored as Unix milliseconds; for example, one day after the epoch is written as
                // 86400000.
                var raw = value.ToUnixTimeMilliseconds ();
                _values.Put (CalendarContract.Events.InterfaceConsts.Dtstart, raw);
                _changes?.Put (CalendarContract.Events.InterfaceConsts.Dtstart, raw);
            }
        }

        /// <summary>
        /// イベントの終了時刻(ミリ秒)を示します。
        /// </summary>
        public DateTimeOffset? End {
            get {
                // Only a Java Long counts; an absent column, a stored null and any other type,
                // such as a Java Integer, all read as null.
                var end = GetWithSuppressObjectDisposedException<Java.Lang.Object>(CalendarContract.Events.InterfaceConsts.Dtend, null, (values, key) => values.Get(key)) as Java.Lang.Long;
                return end != null ? DateTimeOffset.FromUnixTimeMilliseconds (end.LongValue ()) : (DateTimeOffset?) null;
            }
            set {
                if (value.HasValue) {
                    var unixTimeMilliseconds = value.Value.ToUnixTimeMilliseconds ();
                    _values.Put (CalendarContract.Events.InterfaceConsts.Dtend, unixTimeMilliseconds);
                    _changes?.Put (CalendarContract.Events.InterfaceConsts.Dtend, unixTimeMilliseconds);
                } else {
                    // PutNull keeps the key with a null value, so the change set asks the provider
                    // to clear dtend instead of leaving the column out; the other nullable setters
                    // do the same.
                    _values.PutNull (CalendarContract.Events.InterfaceConsts.Dtend);
                    _changes?.PutNull (CalendarContract.Events.InterfaceConsts.Dtend);
                }
            }
        }

        /// <summary>
        /// イベントの長さを示します。
        /// Googleカレンダーにて作成されたイベントはdurationも返却されます。
        /// Androidでは作成した状況の場合、endが返却されます。
        /// </summary>
        public TimeSpan? Duration {
            get {
                // An absent or empty duration reads as null; any other text goes to ParseDuration,
                // which throws FormatException on text it can't read.
                var raw = GetWithSuppressObjectDisposedException<string>(CalendarContract.Events.InterfaceConsts.Duration, "");
                return string.IsNullOrEmpty(raw) ? (TimeSpan?) null : ParseDuration(raw);
            }
            set {
                if (value.HasValue) {
                    // For example, 90 minutes is written as PT1H30M and a negative hour as -PT1H.
                    var raw = ToDurationString(value.Value);
                    _values.Put(CalendarContract.Events.InterfaceConsts.Duration, raw);
                    _changes?.Put(CalendarContract.Events.InterfaceConsts.Duration, raw);
                } else {
                    _values.PutNull(CalendarContract.Events.InterfaceConsts.Duration);
                    _changes?.PutNull(CalendarContract.Events.InterfaceConsts.Duration);
                }
            }
        }

        /// <summary>
        /// 終日フラグを示します。
        /// </summary>
        public bool AllDay {
            get => GetWithSuppressObjectDisposedException<int>(CalendarContract.Events.InterfaceConsts.AllDay, 0) != 0;
            set {
                // Stored as 1 or 0; on read, any nonzero value is true and an absent column is
                // false.
                _values.Put(CalendarContract.Events.InterfaceConsts.AllDay, value ? 1 : 0);
                _changes?.Put(CalendarContract.Events.InterfaceConsts.AllDay, value ? 1 : 0);
            }
        }

        /// <summary>
        /// このイベントが繰り返しイベントの例外だった場合、その繰り返しイベントのIdを返却。それ以外はnull。
        /// </summary>
        public CalendarProviderEventIdentifier? OriginalId {
            get {
                // Follows the same rule as End: only a Java Long becomes an id, and everything
                // else reads as null, which also makes IsException false.
                var raw = GetWithSuppressObjectDisposedException<Java.Lang.Object>(CalendarContract.Events.InterfaceConsts.OriginalId, null, (values, key) => values.Get(key)) as Java.Lang.Long;
                return raw != null ? new CalendarProviderEventIdentifier(raw.LongValue()) : (CalendarProviderEventIdentifier?)null;
            }
            set {
                if (value.HasValue) {
                    _values.Put (CalendarContract.Events.InterfaceConsts.OriginalId, value.Value.UnsafeGetValue ());
                    _changes?.Put(CalendarContract.Events.InterfaceConsts.OriginalId, value.Value.UnsafeGetValue());
                }
                else {
                    _values.PutNull (CalendarContract.Events.InterfaceConsts.OriginalId);
                    _changes?.PutNull(CalendarContract.Events.InterfaceConsts.OriginalId);
                }
            }
        }

        /// <summary>
        /// OriginalIdの情報が入っていたらAllDayの値
        /// </summary>
        public bool? OriginalAllDay {
            get {
                var raw = GetWithSuppressObjectDisposedException<Java.Lang.Object>(CalendarContract.Events.InterfaceConsts.OriginalAllDay, null, (values, key) => values.Get(key)) as Java.Lang.Long;
                // Any nonzero long means all-day; null means the column was absent, null or not a
                // Long.
                return raw != null ? raw.LongValue() != 0 : (bool?) null;
            }
            set {
                if (value.HasValue) {
                    _values.Put (CalendarContract.Events.InterfaceConsts.OriginalAllDay, value.Value ? 1 : 0);
                    _changes?.Put (CalendarContract.Events.InterfaceConsts.OriginalAllDay, value.Value ? 1 : 0);
                }
                else {
                    _values.PutNull (CalendarContract.Events.InterfaceConsts.OriginalAllDay);
                    _changes?.PutNull (CalendarContract.Events.InterfaceConsts.OriginalAllDay);
                }
            }
        }

        /// <summary>
        /// OriginalIdの情報が入っていたら元の開始日時
        /// </summary>
        public DateTimeOffset? OriginalInstanceTime {
            get {
                var raw = GetWithSuppressObjectDisposedException<Java.Lang.Object>(CalendarContract.Events.InterfaceConsts.OriginalInstanceTime, null, (values, key) => values.Get(key)) as Java.Lang.Long;
                // The original start is read from Unix milliseconds under the same Java Long rule.
                return raw != null ? DateTimeOffset.FromUnixTimeMilliseconds(raw.LongValue()) : (DateTimeOffset?) null;
            }
            set {
                if (value.HasValue) {
                    _values.Put (CalendarContract.Events.InterfaceConsts.OriginalInstanceTime, value.Value.ToUnixTimeMilliseconds ());
                    _changes?.Put(CalendarContract.Events.InterfaceConsts.OriginalInstanceTime, value.Value.ToUnixTimeMilliseconds());
                }
                else {
                    _values.PutNull (CalendarContract.Events.InterfaceConsts.OriginalInstanceTime);
                    _changes?.PutNull(CalendarContract.Events.InterfaceConsts.OriginalInstanceTime);
                }
            }
        }

        /// <summary>
        /// 繰返し規則。RFC2445 4.3.10に準拠しています。
        ///
        /// AndroidのRRuleについては以下を参照してください。
        /// https://android.googlesource.com/platform/frameworks/opt/calendar/+/refs/heads/main/src/com/android/calendarcommon2/EventRecurrence.java
        /// https://developer.android.com/reference/android/provider/CalendarContract.Instances#columns
        /// </summary>
        public CalendarProviderRecurrenceRule? RecurrenceRule {
            get {
                var raw = GetWithSuppressObjectDisposedException<string>(CalendarContract.Events.InterfaceConsts.Rrule, "");
                // An absent or empty rule reads as null without calling TryCreate; otherwise
                // TryCreate's result is returned unchanged.
                return string.IsNullOrEmpty(raw) ? null : CalendarProviderRecurrenceRule.TryCreate(raw);
            }
            set {
                if (value != null) {
                    // The rule is stored in its ToString form, which is the text the getter later
                    // hands back to TryCreate.
                    var raw = value.ToString();
                    _values.Put (CalendarContract.Events.InterfaceConsts.Rrule, raw);
                    _changes?.Put(CalendarContract.Events.InterfaceConsts.Rrule, raw);
                }
                else {
                    _values.PutNull (CalendarContract.Events.InterfaceConsts.Rrule);
                    _changes?.PutNull(CalendarContract.Events.InterfaceConsts.Rrule);
                }
            }
        }

        /// <summary>
        /// タイムゾーン
        /// </summary>
        public string EventTimezone {
            get => GetWithSuppressObjectDisposedException<string>(CalendarContract.Events.InterfaceConsts.EventTimezone, "");
            set {
                _values.Put (CalendarContract.Events.InterfaceConsts.EventTimezone, value);
                _changes?.Put (CalendarContract.Events.InterfaceConsts.EventTimezone, value);
            }
        }

        /// <summary>
        /// カレンダー種別
        /// </summary>
        public string AccountType =>
            GetWithSuppressObjectDisposedException<string>(CalendarContract.Events.InterfaceConsts.AccountType, "");

        /// <summary>
        /// 配置カレンダー表示名及び区別名
        /// </summary>
        public string AccountName =>
            GetWithSuppressObjectDisposedException<string>(CalendarContract.Events.InterfaceConsts.AccountName, "");

        public string CalendarDisplayName =>
            GetWithSuppressObjectDisposedException<string>(CalendarContract.Events.InterfaceConsts.CalendarDisplayName, "");

        /// <summary>
        /// 外部IDです
        /// カレンダーを別の物に統合すると、
        /// 結果的に複数ソースから重複したイベントが発生するので、これによって重複を削除できます。
        ///
        /// 詳しくは以下を参照してください
        /// https://stackoverflow.com/a/63783555
        /// https://stackoverflow.com/a/18879152
        /// </summary>
        public string SyncId {
            // Uses the literal sync-id column name, which Projection also requests, so rows read
            // without it give an empty string.
            get => GetWithSuppressObjectDisposedException<string>("_sync_id", "");
        }

        /// <summary>
        /// Reads through ContentValuesHelper directly, with no key check and no disposal handling,
        /// so an absent key or a disposed row behaves however that helper does.
        /// </summary>
        internal T UnsafeGetRawValue<T>(string key) => ContentValuesHelper.Get<T>(_values, key);

        /// <summary>
        /// RFC2445形式のdurationをTimeSpanに変換します。
        /// </summary>
        private static TimeSpan ParseDuration(string durationString) {
            var result = TimeSpan.Zero;
            // Only a leading minus negates the result, so -PT15M gives minus 15 minutes; anything
            // before P, such as a plus sign, is skipped because parsing starts after P.
            var isNegative = durationString.StartsWith('-');
            var position = durationString.IndexOf('P');
            if (position == -1) {
                throw new FormatException("P not found in duration");
            }
            position++;
            // Trace of P1DT2H30M: the loop reads 1 before D as one day, skips the empty amount
            // before T, and reads 2 before H and 30 before M. It then stops at the end, giving 1
            // day 2 hours 30 minutes.
            do {
                // M always means minutes, whether it comes before or after T, and W adds 7 days
                // per unit.
                var designatorIndex = durationString.IndexOfAny(new[] { 'T', 'D', 'W', 'H', 'M', 'S' }, position);
                if (designatorIndex == -1) {
                    // Digits with no designator after them count as days, so P2 gives 2 days; a
                    // bare P leaves an empty string here and int.Parse throws.
                    result = result.Add(TimeSpan.FromDays(int.Parse(durationString.Substring(position))));
                    break;
                }
                // A designator with no digits before it, such as T, adds nothing and only moves
                // the position past it.
                if (designatorIndex - position > 0) {
                    var amount = int.Parse(durationString.Substring(position, designatorIndex - position));
                    switch (durationString[designatorIndex]) {
                        case 'D':
                            result = result.Add(TimeSpan.FromDays(amount));
                            break;
                        case 'W':
                            result = result.Add(TimeSpan.FromDays(amount * 7));
                            break;
                        case 'H':
                            result = result.Add(TimeSpan.FromHours(amount));
                            break;
                        case 'M':
                            result = result.Add(TimeSpan.FromMinutes(amount));
                            break;
                        case 'S':
                            result = result.Add(TimeSpan.FromSeconds(amount));
                            break;
                    }
                }
                position = designatorIndex + 1;
            } while (position < durationString.Length);
            return isNegative ? -result : result;
        }

        /// <summary>
        /// TimeSpanをRFC2445形式のdurationに変換します。
        /// </summary>
        private static string ToDurationString(TimeSpan duration) {
            // A negative span is written as its magnitude with a leading minus, and a zero span
            // yields "PT0S".
            var isNegative = duration < TimeSpan.Zero;
            if (isNegative) {
                duration = duration.Negate();
            }
            var builder = new System.Text.StringBuilder(isNegative ? "-P" : "P");
            // Whole days go before T and weeks are never written, so 14 days becomes P14D.
            if (duration.Days > 0) {
                builder.Append(duration.Days).Append("D");
            }
            // T is added only when time remains beyond whole days, so exactly 2 days gives P2D
            // while 90 minutes gives PT1H30M.
            if (duration.TotalDays > duration.Days) {
                builder.Append("T");
            }
            if (duration.Hours > 0) {
                builder.Append(duration.Hours).Append("H");
            }
            if (duration.Minutes > 0) {
                builder.Append(duration.Minutes).Append("M");
            }
            if (duration.Seconds > 0) {
                builder.Append(duration.Seconds).Append("S");
            }
            // This check only fires when the builder still ends in P. Parts below one second are
            // dropped, so 500 ms gives PT, which ParseDuration reads back as zero.
            if (builder[builder.Length - 1] == 'P') {
                builder.Append("T0S");
            }
            return builder.ToString();
        }

        /// <summary>
        /// 値の取得に失敗した旨をLoggerに出力して、fallbackValueを返します。
        /// </summary>
        private T GetWithSuppressObjectDisposedException<T>(string key,
                                                            T fallbackValue,
                                                            Func<ContentValues, string, T> getter = null) {
            try {
                // An absent key returns fallbackValue without calling a getter. Only
                // ObjectDisposedException is handled below, so other exceptions from a getter,
                // such as a failed int.Parse, reach the caller.
                return _values.ContainsKey(key) ? (getter ?? ContentValuesHelper.Get<T>)(_values, key) : fallbackValue;
            }
            catch (ObjectDisposedException e) {
                Logger.Error(e, $"{key} の取得に失敗しました。");

                // ContainsKey is asked again only for the report, and stays null, shown as an
                // empty value, if that also throws.
                bool? containsKey = null;
                try {
                    containsKey = _values.ContainsKey(key);
                } catch (Java.Lang.Exception) {
                } catch (ObjectDisposedException) {}

                // Account columns are read as context through UnwrapGetException, so one failed
                // read leaves its field empty instead of stopping the report.
                var accountName = UnwrapGetException<T>(() => _values.GetAsString(CalendarContract.Events.InterfaceConsts.AccountName) ?? "");
                var accountType = UnwrapGetException<T>(() => _values.GetAsString(CalendarContract.Events.InterfaceConsts.AccountType) ?? "");
                var ownerAccount = UnwrapGetException<T>(() => _values.GetAsString(CalendarContract.Events.InterfaceConsts.OwnerAccount) ?? "");

                var message = $"{nameof(CpEvent)} に対して {key} の取得に失敗しました。ContainsKey: {containsKey}, AccountName: {accountName}, AccountType: {accountType}, OwnerAccount: {ownerAccount}";
                message = Logger.StringifyException(message, e);

                // After reporting, the caller gets the same fallbackValue as for an absent column,
                // so a disposed row reads like an empty one.
                ProblemReport.Send(ProblemReportCategory.AndroidExternalCalendar, message);
                return fallbackValue;
            }
        }
    }
}
