/*
 * Supplies the diarybook-specific parts of a sync request collector, reading diarybook Realm
 * objects from an IInboundSyncRepository, either all of them or only those not yet synchronized. A
 * nested provider reports whether a diarybook still needs a server id and records one through
 * AssignServerId. It then copies Name, Attributes and the client timestamps into a
 * DiarybookRequest. Unlike the diary and note collectors, no id has to be resolved here, so
 * filling the request cannot fail. The nested completion handler captures the client id and
 * ClientUpdatedAt and maps results to DiarybookId.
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
    /// 日記帳の SyncRequest を、DB から収集します。
    /// </summary>
    public abstract class DiarybookRequestCollectorBase :
        SyncRequestCollectorBase<DiarybookRequest, DiarybookRealmObjectV1> {
        protected DiarybookRequestCollectorBase(
            [NotNull] IInboundSyncRepository repository
        ) : base(repository) {
        }

        /// <summary>
        /// Both fetch methods hand back the repository's collection unchanged.
        /// </summary>
        protected override IReadOnlyCollection<DiarybookRealmObjectV1> GetAll() {
            return Repository.GetAllDiarybookRealmObjects();
        }

        protected override IReadOnlyCollection<DiarybookRealmObjectV1> GetNotSynchronized() {
            return Repository.GetNotSynchronizedDiarybookRealmObjects();
        }

        /// <summary>
        /// <see cref="DiarybookRequest">SyncRequest (DiarybookRequest)</see> を作成するプロバイダの基底クラス。
        /// </summary>
        protected abstract class DiarybookRequestProviderBase :
            SyncRequestProvider<DiarybookRequest, DiarybookRealmObjectV1, DiarybookData> {
            protected DiarybookRequestProviderBase(
                [NotNull] DiarybookRealmObjectV1 data,
                [NotNull] IInboundSyncRepository repository,
                bool sendAll
            ) : base(data, sendAll, repository) {
            }

            /// <summary>
            /// True only while ServerDiarybookId is null; the request cannot be filled until that
            /// id is set.
            /// </summary>
            public override bool DemandsNewServerId => Data.ServerDiarybookId == null;

            /// <summary>
            /// Stores the id on the Realm object, replacing any earlier one, and always reports
            /// success.
            /// </summary>
            public override bool AssignServerId(long id) {
                Data.ServerDiarybookId = id;
                return true;
            }

            /// <summary>
            /// Only changed properties are written unless SendAll is true, and ClientUpdatedAt is
            /// always written. Example: SendAll false and only Name changed yields DiarybookId,
            /// Name and ClientUpdatedAt. Always returns true.
            /// </summary>
            protected override bool SetRequestProperties(
                DiarybookRequest request, IDataChangeSet<DiarybookData> changeSet
            ) {
                // Throws InvalidOperationException through Nullable .Value if ServerDiarybookId is
                // still null.
                request.DiarybookId = new DiarybookId(Data.ServerDiarybookId.Value);

                // Name
                if (SendAll || changeSet.HasChanged(nameof(Data.Name))) {
                    request.Name = new RequestProperty<string>(Data.Name);
                }

                // Attributes
                if (SendAll || changeSet.HasChanged(nameof(Data.Attributes))) {
                    // An explicit enum cast does not check range, so a stored value with no named
                    // member is passed through unchanged.
                    request.Attributes = new RequestProperty<DiarybookAttributes>(
                        (DiarybookAttributes) Data.Attributes
                    );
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
                    // A missing deletion time becomes an explicit null value rather than an
                    // unassigned property.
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
                // The client id and update time are copied as value types, fixing them at the
                // moment the handler is created.
                return new DiarybookRequestCompletionHandler(
                    Data.DiarybookId, Data.ClientUpdatedAt
                );
            }

            /// <summary>
            /// SyncResult を処理するインナークラス。
            /// </summary>
            protected class DiarybookRequestCompletionHandler :
                SyncRequestCompletionHandlerBase<DiarybookRealmObjectV1, DiarybookId> {
                public DiarybookRequestCompletionHandler(
                    long clientId, DateTimeOffset originalUpdatedAt
                ) : base(
                    clientId, originalUpdatedAt
                ) {}

                protected override HashSet<DiarybookId> SelectRejectedIds(
                    UserDataObjectIdSet rejectedIds
                ) {
                    // Null-conditional access makes a null rejected-id set yield null instead of
                    // throwing.
                    return rejectedIds?.Diarybook;
                }

                protected override DiarybookId? SelectServerId(DiarybookRealmObjectV1 data) {
                    // A null ServerDiarybookId becomes a null DiarybookId; otherwise the long is
                    // wrapped.
                    return data.ServerDiarybookId != null
                        ? new DiarybookId(data.ServerDiarybookId.Value)
                        : (DiarybookId?) null;
                }
            }
        }
    }
}
