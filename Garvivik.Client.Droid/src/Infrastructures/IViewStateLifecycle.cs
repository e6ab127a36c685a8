/*
 * A view's lifecycle hooks: string lookup, a state-holder key, Bundle streams for saving and
 * restoring instance state, and a profiler session.
 */
using System;
using Android.OS;
using AndroidX.Annotations;
using Garvivik.Client.Diagnostics;
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Infrastructures
{
    public interface IViewStateLifecycle : IStringResourceResolver
    {
        string StateHolderKey { get; }

        IObservable<Bundle> SaveInstanceState { get; }
        IObservable<Bundle> RestoreInstanceState { get; }
        
        IProfilerSession ProfilerSession { get; }
    }
}
