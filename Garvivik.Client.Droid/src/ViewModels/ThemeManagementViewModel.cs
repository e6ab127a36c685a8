/*
 * Presents the user's themes from ThemeManager. The manager's Items stream is mapped into
 * ThemeItem wrappers, which add display text and opacity. The constructor's lifecycle also serves
 * as the string resolver, and State is passed through unchanged. Preparation refreshes all themes
 * under the profiler session, and nothing is saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.Graphics;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics.Domains.Theme;
using Garvivik.Client.Reactive;
using Mio;

namespace Garvivik.Client.Droid.ViewModels
{
    public class ThemeManagementViewModel : MessagePackViewModelBase<System.Reactive.Unit>
    {
        public IReadOnlyReactiveProperty<IReadOnlyList<ThemeItem>> Items { get; }

        public IReadOnlyReactiveProperty<ThemeManagerState> State => _model.State;

        private readonly ThemeManager _model = new ThemeManager();

        public ThemeManagementViewModel(IViewStateLifecycle lifecycle)
            : base(lifecycle)
        {
            // Each new list from the model rebuilds every wrapper. ValidThroughText is fixed when
            // a wrapper is built, while the other properties read the wrapped item each time.
            Items = _model.Items
                .Select(xs => xs.Select(x => new ThemeItem(x, lifecycle)).ToArray())
                .ToReadOnlyReactiveProperty();
        }

        public Task InitializeAsync()
            => PrepareAsync(System.Reactive.Unit.Default);

        protected override System.Reactive.Unit GetSerializableData()
            => System.Reactive.Unit.Default;

        /// <summary>
        /// RefreshAll itself is synchronous, and the returned task comes from ProfilerHelper.Run.
        /// </summary>
        protected override Task PrepareCoreAsync(System.Reactive.Unit data)
            => ProfilerHelper.Run(new Action(_model.RefreshAll), ProfilerSession);

        public class ThemeItem
        {
            private readonly ThemeManagerItem _item;

            public Garvivik.Shared.ThemeId Id
                => _item.Id;

            public Garvivik.Shared.ThemeCommodityId? CommodityId
                => _item.CommodityId;

            public Garvivik.Shared.ThemeCommoditySKUId? CommoditySKUId
                => _item.CommoditySKUId;

            public string Name
                => _item.Name;

            /// <summary>
            /// Disabled themes are drawn at 40% opacity.
            /// </summary>
            public float Alpha
                => _item.IsDisabled ? 0.4f : 1.0f;

            public string ValidThroughText { get; }

            /// <summary>
            /// A disabled theme gets only the disabled text. Otherwise the expiry date fills the
            /// activated-to format, or the plain activated text is used when there is no expiry.
            /// The "yyyy/M/d" pattern drops leading zeros from month and day, and its slash becomes
            /// the current culture's date separator.
            /// </summary>
            public ThemeItem(ThemeManagerItem item, IStringResourceResolver resolver)
            {
                _item = item;

                if (item.IsDisabled)
                {
                    ValidThroughText = resolver.Resolve(Resource.String.text_theme_item_disabled);
                    return;
                }

                ValidThroughText = item.ExpiringDateTime.HasValue
                    ? string.Format(resolver.Resolve(Resource.String.text_theme_item_activated_to), item.ExpiringDateTime.Value.ToString("yyyy/M/d"))
                    : resolver.Resolve(Resource.String.text_theme_item_activated);
            }

            /// <summary>
            /// Returns null when the thumbnail file does not exist, so callers must handle a theme
            /// without an image.
            /// </summary>
            public async Task<Bitmap?> GetThumbnailAsync()
            {
                var path = await _item.GetThumbnailAsync();
                if (path.Exists() == false)
                {
                    return null;
                }
                var bitmap = await path.LoadBitmapAsync(true);
                return bitmap;
            }

            public ThemeShopDetailViewModel.IParameters GetShopDetailParameters()
                => ThemeShopDetailViewModel.Parameters.Create(_item);
        }
    }
}
