/*
 * State sent to the iOS note widget: feature and update flags, a fetch interval in seconds, and an
 * optional note summary. DefaultValueHandling.Include makes Json.NET write the flags and interval
 * even when false or 0, overriding settings that drop defaults.
 */
using Newtonsoft.Json;

namespace Garvivik.Shared.Responses.iOSWidget
{
    public class GetNoteStateResponse
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool IsFeatureEnabled { get; set; }

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public bool IsUpdated { get; set; }
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        public int FetchIntervalSeconds { get; set; }

        /// <summary>
        /// Reference type, so it can be null when no note is sent.
        /// </summary>
        public NoteInfo Note { get; set; }

        public class NoteInfo
        {
            /// <summary>
            /// Nullable, so a NoteInfo can carry a title and summary with no note id.
            /// </summary>
            public NoteId? NoteId { get; set; }
            public string Title { get; set; }
            public string Summary { get; set; }
        }
    }
}
