/*
 * Result type whose nested FullReload class only it can construct.
 */
namespace Garvivik.Client.Droid.ViewModels;

public readonly struct ChangeDateResult
{
    public class FullReload
    {
        private FullReload()
        {
        }
    }
}
