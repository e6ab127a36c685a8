/*
 * Builds sync requests for calendar records stored on the client. The collector fetches all
 * calendars or only those not yet synchronized. For each record, the nested provider checks for
 * and assigns the server ID and copies either every field or only the changed fields into the
 * request. No field needs an ID looked up, so building a request always succeeds. A completion
 * handler made from the calendar's local ID and update time reads the server's reply for
 * calendars.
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
    public abstract class CalendarRequestCollectorBase : SyncRequestCollectorBase<CalendarRequest, CalendarRealmObjectV1>
    {
        protected CalendarRequestCollectorBase([NotNull] IInboundSyncRepository repository)
            : base(repository)
        {
        }


        /// <summary>
        /// Returns every stored calendar; GetNotSynchronized returns only those the repository
        /// marks as not synchronized.
        /// </summary>
        override protected IReadOnlyCollection<CalendarRealmObjectV1> GetAll() =>
            Repository.GetAllCalendarRealmObjects();

        override protected IReadOnlyCollection<CalendarRealmObjectV1> GetNotSynchronized() =>
            Repository.GetNotSynchronizedCalendarRealmObjects();


        /// <summary>
        /// Wraps one calendar record; setting SendAll makes every field go into the request.
        /// </summary>
        protected abstract class CalendarRequestProviderBase : SyncRequestProvider<CalendarRequest, CalendarRealmObjectV1, CalendarData>
        {
            protected CalendarRequestProviderBase([NotNull] CalendarRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll)
                : base(data, sendAll, repository)
            {
                // NOP
            }


            /// <summary>
            /// True while the calendar has no server ID; AssignServerId clears this condition.
            /// </summary>
            override public bool DemandsNewServerId =>
                Data.ServerCalendarId == null;

            /// <summary>
            /// Stores the server-issued ID and always reports success.
            /// </summary>
            override public bool AssignServerId(long id) {
                Data.ServerCalendarId = id;
                return true;
            }

            override protected bool SetRequestProperties(CalendarRequest request, IDataChangeSet<CalendarData> changeSet) {
                // If AssignServerId has not run, the server ID is null and .Value throws
                // InvalidOperationException.
                request.CalendarId = new CalendarId(Data.ServerCalendarId!.Value);

                // A field is sent when SendAll is set or the change set lists it by its nameof
                // name; otherwise it is left unassigned.
                if (SendAll || changeSet.HasChanged(nameof(CalendarData.Name))) {
                    request.Name = new RequestProperty<string>(Data.Name);
                }

                if (SendAll || changeSet.HasChanged(nameof(CalendarData.DefaultColor))) {
                    // The default color is stored as an int and converted with
                    // RealmConvert.IntToColor.
                    request.DefaultColor = new RequestProperty<Color>(RealmConvert.IntToColor(Data.DefaultColor));
                }

                if (SendAll || changeSet.HasChanged(nameof(CalendarData.Attributes))) {
                    // An unchecked cast from the stored number to the enum; values outside the
                    // defined members pass through as they are.
                    request.Attributes = new RequestProperty<CalendarAttributes>((CalendarAttributes)Data.Attributes);
                }

                if (SendAll || changeSet.HasChanged(nameof(CalendarData.ClientCreatedAt))) {
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientCreatedAt));
                }

                if (SendAll || changeSet.HasChanged(nameof(CalendarData.ClientDeletedAt))) {
                    // A null deletion time is sent as an explicit null value.
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(Data.ClientDeletedAt == null ? (JstClientDateTime?)null : RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientDeletedAt.Value));
                }

                // Always set, and nothing in this method can fail, so it always returns true.
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientUpdatedAt);
                return true;
            }

            /// <summary>
            /// The handler keeps the local ID and update time as they are at this call.
            /// </summary>
            override protected IInboundSyncCompletionHandler CreateCompletionHandler() =>
                new CalendarRequestCompletionHandler(Data.CalendarId, Data.ClientUpdatedAt);


            protected class CalendarRequestCompletionHandler : SyncRequestCompletionHandlerBase<CalendarRealmObjectV1, CalendarId>
            {
                public CalendarRequestCompletionHandler(long clientId, System.DateTimeOffset originalUpdatedAt)
                    : base(clientId, originalUpdatedAt)
                {
                    // NOP
                }


                /// <summary>
                /// Picks the rejected calendar IDs from the shared set, or null when rejectedIds is
                /// null.
                /// </summary>
                override protected System.Collections.Generic.HashSet<CalendarId>? SelectRejectedIds(UserDataObjectIdSet rejectedIds) =>
                    rejectedIds?.Calendar;

                /// <summary>
                /// Null before a server ID is assigned, otherwise the long wrapped in CalendarId.
                /// </summary>
                override protected CalendarId? SelectServerId(CalendarRealmObjectV1 data) =>
                    data.ServerCalendarId == null ? (CalendarId?)null : new CalendarId(data.ServerCalendarId.Value);
            }
        }
    }
}
