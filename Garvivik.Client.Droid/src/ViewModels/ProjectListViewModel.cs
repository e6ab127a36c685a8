/*
 * Loads a snapshot of the project list (inbox, starred and this-week counts, normal and restricted
 * projects, label definitions) and turns it into a flat sequence of list rows. PrepareCoreAsync
 * reads everything from ProjectList and replaces the shared Items reference in one step, so other
 * members always see a complete snapshot. Until the first load finishes, that reference is
 * Items.Default, which reports zero rows. The create and color helpers run their ProjectEdit and
 * ProjectLabelEdit work on the thread pool and return the logic results to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Droid.Diagnostics;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Procedures.Common;
using Garvivik.Client.Logics.Procedures.ToDo;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using MessagePack;

namespace Garvivik.Client.Droid.ViewModels
{
    public class ProjectListViewModel : MessagePackViewModelBase<ProjectListViewModel.SerializableData>
    {
        public ProjectListViewModel.Items ProjectListItems => this._projectListItems;
        
        
        private readonly ProjectList _projectList = new ProjectList();
        private readonly ProjectEdit _projectEdit = new ProjectEdit();
        /// <summary>
        /// Starts as the unloaded Default instance and is only ever swapped for a new immutable
        /// Items, never mutated in place.
        /// </summary>
        private Items _projectListItems = Items.Default;
        
        
        public ProjectListViewModel(Garvivik.Client.Droid.Infrastructures.IViewStateLifecycle lifecycle) : base(lifecycle)
        {
        }
        
        public Task InitializeAsync()
        {
            // The empty SerializableData means there is no saved state to restore; preparing
            // always rebuilds the list from ProjectList.
            return this.PrepareAsync(new SerializableData());
        }

        protected override ProjectListViewModel.SerializableData GetSerializableData()
        {
            // SerializableData has no fields, so nothing about this view model survives being
            // saved and restored.
            return new SerializableData();
        }

        protected override Task PrepareCoreAsync(ProjectListViewModel.SerializableData data)
        {
            return ProfilerHelper.Run(() =>
            {
                var r = _projectList.GetAll();
                var itemList = new ProjectListViewModel.Items(
                    r.InboxProject,
                    r.NormalProjects,
                    r.RestrictedProjects,
                    r.LabelDefinitions,
                    r.StarredTaskCount,
                    r.ThisWeekTaskCount);
                // Interlocked.Exchange swaps the reference atomically, so ProjectListItems,
                // ItemCount and GetItemFromPosition read either the old snapshot or the new one,
                // never a mix.
                Interlocked.Exchange(ref _projectListItems, itemList);
            }, this.ProfilerSession);
        }
        
        public Task<(Color selectedColor, Color[] usedColors)> GetSelectedAndUsedColorAsync()
        {
            return Task.Run(() =>
            {
                // The proposed new color is also passed to GetProjectColors. Only entries marked
                // IsUsed are kept, so the caller gets the suggestion plus the colors already
                // taken.
                var newColor = _projectEdit.GetNewColor();
                var usedColors = new ColorSelection().GetProjectColors(newColor, null).Where(x => x.IsUsed).Select(x => x.Data).ToArray();
                return (newColor, usedColors);
            });
        }

        public Task<LogicResult<ClientProjectGlobalLabelDefinitionId>> CreateProjectLabelAsync(string name, Color color)
        {
            return Task.Run(() =>
            {
                var edit = new ProjectLabelEdit(null);
                // Initialize runs before the name and color are assigned, so Save sees the values
                // given here.
                edit.Initialize();
                edit.CurrentColor.Value = color;
                edit.CurrentName.Value = name;
                return edit.Save();
            });
        }
        
        public Task<LogicResult<ClientProjectId>> CreateProjectAsync(string name, Color color)
        {
            return Task.Run(() =>
            {
                var input = new ProjectEdit.Input(name, GetResourceString(2131755081), color);
                // This uses the same ProjectEdit instance that suggests colors in
                // GetSelectedAndUsedColorAsync.
                return _projectEdit.CreateOrUpdate(null, input);
            });
        }
        
        public bool CanCreateLabel()
            => GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan.Value.IsEnabled(PlanFeature.ProjectLabels);

        public bool CanCreateProject()
            => _projectList.CanCreateNewProject(_projectListItems.NormalProjects.Count);

        public (Color initialColor, IReadOnlyList<Color> allColors) GetLabelColorForCreation()
        {
            var labelEdit = new ProjectLabelEdit(null);
            labelEdit.Initialize();
            var colors = labelEdit.GetColors().Where(x => x.IsUsed).Select(x => x.Data).ToArray();
            return (labelEdit.InitialColor, colors);
        }

        
        [MessagePackObject]
        public class SerializableData
        {
        }


        /// <summary>
        /// An immutable snapshot that maps list positions to row types for the project list view.
        /// </summary>
        public class Items
        {
            public bool IsLoaded { get; }
            public ProjectList.ProjectInfo InboxProject { get; }
            public IReadOnlyList<ProjectList.ProjectInfo> NormalProjects { get; }
            public IReadOnlyList<ProjectList.ProjectInfo> RestrictedProjects { get; }
            public IReadOnlyList<ProjectList.ProjectLabelInfo> LabelDefinitions { get; }
            public int StarredTaskCount { get; }
            public int ThisWeekTaskCount { get; }
            /// <summary>
            /// Read once from the user preference when a loaded Items is built, so later preference
            /// changes show only after the next prepare.
            /// </summary>
            public string StarredTaskListName { get; }
            
            private Items(
                bool isLoaded,
                ProjectList.ProjectInfo inboxProject,
                IReadOnlyList<ProjectList.ProjectInfo> normalProjects,
                IReadOnlyList<ProjectList.ProjectInfo> restrictedProjects,
                IReadOnlyList<ProjectList.ProjectLabelInfo> labelDefinitions,
                int starredTaskCount,
                int thisWeekTaskCount,
                string starredTaskListName)
            {
                IsLoaded = isLoaded;
                InboxProject = inboxProject;
                NormalProjects = normalProjects;
                RestrictedProjects = restrictedProjects;
                LabelDefinitions = labelDefinitions;
                StarredTaskCount = starredTaskCount;
                ThisWeekTaskCount = thisWeekTaskCount;
                StarredTaskListName = starredTaskListName;
            }

            public Items(
                ProjectList.ProjectInfo inboxProject,
                IReadOnlyList<ProjectList.ProjectInfo> normalProjects,
                IReadOnlyList<ProjectList.ProjectInfo> restrictedProjects,
                IReadOnlyList<ProjectList.ProjectLabelInfo> labelDefinitions,
                int starredTaskCount,
                int thisWeekTaskCount) : this(
                    true,
                    inboxProject,
                    normalProjects,
                    restrictedProjects,
                    labelDefinitions,
                    starredTaskCount,
                    thisWeekTaskCount,
                    GarvivikApplication.Current.UserContext.UserPreference.StarredTaskListName.Value)
            {}

            public int ItemCount
            {
                get
                {
                    if (!this.IsLoaded) return 0;

                    // The 7 fixed rows are Inbox, Starred, ThisWeek, ProjectHeader, CreateProject,
                    // LabelHeader and CreateLabel. The extra 1 is the restricted header, which
                    // appears only when restricted projects exist. For example, 2 normal projects,
                    // 0 restricted and 1 label give 2+0+1+7 = 10 rows, matching positions 0–9 in
                    // GetItemFromPosition.
                    return this.NormalProjects.Count
                           + this.RestrictedProjects.Count
                           + this.LabelDefinitions.Count
                           + 7 + (this.RestrictedProjects.Any() ? 1 : 0);
                }
            }
            
            public (ViewType type, ProjectList.ProjectInfo project, ProjectList.ProjectLabelInfo label) GetItemFromPosition(
                int position)
            {
                if (!this.IsLoaded)
                {
                    return (ViewType.None, null, null);
                }

                switch (position)
                {
                    case 0: return (ViewType.Inbox, this.InboxProject, null);
                    case 1: return (ViewType.Starred, null, null);
                    case 2: return (ViewType.ThisWeek, null, null);
                    default:
                        // i is the running end of each section. Each check compares position to
                        // the section's end, and the index is recovered as position - i + count.
                        var i = 3;
                        if (position < ++i) return (ViewType.ProjectHeader, null, null);

                        var normalCount = this.NormalProjects.Count;
                        // Worked example with 2 normal projects: i becomes 4+2 = 6, so positions 4
                        // and 5 are projects and position 4 maps to index 4-6+2 = 0.
                        if (position < (i += normalCount))
                            return (ViewType.Project, this.NormalProjects[position - i + normalCount], null);

                        if (position < ++i) return (ViewType.CreateProject, null, null);

                        var restrictedProjectCount = this.RestrictedProjects.Count;
                        // When there are no restricted projects, both the header and its rows are
                        // skipped, so CreateProject is followed directly by LabelHeader.
                        if (restrictedProjectCount > 0)
                        {
                            if (position < ++i) return (ViewType.RestrictedProjectHeader, null, null);

                            if (position < (i += restrictedProjectCount))
                                return (ViewType.RestrictedProject, this.RestrictedProjects[position - i + restrictedProjectCount], null);
                        }

                        // 無料プランも含めて常にラベルは表示する
                        if (position < ++i) return (ViewType.LabelHeader, null, null);

                        var labelCount = this.LabelDefinitions.Count;
                        if (position < (i += labelCount))
                            return (ViewType.Label, null, this.LabelDefinitions[position - i + labelCount]);

                        // i + 1 is the last valid row, which equals ItemCount. With 2 projects, no
                        // restricted projects and 1 label, positions run 6 CreateProject, 7
                        // LabelHeader, 8 Label and 9 CreateLabel.
                        if (position < i + 1) return (ViewType.CreateLabel, null, null);
                        
                        // Reached for any position at or beyond ItemCount; the message records the
                        // section sizes.
                        throw new InvalidOperationException($"position:{position} normalProjects:{normalCount} restrictedProjects:{restrictedProjectCount} labels:{labelCount}");
                }
            }

            /// <summary>
            /// IsLoaded is false here, so ItemCount is 0 and GetItemFromPosition returns None
            /// before any data is loaded.
            /// </summary>
            public static Items Default { get; } = new Items(
                false,
                new ProjectList.ProjectInfo(new ProjectData(), 0),
                Array.Empty<ProjectList.ProjectInfo>(),
                Array.Empty<ProjectList.ProjectInfo>(),
                Array.Empty<ProjectList.ProjectLabelInfo>(),
                0,
                0,
                "");

            /// <summary>
            /// Row kinds in display order. None is returned only by an unloaded snapshot.
            /// </summary>
            public enum ViewType
            {
                None,
                Inbox,
                Starred,
                ThisWeek,
                ProjectHeader,
                Project,
                CreateProject,
                RestrictedProjectHeader,
                RestrictedProject,
                LabelHeader,
                Label,
                CreateLabel,
            }
        }
    }
}
