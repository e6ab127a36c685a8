/*
 * Keeps one adorner container for the given weeks and rebuilds it each time the max band steps
 * value emits. GetUpdateSource creates a listener for each source type on first use, and these
 * listeners are kept across rebuilds. Reload disposes the old container and has each listener push
 * its removal sources. It then creates a new container and has each listener push that container's
 * current sources.
 */
using System.Collections.Generic;
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Garvivik.Client.Droid.Views.Calendar;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;

namespace Garvivik.Client.Droid.ViewModels
{
	public class HorizontalCalendarAdornerCache : ICalendarAdornerCache
	{
		private readonly IReadOnlyList<UserWeek> _weeks;
		private readonly IMaxBandStepsSource _bandStepsSource;
		private readonly IDisposable _bandStepsListener;
		private readonly Dictionary<Type, IContainerListener> _containerListeners = new Dictionary<Type, IContainerListener>();
		private CalendarAdornerContainer? _container;
		public HorizontalCalendarAdornerCache(IReadOnlyList<UserWeek> weeks, IMaxBandStepsSource bandStepsSource)
		{
			this._weeks = weeks;
			this._bandStepsSource = bandStepsSource;
			// The constructor creates no container itself; the first one appears only when this
			// subscription calls Reload.
			this._bandStepsListener = bandStepsSource.MaxBandSteps.Subscribe(_ => this.Reload());
		}
		public void ChangeDate(UserDate date)
		{

		}
		public void Reload()
		{
			if (this._container is not null)
			{
				var container = this._container;
				container.Dispose();
				foreach (var listener in this._containerListeners.Values)
				{
					listener.Remove(container);
				}
			}

			this._container = null;
			this.CreateContainer(this._bandStepsSource.MaxBandSteps.Value, this._weeks);
		}
		public IObservable<TSource> GetUpdateSource<TSource>() where TSource : IAdornerSource
		{
			var listener = (ContainerListener<TSource>)this._containerListeners.GetOrAdd(
				typeof(TSource),
				_ =>
				{
					var listener = new ContainerListener<TSource>();
					if (this._container is null)
					{
						return listener;
					}

					listener.Listen(this._container, withCurrentSource: false);
					return listener;
				});
			// StartWith puts the current sources first, so a subscriber sees the existing state
			// before later updates. With no container, this prefix is empty.
			return listener.Updated.StartWith(listener.GetCurrentSources(this._container is null ? Array.Empty<CalendarAdornerContainer>() : new[] { this._container }));
		}
		private void CreateContainer(int maxBandSteps, IReadOnlyList<UserWeek> weeks)
		{
			// This guard stops a second container from being created while one exists; Reload
			// clears the field first.
			if (this._container != null)
			{
				return;
			}

			var container = new CalendarAdornerContainer(weeks, maxBandSteps);

			foreach (var listener in this._containerListeners.Values)
			{
				listener.Listen(container, withCurrentSource: true);
			}

			this._container = container;
		}
		public void Dispose()
		{
			this._bandStepsListener.Dispose();
			this._container?.Dispose();
		}
	}
}
