/*
 * Logout and migration hooks for onboarding, and its steps; steps are spaced by 10, and Complete
 * at 9999 compares above every step.
 */
using System.Collections.Immutable;
using Garvivik.Client.Repositories;

namespace Garvivik.Client.Logics.Procedures.Introduction
{
    public interface IOnboarding
    {
        void CleanForLogout();
        void MigrationCompleted();
    }

    public enum OnboardingStep
    {
        None = 0,

        AppealNotification = 10,
        AppealExternalCalendar = 20,
        AppealFreeTheme = 30,

        Complete = 9999,
    }
}
