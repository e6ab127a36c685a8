/*
 * Holds one stamp shop external link record for MessagePack and converts it to and from
 * StampShopExternalLinkMasterResponse. The record ties a stamp set commodity id to a shop external
 * link template id and adds its own title and URL. Create unwraps all three typed ids to ints and
 * converts the server timestamps, and ToResponse rewraps and converts them back.
 */
using System;
using MessagePack;
using Garvivik.Shared;
using Garvivik.Shared.Responses;
using Garvivik.Client.Repositories.Defaults;

namespace Garvivik.Client.Droid.Serialization.MasterData
{
	[MessagePackObject]
	public class StampShopExternalLinkMasterMessagePackObject
	{

		/// <summary>
		/// Keys 0 to 7 are packed array positions. The three ids in keys 0 to 2 all share the int
		/// type, so reordering their keys would swap values with no error.
		/// </summary>
		[Key(0)]
		public int StampShopExternalLinkId { get; set; }

		[Key(1)]
		public int StampSetCommodityId { get; set; }

		[Key(2)]
		public int ShopExternalLinkTemplateId { get; set; }

		/// <summary>
		/// The null! initializers only quiet the nullable warning. Create or deserialization
		/// assigns both strings, and the strings are copied unchanged in both directions.
		/// </summary>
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

		/// <summary>
		/// A null ServerDeletedAt stays null, and a present one is converted like the other server
		/// timestamps.
		/// </summary>
		public static StampShopExternalLinkMasterMessagePackObject Create(StampShopExternalLinkMasterResponse response)
			=> new StampShopExternalLinkMasterMessagePackObject
			{
				StampShopExternalLinkId = Garvivik.Shared.StampShopExternalLinkId.UnsafeGetValue(response.StampShopExternalLinkId),
				StampSetCommodityId = Garvivik.Shared.StampSetCommodityId.UnsafeGetValue(response.StampSetCommodityId),
				ShopExternalLinkTemplateId = Garvivik.Shared.ShopExternalLinkTemplateId.UnsafeGetValue(response.ShopExternalLinkTemplateId),
				LinkTitle = response.LinkTitle,
				LinkUrl = response.LinkUrl,
				ServerCreatedAt = RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerCreatedAt),
				ServerUpdatedAt = RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerUpdatedAt),
				ServerDeletedAt = response.ServerDeletedAt.HasValue ? RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerDeletedAt.Value) : null
			};

		public StampShopExternalLinkMasterResponse ToResponse()
			=> new StampShopExternalLinkMasterResponse
			{
				StampShopExternalLinkId = new StampShopExternalLinkId(StampShopExternalLinkId),
				StampSetCommodityId = new StampSetCommodityId(StampSetCommodityId),
				ShopExternalLinkTemplateId = new ShopExternalLinkTemplateId(ShopExternalLinkTemplateId),
				LinkTitle = LinkTitle,
				LinkUrl = LinkUrl,
				ServerCreatedAt = RealmConvert.DateTimeOffsetToJstServerDateTime(ServerCreatedAt),
				ServerUpdatedAt = RealmConvert.DateTimeOffsetToJstServerDateTime(ServerUpdatedAt),
				ServerDeletedAt = ServerDeletedAt.HasValue ? RealmConvert.DateTimeOffsetToJstServerDateTime(ServerDeletedAt.Value) : (JstServerDateTime? )null
			};

	}

}
