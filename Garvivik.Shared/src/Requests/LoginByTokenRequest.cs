using Garvivik.Shared.Annotations;

namespace Garvivik.Shared.Requests;

/// <summary>
/// トークンを使用したログインリクエスト
/// </summary>
[Preserve(AllMembers = true)]
public class LoginByTokenRequest
{
    /// <summary>
    /// ユーザーID
    /// </summary>
    public UserId UserId { get; set; }

    /// <summary>
    /// トークン
    /// </summary>
    public LoginTemporaryEntryToken Token { get; set; }

    /// <summary>
    /// 使用する端末の種別
    /// </summary>
    public DeviceTypes DeviceType { get; set; }

    /// <summary>
    /// 使用する端末の属性
    /// </summary>
    public DeviceAttribute DeviceAttribute { get; set; }

    /// <summary>
    /// 使用する端末の端末名
    /// </summary>
    public DeviceName DeviceName { get; set; }

    /// <summary>
    /// 使用する端末のOS
    /// </summary>
    public string OS { get; set; }

    /// <summary>
    /// 使用する端末のOSバージョン
    /// </summary>
    public string OSVersion { get; set; }

    /// <summary>
    /// 使用するアプリケーションのバージョン
    /// </summary>
    public string AppVersion { get; set; }
}
