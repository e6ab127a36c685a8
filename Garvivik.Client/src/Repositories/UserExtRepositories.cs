/*
 * Plain data classes for per-user records kept in the local store. They cover calendar and routine
 * preferences, schedule history, special object references, stamp history, stamp set positions and
 * status, task positions and preferences, and theme status. Each derives from UserDataObjectBase
 * and carries its own client id plus the owning UserId. The [NotNull] marks are JetBrains
 * annotations read by analysis tools and are not enforced when a property is set. Most classes
 * offer ShallowClone for editing a copy; the stamp set status and theme status classes have no
 * such method.
 */
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using Realms;

namespace Garvivik.Client.Repositories
{
    /// <summary>
    /// Links a user to a read-only calendar with a required Color.
    /// </summary>
    public class UserReadOnlyCalendarPreferenceData : UserDataObjectBase
    {
        [NotNull]
        public ClientUserReadOnlyCalendarPreferenceId UserReadOnlyCalendarPreferenceId { get; set; }

        [NotNull]
        public UserId UserId { get; set; }

        [NotNull]
        public ReadOnlyCalendarId ReadOnlyCalendarId { get; set; }

        [NotNull]
        public Color Color { get; set; }

        public override string ToString()
        {
            // For a single value string.Join adds no separator, so the text is the type name with
            // the id in parentheses.
            return $"UserReadOnlyCalendarPreference({string.Join(", ", this.UserReadOnlyCalendarPreferenceId)})";
        }

        public UserReadOnlyCalendarPreferenceData ShallowClone()
        {
            // MemberwiseClone copies each field one by one, so reference-typed members stay shared
            // between the copy and the original.
            return (UserReadOnlyCalendarPreferenceData)this.MemberwiseClone();
        }
    }

    public class UserRoutineFamilyPreferenceData : UserDataObjectBase
    {
        [NotNull]
        public ClientUserRoutineFamilyPreferenceId UserRoutineFamilyPreferenceId { get; set; }

        [NotNull]
        public UserId UserId { get; set; }

        [NotNull]
        public RoutineFamilyType RoutineFamilyType { get; set; }

        /// <summary>
        /// Holds either a routine id or an anomaly routine id, with RoutineFamilyType stored beside
        /// it as a separate field.
        /// </summary>
        [NotNull]
        public AnyOfObjectId<ClientRoutineId, ClientAnomalyRoutineId> RoutineFamilyId { get; set; }

        /// <summary>
        /// Both preference fields are nullable here, unlike UserTaskPreferenceData, where IsStarred
        /// is a plain bool.
        /// </summary>
        public Color? Color { get; set; }

        public bool? IsStarred { get; set; }

        public override string ToString()
        {
            return $"UserRoutineFamilyPreference({string.Join(", ", this.UserRoutineFamilyPreferenceId)})";
        }

        public UserRoutineFamilyPreferenceData ShallowClone()
        {
            return (UserRoutineFamilyPreferenceData)this.MemberwiseClone();
        }
    }

    public class UserScheduleHistoryData : UserDataObjectBase
    {
        [NotNull]
        public ClientUserScheduleHistoryId UserScheduleHistoryId { get; set; }

        [NotNull]
        public UserId UserId { get; set; }

        [NotNull]
        public ClientCalendarId CalendarId { get; set; }

        [NotNull]
        public ClientScheduleId ScheduleId { get; set; }

        public override string ToString()
        {
            return $"UserScheduleHistory({string.Join(", ", this.UserScheduleHistoryId)})";
        }

        public UserScheduleHistoryData ShallowClone()
        {
            return (UserScheduleHistoryData)this.MemberwiseClone();
        }
    }

    public class UserSpecialObjectReferenceData : UserDataObjectBase
    {
        public ClientUserSpecialObjectReferenceId UserSpecialObjectReferenceId { get; set; }

        [NotNull]
        public UserId UserId { get; set; }

        [NotNull]
        public SpecialObjectReferenceType ObjectReferenceType { get; set; }

        /// <summary>
        /// Can hold an id of any of the seven listed calendar, project, note, diary and calendar
        /// set types, with ObjectReferenceType stored beside it.
        /// </summary>
        [NotNull]
        public AnyOfObjectId<ClientCalendarId, ClientProjectFolderId, ClientProjectId, ClientNoteFolderId, ClientNotebookId, ClientDiarybookId, ClientCalendarSetId> ObjectId { get; set; }

        public override string ToString()
        {
            return $"UserSpecialObjectReference({string.Join(", ", this.UserSpecialObjectReferenceId)})";
        }

        public UserSpecialObjectReferenceData ShallowClone()
        {
            return (UserSpecialObjectReferenceData)this.MemberwiseClone();
        }
    }

    public class UserStampHistoryData : UserDataObjectBase
    {
        [NotNull]
        public ClientUserStampHistoryId UserStampHistoryId { get; set; }

        [NotNull]
        public UserId UserId { get; set; }

        [NotNull]
        public StampId StampId { get; set; }

        /// <summary>
        /// Typed as UserDateTime, whereas the stamp set records elsewhere in this file use
        /// JstClientDateTime and JstServerDateTime values.
        /// </summary>
        [NotNull]
        public UserDateTime LastUsedAt { get; set; }

        public override string ToString()
        {
            return $"UserStampHistory({string.Join(", ", this.UserStampHistoryId)})";
        }

        public UserStampHistoryData ShallowClone()
        {
            return (UserStampHistoryData)this.MemberwiseClone();
        }
    }

    public class UserStampSetPositionData : UserDataObjectBase
    {
        [NotNull]
        public ClientUserStampSetPositionId UserStampSetPositionId { get; set; }

        [NotNull]
        public UserId UserId { get; set; }

        [NotNull]
        public StampSetId StampSetId { get; set; }

        /// <summary>
        /// On value types such as int and bool the [NotNull] mark adds nothing that the type does
        /// not already guarantee.
        /// </summary>
        [NotNull]
        public int Position { get; set; }

        [NotNull]
        public bool Hidden { get; set; }

        /// <summary>
        /// A client-side timestamp, unlike ActivatedAt on the status records, which is a
        /// JstServerDateTime.
        /// </summary>
        [NotNull]
        public JstClientDateTime DownloadedAt { get; set; }

        public override string ToString()
        {
            return $"UserStampSetPosition({string.Join(", ", this.UserStampSetPositionId)})";
        }

        public UserStampSetPositionData ShallowClone()
        {
            return (UserStampSetPositionData)this.MemberwiseClone();
        }
    }

    public class UserStampSetStatusData : UserDataObjectBase
    {
        [NotNull]
        public ClientUserStampSetStatusId UserStampSetStatusId { get; set; }

        [NotNull]
        public UserId UserId { get; set; }

        [NotNull]
        public StampSetId StampSetId { get; set; }

        [NotNull]
        public string Name { get; set; }

        [NotNull]
        public StampSetAssignmentReason Reason { get; set; }

        /// <summary>
        /// Both commodity ids are nullable, so a status record can be stored without a linked
        /// commodity or SKU.
        /// </summary>
        public StampSetCommodityId? StampSetCommodityId { get; set; }

        public StampSetCommoditySKUId? StampSetCommoditySKUId { get; set; }

        [NotNull]
        public JstServerDateTime ActivatedAt { get; set; }

        [NotNull]
        public StampSetStatus Status { get; set; }

        /// <summary>
        /// A null value stores no end time for use.
        /// </summary>
        public JstServerDateTime? UsableUntil { get; set; }

        public override string ToString()
        {
            return $"UserStampSetStatus({string.Join(", ", this.UserStampSetStatusId)})";
        }
    }

    public class UserTaskFamilyPositionData : UserDataObjectBase
    {
        [NotNull]
        public ClientUserTaskFamilyPositionId UserTaskFamilyPositionId { get; set; }

        [NotNull]
        public UserId UserId { get; set; }

        [NotNull]
        public ClientProjectId ProjectId { get; set; }

        [NotNull]
        public int Position { get; set; }

        [NotNull]
        public TaskFamilyType TaskFamilyType { get; set; }

        /// <summary>
        /// Holds one of three id kinds (task, routine or anomaly routine), with TaskFamilyType
        /// stored beside it.
        /// </summary>
        [NotNull]
        public AnyOfObjectId<ClientTaskId, ClientRoutineId, ClientAnomalyRoutineId> TaskFamilyId { get; set; }

        public override string ToString()
        {
            return $"UserTaskFamilyPosition({string.Join(", ", this.UserTaskFamilyPositionId)})";
        }

        public UserTaskFamilyPositionData ShallowClone()
        {
            return (UserTaskFamilyPositionData)this.MemberwiseClone();
        }
    }

    public class UserTaskPreferenceData : UserDataObjectBase
    {
        [NotNull]
        public ClientUserTaskPreferenceId UserTaskPreferenceId { get; set; }

        [NotNull]
        public UserId UserId { get; set; }

        [NotNull]
        public ClientTaskId TaskId { get; set; }

        public Color? Color { get; set; }

        [NotNull]
        public bool IsStarred { get; set; }

        public override string ToString()
        {
            return $"UserTaskPreference({string.Join(", ", this.UserTaskPreferenceId)})";
        }

        public UserTaskPreferenceData ShallowClone()
        {
            return (UserTaskPreferenceData)this.MemberwiseClone();
        }
    }

    /// <summary>
    /// Mirrors UserStampSetStatusData field for field, with theme ids, ThemeAssignmentReason and
    /// ThemeStatus in place of the stamp set ones.
    /// </summary>
    public class UserThemeStatusData : UserDataObjectBase
    {
        [NotNull]
        public ClientUserThemeStatusId UserThemeStatusId { get; set; }

        [NotNull]
        public UserId UserId { get; set; }

        [NotNull]
        public ThemeId ThemeId { get; set; }

        [NotNull]
        public string Name { get; set; }

        [NotNull]
        public ThemeAssignmentReason Reason { get; set; }

        public ThemeCommodityId? ThemeCommodityId { get; set; }

        public ThemeCommoditySKUId? ThemeCommoditySKUId { get; set; }

        [NotNull]
        public JstServerDateTime ActivatedAt { get; set; }

        [NotNull]
        public ThemeStatus Status { get; set; }

        public JstServerDateTime? UsableUntil { get; set; }

        public override string ToString()
        {
            return $"UserThemeStatus({string.Join(", ", this.UserThemeStatusId)})";
        }
    }
}
