/*
 * Stores one row linking a plan to a feature for MessagePack and converts it to and from
 * PlanFeatureMapMasterResponse. Create unwraps both typed ids with UnsafeGetValue and stores the
 * feature enum as an int, and ToResponse rewraps the ids with their constructors and casts the int
 * back. Server timestamps pass through RealmConvert each way, with a null deletion time kept as
 * null.
 */
using System;
using MessagePack;
using Garvivik.Shared;
using Garvivik.Shared.Responses;

using RealmConvert = Garvivik.Client.Repositories.Defaults.RealmConvert;

namespace Garvivik.Client.Droid.Serialization.MasterData
{
    /// <summary>
    /// Properties are written as an array in Key order, so the key numbers must not change once
    /// data exists.
    /// </summary>
    [MessagePackObject(false)]
    public class PlanFeatureMapMasterMessagePackObject
    {
        [Key(0)]
        public int PlanFeatureMapId { get; set; }
        /// <summary>
        /// Holds the same raw number that PlanMasterMessagePackObject.PlanId holds for the plan
        /// this row points to.
        /// </summary>
        [Key(1)]
        public int PlanId { get; set; }
        [Key(2)]
        public int Feature { get; set; }
        [Key(3)]
        public DateTimeOffset ServerCreatedAt { get; set; }
        [Key(4)]
        public DateTimeOffset ServerUpdatedAt { get; set; }
        [Key(5)]
        public DateTimeOffset? ServerDeletedAt { get; set; }

        public static PlanFeatureMapMasterMessagePackObject Create(PlanFeatureMapMasterResponse response)
        {
            return new PlanFeatureMapMasterMessagePackObject()
            {
                PlanFeatureMapId = Garvivik.Shared.PlanFeatureMapId.UnsafeGetValue(response.PlanFeatureMapId),
                PlanId = Garvivik.Shared.PlanId.UnsafeGetValue(response.PlanId),
                Feature = (int)response.Feature,
                ServerCreatedAt = RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerCreatedAt),
                ServerUpdatedAt = RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerUpdatedAt),
                ServerDeletedAt = response.ServerDeletedAt.HasValue ? (DateTimeOffset?)RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerDeletedAt.Value) : (DateTimeOffset?)null
            };
        }

        /// <summary>
        /// The cast to PlanFeature accepts any stored int, so an unknown number is not rejected
        /// here.
        /// </summary>
        public PlanFeatureMapMasterResponse ToResponse()
        {
            return new PlanFeatureMapMasterResponse()
            {
                PlanFeatureMapId = new PlanFeatureMapId(PlanFeatureMapId),
                PlanId = new PlanId(PlanId),
                Feature = (PlanFeature)Feature,
                ServerCreatedAt = RealmConvert.DateTimeOffsetToJstServerDateTime(ServerCreatedAt),
                ServerUpdatedAt = RealmConvert.DateTimeOffsetToJstServerDateTime(ServerUpdatedAt),
                ServerDeletedAt = ServerDeletedAt.HasValue ? RealmConvert.DateTimeOffsetToJstServerDateTime(ServerDeletedAt.Value) : (JstServerDateTime?)null
            };
        }
    }
}
