/*
 * Wraps work in a named profiling scope from a session, with the category defaulting to Logics.
 * The work can be synchronous, awaited, or started on the thread pool. A null session is allowed:
 * session?.Profile then yields null, and using ignores null, so the action still runs without
 * profiling. The async variants keep the scope open until the awaited task ends, so the span
 * covers the whole asynchronous work. The ProfileRunAsync variants start the work with Task.Run,
 * register the worker thread with the session, and only then open the scope on that thread.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Task = System.Threading.Tasks.Task;

// ReSharper disable once CheckNamespace

namespace Garvivik.Client
{
    public static class ProfilerSessionExtensions
    {
        public static void Profile(this IProfilerSession session, string name,
                                   [InstantHandle] Action action, ProfilerCategory? category = null)
        {
            // A null category means Logics.
            category ??= ProfilerCategory.Logics;
            // The scope is disposed once the action returns or throws, so an exception still
            // closes it.
            using (session?.Profile(name, category))
                action();
        }

        public static T Profile<T>(this IProfilerSession session, string name,
                                   [InstantHandle] Func<T> action, ProfilerCategory? category = null)
        {
            category ??= ProfilerCategory.Logics;
            // The value is returned only after the scope has been disposed, so the measured span
            // covers the whole call.
            using (session?.Profile(name, category))
                return action();
        }

        public static async Task ProfileAsync(this IProfilerSession session, string name,
                                              [InstantHandle] Func<Task> action,
                                              ProfilerCategory? category = null, bool configureAwait = false)
        {
            category ??= ProfilerCategory.Logics;
            // With the default false, the code after the await may resume on a thread-pool thread
            // rather than the caller's context. That code includes the scope's disposal.
            using (session?.Profile(name, category))
                await action().ConfigureAwait(configureAwait);
        }

        public static async Task<T> ProfileAsync<T>(this IProfilerSession session, string name,
                                                    [InstantHandle] Func<Task<T>> action,
                                                    ProfilerCategory? category = null,
                                                    bool configureAwait = false)
        {
            category ??= ProfilerCategory.Logics;
            using (session?.Profile(name, category))
                return await action().ConfigureAwait(configureAwait);
        }

        public static Task ProfileRunAsync(this IProfilerSession session, string name,
                                           [InstantHandle] Func<Task> action,
                                           ProfilerCategory? category = null,
                                           bool configureAwait = false)
        {
            category ??= ProfilerCategory.Logics;
            // Task.Run unwraps the async lambda, so the returned task completes only when the
            // action's task does. A fault in the action faults the returned task.
            return Task.Run(async () =>
                            {
                                // The worker thread is associated with the session before the
                                // scope opens, so the scope is opened on a thread the session
                                // already knows.
                                session?.AssociateThread(Thread.CurrentThread.ManagedThreadId);
                                using (session?.Profile(name, category))
                                    await action().ConfigureAwait(configureAwait);
                            });
        }

        public static Task<T> ProfileRunAsync<T>(this IProfilerSession session, string name,
                                                 [InstantHandle] Func<Task<T>> action,
                                                 ProfilerCategory? category = null,
                                                 bool configureAwait = false)
        {
            category ??= ProfilerCategory.Logics;
            return Task.Run(async () =>
                            {
                                session?.AssociateThread(Thread.CurrentThread.ManagedThreadId);
                                // The awaited result passes out through the scope, which is
                                // disposed after the await completes.
                                using (session?.Profile(name, category))
                                    return await action().ConfigureAwait(configureAwait);
                            });
        }

        public static Task ProfileRunAsync(this IProfilerSession session, string name,
                                           [InstantHandle] Action action, ProfilerCategory? category = null)
        {
            category ??= ProfilerCategory.Logics;
            return Task.Run(() =>
                            {
                                session?.AssociateThread(Thread.CurrentThread.ManagedThreadId);
                                // For a synchronous action, the scope spans its whole run on the
                                // pool thread.
                                using (session?.Profile(name, category))
                                    action();
                            });
        }

        public static Task<T> ProfileRunAsync<T>(this IProfilerSession session, string name,
                                                 [InstantHandle] Func<T> action, ProfilerCategory? category = null)
        {
            category ??= ProfilerCategory.Logics;
            return Task.Run(() =>
                            {
                                session?.AssociateThread(Thread.CurrentThread.ManagedThreadId);
                                // An exception from the action faults the returned Task<T> instead
                                // of reaching the caller directly.
                                using (session?.Profile(name, category))
                                    return action();
                            });
        }
    }
}
