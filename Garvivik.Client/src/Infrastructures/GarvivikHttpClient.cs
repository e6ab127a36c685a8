/*
 * Sends HTTP requests relative to a base address through one shared HttpClient, retrying failed
 * sends under a per-try timeout. Initialize must be called first with a factory; the client is
 * created lazily on the first send, and its own timeout is turned off. Each public method supplies
 * content and a result selector to SendAsync. SendAsync clones the content for every try and
 * raises OnRequest. On success it runs onResponded, or a status check, before the selector reads
 * the body. Errors are thrown only if every try fails, combined into one AggregateException when
 * there are several.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Garvivik.Client.Diagnostics;
using Garvivik.Shared.Disposables;
using Garvivik.Shared.Responses;
using Garvivik.Shared.Serialization;

using System.IO;

namespace Garvivik.Client.Infrastructures
{
    public class GarvivikHttpClient
    {
        /// <summary>
        /// This per-try limit applies when a caller passes no timeout.
        /// </summary>
        private static readonly TimeSpan _defaultTimeout = TimeSpan.FromSeconds(30.0);

        /// <summary>
        /// Static, so every instance shares one HttpClient; calling Initialize again replaces the
        /// Lazy, and later first sends build a new client.
        /// </summary>
        private static Lazy<HttpClient> _client;

        public event EventHandler<HttpRequestMessage> OnRequest;

        public string UserAgent { get; set; }
        
        public static void Initialize(Func<HttpClient> backendInitializer)
        {
            // Passing true makes the Lazy thread-safe, so concurrent first sends run the factory
            // only once.
            _client = new Lazy<HttpClient>(() =>
            {
                var client = backendInitializer();

                // Garvivik のクライアント側でタイムアウトをハンドリングするため、 HttpClient のタイムアウトは無効化する。
                client.Timeout = Timeout.InfiniteTimeSpan;

                return client;
            }, true);
        }

        private readonly string          _baseUri;
        private readonly IProfilerSession _profilerSession;

        /// <summary>
        /// This is the total number of attempts, not extra retries. With 3 the loop sends at most
        /// three times. With 0 or less nothing is sent and the "Response message is null" error is
        /// thrown.
        /// </summary>
        public int RetryCount { get; set; }

        public GarvivikHttpClient(string baseUri = null, IProfilerSession profilerSession = null)
        {
            // 相対 URI は以下の制約がある。
            // ・BaseUri には必ず '/' で終わる URI を指定する。
            // ・リクエストの URI には必ず '/' で始まらない URI を指定する。
            // ここでは BaseUri の末尾に '/' がついてなければ自動で補完してしまうことにする。
            _baseUri = baseUri == null
                ? null
                : baseUri.EndsWith("/")
                    ? baseUri
                    : baseUri + "/";

            _profilerSession = profilerSession;

            UserAgent = "Garvivik/4.1.12 (Production-Client-Droid #21072802)";
            RetryCount = 3;
        }

        private async Task<TResult> SendAsync<TResult>(HttpMethod method, string uri, Func<HttpResponseMessage, Task<TResult>> selector,
            HttpContent content = null, Func<HttpResponseMessage, Task> onResponded = null, TimeSpan? timeout = null, CancellationToken cancellationToken = default)
        {
            if (_client == null)
            {
                throw new InvalidOperationException("HttpCient が初期化されていません。");
            }

            // A leading '/' on uri is dropped, so a base of ".../api/" with "/items" gives
            // ".../api/items" instead of replacing the path.
            var finalUri = new Uri(_baseUri + (uri[0] == '/' ? uri.Substring(1) : uri), UriKind.Absolute);
            var actualTimeout = timeout ?? _defaultTimeout;

            Exception sendingError = null;
            var reties = RetryCount;
            // Holds the linked token source of the current try. The one from the successful try
            // stays in place after the loop, so its token can still cancel the body read; the
            // outer finally disposes it.
            var cancellationTokenSourceBag = new SerialDisposable<CancellationTokenSource>();

            HttpResponseMessage response = null;
            try
            {
                for (var i = 1; i <= reties; i++)
                {
                    try
                    {
                        // Content is cloned for every try because an HttpContent that has been
                        // sent cannot be sent again. The caller's content serves only as the
                        // source.
                        var clonedContent = content == null ? null : await CloneHttpContent(content).ConfigureAwait(false);
                        var request = new HttpRequestMessage(method, finalUri);
                        request.Headers.Add("User-Agent", UserAgent);
                        request.Content = clonedContent;

                        OnRequest?.Invoke(this, request);

                        // The linked source lets either the caller's token or the timeout cancel.
                        // The timer keeps running after the headers arrive, so the limit covers
                        // this try's send and the later body read together.
                        cancellationTokenSourceBag.Disposable = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                        cancellationTokenSourceBag.Disposable.CancelAfter(actualTimeout);

                        // ResponseHeadersRead returns as soon as the headers arrive and leaves the
                        // body to be streamed by the selector.
                        var responseMessage = await _client.Value.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationTokenSourceBag.Disposable.Token).ConfigureAwait(false);
                        if (responseMessage == null)
                        {
                            throw new HttpRequestException("Response message is null.");
                        }
                            
                        response = responseMessage;
                        // Clears the errors from earlier tries so that a later success is not
                        // thrown away.
                        sendingError = null;

                        break;
                    }
                    catch (Exception ex)
                    {
                        // The token check only tells a timeout or caller cancellation apart for
                        // logging. Every exception, cancellation included, is recorded and the
                        // loop moves on to the next try.
                        if (cancellationTokenSourceBag.Disposable?.IsCancellationRequested ?? false)
                        {
                            Logger.Warn($"[{method} Try#{i} timeout: {actualTimeout.TotalSeconds:N0} sec.] {finalUri}");
                        }

                        // The first error is kept as is. A second one gives AggregateException(e1,
                        // e2), and a third gives (e1, e2, e3) by appending to the existing inner
                        // list.
                        if (sendingError == null)
                        {
                            sendingError = ex;
                        }
                        else if (sendingError is AggregateException aggregateErrorBase)
                        {
                            sendingError = new AggregateException(aggregateErrorBase.InnerExceptions.Append(ex));
                        }
                        else
                        {
                            sendingError = new AggregateException(sendingError, ex);
                        }
                    }
                }

                // The caller's content is disposed once the loop ends, whether or not any try
                // succeeded.
                content?.Dispose();

                if (sendingError != null)
                {
                    throw sendingError;
                }

                if (response == null)
                {
                    throw new HttpRequestException("Response message is null.");
                }
            
                // If the token fires after the headers arrived, by timeout or by the caller, the
                // response is disposed, which aborts a body read in progress. The registration is
                // removed when the using block ends.
                using (cancellationTokenSourceBag.Disposable?.Token.Register(() =>
                {
                    try
                    { 
                        response.Dispose();
                    }
                    catch (Exception exception)
                    {
                        Logger.Error(exception, "Failed to cancel");
                    }
                }))
                {
                    try
                    {
                        // onResponded replaces EnsureSuccessStatusCode, so a non-success status
                        // fails only if onResponded throws.
                        if (onResponded != null)
                        {
                            await onResponded(response).ConfigureAwait(false);
                        }
                        else
                        {
                            response.EnsureSuccessStatusCode();
                        }

                        return await selector(response).ConfigureAwait(false);
                    }
                    finally
                    {
                        // The response is disposed right after the selector, so a selector must
                        // finish reading the body before its task completes.
                        response.Dispose();
                    }
                }
            }
            finally
            {
                cancellationTokenSourceBag?.Dispose();
            }
        }

        public Task<string> GetStringAsync(string uri, Func<HttpResponseMessage, Task> onResponded = null, TimeSpan? timeout = null, CancellationToken cancellationToken = default)
        {
            return SendAsync(HttpMethod.Get, uri, res => res.Content.ReadAsStringAsync(), onResponded: onResponded, timeout: timeout, cancellationToken: cancellationToken);
        }

        public Task<byte[]> GetByteArrayAsync(string uri, Func<HttpResponseMessage, Task> onResponded = null, TimeSpan? timeout = null, CancellationToken cancellationToken = default)
        {
            return SendAsync(HttpMethod.Get, uri, res => res.Content.ReadAsByteArrayAsync(), onResponded: onResponded, timeout: timeout, cancellationToken: cancellationToken);
        }

        /// <summary>
        /// Retries cover only the send, so a failure while copying is not retried. The target
        /// stream is written to but not disposed or rewound.
        /// </summary>
        public Task<System.Reactive.Unit> GetAndCopyToAsync(string uri, Stream stream, Func<HttpResponseMessage, Task> onResponded = null, TimeSpan? timeout = null, CancellationToken cancellationToken = default)
        {
            return SendAsync(HttpMethod.Get, uri, async res =>
            {
                await res.Content.CopyToAsync(stream).ContinueSynchronously();
                return System.Reactive.Unit.Default;
            }, null, onResponded: onResponded, timeout: timeout, cancellationToken: cancellationToken);
        }

        /// <summary>
        /// The stream becomes the request content and is read in full by the clone step, from its
        /// current position. It is disposed together with that content after the loop.
        /// </summary>
        public Task<byte[]> PutStreamAsync(string uri, Stream stream, string contentType, Func<HttpResponseMessage, Task> onResponded = null, TimeSpan? timeout = null, CancellationToken cancellationToken = default)
        {
            return SendAsync(HttpMethod.Put, uri, res => res.Content.ReadAsByteArrayAsync(), new StreamContent(stream)
            {
                Headers = {ContentType = new MediaTypeHeaderValue(contentType)}
            }, onResponded: onResponded, timeout: timeout, cancellationToken: cancellationToken);
        }

        public Task<TResponse> PostAsync<TRequest, TResponse>(string uri, TRequest request, Func<HttpResponseMessage, Task> onResponded = null, TimeSpan? timeout = null, CancellationToken cancellationToken = default)
        {
            // The body is serialized to JSON once; each try sends a byte copy of it. A response
            // that deserializes to null is treated as a failure.
            var content = new StringContent(Serializer.Serialize(request), Encoding.UTF8, "application/json");
            return SendAsync<TResponse>(HttpMethod.Post, uri, async res =>
            {
                using (var responseStream = await res.Content.ReadAsStreamAsync().ConfigureAwait(false))
                {
                    var deserialized = Garvivik.Shared.Serialization.Serializer.Deserialize<TResponse>(responseStream);
                    if (deserialized == null)
                    {
                        throw new HttpRequestException("Response content is null.");
                    }

                    return deserialized;
                }
            }, content, onResponded: onResponded, timeout: timeout, cancellationToken: cancellationToken);
        }

        /// <summary>
        /// The multipart content is buffered whole in memory by the clone step, so large uploads
        /// are held in full while the tries run.
        /// </summary>
        public Task<TResponse> PostMultipartAsync<TResponse>(string uri, MultipartFormDataContent content, Func<HttpResponseMessage, Task> onResponded = null, TimeSpan? timeout = null, CancellationToken cancellationToken = default)
        {
            return SendAsync<TResponse>(HttpMethod.Post, uri, async res =>
            {
                using (var responseStream = await res.Content.ReadAsStreamAsync().ConfigureAwait(false))
                {
                    var deserialized = Garvivik.Shared.Serialization.Serializer.Deserialize<TResponse>(responseStream);
                    if (deserialized == null)
                    {
                        throw new HttpRequestException("Response content is null.");
                    }

                    return deserialized;
                }
            }, content, onResponded: onResponded, timeout: timeout, cancellationToken: cancellationToken);
        }

        /// <summary>
        /// Buffers the source, then copies its bytes and headers into a new ByteArrayContent.
        /// TryAddWithoutValidation copies the header values without validating them.
        /// </summary>
        private static async ValueTask<HttpContent> CloneHttpContent(HttpContent source)
        {
            await source.LoadIntoBufferAsync().ConfigureAwait(false);
            var result = new ByteArrayContent(await source.ReadAsByteArrayAsync().ConfigureAwait(false));
            foreach (var header in source.Headers)
            {
                result.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            return result;
        }
    }
}
