/*
 * Pairs a password reset token string with the NewPassword to set.
 */
namespace Garvivik.Shared.Requests
{
    public class ResetPasswordRequest
    {
        public string PasswordResetToken { get; set; }
        public Password NewPassword { get; set; }
    }
}
