/*
 * Hosts the task editing screen as an activity that wraps TaskEditFragment. Its Args carry the
 * fragment's arguments, built either from editor parameters or from an incoming share Intent.
 * SetupView sets the window title from the fragment's view model once preparation completes. Both
 * back and Up navigation go through the fragment's data check instead of closing the activity
 * directly.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using JetBrains.Annotations;
using Garvivik.Client.Data;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Infrastructures;
using MessagePack;

namespace Garvivik.Client.Droid.Views
{
    [Activity(Label = "", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustResize)]
    public class TaskEditActivity : FragmentContainerActivityBase<TaskEditActivity.Args, TaskEditFragment>
    {
        protected override bool RequireApplicationStarted => true;
        protected override ToolbarType ToolbarType => ToolbarType.Close;
        protected override bool RequireReloadOnResumed  => false;
        /// <summary>
        /// The fragment is built from the arguments carried in this activity's Args.
        /// </summary>
        protected override TaskEditFragment CreateFragment() => Arguments.FragmentArgs.CreateFragment();

        protected override void SetupView(EmptyViewModel viewModel)
        {
            // When no fragment exists, no title subscription is made.
            var fragment = Fragment;
            if (fragment is null)
            {
                return;
            }
            // FirstAsync(x => x) waits for the first true value of Prepared and then completes, so
            // the title is set once. The subscription is tied to SetupViewCleanable.
            fragment.ViewModel.Prepared
                    .FirstAsync(x => x)
                    .SubscribeWeakWithLogging(_ =>
                    {
                        Title = Fragment.ViewModel.ActivityLabel;
                    })
                    .AddTo(SetupViewCleanable);
        }

        public override bool OnSupportNavigateUp()
        {
            // Up navigation uses the same data-checked close as the back key, not the default up
            // behavior.
            OnBackPressed();
            return false;
        }

        public override void OnBackPressed()
        {
            var fragment = Fragment;
            if (fragment is null)
            {
                return;
            }
            // base.OnBackPressed is never called, so closing is left entirely to the fragment's
            // async check; the returned task is not awaited.
            fragment.CloseWithDataCheckAsync()
                    .Forget();
        }

        public class Args : ActivityArgs<TaskEditActivity>, IOutsider
        {
            [Key(0)]
            public TaskEditFragment.Args FragmentArgs { get; set; }

            /// <summary>
            /// Reserved for the serializer; because the error flag is true, other code that calls
            /// it does not compile.
            /// </summary>
            [UsedImplicitly]
            [Obsolete("シリアライザー専用です。", true)]
            public Args()
            {
            }

            private Args(TaskEditFragment.Args fragmentArgs)
            {
                FragmentArgs = fragmentArgs;
            }

            public static Args Create(TaskEditViewModel.ITaskEditEditorParameters editorParameters)
            {
                // The fragment is told that it is hosted by this activity.
                var fragmentArgs = TaskEditFragment.Args.Create(editorParameters, TaskEditFragment.ParentType.TaskEditActivity);
                return new Args(fragmentArgs);
            }

            public static Args CreateFromIntent(Intent intent)
            {
                // The share Intent's title is preferred, with its subject as the fallback; the
                // text extra supplies the body.
                return Create(new TaskEditViewModel.EditorParameters.FromIntent(
                                  intent.GetStringExtra(Intent.ExtraTitle) ??
                                  intent.GetStringExtra(Intent.ExtraSubject),
                                  intent.GetStringExtra(Intent.ExtraText)));
            }

            /// <summary>
            /// Excluded from serialization because the value is fixed for this type.
            /// </summary>
            [IgnoreMember]
            Infrastructures.OutsiderType IOutsider.OutsiderType => Infrastructures.OutsiderType.TaskEdit;

            public override OutsiderTransitionPermission CanTransitToOutsider(OutsiderTransitionArgs args)
            {
                return OutsiderTransitionPermission.Ignore;
            }
        }
    }
}
