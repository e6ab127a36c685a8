/*
 * Keeps the client's master data (plans, calendars, schedules, stamps, themes, notification feeds
 * and more) in reactive lookup tables and refreshes them from the server in a background polling
 * loop. On start the loop loads the local cache and, on a first run, publishes it. It then
 * requests full or differential data, merges each response into the previous snapshot with
 * MergeResponse and republishes only the tables whose arrays changed through UpdateAsync. Each
 * merged result is also saved to the cache. The poll interval comes from the notification feeds,
 * and fetch failures are retried on a shorter schedule. KillSubscriber or Dispose cancels the loop
 * through the shared SerialDisposable.
 */
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Packaging;
using Garvivik.Client.Stamps;
using Garvivik.Shared;
using Garvivik.Shared.Requests;
using Garvivik.Shared.Responses;
using Mio;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Garvivik.Client.Reactive;
using Garvivik.Shared.Linq;
using System.Reactive.Disposables;
using Garvivik.Shared.Collections.Generic;
using System.Reactive.Linq;

namespace Garvivik.Client.Repositories
{
    /// <summary>
    /// Holds one running subscriber loop at a time: its cancellation handle sits in _disposable,
    /// and a new RunSubscriberAsync call first cancels the old loop.
    /// </summary>
    public class MasterRepository : IDisposable
    {
        /// <summary>
        /// Poll interval used when no notification feed supplies InquiryIntervalMinutes, after an
        /// ordinary failed fetch, and as the starting value of each loop.
        /// </summary>
        private static readonly TimeSpan _defaultInquiryInterval = TimeSpan.FromHours(1.0);

        /// <summary>
        /// Holds the disposable that cancels and disposes the current loop's
        /// CancellationTokenSource; assigning a new value or null disposes the previous one.
        /// </summary>
        readonly SerialDisposable _disposable = new SerialDisposable();
        /// <summary>
        /// Emits every merged snapshot the loop applies, OnError when the first fetch keeps
        /// failing, and OnCompleted when the loop ends by cancellation.
        /// </summary>
        readonly Subject<MasterDataResponse> _onMasterDataUpdated = new Subject<MasterDataResponse>();
        readonly MasterCacheOperator _masterCacheOperator;

        readonly ReactiveProperty<IReadOnlyDictionary<PlanId, PlanMasterResponse>> _plansById;
        readonly ReactiveProperty<ILookup<PlanId, PlanFeatureMapMasterResponse>> _planFeatureMapsByPlanId;
        readonly ReactiveProperty<IReadOnlyList<AdDisplayRatioMasterResponse>> _adDisplayRatios;
        readonly ReactiveProperty<IReadOnlyDictionary<ReadOnlyCalendarId, ReadOnlyCalendarMasterResponse>> _readOnlyCalendarsById;
        readonly ReactiveProperty<IReadOnlyDictionary<ReadOnlyScheduleId, ReadOnlyScheduleMasterResponse>> _readOnlySchedulesById;
        readonly ReactiveProperty<IReadOnlyDictionary<StampSetId, ImmutableHashSet<StampId>>> _stampSetContentsByStampSetId;
        readonly ReactiveProperty<IReadOnlyDictionary<PredefinedContentType, PredefinedContentUriMasterResponse>> _predefinedContentUrisByType;
        readonly ReactiveProperty<IReadOnlyDictionary<MasterNotificationFeedCategory, MasterNotificationFeedMasterResponse>> _masterNotificationFeedsByCategory;
        readonly ReactiveProperty<IReadOnlyDictionary<StampId, StampMasterResponse>> _stampByStampId;
        readonly ReactiveProperty<IReadOnlyDictionary<StampSetId, StampSetMasterResponse>> _stampSetByStampSetId;
        readonly ReactiveProperty<IReadOnlyDictionary<ThemeId, ThemeMasterResponse>> _themeByThemeId;

        /// <summary>
        /// While true, the loop drops its merge base so the next request is a full fetch; becoming
        /// true also ends the wait between polls early.
        /// </summary>
        readonly ReactiveProperty<bool> _forceReloadTrigger = new ReactiveProperty<bool>(false);
        /// <summary>
        /// Capacity of one; it is held only while RunSubscriberAsync starts the loop, not while the
        /// loop runs.
        /// </summary>
        readonly SemaphoreSlim _runSubscriberLock = new SemaphoreSlim(1, 1);

        public IReadOnlyReactiveProperty<IReadOnlyDictionary<PlanId, PlanMasterResponse>> PlansById => _plansById;
        public IReadOnlyReactiveProperty<ILookup<PlanId, PlanFeatureMapMasterResponse>> PlanFeatureMapsByPlanId => _planFeatureMapsByPlanId;
        public IReadOnlyReactiveProperty<IReadOnlyList<AdDisplayRatioMasterResponse>> AdDisplayRatios => _adDisplayRatios;
        public IReadOnlyReactiveProperty<IReadOnlyDictionary<ReadOnlyCalendarId, ReadOnlyCalendarMasterResponse>> ReadOnlyCalendarsById => _readOnlyCalendarsById;
        public IReadOnlyReactiveProperty<IReadOnlyDictionary<ReadOnlyScheduleId, ReadOnlyScheduleMasterResponse>> ReadOnlySchedulesById => _readOnlySchedulesById;
        public IReadOnlyReactiveProperty<ILookup<ValueTuple<ReadOnlyCalendarId, UserDate>, ReadOnlyScheduleMasterResponse>> ReadOnlySchedulesByCalendarIdAndDate { get; }
        public ReactiveProperty<IReadOnlyDictionary<StampSetId, ImmutableHashSet<StampId>>> StampSetContentsByStampSetId => _stampSetContentsByStampSetId;
        public IReadOnlyReactiveProperty<IReadOnlyDictionary<PredefinedContentType, PredefinedContentUriMasterResponse>> PredefinedContentUrisByType => _predefinedContentUrisByType;
        public IReadOnlyReactiveProperty<IReadOnlyDictionary<MasterNotificationFeedCategory, MasterNotificationFeedMasterResponse>> MasterNotificationFeedsByCategory => _masterNotificationFeedsByCategory;
        public IReadOnlyReactiveProperty<IReadOnlyDictionary<StampId, StampMasterResponse>> StampByStampId => _stampByStampId;
        public IReadOnlyReactiveProperty<IReadOnlyDictionary<StampSetId, StampSetMasterResponse>> StampSetByStampSetId => _stampSetByStampSetId;
        public IReadOnlyReactiveProperty<IReadOnlyDictionary<ThemeId, ThemeMasterResponse>> ThemeByThemeId => _themeByThemeId;

        public IObservable<MasterDataResponse> OnMasterDataUpdated => _onMasterDataUpdated;

        /// <summary>
        /// Delay before the next poll. UpdateAsync sets it from the feeds, and failure handling
        /// overrides it with zero or one minute.
        /// </summary>
        public TimeSpan NextInquiryInterval { get; private set; }

        /// <summary>
        /// Client time of the last successful fetch; a restarted loop uses it to wait out the rest
        /// of the interval.
        /// </summary>
        public JstClientDateTime? LastUpdatedAt { get; private set; }
        /// <summary>
        /// Client time of the last successful full fetch; once it is more than one day old, the
        /// next request is forced to be full.
        /// </summary>
        public JstClientDateTime? LastAllUpdatedAt { get; private set; }

        /// <summary>
        /// Starts every table empty, so readers see no data rather than null before the first load.
        /// The schedule-by-date index is derived from the schedules table.
        /// </summary>
        public MasterRepository(MasterCacheOperator masterCacheOperator)
        {
            _masterCacheOperator = masterCacheOperator;

            _plansById = new ReactiveProperty<IReadOnlyDictionary<PlanId, PlanMasterResponse>>(
                new Dictionary<PlanId, PlanMasterResponse>());
            // ToLookup over an empty sequence gives an empty ILookup as the starting value.
            _planFeatureMapsByPlanId = new ReactiveProperty<ILookup<PlanId, PlanFeatureMapMasterResponse>>(Enumerable.Empty<PlanFeatureMapMasterResponse>().ToLookup(x => x.PlanId));
            _adDisplayRatios = new ReactiveProperty<IReadOnlyList<AdDisplayRatioMasterResponse>>(Array.Empty<AdDisplayRatioMasterResponse>());
            _readOnlyCalendarsById = new ReactiveProperty<IReadOnlyDictionary<ReadOnlyCalendarId, ReadOnlyCalendarMasterResponse>>(
                new Dictionary<ReadOnlyCalendarId, ReadOnlyCalendarMasterResponse>());
            _readOnlySchedulesById = new ReactiveProperty<IReadOnlyDictionary<ReadOnlyScheduleId, ReadOnlyScheduleMasterResponse>>(
                new Dictionary<ReadOnlyScheduleId, ReadOnlyScheduleMasterResponse>());
            // Unlike the others, this property gets no initial value. UpdateAsync's Value == null
            // test makes sure the first load fills it.
            _stampSetContentsByStampSetId = new ReactiveProperty<IReadOnlyDictionary<StampSetId, ImmutableHashSet<StampId>>>();
            _predefinedContentUrisByType = new ReactiveProperty<IReadOnlyDictionary<PredefinedContentType, PredefinedContentUriMasterResponse>>(
                new Dictionary<PredefinedContentType, PredefinedContentUriMasterResponse>());
            _masterNotificationFeedsByCategory = new ReactiveProperty<IReadOnlyDictionary<MasterNotificationFeedCategory, MasterNotificationFeedMasterResponse>>(
                new Dictionary<MasterNotificationFeedCategory, MasterNotificationFeedMasterResponse>());
            _stampByStampId = new ReactiveProperty<IReadOnlyDictionary<StampId, StampMasterResponse>>(
                new Dictionary<StampId, StampMasterResponse>());
            _stampSetByStampSetId = new ReactiveProperty<IReadOnlyDictionary<StampSetId, StampSetMasterResponse>>(
                new Dictionary<StampSetId, StampSetMasterResponse>());
            _themeByThemeId = new ReactiveProperty<IReadOnlyDictionary<ThemeId, ThemeMasterResponse>>(
                new Dictionary<ThemeId, ThemeMasterResponse>());
            // Rebuilt each time ReadOnlySchedulesById publishes a new dictionary, so it always
            // follows the latest schedules.
            ReadOnlySchedulesByCalendarIdAndDate = ReadOnlySchedulesById
                .Select(xs =>
                {
                    // Expands each schedule over every date UserTerm yields from its start date to
                    // its end date, keyed by (calendar, date). A schedule spanning several days is
                    // therefore found under each of those dates.
                    return xs.Values
                        .SelectMany(schedule => new UserTerm(schedule.StartsAt.Date, schedule.EndsAt.Date).Select(date => (schedule, date)))
                        .ToLookup(x => (x.schedule.ReadOnlyCalendarId, x.date), x => x.schedule);
                })
                .ToReadOnlyReactiveProperty();
        }

        /// <summary>
        /// Applies cached data without any network call and does nothing when there is no cache. It
        /// neither emits OnMasterDataUpdated nor sets LastUpdatedAt.
        /// </summary>
        public async Task UpdateIfHasCacheAsync()
        {
            var initial = await _masterCacheOperator.LoadCacheOrNullAsync().ConfigureAwait(false);
            // No cache means the tables keep their current contents.
            if (initial == null) return;
            await UpdateByInitialDataAsync(initial, nameof(UpdateIfHasCacheAsync)).ConfigureAwait(false);
        }

        /// <summary>
        /// Starts the polling loop without waiting for it to finish. A call made while another call
        /// is still starting the loop returns at once and does nothing.
        /// </summary>
        public async Task RunSubscriberAsync(IUserAuthenticationProvider authenticationProvider, TimeSpan initialDelay, IProfilerSession session)
        {
            // A timeout of zero makes WaitAsync report immediately whether the lock is free,
            // instead of queueing the call.
            if (!await _runSubscriberLock.WaitAsync(0))
            {
                Logger.Info("Another RunSubscriberAsync() is running. Exit.");
                return;
            }

            try
            {
                // Cancels any earlier loop, so two loops never poll at the same time through this
                // instance.
                KillSubscriber();

                var cts = new CancellationTokenSource();
                // Disposing this handle cancels the token first, so the loop sees cancellation,
                // and then frees the source.
                _disposable.Disposable = Disposable.Create(cts, x => { x.Cancel(); x.Dispose(); });
                // The loop runs in the background. The lock is released in the finally below as
                // soon as the loop reaches its first await.
                RunSubscriberTask(cts.Token).ForgetAllowingToBeCancelled();

                // Runs until the token is cancelled or the first fetch fails four times in a row.
                async Task RunSubscriberTask(CancellationToken ct)
                {
                    MasterDataResponse initial;
                    {
                        // Starts as true so the first request of a fresh loop is full; a restart
                        // sets it to false.
                        var forceAll = true;
                        initial = await session.ProfileAsync("MasterRepository.LoadCacheOrNullAsync", () => _masterCacheOperator.LoadCacheOrNullAsync()).ConfigureAwait(false);
                        _masterCacheOperator.ClearCachedTask(); // LoadCache はこの処理１回のみの利用を想定しているが、WebAssembly が唯一複数回呼ぶケース。OGP から React App が立ち上がる際にマスター取得タスクが再利用された結果、キャッシュロードが Web(=Local Storage) の一回だけになり、起動ページが無限ループする事象を確認。よって ClearCachedTask を置いておく。
                        // A set LastUpdatedAt means an earlier loop already fetched data, so the
                        // cache is not republished. A null LastUpdatedAt with a cache present
                        // means a cold start, so the cache is applied and published first. With
                        // neither, no case matches and the loop fetches straight away.
                        switch (this.LastUpdatedAt)
                        {
                            // The cached data becomes only the merge base here, so the first
                            // request can be differential.
                            case { } lastUpdatedAt:
                                {
                                    var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
                                    forceAll = false;
                                    var elapsed = now - lastUpdatedAt;
                                    // Example: with an interval of 60 minutes and 20 minutes
                                    // elapsed since the last fetch, the loop waits 40 minutes. If
                                    // 70 minutes have elapsed, restWait is negative and polling
                                    // starts at once.
                                    var restWait = this.NextInquiryInterval - elapsed;
                                    if (restWait > TimeSpan.Zero)
                                    {
                                        Logger.Info($"Subscriber will be restarted; {nameof(this.LastUpdatedAt)} is set ({lastUpdatedAt}), {nameof(this.NextInquiryInterval)} is {this.NextInquiryInterval}. Wait {restWait}");
                                        await Task.Delay(restWait, ct);
                                    }
                                    else
                                    {
                                        Logger.Info($"Subscriber will be restarted; {nameof(this.LastUpdatedAt)} is set ({lastUpdatedAt}); {nameof(this.NextInquiryInterval)} is {this.NextInquiryInterval}. Restart immediately");
                                    }
                                    break;
                                }
                            // On a cold start with a cache, the cache is shown before any request
                            // goes out.
                            case null when initial != null:
                                {
                                    // UpdateByInitialDataAsync returns null for a cache without
                                    // plans. initial then becomes null and the loop's first
                                    // request is full.
                                    initial = await session.ProfileAsync("MasterRepository.Update", () => UpdateByInitialDataAsync(initial, nameof(RunSubscriberAsync))).ConfigureAwait(false);
                                    if (initial != null)
                                    {
                                        session.Profile("MasterRepository.OnNext", () => _onMasterDataUpdated.OnNext(initial));
                                        // The optional delay only applies after cached data was
                                        // published, to hold off the first network request.
                                        if (initialDelay > TimeSpan.Zero)
                                        {
                                            await Task.Delay(initialDelay, ct);
                                        }
                                    }
                                    break;
                                }
                        }

                        // previous is both the merge base for differential responses and the
                        // reference UpdateAsync compares with to skip unchanged tables. Null means
                        // no usable base, which forces a full request.
                        MasterDataResponse previous = initial;
                        // Counts consecutive failures and picks the retry policy in the catch
                        // blocks; it resets to zero after any success.
                        var currentFailCount = 0;
                        NextInquiryInterval = _defaultInquiryInterval;
                        while (!ct.IsCancellationRequested)
                        {
                            // Dropping the merge base turns the next request into a full fetch
                            // whose result replaces every table.
                            if (_forceReloadTrigger.Value)
                            {
                                previous = null;
                                _forceReloadTrigger.Value = false;
                            }

                            try
                            {
                                try
                                {
                                    var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
                                    // Example: if the last full fetch was 25 hours ago, this
                                    // attempt asks for everything even when a merge base exists.
                                    if (this.LastAllUpdatedAt is { } latestFullFetchAt)
                                    {
                                        var elapsed = now - latestFullFetchAt;
                                        if (elapsed > TimeSpan.FromDays(1)) // 今のところ 1 日の差分でマスター全取得しとくかで OK っぽい
                                        {
                                            forceAll = true;
                                        }
                                    }

                                    var apiClient = new GarvivikApiClient(authenticationProvider, null);
                                    // A full fetch is also requested whenever there is no merge
                                    // base, because a differential response alone would leave
                                    // tables unfilled.
                                    var request = new GetMasterDataRequest { ForceAll = forceAll || previous == null };
                                    var response = await apiClient.Application.GetMasterDataAsync(request);

                                    // In a differential response, a null Plans array means the
                                    // plans have not changed, so only a present but empty array
                                    // counts as bad data. Setting forceAll before the throw makes
                                    // the failure handling treat this as a failed full fetch.
                                    if (response.Plans != null && response.Plans.IsEmpty())
                                    {
                                        ProblemReport.Send(ProblemReportCategory.MasterData, $"サーバーから 0 件の PlanMaster が取得されました。 ForceAll: {request.ForceAll}");
                                        forceAll = true;
                                        // 全取得を要求したにも関わらずデータが空の場合例外扱い
                                        throw new InvalidOperationException("不完全なマスタが取得されました。");
                                    }

                                    // Captured before previous is replaced, so UpdateAsync can
                                    // compare the new arrays with the ones that were published.
                                    var previousResponse = previous;
                                    // Fields absent from a differential response keep the same
                                    // array references as the previous snapshot, and UpdateAsync
                                    // skips those tables.
                                    var mergedResponse = MergeResponse(previous, response);

                                    // Checks the merged plans, which are what gets published, in
                                    // the same way as the raw response above.
                                    if (response.Plans != null && mergedResponse.Plans.IsEmpty())
                                    {
                                        ProblemReport.Send(ProblemReportCategory.MasterData, $"マスタのマージを行った結果、PlanMaster が 0 件になりました。 ForceAll: {request.ForceAll}, ResponseCount: {response.Plans?.Length.ToString() ?? "(null)"}, PreviousCount: {previousResponse?.Plans?.Length.ToString() ?? "(null)"}");
                                        forceAll = true;
                                        // 全取得を要求したにも関わらずデータが空の場合例外扱い
                                        throw new InvalidOperationException("マスタのマージ結果が不完全です。");
                                    }

                                    // Exceptions here, such as ToDictionary meeting a duplicate
                                    // key, land in the catch blocks below like a failed request.
                                    await UpdateAsync(mergedResponse, previousResponse).ConfigureAwait(false);

                                    // Subscribers get the full merged snapshot, not the partial
                                    // server response.
                                    _onMasterDataUpdated.OnNext(mergedResponse);
                                    previous = mergedResponse;

                                    // The returned value reports the saved size, which the log
                                    // below shows in KiB.
                                    var _ = await _masterCacheOperator.SaveCacheAsync(previous).ConfigureAwait(false);

                                    var now2 = GarvivikApplication.Current.Clock.Now().ClientDateTime;
                                    this.LastUpdatedAt = now2;

                                    // A differential success leaves LastAllUpdatedAt unchanged, so
                                    // the one-day rule keeps counting from the last full fetch.
                                    if (forceAll) this.LastAllUpdatedAt = now2;

                                    Logger.Info($"マスタ取得更新完了 (ForceAll = {forceAll}; 次回取得: {NextInquiryInterval.TotalMinutes} 分後): {_.Bytes / 1024.0:N} KiB");
                                    currentFailCount = 0;

                                    // Subsequent requests are differential until the one-day rule,
                                    // a failure or the reload trigger forces a full one.
                                    forceAll = false;
                                }
                                catch (Exception ex) when (previous == null)
                                {
                                    // With no data to fall back on, the loop retries at once. With
                                    // counts 0, 1 and 2 it retries immediately; at count 3, the
                                    // fourth failure in a row, it stops.
                                    if (currentFailCount < 3)
                                    {
                                        NextInquiryInterval = TimeSpan.Zero;
                                        var appendCount = currentFailCount >= 1 ? $" {currentFailCount + 1} 回連続して" : "";
                                        Logger.Warn($"初回マスタの取得に{appendCount}失敗したので即座に再取得します: {ex}");
                                    }
                                    else
                                    {
                                        // The loop ends here, and subscribers receive the
                                        // exception through OnError.
                                        Logger.Error(ex, $"{currentFailCount + 1} 回連続して初回マスタの取得に失敗 (もうどうしようもないです…)");
                                        _onMasterDataUpdated.OnError(ex);
                                        return;
                                    }
                                    currentFailCount++;
                                }
                                catch (Exception ex)
                                {
                                    // A second or later failure in a row while data exists
                                    // schedules a full fetch one minute later.
                                    if (currentFailCount >= 1)
                                    {
                                        NextInquiryInterval = TimeSpan.FromMinutes(1.0);
                                        Logger.Warn($"マスタの取得に {currentFailCount + 1} 回連続して失敗したので {NextInquiryInterval.TotalMinutes} 分後に全取得します: {ex}");
                                        forceAll = true;
                                    }
                                    else if (forceAll)
                                    {
                                        // The failed attempt was a full fetch. If the data still
                                        // held has no plans, nothing is republished and the loop
                                        // waits the default interval.
                                        if (previous.Plans != null && previous.Plans.IsEmpty())
                                        {
                                            ProblemReport.Send(ProblemReportCategory.MasterData, "マスター取得失敗時のフォールバック先 PlanMaster が 0 件です。");
                                            NextInquiryInterval = _defaultInquiryInterval;
                                            Logger.Warn($"マスタの取得およびフォールバックに失敗 (次回取得: {NextInquiryInterval.TotalMinutes} 分後): {ex}");
                                        }
                                        else
                                        {
                                            // Passing null as the previous snapshot rebuilds and
                                            // republishes every non-null table from the last good
                                            // data and recomputes NextInquiryInterval from its
                                            // feeds. forceAll stays true, so the next attempt is
                                            // full again.
                                            await UpdateAsync(previous, null).ConfigureAwait(false);
                                            _onMasterDataUpdated.OnNext(previous); // 失敗したとしても前回のマスタを流しておく
                                            Logger.Warn($"マスタの取得に失敗 (ローカル キャッシュを利用; 次回取得: {NextInquiryInterval.TotalMinutes} 分後): {ex}");
                                        }
                                    }
                                    else
                                    {
                                        // A single failed differential fetch keeps the current
                                        // data and simply waits the default interval.
                                        NextInquiryInterval = _defaultInquiryInterval;
                                        Logger.Warn($"マスタの取得に失敗 (次回取得: {NextInquiryInterval.TotalMinutes} 分後): {ex}");
                                    }
                                    currentFailCount++;
                                }
                            }
                            finally
                            {
                                try
                                {
                                    // Ends the wait when the interval passes or when the reload
                                    // trigger turns true, whichever comes first. Cancellation
                                    // makes the loop condition false.
                                    await Task.WhenAny(
                                        Task.Delay(NextInquiryInterval, ct),
                                        _forceReloadTrigger.FirstOrDefaultAsync(x => x).Where(x => x).ToTask(ct));
                                }
                                catch (TaskCanceledException)
                                {
                                }
                            }
                        }

                        // Reached only when the loop exits through cancellation, not through the
                        // OnError return.
                        _onMasterDataUpdated.OnCompleted();
                    }
                }
            }
            finally
            {
                _runSubscriberLock.Release();
            }
        }

        /// <summary>
        /// Setting the SerialDisposable to null disposes the stored handle, which cancels the
        /// running loop's token.
        /// </summary>
        public void KillSubscriber()
        {
            _disposable.Disposable = null;
        }

        /// <summary>
        /// Builds the snapshot that results from applying a server response to the data already
        /// held. A null field in theirs means the field has not changed, so mine's array is kept by
        /// reference.
        /// </summary>
        static MasterDataResponse MergeResponse(MasterDataResponse mine, MasterDataResponse theirs)
        {
            // Without a base, the response itself is the full snapshot.
            if (mine == null) return theirs;

            // Notification feeds are merged rather than replaced. All feeds are sorted newest
            // first and the first per category is kept. Example: mine has category A at t1 and
            // theirs has A at t2 later than t1, so only the t2 feed remains; categories present
            // only in mine survive.
            return new MasterDataResponse()
            {
                Plans = theirs.Plans ?? mine.Plans,
                PlanFeatureMaps = theirs.PlanFeatureMaps ?? mine.PlanFeatureMaps,
                AdDisplayRatios = theirs.AdDisplayRatios ?? mine.AdDisplayRatios,
                ReadOnlyCalendars = theirs.ReadOnlyCalendars ?? mine.ReadOnlyCalendars,
                ReadOnlySchedules = theirs.ReadOnlySchedules ?? mine.ReadOnlySchedules,
                StampSetContents = theirs.StampSetContents ?? mine.StampSetContents,
                PredefinedContentUris = theirs.PredefinedContentUris ?? mine.PredefinedContentUris,
                MasterNotificationFeeds = theirs.MasterNotificationFeeds == null
                    ? mine.MasterNotificationFeeds
                    : (mine.MasterNotificationFeeds ?? Array.Empty<MasterNotificationFeedMasterResponse>()).Concat(theirs.MasterNotificationFeeds).OrderByDescending(x => x.Timestamp)
                        .GroupBy(x => x.Category, (_, xs) => xs.First())
                        .ToArray(),
                Stamps = theirs.Stamps ?? mine.Stamps,
                StampSets = theirs.StampSets ?? mine.StampSets,
                Themes = theirs.Themes ?? mine.Themes,
            };
        }

        /// <summary>
        /// Applies a cached or initial snapshot only if it contains at least one plan; otherwise it
        /// reports the problem and returns null so callers treat it as no data.
        /// </summary>
        async Task<MasterDataResponse> UpdateByInitialDataAsync(MasterDataResponse initial, string phase)
        {
            // An empty or missing plan list marks the cache as unusable, and none of its tables
            // are applied.
            if (initial.Plans == null || initial.Plans.IsEmpty())
            {
                ProblemReport.Send(ProblemReportCategory.MasterData, $"キャッシュされたデータが不完全なため破棄します。 {phase}, PlanCount: {initial.Plans?.Length.ToString() ?? "(null)"}");
                return null;
            }
            // A null previous snapshot makes UpdateAsync rebuild every non-null table.
            await UpdateAsync(initial, null).ConfigureAwait(false);
            return initial;
        }

        /// <summary>
        /// Republishes each table on the thread pool in parallel and completes when all are done. A
        /// table is rebuilt only when its array is present and either differs by reference from
        /// previous's or the property holds null, so unchanged tables keep their instance and do
        /// not notify subscribers.
        /// </summary>
        Task UpdateAsync(MasterDataResponse current, MasterDataResponse previous)
        {
            return Task.WhenAll(
                Task.Run(() =>
                {
                    // ToDictionary throws on a duplicate PlanId, and WhenAll passes that exception
                    // to the awaiting caller; the other tables below behave the same way.
                    if (current.Plans != null && (current.Plans != previous?.Plans || this._plansById.Value == null))
                    {
                        this._plansById.Value = current.Plans.ToDictionary(x => x.PlanId);
                    }
                }),
                Task.Run(() =>
                {
                    if (current.PlanFeatureMaps != null && (current.PlanFeatureMaps != previous?.PlanFeatureMaps || this._planFeatureMapsByPlanId.Value == null))
                    {
                        this._planFeatureMapsByPlanId.Value = current.PlanFeatureMaps.ToLookup(x => x.PlanId);
                    }
                }),
                Task.Run(() =>
                {
                    if (current.AdDisplayRatios != null && (current.AdDisplayRatios != previous?.AdDisplayRatios || this._adDisplayRatios.Value == null))
                    {
                        this._adDisplayRatios.Value = current.AdDisplayRatios;
                    }
                }),
                Task.Run(() =>
                {
                    if (current.ReadOnlyCalendars != null && (current.ReadOnlyCalendars != previous?.ReadOnlyCalendars || this._readOnlyCalendarsById.Value == null))
                    {
                        this._readOnlyCalendarsById.Value = current.ReadOnlyCalendars.ToDictionary(x => x.ReadOnlyCalendarId);
                    }
                }),
                Task.Run(() =>
                {
                    if (current.ReadOnlySchedules != null && (current.ReadOnlySchedules != previous?.ReadOnlySchedules || this._readOnlySchedulesById.Value == null))
                    {
                        this._readOnlySchedulesById.Value = current.ReadOnlySchedules.ToDictionary(x => x.ReadOnlyScheduleId);
                    }
                }),
                Task.Run(() =>
                {
                    if (current.StampSetContents != null && (current.StampSetContents != previous?.StampSetContents || this._stampSetContentsByStampSetId.Value == null))
                    {
                        this._stampSetContentsByStampSetId.Value = current.StampSetContents
                            .GroupBy(x => x.StampSetId, (k, xs) => (stampSetId: k, stampIds: xs.Select(x => x.StampId).ToImmutableHashSet()))
                            .ToDictionary(x => x.stampSetId, x => x.stampIds);
                    }
                }),
                Task.Run(() =>
                {
                    // This table is rebuilt when it is null or empty, since its test uses the
                    // count rather than a null check.
                    if (current.PredefinedContentUris != null && (current.PredefinedContentUris != previous?.PredefinedContentUris || (this._predefinedContentUrisByType.Value?.Count ?? 0) <= 0))
                    {
                        // Keyed by content type through ToDistinctedDictionary, instead of
                        // ToDictionary as used for most tables.
                        this._predefinedContentUrisByType.Value = current.PredefinedContentUris.ToDistinctedDictionary(x => x.ContentType, x => x);
                    }
                }),
                Task.Run(() =>
                {
                    // Sorted newest first before being keyed by category.
                    if (current.MasterNotificationFeeds != null && (current.MasterNotificationFeeds != previous?.MasterNotificationFeeds || this._masterNotificationFeedsByCategory.Value == null))
                    {
                        this._masterNotificationFeedsByCategory.Value = current.MasterNotificationFeeds.OrderByDescending(x => x.Timestamp).ToDistinctedDictionary(x => x.Category);
                    }
                }),
                Task.Run(() =>
                {
                    // Takes the smallest InquiryIntervalMinutes across all feeds. Example: feeds
                    // with 30 and 15 give 15 minutes. With no feeds, Min over the nullable values
                    // is null and the default hour applies.
                    var min = (current.MasterNotificationFeeds ?? Array.Empty<MasterNotificationFeedMasterResponse>()).Select(x => x.InquiryIntervalMinutes).Cast<int?>().Min().Select(x => TimeSpan.FromMinutes(x));
                    NextInquiryInterval = min ?? _defaultInquiryInterval;
                }),
                Task.Run(() =>
                {
                    if (current.Stamps != null && (current.Stamps != previous?.Stamps || this._stampByStampId.Value == null))
                    {
                        this._stampByStampId.Value = current.Stamps.ToDictionary(x => x.StampId);
                        // Asset refresh happens only when the stamp array changed, and it compares
                        // the new stamps with the old ones.
                        RefreshStampAssets(current.Stamps, previous?.Stamps);
                    }
                }),
                Task.Run(() =>
                {
                    if (current.StampSets != null && (current.StampSets != previous?.StampSets || this._stampSetByStampSetId.Value == null))
                    {
                        this._stampSetByStampSetId.Value = current.StampSets.ToDictionary(x => x.StampSetId);
                        RefreshStampSetAssets(current.StampSets, previous?.StampSets);
                    }
                }),
                Task.Run(() =>
                {
                    if (current.Themes != null && (current.Themes != previous?.Themes || this._themeByThemeId.Value == null))
                    {
                        this._themeByThemeId.Value = current.Themes.ToDictionary(x => x.ThemeId);
                        RefreshThemeAssets(current.Themes, previous?.Themes);
                    }
                })
            );
        }

        /// <summary>
        /// Refreshes the assets of themes whose AssetVersion changed between the previous and newer
        /// arrays. The theme in use is downloaded and installed again, and for any other theme only
        /// its cached package is deleted.
        /// </summary>
        void RefreshThemeAssets(ThemeMasterResponse[] newer, ThemeMasterResponse[] previous)
        {
            // With no previous array, for example on a first load, there is nothing to compare, so
            // no assets are touched.
            if (previous?.IsEmpty() ?? true) return;

            // Read once before the background work starts, so every target is compared with the
            // same theme.
            var currentId = GarvivikApplication.Current.Theme.Current.Id;

            // The comparer treats two themes as equal when they share an id but differ in
            // AssetVersion. The constant hash sends every pair to that test. Intersect yields
            // items from newer, so targets carry the new version: previous T at v1 and newer T at
            // v2 yields T at v2.
            var refreshTargets = newer
                .Intersect(previous, new AdHocEqualityComparer<ThemeMasterResponse>(
                    (x, y) => x.ThemeId == y.ThemeId && x.AssetVersion != y.AssetVersion,
                    _ => 0))
                .ToArray();

            // No version changes means no background work is started.
            if (!refreshTargets.Any()) return;

            // Runs detached; the master update does not wait for downloads or installs.
            Task.Run(async () =>
            {
                foreach (var target in refreshTargets)
                {
                    var packageId = new PackageId(target.ThemeId);
                    // Any theme other than the one in use only has its cached package removed,
                    // with isCacheDeleteOnly set to true.
                    if (target.ThemeId != currentId)
                    {
                        // 非採用のテーマ素材とバージョンをすでに取得していても破棄する。
                        // 今後設定しなくなった → 容量が削減されるとみなす。
                        GarvivikApplication.Current.PackageManager.DeleteOldPackageCache(packageId, target.AssetVersion, isCacheDeleteOnly: true);
                    }
                    else
                    {
                        // 採用中だったら直ちにダウンロードして反映させる。
                        var temp = GarvivikApplication.Current.Directories.Temp.ChildDirectory("ThemeShop").EnsureCreated();
                        // Downloads the new asset version into a ThemeShop folder under the
                        // temporary directory, which EnsureCreated makes sure exists.
                        var file = await GarvivikApplication.Current.PackageManager.DownloadPackageAsync(temp, target.ThemeId, target.AssetVersion);
                        // 素材切り替え → ダウンロード → 上書き、を高速に行ったとき用に、
                        // 前もってキャッシュを消しておく (インストールが必ずしも素材切り替え作業中でない可能性がある為)。
                        GarvivikApplication.Current.PackageManager.DeleteOldPackageCache(packageId, target.AssetVersion, isCacheDeleteOnly: false);
                        // The old cache was already removed just above; the theme in use is loaded at once.
                        GarvivikApplication.Current.PackageManager.Install(file, packageId, target.AssetVersion);
                    }
                }
            }).Forget();
        }

        /// <summary>
        /// Applies the same id-match and version-change test as the theme refresh, then updates
        /// each changed stamp's asset in turn on a detached task.
        /// </summary>
        private void RefreshStampAssets(StampMasterResponse[] newer, StampMasterResponse[] previous)
        {
            if (previous?.IsEmpty() ?? true) return;

            // Example: previous stamp S at version 3 and newer S at version 4 makes S at version 4
            // a target; stamps whose versions match are skipped.
            var refreshTargets = newer
                .Intersect(previous, new AdHocEqualityComparer<StampMasterResponse>(
                    (x, y) => x.StampId == y.StampId && x.AssetVersion != y.AssetVersion,
                    _ => 0))
                .ToArray();

            if (!refreshTargets.Any()) return;

            Task.Run(async () =>
            {
                foreach (var target in refreshTargets)
                {
                    await GarvivikStamp.UpdateAsset(target.StampId, target.AssetVersion);
                }
            }).Forget();
        }

        /// <summary>
        /// Applies the same version-change test to stamp sets and updates their assets one after
        /// another in the background.
        /// </summary>
        private void RefreshStampSetAssets(StampSetMasterResponse[] newer, StampSetMasterResponse[] previous)
        {
            if (previous?.IsEmpty() ?? true) return;

            var refreshTargets = newer
                .Intersect(previous, new AdHocEqualityComparer<StampSetMasterResponse>(
                    (x, y) => x.StampSetId == y.StampSetId && x.AssetVersion != y.AssetVersion,
                    _ => 0))
                .ToArray();

            if (!refreshTargets.Any()) return;

            Task.Run(async () =>
            {
                foreach (var target in refreshTargets)
                {
                    await GarvivikStampSet.UpdateAssets(target.StampSetId, target.AssetVersion);
                }
            }).Forget();
        }

        /// <summary>
        /// Cancels the polling loop first, then releases the reactive tables and the reload
        /// trigger.
        /// </summary>
        public void Dispose()
        {
            // Disposing the SerialDisposable cancels the running loop's token, so the loop stops
            // polling.
            _disposable.Dispose();
            _plansById.Dispose();
            _planFeatureMapsByPlanId.Dispose();
            _adDisplayRatios.Dispose();
            _readOnlyCalendarsById.Dispose();
            _readOnlySchedulesById.Dispose();
            _stampSetContentsByStampSetId.Dispose();
            _predefinedContentUrisByType.Dispose();
            _masterNotificationFeedsByCategory.Dispose();
            _forceReloadTrigger.Dispose();
            _stampByStampId.Dispose();
            _stampSetByStampSetId.Dispose();
            _themeByThemeId.Dispose();
        }
    }
}
