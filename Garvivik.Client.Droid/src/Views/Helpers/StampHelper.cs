/*
 * Loads stamp-set tab images and stamp thumbnails as Android bitmaps, resolving each file path
 * asynchronously before decoding it without the flag passed as false.
 */
using System.Threading.Tasks;
using Android.Graphics;
using AndroidX.Core.Graphics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Stamps;
using Mio;

namespace Garvivik.Client.Droid.Views.Helpers
{
    public static class StampHelper
    {
        public static async Task<Bitmap> LoadTabImageAsync(this GarvivikStampSet stampSet)
        {
            var filePath = await stampSet.GetTabImageFileAsync();
            // A missing tab image file gives null instead of an attempted decode.
            if (!filePath.Exists())
            {
                return null;
            }
            return await filePath.LoadBitmapAsync(false);
        }
        
        /// <summary>
        /// Wraps the Stamp by its StampId and uses the GarvivikStamp overload.
        /// </summary>
        public static Task<Bitmap?> LoadImageAsync(this Stamp stamp, StampUsage usage, Bitmap? fallbackImage = null)
        {
            var garvivikStamp = new GarvivikStamp(stamp.StampId);
            return garvivikStamp.LoadImageAsync(usage, fallbackImage);
        }
        
        public static async Task<Bitmap?> LoadImageAsync(this GarvivikStamp? stamp, StampUsage usage, Bitmap? fallbackImage = null)
        {
            // A null stamp returns the caller's fallback image, which may itself be null;
            // otherwise the thumbnail file is resolved and decoded.
            if (stamp is null)
            {
                return fallbackImage;
            }

            var filePath = await stamp.GetThumbnailImageFileAsync();
            return await filePath.LoadBitmapAsync(false);
        }
    }
}
