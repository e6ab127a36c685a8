using MessagePack;

namespace Garvivik.Client.Droid.ViewModels
{
    public partial class NoteEditViewModel
    {
        /// <summary>
        /// How the note editor was opened: one of the EditorParameters kinds. The union keys are
        /// written into saved state; changing or reusing them breaks restoring data saved earlier.
        /// </summary>
        [Union(0, typeof(EditorParameters.Create))]
        [Union(1, typeof(EditorParameters.Edit))]
        [Union(2, typeof(EditorParameters.FromIntent))]
        public interface IEditorParameters
        {
        }
    }
}
