/*
 * Keeps the multiple-day timeline calendar's page and scroll position across view-state save and
 * restore, on top of the shared timeline calendar base. Both InitializeAsync and a restore feed
 * SerializableData into PrepareCoreAsync, and GetSerializableData reads the current values back.
 */
using System.Threading.Tasks;
using Garvivik.Client.Logics;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using MessagePack;

namespace Garvivik.Client.Droid.ViewModels {
  public class MultipleDaysCalendarViewModel : TimelineCalendarViewModelBase<MultipleDaysCalendarViewModel.SerializableData> {
    public override CalendarPerspectiveType PerspectiveType => CalendarPerspectiveType.MultipleDays;

    public MultipleDaysCalendarViewModel(IViewStateLifecycle lifecycle)
        : base(lifecycle) {}

    public Task InitializeAsync(TimelineCalendarPageInfo pageInfo, NormalizedScrollPosition initialPosition) {
      return PrepareAsync(new SerializableData {
          PageInfo       = pageInfo,
          ScrollPosition = initialPosition.Value,
      });
    }

    /// <summary>
    /// Only the normalized part (Item2) of the scroll position tuple is saved, as a raw float.
    /// </summary>
    protected override SerializableData GetSerializableData() {
      return new SerializableData {
          PageInfo       = CurrentPageInfo.Value,
          ScrollPosition = ScrollPosition.Value.Item2.Value,
      };
    }

    protected override Task PrepareCoreAsync(SerializableData data) {
      UpdatePageInfo(data.PageInfo);
      // The restored tuple has null as its first element, and the saved float is rewrapped as a
      // NormalizedScrollPosition.
      ScrollPosition.Value = (null, new NormalizedScrollPosition(data.ScrollPosition));

      return Task.CompletedTask;
    }

    [MessagePackObject]
    public class SerializableData {
      [Key(0)] public TimelineCalendarPageInfo PageInfo {get; [UsedImplicitly] set;}
      [Key(1)] public float                    ScrollPosition {get; [UsedImplicitly] set;}
    }
  }
}
