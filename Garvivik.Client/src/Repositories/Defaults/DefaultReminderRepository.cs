/*
 * Reminder repository whose only member is the constructor, which passes its arguments to the
 * shared database base class.
 */
using System.Linq.Expressions;
using Garvivik.Shared;
using Realms;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultReminderRepository: DefaultDbRepositoryBase, IReminderRepository
    {
        public DefaultReminderRepository(DefaultDbRepositoryConstructionArgs args): base(args)
        {
        }
    }
}
