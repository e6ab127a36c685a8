using Mio;
using JetBrains.Annotations;
using Garvivik.Client.PlatformServices;

namespace Garvivik.Client.Logics.Procedures.Debug
{
    public enum GenerateImageType
    {
        Jpeg,
        Png,
    }
}
