// Stands in for the app's API server: builds the loopback web host and the plumbing all handlers
// share (bodies read and written with Garvivik.Shared.Serialization.Serializer as the client does,
// bearer-token callers, error responses flagged with X-Garvivik-Result).
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Garvivik.Shared.Responses;
using Garvivik.Shared.Serialization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace GarvivikApi
{
    /// <summary>A request the server turns down; sent to the client as an ErrorResponse.</summary>
    public class ApiException : Exception
    {
        public int Status { get; }
        public string Code { get; }

        public ApiException(int status, string code, string message) : base(message)
        {
            Status = status;
            Code = code;
        }
    }

    /// <summary>One call to a handler: the request body, the authenticated client (if any) and the HTTP context.</summary>
    public class ApiCall<TRequest>
    {
        public TRequest Request { get; init; }
        public ClientRecord Client { get; init; }
        public HttpContext Http { get; init; }
        public Store Store { get; init; }

        public ClientRecord RequireClient()
            => Client ?? throw new ApiException(401, "InvalidAuth", "認証されていません。");

        public UserRecord RequireUser() => Store.FindUser(RequireClient().UserId);

        /// <summary>Absolute URL on this server for a path, as the client reached it.</summary>
        public string Url(string path) => $"{Http.Request.Scheme}://{Http.Request.Host}/{path.TrimStart('/')}";
    }

    public static class ApiServer
    {
        public const int DefaultPort = 5080;

        /// <summary>
        /// Builds the server. The port comes from --urls (or --port), else GARVIVIK_API_PORT, else 5080;
        /// the host is always 127.0.0.1. The data file comes from --data, else GARVIVIK_API_DATA; without
        /// one the store lives in memory only.
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args,
                ContentRootPath = AppContext.BaseDirectory,
            });
            var config = builder.Configuration;
            var port = PortOf(config["urls"]) ?? PortOf(config["port"]) ?? PortOf(Environment.GetEnvironmentVariable("GARVIVIK_API_PORT")) ?? DefaultPort;
            builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
            builder.Logging.SetMinimumLevel(LogLevel.Warning);

            var app = builder.Build();
            var store = Store.Open(config["data"] ?? Environment.GetEnvironmentVariable("GARVIVIK_API_DATA"));
            var data = new ShippedData(Path.Combine(AppContext.BaseDirectory, "Data"));

            UserApi.Map(app, store);
            SyncApi.Map(app, store, data);
            ApplicationApi.Map(app, store, data);
            AttachmentApi.Map(app, store, data);
            CommerceApi.Map(app, store, data);
            SmartPassApi.Map(app, store);
            MigrationApi.Map(app, store, data);
            return app;
        }

        private static int? PortOf(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return null;
            var first = value.Split(';')[0].Trim();
            if (int.TryParse(first, out var port)) return port;
            return Uri.TryCreate(first.Replace("*", "localhost").Replace("+", "localhost"), UriKind.Absolute, out var uri) ? uri.Port : null;
        }

        /// <summary>Maps a JSON POST: the body is read as TRequest and the result written as TResponse.</summary>
        public static void Post<TRequest, TResponse>(this WebApplication app, Store store, string path, Func<ApiCall<TRequest>, TResponse> handler)
        {
            app.MapPost("/" + path, async (HttpContext http) =>
            {
                string body;
                using (var reader = new StreamReader(http.Request.Body, Encoding.UTF8))
                    body = await reader.ReadToEndAsync();
                await RespondAsync(http, store, () =>
                {
                    var request = Serializer.Deserialize<TRequest>(string.IsNullOrWhiteSpace(body) ? "{}" : body);
                    return handler(NewCall(http, store, request));
                });
            });
        }

        /// <summary>Maps a multipart POST; the handler gets the parsed form.</summary>
        public static void PostForm<TResponse>(this WebApplication app, Store store, string path, Func<ApiCall<IFormCollection>, TResponse> handler)
        {
            app.MapPost("/" + path, async (HttpContext http) =>
            {
                var form = http.Request.HasFormContentType ? await http.Request.ReadFormAsync() : FormCollection.Empty;
                await RespondAsync(http, store, () => handler(NewCall(http, store, form)));
            });
        }

        private static ApiCall<T> NewCall<T>(HttpContext http, Store store, T request)
        {
            string token = null;
            var header = http.Request.Headers.Authorization.ToString();
            if (header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)) token = header.Substring(7).Trim();
            var client = store.FindClientByToken(token);
            if (token != null && client == null) throw new ApiException(401, "InvalidAuth", "クライアントトークンが無効です。");
            http.Items[typeof(ClientRecord)] = client;
            return new ApiCall<T> { Request = request, Client = client, Http = http, Store = store };
        }

        private static async Task RespondAsync<TResponse>(HttpContext http, Store store, Func<TResponse> run)
        {
            int status;
            string json;
            try
            {
                // One request at a time touches the store, and it is saved after each one.
                lock (store)
                {
                    var response = run();
                    if (http.Items[typeof(ClientRecord)] is ClientRecord { PendingDirectives.Count: > 0 } client)
                    {
                        http.Response.Headers["X-Garvivik-Directive"] = string.Join(", ", client.PendingDirectives);
                        client.PendingDirectives.Clear();
                    }
                    store.Save();
                    json = Serializer.Serialize(response);
                    status = 200;
                }
            }
            catch (ApiException ex)
            {
                (status, json) = (ex.Status, ErrorJson(http, ex.Code, ex.Message));
            }
            catch (Newtonsoft.Json.JsonException ex)
            {
                (status, json) = (400, ErrorJson(http, "InvalidRequest", ex.Message));
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"{http.Request.Path}: {ex}");
                (status, json) = (500, ErrorJson(http, "InternalError", ex.Message));
            }
            http.Response.StatusCode = status;
            http.Response.ContentType = "application/json; charset=utf-8";
            await http.Response.WriteAsync(json, Encoding.UTF8);
        }

        private static string ErrorJson(HttpContext http, string code, string message)
        {
            http.Response.Headers["X-Garvivik-Result"] = "ErrorResponse";
            return Serializer.Serialize(new ErrorResponse
            {
                ErrorType = ErrorResponseType.Domain,
                ErrorCode = code,
                ErrorMessage = message,
            });
        }

        public static ApiException BadRequest(string code, string message) => new ApiException(400, code, message);
    }
}
