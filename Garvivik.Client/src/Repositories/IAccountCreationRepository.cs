/*
 * Declares a disposable store through which account setup reads a user's record by id and writes
 * it back.
 */
using Garvivik.Shared;
using Realms;
using JetBrains.Annotations;

namespace Garvivik.Client.Repositories
{
    public interface IAccountCreationRepository : IDbRepository, System.IDisposable
    {
        UserData GetUser(UserId userId);

        /// <remarks>このメソッドはUserDataに保存されているユーザー設定のうち下記だけを更新する<br />・ Name（ユーザ名）</remarks>
        void Update(UserData data);
    }
}
