/*
 * JSON converter factory for RequestProperty values; it builds a RequestPropertyConverter around
 * the options' converter for the inner type, passing the log flag given at construction.
 */
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Garvivik.Shared.Serialization.SystemTextJson
{
	public class RequestPropertyConverterFactory : JsonConverterFactory
	{
		private readonly bool _forLog;

		public RequestPropertyConverterFactory(bool forLog)
		{
			_forLog = forLog;
		}

		/// <summary>
		/// The IsGenericType check short-circuits, so GetGenericTypeDefinition runs only on generic
		/// types.
		/// </summary>
		public override bool CanConvert(System.Type typeToConvert)
			=> typeToConvert.IsGenericType && typeToConvert.GetGenericTypeDefinition() == typeof(Requests.Synchronization.RequestProperty<>);

		/// <summary>
		/// The inner value keeps whatever converter the options give its type.
		/// </summary>
		public override JsonConverter CreateConverter(System.Type typeToConvert, JsonSerializerOptions options)
		{
			// For RequestProperty<int>, valueType is int, and the factory builds
			// RequestPropertyConverter<int>.
			var valueType = typeToConvert.GenericTypeArguments[0];
			return (JsonConverter)System.Activator.CreateInstance(
				typeof(RequestPropertyConverter<>).MakeGenericType(valueType),
				options.GetConverter(valueType),
				_forLog);
		}
	}
}
