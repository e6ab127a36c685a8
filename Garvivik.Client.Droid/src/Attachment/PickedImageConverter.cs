/*
 * Turns an image picked through a content URI into a PickedAttachmentFile backed by a new file in
 * the temp ImagePicker directory. The work runs as a background task. It reads the MIME type,
 * opens a read descriptor and decodes only the bounds. It then either re-encodes the image or
 * copies the bytes unchanged. Any failure is logged and yields null after the partial file is
 * removed.
 */
using System.Threading.Tasks;
using Android.Content;
using JetBrains.Annotations;
using Java.IO;
using Android.Runtime;
using Android.Net;
using Android.Graphics;
using Android.Media;
using Garvivik.Client.Droid.Graphics;
using Mio;
using Mio.Destructive;
using Java.Nio.Channels;
using Java.Nio.Channels.Spi;
using Size = System.Drawing.Size;

namespace Garvivik.Client.Droid.Attachment
{
    public static class PickedImageConverter
    {
        /// <summary>
        /// Images with a side longer than this are downsampled and resized to fit inside a square
        /// of this size.
        /// </summary>
        private const int _maxImageSideLength = 2048;
        private static readonly Size _maxImageSize = new Size(_maxImageSideLength, _maxImageSideLength);

        public static Task<PickedAttachmentFile> ToPickedAttachmentFile([NotNull] Uri pickedUri, ContentResolver contentResolver)
        {
            return Task.Run(
                () =>
                {
                    // A millisecond timestamp followed by a dashless Guid gives each copy its own
                    // name.
                    var fileName = $"{GarvivikApplication.Current.Clock.RealNow().DateTimeOffset:yyyyMMddHHmmssfff}_{System.Guid.NewGuid():N}";

                    // Copy to local
                    var filePath = GarvivikApplication.Current.Directories.Temp.ChildDirectory("ImagePicker").EnsureCreated().ChildFile(fileName)
                                                      .AsDestructive();

                    Android.OS.ParcelFileDescriptor pfd = null;
                    try
                    {
                        // Without a MIME type nothing is opened or written, and the result is
                        // null.
                        var imageMimeType = contentResolver.GetType(pickedUri);
                        if (imageMimeType == null)
                        {
                            Logger.Warn($"{pickedUri} の MimeType を取得出来ませんでした。");
                            return null;
                        }

                        pfd = contentResolver.OpenFileDescriptor(pickedUri, "r");
                        if (pfd?.FileDescriptor == null)
                        {
                            Logger.Warn($"{pickedUri} の {"FileDescriptor"} を開けませんでした。");
                            return null;
                        }

                        // With InJustDecodeBounds set, the decode fills OutWidth and OutHeight
                        // without producing a bitmap.
                        var options = new BitmapFactory.Options {InJustDecodeBounds = true};
                        BitmapFactory.DecodeFileDescriptor(pfd.FileDescriptor, null, options);

                        // Only a side strictly greater than 2048 triggers resizing, so exactly
                        // 2048 passes; an unsupported MIME type forces re-encoding even for small
                        // images.
                        var shouldResize = _maxImageSideLength < options.OutHeight || _maxImageSideLength < options.OutWidth;
                        if (shouldResize || !imageMimeType.IsSupportedMimeType())
                        {
                            // The sample size is the integer ratio of the longest side to 2048: a
                            // 5000 by 3000 image gives 2, while a 3000 by 1000 image gives 1 and
                            // leaves all shrinking to Resize.
                            var maxSideLength = options.OutHeight < options.OutWidth ? options.OutWidth : options.OutHeight;
                            var inSampleSize = shouldResize ? maxSideLength / _maxImageSideLength : 1;

                            options.InJustDecodeBounds = false;
                            options.InSampleSize = inSampleSize;
                            var bitmap = BitmapFactory.DecodeFileDescriptor(pfd.FileDescriptor, null, options);
                            // EXIF-capable types have their orientation tag read, defaulting to
                            // Normal, and are saved as JPEG; every other type becomes PNG.
                            var isExif = imageMimeType.IsExifImplementType();

                            var orientation = isExif
                                ? (Orientation) new ExifInterface(pfd.FileDescriptor).GetAttributeInt(ExifInterface.TagOrientation, (int) Orientation.Normal)
                                : Orientation.Normal;

                            // Orientation is applied only when resizing; an image re-encoded only
                            // because of its type is written as decoded.
                            var resized = shouldResize ? bitmap.Resize(_maxImageSize, ImageResizeMode.FitInside, orientation) : bitmap;

                            using (var fos = new System.IO.FileStream(filePath.FullName, System.IO.FileMode.OpenOrCreate))
                            {
                                var compressFormat = isExif
                                    ? Bitmap.CompressFormat.Jpeg
                                    : Bitmap.CompressFormat.Png; // ファイル形式に依らず再エンコードされるので、画像から正しい MimeType を取ることが出来ない。
                                resized.Compress(compressFormat, 100, fos);
                                fos.Close();


                                // The reported MIME type follows the output encoding, not the
                                // source.
                                return new PickedAttachmentFile(filePath, isExif ? "image/jpeg" : "image/png");
                            }
                        }

                        // Images of a supported type within the size limit are copied unchanged
                        // through file channels, which the disposable wrappers close even on
                        // error, and they keep the source MIME type.
                        using (var inChannel = new FileInputStream(pfd.FileDescriptor).Channel.ToDisposable(channel => channel.Close()))
                        using (var outChannel = new FileOutputStream(filePath.FullName, false).Channel.ToDisposable(channel => channel.Close()))
                        {
                            outChannel.Value.TransferFrom(inChannel.Value, 0, inChannel.Value.Size());
                            return new PickedAttachmentFile(filePath, imageMimeType);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // The partial file is removed before returning null; if deletion fails,
                        // the deletion error is rethrown and the task faults instead.
                        Logger.Warn($"{pickedUri.ToString()} から {filePath.FullName} へのコピーに失敗しました。{ex}");

                        try
                        {
                            if (filePath.Exists()) filePath.Delete();
                        }
                        catch (System.Exception ex2)
                        {
                            Logger.Warn($"作成した一時ファイル {filePath.FullName} の削除に失敗しました。{ex2}");
                            throw;
                        }

                        return null;
                    }
                    finally
                    {
                        // The descriptor is closed on every path, including the early null
                        // returns.
                        pfd?.Close();
                    }
                }
            );
        }
    }
}
