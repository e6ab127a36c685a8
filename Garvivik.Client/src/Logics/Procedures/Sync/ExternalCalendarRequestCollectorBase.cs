/*
 * Supplies the external-calendar-specific parts of a sync request collector, reading external
 * calendar Realm objects from an IInboundSyncRepository, either all or only those not yet
 * synchronized. A nested provider reports whether an object still needs a server id, records one
 * via AssignServerId, and then copies CalendarType, Token and the client timestamps into an
 * ExternalCalendarRequest. No client-to-server id resolution is involved, so filling the request
 * always succeeds. The nested completion handler captures the client id and ClientUpdatedAt at
 * creation and maps rejected ids and server ids to ExternalCalendarId.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Requests.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync {
    /// <summary>
    /// 外部カレンダーの SyncRequest を、DB から収集します。
    /// </summary>
    public abstract class ExternalCalendarRequestCollectorBase :
        SyncRequestCollectorBase<ExternalCalendarRequest, ExternalCalendarRealmObjectV1> {
        protected ExternalCalendarRequestCollectorBase(
            [NotNull] IInboundSyncRepository repository
        ) : base(repository) {
        }

        /// <summary>
        /// The repository decides which objects count as not synchronized; both methods return its
        /// collection directly.
        /// </summary>
        protected override IReadOnlyCollection<ExternalCalendarRealmObjectV1> GetAll() {
            return Repository.GetAllExternalCalendarRealmObjects();
        }

        protected override IReadOnlyCollection<ExternalCalendarRealmObjectV1> GetNotSynchronized() {
            return Repository.GetNotSynchronizedExternalCalendarRealmObjects();
        }

        /// <summary>
        /// <see cref="ExternalCalendarRequest">SyncRequest (ExternalCalendarRequest)</see> を作成するプロバイダの基底クラス。
        /// </summary>
        protected abstract class ExternalCalendarRequestProviderBase :
            SyncRequestProvider<ExternalCalendarRequest, ExternalCalendarRealmObjectV1, ExternalCalendarData> {
            protected ExternalCalendarRequestProviderBase(
                [NotNull] ExternalCalendarRealmObjectV1 data,
                [NotNull] IInboundSyncRepository repository,
                bool sendAll
            ) : base(data, sendAll, repository) {
            }

            /// <summary>
            /// Becomes false once AssignServerId has stored an id, since it only checks
            /// ServerExternalCalendarId for null.
            /// </summary>
            public override bool DemandsNewServerId => Data.ServerExternalCalendarId == null;

            /// <summary>
            /// Overwrites any existing ServerExternalCalendarId and always returns true.
            /// </summary>
            public override bool AssignServerId(long id) {
                Data.ServerExternalCalendarId = id;
                return true;
            }

            /// <summary>
            /// With SendAll false, only fields the change set reports as changed are written, but
            /// ClientUpdatedAt is always written. Example: only Token changed gives
            /// ExternalCalendarId, Token and ClientUpdatedAt. No branch returns false.
            /// </summary>
            protected override bool SetRequestProperties(
                ExternalCalendarRequest request, IDataChangeSet<ExternalCalendarData> changeSet
            ) {
                // Needs ServerExternalCalendarId to be set; Nullable .Value throws
                // InvalidOperationException otherwise.
                request.ExternalCalendarId = new ExternalCalendarId(Data.ServerExternalCalendarId.Value);

                // CalendarType
                if (SendAll || changeSet.HasChanged(nameof(Data.CalendarType))) {
                    // The enum cast performs no range check, so any stored number reaches the
                    // request as is.
                    request.CalendarType = new RequestProperty<ExternalCalendarType>(
                        (ExternalCalendarType) Data.CalendarType
                    );
                }

                // Token
                if (SendAll || changeSet.HasChanged(nameof(Data.Token))) {
                    // Copied without conversion; a null Token is wrapped as a null value.
                    request.Token = new RequestProperty<string>(Data.Token);
                }

                // SynchronizationRequestBase
                // ClientCreatedAt
                if (SendAll || changeSet.HasChanged(nameof(Data.ClientCreatedAt))) {
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(
                        RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientCreatedAt)
                    );
                }

                // ClientDeletedAt
                if (SendAll || changeSet.HasChanged(nameof(Data.ClientDeletedAt))) {
                    // A null deletion time is sent as an explicit null value; otherwise it is
                    // converted like ClientCreatedAt.
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(
                        Data.ClientDeletedAt != null
                            ? RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientDeletedAt.Value)
                            : (JstClientDateTime?) null
                    );
                }

                // ClientUpdatedAt
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(
                    Data.ClientUpdatedAt
                );

                return true;
            }

            /// <inheritdoc/>
            protected override IInboundSyncCompletionHandler CreateCompletionHandler() {
                // Passing value-type copies fixes the client id and update time as they are now,
                // independent of later edits to Data.
                return new ExternalCalendarRequestCompletionHandler(
                    Data.ExternalCalendarId, Data.ClientUpdatedAt
                );
            }

            /// <summary>
            /// SyncResult を処理するインナークラス。
            /// </summary>
            protected class ExternalCalendarRequestCompletionHandler :
                SyncRequestCompletionHandlerBase<ExternalCalendarRealmObjectV1, ExternalCalendarId> {
                public ExternalCalendarRequestCompletionHandler(
                    long clientId, DateTimeOffset originalUpdatedAt
                ) : base(
                    clientId, originalUpdatedAt
                ) {}

                protected override HashSet<ExternalCalendarId> SelectRejectedIds(
                    UserDataObjectIdSet rejectedIds
                ) {
                    // Returns null if the result has no rejected-id set, else its external
                    // calendar subset.
                    return rejectedIds?.ExternalCalendar;
                }

                protected override ExternalCalendarId? SelectServerId(ExternalCalendarRealmObjectV1 data) {
                    // Converts the nullable long into a nullable ExternalCalendarId without
                    // touching .Value when it is null.
                    return data.ServerExternalCalendarId != null
                        ? new ExternalCalendarId(data.ServerExternalCalendarId.Value)
                        : (ExternalCalendarId?) null;
                }
            }
        }
    }
}
