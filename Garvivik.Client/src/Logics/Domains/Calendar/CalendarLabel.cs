/*
 * Wraps one label definition row together with its display settings so it can act as a calendar
 * item source and be sorted. Values are read from the row on each access. The settings object is
 * fixed at construction, so changing settings means building a new label through the copy
 * constructor.
 */
using System;
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    /// <summary>
    /// 予定ラベルの値オブジェクト。
    /// <em>ある一時点の状態のスナップショットであることに注意</em>してください。
    /// </summary>
    public class CalendarLabel : ICalendarItemSource<ClientCalendarLabelDefinitionId>, IComparable<CalendarLabel>
    {
        [NotNull] private readonly CalendarLabelDefinitionData _labelDefinitionData;

        // カレンダー名が取得できない場合に表示するカテゴリ名
        public static string DefaultCategoryName => "Garvivikカレンダー";

        /// <summary>
        /// On each read, the category name is looked up in the current application's calendar info
        /// by CalendarId, falling back to DefaultCategoryName when that lookup yields null.
        /// </summary>
        public CalendarItemSourceCategory Category => new CalendarItemSourceCategory(CalendarItemSourceCategoryType.CalendarLabel, GarvivikApplication.Current.Calendar.CalendarSetItems.GarvivikCalendarInfos[CalendarId]?.Name ?? DefaultCategoryName);

        int ICalendarItemSource.OrderInCategory => 0;

        public ClientCalendarLabelDefinitionId Id => _labelDefinitionData.CalendarLabelDefinitionId;

        public ClientCalendarId CalendarId => _labelDefinitionData.CalendarId;

        public string Name => _labelDefinitionData.Name;

        public Color Color => _labelDefinitionData.Color;

        public bool CanEdit => true;

        public CalendarItemSourceSettings Settings { get; }

        public CalendarLabelDefinitionAttributes Attributes => _labelDefinitionData.Attributes;

        /// <summary>
        /// スタンプに表示するラベルであるかを表す
        /// </summary>
        public bool IsStamp => Attributes.HasFlag(CalendarLabelDefinitionAttributes.Stamp);

        public CalendarLabel([NotNull] CalendarLabelDefinitionData labelDefinitionData, [NotNull] CalendarItemSourceSettings settings)
        {
            _labelDefinitionData = labelDefinitionData;
            Settings = settings;
        }

        /// <summary>
        /// Shares the given label's definition row; only the settings differ.
        /// </summary>
        public CalendarLabel([NotNull] CalendarLabel label, [NotNull] CalendarItemSourceSettings settings) : this(label._labelDefinitionData, settings)
        {
        }

        /// <param name="other">比較対象のラベル</param>
        /// <returns>自身と引数<paramref name="other"/>との大小関係を表す数値</returns>
        public int CompareTo(CalendarLabel? other)
        {
            // Labels without a position sort after all positioned ones because null is treated as
            // int.MaxValue, and equal positions fall back to the raw id. Example: positions 2 and
            // null give a negative result, so the first label comes first.
            var compareResult = ((Settings.Position ?? int.MaxValue).CompareTo(other!.Settings.Position ?? int.MaxValue));
            return compareResult == 0 ? ClientCalendarLabelDefinitionId.UnsafeGetValue(Id).CompareTo(ClientCalendarLabelDefinitionId.UnsafeGetValue(other!.Id)) : compareResult;
        }
    }
}
