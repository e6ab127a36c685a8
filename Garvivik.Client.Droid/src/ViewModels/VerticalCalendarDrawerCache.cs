/*
 * Week-based drawer cache. Its nested term provider builds container terms, each anchored by a
 * head day of week and a week number. A static weeks-per-container count is shared by every term.
 */
using System;

using Java.Util;

using Garvivik.Shared;

namespace Garvivik.Client.Droid.ViewModels;

/// <summary>
/// <see cref="ScheduleFocusDrawerCacheBase"/> の週単位のコンポーネントの実装クラスです。
/// </summary>
public partial class VerticalCalendarDrawerCache : ScheduleFocusDrawerCacheBase
{
	public override UserTerm Term { get; }

	private partial class WeeklyContainerTermProvider : IScheduleFocusDrawerContainerTermProvider
	{
		public WeeklyContainerTermProvider()
		{
		}

		private partial class WeeklyContainerTerm : IScheduleFocusDrawerContainerTerm
		{
			private static readonly int _weeksInContainer;

			private readonly DayOfWeek _headDayOfWeek;

			private readonly int _weekNumber;
			private readonly UserTerm _term;

			public UserTerm Value { get; }

			public bool IsFirstTerm { get; }

			public bool IsLastTerm { get; }
		}
	}
}
