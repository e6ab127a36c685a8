using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Responses.Commerce;

/// <summary>
/// 着せ替えテーマ情報一覧取得のレスポンス（制作者向け情報）
/// </summary>
[Preserve(AllMembers = true)]
public class GetThemeManagerItemsResponse
{
    /// <summary>
    /// 承認状態
    /// </summary>
    public ThemeStatusResponse[]? Statuses { get; set; }
}
