/*
 * Builds synchronization requests for the schedule reminder records kept in the local store. The
 * collector reads all records or only the unsynchronized ones from the inbound sync repository,
 * and the nested provider maps one record to a ScheduleReminderRequest. With SendAll set every
 * field is copied; otherwise only the fields named in the change set are. The reminder's server id
 * and ClientUpdatedAt are always written. The parent schedule's client id must resolve to a server
 * id, or the request is abandoned. The completion handler records the local id and update time for
 * the step after the response.
 */
namespace Garvivik.Client.Logics.Procedures.Sync
{
    using System.Collections.Generic;
    using JetBrains.Annotations;
    using Garvivik.Client.Repositories;
    using Garvivik.Client.Repositories.Defaults;
    using Garvivik.Shared;
    using Garvivik.Shared.Collections.Generic;
    using Garvivik.Shared.Requests.Synchronization;

    /// <summary>
    /// スケジュールリマインダーのリクエストコレクター。
    /// </summary>
    public abstract class ScheduleReminderRequestCollectorBase
        : SyncRequestCollectorBase<ScheduleReminderRequest, ScheduleReminderRealmObjectV1>
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="repository">リポジトリ。</param>
        protected ScheduleReminderRequestCollectorBase([NotNull] IInboundSyncRepository repository)
            : base(repository)
        {
        }

        /// <inheritdoc/>
        protected override IReadOnlyCollection<ScheduleReminderRealmObjectV1> GetAll()
        {
            return this.Repository.GetAllScheduleReminderRealmObjects();
        }

        /// <inheritdoc/>
        protected override IReadOnlyCollection<ScheduleReminderRealmObjectV1> GetNotSynchronized()
        {
            // Asks the repository for only the reminder records it reports as unsynchronized.
            return this.Repository.GetNotSynchronizedScheduleReminderRealmObjects();
        }

        /// <summary>
        /// スケジュールリマインダーのリクエスト提供者。
        /// </summary>
        protected abstract class ScheduleReminderRequestProviderBase
            : SyncRequestProvider<ScheduleReminderRequest, ScheduleReminderRealmObjectV1, ScheduleReminderData>
        {
            /// <summary>
            /// コンストラクタ。
            /// </summary>
            /// <param name="data">データ。</param>
            /// <param name="repository">リポジトリ。</param>
            /// <param name="sendAll">全部送信するかどうか。</param>
            protected ScheduleReminderRequestProviderBase([NotNull]ScheduleReminderRealmObjectV1 data, [NotNull]IInboundSyncRepository repository, bool sendAll)
                : base(data, sendAll, repository)
            {
            }

            /// <inheritdoc/>
            public override bool DemandsNewServerId => !this.Data.ServerScheduleReminderId.HasValue;

            /// <inheritdoc/>
            public override bool AssignServerId(long id)
            {
                // Stores the server-issued id on the record. After this, DemandsNewServerId
                // reports false for that record.
                this.Data.ServerScheduleReminderId = id;
                return true;
            }

            /// <inheritdoc/>
            protected override bool SetRequestProperties(ScheduleReminderRequest request, IDataChangeSet<ScheduleReminderData> changeSet)
            {
                // Reading Value requires a server id to be present; an empty
                // ServerScheduleReminderId throws InvalidOperationException here.
                request.ScheduleReminderId = new ScheduleReminderId(this.Data.ServerScheduleReminderId.Value);
                // Either SendAll or a change to the named property puts the field into the
                // request. Otherwise the field is not assigned.
                if (this.SendAll || changeSet.HasChanged(nameof(ScheduleReminderData.ScheduleId))) 
                {
                    // Translates the client schedule id to the server's ScheduleId. Null means the
                    // repository has no server id for that schedule.
                    var result = this.Repository.ResolveClientScheduleIdOrNull(new ClientScheduleId(this.Data.ScheduleId));
                    if (!result.HasValue)
                    {
                        // Reports the failed lookup and returns false. The reminder is not sent,
                        // and fields already set stay on the request object.
                        this.OnFailedToCreateRequest("ID resolving failed: ClientScheduleId");
                        return false;
                    }

                    request.ScheduleId = new RequestProperty<ScheduleId>(result.Value);
                }

                if (this.SendAll || changeSet.HasChanged(nameof(ScheduleReminderData.MarginMinutes))) 
                {
                    // Converts the stored integer through RealmConvert into the MarginMinutes type
                    // the request expects.
                    request.MarginMinutes = new RequestProperty<MarginMinutes>(RealmConvert.IntToMarginMinutes(this.Data.MarginMinutes));
                }

                if (this.SendAll || changeSet.HasChanged(nameof(ScheduleReminderData.ClientCreatedAt))) 
                {
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientCreatedAt));
                }
 
                if (this.SendAll || changeSet.HasChanged(nameof(ScheduleReminderData.ClientDeletedAt))) 
                {
                    // A null deletion time is sent as an explicit null; a value that is set is
                    // converted to JST client time.
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(this.Data.ClientDeletedAt.HasValue ? RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientDeletedAt.Value) : (JstClientDateTime?)null);
                }

                // Set on every request regardless of SendAll or the change set, and not wrapped in
                // a RequestProperty.
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientUpdatedAt);
                return true;
            }

            /// <inheritdoc/>
            protected override IInboundSyncCompletionHandler CreateCompletionHandler()
            {
                // The handler receives the local reminder id and the update time as it stood when
                // the request was built.
                return new ScheduleReminderRequestCompletionHandler(this.Data.ScheduleReminderId, this.Data.ClientUpdatedAt);
            }

            /// <summary>
            /// スケジュールリマインダーのリクエスト完了ハンドラ。
            /// </summary>
            protected class ScheduleReminderRequestCompletionHandler
                : SyncRequestCompletionHandlerBase<ScheduleReminderRealmObjectV1, ScheduleReminderId>
            {
                /// <summary>
                /// コンストラクタ。
                /// </summary>
                /// <param name="clientId">データのID。</param>
                /// <param name="originalUpdatedAt">リクエスト時点でのレコードの更新日時。</param>
                public ScheduleReminderRequestCompletionHandler(long clientId, System.DateTimeOffset originalUpdatedAt)
                    : base(clientId, originalUpdatedAt)
                {
                }

                /// <inheritdoc/>
                protected override HashSet<ScheduleReminderId> SelectRejectedIds(UserDataObjectIdSet rejectedIds)
                {
                    // Gives the reminder entry of the rejected ids, or null when the set itself is
                    // null.
                    return rejectedIds?.ScheduleReminder;
                }

                /// <inheritdoc/>
                protected override ScheduleReminderId? SelectServerId(ScheduleReminderRealmObjectV1 data)
                {
                    // Gives null when the record has no server id yet, where reading Value
                    // directly would throw.
                    return data.ServerScheduleReminderId.HasValue ? new ScheduleReminderId(data.ServerScheduleReminderId.Value) : (ScheduleReminderId?)null;
                }
            }
        }
    }
}
