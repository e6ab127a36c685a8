/*
 * Holds the default values used when a user, client preference, reminder preference, label,
 * notebook or interop setting has no value of its own. Expression-bodied properties build their
 * value again on each read. InboxCategoryColor and the private stamp color are computed once, when
 * the class is first initialized.
 */
using Garvivik.Shared.Media;

namespace Garvivik.Shared
{
    public static class DefaultValues
    {
        public static class User
        {
            public static string? Name => null;
            public static RegistrationType RegistrationType => RegistrationType.Unregistered;
        }

        public static class UserClientPreference
        {
            public static ThemeId ThemeId => new ThemeId(0);
            public static bool AnnouncementEnabled => true;
            public static bool PromotionEnabled => true;
            public static bool PasscodeEnabled => false;
            public static CalendarBandSize CalendarBandSize => CalendarBandSize.Large;
            public static UserClientPreferenceAttributes Attributes => UserClientPreferenceAttributes.None;
            public static BiometricLockStatus BiometricLockStatus => BiometricLockStatus.Undetermined;
        }

        public static class DailyReminderPreference
        {
            /// <summary>
            /// 28 * 60 = 1,680 minutes, which is 28 hours. This is below MarginMinutes.ScheduleMax
            /// (10,080), so it passes Validate for both all-day and timed events.
            /// </summary>
            public static MarginMinutes MarginMinutes => new MarginMinutes(28 * 60);
        }

        public static class CalendarLabelDefinition
        {
            /// <summary>
            /// Takes the second entry of KnownColors.StandardColors; that list must therefore have
            /// at least two colors.
            /// </summary>
            public static Color InboxCategoryColor { get; } = KnownColors.StandardColors[1];

            /// <summary>
            /// Derived from InteropCategory.StampCategoryColorId (1) through ToColor.
            /// </summary>
            private static readonly Color StampCategoryColor =
                DefaultValues.InteropCategory.StampCategoryColorId.ToColor();
        }

        public static class Notebook
        {
            public static string InboxName => "マイリスト";
        }

        public static class InteropCategory
        {
            public static int StampCategoryColorId => 1;
        }
    }
}
