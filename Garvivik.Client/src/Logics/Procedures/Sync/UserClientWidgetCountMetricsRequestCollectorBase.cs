/*
 * Builds sync requests for locally stored widget count metrics records. The collector draws
 * records from the inbound sync repository, either all of them or only those not yet synchronized.
 * A provider per record reports whether the record still lacks a server id and stores one when it
 * is given. It then copies fields into a UserClientWidgetCountMetricsRequest, either all of them
 * or only the changed ones. For each request it creates a completion handler that holds the
 * record's local id and update time, and picks this type's ids out of the server's rejected-id
 * set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Requests.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    /// <summary>
    /// <see cref="UserClientWidgetCountMetricsData"/> データに対して同期を行うリクエストの
    /// 収集を行う処理の基底クラスです。
    /// </summary>
    public abstract class UserClientWidgetCountMetricsRequestCollectorBase
        : SyncRequestCollectorBase<UserClientWidgetCountMetricsRequest, UserClientWidgetCountMetricsRealmObjectV1>
    {
        /// <summary>
        /// このオブジェクトを初期化します。
        /// </summary>
        /// <param name="repository">同期データのリポジトリ。</param>
        protected UserClientWidgetCountMetricsRequestCollectorBase([NotNull] IInboundSyncRepository repository)
            : base(repository) { }

        /// <summary>
        /// Source of records when everything is to be sent; GetNotSynchronized below narrows this
        /// to the repository's unsynchronized records.
        /// </summary>
        protected override IReadOnlyCollection<UserClientWidgetCountMetricsRealmObjectV1> GetAll() =>
            Repository.GetAllUserClientWidgetCountMetricsRealmObjects();

        protected override IReadOnlyCollection<UserClientWidgetCountMetricsRealmObjectV1> GetNotSynchronized() =>
            Repository.GetNotSynchronizedUserClientWidgetCountMetricsRealmObjects();

        /// <summary>
        /// <see cref="UserClientWidgetCountMetricsData"/> の同期データに対して
        /// リクエストの収集を行うプロバイダの基底クラスです。
        /// </summary>
        protected abstract class UserClientWidgetCountMetricsRequestProviderBase
            : SyncRequestProvider<
                UserClientWidgetCountMetricsRequest,
                UserClientWidgetCountMetricsRealmObjectV1,
                UserClientWidgetCountMetricsData>
        {
            /// <summary>
            /// このオブジェクトを初期化します。
            /// </summary>
            protected UserClientWidgetCountMetricsRequestProviderBase([NotNull] UserClientWidgetCountMetricsRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll)
                : base(data, sendAll, repository) { }

            /// <summary>
            /// True while the record holds no server id; once AssignServerId stores one, this turns
            /// false.
            /// </summary>
            public override bool DemandsNewServerId => !Data.ServerUserClientWidgetCountMetricsId.HasValue;

            /// <summary>
            /// Overwrites any server id already held and never reports failure.
            /// </summary>
            public override bool AssignServerId(long id)
            {
                Data.ServerUserClientWidgetCountMetricsId = id;
                return true;
            }

            /// <summary>
            /// Each field is copied only when SendAll is set or the change set lists it, so an
            /// unchanged field stays unassigned on the request; because || short-circuits, the
            /// change set is not consulted at all when SendAll is true.
            /// </summary>
            protected override bool SetRequestProperties(UserClientWidgetCountMetricsRequest request, IDataChangeSet<UserClientWidgetCountMetricsData> changeSet)
            {
                // Reading Value throws InvalidOperationException when no server id is held, so a
                // server id must already be assigned before the request is filled.
                request.UserClientWidgetCountMetricsId = new UserClientWidgetCountMetricsId(Data.ServerUserClientWidgetCountMetricsId.Value);
                if (SendAll || changeSet.HasChanged("UserClientId"))
                {
                    request.UserClientId = new RequestProperty<UserClientId>(new UserClientId(Data.UserClientId));
                }
                if (SendAll || changeSet.HasChanged("WidgetKind"))
                {
                    // The stored number is cast straight to WidgetKind, and a C# enum cast keeps
                    // any number as it is.
                    request.WidgetKind = new RequestProperty<WidgetKind>((WidgetKind)Data.WidgetKind);
                }
                if (SendAll || changeSet.HasChanged("Count"))
                {
                    request.Count = new RequestProperty<int>(Data.Count);
                }

                if (SendAll || changeSet.HasChanged("ClientCreatedAt"))
                {
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientCreatedAt));
                }
                if (SendAll || changeSet.HasChanged("ClientDeletedAt"))
                {
                    // A cleared deletion time is still sent, as a property holding null, which
                    // differs from leaving the property unassigned when it has not changed.
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(Data.ClientDeletedAt.HasValue
                        ? RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientDeletedAt.Value) : (JstClientDateTime?)null);
                }

                // Sent on every request whether changed or not, and as a bare value rather than
                // wrapped in RequestProperty.
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientUpdatedAt);
                return true;
            }

            /// <summary>
            /// The local id and ClientUpdatedAt are read when the handler is made; DateTimeOffset
            /// is a value type, so later edits to the record do not alter what the handler holds.
            /// </summary>
            protected override IInboundSyncCompletionHandler CreateCompletionHandler() =>
                new UserClientWidgetCountMetricsRequestCompletionHandler(Data.UserClientWidgetCountMetricsId, Data.ClientUpdatedAt);

            /// <summary>
            /// <see cref="UserClientWidgetCountMetricsData"/> データへのリクエストの完了後に、
            /// サーバーから応答を受け取った際に行う処理を定めたハンドラクラスです。
            /// </summary>
            protected class UserClientWidgetCountMetricsRequestCompletionHandler
                : SyncRequestCompletionHandlerBase<UserClientWidgetCountMetricsRealmObjectV1, UserClientWidgetCountMetricsId>
            {
                /// <summary>
                /// このオブジェクトを初期化します。
                /// </summary>
                public UserClientWidgetCountMetricsRequestCompletionHandler(long clientId, DateTimeOffset originalUpdatedAt)
                    : base(clientId, originalUpdatedAt) { }

                /// <summary>
                /// Takes this type's id set from the server's rejected ids; a null argument yields
                /// null rather than an empty set.
                /// </summary>
                protected override HashSet<UserClientWidgetCountMetricsId> SelectRejectedIds(UserDataObjectIdSet rejectedIds) => rejectedIds?.UserClientWidgetCountMetrics;

                /// <summary>
                /// Yields null for a record that has no server id; otherwise it wraps the stored
                /// number, so 42 becomes UserClientWidgetCountMetricsId(42).
                /// </summary>
                protected override UserClientWidgetCountMetricsId? SelectServerId(UserClientWidgetCountMetricsRealmObjectV1 data) =>
                    data.ServerUserClientWidgetCountMetricsId.HasValue
                        ? new UserClientWidgetCountMetricsId(data.ServerUserClientWidgetCountMetricsId.Value) : (UserClientWidgetCountMetricsId?)null;
            }
        }
    }
}
