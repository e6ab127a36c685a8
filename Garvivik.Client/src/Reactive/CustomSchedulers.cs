/*
 * Holds a main-thread scheduler, supplied at construction, so that other code can read it through
 * one object.
 */
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Garvivik.Client.Reactive
{
    /// <summary>
    /// Provides some CustomSchedulers.
    /// </summary>
    public class CustomSchedulers
    {
        public IScheduler MainThread { get; }

        public CustomSchedulers(IScheduler mainThread)
        {
            MainThread = mainThread;
        }
    }
}
