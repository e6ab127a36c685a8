/*
 * Factory that hands out GeneratedAttachmentFile instances; no image is produced until
 * CopyToLocalStorage is called on one.
 */
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Logics.Procedures.Debug;

namespace Garvivik.Client.Droid.Diagnostics
{
    public class RandomAttachmentFileGenerator : IRandomAttachmentFileGenerator
    {
        public IAttachmentFile GenerateImage(int width, int height, GenerateImageType imageType)
        {
            return new GeneratedAttachmentFile(width, height, imageType);
        }
    }
}
