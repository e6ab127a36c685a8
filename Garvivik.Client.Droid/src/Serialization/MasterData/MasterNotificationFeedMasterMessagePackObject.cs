/*
 * Stores one master notification feed row for MessagePack and converts it to and from
 * MasterNotificationFeedMasterResponse. Create turns the category enum into an int and every
 * JstServerDateTime into a DateTimeOffset through RealmConvert, and ToResponse reverses each step.
 * The id and the interval are plain ints on both sides, so they are copied with no wrapping.
 */
using System;
using MessagePack;
using Garvivik.Shared;
using Garvivik.Shared.Responses;

using RealmConvert = Garvivik.Client.Repositories.Defaults.RealmConvert;

namespace Garvivik.Client.Droid.Serialization.MasterData
{
    /// <summary>
    /// Properties are written as an array ordered by Key, so these numbers must stay fixed for data
    /// already written to keep reading back correctly.
    /// </summary>
    [MessagePackObject(false)]
    public class MasterNotificationFeedMasterMessagePackObject
    {
        [Key(0)]
        public int MasterNotificationFeedMasterId { get; set; }
        [Key(1)]
        public int Category { get; set; }
        /// <summary>
        /// Timestamp goes through the same RealmConvert conversion as the three server timestamps,
        /// in both directions.
        /// </summary>
        [Key(2)]
        public DateTimeOffset Timestamp { get; set; }
        /// <summary>
        /// Copied as-is both ways, so no unit conversion happens here.
        /// </summary>
        [Key(3)]
        public int InquiryIntervalMinutes { get; set; }
        [Key(4)]
        public DateTimeOffset ServerCreatedAt { get; set; }
        [Key(5)]
        public DateTimeOffset ServerUpdatedAt { get; set; }
        /// <summary>
        /// Null marks a row with no deletion time, and it stays null through Create and ToResponse.
        /// </summary>
        [Key(6)]
        public DateTimeOffset? ServerDeletedAt { get; set; }

        public static MasterNotificationFeedMasterMessagePackObject Create(MasterNotificationFeedMasterResponse response)
        {
            return new MasterNotificationFeedMasterMessagePackObject()
            {
                MasterNotificationFeedMasterId = response.MasterNotificationFeedMasterId,
                Category = (int)response.Category,
                Timestamp = RealmConvert.JstServerDateTimeToDateTimeOffset(response.Timestamp),
                InquiryIntervalMinutes = response.InquiryIntervalMinutes,
                ServerCreatedAt = RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerCreatedAt),
                ServerUpdatedAt = RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerUpdatedAt),
                ServerDeletedAt = response.ServerDeletedAt.HasValue ? (DateTimeOffset?)RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerDeletedAt.Value) : (DateTimeOffset?)null
            };
        }

        /// <summary>
        /// Casting Category back to MasterNotificationFeedCategory does not check that the stored
        /// number names a defined member.
        /// </summary>
        public MasterNotificationFeedMasterResponse ToResponse()
        {
            return new MasterNotificationFeedMasterResponse()
            {
                MasterNotificationFeedMasterId = MasterNotificationFeedMasterId,
                Category = (MasterNotificationFeedCategory)Category,
                Timestamp = RealmConvert.DateTimeOffsetToJstServerDateTime(Timestamp),
                InquiryIntervalMinutes = InquiryIntervalMinutes,
                ServerCreatedAt = RealmConvert.DateTimeOffsetToJstServerDateTime(ServerCreatedAt),
                ServerUpdatedAt = RealmConvert.DateTimeOffsetToJstServerDateTime(ServerUpdatedAt),
                ServerDeletedAt = ServerDeletedAt.HasValue ? RealmConvert.DateTimeOffsetToJstServerDateTime(ServerDeletedAt.Value) : (JstServerDateTime?)null
            };
        }
    }
}
