/*
 * Carries a diarybook's name and attributes in a synchronization request, keyed by a plain
 * DiarybookId that DiaryRequest refers to.
 */
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class DiarybookRequest : SynchronizationRequestBase, IIdentifiable<DiarybookId>
    {
        public DiarybookId DiarybookId { get; set; }
        DiarybookId IIdentifiable<DiarybookId>.ObjectId => DiarybookId;
        public RequestProperty<string> Name { get; set; }
        public RequestProperty<DiarybookAttributes> Attributes { get; set; }
    }
}
