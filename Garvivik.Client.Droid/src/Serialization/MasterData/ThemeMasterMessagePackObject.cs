/*
 * Holds one theme master record for MessagePack and converts it to and from ThemeMasterResponse.
 * Create unwraps the typed ThemeId to an int and converts the server timestamps to DateTimeOffset,
 * and ToResponse rewraps the id and converts the timestamps back.
 */
using System;

using MessagePack;

using Garvivik.Shared;
using Garvivik.Shared.Responses;
using Garvivik.Client.Repositories.Defaults;

namespace Garvivik.Client.Droid.Serialization.MasterData
{
	[MessagePackObject]
	public class ThemeMasterMessagePackObject
	{

		/// <summary>
		/// Keys 0 to 4 fix each field's position in the packed array, so changing them breaks
		/// reading data packed earlier.
		/// </summary>
		[Key(0)]
		public int ThemeId { get; set; }

		[Key(1)]
		public int AssetVersion { get; set; }

		[Key(2)]
		public DateTimeOffset ServerCreatedAt { get; set; }

		[Key(3)]
		public DateTimeOffset ServerUpdatedAt { get; set; }

		[Key(4)]
		public DateTimeOffset? ServerDeletedAt { get; set; }

		/// <summary>
		/// AssetVersion is copied unchanged. ServerDeletedAt is converted only when present and is
		/// otherwise left null.
		/// </summary>
		public static ThemeMasterMessagePackObject Create(ThemeMasterResponse response)
			=> new ThemeMasterMessagePackObject
			{
				ThemeId = Garvivik.Shared.ThemeId.UnsafeGetValue(response.ThemeId),
				AssetVersion = response.AssetVersion,
				ServerCreatedAt = RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerCreatedAt),
				ServerUpdatedAt = RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerUpdatedAt),
				ServerDeletedAt = response.ServerDeletedAt.HasValue ? RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerDeletedAt.Value) : null
			};

		/// <summary>
		/// Reverses Create field by field.
		/// </summary>
		public ThemeMasterResponse ToResponse()
			=> new ThemeMasterResponse
			{
				ThemeId = new ThemeId(ThemeId),
				AssetVersion = AssetVersion,
				ServerCreatedAt = RealmConvert.DateTimeOffsetToJstServerDateTime(ServerCreatedAt),
				ServerUpdatedAt = RealmConvert.DateTimeOffsetToJstServerDateTime(ServerUpdatedAt),
				ServerDeletedAt = ServerDeletedAt.HasValue ? RealmConvert.DateTimeOffsetToJstServerDateTime(ServerDeletedAt.Value) : (JstServerDateTime? )null
			};

	}

}
