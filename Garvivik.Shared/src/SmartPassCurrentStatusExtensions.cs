/*
 * Reports whether a SmartPass status grants benefits; only ValidMember does.
 */
namespace Garvivik.Shared
{
    public static class SmartPassCurrentStatusExtensions
    {
        public static bool HasBenefit(this SmartPassCurrentStatus value) => value is SmartPassCurrentStatus.ValidMember;
    }
}
