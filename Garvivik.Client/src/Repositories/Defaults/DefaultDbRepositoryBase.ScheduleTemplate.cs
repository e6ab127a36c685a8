/*
 * Reads and writes schedule templates, their labels and their positions in the local Realm
 * database, converting between the shared data types and the Realm object classes. Nothing here
 * removes a row: deletion stamps ClientDeletedAt and ClientUpdatedAt instead. Inserts set
 * SynchronizationState to NotAdded, while updates and effective deletes set it to Modified. Single
 * rows are found by primary key with Realm.Find, and enumerations hand filter expressions plus an
 * optional soft-delete check to QueryRealm. Label inserts and updates reject a second live label
 * for the same schedule template and calendar label definition pair, and most methods run inside
 * an optional profiler block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Garvivik.Client.Diagnostics;
using Garvivik.Shared;
using Realms;
using JetBrains.Annotations;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Repositories.Defaults
{
    internal partial class DefaultDbRepositoryBase
    {
        /// <summary>
        /// Overwrites every mapped column of an existing schedule template with the values in data,
        /// including ClientCreatedAt. If no row has that ID, it throws ArgumentException unless
        /// insertIfNotExists is true, in which case it hands data to the ScheduleTemplateData
        /// overload of InsertData.
        /// </summary>
        protected void UpdateData([NotNull] ScheduleTemplateData data, bool insertIfNotExists = false)
        {
            // ProfilerSession may be null, so profiling is optional; with no session,
            // profilerBlock is null and the SetDescription call below is skipped too.
            using var profilerBlock = ProfilerSession?.Profile("UpdateScheduleTemplateData", ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"data={data}, insertIfNotExists={insertIfNotExists}");

            // The typed ID is unwrapped to its raw key because Realm.Find looks rows up by the
            // stored primary key value.
            var realmObject = Realm.Find<ScheduleTemplateRealmObjectV1>(ClientScheduleTemplateId.UnsafeGetValue(data.ScheduleTemplateId));
            if (realmObject is null)
            {
                if (!insertIfNotExists)
                    throw new ArgumentException($"{data.ScheduleTemplateId} が見つかりませんでした。");

                // The insert path returns straight away, so the Modified state at the end of this
                // method is never applied to a freshly inserted row.
                InsertData(data);
                return;
            }

            realmObject.CalendarId = ClientCalendarId.UnsafeGetValue(data.CalendarId);
            realmObject.UserId = UserId.UnsafeGetValue(data.UserId);
            realmObject.TemplateTitle = data.TemplateTitle;
            realmObject.ScheduleTitle = data.ScheduleTitle;
            // Optional values are mapped through Select, so an absent start time stays absent
            // instead of being converted.
            realmObject.StartTime = data.StartTime.Select(x => RealmConvert.UserTimeToInt(x));
            realmObject.EndTime = data.EndTime.Select(x => RealmConvert.UserTimeToInt(x));
            realmObject.IsAllDay = data.IsAllDay;
            realmObject.DefaultColor = data.DefaultColor.Select(x => RealmConvert.ColorToInt(x));
            realmObject.Comment = data.Comment;
            realmObject.Location = data.Location;
            // Dates are stored as DateTimeOffset and converted from JstClientDateTime on every
            // write, including ClientDeletedAt when it is present.
            realmObject.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
            realmObject.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
            realmObject.ClientDeletedAt = data.ClientDeletedAt.Select(x => RealmConvert.JstClientDateTimeToDateTimeOffset(x));
            // Set last, after all columns are written, so the row is marked as changed only once
            // it holds the new values.
            realmObject.SynchronizationState = (int)SynchronizationState.Modified;
        }

        /// <summary>
        /// Soft-deletes a schedule template by stamping the same moment into both ClientUpdatedAt
        /// and ClientDeletedAt.
        /// </summary>
        protected void DeleteScheduleTemplate(ClientScheduleTemplateId id, JstClientDateTime updatedAt)
        {
            using var profilerBlock = ProfilerSession?.Profile("DeleteScheduleTemplate", ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"id={id}, updatedAt={updatedAt}");

            var realmObject = Realm.Find<ScheduleTemplateRealmObjectV1>(ClientScheduleTemplateId.UnsafeGetValue(id));
            // A missing row or one already deleted is left alone, so deleting twice keeps the
            // first deletion time rather than moving it forward.
            if (realmObject == null || realmObject.ClientDeletedAt.HasValue)
                return;

            var updatedAtOffset = RealmConvert.JstClientDateTimeToDateTimeOffset(updatedAt);

            realmObject.ClientUpdatedAt = updatedAtOffset;
            realmObject.ClientDeletedAt = updatedAtOffset;
            realmObject.SynchronizationState = (int)SynchronizationState.Modified;
        }

        /// <summary>
        /// Returns the template as data, or null. Because &amp;&amp; binds tighter than ||, the
        /// result is null when the row is missing, or when nullIfDeleted is true and the row is
        /// deleted. With nullIfDeleted false, a deleted row is still returned.
        /// </summary>
        protected ScheduleTemplateData? GetScheduleTemplateDataOrNull(ClientScheduleTemplateId id, bool nullIfDeleted = true)
        {
            using var profilerBlock = ProfilerSession?.Profile("GetScheduleTemplateDataOrNull", ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"id={id}, nullIfDeleted={nullIfDeleted}");

            var realmObject = Realm.Find<ScheduleTemplateRealmObjectV1>(ClientScheduleTemplateId.UnsafeGetValue(id));
            if (realmObject is null || nullIfDeleted && realmObject.ClientDeletedAt.HasValue)
                return null;

            return realmObject.ToData();
        }

        /// <summary>
        /// Throwing counterpart of GetScheduleTemplateDataOrNull.
        /// </summary>
        [NotNull]
        protected ScheduleTemplateData GetScheduleTemplateData(ClientScheduleTemplateId id, bool throwIfDeleted = true)
        {
            // throwIfDeleted is passed as nullIfDeleted, so a deleted template comes back null and
            // triggers the exception below. Passing false returns deleted templates as well.
            var data = GetScheduleTemplateDataOrNull(id, throwIfDeleted);
            if (data is null)
                throw new ArgumentException($"{id} が見つかりませんでした。");

            return data;
        }

        /// <summary>
        /// Filter that keeps only rows without a deletion time. As an expression-bodied property,
        /// it builds a new expression tree on each access.
        /// </summary>
        private static Expression<Func<ScheduleTemplateRealmObjectV1, bool>> ScheduleTemplateDeletedAtCheck =>
            x => x.ClientDeletedAt == null;

        /// <summary>
        /// Unlike the deleted check, this selector is built once and then cached in
        /// _scheduleTemplateIdSelector by the ??= assignment.
        /// </summary>
        private static Expression<Func<ScheduleTemplateRealmObjectV1, long>> ScheduleTemplateIdSelector =>
            _scheduleTemplateIdSelector ??= x => x.ScheduleTemplateId;

        /// <summary>
        /// Lists templates matching filter, ordered by orderBy in orderMode. The ID selector is
        /// also handed to QueryRealm. Soft-deleted rows are excluded unless ignoreDeleted is false.
        /// </summary>
        protected IEnumerable<ScheduleTemplateData> EnumerateScheduleTemplateData(
            Expression<Func<ScheduleTemplateRealmObjectV1, bool>>? filter = null,
            Expression<Func<ScheduleTemplateRealmObjectV1, object?>>? orderBy = null,
            OrderMode orderMode = OrderMode.Ascending,
            bool ignoreDeleted = true
        )
        {
            using var profilerBlock = ProfilerSession?.Profile("EnumerateScheduleTemplateData", ProfilerCategory.RealmRawAccess);
            // Describe is applied to the expression bodies, so the profiler records a readable
            // form of the filter and ordering.
            profilerBlock?.SetDescription($"filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");

            // With ignoreDeleted, the deleted check is added as a second filter alongside the
            // caller's filter. The Select is deferred, so rows become data only as the caller
            // enumerates, after this method's profiler block has already been disposed.
            return QueryRealm(
                    ignoreDeleted ? new[] { filter!, ScheduleTemplateDeletedAtCheck } : new[] { filter! },
                    orderBy,
                    orderMode,
                    ScheduleTemplateIdSelector
                )
                .Select(x => x.ToData());
        }

        /// <summary>
        /// Inserts a new label row and returns its ID, issuing a fresh ID first when data carries
        /// the default one.
        /// </summary>
        protected ClientScheduleTemplateLabelId InsertData([NotNull] ScheduleTemplateLabelData data)
        {
            using var profilerBlock = ProfilerSession?.Profile("InsertScheduleTemplateLabelData", ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"data={data}");

            // The issued ID is written back into data, so the caller's object holds the ID that
            // was stored.
            if (data.ScheduleTemplateLabelId == default)
                data.ScheduleTemplateLabelId = new ClientScheduleTemplateLabelId(IssueAndGetId());

            // Looks for a live label with the same template and definition pair. A found label
            // maps to true through Select, while no match yields null, which GetValueOrDefault
            // turns into false. For example, if live label 7 already links template 3 to
            // definition 5, inserting another (3, 5) label throws below.
            var isInserted =
                (GetScheduleTemplateLabelDataByScheduleTemplateIdAndCalendarLabelDefinitionIdOrNull(data.ScheduleTemplateId, data.CalendarLabelDefinitionId)?.ScheduleTemplateLabelId)
                    .Select(x => x != default(ClientScheduleTemplateLabelId))
                    .GetValueOrDefault();
            if (isInserted)
                throw new InvalidOperationException("Unique constraint violation: ScheduleTemplateId, CalendarLabelDefinitionId");

            // New labels start with no server ID and in the NotAdded state.
            var realmObject = new ScheduleTemplateLabelRealmObjectV1
            {
                ScheduleTemplateLabelId = ClientScheduleTemplateLabelId.UnsafeGetValue(data.ScheduleTemplateLabelId),
                ServerScheduleTemplateLabelId = null,
                ScheduleTemplateId = ClientScheduleTemplateId.UnsafeGetValue(data.ScheduleTemplateId),
                CalendarLabelDefinitionId = ClientCalendarLabelDefinitionId.UnsafeGetValue(data.CalendarLabelDefinitionId),
                IsActive = data.IsActive,
                ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
                ClientDeletedAt = data.ClientDeletedAt.Select(x => RealmConvert.JstClientDateTimeToDateTimeOffset(x)),
                SynchronizationState = (int)SynchronizationState.NotAdded,
            };
            // update: false tells Realm to add rather than upsert, so an existing row with this
            // primary key is not overwritten.
            Realm.Add(realmObject, update: false);
            return data.ScheduleTemplateLabelId;
        }

        /// <summary>
        /// Updates a label row, or inserts it through InsertData when it is missing and
        /// insertIfNotExists is true. Otherwise a missing row raises ArgumentException.
        /// </summary>
        protected void UpdateData([NotNull] ScheduleTemplateLabelData data, bool insertIfNotExists = false)
        {
            using var profilerBlock = ProfilerSession?.Profile("UpdateScheduleTemplateLabelData", ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"data={data}, insertIfNotExists={insertIfNotExists}");

            var realmObject = Realm.Find<ScheduleTemplateLabelRealmObjectV1>(ClientScheduleTemplateLabelId.UnsafeGetValue(data.ScheduleTemplateLabelId));
            if (realmObject is null)
            {
                if (!insertIfNotExists)
                    throw new ArgumentException($"{data.ScheduleTemplateLabelId} が見つかりませんでした。");

                InsertData(data);
                return;
            }

            realmObject.ScheduleTemplateId = ClientScheduleTemplateId.UnsafeGetValue(data.ScheduleTemplateId);
            realmObject.CalendarLabelDefinitionId = ClientCalendarLabelDefinitionId.UnsafeGetValue(data.CalendarLabelDefinitionId);
            realmObject.IsActive = data.IsActive;
            realmObject.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
            realmObject.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
            realmObject.ClientDeletedAt = data.ClientDeletedAt.Select(x => RealmConvert.JstClientDateTimeToDateTimeOffset(x));

            // unique制約チェック
            {
                // The lookup runs after the new values are assigned, so the row being updated can
                // match its own pair. Only a match with a different ID counts as a conflict. For
                // example, moving label 7 to (3, 5) throws if the lookup returns label 9, but
                // returning label 7 itself is accepted.
                var isValueConflicted =
                    (GetScheduleTemplateLabelDataByScheduleTemplateIdAndCalendarLabelDefinitionIdOrNull(data.ScheduleTemplateId, data.CalendarLabelDefinitionId)?.ScheduleTemplateLabelId)
                        .Select(x => x != data.ScheduleTemplateLabelId)
                        .GetValueOrDefault();
                if (isValueConflicted)
                    throw new InvalidOperationException("Unique constraint violation: ScheduleTemplateId, CalendarLabelDefinitionId");
            }

            // Reached only when no conflict was found, so a rejected update does not get marked
            // Modified here.
            realmObject.SynchronizationState = (int)SynchronizationState.Modified;
        }

        /// <summary>
        /// Soft-deletes a label the same way templates are deleted. Missing or already-deleted
        /// labels are left unchanged.
        /// </summary>
        protected void DeleteScheduleTemplateLabel(ClientScheduleTemplateLabelId id, JstClientDateTime updatedAt)
        {
            using var profilerBlock = ProfilerSession?.Profile("DeleteScheduleTemplateLabel", ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"id={id}, updatedAt={updatedAt}");

            var realmObject = Realm.Find<ScheduleTemplateLabelRealmObjectV1>(ClientScheduleTemplateLabelId.UnsafeGetValue(id));
            if (realmObject == null || realmObject.ClientDeletedAt.HasValue)
                return;

            var updatedAtOffset = RealmConvert.JstClientDateTimeToDateTimeOffset(updatedAt);

            realmObject.ClientUpdatedAt = updatedAtOffset;
            realmObject.ClientDeletedAt = updatedAtOffset;
            realmObject.SynchronizationState = (int)SynchronizationState.Modified;
        }

        /// <summary>
        /// Fresh expression on each access, keeping only labels without a deletion time.
        /// </summary>
        private static Expression<Func<ScheduleTemplateLabelRealmObjectV1, bool>> ScheduleTemplateLabelDeletedAtCheck =>
            x => x.ClientDeletedAt == null;

        /// <summary>
        /// Cached after the first access in _scheduleTemplateLabelIdSelector.
        /// </summary>
        private static Expression<Func<ScheduleTemplateLabelRealmObjectV1, long>> ScheduleTemplateLabelIdSelector =>
            _scheduleTemplateLabelIdSelector ??= x => x.ScheduleTemplateLabelId;

        /// <summary>
        /// Label counterpart of EnumerateScheduleTemplateData, with the same filtering, ordering
        /// and deferred conversion to data.
        /// </summary>
        protected IEnumerable<ScheduleTemplateLabelData> EnumerateScheduleTemplateLabelData(
            Expression<Func<ScheduleTemplateLabelRealmObjectV1, bool>>? filter = null,
            Expression<Func<ScheduleTemplateLabelRealmObjectV1, object?>>? orderBy = null,
            OrderMode orderMode = OrderMode.Ascending,
            bool ignoreDeleted = true
        )
        {
            using var profilerBlock = ProfilerSession?.Profile("EnumerateScheduleTemplateLabelData", ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");

            return QueryRealm(
                    ignoreDeleted ? new[] { filter!, ScheduleTemplateLabelDeletedAtCheck } : new[] { filter! },
                    orderBy,
                    orderMode,
                    ScheduleTemplateLabelIdSelector
                )
                .Select(x => x.ToData());
        }

        /// <summary>
        /// Finds the label that links one template to one calendar label definition. By default,
        /// deleted labels are skipped, so a soft-deleted label never blocks the uniqueness checks
        /// in InsertData and UpdateData.
        /// </summary>
        protected ScheduleTemplateLabelData? GetScheduleTemplateLabelDataByScheduleTemplateIdAndCalendarLabelDefinitionIdOrNull(
            ClientScheduleTemplateId scheduleTemplateId,
            ClientCalendarLabelDefinitionId calendarLabelDefinitionId,
            bool ignoreDeleted = true)
        {
            using var profilerBlock = ProfilerSession?.Profile("GetScheduleTemplateLabelDataByScheduleTemplateIdAndCalendarLabelDefinitionIdOrNull", ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"scheduleTemplateId={scheduleTemplateId}, calendarLabelDefinitionId={calendarLabelDefinitionId}");

            // The typed IDs are unwrapped into locals so the filter expression compares raw stored
            // values captured from these variables.
            var scheduleTemplateId_ = ClientScheduleTemplateId.UnsafeGetValue(scheduleTemplateId);
            var calendarLabelDefinitionId_ = ClientCalendarLabelDefinitionId.UnsafeGetValue(calendarLabelDefinitionId);
            Expression<Func<ScheduleTemplateLabelRealmObjectV1, bool>> filter =
                x => x.ScheduleTemplateId == scheduleTemplateId_ &&
                     x.CalendarLabelDefinitionId == calendarLabelDefinitionId_;
            var queryFilters = ignoreDeleted ? new[] { filter, ScheduleTemplateLabelDeletedAtCheck } : new[] { filter };

            // throwIfNoResult: false makes an absent match come back as null rather than an error.
            var r = QuerySingleRealm(queryFilters, throwIfNoResult: false);
            return r == null
                ? null
                : RealmObjectToDataExtensions.ToData(r);
        }

        /// <summary>
        /// Inserts a position row keyed by its schedule template ID, so each template has at most
        /// one position row. It starts with no server ID and in the NotAdded state.
        /// </summary>
        protected void InsertData([NotNull] ScheduleTemplatePositionData data)
        {
            using var profilerBlock = ProfilerSession?.Profile("InsertScheduleTemplatePositionData", ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"data={data}");

            var realmObject = new ScheduleTemplatePositionRealmObjectV1
            {
                ScheduleTemplateId = ClientScheduleTemplateId.UnsafeGetValue(data.ScheduleTemplateId),
                ServerScheduleTemplateId = null,
                Position = data.Position,
                ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
                ClientDeletedAt = data.ClientDeletedAt.Select(x => RealmConvert.JstClientDateTimeToDateTimeOffset(x)),
                SynchronizationState = (int)SynchronizationState.NotAdded,
            };
            // As with labels, update: false makes this an add rather than an overwrite of an
            // existing primary key.
            Realm.Add(realmObject, update: false);
        }

        /// <summary>
        /// Updates a template's position, or inserts one through InsertData when it is missing and
        /// insertIfNotExists is true. The template ID itself is the key and is never rewritten.
        /// </summary>
        protected void UpdateData([NotNull] ScheduleTemplatePositionData data, bool insertIfNotExists = false)
        {
            using var profilerBlock = ProfilerSession?.Profile("UpdateScheduleTemplatePositionData", ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"data={data}, insertIfNotExists={insertIfNotExists}");

            var realmObject = Realm.Find<ScheduleTemplatePositionRealmObjectV1>(ClientScheduleTemplateId.UnsafeGetValue(data.ScheduleTemplateId));
            if (realmObject is null)
            {
                if (!insertIfNotExists)
                    throw new ArgumentException($"{data.ScheduleTemplateId} が見つかりませんでした。");

                InsertData(data);
                return;
            }

            realmObject.Position = data.Position;
            realmObject.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
            realmObject.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
            realmObject.ClientDeletedAt = data.ClientDeletedAt.Select(x => RealmConvert.JstClientDateTimeToDateTimeOffset(x));
            realmObject.SynchronizationState = (int)SynchronizationState.Modified;
        }

        /// <summary>
        /// Soft-deletes the position row of a template. A missing or already-deleted row is
        /// ignored, so the first deletion time is kept.
        /// </summary>
        protected void DeleteScheduleTemplatePosition(ClientScheduleTemplateId id, JstClientDateTime updatedAt)
        {
            using var profilerBlock = ProfilerSession?.Profile("DeleteScheduleTemplatePosition", ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"id={id}, updatedAt={updatedAt}");

            var realmObject = Realm.Find<ScheduleTemplatePositionRealmObjectV1>(ClientScheduleTemplateId.UnsafeGetValue(id));
            if (realmObject == null || realmObject.ClientDeletedAt.HasValue)
                return;

            var updatedAtOffset = RealmConvert.JstClientDateTimeToDateTimeOffset(updatedAt);

            realmObject.ClientUpdatedAt = updatedAtOffset;
            realmObject.ClientDeletedAt = updatedAtOffset;
            realmObject.SynchronizationState = (int)SynchronizationState.Modified;
        }

        /// <summary>
        /// Same null rules as GetScheduleTemplateDataOrNull, but for the position row stored under
        /// the template's ID.
        /// </summary>
        protected ScheduleTemplatePositionData? GetScheduleTemplatePositionDataOrNull(ClientScheduleTemplateId id, bool nullIfDeleted = true)
        {
            using var profilerBlock = ProfilerSession?.Profile("GetScheduleTemplatePositionDataOrNull", ProfilerCategory.RealmRawAccess);
            profilerBlock?.SetDescription($"id={id}, nullIfDeleted={nullIfDeleted}");

            var realmObject = Realm.Find<ScheduleTemplatePositionRealmObjectV1>(ClientScheduleTemplateId.UnsafeGetValue(id));
            if (realmObject is null || nullIfDeleted && realmObject.ClientDeletedAt.HasValue)
                return null;

            return realmObject.ToData();
        }
    }
}
