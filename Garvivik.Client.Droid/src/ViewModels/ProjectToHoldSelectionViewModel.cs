/*
 * A selection screen where the user picks up to ten projects to keep, listed with each project's
 * count of unfinished tasks. PrepareCoreAsync either picks a default set or restores the ids saved
 * by GetSerializableData. IsSelected on each row is the shared state that the selection,
 * serialization and limit checks all read.
 */
using System.Reactive;
using System.Threading.Tasks;
using Garvivik.Client.Logics.Procedures.Miscellaneous;
using Garvivik.Client.Reactive;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Views.Helpers;
using MessagePack;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;

namespace Garvivik.Client.Droid.ViewModels
{
    public class ProjectToHoldSelectionViewModel : MessagePackViewModelBase<ProjectToHoldSelectionViewModel.ProjectToHoldSelectionIntermediateData>
    {
        /// <summary>
        /// One list row. IsSelected is its only settable member, and every count in this class is
        /// taken from it.
        /// </summary>
        public class ProjectSelectView
        {
            public ClientProjectId Id { get; }
            public string Name { get; }
            public Color IconColor { get; }
            public int UnfinishedTaskCount { get; }
            public bool IsSelected { get; set; }

            public ProjectSelectView(ProjectInfo info)
            {
                Id = info.Project.ProjectId;
                Name = info.Project.Name;
                IconColor = info.Project.DefaultColor.ToAndroidColor();
                UnfinishedTaskCount = info.UnfinishedTaskCount;
            }
        }

        /// <summary>
        /// Upper bound for both the automatic selection and IsSelectedMax/CanMoreSelect.
        /// </summary>
        private const int _maxSelection = 10;

        private readonly PlanExpiration _model = new PlanExpiration();

        public IReadOnlyList<ProjectSelectView> ProjectData { get; private set; } = System.Array.Empty<ProjectSelectView>();

        public ProjectToHoldSelectionViewModel(IViewStateLifecycle lifecycle)
            : base(lifecycle)
        {
        }

        /// <summary>
        /// The default for this reference type is null, which PrepareCoreAsync treats as having no
        /// earlier selection to restore.
        /// </summary>
        public Task InitializeAsync()
            => PrepareAsync(default);

        /// <summary>
        /// The state kept between preparations is only the ids of the selected rows, stored under
        /// MessagePack key 0.
        /// </summary>
        [MessagePackObject]
        public class ProjectToHoldSelectionIntermediateData
        {
            [Key(0)]
            public ClientProjectId[] SelectedIds { get; set; }
        }

        protected override ProjectToHoldSelectionIntermediateData GetSerializableData()
            => new ProjectToHoldSelectionIntermediateData
            {
                SelectedIds = ProjectData.Where(x => x.IsSelected).Select(x => x.Id).ToArray()
            };

        protected override Task PrepareCoreAsync(ProjectToHoldSelectionIntermediateData data)
        {
            var all = _model.GetAllProjectsWithCount()
                .Select(x => new ProjectSelectView(x))
                .ToArray();

            // With 3 projects that have unfinished tasks and 12 projects in all, the first loop
            // selects those 3, fewest tasks first. The fill step then adds the first 7 unselected
            // projects in the model's order, giving 10.
            if (data == null)
            {
                var currentSelectedCount = 0;

                // 未完了タスクのあるプロジェクトを未完了数の少ない順に最大維持数まで選択
                foreach (var proj in all.Where(x => 0 < x.UnfinishedTaskCount).OrderBy(x => x.UnfinishedTaskCount).Take(_maxSelection))
                {
                    proj.IsSelected = true;
                    currentSelectedCount++;
                }

                // 最大維持数に到達していなければ、未選択プロジェクトを選択
                {
                    // Because the first loop takes at most _maxSelection projects, this value is
                    // never negative. It is zero when that loop already reached the limit.
                    var remaining = _maxSelection - currentSelectedCount;
                    if (0 < remaining)
                    {
                        foreach (var proj in all.Where(x => !x.IsSelected).Take(remaining))
                        {
                            proj.IsSelected = true;
                        }
                    }
                }
            }
            else
            {
                // Restores the saved selection by id. Saved ids that no longer match a project are
                // ignored, and the limit is not re-applied.
                foreach (var proj in all)
                {
                    if (data.SelectedIds.Contains(proj.Id))
                    {
                        proj.IsSelected = true;
                    }
                }
            }

            ProjectData = all;

            return Task.CompletedTask;
        }

        /// <summary>
        /// True once ten or more rows are selected.
        /// </summary>
        public bool IsSelectedMax()
            => _maxSelection <= ProjectData.Count(x => x.IsSelected);

        /// <summary>
        /// False either when every project is already selected or when the limit is reached. For
        /// example, with 4 projects all selected it returns false even though fewer than ten are
        /// chosen.
        /// </summary>
        public bool CanMoreSelect()
        {
            var selectedCount = ProjectData.Count(x => x.IsSelected);
            return selectedCount < ProjectData.Count && selectedCount < _maxSelection;
        }
    }
}
