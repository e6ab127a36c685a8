/*
 * Provides the app's own projects (to-do lists) as calendar item sources, together with the tasks
 * and routines inside them. ReloadCore reads the projects of a calendar set and their set items,
 * and replaces the global project label map. GetCalendarItems fetches tasks, routine items and
 * routine stamps, but only for projects that are not finished, because GetTargetedSources is
 * overridden to drop them. SaveSettings rejects positions and stores visibility and color in one
 * transaction.
 */
using System.Collections.Generic;
using System.Linq;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    /// <summary>
    /// 自社の Project(ToDo リスト) および Task(ToDo リスト項目) 一覧を提供する。
    /// <para>
    /// 自社の独自データである。外部の Google Tasks などが管理している ToDo リストは含めない。
    /// </para>
    /// </summary>
    internal class GarvivikProjectItemProvider : InternalComplexCalendarItemProviderBase<ClientProjectId, GarvivikProjectInfo>
    {
        /// <summary>
        /// Replaced by a new dictionary on each reload rather than cleared, so a reference taken
        /// earlier through ProjectLabels keeps the old contents.
        /// </summary>
        private Dictionary<ClientProjectGlobalLabelDefinitionId, ProjectLabel> _projectLabels;

        /// <summary>
        /// 全プロジェクトのラベル情報。
        /// </summary>
        public IReadOnlyDictionary<ClientProjectGlobalLabelDefinitionId, ProjectLabel> ProjectLabels => _projectLabels;

        public GarvivikProjectItemProvider(CalendarObjectPool pool) : base(pool)
        {
            _projectLabels = new Dictionary<ClientProjectGlobalLabelDefinitionId, ProjectLabel>();
        }

        protected override IReadOnlyCollection<GarvivikProjectInfo> ReloadCore(ClientCalendarSetId calendarSetId)
        {
            var result = new List<GarvivikProjectInfo>();

            using (var repo = DbRepositories.Calendar())
            {
                // Each entry is a tuple of the project record and its calendar set item.
                var projects = repo.GetProjects(calendarSetId);
                foreach (var (projectData, calendarSetItem) in projects)
                {
                    // Projects get no position, which matches SaveSettings refusing any settings
                    // that carry one.
                    var settings = new CalendarItemSourceSettings(calendarSetItem, null);
                    var project = new GarvivikProjectInfo(projectData, settings);
                    result.Add(project);
                }

                // ToDictionary throws if two label definitions share an id, and in that case the
                // previous map is kept.
                _projectLabels = repo.GetProjectLabels().ProjectGlobalLabelDefinitions
                    .Select(x => new ProjectLabel(x))
                    .ToDictionary(x => x.Id, x => x);
            }

            return result;
        }

        public override IReadOnlyList<ICalendarItem> GetCalendarItems(UserDate fromDate, UserDate toDate, IProfilerSession profilerSession)
        {
            using (profilerSession?.Profile("Task.GetCalendarItems", ProfilerCategory.Logics))
            {
                // The ids come from the overridden GetTargetedSources, so finished projects are
                // excluded here.
                IReadOnlyList<ClientProjectId> localProjectIds = GetTargetedSources().ConvertAll(x => x.Id);

                var tasks = TaskBase.GetMany(fromDate, toDate, localProjectIds, Pool, true, profilerSession);
                var routineResult = Routine.GetItems(fromDate, toDate, localProjectIds, Pool, profilerSession);

                // Tasks come first in the result, then routine items, then routine stamps.
                return EnumerableEx.Concat(new IEnumerable<ICalendarItem>[] {tasks.OfType<ICalendarItem>(), routineResult.RoutineItems, routineResult.Stamps}).ToArray();
            }
        }

        /// <summary>
        /// Example: with projects A (open) and B (FinishedAt set), only A is returned, so B's tasks
        /// and routines are never queried.
        /// </summary>
        protected override IReadOnlyList<GarvivikProjectInfo> GetTargetedSources()
        {
            return Sources.Values.Where(x => !x.HasFinished).ToArray();
        }

        protected override GarvivikProjectInfo SaveSettings(ClientCalendarSetId calendarSetId, GarvivikProjectInfo source, CalendarItemSourceSettings settings)
        {
            // Project settings carry no position, so passing one is treated as a caller error.
            if (settings.Position != null)
            {
                throw new System.ArgumentException("Position はこの局面では使われない", nameof(settings));
            }

            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            using (var repo = DbRepositories.CalendarWithTransaction())
            {
                var sourceId = new AnyOfObjectId<ClientCalendarLabelDefinitionId, ClientExternalCalendarId, ClientProjectId, ReadOnlyCalendarId>(source.Id);
                CalendarSetItemData item = repo.GetCalendarSetItem(calendarSetId, CalendarSetItemType.Project, sourceId);
                if (item == null)
                {
                    repo.Insert(new CalendarSetItemData
                    {
                        CalendarSetId = calendarSetId,
                        ItemType = CalendarSetItemType.Project,
                        ItemId = sourceId,
                        IsVisible = settings.IsVisible,
                        Color = settings.Color,
                        ClientCreatedAt = now,
                        ClientUpdatedAt = now,
                        ClientDeletedAt = null,
                    });
                }
                else
                {
                    // Unlike calendar labels, an existing row is always rewritten and its
                    // ClientUpdatedAt bumped, even when nothing changed.
                    item.IsVisible = settings.IsVisible;
                    item.Color = settings.Color;
                    item.ClientUpdatedAt = now;
                    repo.Update(item);
                }

                repo.CompleteTransaction();
            }

            // Returns a new project that shares the same ProjectData and carries the new settings.
            return new GarvivikProjectInfo(source, settings);
        }
    }
}
