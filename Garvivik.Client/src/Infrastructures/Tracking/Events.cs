/*
 * Defines analytics events as small classes, each exposing a fixed event key and a metadata
 * dictionary through explicit IAnalyticsTrackEvent members. Because the members are explicit, they
 * can be read only through the interface. Events without parameters return an empty dictionary.
 * The others build their dictionary from constructor values, and every read returns a new
 * instance.
 */
using System.Collections.Generic;

namespace Garvivik.Client.Infrastructures.Tracking
{
    public class Introduction : IAnalyticsTrackEvent // チュートリアルの最初のメッセージが表示された直後（おはなしスキップボタンが表示される前）
    {
        string                    IAnalyticsTrackEvent.Key      => "introduction";
        IReadOnlyDictionary<string, object> IAnalyticsTrackEvent.Metadata => new Dictionary<string, object>();
    }

    /// <summary>
    /// The key sent to analytics differs from the class name here: BeginOnboarding reports
    /// "tutorial_begin", and FinishOnboarding reports "tutorial_complete".
    /// </summary>
    public class BeginOnboarding : IAnalyticsTrackEvent // チュートリアルの「おはなしスキップ」ボタンを押下したとき（おはなしスキップの確認ダイアログが表示される前）
    {
        string                    IAnalyticsTrackEvent.Key      => "tutorial_begin";
        IReadOnlyDictionary<string, object> IAnalyticsTrackEvent.Metadata => new Dictionary<string, object>();
    }

    public class FinishOnboarding : IAnalyticsTrackEvent // チュートリアルが終了した直後（おはなしスキップの確認ダイアログにおいて「はい」を押下した直後）
    {
        string                    IAnalyticsTrackEvent.Key      => "tutorial_complete";
        IReadOnlyDictionary<string, object> IAnalyticsTrackEvent.Metadata => new Dictionary<string, object>();
    }

    public class Login : IAnalyticsTrackEvent
    {
        string                    IAnalyticsTrackEvent.Key      => "login";
        /// <summary>
        /// For example, new Login(true) yields a method value of "MailAddress", and new
        /// Login(false) yields "ScreenName".
        /// </summary>
        IReadOnlyDictionary<string, object> IAnalyticsTrackEvent.Metadata => new Dictionary<string, object>
        {
            ["method"] = UsingEmailAddress ? "MailAddress" : "ScreenName"
        };

        public bool UsingEmailAddress { get; }

        public Login(bool usingEmailAddress)
        {
            UsingEmailAddress = usingEmailAddress;
        }
    }

    public class SignUp : IAnalyticsTrackEvent
    {
        string                    IAnalyticsTrackEvent.Key      => "sign_up";
        IReadOnlyDictionary<string, object> IAnalyticsTrackEvent.Metadata => new Dictionary<string, object>();
    }

    public class PresentOffer : IAnalyticsTrackEvent
    {
        string                    IAnalyticsTrackEvent.Key      => "present_offer";
        /// <summary>
        /// ItemId is stored boxed as a long. The string values are passed through unchecked, so
        /// they may be null.
        /// </summary>
        IReadOnlyDictionary<string, object> IAnalyticsTrackEvent.Metadata => new Dictionary<string, object>
        {
            ["item_id"]       = ItemId,
            ["item_name"]     = ItemName,
            ["item_category"] = ItemCategory,
        };

        public long ItemId { get; }
        public string ItemName { get; }
        public string ItemCategory { get; }

        public PresentOffer(long itemId, string itemName, string itemCategory)
        {
            ItemId = itemId;
            ItemName = itemName;
            ItemCategory = itemCategory;
        }
    }

    public class AdImpression : IAnalyticsTrackEvent
    {
        string IAnalyticsTrackEvent.                    Key      => "advertisement_impression";
        /// <summary>
        /// The metadata key is "provider", although the property it is read from is AdNetwork.
        /// </summary>
        IReadOnlyDictionary<string, object> IAnalyticsTrackEvent.Metadata => new Dictionary<string, object>
        {
            ["provider"] = AdNetwork,
        };

        public string AdNetwork { get; }

        public AdImpression(string adNetwork)
        {
            AdNetwork = adNetwork;
        }
    }
}
