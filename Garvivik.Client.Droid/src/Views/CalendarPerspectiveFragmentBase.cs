/*
 * Base for calendar perspective fragments in the main tab that drives an enter/leave cycle into
 * the view model and subclasses. Entering happens on resume, at once if `ViewModel.Prepared` is
 * already true or else on its first true value, and when the main tab is selected; leaving happens
 * on pause and on tab deselection. On entering, the listeners from `GetApparentListeners` are
 * registered and `ViewModel.OnEntered` runs on a thread-pool task, while `OnEnteredImpl` runs on
 * the calling thread. Leaving calls `ViewModel.OnLeaving` and disposes those listeners. The
 * constructor registers handlers that show the message of saved creation, schedule and task
 * results as an info notification while the fragment still runs.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Garvivik.Client.Diagnostics;
using static Garvivik.Client.Droid.BroadcastReceivers.OutsiderTransitToMainTab.TransitionOptions;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Reactive;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views
{
    public abstract class CalendarPerspectiveFragmentBase<TFragmentArgs, TViewModel> : ViewModelFragmentBase<TFragmentArgs, TViewModel>,
        CalendarFragment.ICalendarPerspective,
        ICalendarItemCreationViewCaller
        where TFragmentArgs : FragmentArgs
        where TViewModel : ICalendarPerspectiveViewModel
    {
        /// <summary>
        /// Holds the listener group of the current entered period. Assigning a new value disposes
        /// the previous one, so repeated entering (resume plus tab selection) does not stack
        /// listeners.
        /// </summary>
        private readonly SerialDisposable _apparentDisposables;

        public GarvivikFragmentBase Fragment => this;

        public abstract CalendarPerspectiveType PerspectiveType { get; }

        /// <summary>
        /// 入力ボタンを押された時の処理
        /// </summary>
        public abstract void OnMainAction();

        public abstract void OnBottomSheetResult(IMainTabBottomSheetResult result);

        ICalendarPerspectiveViewModel CalendarFragment.ICalendarPerspective.ViewModel => ViewModel;

        public abstract void MoveTo(UserDate dateInterested);

        public abstract Task<bool> ShowStampPlacement(StampPlacementViewModel.CreationState creationState);

        protected IMainTabContentFragment? GetParentFragment()
        {
            return ParentFragment as IMainTabContentFragment;
        }

        protected IMainTabActivity? GetMainTabActivity()
        {
            // A direct cast: null only when `Activity` is null, and an activity that does not
            // implement `IMainTabActivity` throws `InvalidCastException`.
            return (IMainTabActivity?)Activity;
        }

        protected IMainTabActivity RequireMainTabActivity()
        {
            return GetMainTabActivity() ?? throw new InvalidOperationException(GetType().FullName + " not attached to a context.");
        }

        protected CalendarPerspectiveFragmentBase()
        {
            _apparentDisposables = new SerialDisposable().AddTo(LifetimeCleanable);

            // Only a `Saved` result with a non-empty message notifies; any other creation result
            // is ignored.
            RegisterOnViewResult<CalendarItemCreationResult>(async x =>
            {
                var result = x.Value;

                if (result is CalendarItemCreationResult.Saved saved && !string.IsNullOrEmpty(saved.Message))
                {
                    // If `WaitForRunning` reports false, the fragment is treated as gone and the
                    // message is dropped.
                    var exists = await WaitForRunning();
                    if (!exists)
                    {
                        return;
                    }

                    GarvivikApplication.Current.GarvivikNotification.PushInfo(saved.Message);
                }
            });

            // Canceled results return first; a result with an empty message shows nothing.
            RegisterOnViewResult<ScheduleEditResult>(async x =>
            {
                if (x.IsCanceled) return;

                if (!string.IsNullOrEmpty(x.Message))
                {
                    var exists = await WaitForRunning();
                    if (!exists)
                    {
                        return;
                    }

                    GarvivikApplication.Current.GarvivikNotification.PushInfo(x.Message);
                }
            });

            // Same handling as the schedule result: skip on cancel or empty message, otherwise
            // wait for the fragment to run before notifying.
            RegisterOnViewResult<TaskEditResult>(async x =>
            {
                if (x.IsCanceled) return;

                if (!string.IsNullOrEmpty(x.Message))
                {
                    var exists = await WaitForRunning();
                    if (!exists)
                    {
                        return;
                    }

                    GarvivikApplication.Current.GarvivikNotification.PushInfo(x.Message);
                }
            });
        }

        protected override void OnResumeCore(FragmentOnResumeArgs args)
        {
            using (var session = ProfilerSession?.CreateChildSession(
                $"{nameof(CalendarPerspectiveFragmentBase<TFragmentArgs, TViewModel>)}.{nameof(OnResumeCore)}",
                PlatformProfilerCategory.CustomViewLifecycle)
            )
            {
                session.Profile("Base", () => base.OnResumeCore(args));

                // Already prepared: enter right away and skip the subscription below.
                if (ViewModel.Prepared.Value)
                {
                    session.Profile("OnEntered", OnEntered);
                    return;
                }

                // ViewModelの準備を待ってからOnEnteredメソッドを起動する

                IDisposable SubscribeForOnEntered()
                {
                    // `Where` plus `FirstAsync` fires once on the first true value and then
                    // completes. Adding it to `LifetimeCleanable` ends it with the fragment even
                    // if it never fires.
                    return ViewModel.Prepared.Where(x => x).FirstAsync()
                        .SubscribeWeakWithLogging(_ => OnEntered())
                        .AddTo(LifetimeCleanable);
                }

                // The returned task is not awaited; entering happens later from the subscription.
                session.ProfileRunAsync(
                        nameof(SubscribeForOnEntered),
                        SubscribeForOnEntered
                    )
                    .Forget();
            }
        }

        protected override void OnPauseCore(FragmentOnPauseArgs args)
        {
            base.OnPauseCore(args);
            // The base pause runs before leaving, the mirror of resume, where the base runs before
            // entering.
            OnLeaving();
        }

        private void OnEntered()
        {
            // Listener registration and `ViewModel.OnEntered` run on the thread pool, so
            // `OnEnteredImpl` below may run before they finish.
            Task.Run(() =>
            {
                RegisterApparentListeners();

                ViewModel.OnEntered();
            }).Forget();

            OnEnteredImpl();
        }

        protected virtual void OnEnteredImpl()
        {
        }

        private void OnLeaving()
        {
            ViewModel.OnLeaving();
            // Setting null disposes the listeners registered on entering.
            _apparentDisposables.Disposable = null;

            OnLeavingImpl();
        }

        protected virtual void OnLeavingImpl()
        {
        }

        private void RegisterApparentListeners()
        {
            // Replaces, and thereby disposes, any group left from an earlier entering.
            _apparentDisposables.Disposable = StableCompositeDisposable.Create(GetApparentListeners());
        }

        /// <summary>
        /// Subclasses override this to return subscriptions that should live only while the
        /// perspective is entered.
        /// </summary>
        protected virtual IEnumerable<IDisposable> GetApparentListeners()
        {
            return Array.Empty<IDisposable>();
        }

        protected int? GetTabTopMarginOrNull()
        {
            // Null when the parent fragment is not an `IMainTabContentFragment`.
            return GetParentFragment()?.GetTabTopMargin();
        }

        public virtual void OnMainTabSelected()
        {
            OnEntered();
        }

        public virtual void OnMainTabDeselected()
        {
            OnLeaving();
        }

        public void OnMainTabReselected()
        {
            // Reselecting the tab jumps to today's date according to the application clock.
            MoveTo(GarvivikApplication.Current.Clock.Now().UserDate);
        }

        public virtual void OnOutsiderTransition(CalendarTransitionOptions options)
        {
        }
    }
}
