/*
 * Builds the OK-only warning dialog for a change of a routine's applicable scope, filling the
 * title, message and button text from fixed string resources.
 */
using Android.App;
using Garvivik.Client.Droid.Views;

namespace Garvivik.Client.Droid.Views;

public abstract class NotifyChangeOfRoutineApplicableScopeOrderDialogBase<TParameter>
  : OkOnlyDialog<TParameter>
{
  /// <summary>
  /// Static, so the strings come from Application.Context rather than a host activity; derived
  /// dialogs pass only their parameter.
  /// </summary>
  protected static TDialog Create<TDialog, TResult>(TParameter parameter)
    where TDialog : NotifyChangeOfRoutineApplicableScopeOrderDialogBase<TParameter>, new()
    where TResult : OkOnlyDialog<TParameter>.AnonymousResult, new() =>
    Create<TDialog, TResult>
    (
      parameter,
      Application.Context.GetString(Resource.String.view_general_change_warning),
      Application.Context.GetString(Resource.String.message_monitor_change_all_warning),
      Application.Context.GetString(Resource.String.view_general_change),
      false
    );
}
