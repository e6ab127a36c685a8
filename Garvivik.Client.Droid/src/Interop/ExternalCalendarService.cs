/*
 * Defines a value type that wraps a raw string token with value equality, and a service that lists
 * which external calendar types can create schedules on Android. The dictionary is rebuilt on
 * every read. It holds the Android entry while CalendarProviderCalendarService.IsEnabled is true
 * and is empty otherwise.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Interop
{
    // ジェネリックにするとインテリセンスが効かなくなるので意図的に非ジェネリック

    public readonly struct ExternalCalendarToken : IEquatable<ExternalCalendarToken>
    {
        /// <summary>
        /// Equality and the hash code depend only on this string.
        /// </summary>
        [NotNull]
        readonly string _value;

        /// <param name="value">生の値</param>
        public ExternalCalendarToken([NotNull] string value)
        {
            _value = value;
        }

        /// <summary>
        /// インスタンスに設定されているプレーンな値を取得
        /// </summary>
        /// <param name="plainAuthenticationToken">当該インスタンス</param>
        /// <returns>生の（Base64URL エンコーディングされた）認証トークン</returns>
        [NotNull]
        public static string UnsafeGetValue(ExternalCalendarToken plainAuthenticationToken) => plainAuthenticationToken._value;

        // ここから既定実装
        #region

        public static bool operator ==(ExternalCalendarToken left, ExternalCalendarToken right) => left.Equals(right);

        public static bool operator !=(ExternalCalendarToken left, ExternalCalendarToken right) => !left.Equals(right);

        /// <summary>
        /// The raw value is included, so the token text appears wherever the struct is formatted or
        /// logged.
        /// </summary>
        public override string ToString() => $"{nameof(ExternalCalendarToken)} ({_value})";

        /// <summary>
        /// The static string.Equals is ordinal and accepts null on either side.
        /// </summary>
        public bool Equals(ExternalCalendarToken other) => string.Equals(_value, other._value);

        public override bool Equals(object obj)
        {
            if (obj is null)
                return false;
            // A boxed token is compared by value; any other type is unequal.
            if (obj is ExternalCalendarToken item)
                return this.Equals(item);

            return false;
        }

        public override int GetHashCode() => _value.GetHashCode();

        #endregion
    }

    public static class AndroidExternalCalendarService
    {
        public static IReadOnlyDictionary<ExternalCalendarType, IExternalScheduleCreator> AvailableScheduleCreators
        {
            get
            {
                var dict = new Dictionary<ExternalCalendarType, IExternalScheduleCreator>();

                // 暫定的に対応
                if (CalendarProviderCalendarService.IsEnabled)
                {
                    // Each read creates a new creator, so callers never share edit status through
                    // this dictionary.
                    dict.Add(ExternalCalendarType.Android, new CalendarProviderScheduleCreator());
                } 

                return dict;
            }
        }
    }
}
