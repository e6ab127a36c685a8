/*
 * Extends the editor's save result with an optional ExternalItemKey and a visibility flag, passing
 * the close requirement to the base constructor.
 */
namespace Garvivik.Client.Logics.Domains.Calendar
{
    public class ExternalScheduleSaveResult : ScheduleEditor.SaveResult
    {
        public ExternalItemKey? Key { get; }
        public bool IsVisible { get; }

        public ExternalScheduleSaveResult(ExternalItemKey? key, bool isVisible, bool requireClose)
           : base(requireClose)
        {
            Key = key;
            IsVisible = isVisible;
        }
    }
}
