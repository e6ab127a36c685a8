/*
 * Daily timeline perspective. Its saved state is the current date plus a normalized scroll
 * position, and each page covers a single day. InitializeAsync and state restoration both go
 * through PrepareCoreAsync, which builds the page info before setting the scroll position.
 */
using System.Threading.Tasks;
using MessagePack;
using Nito.AsyncEx;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Shared;
namespace Garvivik.Client.Droid.ViewModels
{
    public class DailyCalendarViewModel :
        TimelineCalendarViewModelBase<DailyCalendarViewModel.SerializableData>
    {
        [MessagePackObject(false)]
        public class SerializableData
        {
            [Key(0)]
            public UserDate CurrentDate { get; set; }

            [Key(1)]
            public float ScrollPosition { get; set; }
        }

        public override CalendarPerspectiveType PerspectiveType => CalendarPerspectiveType.Daily;

        /// <summary>
        /// Passed to TimelineCalendarPageInfo.From, so a page spans exactly one day starting at the
        /// stored date.
        /// </summary>
        private const int _daysInPage = 1;

        public DailyCalendarViewModel(IViewStateLifecycle lifecycle) : base(lifecycle)
        {
        }

        public Task InitializeAsync(UserDate initialDate, NormalizedScrollPosition initialPosition)
        {
            return PrepareAsync(new SerializableData() { CurrentDate = initialDate, ScrollPosition = initialPosition.Value });
        }

        protected override SerializableData GetSerializableData()
        {
            // ScrollPosition is a pair, and only its second item, the normalized position, is
            // saved.
            return new SerializableData() { CurrentDate = CurrentDate.Value, ScrollPosition = ScrollPosition.Value.Item2.Value };
        }

        protected override Task PrepareCoreAsync(SerializableData data)
        {
            UpdatePageInfo(TimelineCalendarPageInfo.From(data.CurrentDate, _daysInPage));
            // The first item of the pair is restored as null, since it was never saved.
            ScrollPosition.Value = (null, new NormalizedScrollPosition(data.ScrollPosition));

            return Task.CompletedTask;
        }
    }
}
