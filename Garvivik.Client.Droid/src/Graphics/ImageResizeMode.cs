/*
 * Selects one of two modes for fitting an image to a size.
 */
namespace Garvivik.Client.Droid.Graphics
{
    public enum ImageResizeMode
    {
        FitInside,
        FitOutside
    }
}
