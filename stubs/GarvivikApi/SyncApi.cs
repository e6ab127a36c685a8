// Stands in for the app's API server: the Sync area. Inbound sessions take a client's changes
// (request packs holding a SyncRequest), merge them into the user's objects and report rejected
// ids; outbound sessions hand each client the user's objects it has not received yet (response
// packs holding a SyncResponse). A pack is the SyncRequest/SyncResponse as JSON written by
// Garvivik.Shared.Serialization.Serializer, wrapped by Lz4Helper.Compress (plain UTF-8 JSON is
// also accepted inbound).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Requests.Synchronization;
using Garvivik.Shared.Responses.Commerce;
using Garvivik.Shared.Responses.Synchronization;
using Garvivik.Shared.Serialization;
using Garvivik.Shared.Serialization.Lz4;
using Microsoft.AspNetCore.Builder;

namespace GarvivikApi
{
    public static class SyncApi
    {
        private class InboundSession
        {
            public long UserClientId;
            public InboundSyncStatus Status = InboundSyncStatus.Opened;
            public bool Closed;
            public readonly SortedDictionary<int, byte[]> Packs = new SortedDictionary<int, byte[]>();
            public readonly UserDataObjectIdSet Rejected = new UserDataObjectIdSet();
        }

        private class OutboundSession
        {
            public long UserClientId;
            public List<byte[]> Packs;
            public long MaxSeq;
        }

        public static void Map(WebApplication app, Store store, ShippedData data)
        {
            var inbound = new Dictionary<Guid, InboundSession>();
            var outbound = new Dictionary<Guid, OutboundSession>();

            InboundSession Inbound<T>(ApiCall<T> call, Guid id) => inbound.TryGetValue(id, out var s) && s.UserClientId == call.RequireClient().UserClientId
                ? s : throw ApiServer.BadRequest("InvalidSession", "同期セッションが見つかりません。");
            OutboundSession Outbound<T>(ApiCall<T> call, Guid id) => outbound.TryGetValue(id, out var s) && s.UserClientId == call.RequireClient().UserClientId
                ? s : throw ApiServer.BadRequest("InvalidSession", "同期セッションが見つかりません。");
            // A session the server no longer knows (e.g. opened before it restarted) reads as failed and closed.
            InboundSession KnownOrLost<T>(ApiCall<T> call, Guid id) => inbound.ContainsKey(id) ? Inbound(call, id)
                : new InboundSession { UserClientId = call.RequireClient().UserClientId, Status = InboundSyncStatus.GenericError, Closed = true };

            app.Post<OpenInboundSessionRequest, OpenInboundSessionResponse>(store, "Sync/OpenInboundSession", call =>
            {
                var id = Guid.NewGuid();
                inbound[id] = new InboundSession { UserClientId = call.RequireClient().UserClientId };
                return new OpenInboundSessionResponse { SessionId = id };
            });

            app.Post<DemandIdsRequest, DemandIdsResponse>(store, "Sync/DemandIds", call =>
            {
                var session = Inbound(call, call.Request.SessionId);
                if (session.Closed || call.Request.RequiredIdCount < 0)
                    throw ApiServer.BadRequest("InvalidRequest", "ID を発行できません。");
                var count = call.Request.RequiredIdCount;
                session.Status = InboundSyncStatus.IdsIssued;
                return new DemandIdsResponse { IssuedIds = new SequentialIds(store.IssueIds(count), count) };
            });

            app.Post<SendRequestPackRequest, SendRequestPackResponse>(store, "Sync/SendRequestPack", call =>
            {
                var session = Inbound(call, call.Request.SessionId);
                if (session.Closed || session.Status >= InboundSyncStatus.InProgress)
                    throw ApiServer.BadRequest("InvalidSession", "同期セッションは受付を終えています。");
                session.Packs[call.Request.Position] = call.Request.Data ?? Array.Empty<byte>();
                return new SendRequestPackResponse();
            });

            app.Post<InvokeInboundSyncRequest, InvokeInboundSyncResponse>(store, "Sync/InvokeInboundSync", call =>
            {
                var client = call.RequireClient();
                var session = Inbound(call, call.Request.SessionId);
                if (session.Closed) throw ApiServer.BadRequest("InvalidSession", "同期セッションは閉じられています。");
                session.Status = InboundSyncStatus.InProgress;
                SyncRequest[] requests;
                try
                {
                    requests = DecodePacks(session.Packs.Values.ToList());
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine($"Sync/InvokeInboundSync: unreadable request pack: {ex}");
                    session.Status = InboundSyncStatus.InvalidRequest;
                    session.Closed = true;
                    return new InvokeInboundSyncResponse();
                }
                foreach (var request in requests)
                    Apply(store, client, request, session.Rejected);
                session.Status = InboundSyncStatus.Succeeded;
                session.Closed = true;
                return new InvokeInboundSyncResponse();
            });

            app.Post<PollInboundSyncProgressRequest, PollInboundSyncProgressResponse>(store, "Sync/PollInboundSyncProgress", call =>
            {
                var session = KnownOrLost(call, call.Request.SessionId);
                if (session.Closed) inbound.Remove(call.Request.SessionId);
                return new PollInboundSyncProgressResponse { Status = session.Status, HasSessionClosed = session.Closed, RejectedObjectIds = session.Rejected };
            });

            app.Post<ForceCloseInboundSessionRequest, ForceCloseInboundSessionResponse>(store, "Sync/ForceCloseInboundSession", call =>
            {
                var session = KnownOrLost(call, call.Request.SessionId);
                inbound.Remove(call.Request.SessionId);
                return new ForceCloseInboundSessionResponse { LastStatus = session.Status };
            });

            app.Post<OpenOutboundSessionRequest, OpenOutboundSessionResponse>(store, "Sync/OpenOutboundSession", call =>
            {
                var id = Guid.NewGuid();
                outbound[id] = new OutboundSession { UserClientId = call.RequireClient().UserClientId };
                return new OpenOutboundSessionResponse { SessionId = id };
            });

            app.Post<QueryUpdatesRequest, QueryUpdatesResponse>(store, "Sync/QueryUpdates", call =>
            {
                var session = Outbound(call, call.Request.SessionId);
                var response = BuildResponse(store, data, call.RequireClient(), call.Request.ForceGetAll, call.Request.Options, out session.MaxSeq);
                session.Packs = new List<byte[]> { Lz4Helper.Compress(Serializer.Serialize(response)) };
                return new QueryUpdatesResponse { PackCount = session.Packs.Count };
            });

            app.Post<ReceiveResponsePackRequest, ReceiveResponsePackResponse>(store, "Sync/ReceiveResponsePack", call =>
            {
                var session = Outbound(call, call.Request.SessionId);
                var position = call.Request.Position;
                // Positions count from 0; a client counting from 1 gets the same packs.
                if (session.Packs == null || position < 0 || position > session.Packs.Count || (position == session.Packs.Count && position == 0))
                    throw ApiServer.BadRequest("InvalidRequest", "パックがありません。");
                return new ReceiveResponsePackResponse { Data = session.Packs[Math.Min(position, session.Packs.Count - 1)] };
            });

            app.Post<CloseOutboundSessionRequest, CloseOutboundSessionResponse>(store, "Sync/CloseOutboundSession", call =>
            {
                if (!outbound.ContainsKey(call.Request.SessionId)) return new CloseOutboundSessionResponse();
                var session = Outbound(call, call.Request.SessionId);
                outbound.Remove(call.Request.SessionId);
                // Only a client that stored everything moves its mark; otherwise it gets the same objects again.
                if (call.Request.IsClientSucceeded && session.Packs != null)
                    call.RequireClient().ReceivedSeq = session.MaxSeq;
                return new CloseOutboundSessionResponse();
            });
        }

        private static SyncRequest[] DecodePacks(IReadOnlyList<byte[]> packs)
        {
            try
            {
                return packs.Select(DecodePack).ToArray();
            }
            catch (Exception) when (packs.Count > 1)
            {
                // One SyncRequest cut into several packs.
                return new[] { DecodePack(packs.SelectMany(x => x).ToArray()) };
            }
        }

        private static SyncRequest DecodePack(byte[] data)
        {
            var text = System.Text.Encoding.UTF8.GetString(data).TrimStart('\uFEFF', ' ', '\t', '\r', '\n');
            var json = text.StartsWith("{") ? text : Lz4Helper.DecompressToString(data);
            return Serializer.Deserialize<SyncRequest>(json) ?? throw new FormatException("空のパックです。");
        }

        // ---- merging a client's changes -------------------------------------------------------

        private static readonly PropertyInfo[] _requestLists = typeof(SyncRequest).GetProperties()
            .Where(p => p.PropertyType.IsArray && typeof(SynchronizationRequestBase).IsAssignableFrom(p.PropertyType.GetElementType()))
            .ToArray();

        private static void Apply(Store store, ClientRecord client, SyncRequest request, UserDataObjectIdSet rejected)
        {
            foreach (var list in _requestLists)
            {
                if (!(list.GetValue(request) is Array items)) continue;
                var responseType = ResponseItemType(list.Name);
                foreach (var item in items)
                {
                    if (item == null) continue;
                    // Lists the server sends nothing back for (metrics and the like) are kept as received.
                    Merge(store, client, responseType == null ? list.Name + ":Received" : list.Name, item, responseType, rejected);
                }
            }

            if (request.UserPreference != null)
                Merge(store, client, nameof(SyncResponse.UserPreference), request.UserPreference, typeof(UserPreferenceResponse), rejected);
            if (request.UserAppPreference != null)
                Merge(store, client, nameof(SyncResponse.UserAppPreference), request.UserAppPreference, typeof(UserAppPreferenceResponse), rejected);
            if (request.UserClientPreference != null)
                Merge(store, client, "UserClientPreference:Received", request.UserClientPreference, null, rejected);

            if (request.UserClient is { } userClient)
            {
                var target = store.Clients.FirstOrDefault(x => x.UserClientId == IdValue(userClient.UserClientId) && x.UserId == client.UserId);
                if (target == null)
                {
                    Reject(rejected, userClient.GetType(), userClient.UserClientId);
                }
                else
                {
                    if (userClient.DeviceName.HasValue) target.DevicePersonalName = userClient.DeviceName.Value;
                    if (userClient.OS.HasValue) target.OS = userClient.OS.Value;
                    if (userClient.OSVersion.HasValue) target.OSVersion = userClient.OSVersion.Value;
                    if (userClient.AppVersion.HasValue) target.AppVersion = userClient.AppVersion.Value;
                    if (userClient.PushNotificationToken.HasValue) target.PushNotificationToken = userClient.PushNotificationToken.Value;
                    target.UpdatedAt = DateTimeOffset.UtcNow;
                }
            }

            if (request.Client is { } info)
            {
                if (info.DeviceType.HasValue) client.DeviceType = (int)info.DeviceType.Value;
                if (info.DeviceAttribute.HasValue) client.DeviceAttribute = (int)info.DeviceAttribute.Value;
                if (info.DeviceName.HasValue)
                {
                    client.DeviceModelName = DeviceName.UnsafeGetModelName(info.DeviceName.Value);
                    client.DevicePersonalName = DeviceName.UnsafeGetPersonalName(info.DeviceName.Value);
                }
                if (info.OS.HasValue) client.OS = info.OS.Value;
                if (info.OSVersion.HasValue) client.OSVersion = info.OSVersion.Value;
                if (info.AppVersion.HasValue) client.AppVersion = info.AppVersion.Value;
                client.UpdatedAt = DateTimeOffset.UtcNow;
            }

            if (request.UserClientWidgetCountMetrics is { Length: > 0 } metrics)
                store.Record("UserClientWidgetCountMetrics", client.UserId, Serializer.Serialize(metrics));
        }

        private static Type ResponseItemType(string listName)
        {
            var type = typeof(SyncResponse).GetProperty(listName)?.PropertyType;
            return type is { IsGenericType: true } && type.GetGenericTypeDefinition() == typeof(StandardMultiRecordResponse<>)
                ? type.GetGenericArguments()[0]
                : null;
        }

        /// <summary>
        /// Applies one requested object onto the stored one: only the properties the client sent (a
        /// RequestProperty with a value) change. An object of another user is rejected; a change older
        /// than the stored one is ignored. Without a response type the request is kept as received.
        /// </summary>
        private static void Merge(Store store, ClientRecord client, string kind, object request, Type responseType, UserDataObjectIdSet rejected)
        {
            var idObject = IdOf(request);
            var id = idObject == null ? client.UserId.ToString() : IdText(idObject);
            var existing = store.FindObject(kind, id);
            // An uploaded file belongs to its uploader before any client has synced it.
            var owner = existing?.UserId ?? (kind == nameof(SyncResponse.AttachmentFiles)
                ? store.Files.FirstOrDefault(x => x.AttachmentFileId == IdValue(idObject))?.UserId
                : null);
            if (owner != null && owner != client.UserId)
            {
                Reject(rejected, request.GetType(), idObject);
                return;
            }

            if (responseType == null)
            {
                store.PutObject(client.UserId, client.UserClientId, kind, id, Serializer.Serialize<object>(request));
                return;
            }

            var target = existing == null ? Activator.CreateInstance(responseType) : Deserialize(existing.Json, responseType);
            if (existing != null && target is SynchronizationResponseBase stored && request is SynchronizationRequestBase incoming &&
                incoming.ClientUpdatedAt < stored.ClientUpdatedAt)
                return;

            Copy(request, target);
            // The file's type is known here from its upload.
            if (target is AttachmentFileResponse file && file.MimeType == null)
                file.MimeType = store.Files.FirstOrDefault(x => x.AttachmentFileId == IdValue(file.AttachmentFileId))?.MimeType;
            store.PutObject(client.UserId, client.UserClientId, kind, id, Serializer.Serialize<object>(target));
        }

        private static void Copy(object source, object target)
        {
            foreach (var from in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var to = target.GetType().GetProperty(from.Name, BindingFlags.Public | BindingFlags.Instance);
                if (to == null || !to.CanWrite || from.GetIndexParameters().Length > 0) continue;
                var value = from.GetValue(source);
                var type = from.PropertyType;
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(RequestProperty<>))
                {
                    if (!(bool)type.GetProperty(nameof(RequestProperty<int>.HasValue)).GetValue(value)) continue;
                    value = type.GetProperty(nameof(RequestProperty<int>.Value)).GetValue(value);
                }
                if (value == null)
                {
                    if (!to.PropertyType.IsValueType || Nullable.GetUnderlyingType(to.PropertyType) != null) to.SetValue(target, null);
                }
                else if (to.PropertyType.IsInstanceOfType(value) || Nullable.GetUnderlyingType(to.PropertyType) == value.GetType())
                {
                    to.SetValue(target, value);
                }
            }
        }

        private static object IdOf(object item)
        {
            var identifiable = item.GetType().GetInterfaces()
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IIdentifiable<>));
            return identifiable?.GetProperty(nameof(IIdentifiable<UserId>.ObjectId))?.GetValue(item);
        }

        private static long IdValue(object id) => id switch
        {
            IObjectId<long> x => x.UnsafeGetValue(),
            IObjectId<int> x => x.UnsafeGetValue(),
            long x => x,
            int x => x,
            _ => throw new ArgumentException("ID ではありません。"),
        };

        public static string IdText(object id) => IdValue(id).ToString();

        private static readonly MethodInfo _getOrAdd = typeof(UserDataObjectIdSet).GetMethod(nameof(UserDataObjectIdSet.GetOrAdd));

        private static void Reject(UserDataObjectIdSet rejected, Type requestType, object id)
        {
            if (id == null) return;
            var set = _getOrAdd.MakeGenericMethod(id.GetType(), requestType).Invoke(rejected, null);
            set.GetType().GetMethod(nameof(HashSet<int>.Add)).Invoke(set, new[] { id });
        }

        private static readonly MethodInfo _deserialize = typeof(Serializer).GetMethod(nameof(Serializer.Deserialize), new[] { typeof(string) });

        private static object Deserialize(string json, Type type) => _deserialize.MakeGenericMethod(type).Invoke(null, new object[] { json });

        // ---- handing objects out -----------------------------------------------------------------

        internal static SyncResponse BuildResponse(Store store, ShippedData data, ClientRecord client, bool all, OutboundSyncOptions options, out long maxSeq)
        {
            var records = store.Objects.Values.Where(x => x.UserId == client.UserId && !x.Kind.EndsWith(":Received")).ToList();
            maxSeq = records.Select(x => x.Seq).DefaultIfEmpty(0).Max();
            all |= client.ReceivedSeq == 0;
            var since = client.ReceivedSeq;
            // A client is not sent back what it wrote itself, unless it asks for everything.
            bool Wanted(ObjectRecord x) => all || (x.Seq > since && x.WriterClientId != client.UserClientId);

            var response = new SyncResponse();
            foreach (var property in typeof(SyncResponse).GetProperties())
            {
                var itemType = ResponseItemType(property.Name);
                if (itemType == null) continue;
                var everyTemplate = property.Name == nameof(SyncResponse.ScheduleTemplates) && options.HasFlag(OutboundSyncOptions.RequireAllScheduleTemplates);
                var items = records.Where(x => x.Kind == property.Name && (everyTemplate || Wanted(x))).OrderBy(x => x.Seq).ToList();
                var array = Array.CreateInstance(itemType, items.Count);
                for (var i = 0; i < items.Count; i++) array.SetValue(Deserialize(items[i].Json, itemType), i);
                var multi = Activator.CreateInstance(property.PropertyType);
                property.PropertyType.GetProperty("Updated").SetValue(multi, array);
                property.SetValue(response, multi);
            }

            T Single<T>(string kind) where T : class
                => records.FirstOrDefault(x => x.Kind == kind && Wanted(x)) is { } x ? (T)Deserialize(x.Json, typeof(T)) : null;
            response.UserPreference = Single<UserPreferenceResponse>(nameof(SyncResponse.UserPreference));
            response.UserAppPreference = Single<UserAppPreferenceResponse>(nameof(SyncResponse.UserAppPreference));
            response.User = UserApi.ToResponse(store.FindUser(client.UserId));
            response.AttachmentFileQuota = AttachmentApi.Quota(store, client.UserId);
            // Statuses go out whole in every reply: the client replaces its own with them.
            response.UserPlanStatus = new UserPlanStatusResponse { ValidPlans = store.Statuses<PlanStatusResponse>(client.UserId, nameof(SyncResponse.UserPlanStatus)) };
            response.UserStampSetStatuses = store.Statuses<StampSetStatusResponse>(client.UserId, nameof(SyncResponse.UserStampSetStatuses));
            response.UserThemeStatuses = store.Statuses<ThemeStatusResponse>(client.UserId, nameof(SyncResponse.UserThemeStatuses));
            // The built-in sets come with the app: every user holds them from its creation.
            var createdAt = UserApi.JstServer(store.FindUser(client.UserId).CreatedAt);
            response.BuiltinStampSets = (data.Read<CommerceCatalogue>("commerce.json")?.BuiltinStampSets ?? Array.Empty<GetBuiltinStampSetDetailsResponse>())
                .Select(x => new BuiltinStampSetStatusResponse { StampSetId = x.StampSetId, Name = x.Name, ActivatedAt = createdAt, Status = StampSetStatus.Activated })
                .ToArray();
            return response;
        }
    }
}
