/*
 * Exposes context, activity, resources, and string or text lookup by resource id, with format
 * arguments as Java objects.
 */
using Android.Content;
using Android.Content.Res;
using AndroidX.Annotations;
using AndroidX.Fragment.App;
using Java.Lang;

namespace Garvivik.Client.Droid.Views.Infrastructures
{
    public interface IAvoidNotAttachedFragment
    {
        Context Context { get; }
        FragmentActivity Activity { get; }
        Resources Resources { get; }

        string GetString([StringRes] int resId);
        string GetString([StringRes] int resId, params Object[] formatArgs);
        string GetText([StringRes] int resId);
    }
}
