/*
 * Builds synchronization requests for the schedule records kept in the local store. The collector
 * reads every schedule or only the unsynchronized ones from the inbound sync repository. The
 * nested provider copies one record into a ScheduleRequest, either all fields when SendAll is set
 * or only those the change set names. The schedule's server id and ClientUpdatedAt are always set.
 * The calendar and attachment file set ids are client ids and must be resolved to server ids
 * through the repository. If either lookup fails, the provider stops and returns false. Times are
 * converted with RealmConvert, and the completion handler is given the local id and update time
 * for the step after the response.
 */
namespace Garvivik.Client.Logics.Procedures.Sync
{
    using System.Collections.Generic;
    using JetBrains.Annotations;
    using Garvivik.Client.Repositories;
    using Garvivik.Client.Repositories.Defaults;
    using Garvivik.Shared;
    using Garvivik.Shared.Collections.Generic;
    using Garvivik.Shared.Media;
    using Garvivik.Shared.Requests.Synchronization;

    /// <summary>
    /// スケジュールのリクエストコレクター。
    /// </summary>
    public abstract class ScheduleRequestCollectorBase
        : SyncRequestCollectorBase<ScheduleRequest, ScheduleRealmObjectV1>
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="repository">リポジトリ。</param>
        protected ScheduleRequestCollectorBase([NotNull] IInboundSyncRepository repository)
            : base(repository)
        {
        }

        /// <inheritdoc/>
        protected override IReadOnlyCollection<ScheduleRealmObjectV1> GetAll()
        {
            return this.Repository.GetAllScheduleRealmObjects();
        }

        /// <inheritdoc/>
        protected override IReadOnlyCollection<ScheduleRealmObjectV1> GetNotSynchronized()
        {
            // Limited to schedule records the repository reports as not yet synchronized.
            return this.Repository.GetNotSynchronizedScheduleRealmObjects();
        }

        /// <summary>
        /// スケジュールのリクエスト提供者。
        /// </summary>
        protected abstract class ScheduleRequestProviderBase
            : SyncRequestProvider<ScheduleRequest, ScheduleRealmObjectV1, ScheduleData>
        {
            /// <summary>
            /// コンストラクタ。
            /// </summary>
            /// <param name="data">データ。</param>
            /// <param name="repository">リポジトリ。</param>
            /// <param name="sendAll">全部送信するかどうか。</param>
            protected ScheduleRequestProviderBase([NotNull]ScheduleRealmObjectV1 data, [NotNull]IInboundSyncRepository repository, bool sendAll)
                : base(data, sendAll, repository)
            {
            }

            /// <inheritdoc/>
            public override bool DemandsNewServerId => !this.Data.ServerScheduleId.HasValue;

            /// <inheritdoc/>
            public override bool AssignServerId(long id)
            {
                // Writes the server-issued id onto the record, which makes DemandsNewServerId
                // false from then on.
                this.Data.ServerScheduleId = id;
                return true;
            }

            /// <inheritdoc/>
            protected override bool SetRequestProperties(ScheduleRequest request, IDataChangeSet<ScheduleData> changeSet)
            {
                // Precondition: the record must already have a server id, because Nullable.Value
                // throws InvalidOperationException when ServerScheduleId is empty.
                request.ScheduleId = new ScheduleId(this.Data.ServerScheduleId.Value);
                // Each block below adds its field when SendAll is true or when the change set
                // names that property. Fields not selected are not assigned.
                if (this.SendAll || changeSet.HasChanged(nameof(ScheduleData.CalendarId))) 
                {
                    // The calendar's client id must have a server counterpart; null from the
                    // repository means it has none yet.
                    var result = this.Repository.ResolveClientCalendarIdOrNull(new ClientCalendarId(this.Data.CalendarId));
                    if (!result.HasValue)
                    {
                        // Reports the failure and stops. Fields from the blocks before this point
                        // stay on the request, and the false result marks it as not built.
                        this.OnFailedToCreateRequest("ID resolving failed: ClientCalendarId");
                        return false;
                    }

                    request.CalendarId = new RequestProperty<CalendarId>(result.Value);
                }

                if (this.SendAll || changeSet.HasChanged(nameof(ScheduleData.CreatorUserId))) 
                {
                    // The creator id is wrapped directly as a UserId, with no lookup, unlike
                    // calendar ids.
                    request.CreatorUserId = new RequestProperty<UserId>(new UserId(this.Data.CreatorUserId));
                }

                if (this.SendAll || changeSet.HasChanged(nameof(ScheduleData.Title))) 
                {
                    request.Title = new RequestProperty<string>(this.Data.Title);
                }

                if (this.SendAll || changeSet.HasChanged(nameof(ScheduleData.StartsAt))) 
                {
                    // Start and end are converted with DateTimeOffsetToUserDateTime, whereas the
                    // client timestamps below use the JST client time conversion.
                    request.StartsAt = new RequestProperty<UserDateTime>(RealmConvert.DateTimeOffsetToUserDateTime(this.Data.StartsAt));
                }

                if (this.SendAll || changeSet.HasChanged(nameof(ScheduleData.EndsAt))) 
                {
                    request.EndsAt = new RequestProperty<UserDateTime>(RealmConvert.DateTimeOffsetToUserDateTime(this.Data.EndsAt));
                }

                if (this.SendAll || changeSet.HasChanged(nameof(ScheduleData.IsAllDay))) 
                {
                    request.IsAllDay = new RequestProperty<bool>(this.Data.IsAllDay);
                }

                if (this.SendAll || changeSet.HasChanged(nameof(ScheduleData.TimeZone))) 
                {
                    // The nullable time zone number is passed through unchanged, so null is sent
                    // as null.
                    request.TimeZone = new RequestProperty<int?>(this.Data.TimeZone);
                }

                if (this.SendAll || changeSet.HasChanged(nameof(ScheduleData.Color))) 
                {
                    // A stored color is converted from its integer form; a null color is sent as
                    // an explicit null value.
                    request.Color = new RequestProperty<Color?>(this.Data.Color.HasValue ? RealmConvert.IntToColor(this.Data.Color.Value) : (Color?)null);
                }

                if (this.SendAll || changeSet.HasChanged(nameof(ScheduleData.Comment))) 
                {
                    request.Comment = new RequestProperty<string>(this.Data.Comment);
                }

                if (this.SendAll || changeSet.HasChanged(nameof(ScheduleData.Location))) 
                {
                    request.Location = new RequestProperty<string>(this.Data.Location);
                }

                if (this.SendAll || changeSet.HasChanged(nameof(ScheduleData.Attributes))) 
                {
                    // The stored integer is cast straight to the ScheduleAttributes type, with no
                    // range check on the number.
                    request.Attributes = new RequestProperty<ScheduleAttributes>((ScheduleAttributes)this.Data.Attributes);
                }

                if (this.SendAll || changeSet.HasChanged(nameof(ScheduleData.AttachmentFileSetId))) 
                {
                    // The attachment is optional: only a present id is looked up, while a missing
                    // one is sent as null without touching the repository.
                    if (this.Data.AttachmentFileSetId.HasValue)
                    {
                        // A present attachment id with no known server id fails the whole request,
                        // just as a missing calendar does.
                        var result = this.Repository.ResolveClientAttachmentFileSetIdOrNull(new ClientAttachmentFileSetId(this.Data.AttachmentFileSetId.Value));
                        if (!result.HasValue)
                        {
                            this.OnFailedToCreateRequest("ID resolving failed: ClientAttachmentFileSetId");
                            return false;
                        }

                        request.AttachmentFileSetId = new RequestProperty<AttachmentFileSetId?>(result.Value);
                    }
                    else
                    {
                        // Sends an explicit null value, so a removed attachment is carried over as
                        // a change and not simply omitted.
                        request.AttachmentFileSetId = new RequestProperty<AttachmentFileSetId?>(null);
                    }
                }

                if (this.SendAll || changeSet.HasChanged(nameof(ScheduleData.StampVisibility))) 
                {
                    request.StampVisibility = new RequestProperty<bool>(this.Data.StampVisibility);
                }

                if (this.SendAll || changeSet.HasChanged(nameof(ScheduleData.ClientCreatedAt))) 
                {
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientCreatedAt));
                }
 
                if (this.SendAll || changeSet.HasChanged(nameof(ScheduleData.ClientDeletedAt))) 
                {
                    // A null deletion time stays null; a set time is converted to JST client time.
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(this.Data.ClientDeletedAt.HasValue ? RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientDeletedAt.Value) : (JstClientDateTime?)null);
                }

                // Always written, outside the change checks, and as a plain value rather than a
                // RequestProperty.
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(this.Data.ClientUpdatedAt);
                return true;
            }

            /// <inheritdoc/>
            protected override IInboundSyncCompletionHandler CreateCompletionHandler()
            {
                // The handler is built from the local schedule id and the record's update time at
                // request time.
                return new ScheduleRequestCompletionHandler(this.Data.ScheduleId, this.Data.ClientUpdatedAt);
            }

            /// <summary>
            /// スケジュールのリクエスト完了ハンドラ。
            /// </summary>
            protected class ScheduleRequestCompletionHandler
                : SyncRequestCompletionHandlerBase<ScheduleRealmObjectV1, ScheduleId>
            {
                /// <summary>
                /// コンストラクタ。
                /// </summary>
                /// <param name="clientId">データのID。</param>
                /// <param name="originalUpdatedAt">リクエスト時点でのレコードの更新日時。</param>
                public ScheduleRequestCompletionHandler(long clientId, System.DateTimeOffset originalUpdatedAt)
                    : base(clientId, originalUpdatedAt)
                {
                }

                /// <inheritdoc/>
                protected override HashSet<ScheduleId> SelectRejectedIds(UserDataObjectIdSet rejectedIds)
                {
                    // Takes the schedule entry of the rejected ids. The null-conditional gives
                    // null when no set is passed in.
                    return rejectedIds?.Schedule;
                }

                /// <inheritdoc/>
                protected override ScheduleId? SelectServerId(ScheduleRealmObjectV1 data)
                {
                    // Gives null while the schedule has no server id instead of throwing.
                    return data.ServerScheduleId.HasValue ? new ScheduleId(data.ServerScheduleId.Value) : (ScheduleId?)null;
                }
            }
        }
    }
}
