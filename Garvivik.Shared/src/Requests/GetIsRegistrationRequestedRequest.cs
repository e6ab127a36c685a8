using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Requests;

/// <summary>
///     ユーザー登録の要否取得リクエスト
/// </summary>
[Preserve(AllMembers = true)]
public class GetIsRegistrationRequestedRequest
{
}
