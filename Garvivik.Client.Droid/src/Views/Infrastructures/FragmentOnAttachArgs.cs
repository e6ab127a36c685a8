/*
 * Holds the context an attaching fragment receives and whether this is the first attach on that
 * fragment object.
 */
using Android.Content;
using Android.OS;

namespace Garvivik.Client.Droid.Views.Infrastructures
{
    public class FragmentOnAttachArgs
    {
        public Context Context { get; }

        public bool IsFirstCallInInstance { get; }

        public FragmentOnAttachArgs(Context context, bool isFirstCallInInstance)
        {
            Context = context;
            IsFirstCallInInstance = isFirstCallInInstance;
        }
    }
}
