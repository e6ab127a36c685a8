/*
 * Debug repository that adds no behaviour of its own, exposing the attachment file repository
 * through IDebugRepository.
 */
using Garvivik.Client.Repositories;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultDebugRepository : DefaultAttachmentFileRepository, IDebugRepository
    {
        public DefaultDebugRepository(DefaultDbRepositoryConstructionArgs args) : base(args)
        {

        }
    }
}
