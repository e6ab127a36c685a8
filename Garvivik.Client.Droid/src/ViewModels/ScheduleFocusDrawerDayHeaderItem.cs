/*
 * Header row for a date in the drawer. Its type is always DayHeader, and it exposes a Diary.
 */
using System;

using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.ViewModels;

/// <summary>
/// スケジュール選択ドロワーに表示する日付の見出しアイテムのことです。
/// </summary>
public class ScheduleFocusDrawerDayHeaderItem : ScheduleFocusDrawerItemBase
{
	private readonly Diary _diary;

	public override ScheduleFocusDrawerItemType Type => ScheduleFocusDrawerItemType.DayHeader;

	public Diary Diary => _diary;
}
