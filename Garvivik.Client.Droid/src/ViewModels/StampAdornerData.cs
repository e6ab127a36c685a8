/*
 * Immutable adorner payload holding the weeks it covers, whether it adds, updates or removes, the
 * stamps and an urgency flag. StampAdornerSourceProvider passes null stamps for removal.
 */
using System.Collections.Generic;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.ViewModels
{
	public class StampAdornerData : IAdornerSource
	{
		public IReadOnlyList<UserWeek> Weeks { get; }
		public CalendarAdornerContainerEvent Event { get; }
		public IReadOnlyList<Stamp> Stamps { get; }
		public bool IsUrgent { get; }
		public StampAdornerData(IReadOnlyList<UserWeek> weeks, CalendarAdornerContainerEvent @event, IReadOnlyList<Stamp> stamps, bool isUrgent)
		{
			this.Weeks = weeks;
			this.Event = @event;
			this.Stamps = stamps;
			this.IsUrgent = isUrgent;
		}
	}
}
