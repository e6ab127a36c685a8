/*
 * Holds the applied theme, publishes each change through a subject, and keeps the application's
 * current-theme directory in step with the applied package. SetTheme only re-publishes when the id
 * matches the current theme; otherwise it, like ReloadTheme, goes through SetThemeCore, which
 * clears the directory, uninstalls the previous non-builtin package when the package cache no
 * longer has it, copies the new non-builtin package in, records the change time, then publishes.
 * SetInitialTheme resolves a stored id at startup and falls back to System when the package
 * manager does not know it. Subscriptions from RegisterListener are collected so Dispose ends them
 * together.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Infrastructures;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;
using Mio.Destructive;

namespace Garvivik.Client.Themes
{
    public sealed class GarvivikTheme : IDisposable
    {
        public IObservable<IGarvivikTheme> Changed => _changed;

        /// <summary>
        /// The first read with nothing set stores System, and System throws
        /// InvalidOperationException when the default theme id is missing, so reading Current can
        /// throw.
        /// </summary>
        public IGarvivikTheme Current => _current ??= System;

        private readonly ISubject<IGarvivikTheme> _changed = new Subject<IGarvivikTheme>();
        private readonly CompositeDisposable _listeners = new CompositeDisposable();
        private IGarvivikTheme? _current;

        internal GarvivikTheme()
        {
        }

        public void SetTheme(IGarvivikTheme theme)
        {
            // Same id: subscribers get the passed instance, but the files, preferences and
            // _current are left untouched, so _current keeps the earlier instance.
            if (_current?.Id == theme.Id)
            {
                _changed.OnNext(theme);
            }
            else
            {
                SetThemeCore(theme);
            }
        }

        /// <summary>
        /// Always runs the full path even for an unchanged id, which is how a newly loaded asset
        /// version of the applied theme replaces the files.
        /// </summary>
        public void ReloadTheme(IGarvivikTheme theme)
        {
            SetThemeCore(theme);
        }

        private void SetThemeCore(IGarvivikTheme theme)
        {
            var oldTheme = _current;
            // The directory is emptied before anything is copied, so a failed copy leaves it empty
            // rather than holding the old theme's files; each failure below is only logged, so
            // _current and the notification still change.
            ClearCurrentThemeDirectory();

            if (oldTheme is { IsBuiltin: false })
            {
                try
                {
                    // The old package is uninstalled only when the package manager reports it
                    // absent from the package cache.
                    if (!GarvivikApplication.Current.PackageManager.Exists(oldTheme,
                        GarvivikApplication.Current.Directories.PackageCache))
                    {
                        GarvivikApplication.Current.PackageManager.Uninstall(oldTheme);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, $"着せかえの削除に失敗しました: {oldTheme.Id}, {oldTheme.Name}");
                }
            }

            if (!theme.IsBuiltin)
            {
                try
                {
                    GarvivikApplication.Current.PackageManager.CopyTo(theme,
                        GarvivikApplication.Current.Directories.CurrentTheme);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, $"適用中フォルダーへの着せかえのコピーに失敗しました: {theme.Id}, {theme.Name}");
                }
            }

            // Any switch to a theme other than System clears the expired-theme flag; a switch to
            // System keeps it, which is the path UserThemeStatus.Refresh takes for an expired
            // theme.
            if (theme.Id != System.Id)
            {
                GarvivikApplication.Current.PreferencesStorage.Remove(PreferencesStorage.Key.ThemeExpiredNotification);
            }

            GarvivikApplication.Current.PreferencesStorage.Set(PreferencesStorage.Key.LastThemeChangedAt, GarvivikApplication.Current.Clock.Now().ClientDateTime.Serialize<string>());
            // Assigned after the file work, so listeners reading Current during OnNext already see
            // the new theme.
            _current = theme;
            _changed.OnNext(theme);
        }

        public void SetInitialTheme(ThemeId themeId)
        {
            var packageManager = GarvivikApplication.Current.PackageManager;

            // Unknown id: _current becomes System and the directory is cleared, but no change is
            // published on this path.
            if (!packageManager.Themes.TryGetValue(themeId, out var currentTheme))
            {
                ProblemReport.Send(ProblemReportCategory.ThemePackage, $"適用中の着せかえパッケージが見つからなかったためフォールバックします。 ThemeId: {themeId}, Status: {packageManager.CurrentStatus}");
                _current = System;
                Logger.Warn($"適用中の着せかえパッケージが見つからなかったためフォールバックしました: {themeId}");
                ClearCurrentThemeDirectory();
                return;
            }

            // Files are copied only for a non-builtin theme not already present in the
            // current-theme directory, so an ordinary restart reuses the existing copy.
            if (!currentTheme.IsBuiltin &&
                !packageManager.Exists(currentTheme, GarvivikApplication.Current.Directories.CurrentTheme))
            {
                try
                {
                    ClearCurrentThemeDirectory();
                    packageManager.CopyTo(currentTheme, GarvivikApplication.Current.Directories.CurrentTheme);
                    Logger.Info($"着せ替えを適用中フォルダーにコピーしました: {currentTheme.Id}, {currentTheme.Name}");
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, $"適用中フォルダーへの着せかえのコピーに失敗しました: {currentTheme.Id}, {currentTheme.Name}");
                }
            }

            _current = currentTheme;
            _changed.OnNext(currentTheme);
            Logger.Info($"着せ替えを適用: {currentTheme.Id}");
        }

        public IDisposable RegisterListener(Action<IGarvivikTheme> listener, bool onMainThread, bool callImmediately = true)
        {
            // The immediate call runs synchronously on the caller's thread with Current, whatever
            // onMainThread says.
            if (callImmediately)
            {
                listener(Current);
            }

            if (onMainThread)
            {
                // ObserveOn delivers each later notification on the main-thread scheduler; the
                // returned handle is also held in _listeners, so it may be disposed early or end
                // with Dispose.
                return _changed.ObserveOn(GarvivikApplication.Current.Schedulers.MainThread).Subscribe(listener).AddTo(_listeners);
            }
            else
            {
                return _changed.Subscribe(listener).AddTo(_listeners);
            }
        }

        /// <summary>
        /// Looked up on every read, not cached; throws after sending a problem report when the
        /// default theme id is not among the package manager's themes.
        /// </summary>
        public IGarvivikTheme System
        {
            get
            {
                var packageManager = GarvivikApplication.Current.PackageManager;
                if (!packageManager.Themes.TryGetValue(DefaultValues.UserClientPreference.ThemeId, out var currentTheme))
                {
                    ProblemReport.Send(ProblemReportCategory.ThemePackage, $"デフォルト着せかえが見つかりません。 Status: {packageManager.CurrentStatus}");
                    throw new InvalidOperationException("デフォルト着せかえが見つかりません。");
                }

                return currentTheme;
            }
        }

        /// <summary>
        /// Empties the directory without removing it; one try covers both loops, so the first
        /// failing delete stops the rest and is only logged.
        /// </summary>
        private void ClearCurrentThemeDirectory()
        {
            try
            {
                var directory = GarvivikApplication.Current.Directories.CurrentTheme;

                foreach (var e in directory.EnumerateDirectories("*"))
                {
                    e.AsDestructive().DeleteAll();
                }

                foreach (var e in directory.EnumerateFiles("*"))
                {
                    e.AsDestructive().Delete();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "適用中の着せかえファイルの削除に失敗しました。");
            }
        }

        /// <summary>
        /// Only the listener subscriptions end; _changed receives no OnCompleted.
        /// </summary>
        public void Dispose()
        {
            _listeners.Dispose();
        }
    }
}
