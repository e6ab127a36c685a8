/*
 * Drawer row wrapping an external schedule. Its item type is held per instance.
 */
using Garvivik.Client.Logics.Domains.Calendar;

namespace Garvivik.Client.Droid.ViewModels;

/// <summary>
/// スケジュール選択ドロワーに表示する外部スケジュールアイテムのことです。
/// </summary>
public class ScheduleFocusDrawerExternalScheduleItem : ItemBasedScheduleFocusDrawerItemBase<IExternalSchedule>
{
	public override ScheduleFocusDrawerItemType Type { get; }
}
