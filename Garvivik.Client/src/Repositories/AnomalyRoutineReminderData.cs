/*
 * Stores one reminder row for a user on an anomaly routine, holding its reminder type and a
 * MarginMinutes value. It has the same shape as RoutineReminderData, with ClientAnomalyRoutineId
 * in place of ClientRoutineId.
 */
using JetBrains.Annotations;
using Garvivik.Shared;
using System.Collections.Immutable;
using System.Linq;

#pragma warning disable CA1051
#pragma warning disable CA1056
#pragma warning disable CA1307
#pragma warning disable CA2225
#pragma warning disable CS8618

namespace Garvivik.Client.Repositories
{
    public class AnomalyRoutineReminderData : UserDataObjectBase
    {
        [NotNull]
        public ClientAnomalyRoutineReminderId AnomalyRoutineReminderId { get; set; }

        [NotNull]
        public UserId UserId { get; set; }

        [NotNull]
        public ClientAnomalyRoutineId AnomalyRoutineId { get; set; }

        [NotNull]
        public AnomalyRoutineReminderType AnomalyRoutineReminderType { get; set; }

        [NotNull]
        public MarginMinutes MarginMinutes { get; set; }

        public override string ToString()
        {
            // Only AnomalyRoutineReminderId appears, as "AnomalyRoutineReminder(" plus the id's
            // string plus ")", so the user and margin stay out of log lines.
            return $"AnomalyRoutineReminder({string.Join(", ", new object?[] { AnomalyRoutineReminderId })})";
        }

        public AnomalyRoutineReminderData ShallowClone()
        {
            return (AnomalyRoutineReminderData)MemberwiseClone();
        }
    }
}
