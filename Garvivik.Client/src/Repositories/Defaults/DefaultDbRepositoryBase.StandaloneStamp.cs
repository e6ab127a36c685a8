/*
 * Reads and writes Realm rows for schedule template positions, schedule template reminders,
 * standalone stamps and tasks on behalf of the repository base. Inserts assign an id through
 * IssueAndGetId when the data's id is still default, copy converted fields into a new Realm object
 * and mark it NotAdded. Updates find the row by primary key, overwrite its fields and mark it
 * Modified, or fall back to an insert when allowed. Deletes are soft: ClientDeletedAt and
 * ClientUpdatedAt get the same instant. Enumerations hand QueryRealm a filter list, ordering and
 * an id selector, then map rows with ToData, and every method runs inside a profiler block when
 * ProfilerSession is set.
 */
using Garvivik.Client.Diagnostics;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using JetBrains.Annotations;

namespace Garvivik.Client.Repositories.Defaults
{
	internal abstract partial class DefaultDbRepositoryBase
	{
		/// <summary>
		/// Built on first use and cached in a static field so each enumeration reuses one
		/// expression; it keeps only rows whose ClientDeletedAt is null, because
		/// default(DateTimeOffset?) is null.
		/// </summary>
		static Expression<Func<ScheduleTemplatePositionRealmObjectV1, bool>> ScheduleTemplatePositionDeletedAtCheck => _scheduleTemplatePositionDeletedAtCheck
			?? (_scheduleTemplatePositionDeletedAtCheck = x => x.ClientDeletedAt == default(DateTimeOffset?));

		/// <summary>
		/// Hands QueryRealm ScheduleTemplateId as the key selector for position rows.
		/// </summary>
		static Expression<Func<ScheduleTemplatePositionRealmObjectV1, long>> ScheduleTemplatePositionIdSelector => _scheduleTemplatePositionIdSelector
			?? (_scheduleTemplatePositionIdSelector = x => x.ScheduleTemplateId);

		protected IEnumerable<ScheduleTemplatePositionData> EnumerateScheduleTemplatePositionData(
			Expression<Func<ScheduleTemplatePositionRealmObjectV1, bool>> filter = null,
			Expression<Func<ScheduleTemplatePositionRealmObjectV1, object>> orderBy = null,
			OrderMode orderMode = OrderMode.Ascending,
			bool ignoreDeleted = true)
		{
			// When ProfilerSession is null, profilerBlock is null too; a using statement accepts a
			// null resource and simply skips disposal.
			using (var profilerBlock = ProfilerSession?.Profile(nameof(EnumerateScheduleTemplatePositionData), ProfilerCategory.RealmRawAccess))
			{
				// A null filter or orderBy gives an empty segment in the description rather than
				// an exception, thanks to the null-conditional calls.
				profilerBlock?.SetDescription($"filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");
				// With ignoreDeleted the filter array holds the caller's filter, which may be
				// null, plus the deleted check. Select is deferred, so the profiler block closes
				// when this method returns, before the caller enumerates the rows.
				return QueryRealm(ignoreDeleted ? new[] { filter, ScheduleTemplatePositionDeletedAtCheck } : new[] { filter }, orderBy, orderMode, ScheduleTemplatePositionIdSelector)
					.Select(x => x.ToData());
			}
		}

		protected ClientScheduleTemplateReminderId InsertData([NotNull] ScheduleTemplateReminderData data)
		{
			using (var profilerBlock = ProfilerSession?.Profile("InsertScheduleTemplateReminderData", ProfilerCategory.RealmRawAccess))
			{
				profilerBlock?.SetDescription($"data={data}");
				// A default id means the caller has not assigned one; the issued id is written
				// back into data, so the caller's object carries the id after the insert.
				if (data.ScheduleTemplateReminderId == default)
				{
					data.ScheduleTemplateReminderId = new ClientScheduleTemplateReminderId(IssueAndGetId());
				}
				// New rows start with no server id and the NotAdded state; ClientDeletedAt is
				// converted only when present, so a live row stores null.
				Realm.Add(new ScheduleTemplateReminderRealmObjectV1
				{
					ScheduleTemplateReminderId = data.ScheduleTemplateReminderId.UnsafeGetValue(),
					ServerScheduleTemplateReminderId = null,
					ScheduleTemplateId = data.ScheduleTemplateId.UnsafeGetValue(),
					MarginMinutes = RealmConvert.MarginMinutesToInt(data.MarginMinutes),
					ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
					ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
					ClientDeletedAt = data.ClientDeletedAt.HasValue ? (DateTimeOffset?)RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : null,
					SynchronizationState = (int)SynchronizationState.NotAdded
				});

				// Returns either the id the caller supplied or the one just issued.
				return data.ScheduleTemplateReminderId;
			}
		}

		protected void UpdateData([NotNull] ScheduleTemplateReminderData data, bool insertIfNotExists = false)
		{
			using (var profilerBlock = ProfilerSession?.Profile("UpdateScheduleTemplateReminderData", ProfilerCategory.RealmRawAccess))
			{
				profilerBlock?.SetDescription($"data={data}, insertIfNotExists={insertIfNotExists}");
				// Looks up the row by primary key; a default id in data is passed through
				// unchanged.
				var entity = Realm.Find<ScheduleTemplateReminderRealmObjectV1>(data.ScheduleTemplateReminderId.UnsafeGetValue());
				if (entity == null)
				{
					// Without insertIfNotExists a missing row is an error; with it, InsertData
					// keeps the supplied id, or issues a new one if it is default.
					if (!insertIfNotExists)
						throw new ArgumentException($"{data.ScheduleTemplateReminderId} が見つかりませんでした。");

					InsertData(data);
					return;
				}

				// The primary key and ServerScheduleTemplateReminderId are left untouched; every
				// other column is overwritten from data.
				entity.ScheduleTemplateId = data.ScheduleTemplateId.UnsafeGetValue();
				entity.MarginMinutes = RealmConvert.MarginMinutesToInt(data.MarginMinutes);
				entity.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
				entity.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
				entity.ClientDeletedAt = data.ClientDeletedAt.HasValue ? (DateTimeOffset?)RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : null;
				// Set unconditionally, so a row still in NotAdded is switched to Modified by any
				// update.
				entity.SynchronizationState = (int)SynchronizationState.Modified;
			}
		}

		protected void DeleteScheduleTemplateReminder(ClientScheduleTemplateReminderId id, JstClientDateTime updatedAt)
		{
			using (var profilerBlock = ProfilerSession?.Profile(nameof(DeleteScheduleTemplateReminder), ProfilerCategory.RealmRawAccess))
			{
				profilerBlock?.SetDescription($"id={id}, updatedAt={updatedAt}");
				// Missing rows and rows already soft-deleted are left alone, so a second delete at
				// a later time keeps the first deletion instant instead of moving it.
				var entity = Realm.Find<ScheduleTemplateReminderRealmObjectV1>(id.UnsafeGetValue());
				if (entity == null || entity.ClientDeletedAt != null)
					return;

				// One converted instant feeds both columns, so ClientUpdatedAt equals
				// ClientDeletedAt on a deleted row.
				var dateTimeOffset = RealmConvert.JstClientDateTimeToDateTimeOffset(updatedAt);
				entity.ClientUpdatedAt = dateTimeOffset;
				entity.ClientDeletedAt = dateTimeOffset;
				entity.SynchronizationState = (int)SynchronizationState.Modified;
			}
		}

		/// <summary>
		/// Cached like the other deleted checks; matches reminder rows whose ClientDeletedAt is
		/// null.
		/// </summary>
		static Expression<Func<ScheduleTemplateReminderRealmObjectV1, bool>> ScheduleTemplateReminderDeletedAtCheck => _scheduleTemplateReminderDeletedAtCheck
			?? (_scheduleTemplateReminderDeletedAtCheck = x => x.ClientDeletedAt == default(DateTimeOffset?));

		static Expression<Func<ScheduleTemplateReminderRealmObjectV1, long>> ScheduleTemplateReminderIdSelector => _scheduleTemplateReminderIdSelector
			?? (_scheduleTemplateReminderIdSelector = x => x.ScheduleTemplateReminderId);

		protected IEnumerable<ScheduleTemplateReminderData> EnumerateScheduleTemplateReminderData(
			Expression<Func<ScheduleTemplateReminderRealmObjectV1, bool>> filter = null,
			Expression<Func<ScheduleTemplateReminderRealmObjectV1, object>> orderBy = null,
			OrderMode orderMode = OrderMode.Ascending,
			bool ignoreDeleted = true)
		{
			using (var profilerBlock = ProfilerSession?.Profile(nameof(EnumerateScheduleTemplateReminderData), ProfilerCategory.RealmRawAccess))
			{
				profilerBlock?.SetDescription($"filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");
				// Same assembly as the position enumeration, keyed by ScheduleTemplateReminderId.
				return QueryRealm(ignoreDeleted ? new[] { filter, ScheduleTemplateReminderDeletedAtCheck } : new[] { filter }, orderBy, orderMode, ScheduleTemplateReminderIdSelector)
					.Select(x => x.ToData());
			}
		}

		protected ClientStandaloneStampId InsertData([NotNull] StandaloneStampData data)
		{
			using (var profilerBlock = ProfilerSession?.Profile("InsertStandaloneStampData", ProfilerCategory.RealmRawAccess))
			{
				profilerBlock?.SetDescription($"data={data}");
				// An unassigned stamp id is replaced by a freshly issued one and written back into
				// data before the row is built.
				if (data.StandaloneStampId == default)
				{
					data.StandaloneStampId = new ClientStandaloneStampId(IssueAndGetId());
				}
				// OriginDate goes through UserDateToDateTimeOffset, while PlacedAt and the client
				// timestamps go through JstClientDateTimeToDateTimeOffset.
				Realm.Add(new StandaloneStampRealmObjectV1
				{
					StandaloneStampId = data.StandaloneStampId.UnsafeGetValue(),
					ServerStandaloneStampId = null,
					UserId = data.UserId.UnsafeGetValue(),
					OriginDate = RealmConvert.UserDateToDateTimeOffset(data.OriginDate),
					StampId = data.StampId.UnsafeGetValue(),
					PositionX = data.PositionX,
					PositionY = data.PositionY,
					PlacedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.PlacedAt),
					ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
					ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
					ClientDeletedAt = data.ClientDeletedAt.HasValue ? (DateTimeOffset?)RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : null,
					SynchronizationState = (int)SynchronizationState.NotAdded
				});

				return data.StandaloneStampId;
			}
		}

		protected void UpdateData([NotNull] StandaloneStampData data, bool insertIfNotExists = false)
		{
			using (var profilerBlock = ProfilerSession?.Profile("UpdateStandaloneStampData", ProfilerCategory.RealmRawAccess))
			{
				profilerBlock?.SetDescription($"data={data}, insertIfNotExists={insertIfNotExists}");
				// When insertIfNotExists is true and no row exists, the insert path below applies
				// instead of an exception.
				var entity = Realm.Find<StandaloneStampRealmObjectV1>(data.StandaloneStampId.UnsafeGetValue());
				if (entity == null)
				{
					if (!insertIfNotExists)
						throw new ArgumentException($"{data.StandaloneStampId} が見つかりませんでした。");

					InsertData(data);
					return;
				}

				// The primary key and ServerStandaloneStampId are not rewritten; all stamp fields
				// including UserId and StampId are replaced.
				entity.UserId = data.UserId.UnsafeGetValue();
				entity.OriginDate = RealmConvert.UserDateToDateTimeOffset(data.OriginDate);
				entity.StampId = data.StampId.UnsafeGetValue();
				entity.PositionX = data.PositionX;
				entity.PositionY = data.PositionY;
				entity.PlacedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.PlacedAt);
				entity.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
				entity.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
				entity.ClientDeletedAt = data.ClientDeletedAt.HasValue ? (DateTimeOffset?)RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : null;
				entity.SynchronizationState = (int)SynchronizationState.Modified;
			}
		}

		protected void DeleteStandaloneStamp(ClientStandaloneStampId id, JstClientDateTime updatedAt)
		{
			using (var profilerBlock = ProfilerSession?.Profile(nameof(DeleteStandaloneStamp), ProfilerCategory.RealmRawAccess))
			{
				profilerBlock?.SetDescription($"id={id}, updatedAt={updatedAt}");
				var entity = Realm.Find<StandaloneStampRealmObjectV1>(id.UnsafeGetValue());
				// Deleting a stamp that is missing or already deleted does nothing and raises no
				// error.
				if (entity == null || entity.ClientDeletedAt != null)
					return;

				var dateTimeOffset = RealmConvert.JstClientDateTimeToDateTimeOffset(updatedAt);
				entity.ClientUpdatedAt = dateTimeOffset;
				entity.ClientDeletedAt = dateTimeOffset;
				entity.SynchronizationState = (int)SynchronizationState.Modified;
			}
		}

		protected StandaloneStampData GetStandaloneStampDataOrNull(ClientStandaloneStampId id, bool nullIfDeleted = true)
		{
			using (var profilerBlock = ProfilerSession?.Profile(nameof(GetStandaloneStampDataOrNull), ProfilerCategory.RealmRawAccess))
			{
				profilerBlock?.SetDescription($"id={id}, nullIfDeleted={nullIfDeleted}");
				var entity = Realm.Find<StandaloneStampRealmObjectV1>(id.UnsafeGetValue());
				// Returns null for a missing row, and for a soft-deleted row only while
				// nullIfDeleted is true; with nullIfDeleted false a deleted stamp is still
				// returned.
				return entity == null || (nullIfDeleted && entity.ClientDeletedAt != null) ? null : entity.ToData();
			}
		}

		static Expression<Func<StandaloneStampRealmObjectV1, bool>> StandaloneStampDeletedAtCheck => _standaloneStampDeletedAtCheck
			?? (_standaloneStampDeletedAtCheck = x => x.ClientDeletedAt == default(DateTimeOffset?));

		static Expression<Func<StandaloneStampRealmObjectV1, long>> StandaloneStampIdSelector => _standaloneStampIdSelector
			?? (_standaloneStampIdSelector = x => x.StandaloneStampId);

		protected IEnumerable<StandaloneStampData> EnumerateStandaloneStampData(
			Expression<Func<StandaloneStampRealmObjectV1, bool>> filter = null,
			Expression<Func<StandaloneStampRealmObjectV1, object>> orderBy = null,
			OrderMode orderMode = OrderMode.Ascending,
			bool ignoreDeleted = true)
		{
			using (var profilerBlock = ProfilerSession?.Profile(nameof(EnumerateStandaloneStampData), ProfilerCategory.RealmRawAccess))
			{
				profilerBlock?.SetDescription($"filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");
				// Passing ignoreDeleted false drops the deleted check, so soft-deleted stamps
				// appear in the results.
				return QueryRealm(ignoreDeleted ? new[] { filter, StandaloneStampDeletedAtCheck } : new[] { filter }, orderBy, orderMode, StandaloneStampIdSelector)
					.Select(x => x.ToData());
			}
		}

		protected ClientTaskId InsertData([NotNull] TaskData data)
		{
			using (var profilerBlock = ProfilerSession?.Profile("InsertTaskData", ProfilerCategory.RealmRawAccess))
			{
				profilerBlock?.SetDescription($"data={data}");
				// The id is issued before the uniqueness check below, so an id is consumed even
				// when that check throws.
				if (data.TaskId == default)
				{
					data.TaskId = new ClientTaskId(IssueAndGetId());
				}
				if (data.AttachmentFileSetId.HasValue)
				{
					// ?.TaskId yields a nullable id and Select maps it to a nullable bool, so
					// isDuplicated is null when no task was found and true only when one was found
					// with a non-default TaskId.
					var isDuplicated = (GetTaskDataByAttachmentFileSetIdOrNull(data.AttachmentFileSetId.Value, true)?.TaskId)
						.Select(x => x != default(ClientTaskId));
					// GetValueOrDefault turns the no-match case into false, so the insert proceeds
					// unless another task already owns this AttachmentFileSetId.
					if (isDuplicated.GetValueOrDefault())
						throw new InvalidOperationException("Unique constraint violation: AttachmentFileSetId");
				}
				// Nullable columns are converted only when a value is present; Status and
				// Attributes are stored as ints and CalendarColor through ColorToInt.
				Realm.Add(new TaskRealmObjectV1
				{
					TaskId = data.TaskId.UnsafeGetValue(),
					ServerTaskId = null,
					ProjectId = data.ProjectId.UnsafeGetValue(),
					CreatorUserId = data.CreatorUserId.UnsafeGetValue(),
					Title = data.Title,
					StartsAt = data.StartsAt.HasValue ? (DateTimeOffset?)RealmConvert.UserDateTimeToDateTimeOffset(data.StartsAt.Value) : null,
					EndsAt = data.EndsAt.HasValue ? (DateTimeOffset?)RealmConvert.UserDateTimeToDateTimeOffset(data.EndsAt.Value) : null,
					IsAllDay = data.IsAllDay,
					TimeZone = data.TimeZone,
					Status = (int)data.Status,
					StatusChangedAt = data.StatusChangedAt.HasValue ? (DateTimeOffset?)RealmConvert.JstClientDateTimeToDateTimeOffset(data.StatusChangedAt.Value) : null,
					Attributes = (int)data.Attributes,
					CalendarColor = data.CalendarColor.HasValue ? (int?)RealmConvert.ColorToInt(data.CalendarColor.Value) : null,
					Comment = data.Comment,
					Location = data.Location,
					AttachmentFileSetId = data.AttachmentFileSetId.HasValue ? (long?)data.AttachmentFileSetId.Value.UnsafeGetValue() : null,
					HierarchicalLevel = data.HierarchicalLevel,
					ParentTaskId = data.ParentTaskId.HasValue ? (long?)data.ParentTaskId.Value.UnsafeGetValue() : null,
					RootTaskId = data.RootTaskId.UnsafeGetValue(),
					ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
					ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
					ClientDeletedAt = data.ClientDeletedAt.HasValue ? (DateTimeOffset?)RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value) : null,
					SynchronizationState = (int)SynchronizationState.NotAdded
				});

				// Returns the task id, issued above when the caller left it default.
				return data.TaskId;
			}
		}
	}
}
