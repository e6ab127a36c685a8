/*
 * Shows a task list fragment in its own portrait activity with a back toolbar. The list is either
 * the subtasks under a root task or the week task list, depending on which Args factory built the
 * serialized arguments. The activity meets the main-tab activity contract with fixed, inert
 * answers so the fragment can run outside the tabbed main screen: tab position zero, no overlay
 * clicks, no top margin and no persistent bottom sheet.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Data;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Reactive;
using MessagePack;
using Unit = System.Reactive.Unit;

namespace Garvivik.Client.Droid.Views
{
    [UsedImplicitly]
    [Activity(
        WindowSoftInputMode = SoftInput.AdjustResize,
        ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class TaskListActivity :
        FragmentContainerActivityBase<TaskListActivity.Args, TaskListFragment>,
        IMainTabActivity, IViewCaller
    {
        protected override bool RequireApplicationStarted => true;

        protected override ToolbarType ToolbarType => ToolbarType.Back;

        protected override TaskListFragment CreateFragment()
        {
            return Arguments.FragmentArgs.CreateFragment();
        }

        #region IMainTabActivity の実装

        int IMainTabActivity.ToolbarTabSelectedPosition => 0;

        /// <summary>
        /// Observable.Never never emits or completes, so subscribers never see an overlay click.
        /// </summary>
        public IObservable<Unit> ToolbarOverlayClicked => Observable.Never<Unit>();

        /// <summary>
        /// The hosted fragment is the only content, so it is exposed as the current tab content.
        /// </summary>
        public IMainTabContentFragment CurrentContent => Fragment;

        void IMainTabActivity.OnContentResume(IMainTabContentFragment contentFragment)
        {
        }

        int IMainTabActivity.GetTabTopMargin()
        {
            return 0;
        }

        IReadOnlyReactiveProperty<BottomSheetState> IMainTabActivity.PersistentBottomSheetState { get; }

        /// <summary>
        /// Reports at once, without showing anything, that the sheet was not shown; hiding answers
        /// the same way.
        /// </summary>
        Task<bool> IMainTabActivity.ShowPersistentBottomSheetAsync(IMainTabBottomSheetFragment fragment)
        {
            return Task.FromResult(false);
        }

        Task<bool> IMainTabActivity.HidePersistentBottomSheetAsync()
        {
            return Task.FromResult(false);
        }

        #endregion

        /// <summary>
        /// Ignores the drawable, so this activity draws no toolbar overlay.
        /// </summary>
        public void SetToolbarOverlay(Drawable drawable)
        {

        }

        [MessagePackObject]
        public class Args : ActivityArgs<TaskListActivity>
        {
            [Key(0)]
            public TaskListFragment.Args FragmentArgs { get; set; }

            /// <summary>
            /// Marked obsolete with error set so that code cannot call it directly, while the
            /// MessagePack serializer can still build instances before filling FragmentArgs from
            /// key 0.
            /// </summary>
            [UsedImplicitly]
            [Obsolete("シリアライザー専用です。", true)]
            public Args()
            {
            }

            private Args(TaskListFragment.Args fragmentArgs)
            {
                FragmentArgs = fragmentArgs;
            }

            public static Args CreateSubtask(ClientTaskId rootId)
            {
                return new Args(
                    TaskListFragment.Args.CreateSubtask(rootId, TaskListFragment.ParentType.TaskListActivity));
            }

            public static Args ShowWeekTaskList()
            {
                return new Args(
                    TaskListFragment.Args.CreateWeek(TaskListFragment.ParentType.TaskListActivity));
            }

        }
    }
}
