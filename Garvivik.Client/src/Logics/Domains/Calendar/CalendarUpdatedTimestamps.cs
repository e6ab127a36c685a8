/*
 * Keeps one last-update time for each calendar item kind and exposes the table read-only through
 * IReadOnlyDictionary. The only write path is Update, which stamps the current UTC time for one
 * kind. The constructor seeds an entry for every enum member, so null means that kind has not been
 * updated yet, and a missing key can only come from a value outside the enum.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    /// <summary>
    /// 種類ごとの最終更新日時
    /// <para>設計思想上、 Calendar の値を更新できるのは CalendarUpdater のみであることを担保したいため、getter のみのタイムスタンプを提供する。</para>
    /// </summary>
    public class CalendarUpdatedTimestamps : IReadOnlyDictionary<CalendarUpdatedItemType, DateTimeOffset?>
    {
        /// <summary>
        /// Keyed by enum member, and seeded once in the constructor. After that, Update only
        /// overwrites entries, so Count stays equal to the number of enum members.
        /// </summary>
        private readonly Dictionary<CalendarUpdatedItemType, DateTimeOffset?> _updatedTimes;

        /// <inheritdoc />
        public int Count => _updatedTimes.Count;

        /// <inheritdoc />
        public DateTimeOffset? this[CalendarUpdatedItemType key] => _updatedTimes[key];

        /// <inheritdoc />
        public IEnumerable<CalendarUpdatedItemType> Keys => _updatedTimes.Keys;

        /// <inheritdoc />
        public IEnumerable<DateTimeOffset?> Values => _updatedTimes.Values;


        /// <summary>
        /// コンストラクタ
        /// <para>CalendarUpdatedItemType の全ての値について、未更新の状態を表すレコード (NULL) を挿入する</para>
        /// </summary>
        public CalendarUpdatedTimestamps()
        {
            // GetValues returns every declared member. If two names shared one underlying value,
            // it would return that value twice and ToDictionary would throw.
            _updatedTimes = Enum.GetValues(typeof(CalendarUpdatedItemType))
               .Cast<CalendarUpdatedItemType>()
               .ToDictionary(x => x, _ => default(DateTimeOffset?));
        }


        /// <inheritdoc />
        public IEnumerator<KeyValuePair<CalendarUpdatedItemType, DateTimeOffset?>> GetEnumerator()
        {
            return _updatedTimes.GetEnumerator();
        }
        
        /// <inheritdoc />
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <inheritdoc />
        public bool ContainsKey(CalendarUpdatedItemType key)
        {
            return _updatedTimes.ContainsKey(key);
        }

        /// <inheritdoc />
        public bool TryGetValue(CalendarUpdatedItemType key, out DateTimeOffset? value)
        {
            return _updatedTimes.TryGetValue(key, out value);
        }

        /// <summary>
        /// 内部利用
        /// </summary>
        public void Update(CalendarUpdatedItemType type)
        {
            // Uses UtcNow, so the stored offset is zero. Repeated calls keep only the latest time.
            _updatedTimes[type] = DateTimeOffset.UtcNow;
        }
    }
}
