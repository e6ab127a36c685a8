/*
 * Stores task reminders, users and per-user app preferences as Realm objects, as one part of a
 * partial repository class. Insert methods copy a data object field by field into a new realm
 * object, unwrapping typed ids with UnsafeGetValue and turning JstClientDateTime values into
 * DateTimeOffset. Update methods look the row up by primary key and overwrite its fields, or fall
 * back to insert when asked. Deletion is soft: ClientDeletedAt is stamped instead of removing the
 * row, and queries skip such rows by default by adding a cached predicate to the list passed to
 * QueryRealm or QuerySingleRealm. Task reminder and preference rows also carry a
 * SynchronizationState, set to NotAdded on insert and to Modified on update or delete, while user
 * rows are written without one.
 */
using JetBrains.Annotations;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Garvivik.Client.Repositories.Defaults
{
    internal abstract partial class DefaultDbRepositoryBase : IDbRepository, IDisposable, IInboundSyncRepositoryImpl
    {
        #region TaskReminder Data Manipulation

        protected ClientTaskReminderId InsertData([NotNull] TaskReminderData data)
        {
            // The profile scope is disposed when the method returns; p is null when there is no
            // ProfilerSession, so the description is only built while profiling.
            using var p = ProfilerSession?.Profile("InsertTaskReminderData", Diagnostics.ProfilerCategory.RealmRawAccess);
            if (p != null) p.SetDescription($"{nameof(data)}={data}");

            // A default id marks a reminder that has none yet. The issued id is written back into
            // data, so the caller's object and the return value both carry it.
            if (data.TaskReminderId == default)
            {
                data.TaskReminderId = new ClientTaskReminderId(IssueAndGetId());
            }

            // A new reminder starts with a default server id and the NotAdded state. The optional
            // ClientDeletedAt stays null on the row when data has none.
            Realm.Add(new TaskReminderRealmObjectV1
            {
                TaskReminderId = ClientTaskReminderId.UnsafeGetValue(data.TaskReminderId),
                ServerTaskReminderId = default,
                UserId = UserId.UnsafeGetValue(data.UserId),
                TaskId = ClientTaskId.UnsafeGetValue(data.TaskId),
                TaskReminderType = (int)data.TaskReminderType,
                MarginMinutes = RealmConvert.MarginMinutesToInt(data.MarginMinutes),
                ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
                ClientDeletedAt = data.ClientDeletedAt == null ? null : RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value),
                SynchronizationState = (int)SynchronizationState.NotAdded
            });

            // Returns either the caller's id or the one just issued above.
            return data.TaskReminderId;
        }

        /// <summary>
        /// Finds the row by its client reminder id. A missing row throws unless insertIfNotExists
        /// is true; then InsertData runs instead, and the row gets NotAdded rather than Modified.
        /// </summary>
        protected void UpdateData([NotNull] TaskReminderData data, bool insertIfNotExists = false)
        {
            using var p = ProfilerSession?.Profile("UpdateTaskReminderData", Diagnostics.ProfilerCategory.RealmRawAccess);
            if (p != null) p.SetDescription($"{nameof(data)}={data}, {nameof(insertIfNotExists)}={insertIfNotExists}");

            var realmObject = Realm.Find<TaskReminderRealmObjectV1>(ClientTaskReminderId.UnsafeGetValue(data.TaskReminderId));
            if (realmObject == null)
            {
                if (!insertIfNotExists)
                    throw new ArgumentException($"{data.TaskReminderId} が見つかりませんでした。");
                InsertData(data);
                return;
            }

            // Every mapped field is overwritten, including ClientCreatedAt. The primary key and
            // ServerTaskReminderId are left as they were.
            realmObject.UserId = UserId.UnsafeGetValue(data.UserId);
            realmObject.TaskId = ClientTaskId.UnsafeGetValue(data.TaskId);
            realmObject.TaskReminderType = (int)data.TaskReminderType;
            realmObject.MarginMinutes = RealmConvert.MarginMinutesToInt(data.MarginMinutes);
            realmObject.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
            realmObject.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
            realmObject.ClientDeletedAt = data.ClientDeletedAt == null ? null : RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value);
            // Overwrites whatever state the row had, so a row still in NotAdded becomes Modified.
            realmObject.SynchronizationState = (int)SynchronizationState.Modified;
        }

        /// <summary>
        /// Soft-deletes a reminder by stamping its deletion time instead of removing the row.
        /// </summary>
        protected void DeleteTaskReminder(ClientTaskReminderId id, JstClientDateTime updatedAt)
        {
            using var p = ProfilerSession?.Profile("DeleteTaskReminder", Diagnostics.ProfilerCategory.RealmRawAccess);
            if (p != null) p.SetDescription($"{nameof(id)}={id}, {nameof(updatedAt)}={updatedAt}");

            var realmObject = Realm.Find<TaskReminderRealmObjectV1>(ClientTaskReminderId.UnsafeGetValue(id));
            // A missing or already deleted row is a no-op. Repeated calls therefore keep the first
            // deletion time and do not mark the row Modified again.
            if (realmObject == null || realmObject.ClientDeletedAt != null) return;

            // Converted once so ClientUpdatedAt and ClientDeletedAt get the same value.
            var updatedAt_ = RealmConvert.JstClientDateTimeToDateTimeOffset(updatedAt);
            realmObject.ClientUpdatedAt = updatedAt_;
            realmObject.ClientDeletedAt = updatedAt_;
            realmObject.SynchronizationState = (int)SynchronizationState.Modified;
        }

        /// <summary>
        /// Built on first use and kept in _taskReminderDeletedAtCheck, so later calls hand
        /// QueryRealm the same expression instance.
        /// </summary>
        private static Expression<Func<TaskReminderRealmObjectV1, bool>> TaskReminderDeletedAtCheck =>
            _taskReminderDeletedAtCheck ?? (_taskReminderDeletedAtCheck = x => x.ClientDeletedAt == null);

        /// <summary>
        /// Cached the same way; QueryRealm receives it as its last argument alongside the
        /// predicates and ordering.
        /// </summary>
        private static Expression<Func<TaskReminderRealmObjectV1, long>> TaskReminderIdSelector =>
            _taskReminderIdSelector ?? (_taskReminderIdSelector = x => x.TaskReminderId);

        #endregion

        #region TaskReminder Data Query

        /// <summary>
        /// filter may be null and goes into the predicate array as is. ignoreDeleted appends the
        /// not-deleted check, so with the default true, soft-deleted reminders are left out.
        /// </summary>
        protected IEnumerable<TaskReminderData> EnumerateTaskReminderData(
            Expression<Func<TaskReminderRealmObjectV1, bool>> filter = null,
            Expression<Func<TaskReminderRealmObjectV1, object>> orderBy = null,
            OrderMode orderMode = OrderMode.Ascending,
            bool ignoreDeleted = true
        )
        {
            using var p = ProfilerSession?.Profile("EnumerateTaskReminderData", Diagnostics.ProfilerCategory.RealmRawAccess);
            // The profile scope closes when this method returns. The Select below is deferred, so
            // converting rows while the caller enumerates happens outside it.
            if (p != null) p.SetDescription($"filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");

            return
                QueryRealm(ignoreDeleted ? new[] { filter, TaskReminderDeletedAtCheck } : new[] { filter }, orderBy, orderMode, TaskReminderIdSelector)
                .Select(x => x.ToData());
        }

        /// <summary>
        /// Unlike EnumerateTaskReminderData, this has no ignoreDeleted switch: deleted reminders
        /// are always excluded.
        /// </summary>
        protected IEnumerable<TaskReminderData> EnumerateTaskReminderDataByTaskIdAndTaskReminderType(
            ClientTaskId taskId, TaskReminderType taskReminderType,
            Expression<Func<TaskReminderRealmObjectV1, bool>> filter = null,
            Expression<Func<TaskReminderRealmObjectV1, object>> orderBy = null,
            OrderMode orderMode = OrderMode.Ascending)
        {
            using var p = ProfilerSession?.Profile("EnumerateTaskReminderDataByTaskIdAndTaskReminderType", Diagnostics.ProfilerCategory.RealmRawAccess);
            if (p != null) p.SetDescription($"{nameof(taskId)}={taskId}, {nameof(taskReminderType)}={taskReminderType}, filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");

            // The typed values are unwrapped into locals first. The query expression then compares
            // row fields with captured plain long and int values rather than containing conversion
            // calls.
            var taskId_ = ClientTaskId.UnsafeGetValue(taskId);
            var taskReminderType_ = (int)taskReminderType;
            return QueryRealm(
                new Expression<Func<TaskReminderRealmObjectV1, bool>>[]
                {
                    x => x.TaskId == taskId_ && x.TaskReminderType == taskReminderType_,
                    filter,
                    TaskReminderDeletedAtCheck
                },
                orderBy,
                orderMode,
                TaskReminderIdSelector
            ).Select(x => x.ToData());
        }

        #endregion

        #region User Data Manipulation

        /// <summary>
        /// The caller supplies the user id here; none is issued. Email address and screen name must
        /// each be unique among users that are not deleted, since the lookups use their default
        /// ignoreDeleted.
        /// </summary>
        protected void InsertData([NotNull] UserData data)
        {
            using var p = ProfilerSession?.Profile("InsertUserData", Diagnostics.ProfilerCategory.RealmRawAccess);
            if (p != null) p.SetDescription($"{nameof(data)}={data}");

            if (data.EmailAddress != null)
            {
                // The nullable user id is mapped by Select and compared to true. A match counts
                // only when a user is found and its id is not default. Example: no user with that
                // address gives null, and null == true is false, so there is no throw.
                if ((GetUserDataByEmailAddressOrNull(data.EmailAddress)?.UserId).Select(x => x != default) == true)
                    throw new InvalidOperationException($"Unique constraint violation: {nameof(data.EmailAddress)}");
            }

            if (data.ScreenName != null)
            {
                if ((GetUserDataByScreenNameOrNull(data.ScreenName)?.UserId).Select(x => x != default) == true)
                    throw new InvalidOperationException($"Unique constraint violation: {nameof(data.ScreenName)}");
            }

            // User rows get no SynchronizationState, unlike reminders and preferences.
            Realm.Add(new UserRealmObjectV1
            {
                UserId = UserId.UnsafeGetValue(data.UserId),
                EmailAddress = data.EmailAddress,
                ScreenName = data.ScreenName,
                Name = data.Name,
                RegistrationType = (int)data.RegistrationType,
                IsAdHidden = data.IsAdHidden,
                ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
                ClientDeletedAt = data.ClientDeletedAt == null ? null : RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value)
            });
        }

        /// <summary>
        /// Finds the user row by id. Missing rows throw unless insertIfNotExists is true; then
        /// InsertData runs, with its own uniqueness checks.
        /// </summary>
        protected void UpdateData([NotNull] UserData data, bool insertIfNotExists = false)
        {
            using var p = ProfilerSession?.Profile("UpdateUserData", Diagnostics.ProfilerCategory.RealmRawAccess);
            if (p != null) p.SetDescription($"{nameof(data)}={data}, {nameof(insertIfNotExists)}={insertIfNotExists}");

            var realmObject = Realm.Find<UserRealmObjectV1>(UserId.UnsafeGetValue(data.UserId));
            if (realmObject == null)
            {
                if (!insertIfNotExists)
                    throw new ArgumentException($"{data.UserId} が見つかりませんでした。");
                InsertData(data);
                return;
            }

            // All fields except the primary key are overwritten before the uniqueness checks
            // below. If a check throws, this row already holds the new values.
            realmObject.EmailAddress = data.EmailAddress;
            realmObject.ScreenName = data.ScreenName;
            realmObject.Name = data.Name;
            realmObject.RegistrationType = (int)data.RegistrationType;
            realmObject.IsAdHidden = data.IsAdHidden;
            realmObject.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
            realmObject.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
            realmObject.ClientDeletedAt = data.ClientDeletedAt == null ? null : RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value);

            if (data.EmailAddress != null)
            {
                // The row being updated can match its own address, so a match counts as a conflict
                // only when its id differs from data.UserId. Example: user 5 keeping its address
                // finds user 5 and does not throw.
                if ((GetUserDataByEmailAddressOrNull(data.EmailAddress)?.UserId).Select(x => x != data.UserId) == true)
                    throw new InvalidOperationException($"Unique constraint violation: {nameof(data.EmailAddress)}");
            }

            if (data.ScreenName != null)
            {
                if ((GetUserDataByScreenNameOrNull(data.ScreenName)?.UserId).Select(x => x != data.UserId) == true)
                    throw new InvalidOperationException($"Unique constraint violation: {nameof(data.ScreenName)}");
            }
        }

        #endregion

        #region User Data Query

        /// <summary>
        /// Returns null when no row has this id. It also returns null when the row is soft-deleted
        /// and nullIfDeleted is true; with false, a deleted row is still converted and returned.
        /// </summary>
        protected UserData GetUserDataOrNull(UserId id, bool nullIfDeleted = true)
        {
            using var p = ProfilerSession?.Profile("GetUserDataOrNull", Diagnostics.ProfilerCategory.RealmRawAccess);
            if (p != null) p.SetDescription($"{nameof(id)}={id}, {nameof(nullIfDeleted)}={nullIfDeleted}");

            return Realm.Find<UserRealmObjectV1>(UserId.UnsafeGetValue(id)) is var x && x != null && (!nullIfDeleted || x.ClientDeletedAt == null)
                ? x.ToData()
                : null;
        }

        /// <summary>
        /// throwIfDeleted is passed on as nullIfDeleted, so a deleted user throws when it is true
        /// and is returned when it is false.
        /// </summary>
        [NotNull]
        protected UserData GetUserData(UserId id, bool throwIfDeleted = true) =>
            GetUserDataOrNull(id, throwIfDeleted) ?? throw new ArgumentException($"{id} が見つかりませんでした。");

        /// <summary>
        /// Cached once in _userDeletedAtCheck, like the reminder check.
        /// </summary>
        private static Expression<Func<UserRealmObjectV1, bool>> UserDeletedAtCheck =>
            _userDeletedAtCheck ?? (_userDeletedAtCheck = x => x.ClientDeletedAt == null);

        /// <summary>
        /// User ids are int keys here, where reminder ids are long.
        /// </summary>
        private static Expression<Func<UserRealmObjectV1, int>> UserIdSelector =>
            _userIdSelector ?? (_userIdSelector = x => x.UserId);

        /// <summary>
        /// Same shape as EnumerateTaskReminderData: a null filter goes into the array as is,
        /// deleted users are excluded by default, and rows are converted lazily as the result is
        /// enumerated.
        /// </summary>
        protected IEnumerable<UserData> EnumerateUserData(
            Expression<Func<UserRealmObjectV1, bool>> filter = null,
            Expression<Func<UserRealmObjectV1, object>> orderBy = null,
            OrderMode orderMode = OrderMode.Ascending,
            bool ignoreDeleted = true)
        {
            using var p = ProfilerSession?.Profile("EnumerateUserData", Diagnostics.ProfilerCategory.RealmRawAccess);
            if (p != null) p.SetDescription($"filter={filter?.Body.Describe()}, orderBy={orderBy?.Body.Describe()}");

            return QueryRealm(ignoreDeleted ? new[] { filter, UserDeletedAtCheck } : new[] { filter }, orderBy, orderMode, UserIdSelector).Select(x => x.ToData());
        }

        protected UserData GetUserDataByEmailAddressOrNull(string emailAddress, bool ignoreDeleted = true)
        {
            using var p = ProfilerSession?.Profile("GetUserDataByEmailAddressOrNull", Diagnostics.ProfilerCategory.RealmRawAccess);
            if (p != null) p.SetDescription($"{nameof(emailAddress)}={emailAddress}");

            // Copied into a local that the query expression captures.
            var emailAddress_ = emailAddress;
            // QuerySingleRealm returns a row or null; ?. turns no match into a null result. With
            // ignoreDeleted false, soft-deleted users can match too.
            return QuerySingleRealm(
                ignoreDeleted ? new[] { (Expression<Func<UserRealmObjectV1, bool>>)(x => x.EmailAddress == emailAddress_), UserDeletedAtCheck }
                : new[] { (Expression<Func<UserRealmObjectV1, bool>>)(x => x.EmailAddress == emailAddress_) }
            )?.ToData();
        }

        protected UserData GetUserDataByScreenNameOrNull(string screenName, bool ignoreDeleted = true)
        {
            using var p = ProfilerSession?.Profile("GetUserDataByScreenNameOrNull", Diagnostics.ProfilerCategory.RealmRawAccess);
            if (p != null) p.SetDescription($"{nameof(screenName)}={screenName}");

            // Captured the same way as the email address.
            var screenName_ = screenName;
            return QuerySingleRealm(
                ignoreDeleted ? new[] { (Expression<Func<UserRealmObjectV1, bool>>)(x => x.ScreenName == screenName_), UserDeletedAtCheck }
                : new[] { (Expression<Func<UserRealmObjectV1, bool>>)(x => x.ScreenName == screenName_) }
            )?.ToData();
        }

        #endregion

        #region UserAppPreference Data Manipulation

        /// <summary>
        /// Preferences are keyed by user id, one row per user, with no uniqueness checks beyond the
        /// primary key.
        /// </summary>
        protected void InsertData([NotNull] UserAppPreferenceData data)
        {
            using var p = ProfilerSession?.Profile("InsertUserAppPreferenceData", Diagnostics.ProfilerCategory.RealmRawAccess);
            if (p != null) p.SetDescription($"{nameof(data)}={data}");

            Realm.Add(new UserAppPreferenceRealmObjectV1
            {
                UserId = UserId.UnsafeGetValue(data.UserId),
                BadgeType = (int)data.BadgeType,
                ShowOSCalendar = data.ShowOSCalendar,
                NoteSortType = (int)data.NoteSortType,
                ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt),
                ClientDeletedAt = data.ClientDeletedAt == null ? null : RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value),
                SynchronizationState = (int)SynchronizationState.NotAdded
            });
        }

        /// <summary>
        /// Same lookup-or-insert rule as the other UpdateData overloads, keyed by the user id. The
        /// primary key is left alone and every other field is overwritten.
        /// </summary>
        protected void UpdateData([NotNull] UserAppPreferenceData data, bool insertIfNotExists = false)
        {
            using var p = ProfilerSession?.Profile("UpdateUserAppPreferenceData", Diagnostics.ProfilerCategory.RealmRawAccess);
            if (p != null) p.SetDescription($"{nameof(data)}={data}, {nameof(insertIfNotExists)}={insertIfNotExists}");

            var realmObject = Realm.Find<UserAppPreferenceRealmObjectV1>(UserId.UnsafeGetValue(data.UserId));
            if (realmObject == null)
            {
                if (!insertIfNotExists)
                    throw new ArgumentException($"{data.UserId} が見つかりませんでした。");
                InsertData(data);
                return;
            }

            realmObject.BadgeType = (int)data.BadgeType;
            realmObject.ShowOSCalendar = data.ShowOSCalendar;
            realmObject.NoteSortType = (int)data.NoteSortType;
            realmObject.ClientCreatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientCreatedAt);
            realmObject.ClientUpdatedAt = RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientUpdatedAt);
            realmObject.ClientDeletedAt = data.ClientDeletedAt == null ? null : RealmConvert.JstClientDateTimeToDateTimeOffset(data.ClientDeletedAt.Value);
            realmObject.SynchronizationState = (int)SynchronizationState.Modified;
        }

        #endregion

        #region UserAppPreference Data Query

        /// <summary>
        /// Same rule as GetUserDataOrNull: null when missing, or when deleted and nullIfDeleted is
        /// true.
        /// </summary>
        protected UserAppPreferenceData GetUserAppPreferenceDataOrNull(UserId id, bool nullIfDeleted = true)
        {
            using var p = ProfilerSession?.Profile("GetUserAppPreferenceDataOrNull", Diagnostics.ProfilerCategory.RealmRawAccess);
            if (p != null) p.SetDescription($"{nameof(id)}={id}, {nameof(nullIfDeleted)}={nullIfDeleted}");

            return Realm.Find<UserAppPreferenceRealmObjectV1>(UserId.UnsafeGetValue(id)) is var x && x != null && (!nullIfDeleted || x.ClientDeletedAt == null)
                ? x.ToData()
                : null;
        }

        /// <summary>
        /// Cached once in _userAppPreferenceDeletedAtCheck, like the other not-deleted checks.
        /// </summary>
        private static Expression<Func<UserAppPreferenceRealmObjectV1, bool>> UserAppPreferenceDeletedAtCheck =>
            _userAppPreferenceDeletedAtCheck ?? (_userAppPreferenceDeletedAtCheck = x => x.ClientDeletedAt == null);

        #endregion
    }
}
