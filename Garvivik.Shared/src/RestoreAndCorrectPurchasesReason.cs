/*
 * Restore request reasons; UserRequested, numbered 1, is the only member.
 */
namespace Garvivik.Shared
{
	public enum RestoreAndCorrectPurchasesReason
	{
		UserRequested = 1,
	}
}
