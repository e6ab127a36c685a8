/*
 * Writes a cached response array to the file registered for its element type in _fileNamesByType,
 * turning it into bytes with a serializer the caller passes in.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Mio;
using Mio.Destructive;
using Garvivik.Client.Repositories;
using Garvivik.Client.Droid.Views;
using Garvivik.Shared;

// ReSharper disable once CheckNamespace
namespace Garvivik.Client.Droid;

public partial class PlatformGarvivikApplication : GarvivikApplication
{
	private partial class MasterCache : IMasterCache
	{
		private async Task UpdateAsync<TResponse>(TResponse[] responses, Func<TResponse[], byte[]> serializer)
		{
			// A null array skips the serializer and writes an empty byte array; otherwise the
			// serializer gets the copy that ToArray makes.
			await _fileNamesByType[typeof(TResponse)].AsDestructive().WriteAsync(responses != null ? serializer(responses.ToArray()) : []).ConfigureAwait(false);
		}
	}
}
