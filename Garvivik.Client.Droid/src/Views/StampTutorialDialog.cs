/*
 * Shows a full-screen tutorial dialog for one stamp. Create packs the stamp id into the fragment
 * arguments. Each ShowAsync/ShowNowAsync overload shows the dialog tagged with the type's full
 * name and returns a task that completes once the dialog's show event has run. That show handler
 * reads the arguments back, loads the stamp image into three image views and sets an
 * ArrowLineDrawable as the container background. The drawable draws an arrow from the first image
 * to the third and a circle around each of the three, and tapping the dialog view dismisses it.
 */
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Annotations;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Java.Interop;
using Garvivik.Client.Droid.Serialization;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Stamps;
using Garvivik.Shared;
using MessagePack;
using System;
using System.Reactive;
using System.Threading.Tasks;

namespace Garvivik.Client.Droid.Views
{
	[Android.App.Activity(Theme = "@style/AppTheme.NoActionBar.TransparentBack", Label = "", ScreenOrientation = ScreenOrientation.Behind)]
	public class StampTutorialDialog : DialogFragment, IGarvivikDialog, IAvoidNotAttachedFragment
	{
		#region Private fields

		/// <summary>
		/// Completed from the dialog's ShowEvent handler, so every caller of GetShowAwaiter gets
		/// the same task, which finishes on the first show and never on dismissal.
		/// </summary>
		private readonly TaskCompletionSource<Unit> _showEventSource = new TaskCompletionSource<Unit>();

		#endregion

		#region Public methods

		public Android.Content.Context Context => base.Context;

		public FragmentActivity Activity => base.Activity;

		/// <summary>
		/// Yields null rather than base.Resources whenever ViewHelper.IsAttached reports the
		/// fragment as detached, so callers must handle null.
		/// </summary>
		public Android.Content.Res.Resources Resources => ViewHelper.IsAttached(this, "Fragment がアタッチされていません") ? base.Resources : null;

		/// <summary>
		/// Resolves strings through the application context instead of the fragment, so these
		/// lookups work even while the fragment is detached.
		/// </summary>
		public string GetString([StringRes] int resId)
		{
			return Android.App.Application.Context.GetString(resId);
		}

		public string GetString([StringRes] int resId, params Java.Lang.Object[] formatArgs)
		{
			return Android.App.Application.Context.GetString(resId, formatArgs);
		}

		public string GetText([StringRes] int resId)
		{
			return Android.App.Application.Context.GetText(resId);
		}

		/// <summary>
		/// These sealed overrides only forward to the base class, and the Obsolete attribute makes
		/// callers get a compile warning pointing to the async overloads.
		/// </summary>
		[Obsolete("ShowAsync(AppCompatActivity) または ShowAsync(Fragment) を使用してください。")]
		public sealed override void Show(FragmentManager manager, string tag)
		{
			base.Show(manager, tag);
		}

		[Obsolete("ShowAsync(AppCompatActivity) または ShowAsync(Fragment) を使用してください。")]
		public sealed override int Show(FragmentTransaction transaction, string tag)
		{
			return base.Show(transaction, tag);
		}

		[Obsolete("ShowNowAsync(AppCompatActivity) または ShowNowAsync(Fragment) を使用してください。")]
		public sealed override void ShowNow(FragmentManager manager, string tag)
		{
			base.ShowNow(manager, tag);
		}

		/// <summary>
		/// The returned task completes when the dialog is first shown, not when it is dismissed.
		/// </summary>
		public Task ShowAsync(AppCompatActivity activity)
		{
			base.Show(activity.SupportFragmentManager, this.GetType().FullName);
			return this.GetShowAwaiter();
		}

		public Task ShowNowAsync(AppCompatActivity activity)
		{
			base.ShowNow(activity.SupportFragmentManager, this.GetType().FullName);
			return this.GetShowAwaiter();
		}

		/// <summary>
		/// Sets the calling fragment as target with request code 0, then shows through that
		/// fragment's parent manager, so the dialog sits beside it.
		/// </summary>
		public Task ShowAsync(Fragment fragment)
		{
			base.SetTargetFragment(fragment, 0);
			base.Show(fragment.ParentFragmentManager, this.GetType().FullName);
			return this.GetShowAwaiter();
		}

		public Task ShowNowAsync(Fragment fragment)
		{
			base.SetTargetFragment(fragment, 0);
			base.ShowNow(fragment.ParentFragmentManager, this.GetType().FullName);
			return this.GetShowAwaiter();
		}

		public Task GetShowAwaiter()
		{
			return this._showEventSource.Task;
		}

		/// <summary>
		/// The stamp id travels only in the Arguments bundle, which the show handler reads back, so
		/// an instance made with the bare constructor has no Args to read.
		/// </summary>
		public static StampTutorialDialog Create(StampId stampId)
		{
			return new StampTutorialDialog
			{
				Arguments = new Args
				{
					StampId = stampId
				}.ToBundle(),
			};
		}

		public override Android.App.Dialog OnCreateDialog(Bundle? savedInstanceState)
		{
			var dialog = new Android.App.Dialog(this.RequireContext(), Resource.Style.DialogTheme);
			dialog.SetContentView(Resource.Layout.view_stamp_tutorial);
			// -1 is MATCH_PARENT, so the window fills the screen in both directions.
			dialog.Window.SetLayout(-1, -1);
			// The stamp, images and background are set up only once the dialog is showing. The
			// show task is completed through the dispatcher right after the image load starts and
			// does not wait for it.
			dialog.ShowEvent += (_, __) =>
			{
				dialog.FindViewById(Resource.Id.dialogView).Click += (___, ____) => this.Dismiss();

				var args = FragmentArgs.FromArgument<Args>(base.Arguments);
				var stamp = new GarvivikStamp(args.StampId);

				var image1 = dialog.FindViewById<ImageView>(Resource.Id.image1);
				var image2 = dialog.FindViewById<ImageView>(Resource.Id.image2);
				var image3 = dialog.FindViewById<ImageView>(Resource.Id.image3);
				
				var containerView = dialog.FindViewById(Resource.Id.containerView);
				// The drawable holds the three image views and measures their window positions
				// again on every Draw.
				containerView.Background = new ArrowLineDrawable(
					containerView,
					image1,
					image2,
					image3);

				// Loads one bitmap and assigns it to all three views after returning to the main
				// thread, because the views may only be touched there.
				async Task LoadStampImageAsync()
				{
					var image = await StampHelper.LoadImageAsync(stamp, StampUsage.Tutorial);
					await UIDispatcher.OnMainThread();
					image1.SetImageBitmap(image);
					image2.SetImageBitmap(image);
					image3.SetImageBitmap(image);
				}

				LoadStampImageAsync().Forget();

				UIDispatcher.DispatchAndForget(() => this._showEventSource.SetResult(Unit.Default));
			};

			return dialog;
		}

		#endregion
		

		#region Constructors

		public StampTutorialDialog()
			: base()
		{
		}
		#endregion

		/// <summary>
		/// Stored with MessagePack key 0 under KeyOfSerializedData, which FragmentArgs.FromArgument
		/// reads in the show handler.
		/// </summary>
		[MessagePackObject(false)]
		public class Args : FragmentArgs
		{
			#region Serialized fields

			[Key(0)]
			public StampId StampId { get; set; }

			#endregion

			public Bundle ToBundle()
			{
				var bundle = new Bundle();
				BundleSerializer.Put(bundle, KeyOfSerializedData, this);
				return bundle;
			}
		}

		private class ArrowLineDrawable : Drawable
		{
			#region Private fields

			private readonly View _container;
			private readonly View _fromCircle;
			private readonly View _middleCircle;
			private readonly View _toCircle;

			#endregion


			#region Constructors

			public ArrowLineDrawable(View container, View fromCircle, View middleCircle, View toCircle)
			{
				this._container = container;
				this._fromCircle = fromCircle;
				this._middleCircle = middleCircle;
				this._toCircle = toCircle;
			}

			#endregion
			#region Overrides
			public override int Opacity { get; }
			#endregion

			#region Private methods

			/// <summary>
			/// Gives the view's rectangle in container coordinates, grown by 10dp on every side.
			/// For example, a view at window (120,300) with the container at (20,100), an 80x80
			/// size and a 10dp margin of 20px yields RectF(80,180,200,300).
			/// </summary>
			private RectF GetBounds(View view)
			{
				var mgp = ViewHelper.DipToPixels(10);

				using (ArrayPool.Rent<int>(2, out var _vectorOfView))
				using (ArrayPool.Rent<int>(2, out var _vectorOfContainer))
				{
					view.GetLocationInWindow(_vectorOfView);
					this._container.GetLocationInWindow(_vectorOfContainer);
					var viewOffsetX = _vectorOfView[0] - _vectorOfContainer[0];
					var viewOffsetY = _vectorOfView[1] - _vectorOfContainer[1];

					return new RectF(
						viewOffsetX - mgp,
						viewOffsetY - mgp,
						viewOffsetX + view.Width + mgp,
						viewOffsetY + view.Height + mgp);
				}
			}

			#endregion

			#region Overrides

			public override void Draw(Canvas canvas)
			{
				var arrowLineWidth = ViewHelper.DipToPixels(4);
				var arrowHeadWidth = ViewHelper.DipToPixels(24);
				var arrowHeadLength = ViewHelper.DipToPixels(24);
				var arrowLineMarginFromCircle = ViewHelper.DipToPixels(32);

				canvas.Save();

				var fromCircleBounds = this.GetBounds(this._fromCircle);
				var middleCircleBounds = this.GetBounds(this._middleCircle);
				var toCircleBounds = this.GetBounds(this._toCircle);

				var startsAt = new PointF(fromCircleBounds.CenterX(), fromCircleBounds.CenterY());
				var endsAt = new PointF(toCircleBounds.CenterX(), toCircleBounds.CenterY());

				// Pulls the arrow end back by 32dp along its own direction so the tip stops short
				// of the third center. With start (0,0) and end (100,0), the angle is 0 and the
				// end becomes (68,0).
				var rad = Math.Atan2(endsAt.Y - startsAt.Y, endsAt.X - startsAt.X);
				endsAt.Offset((float)(Math.Cos(rad) * -arrowLineMarginFromCircle),
					(float)(Math.Sin(rad) * -arrowLineMarginFromCircle));

				var arrowPath = CreateArrowPath(
						startsAt,
						endsAt,
						arrowLineWidth,
						arrowHeadWidth,
						arrowHeadLength);

				// Each circle's radius is half the padded bounds width minus 2dp. Subtracting
				// these circles from the arrow cuts the line out wherever it crosses a circle.
				var circlesMarginFromArrow = ViewHelper.DipToPixels(2);

				var circlesPath = new Path();
				circlesPath.AddCircle(fromCircleBounds.CenterX(),
					fromCircleBounds.CenterY(),
					fromCircleBounds.Width() / 2 - circlesMarginFromArrow,
					Path.Direction.Ccw);
				circlesPath.AddCircle(middleCircleBounds.CenterX(),
					middleCircleBounds.CenterY(),
					middleCircleBounds.Width() / 2 - circlesMarginFromArrow,
					Path.Direction.Ccw);
				circlesPath.AddCircle(
					toCircleBounds.CenterX(),
					toCircleBounds.CenterY(),
					toCircleBounds.Width() / 2 - circlesMarginFromArrow,
					Path.Direction.Ccw);
				arrowPath.InvokeOp(circlesPath, Path.Op.Difference);

				// 矢印線を描画
				canvas.DrawPath(arrowPath,
					new Paint(PaintFlags.AntiAlias)
					{
						Color = Color.White
					});

				// 丸の描画準備
				var middleCirclePaint = new Paint(PaintFlags.AntiAlias)
				{
					Color = Color.White,
					StrokeWidth = ViewHelper.DipToPixels(4),
				};
				var toCirclePaint = new Paint(PaintFlags.AntiAlias)
				{
					Color = Color.White,
					StrokeWidth = ViewHelper.DipToPixels(2),
				};

				middleCirclePaint.SetStyle(Paint.Style.Stroke);
				toCirclePaint.SetStyle(Paint.Style.Stroke);
				// Gives the third circle a 2dp ring dashed in alternating 3dp strokes and 3dp
				// gaps.
				toCirclePaint.SetPathEffect(new DashPathEffect(
					new float[]
					{
						ViewHelper.DipToPixels(3),
						ViewHelper.DipToPixels(3),
					}, 0f));

				// 丸を描画
				canvas.DrawCircle(fromCircleBounds.CenterX(),
					fromCircleBounds.CenterY(),
					fromCircleBounds.Width() / 2,
					new Paint(PaintFlags.AntiAlias)
					{
						Color = Color.White
					});
				// The middle circle gets a white fill at 0.3 alpha, with a ring drawn over it
				// next.
				canvas.DrawCircle(middleCircleBounds.CenterX(),
					middleCircleBounds.CenterY(),
					middleCircleBounds.Width() / 2,
					new Paint(PaintFlags.AntiAlias)
					{
						Color = ColorExtensions.SetAlpha(Color.White, 0.3f)
					});
				// The radius is inset by half the stroke width so the 4dp ring stays inside the
				// padded bounds.
				canvas.DrawCircle(middleCircleBounds.CenterX(),
					middleCircleBounds.CenterY(),
					middleCircleBounds.Width() / 2 - middleCirclePaint.StrokeWidth / 2,
					middleCirclePaint);
				canvas.DrawCircle(toCircleBounds.CenterX(),
					toCircleBounds.CenterY(),
					toCircleBounds.Width() / 2 - toCirclePaint.StrokeWidth / 2,
					toCirclePaint);
				canvas.Restore();
			}

			/// <summary>
			/// Builds a seven-point outline along the positive x axis with its tail at the origin,
			/// then rotates and moves it onto startsAt. For a length of 100 with headLength 24,
			/// lineWidth 4 and headWidth 24, the shaft runs from x 0 to 76 at ±2, the head base is
			/// at 76 ±12 and the tip is at 100.
			/// </summary>
			private static Path CreateArrowPath(
				PointF startsAt,
				PointF endsAt,
				float lineWidth,
				float headWidth,
				float headLength)
			{
				var length = Distance(startsAt, endsAt);
				var lineLength = length - headLength;
				var shape = new (float x, float y)[]
					{
						(0, lineWidth / 2),
						(lineLength, lineWidth / 2),
						(lineLength, headWidth / 2),
						(length, 0),
						(lineLength, -headWidth / 2),
						(lineLength, -lineWidth / 2),
						(0, -lineWidth / 2),
					};
				var path = new Path();
				// On an empty path the first LineTo starts from (0,0). The outline is left open,
				// and filling closes it.
				foreach (var (x, y) in shape)
				{
					path.LineTo(x, y);
				}
				var matrix = new Matrix();
				// Rotation is in degrees and is applied about the origin before the translation.
				// Reversing the order would swing the already-moved arrow away from startsAt.
				matrix.SetRotate((float)(Math.Atan2(endsAt.Y - startsAt.Y, endsAt.X - startsAt.X) * 180 / Math.PI));
				matrix.PostTranslate(startsAt.X, startsAt.Y);
				path.Transform(matrix);
				return path;
			}

			private static float Distance(PointF a, PointF b)
			{
				// Gives the Euclidean length of the vector from a to b.
				return new PointF(b.X - a.X, b.Y - a.Y).Length();
			}

			public override void SetAlpha(int alpha)
			{
			}

			public override void SetColorFilter(ColorFilter? colorFilter)
			{
			}

			#endregion
		}
	}
}
