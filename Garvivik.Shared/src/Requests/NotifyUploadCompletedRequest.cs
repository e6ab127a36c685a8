/*
 * Reports files whose upload has finished, each with an index, file name, position, client attach
 * and create times, and an additional information key.
 */
using System;

namespace Garvivik.Shared.Requests
{
    public class NotifyUploadCompletedRequest
    {
        public class UploadedFile {
            public int Index { get; set; }
            public string FileName { get; set; }
            public int Position { get; set; }
            public JstClientDateTime ClientAttachedAt { get; set; }
            public JstClientDateTime ClientCreatedAt { get; set; }
            public string AdditionalInformationKey { get; set; }
        }

        public UploadedFile[] UploadedFiles { get; set; }
    }
}
