/*
 * Lets the user edit one list of all-day reminder selections and hands the edited list back to the
 * caller. It hosts a single AlldayReminderSelectionFragment seeded from Args. When the user leaves
 * through back or the toolbar up button, it waits until the fragment's view model is prepared and
 * then finishes with a Result. That Result holds the fragment's current selections and echoes the
 * caller's IsStartReminder flag unchanged.
 */
namespace Garvivik.Client.Droid.Views
{
    using System;
    using System.Collections.Generic;
    using System.Reactive.Linq;
    using AndroidX.Annotations;
    using Client.Logics;
    using JetBrains.Annotations;
    using MessagePack;
    using static AlldayReminderSingleSelectionActivity;

    [Android.App.Activity(
        Label = "@string/view_common_reminder",
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class AlldayReminderSingleSelectionActivity : Infrastructures.FragmentContainerActivityBase<Args, AlldayReminderSelectionFragment>
    {
        /// <summary>
        /// ReminderSelections may be null. CreateFragment then passes an empty array instead. A
        /// TitleId of 0 means the activity keeps its declared label.
        /// </summary>
        public class Args : Infrastructures.ActivityArgs<AlldayReminderSingleSelectionActivity>
        {
            [Key(0)]
            [CanBeNull]
            public IReadOnlyList<ReminderSelection> ReminderSelections { get; set; }

            [Key(1)]
            public bool IsStartReminder { get; set; }

            [Key(2)]
            [StringRes]
            public int TitleId { get; set; }
        }

        [MessagePackObject]
        public class Result : Infrastructures.ViewResult
        {
            [Key(0)]
            public IReadOnlyList<ReminderSelection> ReminderSelections { get; set; }

            [Key(1)]
            public bool IsStartReminder { get; set; }
        }

        protected override bool RequireApplicationStarted => true;

        protected override Infrastructures.ToolbarType ToolbarType => Infrastructures.ToolbarType.Back;

        protected override bool RequireReloadOnResumed => false;

        protected override void OnViewCreated()
        {
            base.OnViewCreated();
            if (Arguments == null) return;
            // Zero is treated as "no title given", so the label "@string/view_common_reminder"
            // from the Activity attribute stays.
            if (Arguments.TitleId != 0) Title = GetString(Arguments.TitleId);
        }

        protected override AlldayReminderSelectionFragment CreateFragment()
        {
            // A null list becomes an empty array, so the fragment always receives a list.
            return new AlldayReminderSelectionFragment.Args
            {
                ReminderSelections = Arguments?.ReminderSelections ?? Array.Empty<ReminderSelection>()
            }.CreateFragment();
        }

        /// <summary>
        /// The up button goes through OnBackPressed, so both exits produce the same result.
        /// Returning true marks the event as handled.
        /// </summary>
        public override bool OnSupportNavigateUp()
        {
            OnBackPressed();
            return true;
        }

        public override void OnBackPressed()
        {
            // base.OnBackPressed is never called, so the activity closes only through
            // FinishWithResult. If no fragment exists yet, the press does nothing.
            InvokeViewAction(async () =>
            {
                var fragment = Fragment;
                if (fragment == null) return;
                // FirstAsync(x => x) completes on the first true value from Prepared. This makes
                // sure GetReminderSelections reads a loaded view model.
                await fragment.ViewModel.Prepared.FirstAsync(x => x);
                FinishWithResult(new Result
                {
                    Result = Android.App.Result.Ok,
                    ReminderSelections = fragment.ViewModel.GetReminderSelections(),
                    IsStartReminder = Arguments.IsStartReminder,
                });
            });
        }
    }
}
