using System.Reactive.Disposables;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace Garvivik.Client.Droid.Views.Components;

public partial class RecyclerViewViewHolder : RecyclerView.ViewHolder, ILifecycleOwner, ICleanable
{
    /// <summary>
    /// This wraps an existing view so it can be used with the owner's lifecycle.
    /// </summary>
    public static RecyclerViewViewHolder<TView> FromView<TView>(ILifecycleOwner owner, TView view) where TView : View =>
        new RecyclerViewViewHolder<TView>(owner, view);

    T ILifecycleOwner.Register<T>(T cleanable)
    {
        // The cleanable is tied to this holder's lifetime and returned unchanged so calls can be
        // chained.
        LifetimeCleanable.Add(cleanable);
        return cleanable;
    }
}
