/*
 * Keeps two snapshots of a day's items, the latest one and the visible one, and exposes only the
 * visible one as Metadata. A reader-writer lock sits beside the snapshots, and a subject allows
 * updates to be triggered manually. Two delays, 800 ms and 16 ms, are defined for scheduling.
 * Dispose first releases the subscription, then the trigger, the loaded flag and the lock.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;

using Garvivik.Client.Diagnostics;
using Garvivik.Client.Reactive;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.ViewModels;

/// <summary>
/// スケジュール選択ドロワーの日単位のコンポーネントのViewModelです。
/// </summary>
public partial class ScheduleFocusDrawerDayViewModel : IDisposable
{
	private readonly static TimeSpan _normalDelay = TimeSpan.FromMilliseconds(800);
	private readonly static TimeSpan _urgentDelay = TimeSpan.FromMilliseconds(16);

	private readonly IDisposable _subscriber;
	private readonly IScheduler _scheduler;
	private readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim();
	private readonly Subject<bool> _manualUpdateTrigger = new();
	private ScheduleFocusDrawerDayItems _latestDayItems;
	private ScheduleFocusDrawerDayItems _visibleDayItems;
	private readonly ReactiveProperty<bool> _isDataLoaded;

	/// <summary>
	/// スケジュール項目選択ドロワーの表示用情報です。
	/// </summary>
	public ScheduleFocusDrawerDayItems Metadata => _visibleDayItems;

	public IReadOnlyReactiveProperty<bool> IsDataLoaded => _isDataLoaded;

	public void Dispose()
	{
		_subscriber.Dispose();
		_manualUpdateTrigger.Dispose();
		_isDataLoaded.Dispose();
		_lock.Dispose();
	}
}
