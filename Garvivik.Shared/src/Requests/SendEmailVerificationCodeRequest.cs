using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Requests;

/// <summary>
/// メールアドレス検証コード送信リクエスト
/// </summary>
[Preserve(AllMembers = true)]
public class SendEmailVerificationCodeRequest
{
    /// <summary>
    /// 検証コードの分類
    /// </summary>
    public EmailVerificationCategory Category { get; set; }

    /// <summary>
    /// メールアドレス（null はログイン済みのユーザーを許可）
    /// </summary>
    public string? EmailAddress { get; set; }
}
