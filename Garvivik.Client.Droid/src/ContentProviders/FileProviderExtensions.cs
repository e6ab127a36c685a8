/*
 * Turns a FilePath into a content URI through one of the two FileProviders; the path must lie
 * under that provider's configured XML folders, otherwise GetUriForFile throws instead of
 * returning a URI.
 */
using Android.App;
using Android.Content;
using Android.Net;
using AndroidX.Core.Content;
using Mio;
using Mio.Destructive;
using Java.IO;

namespace Garvivik.Client.Droid.ContentProviders
{
    public static class FileProviderExtensions
    {
        public static Uri GetUriForInAppCamera(this Context context, FilePath path) =>
            FileProvider.GetUriForFile(context, InAppCameraFileProvider.Authority, new File(path.AsDestructive().FullName));

        /// <summary>
        /// Uses the attachment authority, so only files under paths_attachment_files resolve here.
        /// </summary>
        public static Uri GetUriForAttachment(this Context context, FilePath path) =>
            FileProvider.GetUriForFile(context, AttachmentFileProvider.Authority, new File(path.AsDestructive().FullName));
    }
}
