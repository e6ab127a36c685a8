/*
 * Bridges Play Core's callback-based tasks to .NET tasks. Listen attaches a completion listener
 * and returns it, and the listener's Task completes with the result cast to T, or faults with the
 * Play Core task's exception.
 */
using System;
using Android.Content;
using Task = System.Threading.Tasks.Task;
using System.Threading.Tasks;
using AndroidTask = Xamarin.Google.Android.Play.Core.Tasks.Task;
using AndroidOnCompleteListener = Xamarin.Google.Android.Play.Core.Tasks.IOnCompleteListener;
using Runtime = Java.Lang;

namespace Garvivik.Client.Droid.Interop
{
    public static class GoogleInAppReview
    {
        static OnCompleteListener<T> Listen<T>(AndroidTask task) where T : Runtime.Object
        {
            var listener = new OnCompleteListener<T>();

            task.AddOnCompleteListener(listener);

            return listener;
        }

        class OnCompleteListener<T> : Runtime.Object, AndroidOnCompleteListener where T : Runtime.Object
        {
            public Task<T> Task => _completionSource.Task;

            public void OnComplete(AndroidTask task)
            {
                if (task.IsSuccessful)
                {
                    // The result is requested as T's Java class and then cast, so a result of
                    // another type fails at this cast.
                    _completionSource.SetResult((T)task.GetResult(Runtime.Class.FromType(typeof(T))));
                }
                else
                {
                    _completionSource.SetException(task.Exception!);
                }
            }

            readonly TaskCompletionSource<T> _completionSource = new();
        }
    }
}
