/*
 * Keeps a per-user map from theme id to status: builtin themes, always Activated, plus themes the
 * user holds as read from the local user database. FetchAsync pulls statuses from the commerce API
 * and replaces the stored rows via UpdateWith, falling back to Refresh from the database on
 * failure. Refresh rebuilds the map, then checks the applied theme: a non-builtin theme that is
 * missing or not Activated is replaced by the system theme, and one whose master asset version
 * differs is reloaded from the package cache or downloaded in the background.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Packaging;
using Garvivik.Client.Repositories;
using Garvivik.Client.Themes;
using Garvivik.Shared;
using Garvivik.Shared.Requests.Commerce;
using Garvivik.Shared.Responses;
using Garvivik.Shared.Responses.Commerce;

namespace Garvivik.Client
{
    public class UserThemeStatus
    {
        public UserThemeStatus(UserId userId)
        {
            UserId = userId;
            // Builtin entries are built once here with reason AdHoc, no commodity, a default
            // assigned time and their ParentThemeId; until Refresh runs, Statuses holds only
            // these.
            _builtins = GarvivikApplication.Current.PackageManager.Themes.Values.Where(x => x.IsBuiltin)
                .Select(x => new StatusEntry(x.Id, x.Name, ThemeAssignmentReason.AdHoc, null, null, default, null, ThemeStatus.Activated, x.ParentThemeId)).ToArray();
            foreach (var e in _builtins)
            {
                _statuses[e.ThemeId] = e;
            }
        }

        public IReadOnlyDictionary<ThemeId, StatusEntry> Statuses => _statuses;

        public UserId UserId { get; }

        public UserThemeStatus Refresh(UserClientId? userClientId = null)
        {
            IReadOnlyList<UserThemeStatusData> statuses;
            using (var repo = DbRepositories.UserContext())
            {
                statuses = repo.GetUserThemeStatuses(UserId);
            }

            // Builtins go in first so a database row with the same id overwrites its entry.
            _statuses.Clear();
            foreach (var e in _builtins)
            {
                _statuses[e.ThemeId] = e;
            }

            foreach (var e in statuses)
            {
                // Database rows get a null ParentThemeId, so the pruning step below never removes
                // them.
                _statuses[e.ThemeId] = new StatusEntry(e.ThemeId, e.Name, e.Reason, e.ThemeCommodityId, e.ThemeCommoditySKUId, e.ActivatedAt,
                    e.UsableUntil, e.Status, null);
            }

            // Drops every entry whose parent is also in the map, e.g. builtin B with parent A
            // disappears once A has an entry.
            var removeTargets = _statuses.Values.Where(x => x.ParentThemeId is { } pId && _statuses.ContainsKey(pId)).ToArray();
            foreach (var e in removeTargets)
            {
                _statuses.Remove(e.ThemeId);
            }

            try
            {
                // Any exception in the checks below, including from reading Current, is caught and
                // logged as a warning; userClientId defaults to the active user context's.
                var current = GarvivikApplication.Current.Theme.Current;
                userClientId ??= GarvivikApplication.Current.UserContext.UserClientId;
                if (current.IsBuiltin) return this;

                if (!_statuses.TryGetValue(current.Id, out var status))
                {
                    ApplySystemTheme(userClientId.Value);
                    return this;
                }

                // Not Activated: switch to System; only Expired raises the notification flag,
                // which SetTheme to System leaves in place.
                if (status.Status != ThemeStatus.Activated)
                {
                    ApplySystemTheme(userClientId.Value);
                    if (status.Status == ThemeStatus.Expired)
                    {
                        GarvivikApplication.Current.PreferencesStorage.Set(PreferencesStorage.Key.ThemeExpiredNotification, true);
                    }

                    return this;
                }

                if (!GarvivikApplication.Current.Repositories.Master.ThemeByThemeId.Value.TryGetValue(current.Id,
                    out var master))
                {
                    return this;
                }

                // Any difference triggers a reload, e.g. master 3 against current 2.
                if (master.AssetVersion == current.AssetVersion)
                {
                    return this;
                }

                var packageId = new PackageId(current.Id);

                var (exists, directory) = GarvivikApplication.Current.PackageManager
                    .ExistsWithCheck(packageId, master.AssetVersion, GarvivikApplication.Current.Directories.PackageCache);
                // The directory handle is disposed when this block ends, after Load has read it; a
                // load that is not a theme changes nothing.
                using (directory)
                {
                    if (exists)
                    {
                        if (GarvivikApplication.Current.PackageManager.Load(directory.PackageDirectory) is IGarvivikTheme newTheme)
                        {
                            GarvivikApplication.Current.Theme.ReloadTheme(newTheme);
                            return this;
                        }
                    }
                    else
                    {
                        // Not cached: the download runs in the background into Temp/ThemeShop and
                        // Refresh returns before it finishes, without reloading the applied theme.
                        Task.Run(async () =>
                        {
                            var temp = GarvivikApplication.Current.Directories.Temp.ChildDirectory("ThemeShop").EnsureCreated();
                            await GarvivikApplication.Current.PackageManager.ReloadPackageAsync(
                                new PackageId(current.Id),
                                master.AssetVersion,
                                temp);
                        }).Forget();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(ex.ToString());
            }

            return this;
        }

        /// <summary>
        /// Returns true once API statuses are stored; Statuses is not rebuilt on that path. On
        /// failure it logs, rebuilds from the database and returns false.
        /// </summary>
        public async Task<bool> FetchAsync()
        {
            try
            {
                var response = await new GarvivikApiClient(GarvivikApplication.Current.UserContext)
                    .Commerce.GetThemeStatusesAsync(new GetThemeStatusesRequest());

                UpdateWith(response.Statuses);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                Refresh();
                return false;
            }
        }

        /// <summary>
        /// Replaces the stored rows: RemoveAllUserThemeStatuses is called without a user id, then
        /// each response is inserted with ids numbered by position from 1, e.g. three responses get
        /// 1, 2 and 3, all sharing one timestamp.
        /// </summary>
        public static void UpdateWith(IPurchaseStatusesUpdateRepository repo, IReadOnlyList<ThemeStatusResponse> responses, UserId userId)
        {
            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            repo.RemoveAllUserThemeStatuses();
            foreach (var e in responses.ConvertAll((x, i) => new UserThemeStatusData
            {
                UserThemeStatusId = new ClientUserThemeStatusId(i + 1),
                UserId = userId,
                ThemeId = x.ThemeId,
                Name = x.Name,
                Reason = x.Reason,
                ThemeCommodityId = x.ThemeCommodityId,
                ThemeCommoditySKUId = x.ThemeCommoditySKUId,
                ActivatedAt = x.ActivatedAt,
                Status = x.Status,
                UsableUntil = x.UsableUntil,
                ClientCreatedAt = now,
                ClientUpdatedAt = now,
                ClientDeletedAt = null,
            }))
            {
                repo.Insert(e);
            }
        }

        public void UpdateWith(IPurchaseStatusesUpdateRepository repo, IReadOnlyList<ThemeStatusResponse> responses)
        {
            UpdateWith(repo, responses, UserId);
        }

        public void UpdateWith(IReadOnlyList<ThemeStatusResponse> responses)
        {
            using (var repo = DbRepositories.UserContextWithTransaction())
            {
                UpdateWith(repo, responses);
                // Reached only after every insert has returned.
                repo.CompleteTransaction();
            }
        }

        /// <summary>
        /// Persists the system theme as the client's applying theme, refreshes the cached
        /// preference, then applies it, so the stored preference and the live theme agree.
        /// </summary>
        private void ApplySystemTheme(UserClientId userClientId)
        {
            var systemTheme = GarvivikApplication.Current.Theme.System;
            using (var repo = DbRepositories.SettingsWithTransaction())
            {
                repo.UpdateApplyingTheme(userClientId, systemTheme.Id, GarvivikApplication.Current.Clock.Now().ClientDateTime);
                repo.CompleteTransaction();
            }

            GarvivikApplication.Current.UserContext.UserClientPreference.Refresh(userClientId);
            GarvivikApplication.Current.Theme.SetTheme(systemTheme);
        }

        private readonly StatusEntry[] _builtins;
        private readonly Dictionary<ThemeId, StatusEntry> _statuses = new Dictionary<ThemeId, StatusEntry>();

        public class StatusEntry
        {
            /// <summary>
            /// For database rows AssignedAt receives ActivatedAt; builtins pass a default value.
            /// </summary>
            public StatusEntry(ThemeId themeId, string name, ThemeAssignmentReason reason, ThemeCommodityId? themeCommodityId, ThemeCommoditySKUId? themeCommoditySKUId, JstServerDateTime assignedAt, JstServerDateTime? usableUntil, ThemeStatus status, ThemeId? parentThemeId)
            {
                ThemeId = themeId;
                Name = name;
                _reason = reason;
                ThemeCommodityId = themeCommodityId;
                ThemeCommoditySKUId = themeCommoditySKUId;
                AssignedAt = assignedAt;
                UsableUntil = usableUntil;
                Status = status;
                ParentThemeId = parentThemeId;
            }

            public ThemeId ThemeId { get; }

            public string Name { get; }

            public ThemeCommodityId? ThemeCommodityId { get; }

            public ThemeCommoditySKUId? ThemeCommoditySKUId { get; }

            public JstServerDateTime AssignedAt { get; }

            public JstServerDateTime? UsableUntil { get; }

            public ThemeStatus Status { get; }

            public ThemeId? ParentThemeId { get; }

            private readonly ThemeAssignmentReason _reason;
        }
    }
}
