/*
 * Lets only one invocation of a guarded operation run at a time, using a single-count semaphore
 * shared by the sync and async entry points. Each call chooses whether, on conflict, it is skipped
 * or waits for the running one. Once Dispose has set the flag, a call that acquires the semaphore
 * skips its action and does not release.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Garvivik.Client.Droid.Infrastructures
{
    public class AntiMultiOperation : IDisposable
    {
        public enum ConflictAction
        {
            // 競合が起きたら実行しない
            NoExecution,
            // 無制限の時間待つ
            WaitUnlimited
        }

        private readonly SemaphoreSlim _lock = new SemaphoreSlim(1, 1);
        private bool _isDisposed;

        public async Task InvokeAsync(Func<Task> action, ConflictAction conflictAction = ConflictAction.NoExecution)
        {
            var conf = conflictAction;
            switch (conf)
            {
                case ConflictAction.NoExecution:
                    // A zero timeout makes this a non-blocking try: if another invocation holds
                    // the semaphore, the call returns at once without running the action.
                    if (!_lock.Wait(TimeSpan.Zero))
                    {
                        return;
                    }
                    break;
                case ConflictAction.WaitUnlimited:
                    // Waits asynchronously, so the calling thread is not blocked while the current
                    // holder finishes.
                    await _lock.WaitAsync();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(conflictAction), conflictAction, null);
            }

            try
            {
                if (!_isDisposed)
                {
                    await action();
                }
            }
            finally
            {
                try
                {
                    // Release is skipped after disposal. An ObjectDisposedException from a Dispose
                    // that lands between the check and the release is swallowed.
                    if (!_isDisposed)
                    {
                        _lock.Release();
                    }
                }
                catch (ObjectDisposedException)
                {
                    // 解放競合であれば無視する
                }
            }
        }

        public void Invoke(Action action, ConflictAction conflictAction = ConflictAction.NoExecution)
        {
            switch (conflictAction)
            {
                case ConflictAction.NoExecution:
                    if (!_lock.Wait(TimeSpan.Zero))
                    {
                        return;
                    }
                    break;
                case ConflictAction.WaitUnlimited:
                    // Unlike InvokeAsync, this blocks the calling thread until the semaphore is
                    // free.
                    _lock.Wait();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(conflictAction), conflictAction, null);
            }

            try
            {
                if (!_isDisposed)
                {
                    action();
                }
            }
            finally
            {
                try
                {
                    if (!_isDisposed)
                    {
                        _lock.Release();
                    }
                }
                catch (ObjectDisposedException)
                {
                    // 解放競合であれば無視する
                }
            }
        }

        public void Dispose()
        {
            _lock.Dispose();
            _isDisposed = true;
        }
    }
}
