/*
 * Tracks the foreground activity as a reactive property. As lifecycle callbacks it sets the value
 * on resume and clears it on pause, and Update and Clear set it directly. The other callbacks do
 * nothing.
 */
using System;
using Android.App;
using Android.OS;
using JetBrains.Annotations;
using Java.Lang;
using Garvivik.Client.Reactive;

namespace Garvivik.Client.Droid.Infrastructures
{
    public class CurrentActivityObserver : Java.Lang.Object, Application.IActivityLifecycleCallbacks
    {
        private readonly ReactiveProperty<Activity> _current = new ReactiveProperty<Activity>(null);
        public IReadOnlyReactiveProperty<Activity> Current => _current;

        public void Update([NotNull]Activity activity)
        {
            _current.Value = activity;
        }

        public void Clear()
        {
            _current.Value = null;
        }

        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
        }

        public void OnActivityDestroyed(Activity activity)
        {
        }

        /// <summary>
        /// Clearing on pause leaves the value null between one activity pausing and the next
        /// resuming, so subscribers see a null in between when screens switch.
        /// </summary>
        public void OnActivityPaused(Activity activity)
        {
            _current.Value = null;
        }

        public void OnActivityResumed(Activity activity)
        {
            _current.Value = activity;
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        public void OnActivityStarted(Activity activity)
        {
        }

        public void OnActivityStopped(Activity activity)
        {
        }
    }
}
