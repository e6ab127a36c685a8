namespace Garvivik.Shared.Responses
{
    /// <summary>
    /// Has two modes, set by whether the request named a screen name.
    /// </summary>
    public class GetAvailableScreenNamesResponse
    {
        /// <summary>
        /// リクエストで提示されたスクリーンネームが利用可能であるかを取得します。
        ///
        /// SPEC: リクエストにスクリーンネームが指定されていない場合はこのプロパティに値は入らない
        /// </summary>
        public bool IsRequestedScreenNameAvailable { get; set; }

        /// <summary>
        /// スクリーンネーム候補群を取得します。
        ///
        /// SPEC: リクエストで提示されたスクリーンネームが利用可能であった場合はスクリーンネーム候補群は提供されない。
        /// SPEC: 候補となるスクリーンネームは十分なユニーク度と可読性を持ったものが利用可能な限り提示される。
        /// </summary>
        public string[] ScreenNameCandidates { get; set; }
    }
}
