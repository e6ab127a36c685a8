/*
 * Hosts the schedule edit fragment in a portrait activity with a close toolbar. Its serialized
 * arguments carry the fragment's own arguments. Args.Create builds those from editor parameters
 * and tags this activity as the parent, and CreateFragment unwraps them when the screen is built.
 * Back and toolbar-up both go through the fragment's data-checked close instead of finishing
 * directly.
 */
using System;
using Android.App;
using Android.Views;
using JetBrains.Annotations;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Infrastructures;
using MessagePack;

namespace Garvivik.Client.Droid.Views
{
    [Activity(Label = "@string/view_calendar_schedule_edit",
        WindowSoftInputMode = SoftInput.AdjustResize,
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class ScheduleEditActivity :
        FragmentContainerActivityBase<ScheduleEditActivity.Args, ScheduleEditFragment>
    {
        protected override bool RequireApplicationStarted => true;

        protected override ToolbarType ToolbarType => ToolbarType.Close;

        protected override ScheduleEditFragment CreateFragment()
        {
            return Arguments.FragmentArgs.CreateFragment();
        }

        public override bool OnSupportNavigateUp()
        {
            // Up navigation reuses the back path so both exits get the same data check.
            OnBackPressed();
            return false;
        }

        public override void OnBackPressed()
        {
            // Base back handling is not called, so closing is left to the fragment; if no fragment
            // exists yet nothing happens, and the returned task is not awaited.
            Fragment?.CloseWithDataCheckAsync().Forget();
        }

        [MessagePackObject]
        public class Args : ActivityArgs<ScheduleEditActivity>
        {
            [Key(0)]
            public ScheduleEditFragment.Args FragmentArgs { get; set; }

            [UsedImplicitly]
            [Obsolete("シリアライザー専用です。", true)]
            public Args()
            {
            }

            private Args(
                ScheduleEditFragment.Args fragmentArgs)
            {
                FragmentArgs = fragmentArgs;
            }

            public static Args Create(
                ScheduleEditViewModel.IEditEditorParameters editorParameters)
            {
                return new Args(
                    ScheduleEditFragment.Args.Create(editorParameters, ScheduleEditFragment.ParentType.ScheduleEditActivity));
            }

            public override OutsiderTransitionPermission CanTransitToOutsider(OutsiderTransitionArgs args)
            {
                return OutsiderTransitionPermission.Ignore;
            }
        }
    }
}
