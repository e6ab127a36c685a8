/*
 * Holds one stamp set content record for MessagePack and converts it to and from
 * StampSetContentMasterResponse. The record carries its own id plus a stamp set id and a stamp id.
 * Create unwraps the three typed ids to ints and converts the server timestamps, and ToResponse
 * rewraps and converts them back.
 */
using System;

using MessagePack;

using Garvivik.Shared;
using Garvivik.Shared.Responses;
using Garvivik.Client.Repositories.Defaults;

namespace Garvivik.Client.Droid.Serialization.MasterData
{
	[MessagePackObject]
	public class StampSetContentMasterMessagePackObject
	{

		/// <summary>
		/// Keys 0 to 5 are packed array positions. The three int ids sit in keys 0 to 2 and must
		/// keep their order, or ids would be read into the wrong field.
		/// </summary>
		[Key(0)]
		public int StampSetContentId { get; set; }

		[Key(1)]
		public int StampSetId { get; set; }

		[Key(2)]
		public int StampId { get; set; }

		[Key(3)]
		public DateTimeOffset ServerCreatedAt { get; set; }

		[Key(4)]
		public DateTimeOffset ServerUpdatedAt { get; set; }

		[Key(5)]
		public DateTimeOffset? ServerDeletedAt { get; set; }

		/// <summary>
		/// Each id goes through its own type's UnsafeGetValue. After that the ids are plain ints,
		/// so the compiler no longer catches a swapped StampSetId and StampId.
		/// </summary>
		public static StampSetContentMasterMessagePackObject Create(StampSetContentMasterResponse response)
			=> new StampSetContentMasterMessagePackObject
			{
				StampSetContentId = Garvivik.Shared.StampSetContentId.UnsafeGetValue(response.StampSetContentId),
				StampSetId = Garvivik.Shared.StampSetId.UnsafeGetValue(response.StampSetId),
				StampId = Garvivik.Shared.StampId.UnsafeGetValue(response.StampId),
				ServerCreatedAt = RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerCreatedAt),
				ServerUpdatedAt = RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerUpdatedAt),
				ServerDeletedAt = response.ServerDeletedAt.HasValue ? RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerDeletedAt.Value) : null
			};

		public StampSetContentMasterResponse ToResponse()
			=> new StampSetContentMasterResponse
			{
				StampSetContentId = new StampSetContentId(StampSetContentId),
				StampSetId = new StampSetId(StampSetId),
				StampId = new StampId(StampId),
				ServerCreatedAt = RealmConvert.DateTimeOffsetToJstServerDateTime(ServerCreatedAt),
				ServerUpdatedAt = RealmConvert.DateTimeOffsetToJstServerDateTime(ServerUpdatedAt),
				ServerDeletedAt = ServerDeletedAt.HasValue ? RealmConvert.DateTimeOffsetToJstServerDateTime(ServerDeletedAt.Value) : (JstServerDateTime? )null
			};

	}

}
