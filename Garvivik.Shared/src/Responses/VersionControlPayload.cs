/*
 * Version control instructions for the client: a force-update flag, minimum and maximum version
 * strings, a repop interval, and display texts.
 */
using JetBrains.Annotations;

namespace Garvivik.Shared.Responses
{
    [UsedImplicitly]
    public class VersionControlPayload
    {
        public bool ShouldForceUpdate { get; set; }

        public string MinVersion { get; set; }
        public string MaxVersion { get; set; }
        public int RepopIntervalMinutes { get; set; }

        /// <summary>
        /// The JetBrains NotNull marks on Title, Message and Url serve static analysis only and
        /// check nothing at runtime.
        /// </summary>
        [NotNull]
        public string Title { get; set; }

        [NotNull]
        public string Message { get; set; }

        [NotNull]
        public string Url { get; set; }
    }
}
