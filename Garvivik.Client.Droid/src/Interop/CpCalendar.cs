/*
 * Wraps one CalendarProvider calendar row held in a ContentValues and exposes its columns as typed
 * properties. Most reads go through GetWithSuppressObjectDisposedException. It returns a
 * per-property fallback for an absent column. When the underlying Java object has already been
 * disposed, it logs, gathers account columns as context and sends a problem report instead of
 * throwing. The two setters write each value into the row and into a separate change set, which
 * callers read with GetChangedValues and reset with ClearChangedValues. After an insert,
 * ApplyResult copies the new row id from the returned URI into the row, so Id and ContentUriWithId
 * then point at the stored calendar.
 */
using System;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Database;
using Android.Net;
using Android.OS;
using Android.Provider;
using Java.Lang;
using Java.Util;
using Garvivik.Client.Diagnostics;
using Garvivik.Shared;
using Math = System.Math;
using Uri = Android.Net.Uri;

namespace Garvivik.Client.Droid.Interop {
    /// <summary>
    /// カレンダーの情報を取り扱うクラス。
    /// </summary>
    /// <remarks>
    /// AndroidのCalendarProviderのInterop。
    ///
    /// CalendarProviderのカレンダーのデータについては以下を参照してください。
    /// https://developer.android.com/guide/topics/providers/calendar-provider
    /// </remarks>
    public class CpCalendar : IMutableCalendarProviderEntity
    {
        /// <summary>
        /// CalendarContract.CalendarColumns.ContentUriのラッパー
        /// </summary>
        public static CalendarProviderUri ContentUri { get; } =
            new CalendarProviderUri(CalendarContract.Calendars.ContentUri);

        /// <summary>
        /// ContentUriに指定のIDを追加して返却しています
        /// </summary>
        public static CalendarProviderUri ContentUriForCalendar(CalendarProviderCalendarIdentifier id) =>
            ContentUri.AppendId(id.UnsafeGetValue());

        /// <summary>
        /// GoogleカレンダーのAccountTypeです。
        /// </summary>
        private const string _googleCalendarAccountType = "com.google";
        public const string TableName = "Calendars";

        /// <summary>
        /// カレンダーに対して要求する列名
        /// </summary>
        public static readonly string[] Projection =
        {
            CalendarContract.Calendars.InterfaceConsts.Id,
            CalendarContract.Calendars.InterfaceConsts.AccountName,
            CalendarContract.Calendars.InterfaceConsts.AccountType,
            CalendarContract.Calendars.InterfaceConsts.CalendarColor,
            CalendarContract.Calendars.InterfaceConsts.CalendarDisplayName,
            CalendarContract.Calendars.InterfaceConsts.CalendarAccessLevel,
            CalendarContract.Calendars.InterfaceConsts.CalendarTimeZone,
            CalendarContract.Calendars.InterfaceConsts.Visible,
            CalendarContract.Calendars.InterfaceConsts.OwnerAccount,
            CalendarContract.Calendars.InterfaceConsts.IsPrimary
        };

        /// <summary>
        /// IContentValuesの委譲先
        /// </summary>
        private readonly ContentValues _values;

        /// <summary>
        /// 変更状態
        /// </summary>
        private ContentValues? _changes = new ContentValues();

        /// <summary>
        /// トークンキャッシュ
        /// </summary>
        private ExternalCalendarToken? _token = null;

        /// <summary>
        /// Swallows only Java-side and disposal exceptions so that gathering diagnostic context never throws out
        /// of the failure handler; a failed read yields an empty string. T is unused.
        /// </summary>
        private static string UnwrapGetException<T>(Func<string> internalGetter)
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

        /// <summary>
        /// The ContentValues is kept by reference, not copied, so the setters also change the
        /// caller's object and the caller's later changes show through the getters.
        /// </summary>
        public CpCalendar(ContentValues values)
        {
            _values = values;
        }

        CalendarProviderUri IMutableCalendarProviderEntity.ContentUri => ContentUri;

        /// <summary>
        /// Built from Id on every read, and Id reads the row each time, so after ApplyResult this
        /// already carries the new row id.
        /// </summary>
        CalendarProviderUri IMutableCalendarProviderEntity.ContentUriWithId =>
            ContentUriForCalendar(this.Id);

        /// <summary>
        /// ApplyResultで得られたUriから_idを使って自分のメタデータを更新します。
        /// </summary>
        public void ApplyResult (Uri result)
        {
            // ParseId reads the last path segment as a number, so a URI ending in /42 gives 42,
            // and it throws if that segment isn't numeric. Only the row is updated, not the change
            // set, so the id is not sent back as a changed column.
            var calendarId = ContentUris.ParseId(result);
            _values.Put (CalendarContract.Calendars.InterfaceConsts.Id, calendarId);
        }

        /// <summary>
        /// 変更したContentValuesに相当する情報を返却します
        /// </summary>
        public ContentValues GetChangedValues() => _changes!;

        /// <summary>
        /// 変更内容を初期化します
        /// </summary>
        public void ClearChangedValues() => _changes = new ContentValues();

        public bool Equals(CpCalendar obj)
        {
            // Compares the full column maps, so two wrappers are equal only when every stored
            // column matches, including values set through the setters. This is an overload, not
            // an override of object.Equals, so hash-based collections don't use it.
            return this._values.Equals(obj._values);
        }

        public CalendarProviderCalendarIdentifier Id => new CalendarProviderCalendarIdentifier(_values.GetAsLong(CalendarContract.Calendars.InterfaceConsts.Id));

        /// <summary>
        /// The first read builds the token and stores it in _token, and later reads return the
        /// stored value even if the row changes. With owner o, name n and type t, the token is
        /// o|n|t for the matched account type; otherwise it is the same text with the Id's text and
        /// a bar in front.
        /// </summary>
        public ExternalCalendarToken Token =>
            _token ?? (_token = IsGoogleAccount
                       ? new ExternalCalendarToken($"{OwnerAccount}|{AccountName}|{AccountType}")
                        // Google系以外ではOwnerAccountがアテにならないので、_idを含めること
                       : new ExternalCalendarToken($"{Id}|{OwnerAccount}|{AccountName}|{AccountType}")).Value;

        /// <summary>
        /// カレンダー表示名及び区別名
        /// </summary>
        public string AccountName =>
            GetWithSuppressObjectDisposedException<string>(CalendarContract.Calendars.InterfaceConsts.AccountName, "");

        /// <summary>
        /// カレンダー種別
        /// </summary>
        public string AccountType =>
            GetWithSuppressObjectDisposedException<string>(CalendarContract.Calendars.InterfaceConsts.AccountType, "");

        /// <summary>
        /// カレンダーの色。<see cref="Android.Graphics.Color"/>で変換できる
        /// </summary>
        public int CalendarColor
        {
            // The colour column may arrive as a Java string, integer or long depending on how the
            // row was filled, so all three are accepted; any other type gives 0.
            get =>
                GetWithSuppressObjectDisposedException(CalendarContract.Calendars.InterfaceConsts.CalendarColor, 0,
                    (values, key) =>
                    {
                        // A long is narrowed to 32 bits while keeping the ARGB bits, so 4279312947
                        // (0xFF112233) becomes -15654349. A string must hold a decimal number;
                        // otherwise int.Parse throws FormatException, which reaches the caller
                        // because the wrapper handles only ObjectDisposedException.
                        var raw = values.Get(key);
                        switch (raw)
                        {
                            case Java.Lang.String javaString:
                                return int.Parse(javaString.ToString());
                            case Java.Lang.Integer javaInt:
                                return javaInt.IntValue();
                            case Java.Lang.Long javaLong:
                                return javaLong.IntValue();
                            default:
                                return 0;
                        }
                    });
            set
            {
                // Row and change set get the same key and value, so getters see the new colour at
                // once and the change set carries it to the next update.
                _values.Put(CalendarContract.Calendars.InterfaceConsts.CalendarColor, value);
                _changes?.Put(CalendarContract.Calendars.InterfaceConsts.CalendarColor, value);
            }
        }

        /// <summary>
        /// カレンダーの表示名、<see cref="AccountName"/>とは別もの
        /// </summary>
        public string CalendarDisplayName
        {
            get =>
                GetWithSuppressObjectDisposedException<string>(CalendarContract.Calendars.InterfaceConsts
                   .CalendarDisplayName, "");
            set
            {
                _values.Put(CalendarContract.Calendars.InterfaceConsts.CalendarDisplayName, value);
                _changes?.Put(CalendarContract.Calendars.InterfaceConsts.CalendarDisplayName, value);
            }
        }

        /// <summary>
        /// A row without the access-level column counts as read access, so CanEdit is then false.
        /// </summary>
        public CalendarAccess CalendarAccessLevel =>
            (CalendarAccess) GetWithSuppressObjectDisposedException<int>(CalendarContract.Calendars.InterfaceConsts.
                CalendarAccessLevel, (int) CalendarAccess.AccessRead);

        /// <summary>
        /// Relies on the platform's access levels rising with the rights they grant, so
        /// contributor, editor, owner and root all count as editable.
        /// </summary>
        public bool CanEdit => CalendarAccessLevel >= CalendarAccess.AccessContributor;

        /// <summary>
        /// TimeZone IDが入っています。編集できません。
        /// カレンダー自体のデフォルトのタイムゾーンに相当するので、当然これを追加・修正することはできません。
        /// </summary>
        public string CalendarTimeZone =>
            GetWithSuppressObjectDisposedException<string>(CalendarContract.Calendars.InterfaceConsts.CalendarTimeZone, "");

        /// <summary>
        /// カレンダーの表示のされ方、非表示、表示を示す値
        /// </summary>
        public bool Visible => GetWithSuppressObjectDisposedException<int>(CalendarContract.Calendars.InterfaceConsts.Visible, 0) != 0;

        public string OwnerAccount =>
            GetWithSuppressObjectDisposedException<string>(CalendarContract.Calendars.InterfaceConsts.OwnerAccount, "");

        public bool IsPrimary =>
            GetWithSuppressObjectDisposedException<int>(CalendarContract.Calendars.InterfaceConsts.IsPrimary, 0) != 0;

        /// <summary>
        /// Compares the lower-cased account type with the constant, so any casing matches; a
        /// missing type reads as an empty string and never matches.
        /// </summary>
        public bool IsGoogleAccount => AccountType.ToLower() == _googleCalendarAccountType;

        /// <summary>
        /// 値の取得に失敗した旨をLoggerに出力して、fallbackValueを返します。
        /// </summary>
        private T GetWithSuppressObjectDisposedException<T>(string key,
                                                            T fallbackValue,
                                                            Func<ContentValues, string, T> getter = null)
        {
            try
            {
                // A missing key yields fallbackValue without calling a getter; with no custom
                // getter, ContentValuesHelper.Get<T> does the read. Only ObjectDisposedException
                // is handled below, so any other exception from the getter reaches the caller.
                return _values.ContainsKey(key) ? (getter ?? ContentValuesHelper.Get<T>)(_values, key) : fallbackValue;
            }
            catch (ObjectDisposedException e)
            {
                Logger.Error(e, $"{key} の取得に失敗しました。");

                // ContainsKey is asked again only for the report; if that also throws, it stays
                // null and appears as an empty value in the message.
                bool? containsKey = null;
                try {
                    containsKey = _values.ContainsKey(key);
                } catch (Java.Lang.Exception) {
                } catch (ObjectDisposedException) {}

                // Each context column is read through UnwrapGetException, so one failed read
                // leaves that field empty instead of stopping the report.
                var accountName = UnwrapGetException<T>(() => _values.GetAsString(CalendarContract.Calendars.InterfaceConsts.AccountName) ?? "");
                var accountType = UnwrapGetException<T>(() => _values.GetAsString(CalendarContract.Calendars.InterfaceConsts.AccountType) ?? "");
                var ownerAccount = UnwrapGetException<T>(() => _values.GetAsString(CalendarContract.Calendars.InterfaceConsts.OwnerAccount) ?? "");

                var message = $"{nameof(CpCalendar)} に対して {key} の取得に失敗しました。ContainsKey: {containsKey}, AccountName: {accountName}, AccountType: {accountType}, OwnerAccount: {ownerAccount}";
                message = Logger.StringifyException(message, e);

                // After reporting, the caller gets the same fallbackValue as for a missing column,
                // so a disposed row reads like an empty one.
                ProblemReport.Send(ProblemReportCategory.AndroidExternalCalendar, message);
                return fallbackValue;
            }
        }
    }
}
