/*
 * Lets only one caller at a time hold a lock shared by every caller in the process. TryLockAsync
 * returns null on timeout, or a handle whose disposal frees the lock.
 */
using System;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public static class SyncLock
    {
        private static readonly SemaphoreSlim _gate = new SemaphoreSlim(initialCount: 1, maxCount: 1);

        public static async Task<IDisposable> TryLockAsync(TimeSpan waitTime, CancellationToken cancellationToken)
        {
            // If the token is cancelled while waiting, WaitAsync throws OperationCanceledException
            // instead of returning false.
            var locked = await _gate.WaitAsync(waitTime, cancellationToken);
            if (!locked)
            {
                return null;
            }

            // ReSharper disable once ConvertToLambdaExpression
            return Disposable.Create(() => _gate.Release());
        }
    }
}
