/*
 * View model for the logged-out introduction screen, which keeps no state. It saves Unit as its
 * serializable data and has nothing to prepare.
 */
using System.Collections.Immutable;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics;
using AndroidX.Annotations;
using static System.Reactive.Unit;

namespace Garvivik.Client.Droid.ViewModels;

/// <summary>
/// ログアウト時の説明というViewの表示動作を提供するViewModelです。携帯用アプリケーションにしか利用できません。
/// </summary>
public class IntroductionViewModel : JsonViewModelBase<System.Reactive.Unit>
{
	public IntroductionViewModel(IViewStateLifecycle lifecycle) : base(lifecycle)
	{
	}

	/// <summary>
	/// Unit carries no data, so saving and restoring this view's state is a no-op.
	/// </summary>
	protected override System.Reactive.Unit GetSerializableData()
	{
		return Default;
	}

	protected override Task PrepareCoreAsync(System.Reactive.Unit data)
	{
		return Task.CompletedTask;
	}
}
