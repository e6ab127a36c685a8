/*
 * Loads attachment images into ImageViews and schedules a one-time scroll to the last attachment
 * once a screen is ready. LoadAttachmentFileAsync first shows a gray placeholder and fetches the
 * full-size file. It then decodes the file and resizes it to the view, applying the EXIF
 * orientation. The result is set on the main thread, or a photo-unavailable drawable is set on
 * failure. Cancellation is rechecked after every await, so a canceled load stops touching the
 * view. NotifyAfterAttached turns an activity's or fragment's running and ViewModel-prepared
 * signals into a trigger that NotifyAfterAttachedCore handles once. On that trigger it scrolls the
 * adapter to its last item and pushes an in-app notice when more scrolling is still needed.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Graphics;
using Garvivik.Client.Droid.Attachment;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Shared.Media;
using Mio.Destructive;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Size = System.Drawing.Size;
using Orientation = Android.Media.Orientation;

namespace Garvivik.Client.Droid.Views.Helpers {
    /// <summary>
    /// 添付ファイル関連のビュープロシージャをまとめるクラス
    /// </summary>
    public static class AttachmentFileHelper {

        /// <summary>
        /// A single-color gray bitmap shared by every load as the placeholder. It is created once,
        /// with the class, and reused for all ImageViews.
        /// </summary>
        private static readonly Bitmap _defaultLoadingImage = BitmapUtil.BitmapWithColor(KnownColors.Gray.ToAndroidColor());

        /// <summary>
        /// 添付ファイルをImageViewにロードする
        /// </summary>
        public static Task LoadAttachmentFileAsync(
            this ImageView imageView, AttachmentFileListItem item, ImageResizeMode resizeMode, CancellationToken token)
        {
            // Wraps the list item so that both overloads go through the same loading path.
            return imageView.LoadAttachmentFileAsync(new LoadedAttachmentFile(item), resizeMode, token);
        }

        /// <summary>
        /// 添付ファイルをImageViewにロードする
        /// </summary>
        public static async Task LoadAttachmentFileAsync(this ImageView imageView,
            IIntermediateAttachmentFile attachmentFile, ImageResizeMode resizeMode, CancellationToken token)
        {
            // Every exception from loading is logged as a warning and swallowed, including any
            // from cancellation. Callers can await this without a try/catch, but they never learn
            // that a load failed.
            try {
                await LoadAttachmentFileAsyncCore(imageView, attachmentFile, resizeMode, token);
            } catch (Exception e) {
                Logger.Warn($"AttachmentFile {attachmentFile} のロード中に例外が発生しました。{e}");
            }
        }

        private static async Task LoadAttachmentFileAsyncCore(ImageView imageView, IIntermediateAttachmentFile attachmentFile,
            ImageResizeMode resizeMode, CancellationToken token)
        {
            // The token is checked before each step that touches the view. A request canceled
            // before the placeholder is shown leaves the current image unchanged.
            if (token.IsCancellationRequested) {
                return;
            }
            imageView.SetImageBitmap(_defaultLoadingImage);
            if (token.IsCancellationRequested) {
                return;
            }

            // Inside this block any failure becomes a null image. Failures include no file path, a
            // bitmap that cannot be decoded, or an exception, which is logged. A null image later
            // selects the unavailable drawable unless the token was canceled.
            var image = await ProfilerHelper.Run(async () => {
                try {
                    var filePath = await attachmentFile.GetFullSizeImageAsync(token);
                    if (token.IsCancellationRequested) {
                        return null;
                    }
                    if (filePath == null) {
                        return null;
                    }

                    var image = await filePath.LoadBitmapAsync(true);
                    if (image == null) {
                        return null;
                    }
                    if (token.IsCancellationRequested) {
                        return null;
                    }

                    // The target size is the view's current width and height, read after the
                    // bitmap has loaded.
                    var imageSize = new Size(imageView.Width, imageView.Height);
                    Orientation orientation;
                    // EXIF is read only for MIME types that ImageMimeTypeHelper accepts. A file
                    // without an orientation tag counts as Normal, as do all other types.
                    if (ImageMimeTypeHelper.IsExifImplementType(attachmentFile.MimeType)) {
                        var exif = new ExifInterface(filePath.AsDestructive().FullName);
                        orientation = (Orientation)exif.GetAttributeInt(ExifInterface.TagOrientation, (int)Orientation.Normal);
                    } else {
                        orientation = Orientation.Normal;
                    }
                    // Resize receives the orientation so that the rotation and the scaling to the
                    // view size are applied together.
                    image = image.Resize(imageSize, resizeMode, orientation);

                    return image;
                } catch (Exception e) {
                    Logger.Warn($"画像の読み込み中にエラーが発生しました。{e}");
                }
                return null;
            }, token: token);
            if (token.IsCancellationRequested) {
                return;
            }

            // ImageView calls must run on the main thread. The token is checked again after the
            // switch, because the switch itself can wait.
            await UIDispatcher.OnMainThread();
            if (token.IsCancellationRequested) {
                return;
            }

            // A null here means a load that failed without being canceled. It shows the
            // unavailable image rather than leaving the gray placeholder.
            if (image == null) {
                imageView.SetImageDrawable(Application.Context.GetDrawable(Resource.Drawable.cl_photo_unavailable));
            } else {
                imageView.SetImageBitmap(image);
            }
        }

        /// <summary>
        /// Activity上のScrollViewが大きさ未定義のアイテムを含み、ロード後にコンテンツの位置が変わる場合に、
        /// 全て読み込み終えるたタイミングで、滑らかにスクロールを一番下に移動する
        /// </summary>
        /// <param name="activity">ヘルパを起動するActivity</param>
        /// <param name="scrollView">Activity上のScrollView</param>
        /// <param name="attachmentAdapter">ScrollViewにマップされる添付ファイルアイテムアダプタ
        /// 全てのアイテムを認識しているアダプタを指定しないとかならず正しく動作しない</param>
        /// <param name="requireScrollSelector">スクロールが必要かをScrollViewから判断するハンドラ</param>
        /// <param name="scrollTargetAction">
        /// スクロール対象にフォーカスを当てる等のUIを表示するアクション
        /// requireScrollでtrueが返された場合に呼ばれる
        ///</param>
        public static IDisposable NotifyAfterAttached<TArgs, TViewModel, TScrollView>([NotNull] this ViewModelActivityBase<TArgs, TViewModel> activity,
            [NotNull] TScrollView scrollView,
            [NotNull] IAttachmentAdapter attachmentAdapter,
            [NotNull] Func<TScrollView, bool> requireScrollSelector,
            [NotNull] Action<TScrollView> scrollTargetAction
            )
            where TArgs : ActivityArgs
            where TViewModel : ViewModels.IViewModel
            where TScrollView : Android.Views.View
        {
            // CombineLatest emits whenever either signal changes, and Where keeps only the moments
            // when both are true. Only the first such moment has an effect, because the core
            // unsubscribes after handling it.
            var trigger = activity.IsRunning
                .CombineLatest(activity.ViewModel.Prepared, (running, prepared) => running && prepared)
                .Where(y => y)
                .Select(_ => Unit.Default);
            return NotifyAfterAttachedCore(trigger, scrollView, attachmentAdapter, requireScrollSelector, scrollTargetAction);
        }

        // AndroidのFragmentはジェネリクスを使っている等の影響でActivityと共通化できない。悔しい

        /// <inheritdoc cref="NotifyAfterAttached{TArgs, TViewModel, TScrollView}"/>
        public static IDisposable NotifyAfterAttached<TArgs, TViewModel, TScrollView>([NotNull] this ViewModelFragmentBase<TArgs, TViewModel> fragment,
            [NotNull] TScrollView scrollView,
            [NotNull] IAttachmentAdapter attachmentAdapter,
            [NotNull] Func<TScrollView, bool> requireScrollSelector,
            [NotNull] Action<TScrollView> scrollTargetAction
        )
            where TArgs : FragmentArgs
            where TViewModel : ViewModels.IViewModel
            where TScrollView : Android.Views.View
        {
            // Same trigger as the activity overload, built from the fragment's running and
            // ViewModel-prepared signals.
            var trigger = fragment.IsRunning
                .CombineLatest(fragment.ViewModel.Prepared, (running, prepared) => running && prepared)
                .Where(y => y)
                .Select(_ => Unit.Default);
            return NotifyAfterAttachedCore(trigger, scrollView, attachmentAdapter, requireScrollSelector, scrollTargetAction);
        }

        private static IDisposable NotifyAfterAttachedCore<TScrollView>(
            IObservable<Unit> trigger,
            [NotNull] TScrollView scrollView,
            [NotNull] IAttachmentAdapter attachmentAdapter,
            [NotNull] Func<TScrollView, bool> requireScrollSelector,
            [NotNull] Action<TScrollView> scrollTargetAction)
            where TScrollView : Android.Views.View
        {
            // A SingleAssignmentDisposable lets the handler dispose its own subscription. If the
            // trigger fires during Subscribe, before the assignment, the Rx type disposes the
            // subscription as soon as it is assigned.
            var disposable = new SingleAssignmentDisposable();
            disposable.Disposable = trigger.SubscribeWeakWithLogging(_ => {
                // Post queues the work on the view's UI thread behind work already pending there,
                // so the scroll happens after those queued updates.
                scrollView.Post(() => {
                    // The adapter scrolls to its last item first. The selector then inspects the
                    // scroll view to decide whether items are still out of sight.
                    attachmentAdapter.ScrollToLast();

                    if (requireScrollSelector(scrollView)) {
                        // The notice carries a localized message and an action label. Its action
                        // runs the caller's scroll action with this scroll view.
                        GarvivikApplication.Current.GarvivikNotification.Push(PlatformInAppNotificationPayload.WithActionHandler(
                            scrollView.Context.GetString(Resource.String.cl_common_notification_requireScrollToShowAllItem_message),
                            scrollView.Context.GetString(Resource.String.cl_common_notification_requireScrollToShowAllItem_action),
                            () => scrollTargetAction(scrollView)));
                    }
                });
                // Disposing after the first trigger makes the helper one-shot. The returned
                // disposable lets the caller cancel it before the trigger fires.
                disposable.Dispose();
            });
            return disposable;
        }
    }
}
