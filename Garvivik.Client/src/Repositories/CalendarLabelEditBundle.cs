/*
 * Two read-only wrappers, one for a calendar label definition and one for a project-wide label
 * definition; each constructor stores its object in Data as given, and NotNull is only an analyzer
 * hint, not a runtime check.
 */
using JetBrains.Annotations;

namespace Garvivik.Client.Repositories
{
    public class CalendarLabelEditBundle
    {
        public CalendarLabelEditBundle([NotNull] CalendarLabelDefinitionData data)
        {
            Data = data;
        }

        [NotNull]
        public CalendarLabelDefinitionData Data { get; }
    }

    public class ProjectLabelEditBundle
    {
        public ProjectLabelEditBundle([NotNull] ProjectGlobalLabelDefinitionData data)
        {
            Data = data;
        }

        [NotNull]
        public ProjectGlobalLabelDefinitionData Data { get; }
    }
}
