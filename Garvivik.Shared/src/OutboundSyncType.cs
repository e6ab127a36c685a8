/*
 * Trigger codes are grouped by hundreds: routine triggers 1 to 5, account steps 100 to 102, plan
 * changes 200 to 203, migrations 300 and 301, Manual 400, 500 and Debug 10,000; Unknown is zero.
 */
#nullable enable

namespace Garvivik.Shared
{
    public enum OutboundSyncType
    {
        Unknown = 0,
        Startup = 1,
        /// <summary>
        /// InboundSyncType has OnActivate and OnDeactivate swapped (3 and 2), so casting between
        /// the enums mismatches these two.
        /// </summary>
        OnActivate = 2,
        OnDeactivate = 3,
        BeforeStartup = 4,
        PeriodicBackground = 5,

        CreateUser = 100,
        Login = 101,
        BackupRestore = 102,

        // --- 以下機種変更に必要 ---
        PurchasePlan = 200,
        DowngradePremiumToBasic = 201,
        Inactivate = 202,
        EnableSmartPass = 203,

        // --- V3 -> V4 コンバート ---
        iOSV3ToV4Migration = 300,

        // --- Android V1 -> V4 コンバート ---
        AndroidV1ToV4Migration = 301,

        // --- 任意 ---
        Manual = 400,

        // --- サーバーからのディレクティブ ---
        AfterCheckPassword = 500,

        // --- デバッグ ---
        Debug = 10_000,
    }
}
