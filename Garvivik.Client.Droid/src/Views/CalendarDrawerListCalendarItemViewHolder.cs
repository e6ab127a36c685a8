/*
 * Renders one calendar entry, either a schedule or a task, as a RecyclerView row, and hosts a
 * nested horizontal pager of attachment thumbnails. The Bind overloads first pick the icon view,
 * then fill the text fields, build the reminder and location icon strip, feed images to the nested
 * Adapter and start an async stamp-image load. Clicks on thumbnails go from the inner ViewHolder
 * through the Adapter's subject to this holder's AttachmentFileSelected stream. In-flight
 * thumbnail and stamp loads are cancelled through SerialDisposables whenever the holder is
 * rebound. IsSameSchedule and IsSameTask compare the same fields the matching Bind displays.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Widget;
using AndroidX.Annotations;
using AndroidX.RecyclerView.Widget;
using static Garvivik.Client.Droid.Views.Helpers.ViewHelper;
using static Garvivik.Client.Droid.Views.Helpers.ColorExtensions;
using static Garvivik.Client.Droid.Views.Helpers.ThemeHelper;
using ViewState = Android.Views.ViewStates;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using static Garvivik.Client.Droid.Views.Controls.CalendarDrawer;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Reactive;
using Garvivik.Shared.Linq;
using AColor = Android.Graphics.Color;
using Garvivik.Client.Droid.Graphics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Procedures.Attachment;
using AHandler = Android.OS.Handler;
using ALooper = Android.OS.Looper;
using System.Threading;

namespace Garvivik.Client.Droid.Views
{
    public class CalendarDrawerListCalendarItemViewHolder : RecyclerViewViewHolder
    {
        /// <summary>
        /// Pages attachment thumbnails one per screen-wide item. Every page uses the same height,
        /// derived from the tallest image ratio in the current list.
        /// </summary>
        public class Adapter : CleanableRecyclerViewAdapter, IAttachmentAdapter
        {
            private readonly Subject<AttachmentFileSelectedArgs> _attachmentFileSelected = new();
            public IObservable<AttachmentFileSelectedArgs> AttachmentFileSelected => _attachmentFileSelected;

            /// <summary>
            /// Starts empty, so ItemCount is 0 until UpdateItems is called.
            /// </summary>
            private IReadOnlyList<AttachmentFileListItem> _items = Array.Empty<AttachmentFileListItem>();
            /// <summary>
            /// Replaced by a fresh Lazy on every UpdateItems, so the height always matches the list
            /// that is being bound.
            /// </summary>
            private Lazy<int> _height;
            private readonly int _targetWidth;

            private RecyclerView? _recyclerView;

            public Adapter(ILifecycleOwner owner, int width) : base(owner)
            {
                // The height is computed on first bind from the items present at that moment.
                // UpdateItems recomputes it for each new list, and all pages in this strip share it.
                _targetWidth = width;
                _height = new(() => DetermineHeight(_items, width));
            }

            public void SetupWithRecyclerView(RecyclerView recyclerView)
            {
                _recyclerView = recyclerView;
                recyclerView.SetAdapter(this);
            }

            public override int ItemCount => _items.Count;

            /// <summary>
            /// The old list must be captured before _items is replaced, because DiffUtil needs both
            /// lists to produce move, insert and remove notifications.
            /// </summary>
            public void UpdateItems(IReadOnlyList<AttachmentFileListItem> newItems)
            {
                var oldItems = _items;
                // -1 means no bind has read the height yet, so no visible page can be showing a
                // stale height.
                var oldHeight = _height.IsValueCreated ? _height.Value : -1;
                var diffResult = DiffUtil.CalculateDiff(new AttachmentFileListItemDiffCallBack(ref oldItems, ref newItems));
                _items = newItems;
                _height = new(() => DetermineHeight(_items, _targetWidth));

                diffResult.DispatchUpdatesTo(this);
                // Because of the short-circuit, the new height is only computed when an old one
                // existed. If it changed, every page is rebound so SetHeight applies it. Pages
                // showing the same file are not reloaded, because LoadAttachmentFileAsync skips a
                // repeated id.
                if (oldHeight >= 0 && oldHeight != _height.Value) NotifyItemRangeChanged(0, _items.Count);
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(AViewGroup parent, int viewType)
            {
                var vh = new ViewHolder(this, parent);
                // The position and _items are read at click time, not at creation time, so the
                // event always carries the holder's current position and the current list.
                vh.ItemView.Click += (sender, e) => _attachmentFileSelected.OnNext(new AttachmentFileSelectedArgs(vh.AdapterPosition, _items, vh.Thumbnail));
                return vh;
            }

            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                var vh = (ViewHolder)holder;
                var item = _items[position];
                // The load is fire-and-forget, and binding continues without waiting for the
                // image.
                vh.LoadAttachmentFileAsync(item).Forget();
                vh.SetHeight(_height.Value);
            }

            /// <summary>
            /// Worked example at width 1080: base 540. Images 1200x800 (ratio 0.667) and 1200x1600
            /// (ratio 1.333) give a max of 1.333, which is capped at 1, so the height is 540. With
            /// only the first image it is 360. A missing dimension counts as 1, and a null or empty
            /// list gives 0.
            /// </summary>
            private static int DetermineHeight(IReadOnlyList<AttachmentFileListItem>? attachments, int targetWidth)
            {
                if (attachments == null || attachments.IsEmpty()) return 0;

                float baseScale = targetWidth * 0.5f;
                // The height-to-width ratio is capped at 1, so no page is ever taller than half
                // the target width.
                float attachmentScale = MathF.Min(1, attachments.Max(x => (x.ImageHeight ?? 1f) / (x.ImageWidth ?? 1f)));

                return (int)(baseScale * attachmentScale);
            }

            public void ScrollToLast()
            {
                _recyclerView?.SmoothScrollToPosition(ItemCount - 1);
            }

            /// <summary>
            /// One thumbnail page. It remembers the id it last loaded so that rebinding the same
            /// file does not start a new load.
            /// </summary>
            public class ViewHolder : RecyclerViewViewHolder
            {
                public ImageView Thumbnail { get; }

                private readonly SerialDisposable _attachmentFileCancellation = new();
                private ClientAttachmentFileId? _attachmentFileId;

                public ViewHolder(ILifecycleOwner owner, AViewGroup parent) : base(owner, parent, Resource.Layout.calendar_item_attachment)
                {
                    // The thumbnail is looked up by the platform icon id inside the
                    // calendar_item_attachment layout.
                    Thumbnail = ItemView.FindById<ImageView>(Android.Resource.Id.Icon);
                }

                public async System.Threading.Tasks.Task LoadAttachmentFileAsync(AttachmentFileListItem item)
                {
                    if (item == null) return;
                    // Avoids reloading when the same item is rebound, for example after a height
                    // change triggers NotifyItemRangeChanged.
                    if (_attachmentFileId == item.AttachmentFileId) return;

                    // The id is recorded before awaiting, so a second bind of the same file during
                    // the load returns early.
                    _attachmentFileId = item.AttachmentFileId;

                    var cts = new CancellationTokenSource();
                    // Assigning a new disposable to a SerialDisposable disposes the previous one,
                    // which cancels the earlier load's token. A recycled holder therefore stops
                    // loading the file it showed before.
                    _attachmentFileCancellation.Disposable = Disposable.Create(() => cts.Cancel());

                    await Client.Droid.Views.Helpers.AttachmentFileHelper.LoadAttachmentFileAsync(Thumbnail, item, ImageResizeMode.FitInside, cts.Token);
                }

                public void SetHeight(int height)
                {
                    // Reassigning LayoutParameters, rather than only mutating them, makes the view
                    // request a new layout with the height.
                    var layoutParams = ItemView.LayoutParameters;
                    layoutParams.Height = height;
                    ItemView.LayoutParameters = layoutParams;
                }
            }
        }

        /// <summary>
        /// Holds the subscription that forwards the adapter's thumbnail clicks. It is replaced or
        /// cleared on every BindImages.
        /// </summary>
        private readonly SerialDisposable _imageDisposable;
        /// <summary>
        /// Holds the cancellation for the current stamp-image load.
        /// </summary>
        private readonly SerialDisposable _stampDisposable;
        private readonly bool _isBindImages;
        private readonly Adapter _adapter;
        private readonly Subject<AttachmentFileSelectedArgs> _attachmentFileSelected = new();
        /// <summary>
        /// The device's real screen width in pixels, read once and shared by every holder. It
        /// becomes the adapter's target width and therefore the base of every thumbnail height.
        /// </summary>
        static readonly Lazy<int> _width = new Lazy<int>(() => {
            var wm = Android.App.Application.Context.GetSystemService(Android.Content.Context.WindowService).JavaCast<Android.Views.IWindowManager>();
            var display = new DisplayMetrics();
            wm.DefaultDisplay.GetRealMetrics(display);
            return display.WidthPixels;
        });

        private ImageView ScheduleIconView { get; }
        private ImageView TaskIconView { get; }
        private ImageView StampIconView { get; }
        private TextView TitleView { get; }
        private ClippingTextView DescriptionView { get; }
        private TextView StartsAtView { get; }
        private TextView EndsAtView { get; }
        private TextView LocationView { get; }
        private TextView AttributesView { get; }
        private RecyclerView AttachmentsView { get; }
        private AView TaskIconClickableArea { get; }
        private ScrollingPagerIndicator AttachmentsIndicatorView { get; }
        /// <summary>
        /// Null until UseScheduleIcon or UseTaskIcon runs. Until then Icon, IconTintList and
        /// SetIconResource have no effect.
        /// </summary>
        private ImageView? IconView { get; set; }

        public string Title
        {
            get => TitleView.Text ?? "";
            set => TitleView.Text = value;
        }

        public Drawable? Icon
        {
            get => IconView?.Drawable;
            set => IconView?.SetImageDrawable(value);
        }

        public Android.Content.Res.ColorStateList? IconTintList
        {
            get => IconView?.ImageTintList;
            set
            {
                if (IconView == null) return;
                IconView.ImageTintList = value;
            }
        }

        public string Description
        {
            get => DescriptionView.Text ?? "";
            set => DescriptionView.Text = value;
        }

        public string StartsAt
        {
            get => StartsAtView.Text ?? "";
            set => StartsAtView.Text = value;
        }

        public string EndsAt
        {
            get => EndsAtView.Text ?? "";
            set => EndsAtView.Text = value;
        }

        public string Location
        {
            get => LocationView.Text ?? "";
            set
            {
                LocationView.Text = value;
                // A null or empty location hides the view instead of leaving a blank line.
                LocationView.Visibility = (!string.IsNullOrEmpty(value)).ToViewState();
            }
        }

        public IObservable<AttachmentFileSelectedArgs> AttachmentFileSelected => _attachmentFileSelected;

        public Java.Lang.ICharSequence? AttributesFormatted
        {
            get => AttributesView.TextFormatted;
            set
            {
                AttributesView.TextFormatted = value;
                // A null or zero-length value hides the attributes line.
                AttributesView.Visibility = ((value?.Length() ?? 0) > 0).ToViewState();
            }
        }

        /// <summary>
        /// Forwards to the clickable area, which is only visible after UseTaskIcon, so schedules
        /// never raise this event.
        /// </summary>
        public event EventHandler TaskIconClick
        {
            add => TaskIconClickableArea.Click += value;
            remove => TaskIconClickableArea.Click -= value;
        }

        public CalendarDrawerListCalendarItemViewHolder(ILifecycleOwner owner, AViewGroup parent, bool isBindImages) : base(owner, parent, Resource.Layout.calendar_item)
        {
            // Both SerialDisposables are registered with LifetimeCleanable, so any pending load or
            // subscription is released with the holder's lifetime.
            _imageDisposable = new SerialDisposable().AddTo(LifetimeCleanable);
            _stampDisposable = new SerialDisposable().AddTo(LifetimeCleanable);
            this.ScheduleIconView = this.ItemView.FindById<ImageView>(Resource.Id.calendar_item_schedule_icon);
            this.TaskIconView = this.ItemView.FindById<ImageView>(Resource.Id.calendar_item_task_icon);
            this.StampIconView = this.ItemView.FindById<ImageView>(Resource.Id.calendar_item_stamp);
            this.TitleView = this.ItemView.FindById<TextView>(Resource.Id.calendar_item_title);
            this.DescriptionView = this.ItemView.FindById<ClippingTextView>(Resource.Id.calendar_item_description);
            this.StartsAtView = this.ItemView.FindById<TextView>(Resource.Id.calendar_item_starts_at);
            this.EndsAtView = this.ItemView.FindById<TextView>(Resource.Id.calendar_item_ends_at);
            this.LocationView = this.ItemView.FindById<TextView>(Resource.Id.calendar_item_location);
            this.AttributesView = this.ItemView.FindById<TextView>(Resource.Id.calendar_item_attributes);
            this.AttachmentsView = this.ItemView.FindById<RecyclerView>(Resource.Id.calendar_item_attachments);
            this.TaskIconClickableArea = this.ItemView.FindById<AView>(Resource.Id.task_icon_clickable_area);
            this.AttachmentsIndicatorView = this.ItemView.FindById<ScrollingPagerIndicator>(Resource.Id.calendar_item_attachments_indicator);
            _isBindImages = isBindImages;

            // The attachment pager is only configured when images are requested. Otherwise
            // _adapter stays unset and BindImages returns immediately.
            if (_isBindImages)
            {
                // A horizontal linear layout combined with PagerSnapHelper makes the thumbnails
                // scroll and settle one page at a time.
                AttachmentsView.SetLayoutManager(new LinearLayoutManager(parent.Context, LinearLayoutManager.Horizontal, false));
                var snapHelper = new PagerSnapHelper();
                snapHelper.AttachToRecyclerView(AttachmentsView);

                _adapter = new(this, _width.Value);
                _adapter.SetupWithRecyclerView(AttachmentsView);
            }
        }

        /// <summary>
        /// The two icon modes differ in which view is visible and which one IconView points at, so
        /// the tint set afterwards lands on the right view.
        /// </summary>
        public void UseScheduleIcon()
        {
            ScheduleIconView.Visibility = ViewState.Visible;
            TaskIconView.Visibility = ViewState.Gone;
            TaskIconClickableArea.Visibility = ViewState.Gone;

            IconView = ScheduleIconView;
        }

        public void UseTaskIcon(bool hasCheck)
        {
            ScheduleIconView.Visibility = ViewState.Gone;
            TaskIconView.Visibility = ViewState.Visible;
            TaskIconClickableArea.Visibility = ViewState.Visible;

            IconView = TaskIconView;
            // Task mode also picks the drawable: a done icon when hasCheck is true, otherwise the
            // plain task icon.
            SetIconResource(hasCheck ? Resource.Drawable.ic_calendar_task_done : Resource.Drawable.ic_calendar_task);
        }

        public void SetIconResource([DrawableRes] int resId)
        {
            IconView?.SetImageResource(resId);
        }

        /// <summary>
        /// Each icon is encoded as a single space carrying an image span, so the text is 1
        /// character for one icon and 3 characters (icon, separator, icon) for both.
        /// </summary>
        public void SetAttributes(bool hasReminder, string? location)
        {
            var builder = new SpannableStringBuilder();

            if (hasReminder)
            {
                // Mutate keeps the bounds and tint set below from changing other users of the same
                // drawable resource.
                var drawable = ItemView.Context.GetDrawable(Resource.Drawable.ic_calendar_reminder)!.Mutate();
                // The drawable's intrinsic size is passed through ViewHelper.Fit with the text
                // size, and the icon is tinted with the text colors, so it blends into the line.
                var size = ViewHelper.Fit(new Size(drawable.IntrinsicWidth, drawable.IntrinsicHeight), (int)AttributesView.TextSize);
                drawable.SetBounds(0, 0, size.Width, size.Height);
                drawable.SetTintList(AttributesView.TextColors);

                var span = new VerticalCenterImageSpan(drawable, null);
                builder.Append(" ", span, SpanTypes.ExclusiveExclusive);
            }

            if (!string.IsNullOrEmpty(location))
            {
                // The separator is only added when a reminder icon precedes the location icon.
                if (builder.Length() > 0) builder.Append(" ");

                var drawable = ItemView.Context.GetDrawable(Resource.Drawable.ic_calendar_schedule_location)!.Mutate();
                var size = ViewHelper.Fit(new Size(drawable.IntrinsicWidth, drawable.IntrinsicHeight), (int)AttributesView.TextSize);
                drawable.SetBounds(0, 0, size.Width, size.Height);
                drawable.SetTintList(AttributesView.TextColors);

                var span = new VerticalCenterImageSpan(drawable, null);
                builder.Append(" ", span, SpanTypes.ExclusiveExclusive);
            }

            AttributesFormatted = SpannedString.ValueOf(builder);
            // Location is set after the icons, so the location text view's visibility also follows
            // the null or empty check.
            Location = location;
        }

        public void Bind(ISchedule schedule, Garvivik.Shared.UserDate sectionDate)
        {
            // UseScheduleIcon must come first, because IconTintList writes to whichever view
            // IconView points at.
            UseScheduleIcon();
            Title = schedule.Title;
            IconTintList = schedule.GetColor().ToColorStateList();
            // Start and end times are clipped to the section's day. A schedule from 22:00 Monday
            // to 02:00 Tuesday shows 22:00–23:59 under Monday and 00:00–02:00 under Tuesday.
            // All-day entries show the all-day label and an empty end.
            StartsAt = schedule.IsAllday ? ItemView.Context.GetString(Resource.String.calendar_allday) : schedule.Term.StartsAt.Date == sectionDate ? schedule.Term.StartsAt.ToTimeString() : "00:00";
            EndsAt = schedule.IsAllday ? "" : schedule.Term.EndsAt.Date == sectionDate ? schedule.Term.EndsAt.ToTimeString() : "23:59";
            Description = schedule.Comment;
            SetAttributes(schedule.HasReminder, schedule.Location);
            BindImages(schedule.Images);

            // Schedules that do not implement IStampSchedule pass null, which hides the stamp.
            BindStamp((schedule as IStampSchedule)?.Stamp);
        }

        /// <summary>
        /// Compares every value that Bind(ISchedule) displays. Images match only when their ids
        /// appear in the same order. The stamp id comparison yields null for non-stamp schedules,
        /// so two non-stamp schedules are treated as equal on that field.
        /// </summary>
        public static bool IsSameSchedule(ISchedule oldSchedule, ISchedule newSchedule)
        {
            return oldSchedule.Title == newSchedule.Title &&
                oldSchedule.GetColor() == newSchedule.GetColor() &&
                oldSchedule.IsAllday == newSchedule.IsAllday &&
                oldSchedule.Term.StartsAt == newSchedule.Term.StartsAt &&
                oldSchedule.Term.EndsAt == newSchedule.Term.EndsAt &&
                oldSchedule.Comment == newSchedule.Comment &&
                oldSchedule.HasReminder == newSchedule.HasReminder &&
                oldSchedule.Location == newSchedule.Location &&
                oldSchedule.Images.Select(x => x.Id).SequenceEqual(newSchedule.Images.Select(x => x.Id)) &&
                (oldSchedule as IStampSchedule)?.Stamp.StampId == (newSchedule as IStampSchedule)?.Stamp.StampId;
        }

        public void Bind(ITermedTask task, Garvivik.Shared.UserDate sectionDate)
        {
            UseTaskIcon(task.HasFinished);
            Title = task.Title;
            IconTintList = task.Color.ToColorStateList();
            StartsAt = task.IsAllday ? ItemView.Context.GetString(Resource.String.calendar_allday) : task.Term.StartsAt.Date == sectionDate ? task.Term.StartsAt.ToTimeString() : "00:00";
            EndsAt = task.IsAllday ? "" : task.Term.EndsAt.Date == sectionDate ? task.Term.EndsAt.ToTimeString() : "23:59";
            Description = task.Comment;
            SetAttributes(task.HasReminder, task.Location);
            BindImages(task.Images);
            BindStamp(null); // tasks don't have stamp atm
        }

        /// <summary>
        /// Same idea as IsSameSchedule, with no stamp. It adds HasFinished, because that value
        /// picks the done or plain task icon.
        /// </summary>
        public static bool IsSameTask(ITermedTask oldTask, ITermedTask newTask)
        {
            return oldTask.HasFinished == newTask.HasFinished &&
                oldTask.Title == newTask.Title &&
                oldTask.Color == newTask.Color &&
                oldTask.IsAllday == newTask.IsAllday &&
                oldTask.Term.StartsAt == newTask.Term.StartsAt &&
                oldTask.Term.EndsAt == newTask.Term.EndsAt &&
                oldTask.Comment == newTask.Comment &&
                oldTask.HasReminder == newTask.HasReminder &&
                oldTask.Location == newTask.Location &&
                oldTask.Images.Select(x => x.Id).SequenceEqual(newTask.Images.Select(x => x.Id));
        }

        private void BindImages(IReadOnlyList<AttachmentFile> images)
        {
            if (!_isBindImages) return;
            if (_adapter == null) return;

            // The indicator is detached before the items change, so it does not track the previous
            // list while the pager is updated.
            AttachmentsIndicatorView.DetachFromPager();
            UpdateAttachmentItems(images);

            if (images.Any())
            {
                // Replacing the SerialDisposable's content drops the previous subscription, so
                // each click is forwarded once even after many rebinds.
                _imageDisposable.Disposable = _adapter.AttachmentFileSelected.SubscribeWeak(x => _attachmentFileSelected.OnNext(x));
                AttachmentsView.Visibility = ViewState.Visible;

                var color = ItemView.Context.GetGarvivikTheme().MainColor.ToAndroidColor();
                AttachmentsIndicatorView.DotColor = color;
                // Both dot colors use the theme's main color.
                AttachmentsIndicatorView.SelectedDotColor = color;
                AttachmentsIndicatorView.AttachToRecyclerView(AttachmentsView);
                AttachmentsIndicatorView.Visibility = ViewState.Visible;
            }
            else
            {
                // With no images, the click subscription is released and both the pager and the
                // indicator are hidden.
                _imageDisposable.Disposable = null;
                AttachmentsView.Visibility = ViewState.Gone;
                AttachmentsIndicatorView.Visibility = ViewState.Gone;
            }
        }

        private void BindStamp(Stamp? stamp)
        {
            // Each non-null stamp gets a new token. Assigning it cancels any load still running
            // for the previously bound stamp.
            if (stamp is not null)
            {
                var cts = new CancellationTokenSource();
                _stampDisposable.Disposable = Disposable.Create(() => cts.Cancel());

                // The old bitmap is cleared right away, so a recycled row does not show the
                // previous stamp while the new one loads.
                StampIconView.SetImageResource(0);
                StampIconView.Visibility = ViewState.Visible;

                LoadAsync(cts.Token).ForgetAllowingToBeCancelled();
            }
            else
            {
                _stampDisposable.Disposable = null;

                StampIconView.SetImageResource(0);
                StampIconView.Visibility = ViewState.Gone;
            }

            async System.Threading.Tasks.Task LoadAsync(CancellationToken token)
            {
                var bitmap = await StampHelper.LoadImageAsync(stamp!, StampUsage.CalendarDrawerSchedule, null);

                // The token is checked after the load and again after switching to the main
                // thread. A rebind in either window cancels it, and the stale bitmap must not
                // replace the new stamp.
                if (token.IsCancellationRequested) return;

                await UIDispatcher.OnMainThread();

                if (token.IsCancellationRequested) return;

                StampIconView.SetImageBitmap(bitmap);
            }
        }

        private void UpdateAttachmentItems(IReadOnlyList<AttachmentFile> images)
        {
            IReadOnlyList<AttachmentFileListItem> GetAttachmentFileListItems() => images.ConvertAll(x => x.ToAttachmentFileListItem());

            // A null or empty list sends the adapter an empty array. Any other list is converted
            // item by item. If the adapter is not set, nothing happens.
            _adapter?.UpdateItems(images is null or { Count: 0 } ?
                Array.Empty<AttachmentFileListItem>() :
                GetAttachmentFileListItems());
        }
    }
}
