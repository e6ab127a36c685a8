/*
 * Minimal view host: a context, an awaitable dialog display, and activity starts with or without a
 * result.
 */
using System.Threading.Tasks;
using Android.Content;

namespace Garvivik.Client.Droid.Views.Infrastructures
{
    public interface IViewCaller
    {
        Context Context { get; }

        Task ShowDialogAsync(IGarvivikDialog dialog);

        void StartActivity(Intent intent);
        void StartActivityForResult(Intent intent);
    }
}
