/*
 * Draws a theme row with name, alpha, validity text and an asynchronously loaded thumbnail. Text
 * and alpha are set once per Bind. The thumbnail load is the only pending work, and its
 * cancellation handle sits in a SerialDisposable, so the next Bind or detaching from the window
 * cancels it.
 */
using System.Reactive.Disposables;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Infrastructures;

namespace Garvivik.Client.Droid.Views
{
	public class ThemeManagementListItem : TwoLineListItem
	{
		private readonly SerialDisposable _listener = new SerialDisposable();

		public View Container { get; }

		public View ContentArea { get; }

		public View ReorderArea { get; }

		protected override int LayoutResource => Resource.Layout.LayoutThemeListItem;

		public ThemeManagementListItem(Context context)
			: base(context, null)
		{
			Container = this.FindById<View>(Resource.Id.container);
			ContentArea = this.FindById<View>(Resource.Id.content_area);
			ReorderArea = this.FindById<View>(Resource.Id.reorder_area);
		}

		public void Bind(ThemeManagementViewModel.ThemeItem theme)
		{
			// Cancels the previous theme's pending thumbnail before this theme is shown.
			_listener.Disposable = null;

			Title = theme.Name;
			ContentArea.Alpha = theme.Alpha;
			Description = theme.ValidThroughText;

			var cts = new System.Threading.CancellationTokenSource();
			var ctsRegistry = System.Reactive.Disposables.Disposable.Create(() => cts.Cancel());

			// Clears the reused row's old image while the new thumbnail loads.
			IconView.SetImageBitmap(null);
			load().Forget();
			async System.Threading.Tasks.Task load()
			{
				if (cts.IsCancellationRequested) return;
				var bitmap = await theme.GetThumbnailAsync();
				if (bitmap is null) return;
				// Checked after the await, because the row may have been rebound or detached; the
				// load keeps running and only its result is dropped.
				if (cts.IsCancellationRequested) return;
				IconView.SetImageBitmap(bitmap);
			}

			_listener.Disposable = ctsRegistry;
		}

		protected override void OnDetachedFromWindow()
		{
			base.OnDetachedFromWindow();
			_listener.Disposable = null;
		}
	}
}
