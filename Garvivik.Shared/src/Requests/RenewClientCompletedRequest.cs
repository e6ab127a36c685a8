using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Requests;

/// <summary>
/// ユーザークライアント情報更新完了リクエスト
/// </summary>
[Preserve(AllMembers = true)]
public class RenewClientCompletedRequest
{
    /// <summary>
    /// 古いユーザークライアントID
    /// </summary>
    public UserClientId OldUserClientId { get; set; }
}
