/*
 * A RecyclerView row holding one thumbnail that loads attachment images through
 * AttachmentFileHelper with FitOutside resizing. The holder remembers the id it last requested and
 * skips a request for the same id. Each new load puts its cancellation into a SerialDisposable, so
 * assigning it cancels the load started before.
 */
using System.Reactive.Disposables;
using System.Threading.Tasks;
using Android.Widget;
using Garvivik.Client.Droid.Attachment;
using Garvivik.Client.Droid.Graphics;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics.Procedures.Attachment;

namespace Garvivik.Client.Droid.Views.Components
{
    public class AttachmentViewHolder : RecyclerViewViewHolder
    {
        public ImageView Thumbnail { get; }

        /// <summary>
        /// The id of the last requested item. It starts null, and stays null after an intermediate
        /// file that has no id.
        /// </summary>
        private ClientAttachmentFileId? _attachmentFileId;
        /// <summary>
        /// When a new value is assigned, the previous disposable is disposed, which cancels the
        /// token of the previous load.
        /// </summary>
        private readonly SerialDisposable _attachmentFileCancellation = new SerialDisposable();

        public AttachmentViewHolder(ILifecycleOwner owner, Android.Views.ViewGroup parent) : base(owner, parent, Resource.Layout.list_item_attachment)
        {
            Thumbnail = ItemView.FindById<ImageView>(Android.Resource.Id.Icon);
        }

        public async Task LoadAttachmentFileAsync(AttachmentFileListItem? item)
        {
            if (item == null)
            {
                return;
            }

            // Binding the same item again, for example after a diff dispatch, leaves the shown
            // image and any running load untouched.
            if (_attachmentFileId == item.AttachmentFileId)
            {
                return;
            }

            _attachmentFileId = item.AttachmentFileId;

            var cts = new System.Threading.CancellationTokenSource();
            _attachmentFileCancellation.Disposable = Disposable.Create(() =>
            {
                cts.Cancel();
            });

            await AttachmentFileHelper.LoadAttachmentFileAsync(Thumbnail, item, ImageResizeMode.FitOutside, cts.Token);
        }

        public async Task LoadAttachmentFileAsync(IIntermediateAttachmentFile? item)
        {
            if (item == null)
            {
                return;
            }

            // The null check keeps id-less files loading each time. Without it, null == null would
            // skip every id-less file shown after the first one.
            if (item.AttachmentFileId != null && _attachmentFileId == item.AttachmentFileId)
            {
                return;
            }

            _attachmentFileId = item.AttachmentFileId;

            var cts = new System.Threading.CancellationTokenSource();
            _attachmentFileCancellation.Disposable = Disposable.Create(() =>
            {
                cts.Cancel();
            });

            await AttachmentFileHelper.LoadAttachmentFileAsync(Thumbnail, item, ImageResizeMode.FitOutside, cts.Token);
        }
    }
}
