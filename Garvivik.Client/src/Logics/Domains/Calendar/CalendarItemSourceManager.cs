/*
 * Holds the set of calendar item providers, loads them and queries them. InitializeIfNeeded
 * registers a default set of providers when none are registered. Reload sets the calendar set id,
 * runs every provider's Reload in parallel, and then signals Reloaded. Complex providers are also
 * indexed by the source type they serve, and typed lookups such as CalendarLabels,
 * GarvivikProjectInfos and the external calendar searches go through that index. GetCalendarItems
 * gathers items from the selected providers in parallel.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Garvivik.Client.Diagnostics;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Nito.AsyncEx;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    public sealed class CalendarItemSourceManager : IDisposable
    {
        public event Action<CalendarItemSourceManager> Initialized;

        private readonly CalendarObjectPool _pool;
        /// <summary>
        /// This subject fires once after every provider has finished a completed reload, and it
        /// keeps no history for late subscribers.
        /// </summary>
        private readonly System.Reactive.Subjects.Subject<System.Reactive.Unit> _sourceReloaded;
        private readonly HashSet<ICalendarItemProvider> _providers;
        /// <summary>
        /// Keyed by each complex provider's SourceType, so each source type maps to exactly one
        /// provider.
        /// </summary>
        private readonly Dictionary<Type, IComplexCalendarItemProvider> _complexProvidersBySourceType;

        /// <summary>
        /// _gate serializes Reload, and _initializationLock guards only the one-time registration
        /// of providers. The two are separate, so a call to InitializeIfNeeded does not have to
        /// wait for a running reload.
        /// </summary>
        private readonly object _gate;
        private readonly object _initializationLock;

        public ClientCalendarSetId CalendarSetId { get; private set; }

        public IReadOnlyCollection<ICalendarItemProvider> Providers => _providers;

        public IObservable<System.Reactive.Unit> Reloaded => _sourceReloaded;

        /// <summary>
        /// This and the other typed lookups below index the provider map directly, so they throw
        /// KeyNotFoundException until the providers for the label and project source types have
        /// been registered.
        /// </summary>
        public IReadOnlyDictionary<ClientCalendarId, GarvivikCalendarInfo> GarvivikCalendarInfos => GetComplexProvider<CalendarLabel, GarvivikCalendarLabelItemProvider>().Calendars;

        public IReadOnlyDictionary<ClientCalendarId, CalendarLabel> InboxCalendarLabelByCalendarId => GetComplexProvider<CalendarLabel, GarvivikCalendarLabelItemProvider>().InboxCalendarLabelByCalendarId;

        public CalendarLabel InboxCalendarLabelForInboxCalendar => InboxCalendarLabelByCalendarId[InboxCalendar.Id];

        public IReadOnlyDictionary<ClientProjectId, GarvivikProjectInfo> GarvivikProjectInfos => GetSources<ClientProjectId, GarvivikProjectInfo>();

        public IReadOnlyDictionary<ClientCalendarLabelDefinitionId, CalendarLabel> CalendarLabels => GetSources<ClientCalendarLabelDefinitionId, CalendarLabel>();

        public IReadOnlyDictionary<ClientProjectGlobalLabelDefinitionId, ProjectLabel> ProjectLabels => GetComplexProvider<GarvivikProjectInfo, GarvivikProjectItemProvider>().ProjectLabels;

        public GarvivikCalendarInfo InboxCalendar => GarvivikCalendarInfos[GarvivikApplication.Current.UserContext.SpecialObjectIds.InboxCalendarId];

        public GarvivikProjectInfo InboxProject => GarvivikProjectInfos[GarvivikApplication.Current.UserContext.SpecialObjectIds.InboxProjectId];

        public TCalendar TryGetExternalCalendar<TCalendar>(ClientExternalCalendarId id) where TCalendar : class, IReadableExternalCalendar
        {
            // Scans the providers whose id type is ClientExternalCalendarId and returns the first
            // one that holds the id as a TCalendar. It returns null if none does.
            return _complexProvidersBySourceType
                .Where(x => x.Value.IdType == typeof(ClientExternalCalendarId))
                .Select(x =>
                {
                    var dictionary = x.Value.GetSourcesWithId();
                    if (!dictionary.Contains(id)) return null;
                    return dictionary[id] as TCalendar;
                })
                .FirstOrDefault(x => x != null);
        }

        public TCalendar TryGetExternalCalendar<TCalendar>(string key) where TCalendar : class, IReadableExternalCalendar
        {
            var calendars = _complexProvidersBySourceType
                .Where(x => x.Value.IdType == typeof(ClientExternalCalendarId))
                .SelectMany(x => (IEnumerable<IReadableExternalCalendar>)x.Value.GetSourcesWithId().Values)
                .OfType<TCalendar>()
                .Where(x => x.Key == key)
                .ToArray();

            // If several calendars share a key, a writable one is preferred. For example, a
            // read-only one and a writable one give the writable one, and two read-only ones give
            // the first found.
            switch (calendars.Length)
            {
                case 0: return null;
                case 1: return calendars[0];
                default:
                    return calendars.FirstOrDefault(x => x is IWritableExternalCalendar) ?? calendars[0];
            }
        }

        internal CalendarItemSourceManager(CalendarObjectPool pool, ClientCalendarSetId defaultCalendarSetId)
        {
            _pool = pool;
            _sourceReloaded = new System.Reactive.Subjects.Subject<System.Reactive.Unit>();
            _providers = new HashSet<ICalendarItemProvider>();
            _complexProvidersBySourceType = new Dictionary<Type, IComplexCalendarItemProvider>();
            _gate = new object();
            _initializationLock = new object();
            CalendarSetId = defaultCalendarSetId;
        }

        public void AddProvider(ICalendarItemProvider provider)
        {
            // HashSet.Add returns false for a provider that is already present, which skips
            // registering it again in the map.
            if (_providers.Add(provider))
            {
                if (provider is IComplexCalendarItemProvider complex)
                {
                    // Dictionary.Add throws if a different provider for the same SourceType is
                    // already registered.
                    _complexProvidersBySourceType.Add(complex.SourceType, complex);
                }
            }
        }

        private TProvider GetComplexProvider<TSource, TProvider>()
            where TSource : ICalendarItemSource
            where TProvider : IComplexCalendarItemProvider
        {
            return (TProvider)_complexProvidersBySourceType[typeof(TSource)];
        }

        public IReadOnlyDictionary<TId, TSource> GetSources<TId, TSource>() where TSource : ICalendarItemSource
        {
            // The as cast yields null when the provider's dictionary is not exactly an
            // IReadOnlyDictionary of TId and TSource.
            return _complexProvidersBySourceType.GetValueOrDefault(typeof(TSource)).GetSourcesWithId() as IReadOnlyDictionary<TId, TSource>;
        }

        public IReadOnlyList<ICalendarItem> GetCalendarItems(UserDate fromDate, UserDate toDate, Diagnostics.IProfilerSession profilerSession = null, Func<ICalendarItemProvider, bool> providerPredicate = null)
        {
            if (providerPredicate == null) providerPredicate = _ => true;
            var bag = new ConcurrentBag<IReadOnlyList<ICalendarItem>>();
            // Each provider runs on its own worker, and ConcurrentBag has no ordering, so items
            // arrive in no set order between providers.
            Parallel.ForEach(Providers.Where(x => providerPredicate(x)).ToArray(), provider => { bag.Add(provider.GetCalendarItems(fromDate, toDate, profilerSession)); });
            var ret = new List<ICalendarItem>();
            foreach (var item in bag)
            {
                foreach (var i in item) ret.Add(i);
            }
            return ret;
        }

        public void Reload()
        {
            Reload(CalendarSetId);
        }

        public Task ReloadAsync()
        {
            // Reload blocks on its providers, so this runs it on the thread pool.
            return Task.Run(() => Reload());
        }

        internal void Reload(ClientCalendarSetId calendarSetId)
        {
            using (var session = Diagnostics.Profiler.Instance.CreateSession(nameof(CalendarItemSourceManager) + "." + nameof(Reload)))
            {
                // TryEnter does not wait. A reload that starts while another is running returns at
                // once, without reloading and without firing Reloaded.
                if (!Monitor.TryEnter(_gate)) return;

                try
                {
                    // The id is stored before providers reload, so reads of CalendarSetId during
                    // the reload already see the new set.
                    CalendarSetId = calendarSetId;

                    using (session?.Profile("Initialize", ProfilerCategory.Logics))
                    {
                        InitializeIfNeeded();
                    }

                    using (session?.Profile(nameof(Reload), ProfilerCategory.Logics))
                    {
                        // All providers reload at the same time, and this thread blocks until
                        // every task is done. An exception from any of them escapes here, so
                        // Reloaded is not raised.
                        _providers
                            .Select(provider => Task.Run(() =>
                            {
                                using (session?.Profile(nameof(Reload) + "." + provider.GetType().Name, ProfilerCategory.Logics))
                                {
                                    provider.Reload(calendarSetId);
                                }
                            }))
                            .WhenAll()
                            .GetAwaiter()
                            .GetResult();
                    }

                    using (session?.Profile(nameof(_sourceReloaded.OnNext), ProfilerCategory.Logics))
                    {
                        _sourceReloaded.OnNext(System.Reactive.Unit.Default);
                    }
                }
                finally
                {
                    Monitor.Exit(_gate);
                }
            }
        }

        public void InitializeIfNeeded()
        {
            lock (_initializationLock)
            {
                // Registration happens only while no provider is present, so adding any provider
                // first through AddProvider skips this default set.
                if (_providers.IsEmpty())
                {
                    var pool = _pool;

                    AddProvider(new GarvivikCalendarLabelItemProvider(pool));
                    AddProvider(new GarvivikProjectItemProvider(pool));
                    AddProvider(new GarvivikReadOnlyCalendarItemProvider());
                    AddProvider(new GarvivikDiaryItemProvider(pool));
                    AddProvider(new GarvivikStandaloneStampItemProvider(pool));

                    // Initialized is raised while _initializationLock is still held.
                    Initialized?.Invoke(this);
                }
            }
        }

        public void Dispose()
        {
            _sourceReloaded.Dispose();
        }

        public IEnumerable<ICalendarItemSource> EnumerateSources()
        {
            // Flattens the sources of every complex provider into one sequence, with no set order
            // between providers.
            return _complexProvidersBySourceType.Values.SelectMany(x => (IEnumerable<ICalendarItemSource>)x.GetSourcesWithId().Values);
        }
    }
}
