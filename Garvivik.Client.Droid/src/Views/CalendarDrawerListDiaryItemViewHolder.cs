/*
 * Renders one diary entry in a calendar drawer list: a horizontal strip of attachment thumbnails
 * above the body text, with a "read more" button for long bodies and a hint with an edit icon for
 * empty ones. Bind is called for each diary. It refreshes the nested Adapter's items through
 * DiffUtil and re-points the adapter's thumbnail-click stream at the holder's own
 * AttachmentFileSelected subject. The subscription lives in a SerialDisposable, so each Bind
 * replaces the previous diary's subscription, and Cleanup disposes it. IsSame is a static equality
 * check on the fields that Bind renders.
 */
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Java.Lang;
using Garvivik.Client.Droid.Views.Components;
using static Garvivik.Client.Droid.Views.Controls.CalendarDrawer;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// Android カレンダー日記一覧項目用のビューホルダー。
    /// </summary>
    public class CalendarDrawerListDiaryItemViewHolder : RecyclerViewViewHolder
    {
        /// <summary>
        /// Bodies longer than this many characters are cut and followed by "...", with the
        /// read-more button shown.
        /// </summary>
        private const int _maxBodyLength = 1000;

        /// <summary>
        /// Holds the current subscription to the adapter's click stream; assigning a new one
        /// disposes the previous one.
        /// </summary>
        private readonly SerialDisposable
            _imageDisposable;
        private readonly Adapter
            _adapter;
        private readonly Subject<AttachmentFileSelectedArgs>
            _attachmentFileSelected = new Subject<AttachmentFileSelectedArgs>();

        private RecyclerView AttachmentsView { get; }
        private TextView TextView { get; }
        private Button ReadMoreButton { get; }

        public string Text
        {
            // Returns an empty string rather than null when the view has no text.
            get => TextView.Text ?? "";
            set => TextView.Text = value;
        }

        /// <summary>
        /// Handlers are attached directly to the TextView's Click, so removing a handler needs the
        /// same delegate instance.
        /// </summary>
        public event System.EventHandler TextClick
        {
            add { TextView.Click += value; }
            remove { TextView.Click -= value; }
        }

        public event System.EventHandler ReadMoreButtonClick
        {
            add { ReadMoreButton.Click += value; }
            remove { ReadMoreButton.Click -= value; }
        }

        public System.IObservable<AttachmentFileSelectedArgs>
            AttachmentFileSelected => _attachmentFileSelected;

        public CalendarDrawerListDiaryItemViewHolder(
            ILifecycleOwner owner,
            ViewGroup parent)
            : base(owner, parent, Resource.Layout.CalendarDrawerListDiaryItem)
        {
            // Also registered with LifetimeCleanable, so it is disposed with the holder's lifetime
            // as well as in Cleanup.
            _imageDisposable = new SerialDisposable()
                .AddTo(LifetimeCleanable);

            AttachmentsView = ItemView.FindById<RecyclerView>(Resource.Id.AttachmentsView);
            TextView = ItemView.FindById<TextView>(Resource.Id.TextView);
            ReadMoreButton = ItemView.FindById<Button>(Resource.Id.ReadMoreButton);

            AttachmentsView.SetLayoutManager(
                new LinearLayoutManager(
                    AttachmentsView.Context,
                    (int)Orientation.Horizontal,
                    reverseLayout: false));
            AttachmentsView.AddItemDecoration(
                new SpacingItemDecoration(
                    Orientation.Horizontal,
                    AttachmentsView.Resources.GetDimensionPixelOffset(
                        Resource.Dimension.small_margin)));

            // The holder itself is passed as the adapter's lifecycle owner.
            _adapter = new Adapter(this);
            _adapter.SetupWithRecyclerView(AttachmentsView);
            AttachmentsView.SetAdapter(_adapter);
        }

        public override void Cleanup()
        {
            base.Cleanup();
            // Disposing the SerialDisposable also disposes whatever subscription Bind last
            // assigned.
            _imageDisposable?.Dispose();
        }

        public void Bind(Diary diary)
        {
            // A null diary yields a null image list, which UpdateAttachmentItems turns into an
            // empty list.
            UpdateAttachmentItems(diary?.Images);

            if (diary?.Images.Any() == true)
            {
                // The adapter's event is re-emitted with the same index and thumbnail, but with a
                // list built from this diary's images. Because the lambda captures this diary,
                // rebinding must replace the subscription.
                _imageDisposable.Disposable = _adapter
                    .AttachmentFileSelected
                    .Subscribe(x => _attachmentFileSelected.OnNext(
                        new AttachmentFileSelectedArgs(
                            x.Index,
                            diary.Images.ConvertAll(y => y.ToAttachmentFileListItem()),
                            x.ImageView)));

                AttachmentsView.Visibility = ViewStates.Visible;
            }
            else
            {
                // Setting null disposes the previous diary's subscription, so clicks cannot report
                // a stale diary.
                _imageDisposable.Disposable = null;
                AttachmentsView.Visibility = ViewStates.Gone;
            }

            var text = diary?.Body;

            if (string.IsNullOrEmpty(text))
            {
                // The grey color is set before the icon is tinted, because SetTintList reads
                // TextView.TextColors.
                TextView.SetTextColor(KnownColors.LightBlack.ToAndroidColor());

                // The trailing space keeps a gap between the hint text and the icon appended
                // below.
                var spanText = new SpannableStringBuilder(
                    ItemView.Context.GetString(Resource.String.CalendarDrawerListDiaryItemViewHolder_Hint) + " ");
                var drawable = ItemView
                    .Context
                    .GetDrawable(Resource.Drawable.ic_edit)
                    .Mutate();
                // Scales the icon's intrinsic size against the text size so the icon matches the
                // line height.
                var size = ViewHelper.Fit(
                    new Size(drawable.IntrinsicWidth, drawable.IntrinsicHeight),
                    (int)TextView.TextSize);

                drawable.SetBounds(0, 0, size.Width, size.Height);
                drawable.SetTintList(TextView.TextColors);
                // The appended space is drawn as the icon through the image span.
                spanText.Append(
                    " ",
                    new VerticalCenterImageSpan(drawable),
                    SpanTypes.ExclusiveExclusive);

                TextView.TextFormatted = spanText;
                ReadMoreButton.Visibility = ViewStates.Gone;
            }
            else if (text.Length > _maxBodyLength)
            {
                // For example, a 1,500-character body shows its first 1,000 characters followed by
                // "...".
                Text = text.Substring(0, _maxBodyLength) + "...";
                TextView.SetTextColor(KnownColors.Black.ToAndroidColor());
                ReadMoreButton.Visibility = ViewStates.Visible;
            }
            else
            {
                Text = text;
                TextView.SetTextColor(KnownColors.Black.ToAndroidColor());
                ReadMoreButton.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Two diaries count as the same when id, date, body and the ordered list of image ids all
        /// match. Other image properties are not compared.
        /// </summary>
        public static bool IsSame(Diary oldDiary, Diary newDiary)
        {
            return oldDiary.Id == newDiary.Id
                && oldDiary.Date == newDiary.Date
                && oldDiary.Body == newDiary.Body
                && oldDiary.Images.Select(x => x.Id).SequenceEqual(newDiary.Images.Select(x => x.Id));
        }

        private void UpdateAttachmentItems(IReadOnlyList<AttachmentFile> images)
        {
            IReadOnlyList<Garvivik.Client.Logics.Procedures.Attachment.AttachmentFileListItem> GetAttachmentFileListItems()
            {
                return images.ConvertAll(x => x.ToAttachmentFileListItem());
            }

            // Null and empty both produce an empty list, so the adapter diff removes any old
            // thumbnails.
            var items = images?.Any() == true
                ? GetAttachmentFileListItems()
                : System.Array.Empty<Garvivik.Client.Logics.Procedures.Attachment.AttachmentFileListItem>();

            _adapter.UpdateItems(items);
        }

        /// <summary>
        /// Adapter for the thumbnail strip. It exposes clicks as AttachmentFileSelectedArgs
        /// carrying the position, the current item list and the clicked ImageView.
        /// </summary>
        private class Adapter
            : CleanableRecyclerViewAdapter, IAttachmentAdapter
        {
            private RecyclerView
                _recyclerView;
            private readonly Subject<AttachmentFileSelectedArgs>
                _attachmentFileSelected = new Subject<AttachmentFileSelectedArgs>();

            public System.IObservable<AttachmentFileSelectedArgs>
                AttachmentFileSelected => _attachmentFileSelected;

            private IReadOnlyList<Garvivik.Client.Logics.Procedures.Attachment.AttachmentFileListItem>
                _items = System.Array.Empty<Garvivik.Client.Logics.Procedures.Attachment.AttachmentFileListItem>();

            public override int ItemCount => _items.Count;

            public Adapter(ILifecycleOwner owner)
                : base(owner)
            {
            }

            public void UpdateItems(IReadOnlyList<Garvivik.Client.Logics.Procedures.Attachment.AttachmentFileListItem> newItems)
            {
                var oldItems = _items;
                // The diff is computed against the old list before _items is swapped. Updates are
                // dispatched only after the swap, so the adapter already reports the new count and
                // items when RecyclerView applies them.
                var diffResult = DiffUtil.CalculateDiff(
                    new AttachmentFileListItemDiffCallBack(
                        ref oldItems,
                        ref newItems));
                _items = newItems;
                diffResult.DispatchUpdatesTo(this);
            }

            public void SetupWithRecyclerView(RecyclerView recyclerView)
            {
                _recyclerView = recyclerView;
                recyclerView.SetAdapter(this);
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(
                ViewGroup parent,
                int viewType)
            {
                var viewHolder = new AttachmentViewHolder(this, parent);

                // The position is read when the click happens, not when the holder is created, so
                // it stays correct after diff moves. The _items field is also read at click time.
                viewHolder.Thumbnail.Click +=
                    new System.EventHandler(
                        (sender, e) => _attachmentFileSelected.OnNext(
                            new AttachmentFileSelectedArgs(
                                viewHolder.AdapterPosition,
                                _items,
                                viewHolder.Thumbnail)));

                return viewHolder;
            }

            public override void OnBindViewHolder(
                RecyclerView.ViewHolder holder,
                int position)
            {
                var viewHolder = (AttachmentViewHolder)holder;
                var item = _items[position];

                // Loading runs in the background and is not awaited; binding returns immediately.
                viewHolder.LoadAttachmentFileAsync(item).Forget();
            }

            public void ScrollToLast()
            {
                // Does nothing before SetupWithRecyclerView has been called.
                _recyclerView?.SmoothScrollToPosition(ItemCount - 1);
            }
        }
    }
}
