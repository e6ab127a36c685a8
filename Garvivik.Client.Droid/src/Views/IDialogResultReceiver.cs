/*
 * Receives a dialog result as a request code and intent.
 */
using Android.Content;
using Android.OS;

namespace Garvivik.Client.Droid.Views
{
    public interface IDialogResultReceiver
    {
        void OnDialogResult(int requestCode, Intent data);
    }
}
