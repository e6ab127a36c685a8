using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Requests;

/// <summary>
/// 入力の検証が伴うメールアドレス検証コード送信リクエスト
/// </summary>
[Preserve(AllMembers = true)]
public class SendEmailVerificationCodeWithInputValidationRequest
{
    /// <summary>
    /// メールアドレス
    /// </summary>
    public string? EmailAddress { get; set; }

    /// <summary>
    /// パスワード（バリデーション確認に使用される）
    /// </summary>
    public Password Password { get; set; }
}
