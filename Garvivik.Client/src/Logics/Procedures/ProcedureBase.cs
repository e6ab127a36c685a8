/*
 * Base for logic procedures, exposing the current user context's user id, read afresh on each
 * access.
 */
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Procedures
{
    /// <summary>
    /// ロジック手続きの基本実装を格納します。
    /// </summary>
    public abstract class ProcedureBase
    {
        protected UserId UserId => GarvivikApplication.Current.UserContext.UserId;
    }
}
