/*
 * Email verification categories, numbered from 1, so zero matches no member.
 */
namespace Garvivik.Shared
{
    public enum EmailVerificationCategory
    {
		RegisterAccountInfo = 1,
		ChangeEmailAddress = 2,
		VerifyEmailAddress = 3,
	}
}
