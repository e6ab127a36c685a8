/*
 * Binds one note row: its views are looked up once in the constructor, and Bind fills them from a
 * NoteListViewItem. When the note has images, Bind starts an asynchronous load of the first one
 * into the thumbnail. The load's cancellation is kept in a SerialDisposable, so rebinding the
 * holder cancels the previous load, and the holder's lifetime cleanup cancels the last one.
 */
using Android.Graphics;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Graphics;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading;

namespace Garvivik.Client.Droid.Views
{
    public class NoteListItemViewHolder : RecyclerViewViewHolder
    {
        public TextView Title { get; }
        public ClippingTextView Body { get; }
        public TextView Date { get; }
        public ImageView Thumbnail { get; }
        public View MultipleAttachmentIndicator { get; }

        /// <summary>
        /// Assigning a new Disposable disposes the previous one, and that cancels the earlier
        /// thumbnail load.
        /// </summary>
        public SerialDisposable AttachmentFileCancellation { get; } = new();

        public NoteListItemViewHolder(ILifecycleOwner owner, ViewGroup parent) : base(owner, parent, Resource.Layout.inner_note_list_item)
        {
            // Ties the serial disposable to the holder's lifetime so a pending load is cancelled
            // on cleanup.
            AttachmentFileCancellation.AddTo(LifetimeCleanable);

            Title = ItemView.FindById<TextView>(Android.Resource.Id.Title);
            Body = ItemView.FindById<ClippingTextView>(Android.Resource.Id.Text2);
            Date = ItemView.FindById<TextView>(Android.Resource.Id.Text1);
            Thumbnail = ItemView.FindById<ImageView>(Android.Resource.Id.Icon1);
            MultipleAttachmentIndicator = ItemView.FindById<View>(Android.Resource.Id.Icon2);
        }

        public void Bind(NoteListViewItem item)
        {
            Title.Text = item.Title;
            Body.Text = item.Body;
            Date.Text = item.GetDateString();

            // With one image only the thumbnail shows, and with two or more the
            // multiple-attachment indicator shows too.
            var hasIamgeAttachment = item.Images.Any();
            Thumbnail.Visibility = hasIamgeAttachment.ToViewState();
            MultipleAttachmentIndicator.Visibility = (item.Images.Count > 1).ToViewState();

            if (hasIamgeAttachment)
            {
                var cts = new CancellationTokenSource();
                AttachmentFileHelper.LoadAttachmentFileAsync(Thumbnail, item.Images.First(), ImageResizeMode.FitOutside, cts.Token).Forget();

                // Set after the load starts, so a stale load from an earlier bind is cancelled as
                // soon as this one replaces it.
                AttachmentFileCancellation.Disposable = Disposable.Create(() => cts.Cancel());
            }
        }
    }
}
