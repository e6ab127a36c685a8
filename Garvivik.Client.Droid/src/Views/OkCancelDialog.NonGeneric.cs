/*
 * Non-generic OkCancelDialog fixed to Unit as its caller value: both Create overloads forward to
 * the generic OkCancelDialog<TParameter>.Create with Unit.Default, and the single-type overload
 * picks AnonymousResult as the result type.
 */
namespace Garvivik.Client.Droid.Views
{
    public abstract class OkCancelDialog : OkCancelDialog<System.Reactive.Unit>
    {
        public static TDialog Create<TDialog>(string title, string message, string positiveButtonTitle, string negativeButtonTitle = null)
            where TDialog : OkCancelDialog, new()
        {
            return Create<TDialog, AnonymousResult>(title, message, positiveButtonTitle, negativeButtonTitle);
        }
        
        public static TDialog Create<TDialog, TResult>(string title, string message, string positiveButtonTitle, string negativeButtonTitle = null)
            where TDialog : OkCancelDialog, new()
            where TResult : AnonymousResult, new()
        {
            return Create<TDialog, TResult>(System.Reactive.Unit.Default, title, message, positiveButtonTitle, negativeButtonTitle);
        }
    }
}
