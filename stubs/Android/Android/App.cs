// Stands in for the Android host: Android.App of Mono.Android. Applications, activities and
// services get their lifecycle calls from the host runner (a later step); nothing is shown.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
    [Register("android/app/Application", DoNotGenerateAcw = true)]
    public class Application : ContextWrapper
    {
        public Application() { }
        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public static Context Context { get; internal set; }

        public virtual void OnCreate() { Context ??= this; }
        public virtual void OnTerminate() { }
        public virtual void OnLowMemory() { }
        public virtual void OnTrimMemory(TrimMemory level) { }
    }

    public enum TrimMemory { Complete = 80, Moderate = 60, Background = 40, UiHidden = 20, RunningCritical = 15, RunningLow = 10, RunningModerate = 5 }
}

namespace Android.Content
{
    [Register("android/content/ContextWrapper", DoNotGenerateAcw = true)]
    public class ContextWrapper : Context
    {
        public ContextWrapper() { }
        public ContextWrapper(Context baseContext) { BaseContext = baseContext; }
        protected ContextWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Context BaseContext { get; private set; }
        protected virtual void AttachBaseContext(Context @base) { BaseContext = @base; }
    }
}
