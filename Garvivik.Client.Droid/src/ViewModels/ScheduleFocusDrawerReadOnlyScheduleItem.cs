/*
 * Drawer row wrapping a read-only schedule. Its item type is held per instance.
 */
using Garvivik.Client.Logics.Domains.Calendar;

namespace Garvivik.Client.Droid.ViewModels;

/// <summary>
/// スケジュール選択ドロワーに表示する読み取り専用スケジュールアイテムのことです。
/// </summary>
public class ScheduleFocusDrawerReadOnlyScheduleItem : ItemBasedScheduleFocusDrawerItemBase<ReadOnlySchedule>
{
	public override ScheduleFocusDrawerItemType Type { get; }
}
