/*
 * Wraps an error reported by the API in an exception that carries the server's error code and
 * error type. Instances are built only through FromResponse, which copies the message, type and
 * code from an ErrorResponse. A null message falls back to a fixed default text.
 */
using System;
using System.Net.Http;
using Garvivik.Shared.Responses;

namespace Garvivik.Client.Infrastructures
{
    public class GarvivikApiException : Exception
    {
        public string          ErrorCode { get; }
        public ErrorResponseType      ErrorType { get; }
        private readonly Uri              _requestUri;

        private GarvivikApiException(string message, ErrorResponseType errorType, Uri requestUri, Exception innerException, string errorCode = null)
            : base(message ?? "エラーが発生しました。", innerException)
        {
            _requestUri = requestUri;
            ErrorCode = errorCode;
            ErrorType = errorType;
        }

        /// <summary>
        /// The response argument is read for all three fields, so it must not be null. The inner
        /// exception may be null.
        /// </summary>
        public static GarvivikApiException FromResponse(Uri requestUri, ErrorResponse response, Exception innerException)
        {
            return new GarvivikApiException(response.ErrorMessage, response.ErrorType, requestUri, innerException, response.ErrorCode);
        }
    }
}
