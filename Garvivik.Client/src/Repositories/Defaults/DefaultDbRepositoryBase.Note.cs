/*
 * Reads and writes diary, diarybook, external calendar and note rows in the Realm store,
 * converting between Realm objects and the client's data types. Insert methods issue an id when
 * the data's id is still default, add a new Realm object with no server id and
 * SynchronizationState 1, and return the id. Update methods find the row by client id, throw or
 * fall back to insert when it is missing, overwrite every field and set SynchronizationState 2.
 * Deletion only stamps ClientDeletedAt, and most reads drop such rows through a cached "not
 * deleted" filter. Each operation runs inside a profiler scope whenever ProfilerSession is set.
 */
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Realms;
using static Garvivik.Shared.NullableExtensions;

namespace Garvivik.Client.Repositories.Defaults
{
    internal abstract partial class DefaultDbRepositoryBase : IDbRepository, IInboundSyncRepositoryImpl
    {
        /// <summary>
        /// Finds the diary whose AttachmentFileSetId matches and returns it as DiaryData, or null
        /// when QuerySingleRealm finds nothing. With ignoreDeleted left true, the deleted-at check
        /// is passed as a second filter, so soft-deleted diaries are not returned.
        /// </summary>
        protected DiaryData GetDiaryDataByAttachmentFileSetIdOrNull(ClientAttachmentFileSetId attachmentFileSetId, bool ignoreDeleted = true)
        {
            using (ProfilerSession?.Profile(nameof(GetDiaryDataByAttachmentFileSetIdOrNull), ProfilerCategory.RealmRawAccess))
            {
                ProfilerSession?.SetDescription($"attachmentFileSetId={attachmentFileSetId}");

                // The raw value is held in a local so the expression captures a plain nullable
                // long rather than the id wrapper.
                var attachmentFileSetId_ = (long?)ClientAttachmentFileSetId.UnsafeGetValue(attachmentFileSetId);
                Expression<Func<DiaryRealmObjectV1, bool>> filter1 = x => x.AttachmentFileSetId == attachmentFileSetId_;
                var filter = ignoreDeleted ? new[] { filter1, DiaryDeletedAtCheck } : new[] { filter1 };
                return QuerySingleRealm(filter, false)?.ToData();
            }
        }

        protected ClientDiarybookId InsertData([NotNull] DiarybookData data)
        {
            using (ProfilerSession?.Profile("InsertDiarybookData", ProfilerCategory.RealmRawAccess))
            {
                ProfilerSession?.SetDescription($"data={data}");

                // A default id means none has been issued yet. The new id is written back into the
                // caller's object, so after the call the caller's data and the returned id match.
                if (data.DiarybookId == default) data.DiarybookId = new ClientDiarybookId(IssueAndGetId());
                // ServerDiarybookId starts as null and the state is 1; UpdateData and DeleteNote
                // set state 2 instead.
                Realm.Add(new DiarybookRealmObjectV1
                {
                    DiarybookId = ClientDiarybookId.UnsafeGetValue(data.DiarybookId),
                    ServerDiarybookId = null,
                    Name = data.Name,
                    Attributes = (int)data.Attributes,
                    ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
                    ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
                    ClientDeletedAt = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : (DateTimeOffset?)null,
                    SynchronizationState = 1,
                });
                return data.DiarybookId;
            }
        }

        /// <summary>
        /// Overwrites the stored diarybook with every field from data. A missing row throws
        /// ArgumentException unless insertIfNotExists is true, in which case InsertData adds it
        /// with state 1 and returns early. ServerDiarybookId is left untouched.
        /// </summary>
        protected void UpdateData([NotNull] DiarybookData data, bool insertIfNotExists = false)
        {
            using (ProfilerSession?.Profile("UpdateDiarybookData", ProfilerCategory.RealmRawAccess))
            {
                ProfilerSession?.SetDescription($"data={data}, insertIfNotExists={insertIfNotExists}");

                // The cast to long? selects Realm's Find overload for integer primary keys.
                var item = Realm.Find<DiarybookRealmObjectV1>((long?)ClientDiarybookId.UnsafeGetValue(data.DiarybookId));
                if (item is null)
                {
                    if (!insertIfNotExists) throw new ArgumentException($"{data.DiarybookId} が見つかりませんでした。");
                    InsertData(data);
                    return;
                }
                item.Name = data.Name;
                item.Attributes = (int)data.Attributes;
                item.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
                item.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
                item.ClientDeletedAt = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : (DateTimeOffset?)null;
                // Every update sets state 2, including rows that are still at state 1 from their
                // insert.
                item.SynchronizationState = 2;
            }
        }

        /// <summary>
        /// The expression is built on first access and then reused on later calls.
        /// </summary>
        private static Expression<Func<DiarybookRealmObjectV1, bool>> DiarybookDeletedAtCheck => _diarybookDeletedAtCheck ?? (_diarybookDeletedAtCheck = x => x.ClientDeletedAt == null);

        /// <summary>
        /// Passed to QueryRealm together with the filters and ordering on every diarybook
        /// enumeration.
        /// </summary>
        private static Expression<Func<DiarybookRealmObjectV1, long>> DiarybookIdSelector => _diarybookIdSelector ?? (_diarybookIdSelector = x => x.DiarybookId);

        /// <summary>
        /// filter and orderBy may both be null. When ignoreDeleted is true, the deleted-at check is
        /// passed alongside the caller's filter. Conversion through ToData is deferred by Select,
        /// so it runs while the caller enumerates, after the profiler scope has already closed.
        /// </summary>
        protected IEnumerable<DiarybookData> EnumerateDiarybookData(Expression<Func<DiarybookRealmObjectV1, bool>> filter = null, Expression<Func<DiarybookRealmObjectV1, object>> orderBy = null, OrderMode orderMode = OrderMode.Ascending, bool ignoreDeleted = true)
        {
            using (ProfilerSession?.Profile(nameof(EnumerateDiarybookData), ProfilerCategory.RealmRawAccess))
            {
                // Null filters or orderings show up as empty in the description through null
                // propagation.
                ProfilerSession?.SetDescription($"filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");

                var filters = ignoreDeleted ? new[] { filter, DiarybookDeletedAtCheck } : new[] { filter };
                return QueryRealm(filters, orderBy, orderMode, DiarybookIdSelector).Select(x => x.ToData());
            }
        }

        /// <summary>
        /// Works the same way as the diarybook insert, and also stores the user id, calendar type
        /// and token.
        /// </summary>
        protected ClientExternalCalendarId InsertData([NotNull] ExternalCalendarData data)
        {
            using (ProfilerSession?.Profile("InsertExternalCalendarData", ProfilerCategory.RealmRawAccess))
            {
                ProfilerSession?.SetDescription($"data={data}");

                if (data.ExternalCalendarId == default) data.ExternalCalendarId = new ClientExternalCalendarId(IssueAndGetId());
                Realm.Add(new ExternalCalendarRealmObjectV1
                {
                    ExternalCalendarId = ClientExternalCalendarId.UnsafeGetValue(data.ExternalCalendarId),
                    ServerExternalCalendarId = null,
                    UserId = UserId.UnsafeGetValue(data.UserId),
                    CalendarType = (int)data.CalendarType,
                    Token = data.Token,
                    ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
                    ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
                    ClientDeletedAt = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : (DateTimeOffset?)null,
                    SynchronizationState = 1,
                });
                return data.ExternalCalendarId;
            }
        }

        /// <summary>
        /// Missing rows throw unless insertIfNotExists is true. Otherwise UserId, CalendarType,
        /// Token and the three timestamps are overwritten, ServerExternalCalendarId is kept, and
        /// the state becomes 2.
        /// </summary>
        protected void UpdateData([NotNull] ExternalCalendarData data, bool insertIfNotExists = false)
        {
            using (ProfilerSession?.Profile("UpdateExternalCalendarData", ProfilerCategory.RealmRawAccess))
            {
                ProfilerSession?.SetDescription($"data={data}, insertIfNotExists={insertIfNotExists}");

                var item = Realm.Find<ExternalCalendarRealmObjectV1>((long?)ClientExternalCalendarId.UnsafeGetValue(data.ExternalCalendarId));
                if (item is null)
                {
                    if (!insertIfNotExists) throw new ArgumentException($"{data.ExternalCalendarId} が見つかりませんでした。");
                    InsertData(data);
                    return;
                }
                item.UserId = UserId.UnsafeGetValue(data.UserId);
                item.CalendarType = (int)data.CalendarType;
                item.Token = data.Token;
                item.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
                item.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
                item.ClientDeletedAt = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : (DateTimeOffset?)null;
                item.SynchronizationState = 2;
            }
        }

        private static Expression<Func<ExternalCalendarRealmObjectV1, bool>> ExternalCalendarDeletedAtCheck => _externalCalendarDeletedAtCheck ?? (_externalCalendarDeletedAtCheck = x => x.ClientDeletedAt == null);

        /// <summary>
        /// Passed to QueryRealm in both external calendar enumerations.
        /// </summary>
        private static Expression<Func<ExternalCalendarRealmObjectV1, long>> ExternalCalendarIdSelector => _externalCalendarIdSelector ?? (_externalCalendarIdSelector = x => x.ExternalCalendarId);

        protected IEnumerable<ExternalCalendarData> EnumerateExternalCalendarData(Expression<Func<ExternalCalendarRealmObjectV1, bool>> filter = null, Expression<Func<ExternalCalendarRealmObjectV1, object>> orderBy = null, OrderMode orderMode = OrderMode.Ascending, bool ignoreDeleted = true)
        {
            using (ProfilerSession?.Profile(nameof(EnumerateExternalCalendarData), ProfilerCategory.RealmRawAccess))
            {
                ProfilerSession?.SetDescription($"filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");

                var filters = ignoreDeleted ? new[] { filter, ExternalCalendarDeletedAtCheck } : new[] { filter };
                return QueryRealm(filters, orderBy, orderMode, ExternalCalendarIdSelector).Select(x => x.ToData());
            }
        }

        /// <summary>
        /// Unlike EnumerateExternalCalendarData, this method has no ignoreDeleted switch: the
        /// deleted-at check is always in the filter list, next to the calendar type match and the
        /// optional caller filter.
        /// </summary>
        protected IEnumerable<ExternalCalendarData> EnumerateExternalCalendarDataByCalendarType(ExternalCalendarType calendarType, Expression<Func<ExternalCalendarRealmObjectV1, bool>> filter = null, Expression<Func<ExternalCalendarRealmObjectV1, object>> orderBy = null, OrderMode orderMode = OrderMode.Ascending)
        {
            using (ProfilerSession?.Profile(nameof(EnumerateExternalCalendarDataByCalendarType), ProfilerCategory.RealmRawAccess))
            {
                ProfilerSession?.SetDescription($"calendarType={calendarType}, filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");

                // The enum is stored as an int in the Realm object, so the comparison is made
                // against its int value held in a local.
                var calendarType_ = (int)calendarType;
                return QueryRealm(new Expression<Func<ExternalCalendarRealmObjectV1, bool>>[] { x => x.CalendarType == calendarType_, filter, ExternalCalendarDeletedAtCheck }, orderBy, orderMode, ExternalCalendarIdSelector).Select(x => x.ToData());
            }
        }

        /// <summary>
        /// Inserts a note. The attachment file set id must not already belong to another note.
        /// </summary>
        protected ClientNoteId InsertData([NotNull] NoteData data)
        {
            using (ProfilerSession?.Profile("InsertNoteData", ProfilerCategory.RealmRawAccess))
            {
                ProfilerSession?.SetDescription($"data={data}");

                if (data.NoteId == default) data.NoteId = new ClientNoteId(IssueAndGetId());

                // Worked trace: if attachment set 7 is already held by note 12, the lookup yields
                // 12, 12 != default gives true, and the insert throws. If no note holds set 7, the
                // chain gives null, GetValueOrDefault turns that into false, and the insert goes
                // ahead. The check runs before Realm.Add, so nothing is added when it throws, but
                // the caller's data keeps any id issued on the line above.
                if (data.AttachmentFileSetId != null && (GetNoteDataByAttachmentFileSetIdOrNull(data.AttachmentFileSetId.Value)?.NoteId).Select(x => x != default).GetValueOrDefault()) throw new InvalidOperationException("Unique constraint violation: AttachmentFileSetId");

                Realm.Add(new NoteRealmObjectV1
                {
                    NoteId = ClientNoteId.UnsafeGetValue(data.NoteId),
                    ServerNoteId = null,
                    NotebookId = ClientNotebookId.UnsafeGetValue(data.NotebookId),
                    CreatorUserId = UserId.UnsafeGetValue(data.CreatorUserId),
                    Title = data.Title,
                    TitleFurigana = data.TitleFurigana,
                    Body = data.Body,
                    AttachmentFileSetId = data.AttachmentFileSetId.HasValue ? ClientAttachmentFileSetId.UnsafeGetValue(data.AttachmentFileSetId.Value) : (long?)null,
                    ModifiedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ModifiedAt),
                    ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
                    ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
                    ClientDeletedAt = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : (DateTimeOffset?)null,
                    SynchronizationState = 1,
                });
                return data.NoteId;
            }
        }

        /// <summary>
        /// Overwrites all note fields, including NotebookId and CreatorUserId. Missing rows throw
        /// unless insertIfNotExists is true, and then InsertData applies its own uniqueness check.
        /// </summary>
        protected void UpdateData([NotNull] NoteData data, bool insertIfNotExists = false)
        {
            using (ProfilerSession?.Profile("UpdateNoteData", ProfilerCategory.RealmRawAccess))
            {
                ProfilerSession?.SetDescription($"data={data}, insertIfNotExists={insertIfNotExists}");

                var item = Realm.Find<NoteRealmObjectV1>((long?)ClientNoteId.UnsafeGetValue(data.NoteId));
                if (item is null)
                {
                    if (!insertIfNotExists) throw new ArgumentException($"{data.NoteId} が見つかりませんでした。");
                    InsertData(data);
                    return;
                }
                item.NotebookId = ClientNotebookId.UnsafeGetValue(data.NotebookId);
                item.CreatorUserId = UserId.UnsafeGetValue(data.CreatorUserId);
                item.Title = data.Title;
                item.TitleFurigana = data.TitleFurigana;
                item.Body = data.Body;
                item.AttachmentFileSetId = data.AttachmentFileSetId.HasValue ? ClientAttachmentFileSetId.UnsafeGetValue(data.AttachmentFileSetId.Value) : (long?)null;
                item.ModifiedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ModifiedAt);
                item.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
                item.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
                item.ClientDeletedAt = data.ClientDeletedAt.HasValue ? RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : (DateTimeOffset?)null;

                // This check runs after the fields have been written, so the note being updated
                // can be the match for its own attachment set. Comparing against data.NoteId lets
                // that case through and throws only when the lookup returns a different note. In
                // that case the fields above have already been changed and the state has not yet
                // been set to 2.
                if (data.AttachmentFileSetId != null && (GetNoteDataByAttachmentFileSetIdOrNull(data.AttachmentFileSetId.Value)?.NoteId).Select(x => x != data.NoteId).GetValueOrDefault()) throw new InvalidOperationException("Unique constraint violation: AttachmentFileSetId");

                item.SynchronizationState = 2;
            }
        }

        /// <summary>
        /// Soft-deletes a note by setting ClientUpdatedAt and ClientDeletedAt to the same time and
        /// the state to 2. An unknown id does nothing, and so does an already deleted note, so
        /// repeated calls keep the first deletion time.
        /// </summary>
        protected void DeleteNote(ClientNoteId id, JstClientDateTime updatedAt)
        {
            using (ProfilerSession?.Profile(nameof(DeleteNote), ProfilerCategory.RealmRawAccess))
            {
                ProfilerSession?.SetDescription($"id={id}, updatedAt={updatedAt}");

                var item = Realm.Find<NoteRealmObjectV1>((long?)ClientNoteId.UnsafeGetValue(id));
                if (item is null || item.ClientDeletedAt != null) return;
                var now = RealmConvert.JstClientDateTimeToDateTimeOffset(updatedAt);
                item.ClientUpdatedAt = now;
                item.ClientDeletedAt = now;
                item.SynchronizationState = 2;
            }
        }

        /// <summary>
        /// Returns null when no row exists, or when the row is soft-deleted and nullIfDeleted is
        /// true. With nullIfDeleted false, deleted notes are returned as well.
        /// </summary>
        protected NoteData GetNoteDataOrNull(ClientNoteId id, bool nullIfDeleted = true)
        {
            using (ProfilerSession?.Profile(nameof(GetNoteDataOrNull), ProfilerCategory.RealmRawAccess))
            {
                ProfilerSession?.SetDescription($"id={id}, nullIfDeleted={nullIfDeleted}");

                var item = Realm.Find<NoteRealmObjectV1>((long?)ClientNoteId.UnsafeGetValue(id));
                return item != null && (!nullIfDeleted || item.ClientDeletedAt == null) ? item.ToData() : null;
            }
        }

        /// <summary>
        /// throwIfDeleted is passed through as nullIfDeleted. With true, a deleted note makes
        /// GetNoteDataOrNull return null, so this throws ArgumentException just as it does for a
        /// missing id. With false, a deleted note is returned.
        /// </summary>
        [NotNull]
        protected NoteData GetNoteData(ClientNoteId id, bool throwIfDeleted = true) => GetNoteDataOrNull(id, throwIfDeleted) ?? throw new ArgumentException($"{id} が見つかりませんでした。");

        /// <summary>
        /// Cached like the other deleted-at checks, and built on first access.
        /// </summary>
        private static Expression<Func<NoteRealmObjectV1, bool>> NoteDeletedAtCheck => _noteDeletedAtCheck ?? (_noteDeletedAtCheck = x => x.ClientDeletedAt == null);

        private static Expression<Func<NoteRealmObjectV1, long>> NoteIdSelector => _noteIdSelector ?? (_noteIdSelector = x => x.NoteId);
    }
}
