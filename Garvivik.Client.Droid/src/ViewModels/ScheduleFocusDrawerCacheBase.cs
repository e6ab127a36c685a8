/*
 * Base for drawer caches that own a list of containers, each covering a run of days, and a term
 * provider that supplies container terms. DayCount and ItemCount are summed over the containers on
 * every read, so they always reflect the list as it stands now. Derived classes reach the list and
 * the provider through protected accessors and must define Term.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;

using Garvivik.Client.Reactive;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.ViewModels;

/// <summary>
/// <see cref="ScheduleFocusDrawerContainer"/> のライフサイクルを管理するクラスの基底クラスです。
/// 日付移動操作などのサポート機能を提供します。
/// MVVMの処理においてスケジュール情報へのアクセスを行うのはこのクラス配下のコンポーネントのみです。
/// </summary>
public abstract partial class ScheduleFocusDrawerCacheBase : IDisposable
{
	private readonly List<ScheduleFocusDrawerContainer> _containers;
	private readonly IScheduleFocusDrawerContainerTermProvider _termProvider;
	private readonly ReactiveProperty<bool> _isDataLoaded;

	public abstract UserTerm Term { get; }

	/// <summary>
	/// コンテナ配列へのアクセサプロパティです。派生クラス用。
	/// </summary>
	protected List<ScheduleFocusDrawerContainer> Containers => _containers;

	/// <summary>
	/// コンテナ期間情報プロバイダへのアクセサプロパティです。派生クラス用。
	/// </summary>
	protected IScheduleFocusDrawerContainerTermProvider TermProvider => _termProvider;

	/// <summary>
	/// スケジュール項目選択ドロワーの日数情報です。
	/// </summary>
	public int DayCount => Containers.Sum(x => x.DayCount);

	/// <summary>
	/// スケジュール項目選択ドロワーの項目数情報です。
	/// </summary>
	public int ItemCount => Containers.Sum(x => x.ItemCount);

	/// <summary>
	/// 全日付分のデータがロードが済んだかどうかです。
	/// </summary>
	public IReadOnlyReactiveProperty<bool> IsDataLoaded => _isDataLoaded;

	/// <summary>
	/// スケジュール項目選択ドロワーの通知スレッドです。
	/// </summary>
	public IScheduler Scheduler => CurrentThreadScheduler.Instance;

	public void Dispose()
	{
		Dispose(true);
		// Suppresses finalization after the virtual cleanup runs, following the standard dispose
		// pattern.
		GC.SuppressFinalize(this);
	}

	protected virtual void Dispose(bool disposing)
	{
	}
}
