/*
 * Carries an inquiry: its kind, an email address, optional user and client ids, an InquiryId
 * string, and the same device and app fields as LoginRequest.
 */
namespace Garvivik.Shared.Requests
{
    public class InquireRequest
    {
        public InquiryKind Kind { get; set; }
        public string EmailAddress { get; set; }

        // ログイン前の状況で同期データベースを削除してしまった場合は、以前のUserIdの情報を参照し、ログインを完了させる。
        public UserId? UserId { get; set; }
        /// <summary>
        /// Nullable like UserId, so either id may be absent.
        /// </summary>
        public UserClientId? UserClientId { get; set; }

        public string InquiryId { get; set; }
        public DeviceTypes DeviceType { get; set; }
        public DeviceAttribute DeviceAttribute { get; set; }
        public DeviceName DeviceName { get; set; }
        public string OS { get; set; }
        public string OSVersion { get; set; }
        public string AppVersion { get; set; }
    }
}
