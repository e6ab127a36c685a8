/*
 * Receivers of web contents action results: they expose a title and a destroyed flag and can close
 * with a result. The fragment form also exposes the fragment itself.
 */
using Android.Content;
using AndroidX.Fragment.App;
using Garvivik.Client.Droid.Views.Infrastructures;
using static Garvivik.Client.Logics.WebContentsAction;

namespace Garvivik.Client.Droid.Views.Components
{
    public interface IWebContentsActionResultReceiver : IViewResultHandler, IViewCaller
    {
        string Title { get; }
        bool IsDestroyed { get; }

        void CloseWithResult(ViewResult result);
    }

    public interface IWebContentsFragmentActionResultReceiver : IWebContentsActionResultReceiver
    {
        Fragment Self { get; }
    }
}
