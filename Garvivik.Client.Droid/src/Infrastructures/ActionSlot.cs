/*
 * Runs actions synchronously, one at a time, keeping at most one pending action. A call that
 * arrives while another runs replaces whatever was reserved, so only the latest request runs next.
 * The reserved action runs on the thread that finished the current one, not the thread that
 * submitted it.
 */
using System;
using JetBrains.Annotations;

namespace Garvivik.Client.Droid.Infrastructures
{
    // - 非同期関数は常に直列化される。
    // - 優先度が低い関数は予約のみされ、破棄される可能性がある。
    public class ActionSlot
    {
        private readonly object _lockObject = new object();
        [CanBeNull]
        private Action _reservedAction;
        private bool _isExecuting;

        public void FireAndForget(Action action)
        {
            lock (_lockObject)
            {
                // If A is running while B and then C arrive, B is overwritten by C, so the actions
                // executed are A and then C.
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
            Execute(action);

            void Execute(Action innerAction)
            {
                try
                {
                    innerAction.Invoke();
                }
                finally
                {
                    Action? cont = null;
                    lock (_lockObject)
                    {
                        // Clearing _isExecuting and taking the reservation share one lock. A
                        // concurrent FireAndForget either reserves before this check and is run
                        // here, or sees false and runs its action itself.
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
                        Execute(cont);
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
