/*
 * A UserTerm with flags for being the first or last term, and methods that return the neighbouring
 * terms.
 */
using Android.Content;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.ViewModels
{
    public interface IScheduleFocusDrawerContainerTerm
    {
        UserTerm Value { get; }
        bool IsFirstTerm { get; }
        bool IsLastTerm { get; }

        IScheduleFocusDrawerContainerTerm GetPreviousTerm();
        IScheduleFocusDrawerContainerTerm GetNextTerm();
    }
}
