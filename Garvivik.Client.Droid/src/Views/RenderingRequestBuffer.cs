/*
 * Collects rendering requests and republishes them as batches. Urgent values go out at once, one
 * per Args, while other values are grouped by BufferCalm over the shared 500 ms window and emitted
 * together with IsUrgent false.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.Animation;
using Android.Graphics;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Reactive.Linq;

namespace Garvivik.Client.Droid.Views
{
    public abstract class RenderingRequestBuffer
    {
        /// <summary>
        /// Kept on the non-generic base so every RenderingRequestBuffer&lt;T&gt; shares one value
        /// rather than one per type argument.
        /// </summary>
        protected static TimeSpan RenderingThrottleTime { get; } = TimeSpan.FromMilliseconds(500);
    }

    public class RenderingRequestBuffer<T> : RenderingRequestBuffer
    {
        public IObservable<Args> RenderingRequested { get; }

        private readonly Subject<T> _throttledRequest;
        private readonly Subject<T> _urgentRequest;

        public RenderingRequestBuffer()
        {
            _throttledRequest = new Subject<T>();
            _urgentRequest = new Subject<T>();

            // Both streams come from plain subjects, so requests made before anyone subscribes to
            // RenderingRequested are not replayed.
            RenderingRequested = _urgentRequest.Select(x => new Args(new[] { x }, isUrgent: true))
                .Merge(_throttledRequest.BufferCalm(RenderingThrottleTime).Select(x => new Args(x, isUrgent: false)));
        }

        public void RequestRendering(T value, bool isUrgent)
        {
            if (isUrgent)
            {
                _urgentRequest.OnNext(value);
            }
            else
            {
                _throttledRequest.OnNext(value);
            }
        }

        public readonly struct Args
        {
            public IList<T> Values { get; }

            public bool IsUrgent { get; }

            public Args(IList<T> values, bool isUrgent)
            {
                Values = values;
                IsUrgent = isUrgent;
            }
        }
    }

    public class EmptyRenderer : IRenderer
    {
        /// <summary>
        /// Private constructor: this renderer, which draws nothing, is reached only through
        /// Instance.
        /// </summary>
        private EmptyRenderer()
        {
        }

        public static EmptyRenderer Instance { get; } = new EmptyRenderer();

        public void Render(Canvas canvas)
        {
        }
    }
}
