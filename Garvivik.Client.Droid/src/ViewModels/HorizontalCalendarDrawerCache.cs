/*
 * Month-based drawer cache. Its nested term provider yields container terms whose GetPreviousTerm
 * and GetNextTerm both throw NotSupportedException. Code that walks terms from one of these must
 * therefore stop at the single term it already holds and must not step to neighbouring months.
 */
using System;

using Garvivik.Shared;

namespace Garvivik.Client.Droid.ViewModels;

/// <inheritdoc cref="ScheduleFocusDrawerCacheBase"/>
public partial class HorizontalCalendarDrawerCache : ScheduleFocusDrawerCacheBase
{
	public override UserTerm Term { get; }

	private partial class MonthlyContainerTermProvider : IScheduleFocusDrawerContainerTermProvider
	{
		private UserTerm _currentViewTerm;

		public MonthlyContainerTermProvider()
		{
		}

		private partial class MonthlyContainerTerm : IScheduleFocusDrawerContainerTerm
		{
			private readonly UserTerm _term;

			public UserTerm Value { get; }

			public bool IsFirstTerm { get; }

			public bool IsLastTerm { get; }

			public IScheduleFocusDrawerContainerTerm GetPreviousTerm()
			{
				// 月単位では無限スクロールに非対応なので１ヶ月分しか読み込まない実装です。
				throw new NotSupportedException();
			}

			public IScheduleFocusDrawerContainerTerm GetNextTerm()
			{
				// 月単位では無限スクロールに非対応なので１ヶ月分しか読み込まない実装です。
				throw new NotSupportedException();
			}
		}
	}
}
