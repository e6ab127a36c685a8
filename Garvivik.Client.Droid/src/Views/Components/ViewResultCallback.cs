using System;

using AndroidX.Activity.Result;

using Garvivik.Client.Droid.Views.Infrastructures;

namespace Garvivik.Client.Droid.Views.Components;

/// <summary>
/// <see cref="ViewResult"/> 用のActivityResultCallbackオブジェクトです。
/// </summary>
/// <typeparam name="T"> <see cref="ViewResult"/> の派生型。 </typeparam>
public class ViewResultCallback<T>(Action<T> action) : Java.Lang.Object , IActivityResultCallback
	where T : ViewResult
{
	/// <summary>
	/// Invoked when the activity returns; the callback stays attached to this instance for its
	/// whole life.
	/// </summary>
	private readonly Action<T> _action = action;

	public void OnActivityResult(Java.Lang.Object? result) // Note Actual type is AndroidX.Activity.Result.ActivityResult
	{
		// Results without a data intent, such as a plain cancel, are dropped and the action is
		// never called.
		if (result is ActivityResult { Data: { } data })
		{
			_action(ViewResult.FromIntent<T>(data));
		}
	}

}
