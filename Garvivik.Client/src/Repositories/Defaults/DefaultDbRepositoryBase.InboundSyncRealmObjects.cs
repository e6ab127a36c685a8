/*
 * Reads local Realm records for the inbound synchronization path through explicit
 * IInboundSyncRepositoryImpl members on the shared repository base. Most record types get a pair
 * of queries: every stored object, and those whose integer SynchronizationState is anything but
 * Synchronized. The anomaly routine type gets only the full listing. Types that carry a server id
 * also get a Resolve method that turns a client id into the server id by a primary-key lookup.
 * Every method here only reads, and all of them go through the same Realm property of the partial
 * class.
 */
using Garvivik.Shared;
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Garvivik.Client.Repositories.Defaults
{
    internal abstract partial class DefaultDbRepositoryBase : IDbRepository, IDisposable, IInboundSyncRepositoryImpl
    {
        /// <summary>
        /// Realm.All is a live, lazily evaluated collection. AsEnumerable switches to in-memory
        /// LINQ, and ToArray walks it once, so the caller gets a fixed list whose membership no
        /// longer follows later inserts or deletes. An empty table yields an empty array, not null.
        /// </summary>
        IReadOnlyList<AnomalyRoutineRealmObjectV1> IInboundSyncRepositoryImpl.GetAllAnomalyRoutineRealmObjects()
        {
            return Realm.All<AnomalyRoutineRealmObjectV1>().AsEnumerable().ToArray();
        }

        /// <summary>
        /// The Where runs before AsEnumerable, so it is applied by Realm's LINQ provider as a query
        /// rather than after every row has been loaded. The property is stored as an int, so the
        /// enum is cast for the comparison. Any stored value other than Synchronized counts as
        /// pending. Example: of five reminders with two marked Synchronized, the array holds the
        /// other three.
        /// </summary>
        IReadOnlyList<AnomalyRoutineReminderRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedAnomalyRoutineReminderRealmObjects()
        {
            return Realm.All<AnomalyRoutineReminderRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).AsEnumerable().ToArray();
        }

        IReadOnlyList<AnomalyRoutineReminderRealmObjectV1> IInboundSyncRepositoryImpl.GetAllAnomalyRoutineReminderRealmObjects()
        {
            return Realm.All<AnomalyRoutineReminderRealmObjectV1>().AsEnumerable().ToArray();
        }

        /// <summary>
        /// Stamps use the same pending and full pair as reminders. The two calls are independent
        /// queries, so calling both returns two separate arrays whose elements can overlap.
        /// </summary>
        IReadOnlyList<AnomalyRoutineStampRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedAnomalyRoutineStampRealmObjects()
        {
            return Realm.All<AnomalyRoutineStampRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).AsEnumerable().ToArray();
        }

        IReadOnlyList<AnomalyRoutineStampRealmObjectV1> IInboundSyncRepositoryImpl.GetAllAnomalyRoutineStampRealmObjects()
        {
            return Realm.All<AnomalyRoutineStampRealmObjectV1>().AsEnumerable().ToArray();
        }

        IReadOnlyList<AnomalyScheduleRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedAnomalyScheduleRealmObjects()
        {
            return Realm.All<AnomalyScheduleRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).AsEnumerable().ToArray();
        }

        IReadOnlyList<AnomalyScheduleRealmObjectV1> IInboundSyncRepositoryImpl.GetAllAnomalyScheduleRealmObjects()
        {
            return Realm.All<AnomalyScheduleRealmObjectV1>().AsEnumerable().ToArray();
        }

        /// <summary>
        /// The pending list for tasks matches a subset of what the full task listing returns, as
        /// long as no write happens between the two calls.
        /// </summary>
        IReadOnlyList<AnomalyTaskRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedAnomalyTaskRealmObjects()
        {
            return Realm.All<AnomalyTaskRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).AsEnumerable().ToArray();
        }

        IReadOnlyList<AnomalyTaskRealmObjectV1> IInboundSyncRepositoryImpl.GetAllAnomalyTaskRealmObjects()
        {
            return Realm.All<AnomalyTaskRealmObjectV1>().AsEnumerable().ToArray();
        }

        /// <summary>
        /// Maps a local attachment file id to its server id in three cases. A default client id
        /// returns the default AttachmentFileId without touching the Realm. A missing row, or a row
        /// without ServerAttachmentFileId, returns null. Otherwise the stored server value is
        /// wrapped in a new AttachmentFileId. The Resolve methods below follow the same three cases
        /// for their own types.
        /// </summary>
        AttachmentFileId? IInboundSyncRepositoryImpl.ResolveClientAttachmentFileIdOrNull(ClientAttachmentFileId id)
        {
            // Returning here means a default id never reaches UnsafeGetValue or the Realm.Find
            // lookup.
            if (id == default)
            {
                return default(AttachmentFileId);
            }
            else
            {
                // UnsafeGetValue unwraps the client id to the raw value that Realm.Find uses as
                // the primary key. Realm.Find returns null when no object has that key.
                var realmObject = Realm.Find<AttachmentFileRealmObjectV1>(ClientAttachmentFileId.UnsafeGetValue(id));
                // Both checks are needed, because the row may be absent or may exist with no
                // server id. In either case the result is null rather than a default id.
                return realmObject is not null && realmObject.ServerAttachmentFileId.HasValue
                    ? new AttachmentFileId(realmObject.ServerAttachmentFileId.Value)
                    : default(AttachmentFileId?);
            }
        }

        IReadOnlyList<AttachmentFileRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedAttachmentFileRealmObjects()
        {
            return Realm.All<AttachmentFileRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).AsEnumerable().ToArray();
        }

        IReadOnlyList<AttachmentFileRealmObjectV1> IInboundSyncRepositoryImpl.GetAllAttachmentFileRealmObjects()
        {
            return Realm.All<AttachmentFileRealmObjectV1>().AsEnumerable().ToArray();
        }

        /// <summary>
        /// Attachment file sets resolve like attachment files, through their own primary key and
        /// ServerAttachmentFileSetId.
        /// </summary>
        AttachmentFileSetId? IInboundSyncRepositoryImpl.ResolveClientAttachmentFileSetIdOrNull(ClientAttachmentFileSetId id)
        {
            if (id == default)
            {
                return default(AttachmentFileSetId);
            }
            else
            {
                var realmObject = Realm.Find<AttachmentFileSetRealmObjectV1>(ClientAttachmentFileSetId.UnsafeGetValue(id));
                return realmObject is not null && realmObject.ServerAttachmentFileSetId.HasValue
                    ? new AttachmentFileSetId(realmObject.ServerAttachmentFileSetId.Value)
                    : default(AttachmentFileSetId?);
            }
        }

        IReadOnlyList<AttachmentFileSetRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedAttachmentFileSetRealmObjects()
        {
            return Realm.All<AttachmentFileSetRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).AsEnumerable().ToArray();
        }

        IReadOnlyList<AttachmentFileSetRealmObjectV1> IInboundSyncRepositoryImpl.GetAllAttachmentFileSetRealmObjects()
        {
            return Realm.All<AttachmentFileSetRealmObjectV1>().AsEnumerable().ToArray();
        }

        /// <summary>
        /// Example: a ClientCalendarId whose row holds a ServerCalendarId value v resolves to new
        /// CalendarId(v). The same id resolves to null once the row is gone or if v was never set.
        /// </summary>
        CalendarId? IInboundSyncRepositoryImpl.ResolveClientCalendarIdOrNull(ClientCalendarId id)
        {
            if (id == default)
            {
                return default(CalendarId);
            }
            else
            {
                var realmObject = Realm.Find<CalendarRealmObjectV1>(ClientCalendarId.UnsafeGetValue(id));
                return realmObject is not null && realmObject.ServerCalendarId.HasValue
                    ? new CalendarId(realmObject.ServerCalendarId.Value)
                    : default(CalendarId?);
            }
        }

        /// <summary>
        /// Calendars can be read both as a pending list and as a full list. The pending filter is
        /// identical to the other types, so a calendar counts as pending whatever its
        /// non-Synchronized state value is.
        /// </summary>
        IReadOnlyList<CalendarRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedCalendarRealmObjects()
        {
            return Realm.All<CalendarRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).AsEnumerable().ToArray();
        }

        IReadOnlyList<CalendarRealmObjectV1> IInboundSyncRepositoryImpl.GetAllCalendarRealmObjects()
        {
            return Realm.All<CalendarRealmObjectV1>().AsEnumerable().ToArray();
        }

        /// <summary>
        /// Label definitions follow the Find-then-check pattern using
        /// ServerCalendarLabelDefinitionId, so a definition with no server value resolves to null.
        /// </summary>
        CalendarLabelDefinitionId? IInboundSyncRepositoryImpl.ResolveClientCalendarLabelDefinitionIdOrNull(ClientCalendarLabelDefinitionId id)
        {
            if (id == default)
            {
                return default(CalendarLabelDefinitionId);
            }
            else
            {
                var realmObject = Realm.Find<CalendarLabelDefinitionRealmObjectV1>(ClientCalendarLabelDefinitionId.UnsafeGetValue(id));
                return realmObject is not null && realmObject.ServerCalendarLabelDefinitionId.HasValue
                    ? new CalendarLabelDefinitionId(realmObject.ServerCalendarLabelDefinitionId.Value)
                    : default(CalendarLabelDefinitionId?);
            }
        }

        IReadOnlyList<CalendarLabelDefinitionRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedCalendarLabelDefinitionRealmObjects()
        {
            return Realm.All<CalendarLabelDefinitionRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).AsEnumerable().ToArray();
        }

        IReadOnlyList<CalendarLabelDefinitionRealmObjectV1> IInboundSyncRepositoryImpl.GetAllCalendarLabelDefinitionRealmObjects()
        {
            return Realm.All<CalendarLabelDefinitionRealmObjectV1>().AsEnumerable().ToArray();
        }

        /// <summary>
        /// Calendar sets resolve through ServerCalendarSetId. A default ClientCalendarSetId
        /// short-circuits before any lookup, as in the other Resolve methods.
        /// </summary>
        CalendarSetId? IInboundSyncRepositoryImpl.ResolveClientCalendarSetIdOrNull(ClientCalendarSetId id)
        {
            if (id == default)
            {
                return default(CalendarSetId);
            }
            else
            {
                var realmObject = Realm.Find<CalendarSetRealmObjectV1>(ClientCalendarSetId.UnsafeGetValue(id));
                return realmObject is not null && realmObject.ServerCalendarSetId.HasValue
                    ? new CalendarSetId(realmObject.ServerCalendarSetId.Value)
                    : default(CalendarSetId?);
            }
        }

        IReadOnlyList<CalendarSetRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedCalendarSetRealmObjects()
        {
            return Realm.All<CalendarSetRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).AsEnumerable().ToArray();
        }

        IReadOnlyList<CalendarSetRealmObjectV1> IInboundSyncRepositoryImpl.GetAllCalendarSetRealmObjects()
        {
            return Realm.All<CalendarSetRealmObjectV1>().AsEnumerable().ToArray();
        }

        /// <summary>
        /// Set items and set item positions are exposed only as row lists in this class, with no
        /// client-to-server id mapping.
        /// </summary>
        IReadOnlyList<CalendarSetItemRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedCalendarSetItemRealmObjects()
        {
            return Realm.All<CalendarSetItemRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).AsEnumerable().ToArray();
        }

        IReadOnlyList<CalendarSetItemRealmObjectV1> IInboundSyncRepositoryImpl.GetAllCalendarSetItemRealmObjects()
        {
            return Realm.All<CalendarSetItemRealmObjectV1>().AsEnumerable().ToArray();
        }

        IReadOnlyList<CalendarSetItemPositionRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedCalendarSetItemPositionRealmObjects()
        {
            return Realm.All<CalendarSetItemPositionRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).AsEnumerable().ToArray();
        }

        IReadOnlyList<CalendarSetItemPositionRealmObjectV1> IInboundSyncRepositoryImpl.GetAllCalendarSetItemPositionRealmObjects()
        {
            return Realm.All<CalendarSetItemPositionRealmObjectV1>().AsEnumerable().ToArray();
        }

        /// <summary>
        /// Daily reminder preferences use the same int comparison against Synchronized. An empty
        /// Realm table gives an empty array from both this query and the full listing.
        /// </summary>
        IReadOnlyList<DailyReminderPreferenceRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedDailyReminderPreferenceRealmObjects()
        {
            return Realm.All<DailyReminderPreferenceRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).AsEnumerable().ToArray();
        }

        IReadOnlyList<DailyReminderPreferenceRealmObjectV1> IInboundSyncRepositoryImpl.GetAllDailyReminderPreferenceRealmObjects()
        {
            return Realm.All<DailyReminderPreferenceRealmObjectV1>().AsEnumerable().ToArray();
        }

        /// <summary>
        /// Diaries are read with the same pair as notes further down. Each call copies matches into
        /// a new array, so repeated calls return distinct arrays.
        /// </summary>
        IReadOnlyList<DiaryRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedDiaryRealmObjects()
        {
            return Realm.All<DiaryRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).AsEnumerable().ToArray();
        }

        IReadOnlyList<DiaryRealmObjectV1> IInboundSyncRepositoryImpl.GetAllDiaryRealmObjects()
        {
            return Realm.All<DiaryRealmObjectV1>().AsEnumerable().ToArray();
        }

        /// <summary>
        /// Diarybooks resolve through ServerDiarybookId. The lookup goes by the unwrapped client
        /// value, so two client ids with the same raw value find the same row.
        /// </summary>
        DiarybookId? IInboundSyncRepositoryImpl.ResolveClientDiarybookIdOrNull(ClientDiarybookId id)
        {
            if (id == default)
            {
                return default(DiarybookId);
            }
            else
            {
                var realmObject = Realm.Find<DiarybookRealmObjectV1>(ClientDiarybookId.UnsafeGetValue(id));
                return realmObject is not null && realmObject.ServerDiarybookId.HasValue
                    ? new DiarybookId(realmObject.ServerDiarybookId.Value)
                    : default(DiarybookId?);
            }
        }

        IReadOnlyList<DiarybookRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedDiarybookRealmObjects()
        {
            return Realm.All<DiarybookRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).AsEnumerable().ToArray();
        }

        IReadOnlyList<DiarybookRealmObjectV1> IInboundSyncRepositoryImpl.GetAllDiarybookRealmObjects()
        {
            return Realm.All<DiarybookRealmObjectV1>().AsEnumerable().ToArray();
        }

        /// <summary>
        /// External calendars use ServerExternalCalendarId. Like every Resolve method here, this
        /// reads one object by key instead of scanning the table.
        /// </summary>
        ExternalCalendarId? IInboundSyncRepositoryImpl.ResolveClientExternalCalendarIdOrNull(ClientExternalCalendarId id)
        {
            if (id == default)
            {
                return default(ExternalCalendarId);
            }
            else
            {
                var realmObject = Realm.Find<ExternalCalendarRealmObjectV1>(ClientExternalCalendarId.UnsafeGetValue(id));
                return realmObject is not null && realmObject.ServerExternalCalendarId.HasValue
                    ? new ExternalCalendarId(realmObject.ServerExternalCalendarId.Value)
                    : default(ExternalCalendarId?);
            }
        }

        IReadOnlyList<ExternalCalendarRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedExternalCalendarRealmObjects()
        {
            return Realm.All<ExternalCalendarRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).AsEnumerable().ToArray();
        }

        IReadOnlyList<ExternalCalendarRealmObjectV1> IInboundSyncRepositoryImpl.GetAllExternalCalendarRealmObjects()
        {
            return Realm.All<ExternalCalendarRealmObjectV1>().AsEnumerable().ToArray();
        }

        /// <summary>
        /// Notes are listed but not resolved here. The Where is evaluated by Realm before
        /// materialization, as in the other pending queries.
        /// </summary>
        IReadOnlyList<NoteRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedNoteRealmObjects()
        {
            return Realm.All<NoteRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).AsEnumerable().ToArray();
        }

        IReadOnlyList<NoteRealmObjectV1> IInboundSyncRepositoryImpl.GetAllNoteRealmObjects()
        {
            return Realm.All<NoteRealmObjectV1>().AsEnumerable().ToArray();
        }

        /// <summary>
        /// Notebooks resolve through ServerNotebookId. The result is null both for an unknown
        /// client id and for a stored notebook that has no server id.
        /// </summary>
        NotebookId? IInboundSyncRepositoryImpl.ResolveClientNotebookIdOrNull(ClientNotebookId id)
        {
            if (id == default)
            {
                return default(NotebookId);
            }
            else
            {
                var realmObject = Realm.Find<NotebookRealmObjectV1>(ClientNotebookId.UnsafeGetValue(id));
                return realmObject is not null && realmObject.ServerNotebookId.HasValue
                    ? new NotebookId(realmObject.ServerNotebookId.Value)
                    : default(NotebookId?);
            }
        }

        IReadOnlyList<NotebookRealmObjectV1> IInboundSyncRepositoryImpl.GetNotSynchronizedNotebookRealmObjects()
        {
            return Realm.All<NotebookRealmObjectV1>().Where(x => x.SynchronizationState != (int)SynchronizationState.Synchronized).AsEnumerable().ToArray();
        }

        /// <summary>
        /// Full notebook listing, materialized once into an array like every other GetAll method in
        /// this class.
        /// </summary>
        IReadOnlyList<NotebookRealmObjectV1> IInboundSyncRepositoryImpl.GetAllNotebookRealmObjects()
        {
            return Realm.All<NotebookRealmObjectV1>().AsEnumerable().ToArray();
        }
    }
}
