/*
 * Registers a non-exported FileProvider for in-app camera files, whose shareable folders come from
 * paths_in_app_camera_files; access is given to other apps only by granting a URI permission.
 */
using Android.App;
using Android.Content;
using AndroidX.Core.Content;
using JetBrains.Annotations;

namespace Garvivik.Client.Droid.ContentProviders
{
    [ContentProvider(new[] { "${applicationId}.fileprovider.inappcamera" },
                    Name = "jp.co.garvivik.contentproviders.InAppCameraFileProvider", Exported = false,
                    GrantUriPermissions = true)]
    [MetaData("android.support.FILE_PROVIDER_PATHS", Resource = "@xml/paths_in_app_camera_files")]
    [UsedImplicitly]
    public class InAppCameraFileProvider : FileProvider
    {
        #region Property
        // Must match the ${applicationId} authority declared above, which is why it is built from
        // the runtime package name.
        public static string Authority { get; } = $"{Application.Context.PackageName}.fileprovider.inappcamera";

        #endregion
    }
}
