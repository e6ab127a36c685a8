/*
 * Routine editing fragment: a title, the due date layout top, a description for an optional due
 * date, and the resulting parameters.
 */
using Android.Content;
using Garvivik.Client.Logics;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views
{
    public interface IRoutineEditFragment
    {
        string GetTitle(Context context);
        int DueDateLayoutTop { get; }
        string? GetRoutineDescription(UserDate? dueDate);
        RoutineParameters GetResult();
    }
}
