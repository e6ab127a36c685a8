/*
 * Builds sync requests for calendar label definition records. The collector takes all stored
 * records, or only the unsynchronized ones, from the repository. For each record, a nested
 * provider manages the record's server ID and fills a request from its fields, sending either all
 * of them or only the changed ones. Each label belongs to a calendar, so the calendar's
 * client-side ID has to be turned into the server's ID, and request building stops when that
 * fails. A completion handler built from the label's local ID and update time reads the server's
 * reply.
 */
using System.Collections.Generic;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Media;
using Garvivik.Shared.Requests.Synchronization;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class CalendarLabelDefinitionRequestCollectorBase : SyncRequestCollectorBase<CalendarLabelDefinitionRequest, CalendarLabelDefinitionRealmObjectV1>
    {
        protected CalendarLabelDefinitionRequestCollectorBase([NotNull] IInboundSyncRepository repository)
            : base(repository)
        {
        }


        /// <summary>
        /// Returns every stored label definition; GetNotSynchronized narrows this to records the
        /// repository reports as not synchronized.
        /// </summary>
        override protected IReadOnlyCollection<CalendarLabelDefinitionRealmObjectV1> GetAll() =>
            Repository.GetAllCalendarLabelDefinitionRealmObjects();

        override protected IReadOnlyCollection<CalendarLabelDefinitionRealmObjectV1> GetNotSynchronized() =>
            Repository.GetNotSynchronizedCalendarLabelDefinitionRealmObjects();


        /// <summary>
        /// Wraps one label definition record (Data), with SendAll choosing between sending every
        /// field and sending only changed ones.
        /// </summary>
        protected abstract class CalendarLabelDefinitionRequestProviderBase : SyncRequestProvider<CalendarLabelDefinitionRequest, CalendarLabelDefinitionRealmObjectV1, CalendarLabelDefinitionData>
        {
            protected CalendarLabelDefinitionRequestProviderBase([NotNull] CalendarLabelDefinitionRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll)
                : base(data, sendAll, repository)
            {
                // NOP
            }


            /// <summary>
            /// True while the record has no server ID; it stays true until AssignServerId runs.
            /// </summary>
            override public bool DemandsNewServerId =>
                Data.ServerCalendarLabelDefinitionId == null;

            override public bool AssignServerId(long id) {
                Data.ServerCalendarLabelDefinitionId = id;
                return true;
            }

            override protected bool SetRequestProperties(CalendarLabelDefinitionRequest request, IDataChangeSet<CalendarLabelDefinitionData> changeSet) {
                // The null-forgiving operator does not guard anything: a still-null server ID
                // makes .Value throw InvalidOperationException.
                request.CalendarLabelDefinitionId = new CalendarLabelDefinitionId(Data.ServerCalendarLabelDefinitionId!.Value);

                // The calendar reference is required rather than nullable, so unlike optional
                // references there is no null branch: it must resolve whenever it is sent.
                if (SendAll || changeSet.HasChanged(nameof(CalendarLabelDefinitionData.CalendarId))) {
                    // The repository yields null when the owning calendar has no server ID yet,
                    // for example when that calendar has not been synchronized.
                    var calendarId = Repository.ResolveClientCalendarIdOrNull(new ClientCalendarId(Data.CalendarId));
                    if (calendarId == null) {
                        // Records why the request could not be built and returns false; the server
                        // label ID set above stays on the request.
                        OnFailedToCreateRequest($"ID resolving failed: {nameof(ClientCalendarId)}");
                        return false;
                    }

                    request.CalendarId = new RequestProperty<CalendarId>(calendarId.Value);
                }

                // Each remaining field follows the same rule: it is sent if SendAll is set or the
                // change set lists the property by its nameof name.
                if (SendAll || changeSet.HasChanged(nameof(CalendarLabelDefinitionData.Name))) {
                    request.Name = new RequestProperty<string>(Data.Name);
                }

                if (SendAll || changeSet.HasChanged(nameof(CalendarLabelDefinitionData.Color))) {
                    // The color is stored as an int and converted with RealmConvert.IntToColor.
                    request.Color = new RequestProperty<Color>(RealmConvert.IntToColor(Data.Color));
                }

                if (SendAll || changeSet.HasChanged(nameof(CalendarLabelDefinitionData.Attributes))) {
                    // The stored attribute number is cast straight to the enum; C# does not check
                    // the number against the defined members.
                    request.Attributes = new RequestProperty<CalendarLabelDefinitionAttributes>((CalendarLabelDefinitionAttributes)Data.Attributes);
                }

                if (SendAll || changeSet.HasChanged(nameof(CalendarLabelDefinitionData.ClientCreatedAt))) {
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientCreatedAt));
                }

                if (SendAll || changeSet.HasChanged(nameof(CalendarLabelDefinitionData.ClientDeletedAt))) {
                    // A null deletion time is sent as an explicit null value, not left unassigned.
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(Data.ClientDeletedAt == null ? (JstClientDateTime?)null : RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientDeletedAt.Value));
                }

                // The update time goes on every request, whether or not any other field changed.
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientUpdatedAt);
                return true;
            }

            /// <summary>
            /// The local ID and update time are copied into the handler now, so later edits to Data
            /// do not affect it.
            /// </summary>
            override protected IInboundSyncCompletionHandler CreateCompletionHandler() =>
                new CalendarLabelDefinitionRequestCompletionHandler(Data.CalendarLabelDefinitionId, Data.ClientUpdatedAt);


            protected class CalendarLabelDefinitionRequestCompletionHandler : SyncRequestCompletionHandlerBase<CalendarLabelDefinitionRealmObjectV1, CalendarLabelDefinitionId>
            {
                public CalendarLabelDefinitionRequestCompletionHandler(long clientId, System.DateTimeOffset originalUpdatedAt)
                    : base(clientId, originalUpdatedAt)
                {
                    // NOP
                }


                /// <summary>
                /// Picks the rejected calendar label definition IDs from the shared set; null when
                /// rejectedIds is null.
                /// </summary>
                override protected System.Collections.Generic.HashSet<CalendarLabelDefinitionId>? SelectRejectedIds(UserDataObjectIdSet rejectedIds) =>
                    rejectedIds?.CalendarLabelDefinition;

                /// <summary>
                /// Null when no server ID is assigned, otherwise the long wrapped in
                /// CalendarLabelDefinitionId.
                /// </summary>
                override protected CalendarLabelDefinitionId? SelectServerId(CalendarLabelDefinitionRealmObjectV1 data) =>
                    data.ServerCalendarLabelDefinitionId == null ? (CalendarLabelDefinitionId?)null : new CalendarLabelDefinitionId(data.ServerCalendarLabelDefinitionId.Value);
            }
        }
    }
}
