/*
 * Synchronized preference naming which calendar label definition is the default for a
 * DefaultCalendarLabelTarget, with an IsActive flag. It extends SynchronizationResponseBase and
 * implements IIdentifiable, so code keyed by that interface reads its id.
 */
using Newtonsoft.Json;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class UserDefaultCalendarLabelDefinitionPreferenceResponse : SynchronizationResponseBase, IIdentifiable<UserDefaultCalendarLabelDefinitionPreferenceId>
    {
        /// <summary>
        /// Explicit implementation: ObjectId is reachable only through the interface and returns
        /// the typed id property below.
        /// </summary>
        UserDefaultCalendarLabelDefinitionPreferenceId IIdentifiable<UserDefaultCalendarLabelDefinitionPreferenceId>.ObjectId => this.UserDefaultCalendarLabelDefinitionPreferenceId;
        public UserDefaultCalendarLabelDefinitionPreferenceId UserDefaultCalendarLabelDefinitionPreferenceId { get; set; }
        public DefaultCalendarLabelTarget DefaultCalendarLabelTarget { get; set; }
        public CalendarLabelDefinitionId CalendarLabelDefinitionId { get; set; }
        public bool IsActive { get; set; }
    }
}
