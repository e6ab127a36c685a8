/*
 * A portrait-only activity that hosts the calendar item source visibility fragment behind a
 * close-style toolbar. It requires the application to have started and does not reload on resume.
 * Finishing always hands the caller an empty Result.
 */
using Android.App;
using Android.Content.PM;
using Garvivik.Client.Droid.Views.Infrastructures;

namespace Garvivik.Client.Droid.Views
{
    [Activity(
        Label = "@string/view_calendar_item_source_visibility_selection",
        ScreenOrientation = ScreenOrientation.Portrait)]
    public class CalendarItemSourceVisibilitySelectionActivity : FragmentContainerActivityBase<CalendarItemSourceVisibilitySelectionActivity.Args, CalendarItemSourceVisibilitySelectionFragment>
    {
        protected override bool RequireApplicationStarted => true;
        protected override ToolbarType ToolbarType => ToolbarType.Close;
        protected override bool RequireReloadOnResumed => false;

        protected override CalendarItemSourceVisibilitySelectionFragment CreateFragment()
        {
            // The fragment is built from its own default Args; the activity's Args declare nothing
            // to pass through.
            return new CalendarItemSourceVisibilitySelectionFragment.Args().CreateFragment();
        }

        /// <summary>
        /// Because the result is set inside Finish, every close path that goes through Finish
        /// delivers the same Result.
        /// </summary>
        public override void Finish()
        {
            // FinishWithResult calls Finish again, so the result is set here and the base finishes.
            var result = new Result();
            SetResult(result.Result, result.ToIntent());
            base.Finish();
        }

        public class Args : ActivityArgs<CalendarItemSourceVisibilitySelectionActivity>
        { }

        public class Result : ViewResult
        {
        }
    }
}
