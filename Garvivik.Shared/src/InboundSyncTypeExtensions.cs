/*
 * Sorts inbound sync types into those that go ahead regardless of the server's soft suspension and
 * those that respect it.
 */
namespace Garvivik.Shared
{
    public static class InboundSyncTypeExtensions
    {
        /// <summary>
        /// <see cref="ServerSoftSuspensionStatus"/> を考慮しないかどうか。
        /// </summary>
        public static bool IgnoreSoftSuspension(this InboundSyncType type)
        {
            // The five listed types return true; every other value, including any not listed,
            // falls through to false.
            switch (type)
            {
                case InboundSyncType.Logout:
                case InboundSyncType.PurchasePlan:
                case InboundSyncType.DowngradePremiumToBasic:
                case InboundSyncType.Manual:
                case InboundSyncType.AfterCheckPassword:
                    return true;
                default:
                    return false;
            }
        }
    }
}
