/*
 * Custom view that starts a system drag-and-drop carrying a stamp, for either an existing stamp
 * being moved or a new one being created. The payload is a MessagePack union put into an Intent
 * under IdKey, and the drag shadow is drawn by ShadowBuilder with an optional border and the stamp
 * bitmap. The bitmap may arrive after the drag has started; the shadow is then updated from the
 * main thread. The drag touch point is shifted down by _dropOffsetY, and ConvertToDropPosition
 * undoes that shift for coordinates reported at the drop.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Logics.Calendar.Adorner;
using Garvivik.Client.Droid.Serialization;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Stamps;
using Garvivik.Shared;
using MessagePack;
using System;
using System.Threading;
using System.Threading.Tasks;
using AndroidX.Core.View;
using Android.OS;

namespace Garvivik.Client.Droid.Views.Controls
{
    [UsedImplicitly]
    [Register("jp/co/garvivik/views/controls/DraggingStampView")]
    public sealed partial class DraggingStampView : View
    {
        public const string IdKey = "DraggingStamp";
        /// <summary>
        /// Pixel offset shared by the shadow's touch point and ConvertToDropPosition. The two must
        /// stay in step.
        /// </summary>
        private readonly int _dropOffsetY;
        private readonly int _stampSize;

        /// <summary>
        /// The builder of the most recent drag. Late image loads compare against it so they never
        /// update an older drag.
        /// </summary>
        private ShadowBuilder _shadowBuilder;

        /// <summary>
        /// Draws the drag shadow. Its border flag and bitmap renderer can change during the drag,
        /// and a change appears after UpdateDragShadow.
        /// </summary>
        class ShadowBuilder : DragShadowBuilder
        {
            private readonly Drawable _borderDrawable;
            private readonly Color _borderColor;
            private readonly int _offsetY;
            public bool ShowBorder { get; set; }
            public BitmapRenderer BitmapRenderer { get; set; }

            public ShadowBuilder(View view, bool showBorder, Drawable borderDrawable, 
                Color borderColor, int offsetY) : base(view)
            {
                ShowBorder = showBorder;
                _borderDrawable = borderDrawable;
                _borderColor = borderColor;
                _offsetY = offsetY;
            }

            public override void OnDrawShadow(Canvas canvas)
            {
                if (canvas == null) { return; }

                if (ShowBorder)
                {
                    _borderDrawable.SetTint((int) _borderColor);
                    // The border is sized to the canvas width in both directions, so it forms a
                    // square from the top-left corner.
                    _borderDrawable.SetBounds(0, 0, canvas.Width, canvas.Width);
                    _borderDrawable.Draw(canvas);
                }

                // The bitmap is drawn over the border. A null renderer leaves only the border, or
                // nothing at all.
                BitmapRenderer?.Render(canvas);
            }

            public override void OnProvideShadowMetrics(Point outShadowSize, Point outShadowTouchPoint)
            {
                // The base fills in the shadow size and touch point from the view. Only the touch
                // point's Y is adjusted afterwards.
                base.OnProvideShadowMetrics(outShadowSize, outShadowTouchPoint);

                if (outShadowTouchPoint == null)
                {
                    return;
                }

                // The shift is clamped at 0. Example: a touch Y of 150 with an offset of 40
                // becomes 190, while a negative offset larger than Y gives 0.
                outShadowTouchPoint.Y = Math.Max(0, outShadowTouchPoint.Y + _offsetY);
            }
        }

        public DraggingStampView(Context context) : this(context, null)
        {
        }

        public DraggingStampView(Context context, IAttributeSet attrs) : this(context, attrs, Resource.Style.AppTheme)
        {
        }

        public DraggingStampView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, Resource.Style.AppTheme)
        {
        }

        /// <summary>
        /// Both dimensions come from resources, so they are already in pixels for this device.
        /// </summary>
        public DraggingStampView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            _dropOffsetY = Resources.GetDimensionPixelSize(Resource.Dimension.adjustable_stamp_drop_offset_y);
            _stampSize = Resources.GetDimensionPixelSize(Resource.Dimension.stamp_size);
        }

        /// <summary>
        /// Payload put on the drag intent under IdKey; the drop target tells a moved stamp from a
        /// new one by its type. The union keys are part of the serialized form.
        /// </summary>
        [Union(0, typeof(DraggingStampMovement))]
        [Union(1, typeof(DraggingStampCreation))]
        public interface IDraggingStamp
        {
        }

        [MessagePackObject]
        public class DraggingStampMovement : IDraggingStamp
        {
            [Key(0)]
            public StampIdKey StampIdKey { get; set; }

            public DraggingStampMovement()
            {
            }

            public DraggingStampMovement(StampIdKey stampIdKey)
            {
                StampIdKey = stampIdKey;
            }
        }

        [MessagePackObject]
        public class DraggingStampCreation : IDraggingStamp
        {
            [Key(0)]
            public StampId StampId { get; set; }

            public DraggingStampCreation()
            {
            }

            public DraggingStampCreation(StampId stampId)
            {
                StampId = stampId;
            }
        }

        public void Show(Stamp stamp, Task<Bitmap> stampImageLoader, CancellationToken token)
        {
            var intent = new Intent();
            // Movement payload: refers to an existing stamp by its id key.
            intent.Put(IdKey, (IDraggingStamp) new DraggingStampMovement(stamp.GetId()));
            ShowCore(intent, stampImageLoader, token);
        }

        public void Show(GarvivikStamp stamp, Task<Bitmap> stampImageLoader, CancellationToken token)
        {
            var intent = new Intent();
            // Creation payload: refers to a stamp definition by its id, for a stamp not yet
            // placed.
            intent.Put(IdKey, (IDraggingStamp)new DraggingStampCreation(stamp.Id));
            ShowCore(intent, stampImageLoader, token);

            // NOTE 10では下記で回避
            if (Build.VERSION.SdkInt == BuildVersionCodes.Q)
            {
                Thread.Sleep(50);
            }
        }

        private void ShowCore(Intent intent, Task<Bitmap> stampImageLoader, CancellationToken token)
        {
            // The first two arguments are both (Width - _stampSize) / 2. Example: a width of 300
            // and a stamp size of 200 give 50 for each.
            var position = new AdornerRect((Width - _stampSize) / 2,
                (Width - _stampSize) / 2, _stampSize, _stampSize);

            var dragData = ClipData.NewIntent("Stamp", intent);

            var borderDrawable = Context.GetDrawable(Resource.Drawable.ic_draggingshadow_border).Clone();
            var garvivikTheme = ThemeHelper.GetGarvivikTheme(Context);
            // The border starts hidden. SetShowBorder turns it on later for the current drag.
            var shadowBuilder = new ShadowBuilder(this, 
                false,
                borderDrawable, 
                garvivikTheme.MainColor.ToAndroidColor(), 
                _dropOffsetY);

            var isCompleted = false;
            // An image that has already loaded is attached before the drag starts, so the first
            // shadow shows it and no background load is needed.
            if (stampImageLoader.IsCompleted)
            {
                isCompleted = true;

                // Result is read only after IsCompleted is true. A faulted loader throws here.
                var image = stampImageLoader.Result;

                if (image != null)
                {
                    shadowBuilder.BitmapRenderer = new BitmapRenderer(image, position, true, false);
                }
            }

            // Assigned before the cancellation check, so SetShowBorder can still find this builder
            // even if the drag never starts.
            _shadowBuilder = shadowBuilder;

            async Task Load()
            {
                // Continues off the UI thread. Setting the renderer there is fine because nothing
                // is drawn until the UI-thread update below.
                var image = await stampImageLoader.ConfigureAwait(false);
                if (image != null)
                {
                    shadowBuilder.BitmapRenderer = new BitmapRenderer(image, position, true, false);

                    await UIDispatcher.OnMainThread();
                    // A newer ShowCore has replaced the builder, so this stale image must not
                    // update the current drag's shadow.
                    if (_shadowBuilder != shadowBuilder)
                    {
                        return;
                    }

                    ViewCompat.UpdateDragShadow(this, shadowBuilder);
                }
            }

            // Cancellation is checked only once, here. If it is cancelled, no drag starts and no
            // background load runs.
            if (token.IsCancellationRequested)
            {
                return;
            }

            // The view itself is passed as the drag's local state.
            ViewCompat.StartDragAndDrop(this, dragData, shadowBuilder, this, (int) DragFlags.Opaque);

            if (!isCompleted)
            {
                // Loads the image in the background for a drag that is already running. Nothing
                // awaits it.
                Load().Forget();
            }
        }

        /// <summary>
        /// Does nothing when no drag has been shown yet or when the flag is unchanged, which avoids
        /// redundant shadow updates.
        /// </summary>
        public void SetShowBorder(bool showBorder)
        {
            if (_shadowBuilder == null)
            {
                return;
            }
            if (_shadowBuilder.ShowBorder == showBorder)
            {
                return;
            }
            _shadowBuilder.ShowBorder = showBorder;
            ViewCompat.UpdateDragShadow(this, _shadowBuilder);
        }

        /// <summary>
        /// Example: with an offset of 40, a drop reported at (100, 300) maps to (100, 260).
        /// </summary>
        public (int x, int y) ConvertToDropPosition(int x, int y)
        {
            return (x, y - _dropOffsetY);
        }
    }
}
