/*
 * Marks, unmarks and finally commits deletion of items by id; only the commit is asynchronous.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Garvivik.Client.Droid.ViewModels
{
    public interface ISwipeDeletableViewModel<in TId> : IViewModel
    {
        void MarkAsDeleted(IEnumerable<TId> ids);
        void UnmarkAsDeleted(IEnumerable<TId> ids);

        Task CommitDeletionAsync(IEnumerable<TId> ids);
    }
}
