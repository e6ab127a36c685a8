/*
 * Holds one diarybook with its name and attributes; DiaryData rows point to it through
 * DiarybookId.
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
    public class DiarybookData : UserDataObjectBase
    {
        [NotNull]
        public ClientDiarybookId DiarybookId { get; set; }

        [NotNull]
        public string Name { get; set; }

        [NotNull]
        public DiarybookAttributes Attributes { get; set; }

        public override string ToString()
        {
            // Yields "Diarybook(" followed by the id's string and ")"; name and attributes are
            // left out.
            return $"Diarybook({string.Join(", ", new object?[] { DiarybookId })})";
        }

        public DiarybookData ShallowClone()
        {
            return (DiarybookData)MemberwiseClone();
        }
    }
}
