/*
 * Holds one lazily created profiler instance; both its session factory and its current-thread
 * lookup return null, so callers always receive no session.
 */
namespace Garvivik.Client.Diagnostics
{
    public class Profiler
    {
        public static Profiler Instance => _instance ??= new Profiler();

        private static Profiler _instance = null;

        private static readonly int _maxCount = 100;

        private Profiler() { }

        public IProfilerSession CreateSession(string name, bool detachFromCurrentThread = false, bool forceEnabled = false) => null;

        public IProfilerSession GetSessionForCurrentThread() => null;
    }
}
