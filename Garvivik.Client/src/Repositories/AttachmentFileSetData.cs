/*
 * Groups attachment files under one AttachmentFileSetId, stating its target type and whether it is
 * active. Diary, note, schedule, task and attachment file records point to a set through their
 * AttachmentFileSetId.
 */
using JetBrains.Annotations;
using Garvivik.Shared;
using System.Collections.Immutable;
using System.Linq;

#pragma warning disable CA1051
#pragma warning disable CA1056
#pragma warning disable CA1307
#pragma warning disable CA2225
#pragma warning disable CS8618

namespace Garvivik.Client.Repositories
{
    public class AttachmentFileSetData : UserDataObjectBase
    {
        [NotNull]
        public ClientAttachmentFileSetId AttachmentFileSetId { get; set; }

        [NotNull]
        public AttachmentTargetType TargetType { get; set; }

        /// <summary>
        /// As a plain bool this reads false until assigned.
        /// </summary>
        [NotNull]
        public bool IsActive { get; set; }

        public override string ToString()
        {
            return $"AttachmentFileSet({string.Join(", ", new object?[] { AttachmentFileSetId })})";
        }

        public AttachmentFileSetData ShallowClone()
        {
            return (AttachmentFileSetData)MemberwiseClone();
        }
    }
}
