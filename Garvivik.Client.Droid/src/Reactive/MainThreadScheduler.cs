/*
 * Rx scheduler that hands every piece of work to UIDispatcher.DispatchAndForget. Each call returns
 * a SingleAssignmentDisposable. Disposing it before the dispatched callback runs skips the action.
 * After the action runs, the disposable holds the action's result, so disposing cancels that.
 * Absolute due times are turned into a relative delay.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;

namespace Garvivik.Client.Droid.Reactive
{
    /// <summary>
    /// Xamarin の UI スレッドに配置するスケジューラー。
    /// </summary>
    public class MainThreadScheduler : IScheduler
    {
        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action)
        {
            var cancel = new SingleAssignmentDisposable();
            UIDispatcher.DispatchAndForget(() =>
            {
                if (cancel.IsDisposed) return;
                // If the handle is disposed after the check but before this assignment,
                // SingleAssignmentDisposable disposes the assigned value at once.
                cancel.Disposable = action(this, state);
            });
            return cancel;
        }

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var cancel = new SingleAssignmentDisposable();

            UIDispatcher.DispatchAndForget(() =>
            {
                if (cancel.IsDisposed) return;
                cancel.Disposable = action(this, state);
            }, dueTime);

            return cancel;
        }

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            // Normalize clamps negative spans to zero, so a due time already in the past runs
            // through the undelayed overload.
            var dueTimeSpan = Scheduler.Normalize(dueTime - Now);
            if (dueTimeSpan == TimeSpan.Zero) return Schedule(state, action);
            return Schedule(state, dueTimeSpan, action);
        }

        public DateTimeOffset Now => Scheduler.Now;
    }
}
