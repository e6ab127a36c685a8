/*
 * Drawer row that wraps a read-only list of standalone stamps as its single source item. Its type
 * is held per instance.
 */
using System.Collections.Generic;

using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.ViewModels;

/// <summary>
/// スケジュール選択ドロワーに表示する単体スタンプ格納アイテムのことです。
/// </summary>
public class ScheduleFocusDrawerStandaloneStampsItem
	: ItemBasedScheduleFocusDrawerItemBase<IReadOnlyList<StandaloneStamp>>
{
	public override ScheduleFocusDrawerItemType Type { get; }
}
