/*
 * Adorner input kinds passed to input handlers and adorner layers.
 */
namespace Garvivik.Client.Droid.Views
{
    public enum AdornerInputType
    {
        SingleTap,
        LogTap,
    }
}
