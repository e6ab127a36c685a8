/*
 * Settable record that picks, for one user and one DefaultCalendarLabelTarget, which calendar
 * label definition applies by default, with a label that shows only the id and a one-level copy.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    /// <summary>
    /// Default label for a user per DefaultCalendarLabelTarget; IsActive turns it on or off.
    /// </summary>
    public class UserDefaultCalendarLabelDefinitionPreferenceData : UserDataObjectBase
    {
        [NotNull] public ClientUserDefaultCalendarLabelDefinitionPreferenceId UserDefaultCalendarLabelDefinitionPreferenceId { get; set; }
        [NotNull] public UserId UserId { get; set; }
        [NotNull] public DefaultCalendarLabelTarget DefaultCalendarLabelTarget { get; set; }
        [NotNull] public ClientCalendarLabelDefinitionId CalendarLabelDefinitionId { get; set; }
        /// <summary>
        /// Clearing IsActive leaves CalendarLabelDefinitionId and the other fields in place, so the
        /// chosen label is kept when the preference is switched off and on again.
        /// </summary>
        [NotNull] public bool IsActive { get; set; }

        public override string ToString() => $"UserDefaultCalendarLabelDefinitionPreference({string.Join(", ", UserDefaultCalendarLabelDefinitionPreferenceId)})";

        public UserDefaultCalendarLabelDefinitionPreferenceData ShallowClone() => (UserDefaultCalendarLabelDefinitionPreferenceData)MemberwiseClone();
    }
}
