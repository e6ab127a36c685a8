/*
 * Decodes an image file into an Android Bitmap asynchronously. On API levels below 26 it first
 * forces a full, non-blocking garbage collection, unless the caller passes gcIfNeeded false.
 */
using System;
using System.Threading.Tasks;
using Android.Graphics;
using Android.OS;
using Mio;
using Mio.Destructive;

namespace Garvivik.Client.Droid
{
    public static class AndroidFileSystemPathExtensions
    {
        public static Task<Bitmap> LoadBitmapAsync(this FilePath file, bool gcIfNeeded = true)
        {
            // 起動時に画像をまとめてインポートする関係で画像のデコードができませんでした。このため起動時に１回GCする事で回避しています。
            if ((int) Build.VERSION.SdkInt < 26 && gcIfNeeded) GC.Collect(2, GCCollectionMode.Optimized, false);

            // The file is decoded from the full path of its destructive view, and BitmapFactory's
            // own task is returned.
            return BitmapFactory.DecodeFileAsync(file.AsDestructive().FullName);
        }
    }
}
