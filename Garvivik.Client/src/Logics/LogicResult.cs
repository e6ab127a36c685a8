/*
 * Holds the outcome of an operation as a status, a message and an optional exception, and never
 * changes after it is built: each With method returns a new instance. The static factories pick
 * the status, and the generic factories build the untyped result first and then copy it into a
 * LogicResult<T> through OfType. FromException and the nested Case helpers turn exceptions into
 * failure, critical or network results. LogicResult<T> adds a Data value to the same status
 * fields.
 */
using System;
using JetBrains.Annotations;
using Garvivik.Client.Infrastructures;
using Garvivik.Shared.Responses;

namespace Garvivik.Client.Logics
{
    /// <summary>
    /// Carries success or failure of an operation with a message and an optional exception; only
    /// the Success description counts as succeeded.
    /// </summary>
    public class LogicResult
    {
        public LogicResultDescription Description { get; }
        public string Message { get; }
        public Exception Exception { get; }

        public bool IsSucceeded => Description == LogicResultDescription.Success;

        /// <summary>
        /// Private protected means only this class and its subclasses in this assembly can call it,
        /// so other code must build results through the static factories.
        /// </summary>
        private protected LogicResult(LogicResultDescription description, string message, Exception exception)
        {
            Description = description;
            Message = message;
            Exception = exception;
        }

        /// <summary>
        /// The stored exception becomes the inner exception of the new one; after a Failure() with
        /// no message, the thrown Message is null.
        /// </summary>
        public void ThrowIfNotSucceeded()
        {
            if (!IsSucceeded)
            {
                throw new Exception(Message, Exception);
            }
        }

        /// <summary>
        /// Copies status, message and exception into a typed result; data defaults to the type's
        /// default value.
        /// </summary>
        [MustUseReturnValue]
        public LogicResult<T> OfType<T>(T data = default)
        {
            return new LogicResult<T>(Description, Message, Exception, data);
        }

        [MustUseReturnValue]
        public LogicResult WithMessage(string message)
        {
            return new LogicResult(Description, message, Exception);
        }

        /// <summary>
        /// LogicResult&lt;T&gt; does not hide this method, so calling it on a typed result returns
        /// a plain LogicResult and the Data is dropped.
        /// </summary>
        [MustUseReturnValue]
        public LogicResult WithException(Exception exception)
        {
            return new LogicResult(Description, Message, exception);
        }

        public static LogicResult Success()
        {
            return new LogicResult(LogicResultDescription.Success, null, null);
        }

        public static LogicResult Failure(string message = null)
        {
            return new LogicResult(LogicResultDescription.Error, message, null);
        }

        /// <summary>
        /// Unlike Failure, the message here comes from the resource table rather than from the
        /// caller.
        /// </summary>
        public static LogicResult NetworkIssue()
        {
            return new LogicResult(LogicResultDescription.NetworkError, GarvivikResources.Messages.NetworkErrorTitle, null);
        }

        public static LogicResult Critical(string message)
        {
            return new LogicResult(LogicResultDescription.CriticalError, message, null);
        }

        /// <summary>
        /// Builds the untyped success first, then copies it into a typed result that carries the
        /// data, for example Success(5) gives IsSucceeded true and Data 5.
        /// </summary>
        public static LogicResult<T> Success<T>(T data)
        {
            return Success().OfType<T>(data);
        }

        public static LogicResult<T> Failure<T>(string message = null, T data = default)
        {
            return Failure(message).OfType(data);
        }

        public static LogicResult<T> Critical<T>(string message, T data = default)
        {
            return Critical(message).OfType(data);
        }

        /// <summary>
        /// API exceptions keep their own classification; any other exception is treated as a
        /// network issue.
        /// </summary>
        public static LogicResult FromException(Exception exception)
        {
            if (exception is GarvivikApiException garvivikApiException)
            {
                return Case.ApiError(garvivikApiException);
            }

            return Case.NetworkError(exception);
        }

        public static class Case
        {
            /// <summary>
            /// A null exception is allowed and simply stays null on the result, so only the
            /// resource message reaches the user.
            /// </summary>
            public static LogicResult UnknownError(Exception exception = null)
            {
                return LogicResult.Critical(GarvivikResources.Messages.UnknownError).WithException(exception);
            }

            public static LogicResult NetworkError(Exception exception)
            {
                return LogicResult.NetworkIssue().WithException(exception);
            }

            /// <summary>
            /// User errors become ordinary failures; system errors and any unknown type become
            /// critical.
            /// </summary>
            public static LogicResult ApiError(GarvivikApiException exception)
            {
                switch (exception.ErrorType)
                {
                    case ErrorResponseType.Domain:
                        return LogicResult.Failure(exception.Message).WithException(exception);

                    case ErrorResponseType.Critical:
                    default:
                        return LogicResult.Critical(exception.Message).WithException(exception);
                }
            }
        }
    }

    /// <summary>
    /// Its constructor is internal, so code outside this assembly gets typed results only through
    /// OfType and the generic factories.
    /// </summary>
    public class LogicResult<T> : LogicResult
    {
        public T Data { get; }

        internal LogicResult(LogicResultDescription description, string message, Exception exception, T data)
            : base(description, message, exception)
        {
            Data = data;
        }

        /// <summary>
        /// Throws on failure and also on success with null data, so a successful result without
        /// data cannot be read this way.
        /// </summary>
        public T GetDataOrThrow()
        {
            // For a non-nullable value type T the null comparison is always false, so only a
            // failed status throws; for example, Success(0) returns 0.
            if (!IsSucceeded || Data == null)
            {
                throw new Exception(Message, Exception);
            }

            return Data;
        }

        /// <summary>
        /// The new keyword hides the base WithMessage so the chain keeps its type and Data, but
        /// only when called through a LogicResult&lt;T&gt; reference; through a base reference the
        /// base version runs.
        /// </summary>
        [MustUseReturnValue]
        public new LogicResult<T> WithMessage(string message)
        {
            return new LogicResult<T>(Description, message, Exception, Data);
        }
    }
}
