/*
 * Declares how app dialogs are shown from an activity or a fragment, and provides a tag-based
 * helper that checks whether one is already on screen.
 */
using System.Threading.Tasks;

using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;

using Garvivik.Client.Droid.Views.Components;

namespace Garvivik.Client.Droid.Views
{
    public interface IGarvivikDialog
    {
        /// <summary>
        /// ダイアログの結果が取得出来る形で、 FragmentManager にダイアログを表示する。
        /// </summary>
        Task ShowAsync(AppCompatActivity activity);
        Task ShowNowAsync(AppCompatActivity activity);
        Task ShowAsync(Fragment fragment);
        Task ShowNowAsync(Fragment fragment);

        /// <summary>
        /// Returns true only when the tag finds a DialogFragment whose Dialog exists and is
        /// showing. A null manager, no fragment, another fragment type or a null Dialog all give
        /// false.
        /// </summary>
        protected static bool IsDialogShowing(FragmentManager? manager, string tag)
        {
            if (manager == null) return false;

            var fragment = manager.FindFragmentByTag(tag);
            if (fragment is DialogFragment dialogFragment)
            {
                var dialog = dialogFragment.Dialog;
                if (dialog != null) return dialog.IsShowing;
            }

            return false;
        }
    }
}
