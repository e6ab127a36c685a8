/*
 * Preference storage tied to a named SharedPreferences file; subclasses supply Name, and Delete
 * removes the file with that name through the given context.
 */
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Garvivik.Client.Droid
{
    public abstract class NamedPreferencesStorageBase : PreferencesStorageBase
    {
        protected abstract string Name { get; }

        protected NamedPreferencesStorageBase(ISharedPreferences sharedPreferences) : base(sharedPreferences)
        {
        }

        public void Delete(Context context)
        {
            // Name is read at call time, so the subclass override decides which file is deleted.
            context.DeleteSharedPreferences(Name);
        }
    }
}
