/*
 * Relays adorner sources of one type from calendar adorner containers into one replaying stream.
 * Listen registers a callback on a container and can also push that container's current sources.
 * Remove pushes the container's removal sources. GetCurrentSources takes a snapshot of sources
 * across several containers.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Garvivik.Client.Droid.Views.Calendar;

namespace Garvivik.Client.Droid.ViewModels
{
	public class ContainerListener<TSource> : IContainerListener
		where TSource : IAdornerSource
	{
		private readonly ISubject<TSource> _updated;
		public IObservable<TSource> Updated => this._updated;
		public IReadOnlyList<TSource> GetCurrentSources(IReadOnlyCollection<CalendarAdornerContainer> containers)
		{
			return containers.SelectMany(x => x.GetCurrentSources<TSource>()).ToArray();
		}
		public void Listen(CalendarAdornerContainer container, bool withCurrentSource)
		{
			container.RegisterListener<TSource>(x => this._updated.OnNext(x));

			if (withCurrentSource)
			{
				var sources = container.GetCurrentSources<TSource>();
				foreach (var source in sources)
				{
					this._updated.OnNext(source);
				}
			}
		}
		public void Remove(CalendarAdornerContainer container)
		{
			foreach (var source in container.GetRemoveSources<TSource>())
			{
				this._updated.OnNext(source);
			}
		}
		public ContainerListener()
		{
			// A ReplaySubject keeps every pushed source, so a subscriber that arrives late still
			// receives all earlier updates.
			this._updated = new ReplaySubject<TSource>();
		}
	}
}
