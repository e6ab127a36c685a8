/*
 * Holds one ad display ratio master row in a shape MessagePack can store, and converts it to and
 * from AdDisplayRatioMasterResponse. Create flattens the response's wrapped id, enums and
 * JstServerDateTime values into ints and DateTimeOffset values, and ToResponse rebuilds the same
 * types from them, so the two methods are meant to be used as a pair around storage.
 */
using System;
using MessagePack;
using Garvivik.Shared;
using Garvivik.Shared.Responses;

using RealmConvert = Garvivik.Client.Repositories.Defaults.RealmConvert;

namespace Garvivik.Client.Droid.Serialization.MasterData
{
    /// <summary>
    /// With keyAsPropertyName false, each property is written at the array position given by its
    /// Key, so renumbering or reusing a key makes data written earlier load into the wrong
    /// property.
    /// </summary>
    [MessagePackObject(false)]
    public class AdDisplayRatioMasterMessagePackObject
    {
        [Key(0)]
        public int AdDisplayRatioId { get; set; }
        [Key(1)]
        public int DeviceType { get; set; }
        [Key(2)]
        public int AdType { get; set; }
        [Key(3)]
        public int Ratio { get; set; }
        [Key(4)]
        public DateTimeOffset ServerCreatedAt { get; set; }
        [Key(5)]
        public DateTimeOffset ServerUpdatedAt { get; set; }
        /// <summary>
        /// Null means the row has no deletion time, and both conversion methods carry null through
        /// unchanged instead of converting it.
        /// </summary>
        [Key(6)]
        public DateTimeOffset? ServerDeletedAt { get; set; }

        public static AdDisplayRatioMasterMessagePackObject Create(AdDisplayRatioMasterResponse response)
        {
            return new AdDisplayRatioMasterMessagePackObject()
            {
                AdDisplayRatioId = Garvivik.Shared.AdDisplayRatioId.UnsafeGetValue(response.AdDisplayRatioId),
                DeviceType = (int)response.DeviceType,
                AdType = (int)response.AdType,
                Ratio = response.Ratio,
                ServerCreatedAt = RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerCreatedAt),
                ServerUpdatedAt = RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerUpdatedAt),
                ServerDeletedAt = response.ServerDeletedAt.HasValue ? (DateTimeOffset?)RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerDeletedAt.Value) : (DateTimeOffset?)null
            };
        }

        /// <summary>
        /// The int-to-enum casts do not check the value, so a stored number with no matching
        /// DeviceTypes or AdType member comes back as that bare number.
        /// </summary>
        public AdDisplayRatioMasterResponse ToResponse()
        {
            return new AdDisplayRatioMasterResponse()
            {
                AdDisplayRatioId = new AdDisplayRatioId(AdDisplayRatioId),
                DeviceType = (DeviceTypes)DeviceType,
                AdType = (AdType)AdType,
                Ratio = Ratio,
                ServerCreatedAt = RealmConvert.DateTimeOffsetToJstServerDateTime(ServerCreatedAt),
                ServerUpdatedAt = RealmConvert.DateTimeOffsetToJstServerDateTime(ServerUpdatedAt),
                ServerDeletedAt = ServerDeletedAt.HasValue ? RealmConvert.DateTimeOffsetToJstServerDateTime(ServerDeletedAt.Value) : (JstServerDateTime?)null
            };
        }
    }
}
