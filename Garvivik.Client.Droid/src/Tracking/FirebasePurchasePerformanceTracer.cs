/*
 * Times a purchase with a Firebase Performance trace. Start opens a trace tagged with a kind and
 * returns a disposable that stops it. While that trace is open, IncrementAttemptCount adds to its
 * attempt metric.
 */
using System;
using System.Reactive.Disposables;
using Firebase.Perf;
using Firebase.Perf.Metrics;

namespace Garvivik.Client.Droid.Tracking
{
    /// <summary>
    /// 購入アクションに関してパフォーマンス情報を記録します。
    /// </summary>
    public class FirebasePurchasePerformanceTracer
    {
        private const string _traceName = "purchase";

        private Trace? _trace;

        /// <summary>
        /// パフォーマンス記録を開始します。
        /// </summary>
        public IDisposable Start(string kind)
        {
            _trace = FirebasePerformance.StartTrace(_traceName);
            _trace.PutAttribute("kind", kind);
            return Disposable.Create(Stop);
        }

        /// <summary>
        /// 購入試行回数をカウントアップします。
        /// </summary>
        public void IncrementAttemptCount()
        {
            // Does nothing when no trace is open, such as before Start or after the returned
            // disposable has stopped it.
            _trace?.IncrementMetric("attempt", 1);
        }

        private void Stop()
        {
            _trace?.Stop();
            _trace = null;
        }
    }
}
