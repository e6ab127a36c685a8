using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Requests;

/// <summary>
/// メールアドレス変更リクエスト（メールアドレス検証コードを使用するもの）
/// </summary>
[Preserve(AllMembers = true)]
public class ChangeEmailAddressWithVerifyRequest
{
    /// <summary>
    /// 新しく紐づけるメールアドレス
    /// </summary>
    public string? NewEmailAddress { get; set; }

    /// <summary>
    /// メールアドレス検証のためのコード
    /// </summary>
    public string? EmailVerificationCode { get; set; }

    /// <summary>
    /// 現在のメールアドレスの変更を許可するかどうか
    /// </summary>
    public bool? AllowCurrent { get; set; }
}
