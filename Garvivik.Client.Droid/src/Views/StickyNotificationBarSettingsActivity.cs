/*
 * Builds the sticky notification bar settings list from the view model: a service switch, a
 * description hint, a visibility row, and a hint for that row. Nothing is listed until the view
 * model reports Prepared. On Android O and later, the visibility row opens the system notification
 * settings for the sticky bar's channel; on older versions it is an in-app switch. The visibility
 * row and its hint are enabled only while the service is enabled, and switch changes go to the
 * view model.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Notifications;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Reactive;
using MessagePack;
using AppBuildVersionCodes = Android.OS.BuildVersionCodes;
using AppBuild = Android.OS.Build;
using AppApplication = Android.App.Application;
using R = Garvivik.Client.Droid.Resource;


namespace Garvivik.Client.Droid.Views
{
    [Activity(
        Label = "@string/view_miscellaneous_sticky_notification_bar_settings",
        ScreenOrientation = ScreenOrientation.Portrait
    )]
    public class StickyNotificationBarSettingsActivity
        : ListViewActivityBase<StickyNotificationBarSettingsActivity.Args, StickyNotificationBarSettingsViewModel>
    {
        /// <summary>
        /// IgnoreMember keeps the computed OutsiderType out of MessagePack serialization of these
        /// args.
        /// </summary>
        public class Args : ActivityArgs<StickyNotificationBarSettingsActivity>, IOutsider
        {
            [IgnoreMember]
            public OutsiderType OutsiderType => OutsiderType.StickyNotificationBarSettings;
        }

        /// <summary>
        /// This screen may open even when the application has not been started.
        /// </summary>
        protected override bool RequireApplicationStarted => false;
        protected override ToolbarType ToolbarType => ToolbarType.Close;

        protected override StickyNotificationBarSettingsViewModel CreateViewModel(IViewStateLifecycle lifecycle)
            => new StickyNotificationBarSettingsViewModel(lifecycle);

        protected override void InitializeViewModel(StickyNotificationBarSettingsViewModel viewModel, Args args)
        {
            viewModel.InitializeAsync().Forget();
        }

        protected override IEnumerable<IListViewItem> GetItemsCore()
        {
            // Yields an empty list until the view model has finished preparing.
            if (!ViewModel.Prepared.Value) { yield break; }

            yield return new ListViewItem.Switch(
                GetString(R.String.view_miscellaneous_sticky_notification_bar_settings_enable_service),
                ViewModel.ServiceEnabled,
                SetServiceEnabledAsync
            );

            yield return new ListViewItem.Hint(
                GetString(R.String.view_miscellaneous_sticky_notification_bar_settings_description)
            );

            // Notification channels exist only from Android O, so older versions control
            // visibility with an in-app switch instead.
            if (AppBuild.VERSION.SdkInt >= AppBuildVersionCodes.O)
            {
                yield return new ListViewItem.Navigation(
                    GetString(R.String.view_miscellaneous_sticky_notification_bar_settings_visible),
                    ViewModel.StickyNotificationBarVisibilityString,
                    () => ShowChannelSettings(),
                    enabled: ViewModel.ServiceEnabled
                );
            }
            else
            {
                yield return new ListViewItem.Switch(
                    GetString(R.String.view_miscellaneous_sticky_notification_bar_settings_visible),
                    ViewModel.StickyNotificationBarVisibility,
                    SetStickyNotificationBarVisibilityAsync,
                    enabled: ViewModel.ServiceEnabled
                );
            }

            yield return new ListViewItem.Hint(
                GetString(R.String.view_miscellaneous_sticky_notification_bar_settings_visible_description),
                enabled: ViewModel.ServiceEnabled
            );
        }

        private void ShowChannelSettings()
        {
            // Repeats the version check, because the channel settings action exists only from
            // Android O.
            if (AppBuild.VERSION.SdkInt >= AppBuildVersionCodes.O)
            {
                // These strings are the platform's action and extra keys for one channel's
                // notification settings; they name this package and the sticky bar channel.
                var intent = new Intent("android.settings.CHANNEL_NOTIFICATION_SETTINGS");
                intent.PutExtra("android.provider.extra.APP_PACKAGE", AppApplication.Context.PackageName);
                intent.PutExtra("android.provider.extra.CHANNEL_ID", NotificationChannelFactory.StickyBar.ChannelId);
                StartActivity(intent);
            }
        }

        /// <summary>
        /// Both switch callbacks pass the new value to the view model and return its task.
        /// </summary>
        private Task SetServiceEnabledAsync(bool enabled) => ViewModel.SetServiceEnabledAsync(enabled);

        private Task SetStickyNotificationBarVisibilityAsync(bool visible) => ViewModel.SetStickyNotificationBarVisibilityAsync(visible);
    }
}
