/*
 * Read-only snapshot that pairs the item list shown for a day with a flag telling whether the data
 * had loaded.
 */
using System.Collections.Generic;

namespace Garvivik.Client.Droid.ViewModels;

/// <summary>
/// スケジュール項目選択ドロワーに表示する情報のセットです。
/// </summary>
public readonly struct ScheduleFocusDrawerDayItems
{
	private readonly IReadOnlyList<IScheduleFocusDrawerItem> _items;
	private readonly bool _isDataLoaded;

	public IReadOnlyList<IScheduleFocusDrawerItem> Items => _items;

	public bool IsDataLoaded => _isDataLoaded;
}
