/*
 * Wraps a stored project record together with its calendar set settings so that it can act as a
 * calendar item source. The source category is derived from the Restricted attribute. CompareTo
 * puts inbox projects first, then orders by name, and falls back to the raw id.
 */
using System;
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    /// <summary>
    /// Garvivik が保有するプロジェクト情報のうち、クライアントサイド側で保持・編集するもの。
    /// </summary>
    public class GarvivikProjectInfo : ICalendarItemSource<ClientProjectId>, IComparable<GarvivikProjectInfo>
    {
        [NotNull] private readonly ProjectData _projectData;

        /// <summary>
        /// A Restricted project falls under the restricted to-do category; all other projects fall
        /// under the plain to-do category.
        /// </summary>
        CalendarItemSourceCategory ICalendarItemSource.Category => Attributes.HasFlag(ProjectAttributes.Restricted)
            ? new CalendarItemSourceCategory(CalendarItemSourceCategoryType.RestrictedProject, "制限付きToDoリスト")
            : new CalendarItemSourceCategory(CalendarItemSourceCategoryType.Project, "ToDoリスト");

        /// <summary>
        /// Every project reports the same order within its category.
        /// </summary>
        int ICalendarItemSource.OrderInCategory => 0;

        public ClientProjectId Id => _projectData.ProjectId;

        public string Name => _projectData.Name;

        public Color Color => _projectData.DefaultColor;

        public bool CanEdit => true;

        public CalendarItemSourceSettings Settings { get; }

        public ProjectAttributes Attributes => _projectData.Attributes;

        /// <summary>
        /// Any non-null FinishedAt counts as finished, whatever the date.
        /// </summary>
        public bool HasFinished => _projectData.FinishedAt != null;

        public GarvivikProjectInfo([NotNull] ProjectData projectData, [NotNull] CalendarItemSourceSettings settings)
        {
            _projectData = projectData;
            Settings = settings;
        }

        /// <summary>
        /// Copies only the settings. The new instance shares the same ProjectData object as the
        /// original.
        /// </summary>
        public GarvivikProjectInfo([NotNull] GarvivikProjectInfo project, [NotNull] CalendarItemSourceSettings settings)
            : this(project._projectData, settings)
        {
        }

        /// <summary>
        /// Example: an inbox project named "Z" sorts before a plain project named "A". Two projects
        /// named "Work" fall back to comparing their raw ids, for instance 3 before 7.
        /// </summary>
        public int CompareTo(GarvivikProjectInfo other)
        {
            bool inbox1 = Attributes.HasFlag(ProjectAttributes.Inbox);
            bool inbox2 = other.Attributes.HasFlag(ProjectAttributes.Inbox);
            if (inbox1 && !inbox2)
            {
                return -1;
            }

            if (!inbox1 && inbox2)
            {
                return 1;
            }

            // string.CompareTo is culture-sensitive, so the order of names can depend on the
            // current culture.
            var result = Name.CompareTo(other.Name);
            return result == 0 ? ClientProjectId.UnsafeGetValue(Id).CompareTo(ClientProjectId.UnsafeGetValue(other.Id)) : result;
        }
    }
}
