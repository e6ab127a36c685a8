/*
 * Carries band data for the calendar in one of two shapes. The first is an Update for a single
 * week, stamped with that week's number and an urgency flag. The second is a batch for any other
 * event, holding a list of weeks with no number and no urgency. WeekBandData pairs a week with its
 * bands and a loaded flag.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Reactive;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views.Calendar
{
    /// <summary>
    /// 帯イベントの表示に必要な情報を保持する<see cref="IAdornerSource"/>の実装です。
    /// </summary>
    public class BandAdornerData : IAdornerSource
    {
        /// <summary>
        /// Null only in the batch shape, so a null Number tells the two shapes apart.
        /// </summary>
        private readonly int? _number;

        public CalendarAdornerContainerEvent Event { get; }

        /// <summary>
        /// 再計算に使用した週の、<see cref="UserWeek.WeekNumber"/>を取得します。
        /// </summary>
        public int? Number => _number;

        /// <summary>
        /// 帯情報を取得します。
        /// </summary>
        public IReadOnlyList<WeekBandData> Bands { get; }

        /// <summary>
        /// 表示を優先するとき、<see langword="true"/>。
        /// </summary>
        public bool IsUrgent { get; }

        /// <summary>
        /// <see cref="BandAdornerData"/>の新しいインスタンスを生成します。すべてのパラメーターに<see langword="null"/>を指定することはできません。
        /// </summary>
        /// <param name="number">帯情報の計算に使用した週の、<see cref="UserWeek.WeekNumber"/>。</param>
        /// <param name="weekData">週情報に関連付けられた帯情報。</param>
        /// <param name="isUrgent">緊急度。</param>
        public BandAdornerData(int number, WeekBandData weekData, bool isUrgent)
        {
            Event = CalendarAdornerContainerEvent.Update;
            _number = number;
            Bands = new[] { weekData };
            IsUrgent = isUrgent;
        }

        /// <summary>
        /// 一括して適用する為の<see cref="BandAdornerData"/>を新しいインスタンスを生成します。すべてのパラメーターに<see langword="null"/>を指定することはできません。
        /// </summary>
        /// <param name="event">適用方法。</param>
        /// <param name="weekData">週情報に関連付けられた帯情報。</param>
        public BandAdornerData(CalendarAdornerContainerEvent @event, IReadOnlyList<WeekBandData> weekData)
        {
            // Update is reserved for the single-week constructor; passing it here throws
            // ArgumentException.
            if (@event == CalendarAdornerContainerEvent.Update) { throw new ArgumentException(); }
            Event = @event;
            _number = null;
            // Stored as given; BandAdornerSourceProvider.GetRemoveSource passes null here together
            // with a Remove event.
            Bands = weekData;
            IsUrgent = false;
        }
    }

    public class WeekBandData
    {
        public UserWeek Week { get; }
        public IReadOnlyList<CalendarBand> Bands { get; }
        /// <summary>
        /// In BandAdornerSourceProvider this is true only when every day of the week's term reports
        /// its data as loaded.
        /// </summary>
        public bool IsDataLoaded { get; }

        public WeekBandData(UserWeek week, IReadOnlyList<CalendarBand> bands, bool isDataLoaded)
        {
            Week = week;
            Bands = bands;
            IsDataLoaded = isDataLoaded;
        }
    }
}
