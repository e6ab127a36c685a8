using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Requests;

/// <summary>
/// メールアドレスの有効性確認のリクエスト
/// </summary>
[Preserve(AllMembers = true)]
public class GetEmailAddressStateRequest
{
}
