using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using static Garvivik.Shared.CalendarLabelDefinitionAttributes;

namespace Garvivik.Client.Logics.Procedures.ToDo
{
    public class LabelEditItem
    {
        /// <summary>
        /// The name is editable only when neither the Inbox nor the Stamp flag is set, but the label
        /// can be deleted whenever the Inbox flag is absent.
        /// </summary>
        public LabelEditItem([NotNull] CalendarLabelEditBundle bundle)
        {
            Name = bundle.Data.Name;
            Color = bundle.Data.Color;
            CanEditName = !bundle.Data.Attributes.HasFlag(Inbox) && !bundle.Data.Attributes.HasFlag(Stamp);
            CanDelete = !bundle.Data.Attributes.HasFlag(Inbox);
        }

        public LabelEditItem([NotNull] ProjectLabelEditBundle bundle)
        {
            // Project labels carry no such flags, so they can always be renamed and deleted.
            Name = bundle.Data.Name;
            Color = bundle.Data.Color;
            CanEditName = true;
            CanDelete = true;
        }

        public string Name { get; }

        public Color Color { get; }

        public bool CanEditName { get; }

        public bool CanDelete { get; }
    }
}
