/*
 * Declares a disposable store whose only query returns the stored user records as a read-only
 * list.
 */
using System;
using System.Collections.Generic;
using Realms;
using JetBrains.Annotations;

namespace Garvivik.Client.Repositories
{
    public interface IAccountDetailRepository : IDbRepository, System.IDisposable
    {
        /// <summary>このメソッドにより戻される全データに対して必ずUnregisterManagedObjectの呼び出しが必要</summary>
        IReadOnlyList<UserData> GetUsers();
    }
}
