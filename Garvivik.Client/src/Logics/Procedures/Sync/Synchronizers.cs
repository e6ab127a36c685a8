using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Requests.Synchronization;
using Garvivik.Shared.Responses.Synchronization;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Serialization;
using Garvivik.Shared.Serialization.Lz4;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    /// <summary>
    /// Sends the local changes to the server: opens an inbound session, lets every request
    /// collector gather the records to send, obtains server ids for new records, sends the
    /// requests as one pack, has the server apply them and, once it reports success, marks the
    /// sent records as synchronized (rejected ones stay unsynchronized).
    /// </summary>
    public class InboundSynchronizer
    {
        private static readonly TimeSpan PollInterval = TimeSpan.FromSeconds(1);
        private const int MaxPollCount = 120;

        /// <summary>
        /// The session this process opened and has not yet seen closed.
        /// </summary>
        private static Guid? _openSessionId;

        private readonly IUserAuthenticationProvider _authenticationProvider;

        /// <summary>
        /// Without a provider the current user context authenticates the calls.
        /// </summary>
        public InboundSynchronizer(IUserAuthenticationProvider authenticationProvider = null)
        {
            _authenticationProvider = authenticationProvider;
        }

        private GarvivikApiClient CreateClient()
            => new GarvivikApiClient(_authenticationProvider ?? GarvivikApplication.Current.UserContext);

        public async Task ClosePreviousSessionIfNeededAsync(CancellationToken cancellationToken = default)
        {
            var sessionId = _openSessionId;
            if (sessionId == null) return;
            await CreateClient().Sync.ForceCloseInboundSessionAsync(new ForceCloseInboundSessionRequest { SessionId = sessionId.Value }, cancellationToken).ConfigureAwait(false);
            _openSessionId = null;
        }

        /// <summary>
        /// Returns true once the server has applied the sent records. Every record is sent, not only
        /// the unsynchronized ones, when ignoresRangeConstraint is set or the server asked for it
        /// (PreferencesStorage ForceSynchronizeAll, cleared after a successful run).
        /// </summary>
        public async Task<bool> RunAsync(InboundSyncType syncType, bool isImpotency = false, CancellationToken cancellationToken = default, bool ignoresRangeConstraint = false)
        {
            var preferences = GarvivikApplication.Current.PreferencesStorage;
            var sendAll = ignoresRangeConstraint || preferences.GetBoolean(PreferencesStorage.Key.ForceSynchronizeAll) == true;
            var client = CreateClient();

            var session = await client.Sync.OpenInboundSessionAsync(new OpenInboundSessionRequest { SyncType = syncType, IsForceSyncRequest = isImpotency }, cancellationToken).ConfigureAwait(false);
            _openSessionId = session.SessionId;

            // Server ids are written onto the records as they are assigned, so collecting,
            // assigning and building the requests share one write transaction; the assigned ids
            // stay with their records even if the run fails later.
            SyncRequestCollection collection;
            SyncRequest request;
            using (var repository = DbRepositories.InboundSyncWithTransaction())
            {
                collection = CollectRequests(repository, sendAll);

                var requiredIdCount = collection.GetRequiredServerIdCount();
                if (requiredIdCount > 0)
                {
                    var ids = await client.Sync.DemandIdsAsync(new DemandIdsRequest { SessionId = session.SessionId, RequiredIdCount = requiredIdCount }, cancellationToken).ConfigureAwait(false);
                    collection.AssignServerId(ids.IssuedIds);
                }

                request = CreateRequest(collection);
                repository.CompleteTransaction();
            }

            await client.Sync.SendRequestPackAsync(new SendRequestPackRequest
            {
                SessionId = session.SessionId,
                Position = 0,
                Data = Lz4Helper.Compress(Serializer.Serialize(request)),
            }, cancellationToken).ConfigureAwait(false);
            await client.Sync.InvokeInboundSyncAsync(new InvokeInboundSyncRequest
            {
                SessionId = session.SessionId,
                ClientJstNow = GarvivikApplication.Current.Clock.Now().ClientDateTime,
            }, cancellationToken).ConfigureAwait(false);

            for (var i = 0; i < MaxPollCount; i++)
            {
                var progress = await client.Sync.PollInboundSyncProgressAsync(new PollInboundSyncProgressRequest { SessionId = session.SessionId }, cancellationToken).ConfigureAwait(false);
                if (progress.HasSessionClosed) _openSessionId = null;
                if (progress.Status == InboundSyncStatus.Succeeded)
                {
                    using (var repository = DbRepositories.InboundSyncWithTransaction())
                    {
                        collection.GetCompletionHandler().OnCompleted(new InboundSyncCompletionParameters(progress.RejectedObjectIds ?? new UserDataObjectIdSet(), repository));
                        repository.CompleteTransaction();
                    }

                    if (sendAll) preferences.Set(PreferencesStorage.Key.ForceSynchronizeAll, false);
                    return true;
                }

                if (progress.Status >= InboundSyncStatus.Succeeded || progress.HasSessionClosed)
                {
                    Logger.Warn($"Inbound 同期に失敗しました。 Status: {progress.Status}");
                    return false;
                }

                await Task.Delay(PollInterval, cancellationToken).ConfigureAwait(false);
            }

            Logger.Warn("Inbound 同期が時間内に終わりませんでした。");
            return false;
        }

        /// <summary>
        /// Every concrete collector of the assembly gathers its records.
        /// </summary>
        private static SyncRequestCollection CollectRequests(IInboundSyncRepository repository, bool sendAll)
        {
            var collection = new SyncRequestCollection();
            var addRange = typeof(SyncRequestCollection).GetMethod(nameof(SyncRequestCollection.AddRange));
            foreach (var collectorType in typeof(SyncRequestCollectorBase).Assembly.GetTypes()
                         .Where(x => !x.IsAbstract && typeof(SyncRequestCollectorBase).IsAssignableFrom(x)))
            {
                var constructor = collectorType.GetConstructor(new[] { typeof(IInboundSyncRepository) });
                if (constructor == null) continue;
                var collector = constructor.Invoke(new object[] { repository });
                var requestType = FindGenericBase(collectorType, typeof(SyncRequestCollectorBase<,>)).GetGenericArguments()[0];
                var providers = collectorType.GetMethod("CollectRequestProviders").Invoke(collector, new object[] { sendAll });
                addRange.MakeGenericMethod(requestType).Invoke(collection, new[] { providers });
            }

            return collection;
        }

        /// <summary>
        /// Every list of the request gets the collected requests of its type; a single-object
        /// property (UserPreference, UserClient, ...) gets the one collected request of its type.
        /// </summary>
        private static SyncRequest CreateRequest(SyncRequestCollection collection)
        {
            var request = new SyncRequest();
            var getRequests = typeof(SyncRequestCollection).GetMethod(nameof(SyncRequestCollection.GetRequests));
            foreach (var property in typeof(SyncRequest).GetProperties().Where(x => x.CanWrite))
            {
                var elementType = property.PropertyType.IsArray ? property.PropertyType.GetElementType() : property.PropertyType;
                if (!typeof(SynchronizationRequestBase).IsAssignableFrom(elementType)) continue;
                if (!(getRequests.MakeGenericMethod(elementType).Invoke(collection, null) is Array requests)) continue;
                property.SetValue(request, property.PropertyType.IsArray ? requests : requests.GetValue(0));
            }

            return request;
        }

        internal static Type FindGenericBase(Type type, Type genericDefinition)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == genericDefinition) return t;
            }

            return null;
        }
    }

    /// <summary>
    /// Receives the server's changes: opens an outbound session, asks for the updates and applies
    /// each received pack through the response receptors, then closes the session telling the
    /// server whether the client succeeded.
    /// </summary>
    public class OutboundSynchronizer
    {
        private static Guid? _openSessionId;

        private readonly IUserAuthenticationProvider _authenticationProvider;

        /// <summary>
        /// Without a provider the current user context authenticates the calls.
        /// </summary>
        public OutboundSynchronizer(IUserAuthenticationProvider authenticationProvider = null)
        {
            _authenticationProvider = authenticationProvider;
        }

        private GarvivikApiClient CreateClient()
            => new GarvivikApiClient(_authenticationProvider ?? GarvivikApplication.Current.UserContext);

        private UserId GetUserId()
            => _authenticationProvider?.GetUserAuthentication().UserId ?? GarvivikApplication.Current.UserContext.UserId;

        public async Task ClosePreviousSessionIfNeededAsync(CancellationToken cancellationToken = default)
        {
            var sessionId = _openSessionId;
            if (sessionId == null) return;
            await CreateClient().Sync.CloseOutboundSessionAsync(new CloseOutboundSessionRequest { SessionId = sessionId.Value, IsClientSucceeded = false }, cancellationToken).ConfigureAwait(false);
            _openSessionId = null;
        }

        /// <summary>
        /// Never throws: a failure is carried by the result. Everything is asked for, not only the
        /// changes, when forced, when isImpotency is set or when the server asked for it
        /// (PreferencesStorage ForceOutboundSynchronizeAll, cleared after a successful run).
        /// isUserOperation only marks the run in the log.
        /// </summary>
        public async Task<IOutboundSynchronizationResult> RunAsync(OutboundSyncType syncType, bool isImpotency = false, CancellationToken cancellationToken = default, bool forced = false, bool isUserOperation = false)
        {
            var result = new OutboundSynchronizationResult();
            var preferences = GarvivikApplication.Current.PreferencesStorage;
            var forceGetAll = forced || isImpotency || preferences.GetBoolean(PreferencesStorage.Key.ForceOutboundSynchronizeAll) == true;
            var client = CreateClient();
            Guid? sessionId = null;
            try
            {
                if (isUserOperation) Logger.Info($"ユーザー操作による Outbound 同期: {syncType}");
                var session = await client.Sync.OpenOutboundSessionAsync(new OpenOutboundSessionRequest { SyncType = syncType }, cancellationToken).ConfigureAwait(false);
                sessionId = session.SessionId;
                _openSessionId = sessionId;

                var updates = await client.Sync.QueryUpdatesAsync(new QueryUpdatesRequest { SessionId = session.SessionId, ForceGetAll = forceGetAll }, cancellationToken).ConfigureAwait(false);
                var userId = GetUserId();
                for (var position = 0; position < updates.PackCount; position++)
                {
                    var pack = await client.Sync.ReceiveResponsePackAsync(new ReceiveResponsePackRequest { SessionId = session.SessionId, Position = position }, cancellationToken).ConfigureAwait(false);
                    var response = Serializer.Deserialize<SyncResponse>(Lz4Helper.DecompressToString(pack.Data));
                    using (var repository = DbRepositories.OutboundSyncWithTransaction())
                    {
                        ApplySyncResponse(response, repository, userId, result);
                        repository.CompleteTransaction();
                    }
                }

                await client.Sync.CloseOutboundSessionAsync(new CloseOutboundSessionRequest { SessionId = session.SessionId, IsClientSucceeded = true }, cancellationToken).ConfigureAwait(false);
                _openSessionId = null;
                if (forceGetAll) preferences.Set(PreferencesStorage.Key.ForceOutboundSynchronizeAll, false);
                result.MarkAsSucceeded();
            }
            catch (Exception ex)
            {
                Logger.Warn(Logger.StringifyException("Outbound 同期に失敗しました。", ex));
                result.SetException(ex);
                if (sessionId != null)
                {
                    try
                    {
                        await client.Sync.CloseOutboundSessionAsync(new CloseOutboundSessionRequest { SessionId = sessionId.Value, IsClientSucceeded = false }, CancellationToken.None).ConfigureAwait(false);
                        _openSessionId = null;
                    }
                    catch (Exception closeError)
                    {
                        Logger.Warn(Logger.StringifyException("Outbound セッションを閉じられませんでした。", closeError));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Parents go first, in this order, because the receptors look the objects a record refers
        /// to up by their server ids; every other list follows in SyncResponse's order.
        /// </summary>
        private static readonly string[] ParentsFirst =
        {
            nameof(SyncResponse.AttachmentFileSets), nameof(SyncResponse.AttachmentFiles),
            nameof(SyncResponse.Diarybooks), nameof(SyncResponse.NoteFolders), nameof(SyncResponse.Notebooks),
            nameof(SyncResponse.ProjectFolders), nameof(SyncResponse.Projects), nameof(SyncResponse.ProjectGlobalLabelDefinitions),
            nameof(SyncResponse.Calendars), nameof(SyncResponse.CalendarLabelDefinitions), nameof(SyncResponse.CalendarSets),
            nameof(SyncResponse.ExternalCalendars),
            nameof(SyncResponse.Routines), nameof(SyncResponse.AnomalyRoutines), nameof(SyncResponse.ScheduleTemplates),
            nameof(SyncResponse.Schedules), nameof(SyncResponse.Tasks),
        };

        /// <summary>
        /// What the in-memory state must reload when a list brought records.
        /// </summary>
        private static readonly Dictionary<string, OutboundSynchronizationResult.Preferences> PreferenceLists = new Dictionary<string, OutboundSynchronizationResult.Preferences>
        {
            [nameof(SyncResponse.UserPreference)] = OutboundSynchronizationResult.Preferences.User,
            [nameof(SyncResponse.UserAppPreference)] = OutboundSynchronizationResult.Preferences.UserApp,
            [nameof(SyncResponse.UserDefaultAllDayReminderPreferences)] = OutboundSynchronizationResult.Preferences.DefaultReminder,
            [nameof(SyncResponse.UserDefaultScheduleReminderPreferences)] = OutboundSynchronizationResult.Preferences.DefaultReminder,
            [nameof(SyncResponse.DailyReminderPreferences)] = OutboundSynchronizationResult.Preferences.DailyReminder,
            [nameof(SyncResponse.UserDefaultCalendarLabelDefinitionPreferences)] = OutboundSynchronizationResult.Preferences.DefaultCalendarLabelDefinition,
        };

        /// <summary>
        /// The concrete receptor for each response type, found once.
        /// </summary>
        private static readonly Dictionary<Type, Type> Receptors = typeof(SyncResponseReceptorBase).Assembly.GetTypes()
            .Where(x => !x.IsAbstract && typeof(SyncResponseReceptorBase).IsAssignableFrom(x))
            .Select(x => (type: x, baseType: InboundSynchronizer.FindGenericBase(x, typeof(SyncResponseReceptorBase<,>))))
            .Where(x => x.baseType != null && x.type.GetConstructor(new[] { typeof(UserId), typeof(IOutboundSyncRepositoryImpl) }) != null)
            .GroupBy(x => x.baseType.GetGenericArguments()[0])
            .ToDictionary(g => g.Key, g => g.First().type);

        /// <summary>
        /// Hands every record of the pack (each list's Updated records, and the single objects
        /// such as UserPreference) to the receptor for its type, and the plan, theme and stamp set
        /// statuses to their appliers, the attachment quota to the attachment operator, and marks
        /// on the result what the in-memory state must reload. Runs inside the caller's transaction.
        /// </summary>
        public static void ApplySyncResponse(SyncResponse response, IOutboundSyncRepository repository, UserId userId, OutboundSynchronizationResult result)
        {
            if (response.UserPlanStatus != null)
            {
                UserPlanStatus.SetOutboundSyncResult(repository, response.UserPlanStatus, userId);
                result.AddPostprocessAction(() => GarvivikApplication.Current.UserContext.PlanStatus.Refresh(), OutboundResultCategory.UserContext);
            }

            if (response.UserThemeStatuses != null)
            {
                UserThemeStatus.UpdateWith(repository, response.UserThemeStatuses, userId);
                result.MarkThemeUpdated();
            }

            if (response.UserStampSetStatuses != null)
            {
                UserStampSetStatus.UpdateWith(repository, response.UserStampSetStatuses, response.BuiltinStampSets, userId);
                result.MarkStampSetStatusUpdated();
            }

            // The month's attachment quota: used, total and the next reset date.
            if (response.AttachmentFileQuota is { } quota)
            {
                result.AddPostprocessAction(() => GarvivikApplication.Current.AttachmentFileOperator.UpdateQuota(quota.UsedSizeInMonth, quota.QuotaSizeInMonth, quota.NextQuotaResetDate), OutboundResultCategory.PreferenceStorage);
            }

            // The account as the server holds it (an address or name changed on another device).
            if (response.User != null)
            {
                var user = repository.GetUserById(userId);
                user.EmailAddress = response.User.EmailAddress;
                user.ScreenName = response.User.ScreenName;
                user.Name = response.User.Name;
                user.RegistrationType = response.User.RegistrationType;
                user.IsAdHidden = response.User.IsAdHidden;
                user.ClientUpdatedAt = response.User.ClientUpdatedAt;
                repository.Update(user);
                result.AddPostprocessAction(() => GarvivikApplication.Current.UserContext.Refresh(), OutboundResultCategory.UserContext);
            }

            var properties = typeof(SyncResponse).GetProperties()
                .OrderBy(x => Array.IndexOf(ParentsFirst, x.Name) is var i && i >= 0 ? i : ParentsFirst.Length);
            foreach (var property in properties)
            {
                var type = property.PropertyType;
                var isList = type.IsGenericType && type.GetGenericTypeDefinition() == typeof(StandardMultiRecordResponse<>);
                var itemType = isList ? type.GetGenericArguments()[0] : type;
                if (!Receptors.TryGetValue(itemType, out var receptorType)) continue;
                var value = property.GetValue(response);
                var items = value == null ? null
                    : isList ? (Array)type.GetProperty(nameof(StandardMultiRecordResponse<SynchronizationResponseBase>.Updated)).GetValue(value)
                    : new[] { value };
                if (items == null || items.Length == 0) continue;

                var receptor = Activator.CreateInstance(receptorType, userId, repository);
                var update = receptorType.GetMethod("UpdateBySyncResponse");
                var applied = 0;
                foreach (var item in items)
                {
                    try
                    {
                        if (update.Invoke(receptor, new[] { item }) != null) applied++;
                    }
                    catch (TargetInvocationException ex) when (ex.InnerException != null)
                    {
                        ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    }
                }

                if (applied == 0) continue;
                result.MarkCalendarUpdated();
                if (PreferenceLists.TryGetValue(property.Name, out var preferences)) result.MarkUpdated(preferences);
                if (property.Name == nameof(SyncResponse.UserPreference)) result.MarkUserPreferenceUpdated();
            }
        }
    }
}
