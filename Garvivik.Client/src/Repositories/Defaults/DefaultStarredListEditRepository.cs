/*
 * Renames the starred task list on the first user preference record in ascending order, and writes
 * only when the stored name differs from the new one.
 */
using Garvivik.Shared;
using System.Linq;
using System.Linq.Expressions;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultStarredListEditRepository : DefaultDbRepositoryBase, IStarredListEditRepository
    {
        public DefaultStarredListEditRepository(DefaultDbRepositoryConstructionArgs args)
            : base(args)
        {
        }

        public void UpdateStarredTaskListName(string name, JstClientDateTime now)
        {
            // First() throws InvalidOperationException when there are no preference records, so
            // one must exist before this is called.
            var preference = EnumerateUserPreferenceData(null, null, OrderMode.Ascending, true).First();
            if (preference.StarredTaskListName == name)
                return;
            preference.StarredTaskListName = name;
            // The update time is stamped only on a real change, so repeating the same name leaves
            // ClientUpdatedAt as it was.
            preference.ClientUpdatedAt = now;
            UpdateData(preference, false);
        }
    }
}
