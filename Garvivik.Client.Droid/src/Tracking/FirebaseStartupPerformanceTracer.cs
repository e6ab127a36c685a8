/*
 * Adds a Firebase Performance trace on top of StartupPerformanceTracer. The trace starts after the
 * base Start and stops after the base Stop. While it is open, the recorded startup state is
 * attached to it as an attribute.
 */
using System;
using Firebase.Perf;
using Firebase.Perf.Metrics;
using Garvivik.Client.Infrastructures.Tracking;

namespace Garvivik.Client.Droid.Tracking
{
    /// <summary>
    /// Firebase Performance を使用したアプリケーション起動パフォーマンスの記録をします。
    /// </summary>
    public class FirebaseStartupPerformanceTracer :
        StartupPerformanceTracer
    {
        private const string _traceName = "startup";

        private Trace? _trace;

        /// <summary>
        /// パフォーマンス記録を開始します。
        /// </summary>
        public override IDisposable Start()
        {
            var stop = base.Start();
            _trace = FirebasePerformance.StartTrace(_traceName);
            // The base class's disposable is returned unchanged, so this trace stops only when
            // base code calls the protected Stop override.
            return stop;
        }

        /// <summary>
        /// パフォーマンス記録を停止します。
        /// </summary>
        protected override void Stop()
        {
            base.Stop();

            _trace?.Stop();
            _trace = null;
        }

        /// <summary>
        /// <see cref="Start"/> で開始した起動パフォーマンスの記録にアプリケーション起動時の状態を追加します。
        /// </summary>
        public override void RecordStartupState(
            GarvivikApplication.StartupState state)
        {
            base.RecordStartupState(state);
            // Skipped when no trace is open, while the base still records the state.
            _trace?.PutAttribute("startup_state", state.ToString());
        }
    }
}
