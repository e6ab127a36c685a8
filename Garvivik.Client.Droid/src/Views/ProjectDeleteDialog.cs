using System;
using System.Reactive;
using System.Reactive.Subjects;
using Android.App;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// Confirmation dialog shown before a project is deleted.
    /// </summary>
    public class ProjectDeleteDialog : OkCancelDialog
    {
        public static ProjectDeleteDialog Create()
        {
            // No negative title is passed, so the base's default cancel text applies; only the title,
            // message and confirm-button strings differ from the completion dialog.
            return Create<ProjectDeleteDialog, Result>(
                Application.Context.GetString(Resource.String.project_delete_title),
                Application.Context.GetString(Resource.String.project_delete_message),
                Application.Context.GetString(Resource.String.project_delete_decide),
                negativeButtonTitle: null);
        }

        public class Result : AnonymousResult
        {
        }
    }
}
