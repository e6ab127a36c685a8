using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Responses.Commerce;

/// <summary>
///     購入復元応答（Android （顧客側へGoogleの購入情報を上書きする前提））
/// </summary>
[Preserve(AllMembers = true)]
public class GoogleRestoreAndCorrectPurchasesResponse
{
    /// <summary>
    ///     プラン
    /// </summary>
    public PlanStatusResponse[]? PlanStatuses { get; set; }

    /// <summary>
    ///     広告削除
    /// </summary>
    public AdRemovalAssignmentReason? AdRemovalStatus { get; set; }

    /// <summary>
    ///     スタンプセット
    /// </summary>
    public StampSetStatusResponse[]? StampSetStatuses { get; set; }

    /// <summary>
    ///     着せ替えテーマ
    /// </summary>
    public ThemeStatusResponse[]? ThemeStatuses { get; set; }

    /// <summary>
    /// ダイアログ情報
    /// </summary>
    public DialogInfo? Dialog { get; set; }

    /// <summary>
    /// ダイアログ情報
    /// </summary>
    [Preserve(AllMembers = true)]
    public class DialogInfo
    {
        /// <summary>
        /// ダイアログのタイトル
        /// </summary>
        public string? Title { get; set; }

        /// <summary>
        /// ダイアログのメッセージ
        /// </summary>
        public string? Message { get; set; }

        /// <summary>
        /// ダイアログの肯定ボタン情報
        /// </summary>
        public ButtonInfo? PositiveButton { get; set; }

        /// <summary>
        /// ダイアログの否定ボタン情報
        /// </summary>
        public ButtonInfo? NegativeButton { get; set; }

        /// <summary>
        /// ダイアログのボタン情報
        /// </summary>
        [Preserve(AllMembers = true)]
        public class ButtonInfo
        {
            /// <summary>
            /// ボタンのタイトル
            /// </summary>
            public string? Title { get; set; }

            /// <summary>
            /// ボタンをクリック時、リンクが開く方法
            /// </summary>
            public BrowserLinkOpeningType? OpeningType { get; set; }

            /// <summary>
            /// ボタンをクリック時、開くリンク
            /// </summary>
            public string? Href { get; set; }
        }
    }
}
