/*
 * View caller that registers handlers for a ViewResult subtype, either synchronous or returning a
 * Task.
 */
using System;
using System.Threading.Tasks;

namespace Garvivik.Client.Droid.Views.Infrastructures
{
    public interface IViewResultHandler : IViewCaller
    {
        void RegisterOnViewResult<TResult>(Action<TResult> action) where TResult : ViewResult;

        void RegisterOnViewResult<TResult>(Func<TResult, Task> action) where TResult : ViewResult;
    }
}
