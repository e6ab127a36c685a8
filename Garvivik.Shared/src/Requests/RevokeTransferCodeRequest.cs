using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Requests;

/// <summary>
/// 引き継ぎコード取り消しリクエスト
/// </summary>
[Preserve(AllMembers = true)]
public class RevokeTransferCodeRequest
{
}
