/*
 * Stores one plan master row for MessagePack and converts it to and from PlanMasterResponse.
 * Create unwraps the PlanId, stores the grade enum as an int and the attachment quota as a long
 * through RealmConvert, and ToResponse rebuilds each typed value from those fields. Name and
 * Priority are copied unchanged, so a null Name is stored and returned as null.
 */
using System;
using MessagePack;
using Garvivik.Shared;
using Garvivik.Shared.Responses;

using RealmConvert = Garvivik.Client.Repositories.Defaults.RealmConvert;

namespace Garvivik.Client.Droid.Serialization.MasterData
{
    /// <summary>
    /// Properties are written as an array ordered by Key, so renumbering a key breaks reading data
    /// written before.
    /// </summary>
    [MessagePackObject(false)]
    public class PlanMasterMessagePackObject
    {
        [Key(0)]
        public int PlanId { get; set; }
        [Key(1)]
        public string Name { get; set; }
        [Key(2)]
        public int Grade { get; set; }
        [Key(3)]
        public int Priority { get; set; }
        /// <summary>
        /// A long, not an int, because RealmConvert.FileSizeToLong and LongToFileSize are the
        /// conversions used for this field.
        /// </summary>
        [Key(4)]
        public long AttachmentSizeQuota { get; set; }
        [Key(5)]
        public DateTimeOffset ServerCreatedAt { get; set; }
        [Key(6)]
        public DateTimeOffset ServerUpdatedAt { get; set; }
        [Key(7)]
        public DateTimeOffset? ServerDeletedAt { get; set; }

        /// <summary>
        /// The quota goes through RealmConvert.FileSizeToLong, and ToResponse uses LongToFileSize,
        /// so the two must stay inverses for the quota to round-trip.
        /// </summary>
        public static PlanMasterMessagePackObject Create(PlanMasterResponse response)
        {
            return new PlanMasterMessagePackObject()
            {
                PlanId = Garvivik.Shared.PlanId.UnsafeGetValue(response.PlanId),
                Name = response.Name,
                Grade = (int)response.Grade,
                Priority = response.Priority,
                AttachmentSizeQuota = RealmConvert.FileSizeToLong(response.AttachmentSizeQuota),
                ServerCreatedAt = RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerCreatedAt),
                ServerUpdatedAt = RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerUpdatedAt),
                ServerDeletedAt = response.ServerDeletedAt.HasValue ? (DateTimeOffset?)RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerDeletedAt.Value) : (DateTimeOffset?)null
            };
        }

        /// <summary>
        /// Grade is cast back to PlanGrade without checking that the number names a defined member.
        /// </summary>
        public PlanMasterResponse ToResponse()
        {
            return new PlanMasterResponse()
            {
                PlanId = new PlanId(PlanId),
                Name = Name,
                Grade = (PlanGrade)Grade,
                Priority = Priority,
                AttachmentSizeQuota = RealmConvert.LongToFileSize(AttachmentSizeQuota),
                ServerCreatedAt = RealmConvert.DateTimeOffsetToJstServerDateTime(ServerCreatedAt),
                ServerUpdatedAt = RealmConvert.DateTimeOffsetToJstServerDateTime(ServerUpdatedAt),
                ServerDeletedAt = ServerDeletedAt.HasValue ? RealmConvert.DateTimeOffsetToJstServerDateTime(ServerDeletedAt.Value) : (JstServerDateTime?)null
            };
        }
    }
}
