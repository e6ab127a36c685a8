/*
 * Adds an optional result type name to the intent built by ToIntent, storing it under KeyOfType
 * only when it is non-empty.
 */
using Android.Content;
using Garvivik.Client.Droid.Views.Infrastructures;

namespace Garvivik.Client.Droid.Views
{
    public abstract class DialogResult : ViewResult
    {
        public Intent ToIntent(string typeOverride)
        {
            var intent = ToIntent();
            if (string.IsNullOrEmpty(typeOverride))
            {
                return intent;
            }
            else
            {
                intent.PutExtra(KeyOfType, typeOverride);
                return intent;
            }
        }
    }
}
