// Stands in for Google Mobile Ads (Android.Gms.Ads) and Lottie (Com.Airbnb.Lottie): an ad view
// that shows nothing, and an animation view that keeps its settings and never plays frames.
// Also for the Java side of the three ad SDKs the app binds (AdGeneration's ADG, Amazon's
// TAM, Five), which answer "no ad": no ad network is reached from here, so each ad the app asks
// for fails through the callback or listener it gave, on the main thread, as an SDK tells of a load
// that found no ad. Their other calls answer the JNI defaults.
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Java.Interop;

namespace Android.Gms.Ads
{
    public class AdView : ViewGroup
    {
        public AdView(Context context) : base(context) { }
        public AdView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        protected AdView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public void Pause() { }
        public void Destroy() { }
    }

    static class AdNetworks
    {
        const string Adg = "com/socdm/d/adgeneration/ADG";
        const string Five = "com/five_corp/ad/FiveAdCustomLayout";

        static void Post(Action action) => new Android.OS.Handler(Android.OS.Looper.MainLooper).Post(action);

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Define()
        {
            // TAM: a bid request finds no bid (no fill).
            JavaSide.Define("com/amazon/device/ads/DTBAdRequest", "loadAd.(Lcom/amazon/device/ads/DTBAdCallback;)V", (self, args) =>
            {
                var callback = HandleTable.Get(args[0]);
                var error = JavaSide.New("com/amazon/device/ads/AdError");
                JavaSide.Fields(error)["code"] = JavaSide.Constant("com/amazon/device/ads/AdError$ErrorCode", "NO_FILL");
                JavaSide.Fields(error)["message"] = "No bid for this slot";
                if (callback != null) Post(() => JavaSide.Call(callback, "onFailure", "(Lcom/amazon/device/ads/AdError;)V", error));
                return null;
            });
            JavaSide.Define("com/amazon/device/ads/AdError", "getCode.()Lcom/amazon/device/ads/AdError$ErrorCode;", (self, args) => JavaSide.Fields(self)["code"]);
            JavaSide.Define("com/amazon/device/ads/AdError", "getMessage.()Ljava/lang/String;", (self, args) => JavaSide.Fields(self)["message"]);

            // ADG: the view keeps its listener; started, its request finds no ad.
            NoAdThroughListener(Adg, "setAdListener.(Lcom/socdm/d/adgeneration/ADGListener;)V", "start.()V", (self, listener) =>
                JavaSide.Call(listener, "onFailedToReceiveAd", "(Lcom/socdm/d/adgeneration/ADGConsts$ADGErrorCode;)V",
                    JavaSide.Constant("com/socdm/d/adgeneration/ADGConsts$ADGErrorCode", "NO_AD")));

            // Five: the layout keeps its listener; its load finds no ad (no fill).
            NoAdThroughListener(Five, "setListener.(Lcom/five_corp/ad/FiveAdListener;)V", "loadAdAsync.()V", (self, listener) =>
                JavaSide.Call(listener, "onFiveAdError", "(Lcom/five_corp/ad/FiveAdInterface;Lcom/five_corp/ad/FiveAdListener$ErrorCode;)V",
                    self, JavaSide.Constant("com/five_corp/ad/FiveAdListener$ErrorCode", "NO_FILL")));
        }

        /// <summary>The Java class keeps the listener its setter is given; its load tells that listener of no ad, on the main thread.</summary>
        static void NoAdThroughListener(string javaClass, string setListener, string load, Action<object, object> fail)
        {
            JavaSide.Define(javaClass, setListener, (self, args) =>
            {
                JavaSide.Fields(self)["listener"] = HandleTable.Get(args[0]);
                return null;
            });
            JavaSide.Define(javaClass, load, (self, args) =>
            {
                if (JavaSide.Fields(self).TryGetValue("listener", out var listener) && listener != null)
                    Post(() => fail(self, listener));
                return null;
            });
        }
    }
}

namespace Com.Airbnb.Lottie
{
    public class LottieAnimationView : Android.Widget.ImageView
    {
        public LottieAnimationView(Context context) : base(context) { }
        public LottieAnimationView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }
        protected LottieAnimationView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public string ImageAssetsFolder { get; set; }
        public int RepeatCount { get; set; }
        public float Progress { get; set; }
        public bool IsAnimating { get; private set; }
        public string AnimationName { get; private set; }
        public void SetAnimation(string assetName) => AnimationName = assetName;
        public void SetAnimation(int rawRes) => AnimationName = rawRes.ToString();
    }
}
