/*
 * Wraps a Java object with a caller-supplied cleanup action so the object can be owned through
 * IDisposable, for example in a using block. Dispose runs the action and then clears the
 * reference.
 */
using System;
using Java.Lang;
using JetBrains.Annotations;

namespace Garvivik.Client.Droid
{
    public static class JavaObjectExtensions
    {
        public static DisposableWrapper<T> ToDisposable<T>(this T obj, [NotNull] Action<T> disposeAction)
            where T : Java.Lang.Object => new DisposableWrapper<T>(obj, disposeAction);

        public class DisposableWrapper<T> : IDisposable
            where T : Java.Lang.Object
        {
            private readonly Action<T> _disposeAction;

            private T _value;

            public T Value => _value;

            public DisposableWrapper(T value, [NotNull] Action<T> disposeAction)
            {
                _disposeAction = disposeAction;
                _value = value;
            }

            public void Dispose()
            {
                // A null value skips the action. This covers both a null wrapped at the start and
                // a second Dispose call.
                if (_value == null) return;
                _disposeAction(_value);
                _value = default;
            }
        }
    }
}
