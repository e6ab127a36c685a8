/*
 * Reads and updates the per-client preference record, looked up by UserClientId, by delegating
 * both operations to base-class helpers.
 */
using Garvivik.Shared;
using Garvivik.Client.Repositories;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultPasscodeRepository : DefaultDbRepositoryBase, IPasscodeRepository
    {
        public DefaultPasscodeRepository(DefaultDbRepositoryConstructionArgs args) : base(args)
        {
        }

        public UserClientPreferenceData GetById(UserClientId userClientId)
        {
            return GetUserClientPreferenceData(userClientId, true);
        }

        public void Update(UserClientPreferenceData data)
        {
            UpdateData(data, false);
        }
    }
}
