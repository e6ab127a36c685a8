/*
 * Builds synchronization requests for the user's preference record. The collector fetches either
 * every preference record or only the unsynchronized ones from the inbound sync repository. The
 * nested provider copies fields of one record into a UserPreferenceRequest. The nested completion
 * handler selects preference ids from a rejected-id set. The record is keyed by its UserId rather
 * than by an assigned server id, so no server id is ever requested, AssignServerId throws, and the
 * request body sets no id field of its own.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Requests.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class UserPreferenceRequestCollectorBase :
        SyncRequestCollectorBase<UserPreferenceRequest, UserPreferenceRealmObjectV1>
    {
        protected UserPreferenceRequestCollectorBase([NotNull] IInboundSyncRepository repository) : base(repository)
        {
        }

        /// <summary>
        /// Returns the repository's full list with no filtering; GetNotSynchronized below returns
        /// only the records not yet synchronized.
        /// </summary>
        protected override IReadOnlyCollection<UserPreferenceRealmObjectV1> GetAll()
        {
            return Repository.GetAllUserPreferenceRealmObjects();
        }

        protected override IReadOnlyCollection<UserPreferenceRealmObjectV1> GetNotSynchronized()
        {
            return Repository.GetNotSynchronizedUserPreferenceRealmObjects();
        }

        protected abstract class UserPreferenceRequestProviderBase :
            SyncRequestProvider<UserPreferenceRequest, UserPreferenceRealmObjectV1, UserPreferenceData>
        {
            protected UserPreferenceRequestProviderBase([NotNull] UserPreferenceRealmObjectV1 data,
                                                         [NotNull] IInboundSyncRepository repository, bool sendAll) : base(data, sendAll, repository)
            {
            }

            /// <summary>
            /// Always false, so this record never asks for a server id; AssignServerId below throws
            /// NotSupportedException if it is called anyway.
            /// </summary>
            public override bool DemandsNewServerId => false;

            public override bool AssignServerId(long id)
            {
                throw new System.NotSupportedException();
            }

            /// <summary>
            /// Copies each preference field only when SendAll is set or the change set names it,
            /// leaving the others unset. No step can fail, so the result is always true. Example:
            /// with SendAll false and only ShowRokuyo and TasksVisibility changed, the request gets
            /// those two fields plus ClientUpdatedAt.
            /// </summary>
            protected override bool SetRequestProperties(UserPreferenceRequest request,
                                                         IDataChangeSet<UserPreferenceData> changeSet)
            {
                if (SendAll || changeSet.HasChanged(nameof(UserPreferenceData.HeadDayOfWeek)))
                {
                    // Stored numbers are cast to the shared enums without range checks;
                    // HeadDayOfWeek and HolidayDayOfWeeks both go into the same DayOfWeeks type.
                    request.HeadDayOfWeek = new RequestProperty<DayOfWeeks>(
                        (DayOfWeeks) Data.HeadDayOfWeek);
                }

                if (SendAll || changeSet.HasChanged(nameof(UserPreferenceData.InitialCalendarType)))
                {
                    request.InitialCalendarType = new RequestProperty<InitialCalendarType>(
                        (InitialCalendarType) Data.InitialCalendarType);
                }

                if (SendAll || changeSet.HasChanged(nameof(UserPreferenceData.MonthlyCalendarType)))
                {
                    request.MonthlyCalendarType = new RequestProperty<MonthlyCalendarType>(
                        (MonthlyCalendarType) Data.MonthlyCalendarType);
                }

                if (SendAll || changeSet.HasChanged(nameof(UserPreferenceData.ShowRokuyo)))
                {
                    request.ShowRokuyo = new RequestProperty<bool>(
                        Data.ShowRokuyo);
                }

                if (SendAll || changeSet.HasChanged(nameof(UserPreferenceData.DefaultCalendarType)))
                {
                    request.DefaultCalendarType = new RequestProperty<CalendarType>(
                        (CalendarType) Data.DefaultCalendarType);
                }

                if (SendAll || changeSet.HasChanged(nameof(UserPreferenceData.DefaultExternalCalendarKey)))
                {
                    // Strings are copied unchanged; a null string is wrapped as null when the
                    // field is sent.
                    request.DefaultExternalCalendarKey = new RequestProperty<string>(
                        Data.DefaultExternalCalendarKey);
                }

                if (SendAll || changeSet.HasChanged(nameof(UserPreferenceData.DefaultScheduleType)))
                {
                    request.DefaultScheduleType = new RequestProperty<DefaultScheduleType>(
                        (DefaultScheduleType) Data.DefaultScheduleType);
                }

                if (SendAll || changeSet.HasChanged(nameof(UserPreferenceData.TasksVisibility)))
                {
                    request.TasksVisibility = new RequestProperty<TasksVisibility>(
                        (TasksVisibility) Data.TasksVisibility);
                }

                if (SendAll || changeSet.HasChanged(nameof(UserPreferenceData.AlldayEventAppearance)))
                {
                    request.AlldayEventAppearance = new RequestProperty<CalendarEventAppearance>(
                        (CalendarEventAppearance) Data.AlldayEventAppearance);
                }

                if (SendAll || changeSet.HasChanged(nameof(UserPreferenceData.NormalEventAppearance)))
                {
                    request.NormalEventAppearance = new RequestProperty<CalendarEventAppearance>(
                        (CalendarEventAppearance) Data.NormalEventAppearance);
                }

                if (SendAll || changeSet.HasChanged(nameof(UserPreferenceData.StampScheduleShowType)))
                {
                    request.StampScheduleShowType = new RequestProperty<StampScheduleShowType>(
                        (StampScheduleShowType) Data.StampScheduleShowType);
                }

                if (SendAll || changeSet.HasChanged(nameof(UserPreferenceData.HolidayDayOfWeeks)))
                {
                    request.HolidayDayOfWeeks = new RequestProperty<DayOfWeeks>(
                        (DayOfWeeks) Data.HolidayDayOfWeeks);
                }

                if (SendAll || changeSet.HasChanged(nameof(UserPreferenceData.StarredTaskListName)))
                {
                    request.StarredTaskListName = new RequestProperty<string>(
                        Data.StarredTaskListName);
                }

                // Creation and deletion times are converted with
                // DateTimeOffsetToJstClientDateTime, like ClientUpdatedAt below.
                if (SendAll || changeSet.HasChanged(nameof(UserPreferenceData.ClientCreatedAt)))
                {
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(
                        Data.ClientCreatedAt.DateTimeOffsetToJstClientDateTime());
                }

                if (SendAll || changeSet.HasChanged(nameof(UserPreferenceData.ClientDeletedAt)))
                {
                    // A null ClientDeletedAt still sets the property, wrapping null, so a cleared
                    // deletion time is sent when it is included.
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(
                        Data.ClientDeletedAt?.DateTimeOffsetToJstClientDateTime());
                }

                // Set on every request, regardless of SendAll or the change set.
                request.ClientUpdatedAt = Data.ClientUpdatedAt.DateTimeOffsetToJstClientDateTime();
                return true;
            }

            protected override IInboundSyncCompletionHandler CreateCompletionHandler()
            {
                // The client id passed here is Data.UserId, the same value SelectServerId wraps as
                // the record's server-side key; the update time is copied as a value.
                return new UserPreferenceRequestCompletionHandler(Data.UserId,
                    Data.ClientUpdatedAt);
            }

            protected class UserPreferenceRequestCompletionHandler :
                SyncRequestCompletionHandlerBase<UserPreferenceRealmObjectV1, UserId>
            {
                public UserPreferenceRequestCompletionHandler(long clientId, System.DateTimeOffset originalUpdatedAt) : base(clientId, originalUpdatedAt)
                {
                }

                protected override HashSet<UserId> SelectRejectedIds(UserDataObjectIdSet rejectedIds)
                {
                    // The null-conditional makes a null id set yield null instead of throwing.
                    return rejectedIds?.UserPreference;
                }

                protected override UserId? SelectServerId(UserPreferenceRealmObjectV1 data)
                {
                    // Never null: the server id is built from the user id itself, so a preference
                    // record always has one.
                    return new UserId(data.UserId);
                }
            }
        }
    }
}
