/*
 * Adapter contract whose one member scrolls to the last entry.
 */
using Android.Content;

namespace Garvivik.Client.Droid.Views.Components
{
    public interface IAttachmentAdapter
    {
        void ScrollToLast();
    }
}
