/*
 * Turns an Android string resource ID into its text.
 */
using AndroidX.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Infrastructures
{
    public interface IStringResourceResolver
    {
        string Resolve([StringRes] int stringResourceId);
    }
}
