/*
 * Bit flags for editable task properties; All = 31 is 1+2+4+8+16, the union of the five, so a new
 * flag needs All updated.
 */
using System;
using System.Collections.Immutable;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Shared;
using Garvivik.Client.Logics.Domains.Stamp;
using Garvivik.Client.Repositories;

namespace Garvivik.Client.Logics.Domains.ToDo
{
    [Flags]
    public enum TaskEditProperties
    {
        None = 0,
        Date = 1,
        Project = 2,
        Label = 4,
        Reminder = 8,
        Routine = 16,

        All = 31,
    }
}
