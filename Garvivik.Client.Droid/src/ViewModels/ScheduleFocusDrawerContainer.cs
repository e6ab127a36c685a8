/*
 * Holds one span of days for the drawer. Its term gives the day count, and an array of day view
 * models supplies the items. ItemCount sums the visible item counts of the days on each read.
 * Dispose releases everything collected in the shared disposable set.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;

using Garvivik.Client.Diagnostics;
using Garvivik.Client.Reactive;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.ViewModels;

/// <summary>
/// スケジュール選択用ドロワーの単位の日付のまとまりの入れ物です。
/// </summary>
public partial class ScheduleFocusDrawerContainer : IDisposable
{
	private readonly CompositeDisposable _disposables;
	private readonly IScheduleFocusDrawerContainerTerm _term;
	private readonly ScheduleFocusDrawerDayViewModel[] _days;
	private readonly IReadOnlyReactiveProperty<bool> _isDataLoaded;

	public IScheduleFocusDrawerContainerTerm Term => _term;

	/// <summary>
	/// スケジュール項目選択ドロワーの日付数情報です。
	/// </summary>
	public int DayCount => _term.Value.Count;

	/// <summary>
	/// スケジュール項目選択ドロワーの項目数情報です。
	/// </summary>
	public int ItemCount => _days.Sum(x => x.Metadata.Items.Count);

	/// <summary>
	/// 全日付分のデータがロードが済んだかどうかです。
	/// </summary>
	public IReadOnlyReactiveProperty<bool> IsDataLoaded => _isDataLoaded;

	public void Dispose() => _disposables.Dispose();
}
