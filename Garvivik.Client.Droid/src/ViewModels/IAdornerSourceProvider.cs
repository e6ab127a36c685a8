using System;
using Garvivik.Client.Reactive;

namespace Garvivik.Client.Droid.ViewModels
{
    /// <summary>
    /// Any adorner source provider, whatever its source type; the container disposes them all.
    /// </summary>
    public interface IAdornerSourceProvider : IDisposable
    {
    }

    /// <summary>
    /// The source type is covariant, so a provider of a derived source can be used as a provider of
    /// its base type.
    /// </summary>
    public interface IAdornerSourceProvider<out TSource> : IAdornerSourceProvider
        where TSource : IAdornerSource
    {
        TSource Current { get; }

        IObservable<TSource> Updated { get; }

        /// <summary>
        /// Gives the source that stands for removed content.
        /// </summary>
        TSource GetRemoveSource();
    }
}
