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
        /// The name is editable only when neither date flag is set, but the label can be deleted
        /// whenever the no-start-date flag is absent.
        /// </summary>
        public LabelEditItem([NotNull] CalendarLabelEditBundle bundle)
        {
            Name = bundle.Data.Name;
            Color = bundle.Data.Color;
            CanEditName = !bundle.Data.Attributes.HasFlag(IsNoStartDate) && !bundle.Data.Attributes.HasFlag(IsNoEndDate);
            CanDelete = !bundle.Data.Attributes.HasFlag(IsNoStartDate);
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
