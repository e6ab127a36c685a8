/*
 * Synchronous form of GenericAsyncPool: Get reuses a free item or calls the generator, then runs
 * the optional before-get hook. Release runs the after-release hook and returns the item to a
 * thread-safe bag for a later Get.
 */
using System;
using System.Collections.Concurrent;
using JetBrains.Annotations;

namespace Garvivik.Client.Droid.Infrastructures
{
    public class GenericPool<T>
    {
        [NotNull]
        private readonly Func<T> _generator;
        private readonly Action<T> _onBeforeGet;
        private readonly Action<T> _onAfterRelease;
        private readonly ConcurrentBag<T> _freeItems = new ConcurrentBag<T>();

        public GenericPool([NotNull]Func<T> generator, Action<T> onBeforeGet = null, Action<T> onAfterRelease = null)
        {
            _generator = generator;
            _onBeforeGet = onBeforeGet;
            _onAfterRelease = onAfterRelease;
        }

        public T Get()
        {
            if (!_freeItems.TryTake(out var item))
            {
                item = _generator();
            }
            _onBeforeGet?.Invoke(item);
            return item;
        }

        public void Release(T item)
        {
            // The hook runs before Add, so the item is reset before another thread can take it.
            _onAfterRelease?.Invoke(item);
            _freeItems.Add(item);
        }
    }
}
