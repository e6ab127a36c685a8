/*
 * Returns the user records from the base enumeration with no filter and no sort key, copied into
 * an array so callers get a fixed snapshot.
 */
using System.Collections.Generic;
using System.Linq;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultAccountDetailRepository : DefaultDbRepositoryBase, IAccountDetailRepository
    {
        public DefaultAccountDetailRepository(DefaultDbRepositoryConstructionArgs args) : base(args)
        {
        }

        public IReadOnlyList<UserData> GetUsers()
        {
            return EnumerateUserData(null, null, OrderMode.Ascending, true)
                .ToArray();
        }
    }
}
