/*
 * Lock-guarded container for two kinds of resources: ICleanable objects released through Cleanup,
 * and IDisposables held in an Rx CompositeDisposable. Clear releases everything and leaves the
 * container usable. Dispose releases everything and marks the container disposed, so later adds
 * release their argument immediately.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Threading;
using JetBrains.Annotations;

namespace Garvivik.Client.Droid.Views.Components
{
    public sealed class CompositeCleanable : IDisposable
    {
        private readonly object _lock = new object();

        private readonly List<ICleanable> _cleanables = new List<ICleanable>();
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        private bool _disposed;
        public bool IsDisposed => _disposed;

        /// <summary>
        /// A nested composite is stored as a disposable, so clearing or disposing this one disposes
        /// it too.
        /// </summary>
        public void Add([NotNull] CompositeCleanable compositeCleanable)
        {
            AddDisposable(compositeCleanable);
        }

        public void Add([NotNull] ICleanable cleanable)
        {
            lock (_lock)
            {
                if (_disposed)
                {
                    cleanable.Cleanup();
                    return;
                }

                _cleanables.Add(cleanable);
            }
        }

        public void AddDisposable([NotNull] IDisposable disposable)
        {
            // Objects bound to Java are refused here and must be added as ICleanable. Disposing
            // such an object would release its Java peer rather than run a cleanup.
            if (disposable is global::Java.Lang.Object)
            {
                throw new ArgumentException("Managed Callable Wrapper は Dispose 防止の為 IDisposable として登録できません。 ICleanable として登録してください。");
            }

            lock (_lock)
            {
                if (_disposed)
                {
                    disposable.Dispose();
                    return;
                }

                _disposables.Add(disposable);
            }
        }

        /// <summary>
        /// Composite 内を Clear します.
        /// </summary>
        public void Clear()
        {
            ICleanable[] cleanables;

            lock (_lock)
            {
                // The list is copied and emptied under the lock, but Cleanup runs on the copy
                // after the lock is released. Cleanup code therefore never runs while the lock is
                // held.
                cleanables = _cleanables.ToArray();
                _cleanables.Clear();
                // CompositeDisposable.Clear disposes the contained items and stays usable for
                // later adds.
                _disposables.Clear();
            }

            foreach (var cleanable in cleanables)
            {
                cleanable.Cleanup();
            }
        }

        /// <summary>
        /// 破棄処理を行います.
        /// </summary>
        public void Dispose()
        {
            ICleanable[] cleanables;

            lock (_lock)
            {
                cleanables = _cleanables.ToArray();
                _cleanables.Clear();
                // A disposed CompositeDisposable disposes anything added afterwards. The flag
                // below makes Add(ICleanable) behave the same way.
                _disposables.Dispose();
                Volatile.Write(ref _disposed, true);
            }

            foreach (var cleanable in cleanables)
            {
                cleanable.Cleanup();
            }
        }
    }
}
