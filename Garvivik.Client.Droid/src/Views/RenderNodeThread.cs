/*
 * Runs render-node work by passing the action to UIDispatcher.DispatchTaskAsync and returning its
 * task; Dispose does nothing.
 */
using System;
using System.Threading.Tasks;

namespace Garvivik.Client.Droid.Views
{
    public class RenderNodeThread : IDisposable
    {
        public RenderNodeThread() { }

        public Task RunAsync(Action action, bool forceDispatch)
        {
            return UIDispatcher.DispatchTaskAsync(action, forceDispatch);
        }

        public void Dispose()
        { }
    }
}
