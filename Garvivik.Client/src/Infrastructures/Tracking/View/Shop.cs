/*
 * Analytics event for viewing a shop item list, reporting one item_category string. The category
 * either comes from a ShopCategory value mapped to a fixed snake_case string, or is a
 * caller-supplied string stored as given.
 */
using System.Collections.Generic;

namespace Garvivik.Client.Infrastructures.Tracking.View
{
    public class Shop : IAnalyticsTrackEvent
    {
        public enum ShopCategory
        {
            Unknown,
            StampRanking,
            StampNew,
            ThemeRanking,
            ThemeNew,
            ThemeFree,
        }

        string IAnalyticsTrackEvent.Key => "view_item_list";

        IReadOnlyDictionary<string, object> IAnalyticsTrackEvent.Metadata =>
            new Dictionary<string, object> {
                { "item_category", CategoryString },
            };

        public string CategoryString { get; }

        public Shop(ShopCategory category)
        {
            CategoryString = GetCategoryString(category);
        }

        /// <summary>
        /// The string overload bypasses the mapping, so any text, including null, becomes the
        /// metadata value unchanged.
        /// </summary>
        public Shop(string category)
        {
            CategoryString = category;
        }

        /// <summary>
        /// Unknown and any value outside the named members both map to "(unknown)"; for example,
        /// (ShopCategory)42 yields "(unknown)".
        /// </summary>
        private static string GetCategoryString(ShopCategory category) =>
            category switch {
                ShopCategory.StampRanking => "stamp_ranking",
                ShopCategory.StampNew => "stamp_new",
                ShopCategory.ThemeRanking => "theme_ranking",
                ShopCategory.ThemeNew => "theme_new",
                ShopCategory.ThemeFree => "theme_free",
                _ => "(unknown)",
            };
    }
}
