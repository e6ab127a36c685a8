/*
 * Objects with a Cleanup step, which ILifecycleOwner.Register accepts.
 */
namespace Garvivik.Client.Droid.Views.Components
{
    public interface ICleanable
    {
        void Cleanup();
    }
}
