/*
 * Builds synchronization requests for the schedule family label records kept in the local store.
 * The collector reads records from the inbound sync repository, either every record or only those
 * not yet synchronized. The nested provider turns one record into a ScheduleFamilyLabelRequest:
 * with SendAll set it copies every field, and otherwise only the fields the change set reports.
 * The server id and ClientUpdatedAt are written in both cases. Client ids that point at other
 * records are translated to server ids through the repository, and a failed translation stops the
 * request. The completion handler takes the local id and update time forward for the step after
 * the server answers.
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
    /// スケジュールファミリーラベルのリクエストコレクター。
    /// </summary>
    public abstract class ScheduleFamilyLabelRequestCollectorBase
        : SyncRequestCollectorBase<ScheduleFamilyLabelRequest, ScheduleFamilyLabelRealmObjectV1>
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="repository">リポジトリ。</param>
        protected ScheduleFamilyLabelRequestCollectorBase([NotNull] IInboundSyncRepository repository)
            : base(repository)
        {
        }

        /// <inheritdoc/>
        protected override IReadOnlyCollection<ScheduleFamilyLabelRealmObjectV1> GetAll()
        {
            return this.Repository.GetAllScheduleFamilyLabelRealmObjects();
        }

        /// <inheritdoc/>
        protected override IReadOnlyCollection<ScheduleFamilyLabelRealmObjectV1> GetNotSynchronized()
        {
            // Queries the same repository as GetAll, but only for records the repository reports
            // as not yet synchronized.
            return this.Repository.GetNotSynchronizedScheduleFamilyLabelRealmObjects();
        }

        /// <summary>
        /// スケジュールファミリーラベルのリクエスト提供者。
        /// </summary>
        protected abstract class ScheduleFamilyLabelRequestProviderBase
            : SyncRequestProvider<ScheduleFamilyLabelRequest, ScheduleFamilyLabelRealmObjectV1, ScheduleFamilyLabelData>
        {
            /// <summary>
            /// コンストラクタ。
            /// </summary>
            /// <param name="data">データ。</param>
            /// <param name="repository">リポジトリ。</param>
            /// <param name="sendAll">全部送信するかどうか。</param>
            protected ScheduleFamilyLabelRequestProviderBase([NotNull]ScheduleFamilyLabelRealmObjectV1 data, [NotNull]IInboundSyncRepository repository, bool sendAll)
                : base(data, sendAll, repository)
            {
            }

            /// <inheritdoc/>
            public override bool DemandsNewServerId => !this.Data.ServerScheduleFamilyLabelId.HasValue;

            /// <inheritdoc/>
            public override bool AssignServerId(long id)
            {
                // Stores the server-issued id on the record itself. Once it is set,
                // DemandsNewServerId turns false, so an id is asked for only while the record has
                // none.
                this.Data.ServerScheduleFamilyLabelId = id;
                return true;
            }

            /// <inheritdoc/>
            protected override bool SetRequestProperties(ScheduleFamilyLabelRequest request, IDataChangeSet<ScheduleFamilyLabelData> changeSet)
            {
                // Needs a server id on the record already, because Nullable.Value throws
                // InvalidOperationException when ServerScheduleFamilyLabelId is empty. The id is
                // set whatever the change set says, because it names the target record rather than
                // describing a change.
                request.ScheduleFamilyLabelId = new ScheduleFamilyLabelId(this.Data.ServerScheduleFamilyLabelId.Value);
                // Every field block follows one pattern. When SendAll is true the field is always
                // included; otherwise it is included only when the change set lists its property
                // name. A field that is left out is not assigned here.
                if (this.SendAll || changeSet.HasChanged(nameof(ScheduleFamilyLabelData.ScheduleFamilyType))) 
                {
                    // The stored value is cast to the enum without a range check, so a number
                    // outside the defined values is sent as it is.
                    request.ScheduleFamilyType = new RequestProperty<ScheduleFamilyType>((ScheduleFamilyType)this.Data.ScheduleFamilyType);
                }

                if (this.SendAll || changeSet.HasChanged(nameof(ScheduleFamilyLabelData.ScheduleFamilyId))) 
                {
                    // Wraps the raw family id as a client id that may be a schedule, a routine or
                    // an anomaly routine, and passes the stored family type with it. The
                    // repository returns the matching server id, or null.
                    var result = this.Repository.ResolveClientAnyOfObjectIdOrNull(new AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>(this.Data.ScheduleFamilyId), (ScheduleFamilyType)this.Data.ScheduleFamilyType);
                    if (!result.HasValue)
                    {
                        // Fields filled by earlier blocks stay on the request object. Returning
                        // false is what marks the request as not built.
                        this.OnFailedToCreateRequest("ID resolving failed: AnyOfObjectId<ClientScheduleId, ClientRoutineId, ClientAnomalyRoutineId>");
                        return false;
                    }

                    request.ScheduleFamilyId = new RequestProperty<AnyOfObjectId<ScheduleId, RoutineId, AnomalyRoutineId>>(result.Value);
                }

                if (this.SendAll || changeSet.HasChanged(nameof(ScheduleFamilyLabelData.CalendarLabelDefinitionId))) 
                {
                    // Follows the same lookup-or-stop step for the label definition. If the
                    // definition has no known server id, this label is not sent.
                    var result = this.Repository.ResolveClientCalendarLabelDefinitionIdOrNull(new ClientCalendarLabelDefinitionId(this.Data.CalendarLabelDefinitionId));
                    if (!result.HasValue)
                    {
                        this.OnFailedToCreateRequest("ID resolving failed: ClientCalendarLabelDefinitionId");
                        return false;
                    }

                    request.CalendarLabelDefinitionId = new RequestProperty<CalendarLabelDefinitionId>(result.Value);
                }

                if (this.SendAll || changeSet.HasChanged(nameof(ScheduleFamilyLabelData.IsActive))) 
                {
                    request.IsActive = new RequestProperty<bool>(this.Data.IsActive);
                }

                if (this.SendAll || changeSet.HasChanged(nameof(ScheduleFamilyLabelData.ClientCreatedAt))) 
                {
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientCreatedAt));
                }
 
                if (this.SendAll || changeSet.HasChanged(nameof(ScheduleFamilyLabelData.ClientDeletedAt))) 
                {
                    // A null ClientDeletedAt becomes a null JstClientDateTime, so a cleared
                    // deletion is sent as an explicit null and the field is not skipped. A value
                    // that is set is converted the same way as ClientCreatedAt.
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(this.Data.ClientDeletedAt.HasValue ? RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientDeletedAt.Value) : (JstClientDateTime?)null);
                }

                // Written on every request, outside the change checks, and as a plain value rather
                // than a RequestProperty.
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientUpdatedAt);
                return true;
            }

            /// <inheritdoc/>
            protected override IInboundSyncCompletionHandler CreateCompletionHandler()
            {
                // Passes the local record id and the update time at the moment the request is
                // built.
                return new ScheduleFamilyLabelRequestCompletionHandler(this.Data.ScheduleFamilyLabelId, this.Data.ClientUpdatedAt);
            }

            /// <summary>
            /// スケジュールファミリーラベルのリクエスト完了ハンドラ。
            /// </summary>
            protected class ScheduleFamilyLabelRequestCompletionHandler
                : SyncRequestCompletionHandlerBase<ScheduleFamilyLabelRealmObjectV1, ScheduleFamilyLabelId>
            {
                /// <summary>
                /// コンストラクタ。
                /// </summary>
                /// <param name="clientId">データのID。</param>
                /// <param name="originalUpdatedAt">リクエスト時点でのレコードの更新日時。</param>
                public ScheduleFamilyLabelRequestCompletionHandler(long clientId, System.DateTimeOffset originalUpdatedAt)
                    : base(clientId, originalUpdatedAt)
                {
                }

                /// <inheritdoc/>
                protected override HashSet<ScheduleFamilyLabelId> SelectRejectedIds(UserDataObjectIdSet rejectedIds)
                {
                    // Picks the label entry from the rejected-id set. The null-conditional gives
                    // null when no set is passed in.
                    return rejectedIds?.ScheduleFamilyLabel;
                }

                /// <inheritdoc/>
                protected override ScheduleFamilyLabelId? SelectServerId(ScheduleFamilyLabelRealmObjectV1 data)
                {
                    // Gives null while the record has no server id, where reading Value directly
                    // would throw.
                    return data.ServerScheduleFamilyLabelId.HasValue ? new ScheduleFamilyLabelId(data.ServerScheduleFamilyLabelId.Value) : (ScheduleFamilyLabelId?)null;
                }
            }
        }
    }
}
