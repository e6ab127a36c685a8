/*
 * Two parallel contracts for saving a schedule to an external calendar, one for new schedules and
 * one for edits. Both are initialized from a ScheduleEditStatus, report which
 * ScheduleEditProperties they allow, return LogicResult checks, and save with a result carrying
 * ExternalScheduleSaveResult. The editor adds dirty flags, a check before moving the schedule to
 * another calendar, and a RoutineApplicableScope passed to Save.
 */
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Logics.Procedures.Sync;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Mio;
using Realms;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public interface IExternalScheduleCreator
    {
        ScheduleEditProperties AvailableProperties { get; }
        bool AllowDifferentDateRoutine { get; }

        void Initialize(ScheduleEditStatus status);
        LogicResult GetCanChangeRoutine();
        LogicResult Validate();
        LogicResult<ExternalScheduleSaveResult> Save();
    }

    public interface IExternalScheduleEditor
    {
        ScheduleEditProperties AvailableProperties { get; }
        bool AllowDifferentDateRoutine { get; }
        RoutineApplicableScopeOptions SelectableScopes { get; }
        bool IsScheduleDirty { get; }
        bool IsAttachmentDirty { get; }

        void Initialize(ScheduleEditStatus status);
        LogicResult GetCanChangeCalendar();
        LogicResult ValidateUpdateCalendar(ClientExternalCalendarId calendarId);
        LogicResult GetCanChangeRoutine();
        LogicResult Validate();
        LogicResult<ExternalScheduleSaveResult> Save(RoutineApplicableScope scope);
    }
}
