/*
 * Runs a view action, with one overload for async actions and one for synchronous ones.
 */
using System;
using System.Threading.Tasks;

namespace Garvivik.Client.Droid.Views.Infrastructures
{
    public interface IViewActionInvoker
    {
        Task InvokeViewActionAsync(Func<Task> action);
        void InvokeViewAction(Action action);
    }
}
