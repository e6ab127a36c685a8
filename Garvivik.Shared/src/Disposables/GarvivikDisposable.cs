using System;
using System.Collections.Generic;

namespace Garvivik.Shared.Disposables
{
    /// <summary>
    /// <see cref="IDisposable" /> 生成クラスと汎用拡張メソッドを宣言しています。
    /// </summary>
    public static class GarvivikDisposable
    {
        /// <summary>
        /// 指定したアクションを実行するだけの<see cref="IDisposable" />を生成します。
        /// </summary>
        /// <param name="dispose">実行する <see cref="IDisposable.Dispose" /> 。</param>
        /// <returns>実行すると指定したアクションを実行する <see cref="IDisposable" />。</returns>
        internal static IDisposable Create(Action dispose)
        {
            // The action runs at most once, however many times the result is disposed.
            return new AnonymousDisposable(dispose);
        }

        /// <summary>
        /// 指定コレクションに指定したIDisposableを追加し、そのIDisposableを返します。
        /// </summary>
        /// <typeparam name="T">追加する <see cref="IDisposable" /> の型。</typeparam>
        /// <param name="disposable">追加する IDisposable。</param>
        /// <param name="compositeDisposables">追加する先のコレクション。</param>
        /// <returns>引数 disposable そのもの。</returns>
        public static T AddTo<T>(this T disposable, ICollection<IDisposable> compositeDisposables) where T : IDisposable
        {
            // The collection owns disposal afterwards. Returning the same instance lets the call
            // be chained inside an assignment.
            compositeDisposables.Add(disposable);
            return disposable;
        }

        private class AnonymousDisposable : IDisposable
        {
            private Action? _action;
            
            /// <summary>
            /// 指定したアクションを実行するだけの<see cref="IDisposable" />を生成します。
            /// </summary>
            /// <param name="action">実行する <see cref="IDisposable.Dispose" /> 。</param>
            public AnonymousDisposable(Action action)
            {
                _action = action;
            }

            /// <inheritdoc />
            public void Dispose()
            {
                // The action is cleared after it runs, so repeated Dispose calls do nothing and
                // the delegate is released.
                _action?.Invoke();
                _action = null;
            }
        }
    }
}
