/*
 * Builds sync requests for locally stored default schedule reminder preference records. The
 * collector fetches records from the inbound sync repository, either every record or just those
 * awaiting synchronization. A provider per record says whether a server id is still missing and
 * records one when given. It then fills a UserDefaultScheduleReminderPreferenceRequest, sending
 * all fields or only those the change set lists. A completion handler per request carries the
 * local id and update time, and picks this type's ids out of the server's rejected-id set.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Requests.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    /// <summary>
    /// <see cref="UserDefaultScheduleReminderPreferenceData"/> データに対して同期を行うリクエストの
    /// 収集を行う処理の基底クラスです。
    /// </summary>
    public abstract class UserDefaultScheduleReminderPreferenceRequestCollectorBase
        : SyncRequestCollectorBase<UserDefaultScheduleReminderPreferenceRequest, UserDefaultScheduleReminderPreferenceRealmObjectV1>
    {
        /// <summary>
        /// このオブジェクトを初期化します。
        /// </summary>
        /// <param name="repository">同期データのリポジトリ。</param>
        protected UserDefaultScheduleReminderPreferenceRequestCollectorBase([NotNull] IInboundSyncRepository repository)
            : base(repository) { }

        /// <summary>
        /// Feeds the full-send case; GetNotSynchronized below returns only records the repository
        /// reports as unsynchronized.
        /// </summary>
        protected override IReadOnlyCollection<UserDefaultScheduleReminderPreferenceRealmObjectV1> GetAll() =>
            Repository.GetAllUserDefaultScheduleReminderPreferenceRealmObjects();

        protected override IReadOnlyCollection<UserDefaultScheduleReminderPreferenceRealmObjectV1> GetNotSynchronized() =>
            Repository.GetNotSynchronizedUserDefaultScheduleReminderPreferenceRealmObjects();

        /// <summary>
        /// <see cref="UserDefaultScheduleReminderPreferenceData"/> の同期データに対して
        /// リクエストの収集を行うプロバイダの基底クラスです。
        /// </summary>
        protected abstract class UserDefaultScheduleReminderPreferenceRequestProviderBase
            : SyncRequestProvider<
                UserDefaultScheduleReminderPreferenceRequest,
                UserDefaultScheduleReminderPreferenceRealmObjectV1,
                UserDefaultScheduleReminderPreferenceData>
        {
            /// <summary>
            /// このオブジェクトを初期化します。
            /// </summary>
            protected UserDefaultScheduleReminderPreferenceRequestProviderBase([NotNull] UserDefaultScheduleReminderPreferenceRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll)
                : base(data, sendAll, repository) { }

            /// <summary>
            /// True when the record carries no server id.
            /// </summary>
            public override bool DemandsNewServerId => !Data.ServerUserDefaultScheduleReminderPreferenceId.HasValue;

            /// <summary>
            /// Overwrites any previous server id; the result is always true.
            /// </summary>
            public override bool AssignServerId(long id)
            {
                Data.ServerUserDefaultScheduleReminderPreferenceId = id;
                return true;
            }

            /// <summary>
            /// A field is copied when SendAll is set or the change set marks it, and the
            /// short-circuiting || skips the change set entirely under SendAll; unsent fields stay
            /// unassigned on the request.
            /// </summary>
            protected override bool SetRequestProperties(UserDefaultScheduleReminderPreferenceRequest request, IDataChangeSet<UserDefaultScheduleReminderPreferenceData> changeSet)
            {
                // Value throws InvalidOperationException for a missing server id, so the id must
                // be in place before the request is built.
                request.UserDefaultScheduleReminderPreferenceId = new UserDefaultScheduleReminderPreferenceId(Data.ServerUserDefaultScheduleReminderPreferenceId.Value);
                if (SendAll || changeSet.HasChanged("MarginMinutes"))
                {
                    // RealmConvert.IntToMarginMinutes turns the stored integer into the request's
                    // MarginMinutes type.
                    request.MarginMinutes = new RequestProperty<MarginMinutes>(RealmConvert.IntToMarginMinutes(Data.MarginMinutes));
                }

                if (SendAll || changeSet.HasChanged("ClientCreatedAt"))
                {
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientCreatedAt));
                }
                if (SendAll || changeSet.HasChanged("ClientDeletedAt"))
                {
                    // A deletion time that was cleared goes out as a property holding null, which
                    // is distinct from the unassigned property of an unchanged field.
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(Data.ClientDeletedAt.HasValue
                        ? RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientDeletedAt.Value) : (JstClientDateTime?)null);
                }

                // Set on every request with no change check, as a plain value rather than a
                // RequestProperty.
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientUpdatedAt);
                return true;
            }

            /// <summary>
            /// The handler receives the local id and a copy of ClientUpdatedAt taken at this
            /// moment, so later record edits leave it unchanged.
            /// </summary>
            protected override IInboundSyncCompletionHandler CreateCompletionHandler() =>
                new UserDefaultScheduleReminderPreferenceRequestCompletionHandler(Data.UserDefaultScheduleReminderPreferenceId, Data.ClientUpdatedAt);

            /// <summary>
            /// <see cref="UserDefaultScheduleReminderPreferenceData"/> データへのリクエストの完了後に、
            /// サーバーから応答を受け取った際に行う処理を定めたハンドラクラスです。
            /// </summary>
            protected class UserDefaultScheduleReminderPreferenceRequestCompletionHandler
                : SyncRequestCompletionHandlerBase<UserDefaultScheduleReminderPreferenceRealmObjectV1, UserDefaultScheduleReminderPreferenceId>
            {
                /// <summary>
                /// このオブジェクトを初期化します。
                /// </summary>
                public UserDefaultScheduleReminderPreferenceRequestCompletionHandler(long clientId, DateTimeOffset originalUpdatedAt)
                    : base(clientId, originalUpdatedAt) { }

                /// <summary>
                /// Selects this type's ids from the server's rejected set; null input gives null.
                /// </summary>
                protected override HashSet<UserDefaultScheduleReminderPreferenceId> SelectRejectedIds(UserDataObjectIdSet rejectedIds) => rejectedIds?.UserDefaultScheduleReminderPreference;

                /// <summary>
                /// Returns null if the record has no server id; a stored 3 becomes
                /// UserDefaultScheduleReminderPreferenceId(3).
                /// </summary>
                protected override UserDefaultScheduleReminderPreferenceId? SelectServerId(UserDefaultScheduleReminderPreferenceRealmObjectV1 data) =>
                    data.ServerUserDefaultScheduleReminderPreferenceId.HasValue
                        ? new UserDefaultScheduleReminderPreferenceId(data.ServerUserDefaultScheduleReminderPreferenceId.Value) : (UserDefaultScheduleReminderPreferenceId?)null;
            }
        }
    }
}
