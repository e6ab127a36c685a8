/*
 * Explicit priorities with larger numbers for crash, web view and prompts; Root and DefaultNormal
 * share 0, so they compare equal.
 */
namespace Garvivik.Client.Droid.Views.Infrastructures
{
    public enum OverlayPriority
    {
        Crash = 2800,
        GenericWebView = 2400,
        PasswordPrompt = 2200,
        Passcode = 2100,
        PlanExpired = 2050,
        DefaultAlert = 2000,
        SmartPassMonthlyAuth = 700,
        QuotaExceeded = 600,
        Appeal = 500,
        Onboarding = 200,
        Root = 0,
        DefaultNormal = 0,
    }
}
