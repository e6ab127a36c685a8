/*
 * Builds the confirmation dialog that project completion uses. It reads the title, message and
 * confirm-button text from Android string resources.
 */
using System;
using System.Reactive;
using System.Reactive.Subjects;
using Android.App;

namespace Garvivik.Client.Droid.Views
{
    public class ProjectCompleteDialog : OkCancelDialog
    {
        public static ProjectCompleteDialog Create()
        {
            // The strings are looked up through Application.Context on every call, and null is
            // passed as the negative button title.
            return Create<ProjectCompleteDialog, Result>(
                Application.Context.GetString(Resource.String.project_complete_title),
                Application.Context.GetString(Resource.String.project_complete_message),
                Application.Context.GetString(Resource.String.project_complete_decide),
                negativeButtonTitle: null);
        }

        public class Result : AnonymousResult
        {
        }
    }
}
