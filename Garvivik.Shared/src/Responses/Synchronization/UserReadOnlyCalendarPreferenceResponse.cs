using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Responses.Synchronization
{
    /// <summary>
    /// Synchronized per-user preference assigning a Color to a read-only calendar; it extends
    /// SynchronizationResponseBase and exposes its id through IIdentifiable.
    /// </summary>
    public class UserReadOnlyCalendarPreferenceResponse : SynchronizationResponseBase, IIdentifiable<UserReadOnlyCalendarPreferenceId>
    {
        /// <summary>
        /// Explicit implementation: ObjectId is visible only through the interface and returns
        /// UserReadOnlyCalendarPreferenceId.
        /// </summary>
        UserReadOnlyCalendarPreferenceId IIdentifiable<UserReadOnlyCalendarPreferenceId>.ObjectId => this.UserReadOnlyCalendarPreferenceId;
        public UserReadOnlyCalendarPreferenceId UserReadOnlyCalendarPreferenceId { get; set; }

        public ReadOnlyCalendarId ReadOnlyCalendarId { get; set; }
        /// <summary>
        /// Not nullable here, unlike the Color of routine and task preferences.
        /// </summary>
        public Color Color { get; set; }
    }
}
