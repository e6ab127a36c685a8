/*
 * Extension methods that enter a ReaderWriterLockSlim read or write lock and return a
 * GarvivikDisposable wrapping the matching Exit call, so a using block pairs each enter with an
 * exit.
 */
using System;
using System.Threading;
using Garvivik.Shared.Disposables;

namespace Garvivik.Shared.Threading
{
    public static class ReaderWriterLockSlimExtensions
    {
        public static IDisposable ReadLock(this ReaderWriterLockSlim lockObject)
        {
            lockObject.EnterReadLock();

            return GarvivikDisposable.Create(() => { lockObject.ExitReadLock(); });
        }

        public static T WithReadLock<T>(this ReaderWriterLockSlim lockObject, Func<T> selector)
        {
            // The selector runs while the lock is held, and its result is returned after the using
            // block exits the lock.
            using (lockObject.ReadLock())
                return selector();
        }

        public static IDisposable WriteLock(this ReaderWriterLockSlim lockObject)
        {
            lockObject.EnterWriteLock();

            return GarvivikDisposable.Create(() => { lockObject.ExitWriteLock(); });
        }
    }
}
