/*
 * Registers a disposable with a CompositeCleanable and returns the same instance, so creating and
 * registering it fit in one expression.
 */
using System;
using Garvivik.Client.Droid.Views.Components;

namespace Garvivik.Client.Droid
{
    public static class CleanableExtensions
    {
        public static T AddTo<T>([JetBrains.Annotations.NotNull] this T disposable, [JetBrains.Annotations.NotNull] CompositeCleanable compositeCleanable)
            where T : IDisposable
        {
            compositeCleanable.AddDisposable(disposable);
            return disposable;
        }
    }
}
