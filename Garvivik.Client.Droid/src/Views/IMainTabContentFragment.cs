/*
 * Content fragment placed in a main tab: navigation, status bar and title settings, flags for tab
 * layout and action bar, tab selection callbacks, bottom sheet results, snackbar customization and
 * window inset dispatch.
 */
using Android.OS;
using Android.Views;
using Garvivik.Client.Droid.BroadcastReceivers;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Notifications;
using Google.Android.Material.Snackbar;
using Google.Android.Material.Tabs;
using AndroidX.Core.View;

namespace Garvivik.Client.Droid.Views
{
    public interface IMainTabContentFragment
    {
        FragmentNavigationService NavigationService { get; }

        GarvivikActivityBase.IStatusBarSettings StatusBarSettings { get; }

        string? Title { get; }

        bool UseTabLayout { get; }
        bool UseActionBar { get; }
        bool UseActionBarElevation { get; }

        void OnCreateTabLayout(TabLayout tabLayout);
        void OnMainTabReselected();
        void OnMainAction();
        /// <summary>
        /// The flag passed on selection is named existing and carries no other data.
        /// </summary>
        void OnMainTabSelected(bool existing);
        void OnMainTabDeselected();
        /// <summary>
        /// Receives the transition options for a move from an outsider screen into the main tab.
        /// </summary>
        void OnOutsiderTransition(OutsiderTransitToMainTab.TransitionOptions options);
        void OnBottomSheetResult(IMainTabBottomSheetResult result);
        /// <summary>
        /// Receives a snackbar and its payload and returns a snackbar or null.
        /// </summary>
        Snackbar? OnCreateSnackbarForNotification(Snackbar snackbar, InAppNotificationPayload payload);

        void ReserveApplyAppearanceToMainTab();

        int GetTabTopMargin();

        void DispatchApplyWindowInsets(WindowInsetsCompat insets);
    }
}
