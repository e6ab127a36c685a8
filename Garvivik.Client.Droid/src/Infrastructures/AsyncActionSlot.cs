/*
 * Asynchronous counterpart of ActionSlot. ValueTask-returning actions run one after another, never
 * overlapping, and while one is in flight only the most recently submitted action is kept.
 * FireAndForget does not wait; the chain continues from the finally block of each finished action.
 */
using System;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Infrastructures
{
    // - 非同期関数は常に直列化される。
    // - 優先度が低い関数は予約のみされ、破棄される可能性がある。
    public class AsyncActionSlot
    {
        private readonly object _lockObject = new object();
        [CanBeNull]
        private Func<ValueTask> _reservedAction;
        private bool _isExecuting;

        public void FireAndForget(Func<ValueTask> action)
        {
            lock (_lockObject)
            {
                if (_isExecuting)
                {
                    // 処理中であれば、_reservedActionに予約して抜ける
                    _reservedAction = action;
                    return;
                }
                else
                {
                    // 処理中でなければ、_isExecuting = trueにして次の処理に直行する
                    _isExecuting = true;
                }
            }

            // Execute runs synchronously up to its first incomplete await, so an action that
            // completes synchronously finishes before FireAndForget returns.
            Execute(action).Forget();

            async ValueTask Execute(Func<ValueTask> innerAction)
            {
                try
                {
                    await innerAction();
                }
                finally
                {
                    // The reservation is taken and cleared under the lock, so each is started only
                    // once. If nothing is reserved, the slot goes idle under that same lock, so a
                    // concurrent submitter either reserves in time or starts its own run.
                    Func<ValueTask>? cont = null;
                    lock (_lockObject)
                    {
                        if (_reservedAction is null)
                        {
                            _isExecuting = false;
                        }
                        else
                        {
                            cont = _reservedAction;
                            _reservedAction = null;
                        }
                    }
                    // _isExecuting=trueのいずれかの処理が走っている
                    if (cont is not null)
                    {
                        // 予約子 -> また出戻り
                        Execute(cont).Forget();
                    }
                    else
                    {
                        // 処理中ではないことが確定済み
                    }
                }
            }
        }
    }
}
