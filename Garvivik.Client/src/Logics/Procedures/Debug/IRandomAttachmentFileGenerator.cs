using Garvivik.Client.Logics.Procedures.Attachment;

namespace Garvivik.Client.Logics.Procedures.Debug
{
    /// <summary>
    /// Makes attachment files of random images, for trying attachments out in debug builds; the
    /// platform supplies the image encoder.
    /// </summary>
    public interface IRandomAttachmentFileGenerator
    {
        IAttachmentFile GenerateImage(int width, int height, GenerateImageType imageType);
    }
}
