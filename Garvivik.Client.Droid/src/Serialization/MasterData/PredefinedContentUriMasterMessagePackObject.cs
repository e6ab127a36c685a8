/*
 * Stores one predefined content URI master row for MessagePack and converts it to and from
 * PredefinedContentUriMasterResponse. Create unwraps the id with UnsafeGetValue and stores the
 * content type enum as an int, and ToResponse wraps and casts them back. Uri is a plain string
 * copied both ways with no parsing, and server timestamps pass through RealmConvert, with a null
 * deletion time kept as null.
 */
using System;
using MessagePack;
using Garvivik.Shared;
using Garvivik.Shared.Responses;

using RealmConvert = Garvivik.Client.Repositories.Defaults.RealmConvert;

namespace Garvivik.Client.Droid.Serialization.MasterData
{
    /// <summary>
    /// Properties are written as an array in Key order, so the key numbers must stay as they are
    /// for stored data to load.
    /// </summary>
    [MessagePackObject(false)]
    public class PredefinedContentUriMasterMessagePackObject
    {
        [Key(0)]
        public int PredefinedContentUriId { get; set; }
        [Key(1)]
        public int ContentType { get; set; }
        /// <summary>
        /// Kept as the same string reference in both directions, so it is neither checked nor
        /// normalized here.
        /// </summary>
        [Key(2)]
        public string Uri { get; set; }
        [Key(3)]
        public DateTimeOffset ServerCreatedAt { get; set; }
        [Key(4)]
        public DateTimeOffset ServerUpdatedAt { get; set; }
        [Key(5)]
        public DateTimeOffset? ServerDeletedAt { get; set; }

        public static PredefinedContentUriMasterMessagePackObject Create(PredefinedContentUriMasterResponse response)
        {
            return new PredefinedContentUriMasterMessagePackObject()
            {
                PredefinedContentUriId = Garvivik.Shared.PredefinedContentUriId.UnsafeGetValue(response.PredefinedContentUriId),
                ContentType = (int)response.ContentType,
                Uri = response.Uri,
                ServerCreatedAt = RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerCreatedAt),
                ServerUpdatedAt = RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerUpdatedAt),
                ServerDeletedAt = response.ServerDeletedAt.HasValue ? (DateTimeOffset?)RealmConvert.JstServerDateTimeToDateTimeOffset(response.ServerDeletedAt.Value) : (DateTimeOffset?)null
            };
        }

        /// <summary>
        /// The cast to PredefinedContentType accepts any stored int, including numbers with no
        /// named member.
        /// </summary>
        public PredefinedContentUriMasterResponse ToResponse()
        {
            return new PredefinedContentUriMasterResponse()
            {
                PredefinedContentUriId = new PredefinedContentUriId(PredefinedContentUriId),
                ContentType = (PredefinedContentType)ContentType,
                Uri = Uri,
                ServerCreatedAt = RealmConvert.DateTimeOffsetToJstServerDateTime(ServerCreatedAt),
                ServerUpdatedAt = RealmConvert.DateTimeOffsetToJstServerDateTime(ServerUpdatedAt),
                ServerDeletedAt = ServerDeletedAt.HasValue ? RealmConvert.DateTimeOffsetToJstServerDateTime(ServerDeletedAt.Value) : (JstServerDateTime?)null
            };
        }
    }
}
