/*
 * Drawer row wrapping a termed task as its source item. Its item type is stored per instance.
 */
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.ViewModels;

/// <summary>
/// スケジュール選択ドロワーに表示するタスクアイテムのことです。
/// </summary>
public class ScheduleFocusDrawerTaskItem : ItemBasedScheduleFocusDrawerItemBase<ITermedTask>
{
	public override ScheduleFocusDrawerItemType Type { get; }
}
