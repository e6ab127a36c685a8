/*
 * Builds sync requests for locally stored default all-day reminder preference records. The
 * collector reads records through the inbound sync repository, either the full set or only the
 * unsynchronized ones. A provider per record tracks whether it still needs a server id and stores
 * that id once it is handed one. It then fills a UserDefaultAllDayReminderPreferenceRequest,
 * sending each field when everything is requested or when the change set marks it. A completion
 * handler made per request holds the local id and update time, and selects this type's ids from
 * the server's rejected-id set.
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
    /// <see cref="UserDefaultAllDayReminderPreferenceData"/> データに対して同期を行うリクエストの
    /// 収集を行う処理の基底クラスです。
    /// </summary>
    public abstract class UserDefaultAllDayReminderPreferenceRequestCollectorBase
        : SyncRequestCollectorBase<UserDefaultAllDayReminderPreferenceRequest, UserDefaultAllDayReminderPreferenceRealmObjectV1>
    {
        /// <summary>
        /// このオブジェクトを初期化します。
        /// </summary>
        /// <param name="repository">同期データのリポジトリ。</param>
        protected UserDefaultAllDayReminderPreferenceRequestCollectorBase([NotNull] IInboundSyncRepository repository)
            : base(repository) { }

        /// <summary>
        /// Used when every record is to be sent; GetNotSynchronized below returns only the
        /// repository's unsynchronized records.
        /// </summary>
        protected override IReadOnlyCollection<UserDefaultAllDayReminderPreferenceRealmObjectV1> GetAll() =>
            Repository.GetAllUserDefaultAllDayReminderPreferenceRealmObjects();

        protected override IReadOnlyCollection<UserDefaultAllDayReminderPreferenceRealmObjectV1> GetNotSynchronized() =>
            Repository.GetNotSynchronizedUserDefaultAllDayReminderPreferenceRealmObjects();

        /// <summary>
        /// <see cref="UserDefaultAllDayReminderPreferenceData"/> の同期データに対して
        /// リクエストの収集を行うプロバイダの基底クラスです。
        /// </summary>
        protected abstract class UserDefaultAllDayReminderPreferenceRequestProviderBase
            : SyncRequestProvider<
                UserDefaultAllDayReminderPreferenceRequest,
                UserDefaultAllDayReminderPreferenceRealmObjectV1,
                UserDefaultAllDayReminderPreferenceData>
        {
            /// <summary>
            /// このオブジェクトを初期化します。
            /// </summary>
            protected UserDefaultAllDayReminderPreferenceRequestProviderBase([NotNull] UserDefaultAllDayReminderPreferenceRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll)
                : base(data, sendAll, repository) { }

            /// <summary>
            /// True exactly when the record has no server id yet.
            /// </summary>
            public override bool DemandsNewServerId => !Data.ServerUserDefaultAllDayReminderPreferenceId.HasValue;

            /// <summary>
            /// Replaces any server id already stored, and always returns true.
            /// </summary>
            public override bool AssignServerId(long id)
            {
                Data.ServerUserDefaultAllDayReminderPreferenceId = id;
                return true;
            }

            /// <summary>
            /// Fields go into the request only under SendAll or when the change set marks them;
            /// with SendAll true the || short-circuits, so the change set is not read.
            /// </summary>
            protected override bool SetRequestProperties(UserDefaultAllDayReminderPreferenceRequest request, IDataChangeSet<UserDefaultAllDayReminderPreferenceData> changeSet)
            {
                // Value throws InvalidOperationException when the server id is missing, so this
                // requires a server id to be assigned before the request is filled.
                request.UserDefaultAllDayReminderPreferenceId = new UserDefaultAllDayReminderPreferenceId(Data.ServerUserDefaultAllDayReminderPreferenceId.Value);
                if (SendAll || changeSet.HasChanged("MarginMinutes"))
                {
                    // The stored integer minutes pass through RealmConvert.IntToMarginMinutes to
                    // become the request's MarginMinutes type.
                    request.MarginMinutes = new RequestProperty<MarginMinutes>(RealmConvert.IntToMarginMinutes(Data.MarginMinutes));
                }

                if (SendAll || changeSet.HasChanged("ClientCreatedAt"))
                {
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientCreatedAt));
                }
                if (SendAll || changeSet.HasChanged("ClientDeletedAt"))
                {
                    // When the deletion time has been cleared, a property holding null is sent,
                    // which is distinct from an unchanged field that is left unassigned.
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(Data.ClientDeletedAt.HasValue
                        ? RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientDeletedAt.Value) : (JstClientDateTime?)null);
                }

                // Always set, without a change check and without a RequestProperty wrapper.
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientUpdatedAt);
                return true;
            }

            /// <summary>
            /// Captures the local id and the current ClientUpdatedAt by value, so the handler keeps
            /// the time as it stood when the handler was created.
            /// </summary>
            protected override IInboundSyncCompletionHandler CreateCompletionHandler() =>
                new UserDefaultAllDayReminderPreferenceRequestCompletionHandler(Data.UserDefaultAllDayReminderPreferenceId, Data.ClientUpdatedAt);

            /// <summary>
            /// <see cref="UserDefaultAllDayReminderPreferenceData"/> データへのリクエストの完了後に、
            /// サーバーから応答を受け取った際に行う処理を定めたハンドラクラスです。
            /// </summary>
            protected class UserDefaultAllDayReminderPreferenceRequestCompletionHandler
                : SyncRequestCompletionHandlerBase<UserDefaultAllDayReminderPreferenceRealmObjectV1, UserDefaultAllDayReminderPreferenceId>
            {
                /// <summary>
                /// このオブジェクトを初期化します。
                /// </summary>
                public UserDefaultAllDayReminderPreferenceRequestCompletionHandler(long clientId, DateTimeOffset originalUpdatedAt)
                    : base(clientId, originalUpdatedAt) { }

                /// <summary>
                /// Picks out this type's ids from the server's rejected set; a null set gives null.
                /// </summary>
                protected override HashSet<UserDefaultAllDayReminderPreferenceId> SelectRejectedIds(UserDataObjectIdSet rejectedIds) => rejectedIds?.UserDefaultAllDayReminderPreference;

                /// <summary>
                /// Gives null when the record was never assigned a server id; a stored 7 becomes
                /// UserDefaultAllDayReminderPreferenceId(7).
                /// </summary>
                protected override UserDefaultAllDayReminderPreferenceId? SelectServerId(UserDefaultAllDayReminderPreferenceRealmObjectV1 data) =>
                    data.ServerUserDefaultAllDayReminderPreferenceId.HasValue
                        ? new UserDefaultAllDayReminderPreferenceId(data.ServerUserDefaultAllDayReminderPreferenceId.Value) : (UserDefaultAllDayReminderPreferenceId?)null;
            }
        }
    }
}
