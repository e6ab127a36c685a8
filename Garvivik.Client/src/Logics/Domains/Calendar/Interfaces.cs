/*
 * Contracts for what the calendar shows and where it comes from: items with a term, bands and
 * timeline entries for drawing, and providers that load items per calendar set and date range.
 * Complex providers also expose their sources, an ordering of them and a way to update a source's
 * settings, using Type, IDictionary and the non-generic ICalendarItemSource so callers need not
 * know the id type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Threading.Tasks;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Logics.Domains.Stamp;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public interface IAttachmentEditable
    {
        /// <remarks>
        /// 通常、編集時に渡すときは自身への参照渡し。<br />
        /// 例外として以下２パターンのみ。<br />
        /// １：新規作成時に添付ファイルを追加したとき。<br />
        /// ２：下書きから復帰したとき。<br />
        /// </remarks>
        ClientAttachmentFileSetId? AttachmentFileSetId { get; }

        void DeleteAttachmentFile(ClientAttachmentFileId attachmentFileId);
    }

    /// <summary>
    /// Values 1 to 3 have the same names and numbers as CalendarTimelineItemType.
    /// </summary>
    public enum CalendarBandType
    {
        Schedule = 1,
        IncompletedTask = 2,
        FinishedTask = 3,
    }

    public interface ICalendarBand
    {
        CalendarBandType Type { get; }
        UserDateTime Start { get; }
        UserDateTime End { get; }
        Shared.Media.Color Color { get; }
        string Text { get; }
        bool HasBackground { get; }
    }

    public interface ICalendarItem
    {
        UserTerm CalendarTerm { get; }
    }

    /// <summary>
    /// Spaced in thousands, with RestrictedProject at 4100 inside the Project block, so ordering by
    /// value puts it directly after Project.
    /// </summary>
    public enum CalendarItemSourceCategoryType
    {
        CalendarLabel = 1000,
        ExternalCalendar = 2000,
        Others = 3000,
        Project = 4000,
        RestrictedProject = 4100,
    }

    public interface ICalendarItemProvider
    {
        void Reload(ClientCalendarSetId calendarSetId);
        /// <summary>
        /// Reload takes the calendar set while this call takes only dates; the profiler session is
        /// optional and defaults to null.
        /// </summary>
        IReadOnlyList<ICalendarItem> GetCalendarItems(UserDate fromDate, UserDate toDate, IProfilerSession profilerSession = null);
    }

    public interface IComplexCalendarItemProvider : ICalendarItemProvider
    {
        Type SourceType { get; }
        Type IdType { get; }

        IDictionary GetSourcesWithId();
        IReadOnlyList<ICalendarItemSource> GetOrderedSources();
        ICalendarItemSource UpdateSettings(ICalendarItemSource source, CalendarItemSourceSettings settings);
    }

    public interface ICalendarItemSource
    {
        CalendarItemSourceCategory Category { get; }
        string Name { get; }
        Shared.Media.Color Color { get; }
        bool CanEdit { get; }
        int OrderInCategory { get; }
        [JetBrains.Annotations.NotNull] CalendarItemSourceSettings Settings { get; }
    }

    /// <summary>
    /// Typed view of a source whose id is a struct implementing IObjectId&lt;long&gt;.
    /// </summary>
    public interface ICalendarItemSource<out TSourceId> : ICalendarItemSource
        where TSourceId : struct, Shared.IObjectId<long>
    {
        TSourceId Id { get; }
    }

    public enum CalendarRangeType
    {
        Calendar,
        Drawer,
        Reminder,
        SearchCalendar,
        Widget,
        WidgetListService,
        StickyNotificationBar,
    }

    public enum CalendarTimelineItemType
    {
        Schedule = 1,
        IncompletedTask = 2,
        FinishedTask = 3,
    }

    public interface ICalendarTimelineItem
    {
        CalendarTimelineItemType Type { get; }
        ICalendarItem Source { get; }
        UserDateTime Start { get; }
        /// <summary>
        /// Length is given in minutes from Start rather than as an end time; for example Start
        /// 10:00 with 90 gives an entry ending at 11:30.
        /// </summary>
        int TotalMinutes { get; }

        Shared.Media.Color Color { get; }

        string Text { get; }
        int LineCount { get; }
        double ItemPosition { get; }
        double ItemWidth { get; }
    }

    public enum CalendarUpdatedItemType
    {
        Schedule,
        Task,
        Diary,
        StandaloneStamp,
        Routine,
        ExternalItem,
    }
}
