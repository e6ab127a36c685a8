/*
 * Lists the names of bundled license files from the view model and opens a detail screen for
 * whichever row is tapped. The view model gets this activity and a delegate that returns the asset
 * manager, and its asynchronous initialization is started without being awaited. The base list
 * class pulls rows from GetItemsCore, which reads LicenseFiles at that point.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Android.App;
using Android.Content.PM;
using Android.Widget;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Webkit;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Reactive;
using Nito.AsyncEx;
using Debug = System.Diagnostics.Debug;

namespace Garvivik.Client.Droid.Views
{
    [Activity(Label = "@string/view_miscellaneous_license", ScreenOrientation = ScreenOrientation.Portrait)]
    [UsedImplicitly]
    public class LicenseActivity : ListViewActivityBase<LicenseActivity.Args, LicenseViewModel>
    {
        /// <summary>
        /// One list row per license file. Selecting a row opens its detail screen.
        /// </summary>
        protected override bool RequireApplicationStarted => true;
        protected override ToolbarType ToolbarType => ToolbarType.Back;

        /// <summary>
        /// Assets are passed as a delegate, so the view model reads the asset manager only when it
        /// calls it.
        /// </summary>
        protected override LicenseViewModel CreateViewModel(IViewStateLifecycle lifecycle)
            => new LicenseViewModel(this, () => Assets);

        /// <summary>
        /// Forget starts loading without awaiting it, so this method may return before LicenseFiles
        /// is filled.
        /// </summary>
        protected override void InitializeViewModel(LicenseViewModel viewModel, Args args)
            => viewModel.InitializeAsync().Forget();

        /// <summary>
        /// Items are produced lazily. Each lambda captures its own licenseFile, because foreach
        /// gives a fresh variable on each pass.
        /// </summary>
        protected override IEnumerable<IListViewItem> GetItemsCore()
        {
            foreach (var licenseFile in ViewModel.LicenseFiles)
            {
                yield return new ListViewItem.Navigation(licenseFile.LicenseName,
                    onClick: () =>
                    {
                        // The tapped file is handed over in the detail screen's Args, which become
                        // its intent.
                        StartActivity(new LicenseDetailActivity.Args()
                        {
                            LicenseFile = licenseFile
                        }.ToIntent(this));
                    });
            }
        }

        /// <summary>
        /// Takes no arguments.
        /// </summary>
        public class Args : ActivityArgs<LicenseActivity>
        {
        }
    }
}
