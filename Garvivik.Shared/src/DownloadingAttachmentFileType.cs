/*
 * Two image sizes numbered from 0, making LargeImage the default.
 */
#nullable enable
using System.Collections.Immutable;

namespace Garvivik.Shared
{
    public enum DownloadingAttachmentFileType
    {
        LargeImage = 0,
        SmallImage = 1,
    }
}
