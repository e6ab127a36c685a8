/*
 * Drawer row for the create-schedule button. Its type is always ScheduleCreation.
 */
using Garvivik.Shared;

namespace Garvivik.Client.Droid.ViewModels;

/// <summary>
/// スケジュール選択ドロワーに表示するスケジュール作成ボタンのアイテムのことです。
/// </summary>
public class ScheduleFocusDrawerScheduleCreationItem : ScheduleFocusDrawerItemBase
{
	public override ScheduleFocusDrawerItemType Type => ScheduleFocusDrawerItemType.ScheduleCreation;
}
