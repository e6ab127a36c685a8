/*
 * Shows a LogicResult's message through LogicResultDisplay, bound to either an AppCompatActivity
 * or a GarvivikFragmentBase, and hands the same result back so calls can be chained. Each caller
 * type has a plain form and a generic form. Each form has an overload without an option that
 * passes the default option on to the overload taking an explicit option.
 */
using AndroidX.AppCompat.App;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics;

namespace Garvivik.Client.Droid.Views.Helpers
{
    public static class LogicResultExtensions
    {
        public static LogicResult DisplayMessageIfNeeded(this LogicResult result, AppCompatActivity caller, bool handleSuccessMessage = false)
        {
            return DisplayMessageIfNeeded(result, caller, LogicResultDisplay.WithActivity.Option.Default, handleSuccessMessage);
        }
        
        public static LogicResult DisplayMessageIfNeeded(this LogicResult result, AppCompatActivity caller, LogicResultDisplay.WithActivity.Option option, bool handleSuccessMessage = false)
        {
            // Show is called only for a non-null, non-empty message, so handleSuccessMessage has
            // an effect only when a message exists. A result with no message is returned
            // untouched.
            if (!string.IsNullOrEmpty(result.Message))
            {
                LogicResultDisplay.Show(result, caller, option, handleSuccessMessage);
            }
            return result;
        }
        
        public static LogicResult<T> DisplayMessageIfNeeded<T>(this LogicResult<T> result, AppCompatActivity caller, bool handleSuccessMessage = false)
        {
            return DisplayMessageIfNeeded(result, caller, LogicResultDisplay.WithActivity.Option.Default, handleSuccessMessage);
        }
        
        /// <summary>
        /// The generic form keeps LogicResult&lt;T&gt; as the return type, so the caller still
        /// holds the typed result after the message is shown.
        /// </summary>
        public static LogicResult<T> DisplayMessageIfNeeded<T>(this LogicResult<T> result, AppCompatActivity caller, LogicResultDisplay.WithActivity.Option option, bool handleSuccessMessage = false)
        {
            if (!string.IsNullOrEmpty(result.Message))
            {
                LogicResultDisplay.Show(result, caller, option, handleSuccessMessage);
            }
            return result;
        }

        public static LogicResult DisplayMessageIfNeeded(this LogicResult result, GarvivikFragmentBase caller, bool handleSuccessMessage = false)
        {
            return DisplayMessageIfNeeded(result, caller, LogicResultDisplay.WithFragment.Option.Default, handleSuccessMessage);
        }

        /// <summary>
        /// The fragment form makes the same message check and passes the fragment and its
        /// WithFragment option to Show.
        /// </summary>
        public static LogicResult DisplayMessageIfNeeded(this LogicResult result, GarvivikFragmentBase caller, LogicResultDisplay.WithFragment.Option option, bool handleSuccessMessage = false)
        {
            if (!string.IsNullOrEmpty(result.Message))
            {
                LogicResultDisplay.Show(result, caller, option, handleSuccessMessage);
            }
            return result;
        }

        public static LogicResult<T> DisplayMessageIfNeeded<T>(this LogicResult<T> result, GarvivikFragmentBase caller, bool handleSuccessMessage = false)
        {
            return DisplayMessageIfNeeded(result, caller, LogicResultDisplay.WithFragment.Option.Default, handleSuccessMessage);
        }

        public static LogicResult<T> DisplayMessageIfNeeded<T>(this LogicResult<T> result, GarvivikFragmentBase caller, LogicResultDisplay.WithFragment.Option option, bool handleSuccessMessage = false)
        {
            // As in every overload that takes an option, an empty message skips Show entirely.
            if (!string.IsNullOrEmpty(result.Message))
            {
                LogicResultDisplay.Show(result, caller, option, handleSuccessMessage);
            }
            return result;
        }
    }
}
