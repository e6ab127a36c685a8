/*
 * View holders that share an owner's lifetime: each one registers itself with the owner when
 * created and collects cleanables in a composite that Cleanup disposes. The generic variant does
 * the same and exposes the item view as its concrete type.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.Views.Helpers;
using JetBrains.Annotations;

namespace Garvivik.Client.Droid.Views.Components
{
    public class RecyclerViewViewHolder : RecyclerView.ViewHolder, ILifecycleOwner, ICleanable
    {
        protected CompositeCleanable LifetimeCleanable { get; } = new CompositeCleanable();

        /// <summary>
        /// Inflates without attaching, because the RecyclerView adds item views itself; the parent
        /// only supplies the layout parameters.
        /// </summary>
        public RecyclerViewViewHolder([NotNull] ILifecycleOwner owner, ViewGroup parent, [AndroidX.Annotations.LayoutRes] int layoutRes)
            : this(owner, LayoutInflater.From(parent.Context).Inflate(layoutRes, parent, false))
        {
        }

        public RecyclerViewViewHolder([NotNull] ILifecycleOwner owner, View itemView)
            : base(itemView)
        {
            owner.Register(this);

            // An item view that is itself cleanable is tied to this holder, so Cleanup reaches it
            // too.
            if (ItemView is ICleanable cleanable)
            {
                LifetimeCleanable.Add(cleanable);
            }
        }

        public static RecyclerViewViewHolder<TView> FromView<TView>([NotNull] ILifecycleOwner owner, TView view) where TView : View
            => new(owner, view);

        public virtual void Cleanup()
        {
            LifetimeCleanable.Dispose();
        }

        /// <summary>
        /// Objects registered with this holder as their owner are disposed along with it; the cast
        /// means each one must be an ICleanable.
        /// </summary>
        T ILifecycleOwner.Register<T>(T cleanable)
        {
            LifetimeCleanable.Add((ICleanable)cleanable);
            return cleanable;
        }
    }

    public class RecyclerViewViewHolder<TView> : RecyclerView.ViewHolder, ILifecycleOwner, ICleanable where TView : View
    {
        /// <summary>
        /// This cast always holds, because the constructor only accepts a TView.
        /// </summary>
        public new TView ItemView => (TView)base.ItemView;
        protected CompositeCleanable LifetimeCleanable { get; } = new CompositeCleanable();

        public RecyclerViewViewHolder([NotNull] ILifecycleOwner owner, TView itemView)
            : base(itemView)
        {
            owner.Register(this);

            if (ItemView is ICleanable cleanable)
            {
                LifetimeCleanable.Add(cleanable);
            }
        }

        public virtual void Cleanup()
        {
            LifetimeCleanable.Dispose();
        }

        T ILifecycleOwner.Register<T>(T cleanable)
        {
            LifetimeCleanable.Add((ICleanable)cleanable);
            return cleanable;
        }
    }
}
