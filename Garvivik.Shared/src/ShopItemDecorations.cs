/*
 * Decoration flags NewItem (1) and SalesRankPickup (2) may both apply, giving 3.
 */
#nullable enable
using System;

namespace Garvivik.Shared
{
    [Flags]
    public enum ShopItemDecorations
    {
        None = 0,

        NewItem = 1,

        /// <summary>
        /// ピックアップ（売上ランキングトップ10）
        /// </summary>
        SalesRankPickup = 2,
    }
}
