/*
 * Shows a list of attachment images as full-screen pages the user can swipe through, and lets them
 * delete the current image after a confirmation dialog or save it to the device's shared Pictures
 * collection. The caller passes Args (attachments, start index, edit flag) plus an opaque byte
 * array in an intent extra, and every ImageDetailResult hands those bytes back so the caller can
 * tell which item the result is about. At delete, save and state-save time the pager's current
 * item decides which attachment is meant. Saving runs on a thread-pool task and posts its outcome
 * message from the main thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.App;
using AndroidX.Lifecycle;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.Snackbar;
using Garvivik.Client.Droid.Attachment;
using Garvivik.Client.Droid.Graphics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Notifications;
using MessagePack;
using Mio;
using Mio.Destructive;
using View = Android.Views.View;
using ImageView = Android.Widget.ImageView;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using SharedElementCallback = AndroidX.Core.App.SharedElementCallback;
using Environment = Android.OS.Environment;

namespace Garvivik.Client.Droid.Views
{
    [Activity(Label = "", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ImageDetailActivity : ViewModelActivityBase<ImageDetailActivity.Args, ImageDetailViewModel>, View.IOnSystemUiVisibilityChangeListener
    {
        /// <summary>
        /// Intent extra key for the caller's serialized parameters; Args.ToIntent writes it and
        /// GetParameters reads it back.
        /// </summary>
        private const string _parametersKey = nameof(ImageDetailActivity) + ".Parameters";
        private LockableViewPager? _viewPager;
        private ImagePagerAdapter? _adapter;

        protected override int LayoutResource => Resource.Layout.act_image_detail;
        protected override ToolbarType ToolbarType => ToolbarType.Undefined;
        protected override bool RequireApplicationStarted => true;
        protected override bool RequireReloadOnResumed => false;
        public override IStatusBarSettings StatusBarSettings => KnownStatusBarSettings.Disabled;

        protected override ImageDetailViewModel CreateViewModel(IViewStateLifecycle lifecycle) => new(lifecycle);

        public ImageDetailActivity()
        {
            // ステータスバーとナビゲーションバーの裏まで画像を描画する
            OnCreateAsObservable.SubscribeWeakWithLogging(_ =>
            {
                // These layout flags draw content under the status and navigation bars without
                // hiding them; OnSystemUiVisibilityChange reacts later when the Fullscreen bit
                // changes.
                Window!.DecorView.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.LayoutStable | SystemUiFlags.LayoutHideNavigation | SystemUiFlags.LayoutFullscreen);

                if (Build.VERSION.SdkInt >= BuildVersionCodes.P)
                {
                    // Only Android P and later have a cutout mode; Never keeps the window out of
                    // the display cutout area.
                    Window.Attributes!.LayoutInDisplayCutoutMode = LayoutInDisplayCutoutMode.Never;
                }

                Window.SetNavigationBarColor(Color.Transparent);

                // Sets an OK result up front, so leaving without deleting still returns the
                // caller's parameters.
                SetResult(Result.Ok, new ImageDetailResult { SerializedParameters = GetParameters() }.ToIntent());

                // The entry for the shared element "image" is remapped to the page showing now, so
                // the return transition animates from the current image rather than the first one
                // shown.
                SetEnterSharedElementCallback(new SharedElementMapper(() =>
                    (ZoomableImageView)_adapter!.InstantiateItem(_viewPager!, _viewPager!.CurrentItem)!));
            })
                     .AddTo(LifetimeCleanable);

            // 削除確認ダイアログの結果
            RegisterOnViewResult<DeleteDialog.Result>(result =>
            {
                // A cancelled dialog keeps the activity open.
                if (result.IsCanceled) return;

                // The target is the attachment at the pager's current index; this activity only
                // reports the deletion and finishes, and the caller acts on it.
                FinishWithResult(new ImageDetailResult
                {
                    IsDelete = true,
                    DeleteTargetFile = ViewModel.Attachments[_viewPager!.CurrentItem],
                    SerializedParameters = GetParameters()
                });
            });

            // 画像削除
            RegisterMenuAction(Resource.Id.menu_delete, _ => DeleteDialog.Create(this).ShowAsync(this));

            // 画像保存
            RegisterMenuAction(Resource.Id.menu_save, async _ =>
            {
                // Below Android Q, writing to public Pictures needs the storage permission; the
                // save resumes in OnRequestPermissionsResult once it is granted.
                if (Build.VERSION.SdkInt < BuildVersionCodes.Q)
                {
                    RequestPermissions(new[] { AndroidPermission.WriteExternalStorage });
                    return;
                }

                await ImageSaveAsync();
            });
        }

        protected override void InitializeViewModel(ImageDetailViewModel viewModel, Args? args)
        {
            if (args is null) throw new ArgumentException("ArgsがNullです。");

            // Loading is started without awaiting; SetupView reads Attachments and SelectedIndex
            // from the view model.
            viewModel.InitializeAsync(args.Attachments, args.SelectedIndex).Forget();
        }

        protected override void OnViewCreated()
        {
            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar)!;
            SetSupportActionBar(toolbar);
            SupportActionBar!.SetDisplayHomeAsUpEnabled(true);
            toolbar.NavigationIcon!.SetTintList(ColorStateList.ValueOf(Color.White));
            toolbar.SetTitleTextColor(Color.White.ToArgb());

            // Registers this activity so the top and bottom bars follow changes to the system UI
            // flags.
            Window!.DecorView.SetOnSystemUiVisibilityChangeListener(this);
        }

        protected override void SetupView(ImageDetailViewModel viewModel)
        {
            // 添付ファイルを事前に保持させたデータクラスから取り出し、View に表示する
            SetPageIndicator(viewModel.SelectedIndex, viewModel.Attachments.Count);

            _adapter = new ImagePagerAdapter(ViewLifecycleOwner, ViewModel.Attachments);
            _viewPager = FindViewById<LockableViewPager>(Resource.Id.vpg_images)!;
            _viewPager.Adapter = _adapter;
            // Page changes update the "n/total" title through PageSelected.
            _viewPager.SetCurrentItem(ViewModel.SelectedIndex, true);
            _viewPager.PageSelected += (_, e) => SetPageIndicator(e.Position, _adapter.ItemCount);
            // Keeps two pages alive on each side of the current one, e.g. at item 3 pages 1 to 5
            // stay instantiated.
            _viewPager.OffscreenPageLimit = 2;
        }

        public override bool OnCreateOptionsMenu(IMenu? menu)
        {
            // Only an explicit CanEdit of false skips inflating the menu, removing delete and
            // save; with no Arguments, null == false is false and the menu is still shown.
            if (Arguments?.CanEdit == false) return true;

            MenuInflater!.Inflate(Resource.Menu.menu_image_detail, menu);
            if (menu != null) ThemeHelper.TintMenuIcon(menu, Color.White);

            return true;
        }

        protected override void OnRequestPermissionsResult(int requestCode, IReadOnlyDictionary<AndroidPermission, AndroidPermissionState> deniedPermissions)
        {
            // If any permission is denied, the user gets an info message and nothing is saved.
            if (deniedPermissions.Any())
            {
                GarvivikApplication.Current.GarvivikNotification.PushInfo(GetString(Resource.String.image_save_permission_required_message));
                return;
            }

            ImageSaveAsync().Forget();
        }

        /// <summary>
        /// A null cached path ends silently with no message; any exception shows the failure
        /// message instead of the success one.
        /// </summary>
        private Task ImageSaveAsync() => Task.Run(async () =>
        {
            try
            {
                var item = ViewModel.Attachments[_viewPager!.CurrentItem];
                var cachedFilePath = await item.GetFullSizeImageAsync(CancellationToken.None);
                if (cachedFilePath == null) return;

                // Name is a millisecond timestamp (17 digits from yyyyMMddHHmmssfff), a
                // hyphen-free GUID and an extension taken from the MIME type, so repeated saves do
                // not collide.
                var fileName = $"{GarvivikApplication.Current.Clock.RealNow().DateTimeOffset:yyyyMMddHHmmssfff}_{Guid.NewGuid():N}.{ImageMimeTypeHelper.GetExtension(item.MimeType)}";

                if (Build.VERSION.SdkInt < BuildVersionCodes.Q)
                {
                    // The target is Pictures/<package name>/<app name> on public storage, created
                    // if it is missing.
                    var destinationDirectory = new DirectoryPath(Environment.GetExternalStoragePublicDirectory(Environment.DirectoryPictures)!.AbsolutePath)
                                              .ChildDirectory(PackageName!).ChildDirectory(GetString(Resource.String.app_name));
                    destinationDirectory.EnsureCreated();
                    var destinationFilePath = destinationDirectory.ChildFile(fileName);

                    // After the raw copy, the file is registered with MediaStore through the Data
                    // column so media apps can find it.
                    cachedFilePath.CopyTo(destinationFilePath.AsDestructive());

                    var values = new ContentValues();
                    values.Put(MediaStore.IMediaColumns.DisplayName, fileName);
                    values.Put(MediaStore.IMediaColumns.MimeType, item.MimeType);
                    values.Put(MediaStore.IMediaColumns.Data, destinationFilePath.AsDestructive().FullName);
                    ContentResolver!.Insert(MediaStore.Images.Media.ExternalContentUri!, values);
                }
                else
                {
                    // Q and later insert a pending MediaStore row with a relative path, write
                    // through its file descriptor, then clear IsPending to publish it.
                    var values = new ContentValues();
                    values.Put(MediaStore.IMediaColumns.DisplayName, fileName);
                    values.Put(MediaStore.IMediaColumns.MimeType, item.MimeType);
                    values.Put(MediaStore.IMediaColumns.RelativePath,
                               Environment.DirectoryPictures + "/" + PackageName + "/" + GetString(Resource.String.app_name));
                    values.Put(MediaStore.IMediaColumns.IsPending, true);

                    var uri = ContentResolver!.Insert(MediaStore.Images.Media.ExternalContentUri!, values);
                    var fileDescriptor = ContentResolver.OpenFileDescriptor(uri, "w")!.FileDescriptor;

                    using (var source = new Java.IO.FileInputStream(cachedFilePath.AsDestructive().FullName).Channel!.ToDisposable(x => x.Close()))
                    using (var destination = new Java.IO.FileOutputStream(fileDescriptor).Channel!.ToDisposable(x => x.Close()))
                    {
                        // TransferFrom can move fewer bytes than asked, so the loop adds what each
                        // call actually transferred until the whole source size is reached.
                        var position = 0L;
                        var count = source!.Value.Size();
                        while (position < count) position += destination!.Value.TransferFrom(source.Value, position, count);
                    }

                    // Clearing first makes the update touch only IsPending.
                    values.Clear();
                    values.Put(MediaStore.IMediaColumns.IsPending, false);

                    ContentResolver.Update(uri!, values, null, null);
                }

                // Notifications are pushed from the main thread because this code runs on a pool
                // thread.
                await UIDispatcher.OnMainThread();
                GarvivikApplication.Current.GarvivikNotification.PushInfo(GetString(Resource.String.image_saved_message));
            }
            catch
            {
                await UIDispatcher.OnMainThread();
                GarvivikApplication.Current.GarvivikNotification.PushInfo(GetString(Resource.String.image_save_failed_message));
            }
        });

        public void OnSystemUiVisibilityChange(StatusBarVisibility visibility)
        {
            // Reads the window's current flags rather than the argument; when Fullscreen is set,
            // both bars become Invisible, which keeps their space in the layout.
            var value = (int)Window!.DecorView.SystemUiVisibility;
            var viewState = ((value & (int)SystemUiFlags.Fullscreen) == 0)
                ? ViewStates.Visible
                : ViewStates.Invisible;

            FindViewById<LinearLayout>(Resource.Id.bottomBar)!.Visibility = viewState;
            FindViewById<LinearLayout>(Resource.Id.topBar)!.Visibility = viewState;
        }

        protected override Snackbar? CreateSnackbarForNotification(View parentView, InAppNotificationPayload payload)
        {
            // Pushes the snackbar up by an extra bottom margin taken from a dimension resource.
            var snackBar = base.CreateSnackbarForNotification(parentView, payload);
            ((ViewGroup.MarginLayoutParams)snackBar!.View.LayoutParameters!).BottomMargin += Resources!.GetDimensionPixelOffset(Resource.Dimension.image_detail_snackbar_margin);

            return snackBar;
        }

        /// <summary>
        /// Saves the pager's position into the view model so a restored activity reopens on the
        /// same page.
        /// </summary>
        protected override void PrepareSaveInstanceState() => ViewModel.SelectedIndex = _viewPager!.CurrentItem;

        private byte[]? GetParameters()
        {
            if (!Intent!.HasExtra(_parametersKey)) return null;
            return Intent!.GetByteArrayExtra(_parametersKey);
        }

        /// <summary>
        /// Position is zero-based, so position 0 of 5 shows "1/5".
        /// </summary>
        private void SetPageIndicator(int position, int total) => Title = $"{position + 1}/{total}";

        private class SharedElementMapper : SharedElementCallback
        {
            private readonly Func<View> _imageViewSelector;

            public SharedElementMapper(Func<View> imageViewSelector) => _imageViewSelector = imageViewSelector;

            public override void OnMapSharedElements(IList<string?>? names, IDictionary<string, View?>? sharedElements) =>
                sharedElements!["image"] = _imageViewSelector();
        }

        public class Args : ActivityArgs<ImageDetailActivity>
        {
            /// <summary>
            /// MessagePack Key indexes fix the serialized order of Attachments, SelectedIndex and
            /// CanEdit.
            /// </summary>
            [Key(0)]
            public IReadOnlyList<IIntermediateAttachmentFile>? Attachments { get; set; }

            [Key(1)]
            public int SelectedIndex { get; set; }

            [Key(2)]
            public bool CanEdit { get; set; }

            public Args()
            {
            }

            public Args(IReadOnlyList<IIntermediateAttachmentFile> attachmentFiles, int selectedIndex = 0, bool canEdit = true)
            {
                Attachments = attachmentFiles;
                SelectedIndex = selectedIndex;
                CanEdit = canEdit;
            }

            public Args(IEnumerable<AttachmentFileListItem> attachmentFiles, int selectedIndex = 0, bool canEdit = true)
            {
                // List items are wrapped as LoadedAttachmentFile and copied into an array.
                Attachments = attachmentFiles.Select(x => new LoadedAttachmentFile(x)).ToArray();
                SelectedIndex = selectedIndex;
                CanEdit = canEdit;
            }

            public void ShowActivity(Activity activity, View? imageView = null, byte[]? serializedParameters = null)
            {
                // Started with request code 0; the result reaches the caller's registered
                // ImageDetailResult handler.
                activity.StartActivityForResult(ToIntent(activity, serializedParameters), 0);
            }

            public void ShowActivity(GarvivikFragmentBase fragment, View? imageView = null, byte[]? serializedParameters = null)
            {
                // A detached fragment gets no activity started.
                if (!fragment.IsAttached("Fragment がアタッチされていません"))
                {
                    return;
                }

                fragment.StartActivityForResult(ToIntent(fragment.RequireContext(), serializedParameters), 0);
            }

            public Intent ToIntent(Android.Content.Context context, byte[]? serializedParameters)
            {
                var intent = ToIntent(context);
                // Without parameters no extra is written, and GetParameters then returns null.
                if (serializedParameters != null)
                {
                    intent.PutExtra(_parametersKey, serializedParameters);
                }

                return intent;
            }
        }
    }
}
