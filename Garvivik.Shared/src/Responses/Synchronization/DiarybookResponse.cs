/*
 * Describes a diarybook by name and attributes; diary records point to it through DiarybookId.
 */
using Garvivik.Shared;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class DiarybookResponse: SynchronizationResponseBase, IIdentifiable<DiarybookId>
    {
        public DiarybookId DiarybookId { get; set; }
        public string Name { get; set; }
        public DiarybookAttributes Attributes { get; set; }

        DiarybookId IIdentifiable<DiarybookId>.ObjectId => DiarybookId;
    }
}
