namespace Garvivik.Shared.Responses.Synchronization
{
    /// <summary>
    /// Carries one response pack as raw bytes in Data.
    /// </summary>
    public class ReceiveResponsePackResponse
    {
        public byte[] Data { get; set; }
    }
}
