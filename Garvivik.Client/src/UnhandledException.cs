/*
 * Exception with a fixed Japanese message that wraps the given exception as InnerException.
 */
using System;

namespace Garvivik.Client
{
    public class UnhandledException : Exception
    {
        public UnhandledException(Exception innerException) : base("Forget されていないタスクで例外が発生しました。", innerException)
        {
        }
    }
}
