/*
 * Groups sync request providers by request type and drives them through a fixed order of calls.
 * First it counts the providers that need a new server ID. Then it hands those IDs out in
 * enumeration order. Next it builds each type's requests. Last it gathers completion handlers, and
 * only providers whose request was built return one. GetRequests must come after AssignServerId,
 * because the providers read the assigned server ID while building a request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Requests.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public class SyncRequestCollection
    {
        private readonly Dictionary<Type, List<SyncRequestProvider>> _providers = new Dictionary<Type, List<SyncRequestProvider>>();

        public int GetCount() => Providers.Count();

        /// <summary>
        /// Counting and assignment both walk this same flattened sequence. Adding providers between
        /// those two calls would shift which provider receives which ID.
        /// </summary>
        private IEnumerable<SyncRequestProvider> Providers => _providers.Values.SelectMany(x => x);

        public void AddRange<TRequest>(IReadOnlyCollection<SyncRequestProvider<TRequest>> providers)
            where TRequest : SynchronizationRequestBase
        {
            // An empty batch adds no dictionary key, so GetRequests finds no entry for the type
            // rather than an empty list.
            if (providers.Count <= 0)
            {
                return;
            }

            // Repeated calls with the same TRequest append to the existing list.
            var list = _providers.GetOrAdd(typeof(TRequest), _ => new List<SyncRequestProvider>());
            list.AddRange(providers);
        }

        public int GetRequiredServerIdCount() => Providers.Count(x => x.DemandsNewServerId);

        public void AssignServerId(SequentialIds ids)
        {
            // The index advances only when a provider both needed an ID and accepted it. For
            // example, providers [needs, has, needs] take ids[0] and ids[1]. If a provider
            // refuses, the same ID passes to the next one.
            var index = 0;
            foreach (var handler in Providers)
            {
                if (!handler.DemandsNewServerId ||
                    !handler.AssignServerId(ids[index]))
                {
                    continue;
                }

                index++;
            }
        }

        public TRequest[] GetRequests<TRequest>() where TRequest : SynchronizationRequestBase
        {
            // This returns null, not an empty array, when the type is unknown, its list is empty,
            // or every provider declined.
            if (!_providers.TryGetValue(typeof(TRequest), out var providers))
            {
                return null;
            }

            if (providers.Count <= 0)
            {
                return null;
            }

            // Each CreateRequestOrNull call also records whether that provider will later return a
            // completion handler.
            var requests = providers.OfType<SyncRequestProvider<TRequest>>()
                .Select(x => x.CreateRequestOrNull())
                .WhereNotNull()
                .ToArray();
            if (requests.Length == 0)
            {
                return null;
            }

            return requests;
        }

        [NotNull]
        public IInboundSyncCompletionHandler GetCompletionHandler()
        {
            // Providers that were never asked for a request, or that returned null, contribute no
            // handler here.
            var handlers = Providers.Select(x => x.GetCompletionHandler())
                .WhereNotNull()
                .ToArray();
            // Returning the shared empty handler keeps the result non-null.
            if (handlers.Length == 0)
            {
                return InboundSyncCompletionHandler.Empty;
            }

            return new AggregateCompletionHandler(handlers);
        }

        private class AggregateCompletionHandler : IInboundSyncCompletionHandler
        {
            private readonly IReadOnlyCollection<IInboundSyncCompletionHandler> _handlers;

            public AggregateCompletionHandler(IReadOnlyCollection<IInboundSyncCompletionHandler> handlers)
            {
                _handlers = handlers;
            }

            public void OnCompleted(InboundSyncCompletionParameters parameters)
            {
                foreach (var handler in _handlers)
                {
                    handler.OnCompleted(parameters);
                }
            }
        }
    }
}
