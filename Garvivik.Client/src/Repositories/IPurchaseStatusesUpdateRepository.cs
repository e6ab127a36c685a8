/*
 * Rewrites stored purchase statuses for plans, stamp sets and themes. Callers can clear each kind
 * and then insert fresh records.
 */
using System;
using JetBrains.Annotations;

namespace Garvivik.Client.Repositories
{
    public interface IPurchaseStatusesUpdateRepository : IDbRepository, IDisposable
    {
        void Insert([NotNull] UserPlanStatusData data);

        void Insert([NotNull] UserStampSetStatusData data);

        void Insert([NotNull] UserThemeStatusData data);

        void RemoveAllUserPlanStatuses();

        /// <summary>
        /// Narrower than removing all stamp set statuses: this one's name says it spares the
        /// built-in sets.
        /// </summary>
        void RemoveNonBuiltinUserStampSetStatuses();

        void RemoveAllUserStampSetStatuses();

        void RemoveAllUserThemeStatuses();
    }
}
