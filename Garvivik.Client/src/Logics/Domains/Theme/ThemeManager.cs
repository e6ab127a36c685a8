/*
 * Loads the user's theme statuses and publishes them as a reactive item list plus a load state.
 * RefreshAll starts LoadAsync without awaiting it, so callers watch State and Items for the
 * outcome. LoadAsync sets Loading, fetches, and clears the items. It then ends as Offline on
 * failure, or as Loaded with the enabled items sorted by purchase time. Every item is given the
 * same lazily created temporary directory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Mio;

namespace Garvivik.Client.Logics.Domains.Theme
{
    public class ThemeManager
    {
        /// <summary>
        /// Lazy, so the directory is resolved and created only when the first item is built, which
        /// happens only after a successful fetch.
        /// </summary>
        private readonly Lazy<DirectoryPath> _baseDirectory = new Lazy<DirectoryPath>(
            () => GarvivikApplication.Current.Directories.Temp
                .ChildDirectory("ThemeManager")
                .EnsureCreated()
        );

        private readonly ReactiveProperty<ThemeManagerState> _state =
            new ReactiveProperty<ThemeManagerState>(ThemeManagerState.Initial);

        public IReadOnlyReactiveProperty<ThemeManagerState> State => _state;

        private readonly ReactiveProperty<IReadOnlyList<ThemeManagerItem>> _items =
            new ReactiveProperty<IReadOnlyList<ThemeManagerItem>>(Array.Empty<ThemeManagerItem>());

        public IReadOnlyReactiveProperty<IReadOnlyList<ThemeManagerItem>> Items => _items;

        public void RefreshAll() => LoadAsync().Forget();

        private async Task LoadAsync()
        {
            var themeStatus = GarvivikApplication.Current.UserContext.ThemeStatus;
            _state.Value = ThemeManagerState.Loading;
            var isSucceeded = await themeStatus.FetchAsync();
            themeStatus.Refresh();
            // Items are cleared before the success check, so an Offline result shows an empty list
            // rather than the previous one.
            _items.Value = Array.Empty<ThemeManagerItem>();
            if (!isSucceeded)
            {
                _state.Value = ThemeManagerState.Offline;
                return;
            }

            // Newest purchase comes first; disabled themes are dropped after construction, so they
            // still get built once.
            _items.Value = themeStatus.Statuses.Values
                .Select(x => new ThemeManagerItem(x, _baseDirectory.Value))
                .Where(x => !x.IsDisabled)
                .OrderByDescending(x => x.PurchaseDateTime)
                .ToArray();
            _state.Value = ThemeManagerState.Loaded;
        }

        /// <summary>
        /// The random GUID gives every call a distinct file name, even for the same theme id.
        /// </summary>
        internal static FilePath GetThumbnailFile(ThemeId id, DirectoryPath baseDirectory) =>
            baseDirectory.ChildFile($"Item_{id.UnsafeGetValue()}_{Guid.NewGuid():N}.png");
    }
}
