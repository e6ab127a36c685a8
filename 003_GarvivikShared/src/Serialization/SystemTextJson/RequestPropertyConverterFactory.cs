using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Garvivik.Shared.Serialization.SystemTextJson
{
	/// <summary>
	/// The flag sets whether the converters it makes write for logs.
	/// </summary>
	public class RequestPropertyConverterFactory : JsonConverterFactory
	{
		private readonly bool _forLog;
	}
}
