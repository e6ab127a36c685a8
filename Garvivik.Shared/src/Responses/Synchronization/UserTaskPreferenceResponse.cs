using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Responses.Synchronization
{
    /// <summary>
    /// Synchronized per-task preference holding an optional color and a star flag; its id is
    /// exposed through IIdentifiable.
    /// </summary>
    public class UserTaskPreferenceResponse : SynchronizationResponseBase, IIdentifiable<UserTaskPreferenceId>
    {
        /// <inheritdoc />
        UserTaskPreferenceId IIdentifiable<UserTaskPreferenceId>.ObjectId => this.UserTaskPreferenceId;
        /// <summary>
        /// Typed id returned through the explicit IIdentifiable ObjectId above.
        /// </summary>
        public UserTaskPreferenceId UserTaskPreferenceId { get; set; }
        public TaskId TaskId { get; set; }
        /// <summary>
        /// Nullable color, while IsStarred below is a plain bool, unlike the nullable star of
        /// routine preferences.
        /// </summary>
        public Color? Color { get; set; }
        public bool IsStarred { get; set; }
    }
}
