/*
 * Combines the shared master data of a read-only calendar with the user's optional preference and
 * the calendar set settings. The user's preferred color overrides the master default color.
 * CompareTo orders calendars by name alone, using the current culture.
 */
using System;
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using Garvivik.Shared.Responses;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    /// <summary>
    /// 読み取り専用カレンダの情報。
    /// </summary>
    public class GarvivikReadOnlyCalendarInfo : IReadableCalendar, ICalendarItemSource<ReadOnlyCalendarId>, IComparable<GarvivikReadOnlyCalendarInfo>
    {
        /// <summary>
        /// Garvivik が保有する、全ユーザ共通のデータ。
        /// </summary>
        [NotNull] private readonly ReadOnlyCalendarMasterResponse _data;

        /// <summary>
        /// ユーザごとの設定。
        /// </summary>
        private readonly UserReadOnlyCalendarPreferenceData _preference;

        /// <summary>
        /// Every read-only calendar falls under the "Others" category.
        /// </summary>
        CalendarItemSourceCategory ICalendarItemSource.Category => new CalendarItemSourceCategory(CalendarItemSourceCategoryType.Others, "その他");

        int ICalendarItemSource.OrderInCategory => 0;

        public ReadOnlyCalendarId Id => _data.ReadOnlyCalendarId;

        public ReadOnlyCalendarType CalendarType => _data.CalendarType;

        public string Name => _data.Name;

        /// <summary>
        /// Example: with no preference, or a preference whose Color is null, the master
        /// DefaultColor is used. Otherwise the preference color wins.
        /// </summary>
        public Color Color => _preference?.Color ?? _data.DefaultColor;

        public bool CanEdit => true;

        public CalendarItemSourceSettings Settings { get; }

        public GarvivikReadOnlyCalendarInfo([NotNull] ReadOnlyCalendarMasterResponse data, UserReadOnlyCalendarPreferenceData preference, [NotNull] CalendarItemSourceSettings settings)
        {
            _data = data;
            _preference = preference;
            Settings = settings;
        }

        /// <summary>
        /// Keeps the same master data and preference objects and replaces only the settings.
        /// </summary>
        public GarvivikReadOnlyCalendarInfo([NotNull] GarvivikReadOnlyCalendarInfo readOnlyCalendar, [NotNull] CalendarItemSourceSettings settings)
            : this(readOnlyCalendar._data, readOnlyCalendar._preference, settings)
        {
        }

        public int CompareTo(GarvivikReadOnlyCalendarInfo other)
        {
            // Calendars with the same name compare as equal, because there is no id fallback.
            return string.Compare(Name, other.Name, StringComparison.CurrentCulture);
        }
    }
}
