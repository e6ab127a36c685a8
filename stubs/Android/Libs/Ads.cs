// Stands in for Google Mobile Ads (Android.Gms.Ads) and Lottie (Com.Airbnb.Lottie): an ad view
// that shows nothing, and an animation view that keeps its settings and never plays frames.
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;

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
