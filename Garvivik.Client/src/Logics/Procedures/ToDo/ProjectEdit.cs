/*
 * Creates, edits, reads and deletes to-do projects through the project-edit database repository,
 * and keeps the calendar in step after each change. Writes run inside one repository transaction
 * and are followed by a reload of the calendar set items. Deletion also removes every task in the
 * project's task tree and each of its routines, clears their attachment sets through the same
 * repository, and then updates the calendar in one batch. GetNewColor prefers a standard color
 * that no unfinished project already uses.
 */
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Media;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Garvivik.Client.Logics.Procedures.ToDo
{
    /// <summary>
    /// Project の作成・編集を行います。
    /// </summary>
    public class ProjectEdit : ProcedureBase
    {
        /// <summary>
        /// 指定したプロジェクトのプロパティを取得します。
        /// </summary>
        public ProjectData GetById(ClientProjectId projectId)
        {
            using var db = DbRepositories.ProjectEdit();
            return db.GetById(projectId);
        }

        /// <summary>
        /// ランダムな色を取得します。
        /// </summary>
        public Color GetNewColor()
        {
            // The project list is read in its own using block so the repository is disposed before
            // the color is chosen.
            IReadOnlyList<ProjectData> projects;
            using (var db = DbRepositories.ProjectEdit())
            {
                projects = db.GetUnfinishedProjects();
            }
            // For example, with standard colors A, B and C and unfinished projects using A and C,
            // Except leaves only B, which is returned. If every color is taken, the sequence is
            // empty, the cast to Color? makes FirstOrDefault yield null, and ?? falls back to any
            // standard color at random.
            return
                Enumerable
                .Shuffle(KnownColors.StandardColors
                    .Except(projects.Select(x => x.DefaultColor)))
                .Cast<Color?>()
                .FirstOrDefault()
                    ?? RandomUtil.RandomOne(KnownColors.StandardColors);
        }

        /// <summary>
        /// A null projectId creates a new project; otherwise the existing project is updated.
        /// Either way the returned result carries the project's id.
        /// </summary>
        public LogicResult<ClientProjectId> CreateOrUpdate(ClientProjectId? projectId, Input input)
        {
            var valid = input.Validate();
            if (!valid.IsSucceeded)
            {
                // A validation failure is returned before any database work, converted to the
                // id-typed result.
                return valid.OfType<ClientProjectId>();
            }

            // One timestamp is shared by every record written in this call, so created and updated
            // times match exactly.
            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            if (projectId == null)
            {
                using var db = DbRepositories.ProjectEditWithTransaction();
                var data = new ProjectData
                {
                    ProjectFolderId = new AnyOfObjectId<ClientProjectFolderId, ClientProjectId>(GarvivikApplication.Current.UserContext.SpecialObjectIds.SystemProjectFolderId),
                    RootProjectId = default,
                    Name = input.Name,
                    DefaultColor = input.Color,
                    Attributes = ProjectAttributes.None,
                    FinishedAt = null,
                    ClientCreatedAt = now,
                    ClientUpdatedAt = now,
                    ClientDeletedAt = default,
                };
                // The id is only known after the insert, so RootProjectId is filled in afterwards
                // and written by a second Update in the same transaction, making the new project
                // its own root.
                projectId = db.Insert(data);
                data.RootProjectId = projectId.Value;
                db.Update(data);

                // すべてのカレンダーから利用可能にする。
                var csi = new CalendarSetItemData
                {
                    CalendarSetId = GarvivikApplication.Current.UserContext.SpecialObjectIds.DefaultCalendarSetId,
                    ItemType = CalendarSetItemType.Project,
                    ItemId = new AnyOfObjectId<ClientCalendarLabelDefinitionId, ClientExternalCalendarId, ClientProjectId, ReadOnlyCalendarId>(projectId.Value),
                    IsVisible = true,
                    Color = default,
                    ClientCreatedAt = now,
                    ClientUpdatedAt = now,
                    ClientDeletedAt = default,
                };
                // This links the new project to the default calendar set as a visible item.
                db.Insert(csi);

                // This is the only completion call on the create path, so an exception thrown
                // earlier skips it.
                db.CompleteTransaction();
            }
            else
            {
                using var db = DbRepositories.ProjectEditWithTransaction();
                // Only the name, color and update time are changed; every other field keeps the
                // value that was read.
                var data = db.GetById(projectId.Value);

                data.Name = input.Name;
                data.DefaultColor = input.Color;
                data.ClientUpdatedAt = now;

                db.Update(data);

                db.CompleteTransaction();
            }

            // The reload runs after both paths, so calendars pick up a new project or a changed
            // name or color.
            GarvivikApplication.Current.Calendar.CalendarSetItems.Reload();

            return LogicResult.Success(projectId.Value);
        }

        /// <summary>
        /// 指定した Project を削除します。
        /// </summary>
        /// <remarks>
        /// Project に紐づく Task もすべて削除します。
        /// </remarks>
        public void DeleteWithTasks(ClientProjectId projectId)
        {
            // The configured inbox project is ignored without an error.
            if (projectId == GarvivikApplication.Current.UserContext.SpecialObjectIds.InboxProjectId)
            {
                return;
            }

            var af = AttachmentFileEdit.CreateInstance();
            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            // These sets record which ids have already been deleted, so a task reached twice by
            // the traversal is handled once. They also drive the calendar update after the commit.
            var taskCache = new HashSet<ClientTaskId>();
            var routineCache = new HashSet<ClientRoutineId>();
            using (var repo = DbRepositories.ProjectEditWithTransaction())
            {
                // This catches a project that carries the Inbox flag but is not the configured
                // inbox id; such a project raises an exception instead of being ignored.
                if (repo.GetById(projectId).Attributes.HasFlag(ProjectAttributes.Inbox))
                {
                    throw new ArgumentException("Inbox の Project は削除できません。", nameof(projectId));
                }

                // Project とその Task を削除
                repo.Delete(projectId, now);
                // The traversal starts from the project's tasks and expands each one through
                // GetTasksByParentId, so subtasks at any depth are deleted too.
                foreach (var data in repo
                    .GetTasksByProjectId(projectId)
                    .TraverseDepthFirst(x => repo.GetTasksByParentId(x.TaskId)))
                {
                    if (!taskCache.Contains(data.TaskId))
                    {
                        if (data.AttachmentFileSetId.HasValue)
                        {
                            // Passing an empty attachment list with the same repository clears the
                            // task's attachment set inside this transaction.
                            af.CreateOrUpdateOrDelete(data.AttachmentFileSetId.Value, AttachmentTargetType.Task, Array.Empty<IAttachmentFile>(), now, repo);
                        }
                        repo.Delete(data.TaskId, now);
                        taskCache.Add(data.TaskId);
                    }
                }

                // Routine とその子 Task を削除
                foreach (var data in repo.GetRoutineTasksByProjectId(projectId))
                {
                    if (!routineCache.Contains(data.RoutineId))
                    {
                        if (data.AttachmentFileSetId.HasValue)
                        {
                            af.CreateOrUpdateOrDelete(data.AttachmentFileSetId.Value, AttachmentTargetType.Task, Array.Empty<IAttachmentFile>(), now, repo);
                        }
                        repo.Delete(data.RoutineId, now);
                        routineCache.Add(data.RoutineId);
                    }
                }

                repo.CompleteTransaction();
            }

            // Once the transaction has completed, deleted tasks are removed from the calendar,
            // while routines are only marked as affected.
            using (var cu = GarvivikApplication.Current.Calendar.BeginUpdate())
            {
                foreach (var x in taskCache)
                {
                    cu.Remove(x);
                }
                foreach (var x in routineCache)
                {
                    cu.MarkAsAffected(x);
                }
            }

            GarvivikApplication.Current.Calendar.CalendarSetItems.Reload();
        }

        #region class Input

        /// <summary>
        /// Holds the values entered for a project. NameDisplayName is passed to the validator
        /// together with the name.
        /// </summary>
        public class Input
        {
            public string Name { get; }

            public string NameDisplayName { get; }

            public Color Color { get; }

            public Input(string name, string nameDisplayName, Color color)
            {
                Name = name;
                NameDisplayName = nameDisplayName;
                Color = color;
            }

            /// <summary>
            /// Only the name is checked; the color is accepted as given. The first failing result
            /// is returned unchanged.
            /// </summary>
            public LogicResult Validate()
            {
                var r = GeneralValidator.ValidateRequiredText(Name, NameDisplayName, TextValidationType.Text);
                if (!r.IsSucceeded)
                {
                    return r;
                }
                return LogicResult.Success();
            }
        }

        #endregion
    }
}
