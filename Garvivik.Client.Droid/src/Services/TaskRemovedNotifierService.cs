/*
 * An Android service that refuses binding by returning a null binder from OnBind.
 */
using Android.App;
using Android.Content;
using Android.OS;

namespace Garvivik.Client.Droid.Services;

[Service]
public class TaskRemovedNotifierService : Service
{
    public override IBinder? OnBind(Intent intent)
    {
        return null;
    }
}
