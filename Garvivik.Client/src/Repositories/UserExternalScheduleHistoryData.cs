/*
 * Records a user's external schedule by calendar type, external calendar id and a string
 * ScheduleIdentifier, under its own history id. It is a mutable record with a ToString label and a
 * shallow-copy helper.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public class UserExternalScheduleHistoryData : UserDataObjectBase
    {
        [NotNull] public ClientUserExternalScheduleHistoryId UserExternalScheduleHistoryId { get; set; }
        [NotNull] public UserId UserId { get; set; }
        [NotNull] public ExternalCalendarType CalendarType { get; set; }
        [NotNull] public ClientExternalCalendarId ExternalCalendarId { get; set; }
        [NotNull] public string ScheduleIdentifier { get; set; }

        public override string ToString() => $"UserExternalScheduleHistory({string.Join(", ", UserExternalScheduleHistoryId)})";

        public UserExternalScheduleHistoryData ShallowClone() => (UserExternalScheduleHistoryData)MemberwiseClone();
    }
}
