using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Requests;

/// <summary>
///     ログイン中ユーザー向けパスワード再設定メール送信リクエスト
/// </summary>
[Preserve(AllMembers = true)]
public class SendPasswordResetMailForAuthorizedUserRequest
{
}
