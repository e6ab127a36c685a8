/*
 * Holds one diary entry inside a diarybook: its creator, the UserDate it belongs to, its body text
 * and an optional attachment file set.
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
    public class DiaryData : UserDataObjectBase
    {
        [NotNull]
        public ClientDiaryId DiaryId { get; set; }

        [NotNull]
        public ClientDiarybookId DiarybookId { get; set; }

        [NotNull]
        public UserId CreatorUserId { get; set; }

        [NotNull]
        public UserDate Date { get; set; }

        /// <summary>
        /// Body is non-nullable but has no initializer, so a new object holds null here until the
        /// loader or caller sets it.
        /// </summary>
        [NotNull]
        public string Body { get; set; }

        public ClientAttachmentFileSetId? AttachmentFileSetId { get; set; }

        public override string ToString()
        {
            return $"Diary({string.Join(", ", new object?[] { DiaryId })})";
        }

        public DiaryData ShallowClone()
        {
            return (DiaryData)MemberwiseClone();
        }
    }
}
