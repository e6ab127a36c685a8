/*
 * Async object pool: GetAsync takes a free item or creates one with the generator, then awaits the
 * optional before-get hook. ReleaseAsync awaits the optional after-release hook and returns the
 * item to a thread-safe bag. The pool has no size limit, and items come back in no particular
 * order.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace Garvivik.Client.Droid.Infrastructures
{
    public class GenericAsyncPool<T>
    {
        [NotNull]
        private readonly Func<ValueTask<T>> _generator;
        private readonly Func<T, ValueTask> _onBeforeGet;
        private readonly Func<T, ValueTask> _onAfterRelease;
        private readonly ConcurrentBag<T> _freeItems = new ConcurrentBag<T>();

        public GenericAsyncPool([NotNull]Func<ValueTask<T>> generator, Func<T, ValueTask> onBeforeGet = null, Func<T, ValueTask> onAfterRelease = null)
        {
            _generator = generator;
            _onBeforeGet = onBeforeGet;
            _onAfterRelease = onAfterRelease;
        }

        public async ValueTask<T> GetAsync()
        {
            if (!_freeItems.TryTake(out var item))
            {
                item = await _generator();
            }
            if (_onBeforeGet != null)
            {
                await _onBeforeGet(item);
            }
            return item;
        }

        public async ValueTask ReleaseAsync(T item)
        {
            if (_onAfterRelease != null)
            {
                await _onAfterRelease(item);
            }
            // The item is added only after the hook completes, so a concurrent GetAsync cannot
            // receive it mid-reset.
            _freeItems.Add(item);
        }
    }
}
