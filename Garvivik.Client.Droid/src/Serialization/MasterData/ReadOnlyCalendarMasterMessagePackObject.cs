/*
 * Stores one read-only calendar master row for MessagePack and converts it to and from
 * ReadOnlyCalendarMasterResponse. Create unwraps the id, stores the calendar type as an int and
 * turns the default color into an int through RealmConvert.ColorToInt, and ToResponse reverses
 * each step with IntToColor and the id constructor. Name is copied unchanged, and server
 * timestamps pass through RealmConvert with a null deletion time kept as null.
 */
using System;
using MessagePack;
using Garvivik.Shared;
using Garvivik.Shared.Responses;

using RealmConvert = Garvivik.Client.Repositories.Defaults.RealmConvert;

namespace Garvivik.Client.Droid.Serialization.MasterData
{
    /// <summary>
    /// Properties are written as an array ordered by Key, so key numbers must not be changed once
    /// data exists.
    /// </summary>
    [MessagePackObject(false)]
    public class ReadOnlyCalendarMasterMessagePackObject
    {
        /// <summary>
        /// A long, unlike the int ids of the other master objects in this namespace, because
        /// ReadOnlyCalendarId is built from and unwrapped to this type.
        /// </summary>
        [Key(0)]
        public long ReadOnlyCalendarId { get; set; }
        [Key(1)]
        public int CalendarType { get; set; }
        [Key(2)]
        public string Name { get; set; }
        /// <summary>
        /// Color is held as an int produced by RealmConvert.ColorToInt, so reading it back depends
        /// on IntToColor being its inverse.
        /// </summary>
        [Key(3)]
        public int DefaultColor { get; set; }
        [Key(4)]
        public DateTimeOffset ServerCreatedAt { get; set; }
        [Key(5)]
        public DateTimeOffset ServerUpdatedAt { get; set; }
        [Key(6)]
        public DateTimeOffset? ServerDeletedAt { get; set; }

        public static ReadOnlyCalendarMasterMessagePackObject Create(ReadOnlyCalendarMasterResponse response)
        {
            return new ReadOnlyCalendarMasterMessagePackObject()
            {
                ReadOnlyCalendarId = Garvivik.Shared.ReadOnlyCalendarId.UnsafeGetValue(response.ReadOnlyCalendarId),
                CalendarType = (int)response.CalendarType,
                Name = response.Name,
                DefaultColor = RealmConvert.ColorToInt(response.DefaultColor),
                ServerCreatedAt = RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerCreatedAt),
                ServerUpdatedAt = RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerUpdatedAt),
                ServerDeletedAt = response.ServerDeletedAt.HasValue ? (DateTimeOffset?)RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerDeletedAt.Value) : (DateTimeOffset?)null
            };
        }

        /// <summary>
        /// The cast to ReadOnlyCalendarType does not check that the stored number names a defined
        /// member.
        /// </summary>
        public ReadOnlyCalendarMasterResponse ToResponse()
        {
            return new ReadOnlyCalendarMasterResponse()
            {
                ReadOnlyCalendarId = new ReadOnlyCalendarId(ReadOnlyCalendarId),
                CalendarType = (ReadOnlyCalendarType)CalendarType,
                Name = Name,
                DefaultColor = RealmConvert.IntToColor(DefaultColor),
                ServerCreatedAt = RealmConvert.DateTimeOffsetToJstServerDateTime(ServerCreatedAt),
                ServerUpdatedAt = RealmConvert.DateTimeOffsetToJstServerDateTime(ServerUpdatedAt),
                ServerDeletedAt = ServerDeletedAt.HasValue ? RealmConvert.DateTimeOffsetToJstServerDateTime(ServerDeletedAt.Value) : (JstServerDateTime?)null
            };
        }
    }
}
