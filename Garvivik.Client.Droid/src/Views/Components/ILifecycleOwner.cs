/*
 * Takes a non-null cleanable and returns a value of its type.
 */
using JetBrains.Annotations;

namespace Garvivik.Client.Droid.Views.Components
{
    public interface ILifecycleOwner
    {
        T Register<T>([NotNull] T cleanable) where T : ICleanable;
    }
}
