/*
 * Displays one license, setting the title to its name and the body text to its contents. The view
 * model is given the activity's assets and loads the license file passed in Args. SetupView then
 * copies the loaded name and text onto the screen.
 */
using Android.App;
using Android.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Infrastructures;
using MessagePack;
using Nito.AsyncEx;

namespace Garvivik.Client.Droid.Views
{
    [Activity]
    [UsedImplicitly]
    public class LicenseDetailActivity : ViewModelActivityBase<LicenseDetailActivity.Args, LicenseDetailViewModel>
    {
        protected override bool RequireApplicationStarted => true;
        protected override int LayoutResource => Resource.Layout.license_detail;
        protected override ToolbarType ToolbarType => ToolbarType.Back;

        protected override LicenseDetailViewModel CreateViewModel(IViewStateLifecycle lifecycle)
            => new LicenseDetailViewModel(this, () => Assets);

        protected override void InitializeViewModel(LicenseDetailViewModel viewModel, Args args)
            => viewModel.InitializeAsync(args.LicenseFile).Forget();

        protected override void OnViewCreated()
        {
        }

        protected override void SetupView(LicenseDetailViewModel viewModel)
        {
            Title = viewModel.LicenseName;
            FindViewById<TextView>(Resource.Id.licenseText).Text = viewModel.LicenseText;
        }

        [MessagePackObject(false)]
        public class Args : ActivityArgs<LicenseDetailActivity>
        {
            /// <summary>
            /// Key 0 is the only serialized member, so the license file is all this screen
            /// receives.
            /// </summary>
            [Key(0)]
            public LicenseViewModel.LicenseFileInfo LicenseFile { get; set; }
        }
    }
}
