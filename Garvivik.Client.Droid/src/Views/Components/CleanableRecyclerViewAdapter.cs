/*
 * Base RecyclerView adapter with its own lifetime. The constructor registers the adapter with its
 * owner, objects registered on the adapter collect in LifetimeCleanable, and Cleanup disposes that
 * composite.
 */
using AndroidX.RecyclerView.Widget;
using JetBrains.Annotations;
using RecyclerView = AndroidX.RecyclerView.Widget.RecyclerView;

namespace Garvivik.Client.Droid.Views.Components
{
    public abstract class CleanableRecyclerViewAdapter : RecyclerView.Adapter, ILifecycleOwner, ICleanable
    {
        protected CompositeCleanable LifetimeCleanable { get; } = new CompositeCleanable();
        
        protected CleanableRecyclerViewAdapter([NotNull] ILifecycleOwner owner)
        {
            owner.Register<CleanableRecyclerViewAdapter>(this);
        }
        
        public T Register<T>(T cleanable) where T : ICleanable
        {
            LifetimeCleanable.Add(cleanable);
            return cleanable;
        }

        public virtual void Cleanup()
        {
            // After this, Register still accepts items, but CompositeCleanable.Add cleans each one
            // up at once instead of keeping it.
            LifetimeCleanable.Dispose();
        }
    }
}
