/*
 * Builds sync requests for locally stored default calendar label definition preference records.
 * Records come from the inbound sync repository, either all of them or just the unsynchronized
 * ones. A provider per record tracks whether a server id is still needed and stores one when
 * given. It fills a UserDefaultCalendarLabelDefinitionPreferenceRequest with all fields or only
 * the changed ones. The label definition reference is translated from its client id to a server id
 * through the repository. When that translation fails, request building stops with false. A
 * completion handler per request holds the local id and update time, and selects this type's ids
 * from the server's rejected set.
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
    /// <see cref="UserDefaultCalendarLabelDefinitionPreferenceData"/> データに対して同期を行うリクエストの
    /// 収集を行う処理の基底クラスです。
    /// </summary>
    public abstract class UserDefaultCalendarLabelDefinitionPreferenceRequestCollectorBase
        : SyncRequestCollectorBase<UserDefaultCalendarLabelDefinitionPreferenceRequest, UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1>
    {
        /// <summary>
        /// このオブジェクトを初期化します。
        /// </summary>
        /// <param name="repository">同期データのリポジトリ。</param>
        protected UserDefaultCalendarLabelDefinitionPreferenceRequestCollectorBase([NotNull] IInboundSyncRepository repository)
            : base(repository) { }

        /// <summary>
        /// Used when all records are to be sent; GetNotSynchronized below limits this to the
        /// repository's unsynchronized records.
        /// </summary>
        protected override IReadOnlyCollection<UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1> GetAll() =>
            Repository.GetAllUserDefaultCalendarLabelDefinitionPreferenceRealmObjects();

        protected override IReadOnlyCollection<UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1> GetNotSynchronized() =>
            Repository.GetNotSynchronizedUserDefaultCalendarLabelDefinitionPreferenceRealmObjects();

        /// <summary>
        /// <see cref="UserDefaultCalendarLabelDefinitionPreferenceData"/> の同期データに対して
        /// リクエストの収集を行うプロバイダの基底クラスです。
        /// </summary>
        protected abstract class UserDefaultCalendarLabelDefinitionPreferenceRequestProviderBase
            : SyncRequestProvider<
                UserDefaultCalendarLabelDefinitionPreferenceRequest,
                UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1,
                UserDefaultCalendarLabelDefinitionPreferenceData>
        {
            /// <summary>
            /// このオブジェクトを初期化します。
            /// </summary>
            protected UserDefaultCalendarLabelDefinitionPreferenceRequestProviderBase([NotNull] UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll)
                : base(data, sendAll, repository) { }

            /// <summary>
            /// True while no server id is stored on the record.
            /// </summary>
            public override bool DemandsNewServerId => !Data.ServerUserDefaultCalendarLabelDefinitionPreferenceId.HasValue;

            /// <summary>
            /// Stores the given id over any earlier one and never returns false.
            /// </summary>
            public override bool AssignServerId(long id)
            {
                Data.ServerUserDefaultCalendarLabelDefinitionPreferenceId = id;
                return true;
            }

            /// <summary>
            /// Fields are written only under SendAll or when the change set marks them, and with
            /// SendAll true the change set is not read. Unlike the other fields, the label
            /// definition reference can make this return false, which leaves the request partly
            /// filled.
            /// </summary>
            protected override bool SetRequestProperties(UserDefaultCalendarLabelDefinitionPreferenceRequest request, IDataChangeSet<UserDefaultCalendarLabelDefinitionPreferenceData> changeSet)
            {
                // Reading Value throws InvalidOperationException without a server id, so the id
                // must already be assigned before this runs.
                request.UserDefaultCalendarLabelDefinitionPreferenceId = new UserDefaultCalendarLabelDefinitionPreferenceId(Data.ServerUserDefaultCalendarLabelDefinitionPreferenceId.Value);
                if (SendAll || changeSet.HasChanged("DefaultCalendarLabelTarget"))
                {
                    // The stored number is cast to DefaultCalendarLabelTarget as is; a C# enum
                    // cast accepts any number.
                    request.DefaultCalendarLabelTarget = new RequestProperty<DefaultCalendarLabelTarget>((DefaultCalendarLabelTarget)Data.DefaultCalendarLabelTarget);
                }
                // Resolution happens only when this field is sent, so an unchanged reference is
                // never looked up when SendAll is false.
                if (SendAll || changeSet.HasChanged("CalendarLabelDefinitionId"))
                {
                    // The record keeps the label definition by client id; the repository maps it
                    // to the server-side id, or yields no value when there is no mapping.
                    var calendarLabelDefinitionId = Repository.ResolveClientCalendarLabelDefinitionIdOrNull(new ClientCalendarLabelDefinitionId(Data.CalendarLabelDefinitionId));
                    if (!calendarLabelDefinitionId.HasValue)
                    {
                        // Reports the reason and stops; DefaultCalendarLabelTarget, if it was set
                        // above, stays on the request object even though false is returned.
                        OnFailedToCreateRequest("ID resolving failed: ClientCalendarLabelDefinitionId");
                        return false;
                    }
                    request.CalendarLabelDefinitionId = new RequestProperty<CalendarLabelDefinitionId>(calendarLabelDefinitionId.Value);
                }
                if (SendAll || changeSet.HasChanged("IsActive"))
                {
                    // IsActive is copied unchanged as a plain bool.
                    request.IsActive = new RequestProperty<bool>(Data.IsActive);
                }

                if (SendAll || changeSet.HasChanged("ClientCreatedAt"))
                {
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientCreatedAt));
                }
                if (SendAll || changeSet.HasChanged("ClientDeletedAt"))
                {
                    // A cleared deletion time is sent as a property holding null, not skipped, so
                    // the server can tell it from an unchanged field.
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(Data.ClientDeletedAt.HasValue
                        ? RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientDeletedAt.Value) : (JstClientDateTime?)null);
                }

                // Sent every time as a bare value, independent of SendAll and the change set.
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientUpdatedAt);
                return true;
            }

            /// <summary>
            /// Passes the local id and the ClientUpdatedAt value as they are now; being a value
            /// type, the time is not affected by later edits to the record.
            /// </summary>
            protected override IInboundSyncCompletionHandler CreateCompletionHandler() =>
                new UserDefaultCalendarLabelDefinitionPreferenceRequestCompletionHandler(Data.UserDefaultCalendarLabelDefinitionPreferenceId, Data.ClientUpdatedAt);

            /// <summary>
            /// <see cref="UserDefaultCalendarLabelDefinitionPreferenceData"/> データへのリクエストの完了後に、
            /// サーバーから応答を受け取った際に行う処理を定めたハンドラクラスです。
            /// </summary>
            protected class UserDefaultCalendarLabelDefinitionPreferenceRequestCompletionHandler
                : SyncRequestCompletionHandlerBase<UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1, UserDefaultCalendarLabelDefinitionPreferenceId>
            {
                /// <summary>
                /// このオブジェクトを初期化します。
                /// </summary>
                public UserDefaultCalendarLabelDefinitionPreferenceRequestCompletionHandler(long clientId, DateTimeOffset originalUpdatedAt)
                    : base(clientId, originalUpdatedAt) { }

                /// <summary>
                /// Chooses this type's ids from the server's rejected set, giving null when that
                /// set is null.
                /// </summary>
                protected override HashSet<UserDefaultCalendarLabelDefinitionPreferenceId> SelectRejectedIds(UserDataObjectIdSet rejectedIds) => rejectedIds?.UserDefaultCalendarLabelDefinitionPreference;

                /// <summary>
                /// Null when the record has no server id; otherwise a stored 15 becomes
                /// UserDefaultCalendarLabelDefinitionPreferenceId(15).
                /// </summary>
                protected override UserDefaultCalendarLabelDefinitionPreferenceId? SelectServerId(UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1 data) =>
                    data.ServerUserDefaultCalendarLabelDefinitionPreferenceId.HasValue
                        ? new UserDefaultCalendarLabelDefinitionPreferenceId(data.ServerUserDefaultCalendarLabelDefinitionPreferenceId.Value) : (UserDefaultCalendarLabelDefinitionPreferenceId?)null;
            }
        }
    }
}
