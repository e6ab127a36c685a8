/*
 * Describes the ownership of one stamp set: id, name, assignment reason, commodity id, optional
 * SKU id, activation time, status and an optional usable-until time.
 */
using Newtonsoft.Json;

namespace Garvivik.Shared.Responses.Commerce
{
    /// <summary>
    /// スタンプセットの保有状況
    /// Have-has status of a stamp set.
    /// </summary>
    public class StampSetStatusResponse {
        public StampSetId StampSetId { get; set; }
        public string Name { get; set; }
        public StampSetAssignmentReason Reason { get; set; }
        /// <summary>
        /// 購入した商品種別を扱いたいときに使用する
        /// </summary>
        public StampSetCommodityId StampSetCommodityId { get; set; }
        public StampSetCommoditySKUId? StampSetCommoditySKUId { get; set; }

        public JstServerDateTime ActivatedAt { get; set; }
        public StampSetStatus Status { get; set; }
        /// <summary>
        /// Nullable, so a status may have no end time, whereas ActivatedAt is always set.
        /// </summary>
        public JstServerDateTime? UsableUntil { get; set; }
    }
}
