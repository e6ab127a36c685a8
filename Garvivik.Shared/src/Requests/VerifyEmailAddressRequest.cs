using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Requests;

/// <summary>
/// メールアドレス認証リクエスト
/// </summary>
[Preserve(AllMembers = true)]
public class VerifyEmailAddressRequest
{
    /// <summary>
    /// メールアドレス認証に必要なコード
    /// </summary>
    public string? EmailVerificationCode { get; set; }
}
