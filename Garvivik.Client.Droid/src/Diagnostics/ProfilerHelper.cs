/*
 * Wraps Task.Run so that work moved to a pool thread stays attributed to a profiler session. Each
 * overload falls back to the calling thread's session when none is given. On the pool thread, it
 * associates that thread's managed id with the session for the duration of the action. The
 * association is disposed afterwards, even when the action throws.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace Garvivik.Client.Droid.Diagnostics
{
    public static class ProfilerHelper
    {
        public static Task Run([NotNull]Action action, Client.Diagnostics.IProfilerSession session, CancellationToken token = default)
        {
            // The fallback is resolved here on the caller's thread, before Task.Run, because
            // inside the lambda the current thread is already the pool thread.
            if (session == null) session = Client.Diagnostics.Profiler.Instance.GetSessionForCurrentThread();
            return Task.Run(() =>
            {
                using (session?.AssociateThread(Thread.CurrentThread.ManagedThreadId))
                {
                    action();
                }
            }, token);
        }
        public static Task Run([NotNull] Func<Task> action, Client.Diagnostics.IProfilerSession session, CancellationToken token = default)
        {
            if (session == null) session = Client.Diagnostics.Profiler.Instance.GetSessionForCurrentThread();
            return Task.Run(async () =>
            {
                // The using spans the await, so the association is disposed only after the awaited
                // task completes. A continuation that resumes on another pool thread runs under
                // the first thread's association, not its own.
                using (session?.AssociateThread(Thread.CurrentThread.ManagedThreadId))
                {
                    await action();
                }
            }, token);
        }
        public static Task<T> Run<T>([NotNull]Func<T> action, Client.Diagnostics.IProfilerSession session, CancellationToken token = default)
        {
            if (session == null) session = Client.Diagnostics.Profiler.Instance.GetSessionForCurrentThread();
            return Task.Run(() =>
            {
                using (session?.AssociateThread(Thread.CurrentThread.ManagedThreadId))
                {
                    return action();
                }
            }, token);
        }
        public static Task<T> Run<T>([NotNull]Func<Task<T>> action, Client.Diagnostics.IProfilerSession session = null, CancellationToken token = default)
        {
            if (session == null) session = Client.Diagnostics.Profiler.Instance.GetSessionForCurrentThread();
            return Task.Run(async () =>
            {
                using (session?.AssociateThread(Thread.CurrentThread.ManagedThreadId))
                {
                    return await action();
                }
            }, token);
        }
    }
}
