/*
 * Builds the project-label deletion prompt by passing three localized strings from the application
 * context to the inherited generic Create factory.
 */
namespace Garvivik.Client.Droid.Views
{
    using System.Reactive;

    public class ProjectLabelDeleteDialog : OkCancelDialog
    {
        public static ProjectLabelDeleteDialog Create() =>
            Create<ProjectLabelDeleteDialog, Result>(
                Android.App.Application.Context.GetString(Resource.String.common_confirm_deletion),
                Android.App.Application.Context.GetString(Resource.String.project_label_delete_confirmation),
                Android.App.Application.Context.GetString(Resource.String.common_delete));

        /// <summary>
        /// Empty nested type that serves as this dialog's own result type argument to that factory.
        /// </summary>
        public class Result : AnonymousResult
        {
        }
    }
}
