/*
 * Draws a stamp row with name, validity text and color, a reorder handle, a moving state and a
 * thumbnail, for rows that a list reuses for other stamps. Bind first ends the previous stamp's
 * work. It then subscribes to four of the stamp's observables and starts an async thumbnail load.
 * All five registrations go into one SerialDisposable, so the next Bind or detaching from the
 * window ends them together.
 */
using Android.Content;
using Android.Views;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using System.Reactive.Disposables;
using Color = Garvivik.Shared.Media.Color;

namespace Garvivik.Client.Droid.Views
{
	public class StampManagementListItem : TwoLineListItem
	{
		private readonly SerialDisposable _listener = new SerialDisposable();

		public View Container { get; }

		public View ContentArea { get; }

		public View ReorderArea { get; }

		protected override int LayoutResource => Resource.Layout.LayoutStampListItem;

		public StampManagementListItem(Context context)
			: base(context, null)
		{
			Container = this.FindById<View>(Resource.Id.container);
			ContentArea = this.FindById<View>(Resource.Id.content_area);
			ReorderArea = this.FindById<View>(Resource.Id.reorder_area);
		}

		public void Bind(StampManagementViewModel.StampItem stamp)
		{
			// Clearing first stops the previous stamp's updates and cancels its pending thumbnail,
			// so late values from it cannot reach this row.
			_listener.Disposable = null;

			Title = stamp.Name;
			ContentArea.Alpha = stamp.Alpha;

			var validThroughColorRegistry = stamp.ValidThroughColor
				.SubscribeWeakWithLogging(x => DescriptionColors = x.ToColorStateList());

			var validThroughTextRegistry = stamp.ValidThroughText
				.SubscribeWeakWithLogging(x => Description = x);

			var reorderingVisibilityRegistry = stamp.IsReordering
				.SubscribeWeakWithLogging(x => ReorderArea.Visibility = x.ToViewState());

			var movingAppearanceRegistry = stamp.IsMoving
				.SubscribeWeakWithLogging(x => Container.Alpha = x ? 0.5f : 1f);

			var cts = new System.Threading.CancellationTokenSource();
			var ctsRegistry = System.Reactive.Disposables.Disposable.Create(() => cts.Cancel());

			// Clears the recycled row's old image so the previous stamp's thumbnail does not show
			// while the new one loads.
			IconView.SetImageBitmap(null);
			load().Forget();
			async System.Threading.Tasks.Task load()
			{
				if (cts.IsCancellationRequested) return;
				var bitmap = await stamp.GetThumbnailAsync();
				if (bitmap is null) return;
				// Checked again after the await, because the row may have been rebound or detached
				// meanwhile; the load is not stopped, only its result is dropped.
				if (cts.IsCancellationRequested) return;
				IconView.SetImageBitmap(bitmap);
			}
			_listener.Disposable = StableCompositeDisposable.Create(
				validThroughColorRegistry, validThroughTextRegistry, reorderingVisibilityRegistry, movingAppearanceRegistry, ctsRegistry);
		}

		protected override void OnDetachedFromWindow()
		{
			base.OnDetachedFromWindow();
			// After detaching, the row gets no more updates until Bind is called again.
			_listener.Disposable = null;
		}
	}
}
