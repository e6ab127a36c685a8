/*
 * Base class for an ad source that a consumer drives and watches. A subclass starts work in
 * BeginLoadAdvertisement and reports back through RaiseStatusChanged and RequestRendering.
 * Consumers read Status for the latest state and RenderingRequested for a renderer that draws into
 * the ad container.
 */
using System;
using System.Drawing;
using System.Reactive.Subjects;
using JetBrains.Annotations;
using Garvivik.Client.Reactive;

namespace Garvivik.Client.Droid.Advertisement
{
    public abstract class AdvertisementProvider
    {
        public enum ProviderState
        {
            Initial,
            Loading,
            Received,
            Failed,
        }

        private readonly ReactiveProperty<ProviderState> _status = new ReactiveProperty<ProviderState>();

        /// <summary>
        /// A plain Subject does not replay, so a renderer passed to RequestRendering before anyone
        /// subscribes is lost.
        /// </summary>
        private readonly Subject<IAdvertisementRenderer> _renderingRequested = new Subject<IAdvertisementRenderer>();

        public abstract string ProviderName { get; }

        public IReadOnlyReactiveProperty<ProviderState> Status => _status;

        public IObservable<IAdvertisementRenderer> RenderingRequested => _renderingRequested;

        public abstract void BeginLoadAdvertisement(Size adSize, Android.Content.Context context);

        public abstract void UnloadAdvertisement();

        protected void RaiseStatusChanged(ProviderState state)
        {
            _status.Value = state;
        }

        protected void RequestRendering([NotNull] IAdvertisementRenderer renderer)
        {
            _renderingRequested.OnNext(renderer);
        }
    }
}
