/*
 * Trigger codes are grouped by hundreds: 1 to 4, 100, 200 to 203, 400 and 500, with Debug far off
 * at 10,000; Unknown is zero and so the default.
 */
#nullable enable

namespace Garvivik.Shared
{
    public enum InboundSyncType
    {
        Unknown = 0,
        Startup = 1,
        OnDeactivate = 2,
        OnActivate = 3,
        PeriodicBackground = 4,

        Logout = 100,

        PurchasePlan = 200,
        DowngradePremiumToBasic = 201,
        Inactivate = 202,
        EnableSmartPass = 203,

        Manual = 400,

        // サーバーからのディレクティブ
        AfterCheckPassword = 500,

        // デバッグ
        Debug = 10_000,
    }
}
