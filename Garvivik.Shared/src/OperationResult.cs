/*
 * Reports success or failure as an object instead of an exception. The generic subclass also
 * carries a value. Success is decided only by whether ErrorMessage is null. Instances are made
 * through the static Success and Failure factories.
 */
namespace Garvivik.Shared
{
    public class OperationResult
    {
        public string? ErrorMessage { get; }

        /// <summary>
        /// Only the error message decides the result; no separate flag is stored.
        /// </summary>
        public bool IsSucceeded => ErrorMessage is null;

        protected OperationResult()
        {
        }

        protected OperationResult(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        public static OperationResult Success() => new OperationResult();

        public static OperationResult Failure(string errorMessage) => new OperationResult(errorMessage);

        public static OperationResult<T> Success<T>(T value) => new OperationResult<T>(value);

        /// <summary>
        /// The failed result's Value is left as default(T).
        /// </summary>
        public static OperationResult<T> Failure<T>(string errorMessage) => new OperationResult<T>(errorMessage);
    }

    public class OperationResult<T> : OperationResult
    {
        public T Value { get; }

        /// <summary>
        /// protected internal, so code in this assembly can also call it, not only subclasses.
        /// </summary>
        protected internal OperationResult(T value)
        {
            Value = value;
        }

        protected internal OperationResult(string errorMessage) : base(errorMessage)
        {
        }
    }
}
