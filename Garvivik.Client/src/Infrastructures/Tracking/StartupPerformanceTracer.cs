/*
 * Base for startup timing. Start returns a disposable that calls Stop when it is disposed, and
 * both Stop and RecordStartupState do nothing unless a subclass overrides them.
 */
using System;
using System.Reactive.Disposables;

namespace Garvivik.Client.Infrastructures.Tracking
{
    public abstract class StartupPerformanceTracer
    {
        public virtual IDisposable Start() => Disposable.Create(Stop);

        protected virtual void Stop()
        {
        }

        public virtual void RecordStartupState(GarvivikApplication.StartupState state)
        { }
    }
}
