/*
 * Flags choosing which reminder editors apply; Both is the union of the two bits, 0b11, and None
 * is 0.
 */
using System.Collections.Immutable;
using Garvivik.Client.Logics.Domains.Stamp;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Domains.ToDo
{
    [System.Flags]
    public enum ReminderEditorType
    {
        None = 0b00,
        StartReminder = 0b01,
        EndReminder = 0b10,
        Both = ReminderEditorType.StartReminder | ReminderEditorType.EndReminder,
    }
}
