using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Requests;

/// <summary>
/// 引き継ぎコード発行リクエスト
/// </summary>
[Preserve(AllMembers = true)]
public class IssueTransferCodeRequest
{
    /// <summary>
    /// パスワード
    /// </summary>
    public Password Password { get; set; }
}
