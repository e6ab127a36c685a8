/*
 * Stores and loads master-data response arrays in per-type local files for the master cache. Each
 * response type maps to one file name through a shared lookup. Writes run the supplied serializer.
 * Reads time file I/O and deserialization separately under the optional initialization profiler
 * session.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AndroidX.Work;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Droid.Views;
using Garvivik.Client.Droid.Workers;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses;
using Mio.Destructive;

namespace Garvivik.Client.Droid
{

    public partial class PlatformGarvivikApplication : GarvivikApplication
    {
        private partial class MasterCache : IMasterCache
        {
            private async Task WriteLocallyAsync<TResponse>(TResponse[] responses, Func<TResponse[], byte[]> serializer)
            {
                // Reads use the same lookup, so both sides agree on the file for each response
                // type.
                var fileName = _fileNamesByType[typeof(TResponse)];
                // A null array is written as empty bytes without calling the serializer; otherwise
                // the serializer gets a copy of the array.
                var bytes = responses is {} ? serializer(responses.ToArray()) : Array.Empty<byte>();
                await fileName.AsDestructive().WriteAsync(bytes).ConfigureAwait(false);
            }

            private async Task<TResponse[]> ReadLocallyAsync<TResponse>(Func<byte[], TResponse[]> deserializer)
                where TResponse : MasterResponseBase
            {
                var fileName = _fileNamesByType[typeof(TResponse)];
                byte[] bytes;
                // With no active profiler session the null-conditional yields null, and the using
                // block simply skips profiling.
                using (_initializeProfilerSession?.Profile($"MasterCache.{typeof(TResponse).Name}.ReadBytes", ProfilerCategory.Logics))
                {
                    bytes = await fileName.ReadAllBytesAsync().ConfigureAwait(false);
                }

                using (_initializeProfilerSession?.Profile($"MasterCache.{typeof(TResponse).Name}.Deserialize", ProfilerCategory.Logics))
                {
                    return deserializer(bytes);
                }
            }
        }

        /// <summary>
        /// Fixed value: this platform class always reports the normal (Android smartphone) attribute.
        /// </summary>
        public static DeviceAttribute DeviceAttribute => DeviceAttribute.Normal;
    }
}
