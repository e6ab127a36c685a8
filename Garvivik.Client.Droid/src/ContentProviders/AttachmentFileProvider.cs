/*
 * Registers a non-exported FileProvider for attachment files, whose shareable folders come from
 * the paths_attachment_files XML resource; other apps reach a file only through a URI permission
 * granted per request.
 */
using Android.App;
using Android.Content;
using AndroidX.Core.Content;
using JetBrains.Annotations;

namespace Garvivik.Client.Droid.ContentProviders
{
    [ContentProvider(new[] { "${applicationId}.fileprovider.attachment" },
                     Name = "jp.co.garvivik.contentproviders.AttachmentFileProvider", Exported = false,
                     GrantUriPermissions = true)]
    [MetaData("android.support.FILE_PROVIDER_PATHS", Resource = "@xml/paths_attachment_files")]
    [UsedImplicitly]
    public class AttachmentFileProvider : FileProvider
    {
        #region Property
        // Built from the runtime package name so it equals the ${applicationId} authority in the
        // attribute above; if the two differ, URI lookups against this provider fail.
        public static string Authority { get; } = $"{Application.Context.PackageName}.fileprovider.attachment";

        #endregion
    }
}
