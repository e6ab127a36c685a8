using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Requests;

/// <summary>
/// アカウント情報登録リクエスト（設定したメールアドレスへ検証を促すメールを送信するもの）
/// </summary>
[Preserve(AllMembers = true)]
public class RegisterAccountInfoWithVerifyEmailRequest
{
    /// <summary>
    /// メールアドレス
    /// </summary>
    public string? EmailAddress { get; set; }

    /// <summary>
    /// メールアドレス検証のためのコード
    /// </summary>
    public string? EmailVerificationCode { get; set; }

    /// <summary>
    /// パスワード
    /// </summary>
    public Password Password { get; set; }
}
