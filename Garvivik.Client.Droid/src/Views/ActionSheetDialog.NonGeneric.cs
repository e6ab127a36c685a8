/*
 * Fixes the action sheet dialog's parameter type to Unit so callers need not supply one. Both
 * factories forward to the parameterized Create with default as the parameter, and the
 * single-type-argument form picks AnonymousResult.
 */
using System.Collections.Generic;
using System.Reactive;

namespace Garvivik.Client.Droid.Views
{
    public class ActionSheetDialog : ActionSheetDialog<Unit>
    {
        public static TDialog Create<TDialog>(string title, bool cancelable, IReadOnlyList<string> items)
            where TDialog : ActionSheetDialog, new()
            => Create<TDialog, AnonymousResult>(title, cancelable, items);

        public static TDialog Create<TDialog, TResult>(string title, bool cancelable, IReadOnlyList<string> items)
            where TDialog : ActionSheetDialog, new()
            where TResult : AnonymousResult, new()
            => Create<TDialog, TResult>(default, title, cancelable, items);
    }
}
