/*
 * MessagePack form of a theme shop external link master record, converted to and from
 * ThemeShopExternalLinkMasterResponse. Typed ids are stored as plain ints through UnsafeGetValue
 * and wrapped again with their constructors in ToResponse. Server timestamps pass through
 * RealmConvert between JstServerDateTime and DateTimeOffset in each direction. An absent deletion
 * time stays null both ways.
 */
using System;
using MessagePack;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Responses;

namespace Garvivik.Client.Droid.Serialization.MasterData
{
    [MessagePackObject]
    public class ThemeShopExternalLinkMasterMessagePackObject
    {
        /// <summary>
        /// Keys 0 to 7 fix each field's position in the serialized data, and Create and ToResponse
        /// map the same eight fields.
        /// </summary>
        [Key(0)]
        public int ThemeShopExternalLinkId { get; set; }

        [Key(1)]
        public int ThemeCommodityId { get; set; }

        [Key(2)]
        public int ShopExternalLinkTemplateId { get; set; }

        [Key(3)]
        public string LinkTitle { get; set; } = null!;

        [Key(4)]
        public string LinkUrl { get; set; } = null!;

        [Key(5)]
        public DateTimeOffset ServerCreatedAt { get; set; }

        [Key(6)]
        public DateTimeOffset ServerUpdatedAt { get; set; }

        [Key(7)]
        public DateTimeOffset? ServerDeletedAt { get; set; }

        public static ThemeShopExternalLinkMasterMessagePackObject Create(ThemeShopExternalLinkMasterResponse response) =>
            new ThemeShopExternalLinkMasterMessagePackObject()
            {
                ThemeShopExternalLinkId = Garvivik.Shared.ThemeShopExternalLinkId.UnsafeGetValue(response.ThemeShopExternalLinkId),
                ThemeCommodityId = Garvivik.Shared.ThemeCommodityId.UnsafeGetValue(response.ThemeCommodityId),
                ShopExternalLinkTemplateId = Garvivik.Shared.ShopExternalLinkTemplateId.UnsafeGetValue(response.ShopExternalLinkTemplateId),
                LinkTitle = response.LinkTitle,
                LinkUrl = response.LinkUrl,
                ServerCreatedAt = RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerCreatedAt),
                ServerUpdatedAt = RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerUpdatedAt),
                ServerDeletedAt = response.ServerDeletedAt.HasValue
                    ? RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerDeletedAt.Value)
                    : default(DateTimeOffset?),
            };

        public ThemeShopExternalLinkMasterResponse ToResponse() =>
            new ThemeShopExternalLinkMasterResponse()
            {
                ThemeShopExternalLinkId = new Garvivik.Shared.ThemeShopExternalLinkId(ThemeShopExternalLinkId),
                ThemeCommodityId = new Garvivik.Shared.ThemeCommodityId(ThemeCommodityId),
                ShopExternalLinkTemplateId = new Garvivik.Shared.ShopExternalLinkTemplateId(ShopExternalLinkTemplateId),
                LinkTitle = LinkTitle,
                LinkUrl = LinkUrl,
                ServerCreatedAt = RealmConvert.DateTimeOffsetToJstServerDateTime(ServerCreatedAt),
                ServerUpdatedAt = RealmConvert.DateTimeOffsetToJstServerDateTime(ServerUpdatedAt),
                ServerDeletedAt = ServerDeletedAt.HasValue
                    ? RealmConvert.DateTimeOffsetToJstServerDateTime(ServerDeletedAt.Value)
                    : default(JstServerDateTime?),
            };
    }
}
