/*
 * Drawer row wrapping one of the app's own schedules. The item type is stored per instance.
 */
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;

namespace Garvivik.Client.Droid.ViewModels;

/// <summary>
/// スケジュール選択ドロワーに表示するライフベアのスケジュールアイテムのことです。
/// </summary>
public class ScheduleFocusDrawerGarvivikScheduleItem : ItemBasedScheduleFocusDrawerItemBase<IGarvivikSchedule>
{
	public override ScheduleFocusDrawerItemType Type { get; }
}
