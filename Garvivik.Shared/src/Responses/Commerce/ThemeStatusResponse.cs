namespace Garvivik.Shared.Responses.Commerce
{
    /// <summary>
    /// テーマの保有状況
    /// Have-has status of a theme.
    /// </summary>
    public class ThemeStatusResponse {
        /// <summary>
        /// 該当テーマの種別の付与に結びついているテーマ基礎情報.
        /// </summary>
        public ThemeId ThemeId { get; set; }
        /// <summary>
        /// Mirrors StampSetStatusResponse: the commodity id is always present and the SKU id is
        /// nullable.
        /// </summary>
        public ThemeAssignmentReason Reason { get; set; }
        /// <summary>
        /// 購入した商品種別を扱いたいときに使用する
        /// </summary>
        public ThemeCommodityId ThemeCommodityId { get; set; } // 連動型
        public ThemeCommoditySKUId? ThemeCommoditySKUId { get; set; }

        public JstServerDateTime ActivatedAt { get; set; }

        /// <summary>
        /// 保有する商品テーマ種別の名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Null means no end date is given for use.
        /// </summary>
        public JstServerDateTime? UsableUntil { get; set; }
        public ThemeStatus Status { get; set; }
    }
}
