#nullable enable

namespace Garvivik.Shared
{
    /// <summary>
    /// Values start at 1 so zero is never a valid content type.
    /// </summary>
    public enum PredefinedContentType
    {
        ///<summary>
        ///使い方・マニュアル
        ///</summary>
        HowToUse = 1,

        ///<summary>
        ///お知らせ
        ///</summary>
        Information = 2,

        ///<summary>
        ///よくある質問・現在の回答
        ///</summary>
        Faq = 3,

        ///<summary>
        ///よくある質問・過去の回答
        ///</summary>
        FaqPastEvents = 4,

        ///<summary>
        ///よくある質問・期限切れ
        ///</summary>
        FaqPlanExpiry = 5,

        ///<summary>
        ///お問い合わせ
        ///</summary>
        Inquiry = 6,
    }
}
