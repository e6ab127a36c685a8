/*
 * Builds synchronization requests for the schedule stamp records kept in the local store. The
 * collector reads all stamps or only the unsynchronized ones from the inbound sync repository, and
 * the nested provider fills a ScheduleStampRequest from one record. Unlike the other record kinds,
 * a stamp never asks for a server id of its own, and AssignServerId throws NotSupportedException.
 * The request is instead addressed through the resolved server ScheduleId, and the completion
 * handler is keyed by the record's ScheduleId. Fields are copied when SendAll is set or when the
 * change set names them. The schedule and calendar ids must resolve to server ids, or the request
 * stops.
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
    /// スケジュールスタンプのリクエストコレクター。
    /// </summary>
    public abstract class ScheduleStampRequestCollectorBase
        : SyncRequestCollectorBase<ScheduleStampRequest, ScheduleStampRealmObjectV1>
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="repository">リポジトリ。</param>
        protected ScheduleStampRequestCollectorBase([NotNull] IInboundSyncRepository repository)
            : base(repository)
        {
        }

        /// <inheritdoc/>
        protected override IReadOnlyCollection<ScheduleStampRealmObjectV1> GetAll()
        {
            return this.Repository.GetAllScheduleStampRealmObjects();
        }

        /// <inheritdoc/>
        protected override IReadOnlyCollection<ScheduleStampRealmObjectV1> GetNotSynchronized()
        {
            // Limited to stamp records the repository reports as unsynchronized.
            return this.Repository.GetNotSynchronizedScheduleStampRealmObjects();
        }

        /// <summary>
        /// スケジュールスタンプのリクエスト提供者。
        /// </summary>
        protected abstract class ScheduleStampRequestProviderBase
            : SyncRequestProvider<ScheduleStampRequest, ScheduleStampRealmObjectV1, ScheduleStampData>
        {
            /// <summary>
            /// コンストラクタ。
            /// </summary>
            /// <param name="data">データ。</param>
            /// <param name="repository">リポジトリ。</param>
            /// <param name="sendAll">全部送信するかどうか。</param>
            protected ScheduleStampRequestProviderBase([NotNull]ScheduleStampRealmObjectV1 data, [NotNull]IInboundSyncRepository repository, bool sendAll)
                : base(data, sendAll, repository)
            {
            }

            /// <inheritdoc/>
            public override bool DemandsNewServerId => false;

            /// <inheritdoc/>
            public override bool AssignServerId(long id) => throw new System.NotSupportedException();

            /// <inheritdoc/>
            protected override bool SetRequestProperties(ScheduleStampRequest request, IDataChangeSet<ScheduleStampData> changeSet)
            {
                // No server id of its own is written first here, because a stamp never holds one.
                // Only a changed or SendAll schedule id puts the schedule into the request.
                if (this.SendAll || changeSet.HasChanged(nameof(ScheduleStampData.ScheduleId))) 
                {
                    // Translates the stamp's client schedule id to the server's ScheduleId. Null
                    // means that schedule has no server id yet.
                    var result = this.Repository.ResolveClientScheduleIdOrNull(new ClientScheduleId(this.Data.ScheduleId));
                    if (!result.HasValue)
                    {
                        this.OnFailedToCreateRequest("ID resolving failed: ClientScheduleId");
                        return false;
                    }

                    // Assigned as a plain ScheduleId and not wrapped in a RequestProperty, unlike
                    // the other fields.
                    request.ScheduleId = result.Value;
                }

                if (this.SendAll || changeSet.HasChanged(nameof(ScheduleStampData.CalendarId))) 
                {
                    // The calendar id needs the same resolution. If it fails, the request is
                    // abandoned after the schedule id may already have been set on it.
                    var result = this.Repository.ResolveClientCalendarIdOrNull(new ClientCalendarId(this.Data.CalendarId));
                    if (!result.HasValue)
                    {
                        this.OnFailedToCreateRequest("ID resolving failed: ClientCalendarId");
                        return false;
                    }

                    request.CalendarId = new RequestProperty<CalendarId>(result.Value);
                }

                if (this.SendAll || changeSet.HasChanged(nameof(ScheduleStampData.StampId))) 
                {
                    // The stamp id is wrapped directly, with no repository lookup.
                    request.StampId = new RequestProperty<StampId>(new StampId(this.Data.StampId));
                }

                if (this.SendAll || changeSet.HasChanged(nameof(ScheduleStampData.PositionX))) 
                {
                    // The X and Y positions are sent as float values, each one only when its own
                    // property changed or SendAll is set.
                    request.PositionX = new RequestProperty<float>(this.Data.PositionX);
                }

                if (this.SendAll || changeSet.HasChanged(nameof(ScheduleStampData.PositionY))) 
                {
                    request.PositionY = new RequestProperty<float>(this.Data.PositionY);
                }

                if (this.SendAll || changeSet.HasChanged(nameof(ScheduleStampData.PlacedAt))) 
                {
                    // The placement time is converted to JST client time in the same way as the
                    // creation time.
                    request.PlacedAt = new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.PlacedAt));
                }

                if (this.SendAll || changeSet.HasChanged(nameof(ScheduleStampData.ClientCreatedAt))) 
                {
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientCreatedAt));
                }
 
                if (this.SendAll || changeSet.HasChanged(nameof(ScheduleStampData.ClientDeletedAt))) 
                {
                    // A null deletion time is sent as an explicit null; a set time is converted.
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(this.Data.ClientDeletedAt.HasValue ? RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientDeletedAt.Value) : (JstClientDateTime?)null);
                }

                // Always written, whatever the change set says, as a plain value rather than a
                // RequestProperty.
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientUpdatedAt);
                return true;
            }

            /// <inheritdoc/>
            protected override IInboundSyncCompletionHandler CreateCompletionHandler()
            {
                // Passes the record's client ScheduleId value as the handler's id, together with
                // the update time at request time.
                return new ScheduleStampRequestCompletionHandler(this.Data.ScheduleId, this.Data.ClientUpdatedAt);
            }

            /// <summary>
            /// スケジュールスタンプのリクエスト完了ハンドラ。
            /// </summary>
            protected class ScheduleStampRequestCompletionHandler
                : SyncRequestCompletionHandlerBase<ScheduleStampRealmObjectV1, ScheduleId>
            {
                /// <summary>
                /// コンストラクタ。
                /// </summary>
                /// <param name="clientId">データのID。</param>
                /// <param name="originalUpdatedAt">リクエスト時点でのレコードの更新日時。</param>
                public ScheduleStampRequestCompletionHandler(long clientId, System.DateTimeOffset originalUpdatedAt)
                    : base(clientId, originalUpdatedAt)
                {
                }

                /// <inheritdoc/>
                protected override HashSet<ScheduleId> SelectRejectedIds(UserDataObjectIdSet rejectedIds)
                {
                    // Reads the stamp entry of the rejected ids, which holds ScheduleId values. It
                    // gives null when the set is null.
                    return rejectedIds?.ScheduleStamp;
                }

                /// <inheritdoc/>
                protected override ScheduleId? SelectServerId(ScheduleStampRealmObjectV1 data)
                {
                    // Maps the record's server schedule id to a ScheduleId, or gives null when the
                    // record has none.
                    return data.ServerScheduleId.HasValue ? new ScheduleId(data.ServerScheduleId.Value) : (ScheduleId?)null;
                }
            }
        }
    }
}
