namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// Content-type names the onboarding appeal dialogs report (as AppealContentAppeared's
    /// content type) when they are hidden; named like the other appeal dialogs' tracking types.
    /// </summary>
    public static class TrackingEventTypes
    {
        public const string AppealDialogExternalCalendarHidden = "external_calendar";
        public const string AppealDialogFreeThemeHidden = "free_theme";
    }
}
