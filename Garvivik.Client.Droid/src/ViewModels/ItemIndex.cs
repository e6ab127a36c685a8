/*
 * Wraps an int position counted across all dates of the schedule focus drawer. Equality and
 * ordering are defined only by that int, so indexes compare and sort like plain numbers.
 */
using System;
using System.Reactive.Disposables;

using Garvivik.Client.Diagnostics;
using Garvivik.Client.Logics.Domains;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.ViewModels;

/// <summary>
/// スケジュール選択ドロワーの制御用、全日付を跨いだインデックスです。
/// <see cref="ItemIndex.Index"/> は0からカウントアップしていきます。
/// このインデックスで指定した項目が存在する日付は <see cref="ScheduleFocusDrawerDayViewModel"/> 内で
/// 動的に計算して取得します。
/// </summary>
public readonly partial struct ItemIndex : IEquatable<ItemIndex>, IComparable<ItemIndex>
{
	private readonly int _index;

	public int Index => _index;

	public bool Equals(ItemIndex other) => _index == other._index;

	public int CompareTo(ItemIndex other) => _index.CompareTo(other._index);
}
