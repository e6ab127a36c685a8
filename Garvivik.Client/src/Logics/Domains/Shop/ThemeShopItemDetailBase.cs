/*
 * Defines the contract shared by theme and reward details in the shop, plus shared plumbing for
 * downloads and client status. The constructor registers a listener on the application theme. Each
 * theme change it receives sets or clears the Applied bit of ItemStatus, depending on whether the
 * theme matches this item's ThemeId. Subclasses replace the whole status through SetItemStatus.
 * Dispose releases the listener, so each instance must be disposed, as ThemeShopDetailBase does
 * when it replaces or drops its item.
 */
using System;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Reactive;
using Garvivik.Client.Themes;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Commerce;
using Mio;
using Mio.Destructive;

namespace Garvivik.Client.Logics.Domains.Shop
{
    /// <summary>
    /// テーマおよび報酬（報酬遊び導線）に共通する商品データ
    /// </summary>
    public abstract class ThemeShopItemDetailBase : IDisposable
    {
        /// <summary>
        /// 自身が扱うテーマID
        /// </summary>
        public abstract ThemeId ThemeId { get; }

        /// <summary>
        /// 自身が扱うテーマのステータスを購読する為のプロパティ
        /// テーマ管理クラスを経由するため、販売予約状態が付加されることがあるが
        /// 即時的な状態の通知は行われない点に注意すること
        /// </summary>
        public abstract IReadOnlyReactiveProperty<ThemeStatus> ThemeStatus { get; }

        /// <summary>
        /// テーマ名
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// 価格
        /// </summary>
        public abstract string Price { get; }

        /// <summary>
        /// テーマ説明文
        /// </summary>
        public abstract string Description { get; }

        /// <summary>
        /// ライセンス表記
        /// </summary>
        public abstract string Copyright { get; }

        /// <summary>
        /// 無料商品か？
        /// </summary>
        public abstract bool IsFreeItem { get; }

        /// <summary>
        /// 重要なお知らせ欄
        /// </summary>
        public abstract string? Notification { get; }

        /// <summary>
        /// 各プランのセールスポイント
        /// </summary>
        public abstract string PlanAppealDescription { get; }

        /// <summary>
        /// 利用可能日数
        /// </summary>
        public abstract int DurationDays { get; }

        /// <summary>
        /// NEWアイテム?
        /// </summary>
        public abstract bool IsNew { get; }

        /// <summary>
        /// 関連アイテムのリンク
        /// </summary>
        [ItemNotNull]
        public abstract ThemeShopRelatedItem[] RelatedItems { get; }

        /// <summary>
        /// 外部リンク
        /// </summary>
        public abstract System.Collections.Generic.IReadOnlyList<ShopExternalLinkItem> ExternalLinks { get; }

        /// <summary>
        /// 商品画像ファイルを取得
        /// </summary>
        public abstract Task<FilePath> GetItemImageFileAsync();

        /// <summary>
        /// テーマ使用イメージを取得
        /// </summary>
        public abstract Task<FilePath[]> GetUsageImageFilesAsync();

        /// <summary>
        /// サーバーに購入リクエストを発行し、更新用アーカイブなどをダウンロードします
        /// </summary>
        public abstract Task<IShopItemPurchaseResult> PurchaseAndDownloadAsync();

        /// <summary>
        /// Folder where subclasses place downloaded images, as passed in by the owning screen.
        /// </summary>
        protected DirectoryPath BaseDirectory { get; }

        private readonly ReactiveProperty<ShopItemClientStatus> _itemStatus = new();
        private readonly IDisposable _themeListener;

        protected ThemeShopItemDetailBase(DirectoryPath baseDirectory)
        {
            BaseDirectory = baseDirectory;
            // The returned handle is the only reference kept to the registration, and it is
            // released in Dispose.
            _themeListener = GarvivikApplication.Current.Theme.RegisterListener(OnThemeChanged, true, false);
        }

        public IReadOnlyReactiveProperty<ShopItemClientStatus> ItemStatus => _itemStatus;

        /// <summary>
        /// Downloads serverFn into the given file and returns that file. On any failure the file is
        /// deleted and its path is still returned, so callers must allow for a missing file.
        /// </summary>
        protected async Task<FilePath> GetFileInShopAsync(FilePath file, string serverFn)
        {
            try
            {
                var apiClient = new GarvivikApiClient().Asset;
                await file.AsDestructive().WriteAsync(await apiClient.GetInShopAsync(serverFn));
            }
            catch
            {
                file.AsDestructive().Delete();
            }

            return file;
        }

        /// <summary>
        /// Forces a notification, so subscribers hear about the status even when the new flags
        /// equal the old ones.
        /// </summary>
        protected void SetItemStatus(ShopItemClientStatus value)
        {
            _itemStatus.SetValueAndForceNotify(value);
        }

        /// <summary>
        /// Changes only the Applied bit and keeps every other flag. For example, with Applied and
        /// one other flag set, switching to a different theme leaves just the other flag.
        /// </summary>
        private void OnThemeChanged(IGarvivikTheme theme)
        {
            if (ThemeId == theme.Id)
            {
                _itemStatus.Value |= ShopItemClientStatus.Applied;
            }
            else
            {
                _itemStatus.Value &= ~ShopItemClientStatus.Applied;
            }
        }

        /// <summary>
        /// Virtual so subclasses can release their own resources; an override must call this to
        /// unregister the theme listener.
        /// </summary>
        public virtual void Dispose()
        {
            _themeListener.Dispose();
        }
    }
}
