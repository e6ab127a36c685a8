/*
 * Draws itself onto a given Android canvas.
 */
using Android.Graphics;

namespace Garvivik.Client.Droid.Views
{
    public interface IRenderer
    {
        void Render(Canvas canvas);
    }
}
