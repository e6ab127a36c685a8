/*
 * Exposes which ActionBarBackgroundKind the implementer uses.
 */
namespace Garvivik.Client.Droid.Views
{
    public interface IActionBarBackground
    {
        ActionBarBackgroundKind ActionBarBackground { get; }
    }
}
