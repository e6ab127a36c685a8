/*
 * Holds one read-only schedule master record in a form MessagePack can pack, and converts it to
 * and from ReadOnlyScheduleMasterResponse. Create flattens the typed ids to plain longs and every
 * date value to DateTimeOffset through RealmConvert. ToResponse rebuilds the typed values from
 * those fields.
 */
using System;

using MessagePack;

using Garvivik.Shared;
using Garvivik.Shared.Responses;
using Garvivik.Client.Repositories.Defaults;

namespace Garvivik.Client.Droid.Serialization.MasterData
{
	[MessagePackObject]
	public class ReadOnlyScheduleMasterMessagePackObject
	{

		/// <summary>
		/// Keys 0 to 8 set each field's position in the packed array, so renumbering or reusing a
		/// key makes data packed earlier land in the wrong field.
		/// </summary>
		[Key(0)]
		public long ReadOnlyScheduleId { get; set; }

		[Key(1)]
		public long ReadOnlyCalendarId { get; set; }

		/// <summary>
		/// The null! initializer only silences the nullable warning, since Create or the
		/// deserializer assigns the value.
		/// </summary>
		[Key(2)]
		public string Title { get; set; } = null!;

		[Key(3)]
		public DateTimeOffset StartsAt { get; set; }

		[Key(4)]
		public DateTimeOffset EndsAt { get; set; }

		[Key(5)]
		public bool IsAllDay { get; set; }

		[Key(6)]
		public DateTimeOffset ServerCreatedAt { get; set; }

		[Key(7)]
		public DateTimeOffset ServerUpdatedAt { get; set; }

		[Key(8)]
		public DateTimeOffset? ServerDeletedAt { get; set; }

		/// <summary>
		/// StartsAt and EndsAt use the user date conversion, while the three server timestamps use
		/// the JstServerDateTime one. A missing ServerDeletedAt stays null instead of being
		/// converted.
		/// </summary>
		public static ReadOnlyScheduleMasterMessagePackObject Create(ReadOnlyScheduleMasterResponse response)
			=> new ReadOnlyScheduleMasterMessagePackObject
			{
				ReadOnlyScheduleId = Garvivik.Shared.ReadOnlyScheduleId.UnsafeGetValue(response.ReadOnlyScheduleId),
				ReadOnlyCalendarId = Garvivik.Shared.ReadOnlyCalendarId.UnsafeGetValue(response.ReadOnlyCalendarId),
				Title = response.Title,
				StartsAt = RealmConvert.UserDateTimeToDateTimeOffset(response.StartsAt),
				EndsAt = RealmConvert.UserDateTimeToDateTimeOffset(response.EndsAt),
				IsAllDay = response.IsAllDay,
				ServerCreatedAt = RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerCreatedAt),
				ServerUpdatedAt = RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerUpdatedAt),
				ServerDeletedAt = response.ServerDeletedAt.HasValue ? RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerDeletedAt.Value) : null
			};

		/// <summary>
		/// Mirrors Create field by field: it wraps the longs back into their id types and turns
		/// each DateTimeOffset back with the matching RealmConvert method.
		/// </summary>
		public ReadOnlyScheduleMasterResponse ToResponse()
			=> new ReadOnlyScheduleMasterResponse
			{
				ReadOnlyScheduleId = new ReadOnlyScheduleId(ReadOnlyScheduleId),
				ReadOnlyCalendarId = new ReadOnlyCalendarId(ReadOnlyCalendarId),
				Title = Title,
				StartsAt = RealmConvert.DateTimeOffsetToUserDateTime(StartsAt),
				EndsAt = RealmConvert.DateTimeOffsetToUserDateTime(EndsAt),
				IsAllDay = IsAllDay,
				ServerCreatedAt = RealmConvert.DateTimeOffsetToJstServerDateTime(ServerCreatedAt),
				ServerUpdatedAt = RealmConvert.DateTimeOffsetToJstServerDateTime(ServerUpdatedAt),
				ServerDeletedAt = ServerDeletedAt.HasValue ? RealmConvert.DateTimeOffsetToJstServerDateTime(ServerDeletedAt.Value) : (JstServerDateTime? )null
			};

	}

}
