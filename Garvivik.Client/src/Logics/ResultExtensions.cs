/*
 * Converts an OperationResult to a LogicResult, keeping the error message only on failure.
 */
using Garvivik.Shared;

namespace Garvivik.Client.Logics
{
    public static class ResultExtensions
    {
        public static LogicResult ToLogicResult(this OperationResult result)
        {
            if (!result.IsSucceeded)
            {
                return LogicResult.Failure(result.ErrorMessage);
            }

            return LogicResult.Success();
        }
    }
}
