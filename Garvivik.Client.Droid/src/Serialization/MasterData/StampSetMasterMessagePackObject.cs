/*
 * Holds one stamp set master record for MessagePack and converts it to and from
 * StampSetMasterResponse. Create unwraps the typed StampSetId to an int and converts the server
 * timestamps to DateTimeOffset, and ToResponse does the reverse.
 */
using System;
using MessagePack;
using Garvivik.Shared;
using Garvivik.Shared.Responses;
using Garvivik.Client.Repositories.Defaults;

namespace Garvivik.Client.Droid.Serialization.MasterData
{
	[MessagePackObject]
	public class StampSetMasterMessagePackObject
	{

		/// <summary>
		/// Keys 0 to 4 are array positions in the packed data and must stay fixed for data packed
		/// earlier to deserialize into the same fields.
		/// </summary>
		[Key(0)]
		public int StampSetId { get; set; }

		[Key(1)]
		public int AssetVersion { get; set; }

		[Key(2)]
		public DateTimeOffset ServerCreatedAt { get; set; }

		[Key(3)]
		public DateTimeOffset ServerUpdatedAt { get; set; }

		[Key(4)]
		public DateTimeOffset? ServerDeletedAt { get; set; }

		/// <summary>
		/// AssetVersion passes through unchanged, and ServerDeletedAt is converted only when it has
		/// a value.
		/// </summary>
		public static StampSetMasterMessagePackObject Create(StampSetMasterResponse response)
			=> new StampSetMasterMessagePackObject
			{
				StampSetId = Garvivik.Shared.StampSetId.UnsafeGetValue(response.StampSetId),
				AssetVersion = response.AssetVersion,
				ServerCreatedAt = RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerCreatedAt),
				ServerUpdatedAt = RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerUpdatedAt),
				ServerDeletedAt = response.ServerDeletedAt.HasValue ? RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerDeletedAt.Value) : null
			};

		public StampSetMasterResponse ToResponse()
			=> new StampSetMasterResponse
			{
				StampSetId = new StampSetId(StampSetId),
				AssetVersion = AssetVersion,
				ServerCreatedAt = RealmConvert.DateTimeOffsetToJstServerDateTime(ServerCreatedAt),
				ServerUpdatedAt = RealmConvert.DateTimeOffsetToJstServerDateTime(ServerUpdatedAt),
				ServerDeletedAt = ServerDeletedAt.HasValue ? RealmConvert.DateTimeOffsetToJstServerDateTime(ServerDeletedAt.Value) : (JstServerDateTime? )null
			};

	}

}
