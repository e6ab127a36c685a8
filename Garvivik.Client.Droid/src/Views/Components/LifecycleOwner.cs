/*
 * Adds each cleanable to the composite given at construction and returns the same instance, so an
 * object can be created and registered in one expression.
 */
using JetBrains.Annotations;

namespace Garvivik.Client.Droid.Views.Components
{
    public class LifecycleOwner : ILifecycleOwner
    {
        private readonly CompositeCleanable _compositeCleanable;

        public LifecycleOwner([NotNull] CompositeCleanable compositeCleanable)
        {
            _compositeCleanable = compositeCleanable;
        }

        public T Register<T>(T cleanable)
            where T : ICleanable
        {
            _compositeCleanable.Add(cleanable);
            return cleanable;
        }
    }
}
