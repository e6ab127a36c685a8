/*
 * Pages a read-only list of attachment files as zoomable images inside a lockable view pager. Each
 * page's holder owns a SerialDisposable that cancels its in-flight image load when the page is
 * bound again. When another page becomes primary, the image view of the page that was primary is
 * re-initialized.
 */
using Garvivik.Client.Droid.Attachment;
using Garvivik.Client.Droid.Graphics;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Threading;
using Android.Views;
using Garvivik.Shared;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Droid.Views
{
    public class ImagePagerAdapter : RecyclerPagerAdapter
    {
        public override int ItemCount => _items.Count; // セルの総数

        private readonly IReadOnlyList<IIntermediateAttachmentFile> _items;

        public ImagePagerAdapter(ILifecycleOwner owner, IReadOnlyList<IIntermediateAttachmentFile> items) : base(owner)
        {
            _items = items;
        }

        protected override void SetPrimaryItemCore(ViewGroup container, int position, Java.Lang.Object oldItem, Java.Lang.Object newItem)
        {
            // Only the page that stops being primary is re-initialized; the new primary page is
            // left as it is.
            if (oldItem is ImageViewHolder imageViewHolder)
            {
                imageViewHolder.ImageView.Initialize();
            }
        }

        // セルの生成時に呼ばれる
        public override ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // The holder needs the pager itself, found by id in the parent, to build its
            // ZoomableImageView.
            var viewPager = parent.FindById<LockableViewPager>(Resource.Id.vpg_images);
            return new ImageViewHolder(this, viewPager);
        }

        // セルの表示時に呼ばれる
        public override void OnBindViewHolder(ViewHolder holder, int position)
        {
            var imageViewHolder = (ImageViewHolder)holder;
            var targetFile = _items[position]; // 表示するファイル

            // Each bind gets its own token source, so one page's load can be cancelled without
            // touching the others.
            var cts = new CancellationTokenSource();
            imageViewHolder.ImageView.Initialize();
            // Assigning to the SerialDisposable disposes the previous value, which cancels the
            // load started by this holder's last bind before the new load begins.
            imageViewHolder.AttachmentFileCancellation.Disposable = Disposable.Create(() => cts.Cancel());

            // The load is fire-and-forget; the holder's SerialDisposable is what later cancels it.
            AttachmentFileHelper.LoadAttachmentFileAsync(imageViewHolder.ImageView, targetFile, ImageResizeMode.FitInside, cts.Token).Forget();
        }

        private class ImageViewHolder : ViewHolder
        {
            public ZoomableImageView ImageView => (ZoomableImageView) ItemView;
            public SerialDisposable AttachmentFileCancellation { get; } = new SerialDisposable();

            public ImageViewHolder(ILifecycleOwner owner, LockableViewPager viewPager) : base(owner, new ZoomableImageView(viewPager.Context, viewPager))
            {
            }
        }
    }
}
