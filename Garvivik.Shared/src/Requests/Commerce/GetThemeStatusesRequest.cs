using Newtonsoft.Json;

namespace Garvivik.Shared.Requests.Commerce
{
    /// <summary>
    /// ユーザー商品状態取得要求
    /// </summary>
    public class GetThemeStatusesRequest
    {
    }
}
