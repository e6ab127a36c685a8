/*
 * Passed by providers to the service, which calls RenderAd with its ad container.
 */
using Android.Content;
using Android.Widget;

namespace Garvivik.Client.Droid.Advertisement
{
    public interface IAdvertisementRenderer
    {
        void RenderAd(FrameLayout adView, Context context);
    }
}
