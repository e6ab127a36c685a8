/*
 * Outcome contracts for sending local changes out: a result with success flag and exception that
 * can refresh stored state per category, and a change set answering per property name.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Procedures.Debug;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Realms;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    [Flags]
    public enum OutboundResultCategory
    {
        None = 0x00,
        PreferenceStorage = 0x01,
        UserContext = 0x02,
        Calendar = 0x04,
    }

    public interface IOutboundSynchronizationResult
    {
        bool IsSucceeded { get; }

        Exception Exception { get; }

        /// <summary>
        /// The default combines all three flags, 0x01|0x02|0x04 = 0x07, so a call with no argument
        /// updates every category.
        /// </summary>
        Task UpdateStatesAsync(OutboundResultCategory targetCategory = OutboundResultCategory.PreferenceStorage | OutboundResultCategory.UserContext | OutboundResultCategory.Calendar);
    }

    public interface IDataChangeSet<TData>
        where TData : UserDataObjectBase
    {
        bool HasChanged(string propertyName);
    }
}
