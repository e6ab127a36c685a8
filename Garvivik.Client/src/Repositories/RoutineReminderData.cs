/*
 * Stores one reminder on a routine for a given user, with its type and MarginMinutes;
 * AnomalyRoutineReminderData has the same shape tied to an anomaly routine instead.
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
    public class RoutineReminderData : UserDataObjectBase
    {
        [NotNull]
        public ClientRoutineReminderId RoutineReminderId { get; set; }

        [NotNull]
        public UserId UserId { get; set; }

        [NotNull]
        public ClientRoutineId RoutineId { get; set; }

        [NotNull]
        public RoutineReminderType RoutineReminderType { get; set; }

        [NotNull]
        public MarginMinutes MarginMinutes { get; set; }

        public override string ToString()
        {
            // Prints only RoutineReminderId; the user and routine ids are left out of the string.
            return $"RoutineReminder({string.Join(", ", new object?[] { RoutineReminderId })})";
        }

        public RoutineReminderData ShallowClone()
        {
            return (RoutineReminderData)MemberwiseClone();
        }
    }
}
