using System;

namespace Garvivik.Shared.Disposables
{
    /// <summary>
    /// ストアしている IDisposable が Dispose されたときに以前の IDisposable の Dispose を呼び出す IDisposable 表します。
    /// </summary>
    /// <typeparam name="T">格納する <see cref="IDisposable" /> の型。</typeparam>
    public class SerialDisposable<T> : IDisposable where T : class, IDisposable
    {
        /// <summary>
        /// A value replaced or taken under the lock is disposed outside the lock, so Dispose
        /// callbacks cannot run while the lock is held.
        /// </summary>
        private readonly object _sync = new object();

        private T? _current;
        private bool _disposed;

        /// <summary>
        /// ストアする <see cref="IDisposable" /> を設定、取得します。設定するとき以前の <see cref="IDisposable" /> の <see cref="IDisposable.Dispose" /> を呼び出します。
        /// </summary>
        public T? Disposable
        {
            get => _current;
            set
            {
                bool shouldDispose;
                IDisposable? old = null;
                lock (_sync)
                {
                    // After disposal, a newly assigned value is disposed at once and is never
                    // stored.
                    shouldDispose = _disposed;
                    if (!shouldDispose)
                    {
                        old = _current;
                        _current = value;
                    }
                }

                // Assigning the same instance again disposes it while it stays stored.
                if (old != null)
                    old.Dispose();
                if (shouldDispose)
                    value?.Dispose();
            }
        }

        /// <summary>
        /// ストアしている IDisposable の Dispose を実行します。
        /// </summary>
        public void Dispose()
        {
            IDisposable? old = null;
            lock (_sync)
            {
                // Only the first call takes and disposes the current value. Later calls find
                // _disposed set and do nothing.
                if (!_disposed)
                {
                    _disposed = true;
                    old = _current;
                    _current = null;
                }
            }

            if (old != null)
                old.Dispose();
        }
    }
}
