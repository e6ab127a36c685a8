/*
 * Shows a text dialog for naming a new notebook and turns its result into a notebook creation.
 * Both HandleViewResult overloads return null when the dialog was canceled and run the creation
 * through Task.Run, off the calling thread. The second overload then moves a given note into the
 * new notebook when creation succeeded.
 */
using System.Reactive;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Garvivik.Client.Droid.Services;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Procedures.Note;

namespace Garvivik.Client.Droid.Views
{
    public class NotebookCreationDialog : SingleEditableTextDialog
    {

        public static async Task<LogicResult<ClientNotebookId>?> HandleViewResult(Result result)
        {
            if (result.IsCanceled)
                return null;
            
            // A null input becomes an empty string. The default-name string resource is passed
            // alongside it to NotebookEdit.Input.
            return await Task.Run(() => new NotebookEdit().CreateOrUpdate(
                null, new NotebookEdit.Input(result.Input ?? "", Application.Context.Resources.GetString(Resource.String.notebookEditDefaultName))));
        }
        
        public static async Task<LogicResult<ClientNotebookId>?> HandleViewResult(Result result, ClientNoteId noteToUpdate)
        {
            if (result.IsCanceled)
                return null;

            var creationResult = await Task.Run(() => new NotebookEdit().CreateOrUpdate(
                null, new NotebookEdit.Input(result.Input ?? "", Application.Context.Resources.GetString(Resource.String.notebookEditDefaultName))));
            // The note update runs only after a successful creation. Its outcome is not inspected,
            // and the creation result is returned either way.
            if (creationResult.IsSucceeded)
            {
                await Task.Run(() =>
                {
                    new NotebookSelection().UpdateNotebookId(noteToUpdate, creationResult.Data!);
                });
            }

            return creationResult;
        }

        /// <summary>
        /// The dialog opens with the edit field focused and empty, since there is no seed. The
        /// field is not mandatory and uses a plain text input type. The validation message comes
        /// from the notebookEditValidationError string.
        /// </summary>
        public static NotebookCreationDialog Create()
        {
            var title = Application.Context.GetString(Resource.String.notebookAdd);
            var description = (string?) null;
            var positiveButton = Application.Context.GetString(Resource.String.registration1);
            var editingFocus = true;
            var editHint = (string?) null;
            var editError = (string?) null;
            var editMandatory = false;
            var validationError = Application.Context.GetString(Resource.String.notebookEditValidationError);
            var editInputType = InputTypes.ClassText;
            var seed = (string?) null;
            
            return Create<NotebookCreationDialog, Result>(
                title, description, positiveButton, editingFocus, editHint,
                editError, editMandatory, validationError,
                editInputType, seed);
        }

        /// <summary>
        /// The result adds no members. HandleViewResult reads only IsCanceled and Input from it.
        /// </summary>
        public class Result : SingleEditableTextDialog<Unit>.AnonymousResult
        {
        }
    }
}
