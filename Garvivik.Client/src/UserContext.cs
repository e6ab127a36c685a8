/*
 * Holds the first stored user's account data for the client and hands out per-user state objects
 * built from local repositories. Construction starts a background load of the user record, and
 * each getter that needs the user id blocks on that load. Each getter then builds its object once
 * under a shared lock and caches it in a field. Refresh reloads the user and device records and
 * pushes new values into whichever cached objects already exist. UserPlanStatus picks the current
 * plan from stored plan statuses, and a static pending flag set during outbound sync becomes a
 * one-shot expiration notification on its next Refresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Reactive;
using Garvivik.Client.Repositories;
using Garvivik.Client.Stamps;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Responses.Commerce;
using Garvivik.Shared.Responses.Synchronization;
using Garvivik.Shared.Serialization;
using Realms;

namespace Garvivik.Client
{
    /// <summary>
    /// 端末を使用するユーザを提供します。
    /// </summary>
    public sealed class DefaultUserContext : IUserContext, IUserAuthenticationProvider, IDisposable
    {
        /// <summary>
        /// Resolves to the stored user record and is replaced by a completed task on Refresh.
        /// Reading Result blocks until the load finishes. If the load threw, for example because no
        /// user is stored, Result rethrows the error wrapped in an AggregateException on every
        /// later read.
        /// </summary>
        [NotNull, ItemNotNull]
        private Task<UserData> _user;

        /// <summary>
        /// Device record, read on first access to Value, which only GetUserAuthentication performs;
        /// Refresh swaps in a Lazy holding a record it has already read.
        /// </summary>
        [NotNull, ItemNotNull]
        private Lazy<UserClientData> _userClient;

        /// <summary>
        /// Volatile so the unlocked first check in each getter sees an object fully published by
        /// another thread. Each field starts null and is set at most once, by its getter under
        /// _lockObject; _userAuthentication is the exception, because Refresh clears it.
        /// </summary>
        private volatile UserAuthentication _userAuthentication;
        private volatile ReactiveProperty<RegistrationType> _registrationType;
        private volatile ReactiveProperty<bool> _userIsAdHidden;
        private volatile ReadOnlyReactiveProperty<bool> _isAdHidden;
        /// <summary>
        /// Not volatile: it is written only under _lockObject by IsPasscodeEnabled and read by
        /// Refresh, which changes its Value instead of replacing it.
        /// </summary>
        private          ReactiveProperty<bool> _isPasscodeSet;
        private volatile IReadOnlyReactiveProperty<bool> _isPasscodeEnabled;
        private volatile UserPlanStatus _planStatus;
        private volatile UserStampSetStatus _stampSetStatus;
        private volatile UserThemeStatus _themeStatus;
        private volatile GarvivikStampSetCollection _stampSets;
        private UserSpecialObjectIds? _specialObjectIds;
        private volatile UserPreference _userPreference;
        private volatile UserAppPreference _userAppPreference;
        private volatile UserClientPreference _userClientPreference;
        private volatile DefaultReminders _defaultReminders;
        private volatile DailyReminderPreference _dailyReminderPreference;
        private volatile DefaultCalendarLabelDefinitionPreference _defaultCalendarLabelDefinitionPreference;
        /// <summary>
        /// One monitor shared by every lazy getter and GetUserAuthentication, so creation of the
        /// different cached objects is serialized.
        /// </summary>
        private readonly object _lockObject = new object();

        /// <summary>
        /// ユーザ ID を取得します。
        /// </summary>
        public UserId UserId => _user.Result.UserId;

        /// <summary>
        /// ユーザ端末 ID を取得します。
        /// </summary>
        public UserClientId UserClientId { get; private set; }

        /// <summary>
        /// メールアドレスを取得します。
        /// </summary>
        public string EmailAddress => _user.Result.EmailAddress;

        /// <summary>
        /// 会員種別を取得します。
        /// </summary>
        public IReadOnlyReactiveProperty<RegistrationType> RegistrationType
        {
            // Double-checked creation. The unlocked check serves the common cached case. The user
            // record is read before taking the lock, so a slow first load does not hold
            // _lockObject while blocking. The second check discards the value when another thread
            // created the property first. Refresh later sets Value on this same instance, so
            // subscribers keep receiving changes.
            get
            {
                if (_registrationType != null)
                    return _registrationType;

                var registrationType = _user.Result.RegistrationType;

                lock (_lockObject)
                {
                    if (_registrationType != null)
                        return _registrationType;

                    _registrationType = new ReactiveProperty<RegistrationType>(registrationType);
                }

                return _registrationType;
            }
        }

        /// <summary>
        /// ユーザが広告を非表示にしているか。
        /// </summary>
        public IReadOnlyReactiveProperty<bool> UserIsAdHidden
        {
            // Holds only the account's own ad flag; IsAdHidden combines it with the plan.
            get
            {
                if (_userIsAdHidden != null)
                    return _userIsAdHidden;

                var userIsAdHidden = _user.Result.IsAdHidden;

                lock (_lockObject)
                {
                    if (_userIsAdHidden != null)
                        return _userIsAdHidden;

                    _userIsAdHidden = new ReactiveProperty<bool>(userIsAdHidden);
                }

                return _userIsAdHidden;
            }
        }

        /// <summary>
        /// 広告が非表示状態かを返します。
        /// </summary>
        public IReadOnlyReactiveProperty<bool> IsAdHidden
        {
            // Both inputs are fetched before locking, so PlanStatus runs its database Refresh
            // outside this lock even though its getter takes the same monitor.
            get
            {
                if (_isAdHidden != null)
                    return _isAdHidden;

                var userIsAdHidden = UserIsAdHidden;
                var currentPlan = PlanStatus.CurrentPlan;

                lock (_lockObject)
                {
                    if (_isAdHidden != null)
                        return _isAdHidden;

                    // True when either the account flag or the current plan removes ads,
                    // recomputed whenever either source emits. Example: flag false with a plan
                    // enabling RemoveAds gives true. If the plan later changes to one without that
                    // feature, the result drops back to false.
                    _isAdHidden = userIsAdHidden
                        .CombineLatest(
                            currentPlan,
                            (x, plan) => x || plan.IsEnabled(PlanFeature.RemoveAds))
                        .ToReadOnlyReactiveProperty();
                }

                return _isAdHidden;
            }
        }

        /// <summary>
        /// ユーザがアプリケーションロックを設定しているかを返します。
        /// </summary>
        public IReadOnlyReactiveProperty<bool> IsPasscodeEnabled
        {
            get
            {
                if (_isPasscodeEnabled != null)
                    return _isPasscodeEnabled;

                // Any non-null stored passcode string counts as set; the value is read before
                // locking.
                var isPasscodeSet =
                    GarvivikApplication.Current.PreferencesStorage.GetString(PreferencesStorage.Key.Passcode) != null;
                var currentPlan = PlanStatus.CurrentPlan;

                lock (_lockObject)
                {
                    if (_isPasscodeEnabled != null)
                        return _isPasscodeEnabled;

                    // Kept as its own property so Refresh can re-read storage and push the new
                    // value; it is created here only on first use.
                    if (_isPasscodeSet == null)
                        _isPasscodeSet = new ReactiveProperty<bool>(isPasscodeSet);

                    // Enabled only when a passcode is stored and the plan also allows it. The plan
                    // allows it if it includes PasscodeLock or if a previous plan for expiration
                    // guidance is recorded. SetOutboundSyncResult stores that record when the sync
                    // response asks for the expiration process. The storage lookup runs at each
                    // recomputation, so it reflects storage as of the last emission of either
                    // source.
                    _isPasscodeEnabled = _isPasscodeSet
                        .CombineLatest(
                            currentPlan,
                            (x, y) => x
                                      && (y.IsEnabled(PlanFeature.PasscodeLock)
                                          || PreferencesStorage.GetPreviousPlanForExpirationGuidance(GarvivikApplication.Current.PreferencesStorage) != null))
                        .ToReadOnlyReactiveProperty();
                }

                return _isPasscodeEnabled;
            }
        }

        /// <summary>
        /// プラン状態を取得します。
        /// </summary>
        public UserPlanStatus PlanStatus
        {
            // Reading UserId may block on the user load, so it happens before locking. The new
            // status is loaded from the database by Refresh before it is published.
            get
            {
                if (_planStatus != null)
                    return _planStatus;

                var userId = UserId;

                lock (_lockObject)
                {
                    if (_planStatus != null)
                        return _planStatus;

                    _planStatus = new UserPlanStatus(userId).Refresh();
                }

                return _planStatus;
            }
        }

        /// <summary>
        /// スタンプセット状態を取得します。
        /// </summary>
        public UserStampSetStatus StampSetStatus
        {
            // StampSets is built from this object's Statuses, so the collection getter creates and
            // loads this first.
            get
            {
                if (_stampSetStatus != null)
                    return _stampSetStatus;

                var userId = UserId;

                lock (_lockObject)
                {
                    if (_stampSetStatus != null)
                        return _stampSetStatus;

                    _stampSetStatus = new UserStampSetStatus(userId).Refresh();
                }

                return _stampSetStatus;
            }
        }

        /// <summary>
        /// テーマ状態を取得します。
        /// </summary>
        public UserThemeStatus ThemeStatus
        {
            // Needs both ids: its refresh takes the device id, and Refresh passes the id again
            // after it may have changed.
            get
            {
                if (_themeStatus != null)
                    return _themeStatus;

                var userId = UserId;
                var userClientId = UserClientId;

                lock (_lockObject)
                {
                    if (_themeStatus != null)
                        return _themeStatus;

                    _themeStatus = new UserThemeStatus(userId).Refresh(userClientId);
                }

                return _themeStatus;
            }
        }

        /// <summary>
        /// スタンプ＆シール集合情報を取得します。
        /// </summary>
        public GarvivikStampSetCollection StampSets
        {
            // Reading StampSetStatus first may create it, which takes _lockObject on its own. The
            // collection is then built from the statuses as loaded at that moment.
            get
            {
                if (_stampSets != null)
                    return _stampSets;

                var userId         = UserId;
                var stampSetStatus = StampSetStatus;

                lock (_lockObject)
                {
                    if (_stampSets != null)
                        return _stampSets;

                    _stampSets = new GarvivikStampSetCollection(userId).Refresh(stampSetStatus.Statuses);
                }

                return _stampSets;
            }
        }

        /// <summary>
        /// 特殊スタンプ・特殊シールの ID 一覧を取得します。
        /// </summary>
        public UserSpecialObjectIds SpecialObjectIds
        {
            // Cached in a nullable struct rather than a volatile reference. The repository is
            // opened inside the lock and disposed before the lock is released. Refresh does not
            // reload these ids.
            get
            {
                if (_specialObjectIds != null)
                    return _specialObjectIds.Value;

                var userId = UserId;

                lock (_lockObject)
                {
                    if (_specialObjectIds != null)
                        return _specialObjectIds.Value;

                    using var repo = Repositories.DbRepositories.UserContext();

                    _specialObjectIds = new UserSpecialObjectIds(
                        repo.GetSpecialObjectReferences(userId));
                }

                return _specialObjectIds.Value;
            }
        }

        /// <summary>
        /// プリファレンスを取得します。
        /// </summary>
        public UserPreference UserPreference {
            // Follows the same pattern: user id read outside the lock, the object built and
            // refreshed once inside it, and later refreshed in place by Refresh.
            get {
                if (_userPreference != null)
                    return _userPreference;

                var userId = UserId;

                lock (_lockObject) {
                    if (_userPreference != null)
                        return _userPreference;

                    _userPreference = new UserPreference(userId).Refresh();
                }

                return _userPreference;
            }
        }

        /// <summary>
        /// アプリプリファレンスを取得します。
        /// </summary>
        public UserAppPreference UserAppPreference {
            get {
                if (_userAppPreference != null)
                    return _userAppPreference;

                var userId = UserId;

                lock (_lockObject) {
                    if (_userAppPreference != null)
                        return _userAppPreference;

                    _userAppPreference = new UserAppPreference(userId).Refresh();
                }

                return _userAppPreference;
            }
        }

        /// <summary>
        /// 端末プリファレンスを取得します。
        /// </summary>
        public UserClientPreference UserClientPreference {
            // Keyed by the device id instead of the user id, so the first read does not wait on
            // the user load.
            get {
                if (_userClientPreference != null)
                    return _userClientPreference;

                var userClientId = UserClientId;

                lock (_lockObject) {
                    if (_userClientPreference != null)
                        return _userClientPreference;

                    _userClientPreference = new UserClientPreference().Refresh(userClientId);
                }

                return _userClientPreference;
            }
        }

        /// <summary>
        /// デフォルトリマインダーを取得します。
        /// </summary>
        public DefaultReminders DefaultReminders {
            get {
                if (_defaultReminders != null)
                    return _defaultReminders;

                var userId = UserId;

                lock (_lockObject) {
                    if (_defaultReminders != null)
                        return _defaultReminders;

                    _defaultReminders = new DefaultReminders(userId).Refresh();
                }

                return _defaultReminders;

            }
        }

        /// <summary>
        /// 「毎日の記録」プリファレンスを取得します。
        /// </summary>
        public DailyReminderPreference DailyReminderPreference
        {
            // Unlike the other getters, this one reads UserId inside the lock, so a first call can
            // hold _lockObject while the user load finishes.
            get
            {
                if (_dailyReminderPreference != null)
                    return _dailyReminderPreference;

                lock (_lockObject)
                {
                    if (_dailyReminderPreference != null)
                        return _dailyReminderPreference;

                    _dailyReminderPreference = new DailyReminderPreference(UserId).Refresh();
                }

                return _dailyReminderPreference;
            }
        }

        /// <summary>
        /// カレンダーデフォルトラベル定義情報を取得します。
        /// </summary>
        public DefaultCalendarLabelDefinitionPreference DefaultCalendarLabelDefinitionPreference {
            get {
                if (_defaultCalendarLabelDefinitionPreference != null)
                    return _defaultCalendarLabelDefinitionPreference;

                var userId = UserId;

                lock (_lockObject) {
                    if (_defaultCalendarLabelDefinitionPreference != null)
                        return _defaultCalendarLabelDefinitionPreference;

                    _defaultCalendarLabelDefinitionPreference = new DefaultCalendarLabelDefinitionPreference(userId).Refresh();
                }

                return _defaultCalendarLabelDefinitionPreference;
            }
        }

        /// <summary>
        /// Returns without waiting for the database. The user record loads on a thread-pool task,
        /// and the device record loads on first authentication. A missing user therefore surfaces
        /// only when a member first reads _user.Result.
        /// </summary>
        internal DefaultUserContext(IProfilerSession? parentSession)
        {
            using var session = parentSession?.CreateChildSession("CreateUserContext", ProfilerCategory.Logics);

            Logger.Info("DefaultUserContext を初期化します。");

            // The device id is resolved synchronously, so UserClientId is set before any getter
            // can run.
            UserClientId = session.Profile("GetValidUserClientId", () => GarvivikApplication.Current.GetValidUserClientId());

            using (session?.Profile("CreatePrefetchTask", ProfilerCategory.Logics))
            {
                _user = Task.Run(() =>
                {
                    using var repo = Repositories.DbRepositories.UserContext();

                    var user = repo.GetFirstUserOrNull();

                    // Thrown inside the task, so it is stored in _user and rethrown, wrapped, each
                    // time Result is read.
                    if (user == null)
                        throw new UserContextInitializationException("DefaultUserContext をご用意できませんでした: ユーザーが見つかりません。");

                    return user;
                });

                _userClient = new Lazy<UserClientData>(
                    () =>
                    {
                        using var repo = Repositories.DbRepositories.UserContext();
                        // Uses UserClientId as it is when Value is first read, not as it was at
                        // construction.
                        return repo.GetUserClient(UserClientId);
                    });
            }

            Logger.Info("DefaultUserContext をご用意しました。");
        }

        /// <summary>
        /// Takes a user load already started elsewhere; if that load yields null, the first stored
        /// user is used instead.
        /// </summary>
        public DefaultUserContext([NotNull] Task<UserData> prefetchTask, IProfilerSession? parentSession)
        {
            using var session = parentSession?.CreateChildSession("CreateUserContextWithPrefetch", ProfilerCategory.Logics);

            Logger.Info("DefaultUserContext を初期化します。");

            UserClientId = session.Profile("GetValidUserClientId", () => GarvivikApplication.Current.GetValidUserClientId());

            using (session?.Profile("CreatePrefetchTask", ProfilerCategory.Logics))
            {
                _user = Task.Run(async () =>
                {
                    // ConfigureAwait(false) keeps the continuation off any captured context. An
                    // exception from prefetchTask ends up stored in _user, just like a missing
                    // user.
                    var user = await prefetchTask.ConfigureAwait(false);

                    if (user == null)
                    {
                        using var repo = Repositories.DbRepositories.UserContext();

                        user = repo.GetFirstUserOrNull();
                    }

                    if (user == null)
                        throw new UserContextInitializationException("DefaultUserContext をご用意できませんでした: ユーザーが見つかりません。");

                    return user;
                });

                _userClient = new Lazy<UserClientData>(
                    () =>
                    {
                        using var repo = Repositories.DbRepositories.UserContext();
                        return repo.GetUserClient(UserClientId);
                    });
            }

            Logger.Info("DefaultUserContext をご用意しました。");
        }

        /// <summary>
        /// Reloads synchronously on the calling thread, unlike the constructors. With no users
        /// stored it throws InvalidOperationException directly, rather than storing a
        /// UserContextInitializationException.
        /// </summary>
        public void Refresh()
        {
            Logger.Info("DefaultUserContext をリフレッシュします。");

            UserClientId = GarvivikApplication.Current.GetValidUserClientId();

            UserData     user;
            UserClientData userClient;
            using (var repo = Repositories.DbRepositories.UserContext())
            {
                var users = repo.GetUsers();

                if (users.IsEmpty())
                    throw new InvalidOperationException(
                        "DefaultUserContext をご用意できませんでした: ユーザーが見つかりません。");

                // Only the first user of the sequence is kept, even when several are stored.
                user = users.First();

                var userClientId = GarvivikApplication.Current.GetValidUserClientId();
                userClient = repo.GetUserClient(userClientId);
            }

            // Replaced with completed values, so later reads of UserId and of the device record do
            // not block. Clearing _userAuthentication makes the next GetUserAuthentication build a
            // credential from the new device record.
            _user = Task.FromResult(user);
            _userClient = new Lazy<UserClientData>(userClient);
            _userAuthentication = null;

            // Existing reactive properties get new values instead of being replaced. Subscriptions
            // taken earlier, including the IsAdHidden and IsPasscodeEnabled combinations,
            // therefore keep receiving updates. Properties never read stay null and are built from
            // the new data on first access.
            if (_registrationType != null) _registrationType.Value = user.RegistrationType;

            if (_userIsAdHidden != null) _userIsAdHidden.Value = user.IsAdHidden;

            if (_isPasscodeSet != null)
                _isPasscodeSet.Value =
                    GarvivikApplication.Current.PreferencesStorage.GetString(PreferencesStorage.Key.Passcode) != null;

            // Each cached child is refreshed only if it was created. The plan status refresh also
            // delivers any pending expiration flag. ThemeStatus and UserClientPreference receive
            // the possibly changed device id.
            _planStatus?.Refresh();
            _stampSetStatus?.Refresh();
            _themeStatus?.Refresh(UserClientId);
            _stampSets?.Refresh();

            _userPreference?.Refresh();
            _userAppPreference?.Refresh();
            _userClientPreference?.Refresh(UserClientId);
            _defaultReminders?.Refresh();
            _dailyReminderPreference?.Refresh();

            _defaultCalendarLabelDefinitionPreference?.Refresh();

            // Notifies the analytics tracker after every cached object holds the new values.
            GarvivikApplication.Current.AnalyticsTracker.TrackUserPropertyChanged();
        }

        /// <summary>
        /// Blocks on the user load and on the lazily read device record outside the lock, then
        /// builds the credential once. It stays cached until Refresh clears it, so a token changed
        /// in the database is seen only after Refresh.
        /// </summary>
        UserAuthentication IUserAuthenticationProvider.GetUserAuthentication()
        {
            if (_userAuthentication != null)
                return _userAuthentication;

            var userId           = UserId;
            var userClientId     = UserClientId;
            var userClientRecord = _userClient.Value;

            lock (_lockObject)
            {
                if (_userAuthentication != null)
                    return _userAuthentication;

                _userAuthentication = new UserAuthentication(userId, userClientId, userClientRecord.ClientAuthenticationToken);
            }

            return _userAuthentication;
        }

        /// <summary>
        /// Disposes only the objects whose getters were read; the null-conditional calls skip the
        /// rest.
        /// </summary>
        public void Dispose()
        {
            _registrationType?.Dispose();
            _userIsAdHidden?.Dispose();
            _isPasscodeSet?.Dispose();
            _planStatus?.Dispose();
            _userPreference?.Dispose();
            _userAppPreference?.Dispose();
            _userClientPreference?.Dispose();
            _defaultReminders?.Dispose();
            _dailyReminderPreference?.Dispose();
            _defaultCalendarLabelDefinitionPreference?.Dispose();
        }
    }

    /// <summary>
    /// <see cref="DefaultUserContext"/> の初期化中に致命的な例外が発生したことを表します。
    /// </summary>
    public class UserContextInitializationException : Exception
    {
        public UserContextInitializationException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// プラン状態を提供します。
    /// </summary>
    public class UserPlanStatus : IDisposable
    {
        /// <summary>
        /// Turns a pending expiration flag into notifications on Source. The pending value is
        /// static, so every UserPlanStatus instance shares it, and whichever instance refreshes
        /// first consumes it.
        /// </summary>
        private class Expiration : IDisposable
        {
            private readonly ReactiveProperty<bool> _source = new ReactiveProperty<bool>();
            /// <summary>
            /// Null means nothing is pending. Set writes it during outbound sync, and RaiseIfNeeded
            /// clears it after one delivery.
            /// </summary>
            private static bool? _expiration;

            public IReadOnlyReactiveProperty<bool> Source => _source;

            public void Raise(bool value)
            {
                // Forces a notification even when the value equals the current one, so two
                // expirations in a row each reach subscribers.
                _source.SetValueAndForceNotify(value);
            }

            /// <summary>
            /// Example: Set(true) during sync, and the next Refresh raises true and clears the
            /// flag. A second Refresh raises nothing until Set is called again.
            /// </summary>
            public void RaiseIfNeeded()
            {
                if (!_expiration.HasValue)
                    return;

                Raise(_expiration.Value);

                _expiration = null;
            }

            public void Dispose()
            {
                _source.Dispose();
            }

            public static void Set(bool expiration)
            {
                _expiration = expiration;
            }
        }

        /// <summary>
        /// Immutable view of one stored plan status with its resolved Plan, used to choose the
        /// current plan.
        /// </summary>
        public class StatusEntry
        {
            public StatusEntry(
                Plan                   plan,
                PlanAssignmentReason   reason,
                JstServerDateTime      validFrom,
                JstServerDateTime      validUntil,
                UserPlanStatusAttributes attributes)
            {
                Plan       = plan;
                Reason     = reason;
                ValidFrom  = validFrom;
                ValidUntil = validUntil;
                Attributes = attributes;
            }

            public Plan                   Plan       { get; }
            public PlanAssignmentReason   Reason     { get; }
            public JstServerDateTime      ValidFrom  { get; }
            public JstServerDateTime      ValidUntil { get; }
            public UserPlanStatusAttributes Attributes { get; }
        }

        private readonly UserId _userId;
        private readonly ReactiveProperty<Plan>        _currentPlan;
        private readonly Expiration _expiration;
        private readonly ReactiveProperty<StatusEntry> _currentStatusEntry;

        public IReadOnlyReactiveProperty<Plan>        CurrentPlan       => _currentPlan;
        public IReadOnlyReactiveProperty<StatusEntry> CurrentStatusEntry=> _currentStatusEntry;
        public PlanAssignedService                    AssignedServices  { get; private set; }
        public IReadOnlyReactiveProperty<bool>        ShouldRaiseExpirationProcess => _expiration.Source;

        /// <summary>
        /// The plan starts as the default and the status entry as null, and both keep those values
        /// until Refresh finds a stored status.
        /// </summary>
        public UserPlanStatus(UserId userId)
        {
            _userId            = userId;
            _currentPlan       = new ReactiveProperty<Plan>(GarvivikApplication.Current.Plans.Default);
            _expiration        = new Expiration();
            _currentStatusEntry= new ReactiveProperty<StatusEntry>(null);
        }

        public void Dispose()
        {
            _currentPlan.Dispose();
            _expiration.Dispose();
        }

        /// <summary>
        /// Reads every stored status for the user, then recomputes the assigned services and the
        /// current plan. It returns this so callers can construct and load in one expression.
        /// </summary>
        public UserPlanStatus Refresh()
        {
            IReadOnlyList<UserPlanStatusData> statuses;
            using (var repo = DbRepositories.UserContext())
            {
                statuses = repo.GetUserPlanStatuses(_userId);
            }

            // Bitwise OR of every status's service flags, or None when there are no statuses.
            // Example: statuses assigned A and B give A | B.
            AssignedServices = statuses
                .Where(x => x.AssignedService != PlanAssignedService.None)
                .Aggregate(PlanAssignedService.None, (x, y) => x | y.AssignedService);

            var entries = statuses.Select(x => new StatusEntry(
                GarvivikApplication.Current.Plans[x.PlanId], x.Reason, x.ActivatedAt, x.ValidUntil, x.Attributes));

            // Ranking: entries flagged CurrentPlan come first, since descending order puts true
            // before false. Then come higher Priority, the earliest ValidFrom and the latest
            // ValidUntil. Example: an unflagged priority 5 plan loses to a flagged priority 1
            // plan. Between two unflagged plans of equal priority, the one valid from earlier
            // wins.
            var bestEntry =
                entries
                    .OrderByDescending(x => x.Attributes.HasFlag(UserPlanStatusAttributes.CurrentPlan))
                    .ThenByDescending(x => x.Plan.Priority)
                    .ThenBy(x => x.ValidFrom)
                    .ThenByDescending(x => x.ValidUntil)
                    .FirstOrDefault();

            // With no statuses the entry becomes null and the plan falls back to the default.
            // Subscribers of CurrentPlan, such as IsAdHidden, see the result through these
            // properties.
            _currentStatusEntry.Value = bestEntry;
            _currentPlan.Value = bestEntry?.Plan ?? GarvivikApplication.Current.Plans.Default;

            // Delivers a pending expiration flag only after the new plan is in place.
            _expiration.RaiseIfNeeded();

            return this;
        }

        /// <summary>
        /// Replaces the statuses inside a transaction that is completed only if the overload below
        /// returns without throwing.
        /// </summary>
        public void UpdateWith(PlanStatusResponse[] planStatuses)
        {
            using var repo = DbRepositories.UserContextWithTransaction();
            UpdateWith(repo, planStatuses);
            repo.CompleteTransaction();
        }

        /// <summary>
        /// Replaces all stored statuses with the given list. Ids are assigned by position, 1
        /// through n. The in-memory plan is not recomputed until Refresh is called.
        /// </summary>
        public void UpdateWith(Repositories.IUserContextRepository repo, PlanStatusResponse[] planStatuses)
        {
            repo.RemoveAllUserPlanStatuses();

            // One timestamp is taken before the loop, so every inserted row gets the same created
            // and updated time.
            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;

            foreach (var status in
                planStatuses.Select((x, i) => Convert(x, new ClientUserPlanStatusId(i + 1), _userId, now)))
                repo.Insert(status);

            // Emits false right away with forced notification, independent of the static pending
            // flag.
            _expiration.Raise(false);
        }

        /// <summary>
        /// Static because it runs during outbound sync with that sync's repository and no
        /// UserPlanStatus instance. It stores the statuses and leaves a pending expiration flag for
        /// the next UserPlanStatus Refresh.
        /// </summary>
        public static void SetOutboundSyncResult(IOutboundSyncRepository repo, UserPlanStatusResponse response, UserId userId)
        {
            repo.RemoveAllUserPlanStatuses();

            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;

            foreach (var status in
                response.ValidPlans.Select((x, i) => Convert(x, new ClientUserPlanStatusId(i + 1), userId, now)))
                repo.Insert(status);

            // PreviousPlan is read only in this branch, so the response must carry it whenever
            // ShouldRaiseExpirationProcess is true. The stored plan id is what IsPasscodeEnabled
            // checks to keep the passcode lock enabled after expiration.
            if (response.ShouldRaiseExpirationProcess)
            {
                PreferencesStorage.SetPreviousPlanForExpirationGuidance(GarvivikApplication.Current.PreferencesStorage, response.PreviousPlan.PlanId);
                GarvivikApplication.Current.PreferencesStorage.Set(PreferencesStorage.Key.PreviousPlanDetailForExpirationGuidance, Serializer.Serialize(response.PreviousPlan, false));
            }

            // Records false as well as true, so the latest sync overwrites any earlier pending
            // value.
            Expiration.Set(response.ShouldRaiseExpirationProcess);
        }

        /// <summary>
        /// Maps one response to a new row: the client-side id comes from the caller, the created
        /// and updated times are the same now, and the deletion time is null.
        /// </summary>
        private static UserPlanStatusData Convert(PlanStatusResponse response, ClientUserPlanStatusId id, UserId userId, JstClientDateTime now) => new UserPlanStatusData
        {
            UserPlanStatusId = id,
            UserId           = userId,
            PlanId           = response.PlanId,
            Reason           = response.Reason,
            PlanCommodityId  = response.PlanCommodityId,
            ActivatedAt      = response.ActivatedAt,
            ValidUntil       = response.ValidUntil,
            AssignedService  = response.AssignedService,
            Attributes       = response.Attributes,
            ClientCreatedAt  = now,
            ClientUpdatedAt  = now,
            ClientDeletedAt  = null
        };
    }
}
