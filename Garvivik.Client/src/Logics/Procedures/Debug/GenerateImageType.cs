/*
 * Names the two image encodings, JPEG and PNG, that a caller can choose.
 */
using Mio;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Procedures.Debug
{
    public enum GenerateImageType
    {
        Jpeg,
        Png,
    }
}
