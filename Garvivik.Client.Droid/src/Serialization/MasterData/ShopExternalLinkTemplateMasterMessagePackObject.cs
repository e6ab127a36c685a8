/*
 * Holds one shop external link template master record for MessagePack and converts it to and from
 * ShopExternalLinkTemplateMasterResponse. Create turns the typed id into an int, the two colors
 * into ints via RealmConvert.ColorToInt and the server timestamps into DateTimeOffset. ToResponse
 * reverses each of these steps.
 */
using System;
using MessagePack;
using Garvivik.Shared;
using Garvivik.Shared.Responses;
using Garvivik.Client.Repositories.Defaults;

namespace Garvivik.Client.Droid.Serialization.MasterData
{
	[MessagePackObject]
	public class ShopExternalLinkTemplateMasterMessagePackObject
	{

		/// <summary>
		/// Keys 0 to 7 fix each field's array position in the packed data, so they must stay stable
		/// for data packed earlier to read back into the same fields.
		/// </summary>
		[Key(0)]
		public int ShopExternalLinkTemplateId { get; set; }

		[Key(1)]
		public string TemplateTitle { get; set; } = null!;

		/// <summary>
		/// IconUrl is copied unchanged in both directions, so a null from the response stays null.
		/// </summary>
		[Key(2)]
		public string? IconUrl { get; set; } = null!;

		/// <summary>
		/// Both colors hold the int that ColorToInt returns and are turned back into colors with
		/// IntToColor in ToResponse.
		/// </summary>
		[Key(3)]
		public int ForegroundColor { get; set; }

		[Key(4)]
		public int BackgroundColor { get; set; }

		[Key(5)]
		public DateTimeOffset ServerCreatedAt { get; set; }

		[Key(6)]
		public DateTimeOffset ServerUpdatedAt { get; set; }

		[Key(7)]
		public DateTimeOffset? ServerDeletedAt { get; set; }

		/// <summary>
		/// ServerDeletedAt is converted only when it has a value, and a null is carried over as
		/// null.
		/// </summary>
		public static ShopExternalLinkTemplateMasterMessagePackObject Create(ShopExternalLinkTemplateMasterResponse response)
			=> new ShopExternalLinkTemplateMasterMessagePackObject
			{
				ShopExternalLinkTemplateId = Garvivik.Shared.ShopExternalLinkTemplateId.UnsafeGetValue(response.ShopExternalLinkTemplateId),
				TemplateTitle = response.TemplateTitle,
				IconUrl = response.IconUrl,
				ForegroundColor = RealmConvert.ColorToInt(response.ForegroundColor),
				BackgroundColor = RealmConvert.ColorToInt(response.BackgroundColor),
				ServerCreatedAt = RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerCreatedAt),
				ServerUpdatedAt = RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerUpdatedAt),
				ServerDeletedAt = response.ServerDeletedAt.HasValue ? RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerDeletedAt.Value) : null
			};

		public ShopExternalLinkTemplateMasterResponse ToResponse()
			=> new ShopExternalLinkTemplateMasterResponse
			{
				ShopExternalLinkTemplateId = new ShopExternalLinkTemplateId(ShopExternalLinkTemplateId),
				TemplateTitle = TemplateTitle,
				IconUrl = IconUrl,
				ForegroundColor = RealmConvert.IntToColor(ForegroundColor),
				BackgroundColor = RealmConvert.IntToColor(BackgroundColor),
				ServerCreatedAt = RealmConvert.DateTimeOffsetToJstServerDateTime(ServerCreatedAt),
				ServerUpdatedAt = RealmConvert.DateTimeOffsetToJstServerDateTime(ServerUpdatedAt),
				ServerDeletedAt = ServerDeletedAt.HasValue ? RealmConvert.DateTimeOffsetToJstServerDateTime(ServerDeletedAt.Value) : (JstServerDateTime?)null
			};

	}
}
