/*
 * Turns stored task rows (the task itself, the user's preference, labels, start and end reminders
 * and attachment files) into read-only task objects, and writes edits to them back. The static
 * GetOrNull and GetMany lookups first check the calendar object pool, then load rows through a
 * repository, skipping tasks whose project is gone or whose parent is missing or deleted, and
 * Create chooses TermedTask or UnlimitedTask. The editing methods write cloned rows inside a
 * repository transaction, call CompleteTransaction, and only then push the rebuilt rows to the
 * calendar through its updater's AddOrUpdate or Remove. Some methods then focus the calendar on
 * the task's start date.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Logics.Domains.ToDo;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Media;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    /// <summary>
    /// ViewモデルであるTaskをDB上に保存するデータに変換します。
    /// また、各種検索、更新処理を行います。
    /// </summary>
    public abstract class TaskBase : ITask, IAttachmentEditable
    {
        /// <summary>ID以外の保存する予定があるプロパティは、コンストラクタの引数として受け取るようにすること。（このタスク基底は不変オブジェクトです。）</summary>
        [NotNull]
        private readonly TaskData _taskData;
        /// <summary>
        /// The current user's preference row, or null when none has been stored. IsStarred then
        /// reads false, Color falls through to the task and project colors, and Update inserts a
        /// new row.
        /// </summary>
        private readonly UserTaskPreferenceData _taskPreferenceData;

        /// <summary>
        /// Label rows as loaded, which can include rows whose IsActive is false. Update deactivates
        /// those that are active but no longer among the edited label ids.
        /// </summary>
        [NotNull]
        private readonly IReadOnlyList<TaskFamilyLabelData> _taskFamilyLabelsData;

        /// <summary>
        /// Start reminder rows as loaded. StartReminders derives its margins from them, and Update
        /// passes them to CalendarItem.UpdateReminders as the current state.
        /// </summary>
        [NotNull]
        protected IReadOnlyList<TaskReminderData> StartReminderData { get; }

        /// <summary>
        /// End reminder rows, used the same way as StartReminderData by EndReminders and Update.
        /// </summary>
        [NotNull]
        protected IReadOnlyList<TaskReminderData> EndReminderData { get; }

        /// <summary>
        /// Attachment rows as loaded. The UpdateCalendar overloads reuse them when an edit does not
        /// touch attachments, and the constructor builds Images from them.
        /// </summary>
        [NotNull]
        private readonly IReadOnlyList<AttachmentFileData> _attachmentFileData;

        /// <summary>
        /// Set by GetParentTask to the parent it last looked up.
        /// </summary>
        private TaskBase _parentTaskCache;

        /// <summary>
        /// Set by SetStatus. That method writes a clone and leaves _taskData as loaded, so without
        /// this value HasFinished on the same instance would still report the old status.
        /// </summary>
        private bool? _overriddenHasFinished;

        #region オンメモリデータ型

        /// <summary>
        /// Looks a task up in the application's calendar object pool, falling back to the database.
        /// </summary>
        [CanBeNull]
        public static TaskBase GetOrNull(ClientTaskId id) =>
            GetOrNull(id, GarvivikApplication.Current.Calendar.Objects, useCache: true);

        /// <summary>
        /// With useCache set, a pooled instance is returned as is. Otherwise the row is read and
        /// run through the bulk GetMany, so the same project and parent checks apply. The result is
        /// therefore null both for an unknown id and for a row that those checks reject.
        /// </summary>
        [CanBeNull]
        internal static TaskBase GetOrNull(ClientTaskId id, CalendarObjectPool pool, bool useCache = true)
        {
            // The `is var` pattern always matches, so only the null check decides whether the
            // cache is used.
            if (useCache && (pool.Get(id) is var cachedTask && cachedTask != null))
            {
                return cachedTask;
            }

            // Declared outside the using block so the repository is disposed before the result is
            // indexed.
            IReadOnlyList<TaskBase> result;
            using (var repo = DbRepositories.CalendarTask())
            {
                var taskOrNull = repo.GetTaskOrNull(id);
                if (taskOrNull == null)
                {
                    return null;
                }

                // The single row is wrapped in an array and given a predicate that accepts every
                // task, so only the existence checks can drop it.
                result = GetMany(
                    new[] {taskOrNull}, useCache,
                    _ => true,
                    pool, repo);
            }

            // The list is empty when GetMany skipped the row, for example because its project no
            // longer exists.
            return result.IsEmpty() ? null : result[0];
        }

        /// <summary>
        /// Filters on task.Project.Id, and Project falls back to the inbox project when the row's
        /// project id is not among the known project infos. Such a task therefore matches only if
        /// the inbox project's id is in projectIds.
        /// </summary>
        internal static IReadOnlyList<TaskBase> GetMany(
            UserDate from, UserDate to, IReadOnlyCollection<ClientProjectId> projectIds,
            CalendarObjectPool pool, bool useCache = true, IProfilerSession profilerSession = null) =>
            GetMany(from, to, task => projectIds.Contains(task.Project.Id), pool, useCache, profilerSession);

        /// <summary>
        /// Opens a read-only repository for the date range and attaches the optional profiler
        /// session. The repository is disposed when the method returns, after the inner GetMany has
        /// built the complete list.
        /// </summary>
        [NotNull]
        private static IReadOnlyList<TaskBase> GetMany(
            UserDate from, UserDate to, [NotNull] Func<TaskBase, bool> predicate,
            CalendarObjectPool pool, bool useCache, IProfilerSession profilerSession = null)
        {
            using var repo = DbRepositories.CalendarTask();
            repo.RegisterParentProfilerSession(profilerSession);
            return GetMany(
                repo.GetTasks(from, to), useCache,
                predicate, pool,
                repo);
        }

        /// <summary>
        /// Builds tasks in the order of sources. A pooled instance is reused when allowed.
        /// Otherwise the row is dropped if its project does not exist or its direct parent is
        /// missing or deleted, and kept rows have their child rows loaded. The predicate filters
        /// both cached and newly built tasks.
        /// </summary>
        [NotNull]
        private static IReadOnlyList<TaskBase> GetMany(
            [NotNull] IReadOnlyList<TaskData> sources, bool useCache, [NotNull] Func<TaskBase, bool> predicate,
            CalendarObjectPool pool, ICalendarTaskRepository repo)
        {
            // A single attachment helper serves every row in the batch.
            var attachmentFileEdit = AttachmentFileEdit.CreateInstance();
            var result = new List<TaskBase>();
            // Remembers, per project id, whether the project exists. For example, ten rows spread
            // over two projects cost only two GetProjectOrNull queries.
            var existingProjectIdCache = new Dictionary<ClientProjectId, bool>();
            foreach (var taskData in sources)
            {
                var taskId = taskData.TaskId;
                // When useCache is false the conditional yields null, so every row is rebuilt from
                // the database.
                if ((useCache
                        ? pool.Get(taskId)
                        : null) is var cachedTask && cachedTask != null)
                {
                    // A cached task is still filtered, and `continue` runs either way so it is
                    // never rebuilt.
                    if (predicate(cachedTask))
                    {
                        result.Add(cachedTask);
                    }

                    continue;
                }

                if (!existingProjectIdCache.TryGetValue(taskData.ProjectId, out var exists))
                {
                    // The chained assignment stores the lookup and sets `exists` in one step.
                    existingProjectIdCache[taskData.ProjectId] = exists = repo.GetProjectOrNull(taskData.ProjectId) != null;
                }

                // Rows whose project has no stored row are dropped silently.
                if (!exists)
                {
                    continue;
                }

                // Only the direct parent is checked; grandparents and higher ancestors are not.
                if (taskData.ParentTaskId.HasValue)
                {
                    // The parent is read straight from the repository, not the pool, so the check
                    // works even when the parent lies outside the requested range. A missing
                    // parent row drops the child.
                    var parentTask = repo.GetTaskOrNull(taskData.ParentTaskId.Value);
                    if (parentTask == null)
                    {
                        continue;
                    }

                    if (parentTask.ClientDeletedAt.HasValue) // 親タスクが取得対象範囲外にもかかわらず削除済みである
                    {
                        continue;
                    }
                }

                // Each uncached row costs four child queries here plus the attachment lookup
                // below.
                var labels = repo.GetLabels(taskId);
                var preference = repo.GetPreferenceOrNull(taskId);
                var startReminders = repo.GetStartReminders(taskId);
                var endReminderData = repo.GetEndReminders(taskId);
                var attachmentFiles = attachmentFileEdit.GetById(taskData.AttachmentFileSetId, repo);
                // Create picks the subclass from whether StartsAt or EndsAt is set.
                var task = Create(taskData, preference, labels,
                    startReminders, endReminderData, attachmentFiles);
                // The predicate runs only after construction because it receives a TaskBase, such
                // as the project check in the range overload.
                if (predicate(task))
                {
                    result.Add(task);
                }
            }

            return result;
        }

        #endregion


        #region 配下依存操作

        /// <summary>
        /// Walks the tree depth first starting from this task's own id, with one GetTasksByParentId
        /// query per visited node. The resulting set therefore always contains Id as well as every
        /// descendant id.
        /// </summary>
        [NotNull]
        public ImmutableHashSet<ClientTaskId> GetSelfAndDescendantIds()
        {
            using (var repo = DbRepositories.CalendarTask())
            {
                return new[] {Id}
                    .TraverseDepthFirst(id => repo.GetTasksByParentId(id).Select(task => task.TaskId))
                    .ToImmutableHashSet();
            }
        }

        /// <summary>
        /// Deletes this task and every descendant inside one transaction, all stamped with the same
        /// deletedAt. It removes their calendar entries only after the commit and returns every
        /// deleted id.
        /// </summary>
        [NotNull]
        public HashSet<ClientTaskId> DeleteWithSubtasks()
        {
            var attachmentFileEdit = AttachmentFileEdit.CreateInstance();
            var deletedAt = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            var ids = new HashSet<ClientTaskId>();

            using (var repo = DbRepositories.CalendarTaskWithTransaction())
            {
                // A clone of this task's own row is the traversal root, so the sequence starts
                // with this task and then yields its descendants.
                var children = new[] {_taskData.ShallowClone()}
                    .TraverseDepthFirst(x => repo.GetTasksByParentId(x.TaskId));
                foreach (var child in children)
                {
                    // Passing the set id with an empty file list hands that task's attachment set
                    // to the helper with no files left.
                    if (child.AttachmentFileSetId.HasValue)
                    {
                        attachmentFileEdit.CreateOrUpdateOrDelete(child.AttachmentFileSetId.Value,
                            AttachmentTargetType.Task, Array.Empty<IAttachmentFile>(), deletedAt, repo);
                    }

                    // Every row in the tree gets the same deletedAt timestamp.
                    repo.Delete(child.TaskId, deletedAt);
                    ids.Add(child.TaskId);
                }

                repo.CompleteTransaction(); // 例外が発生したとき、子カレンダーから削除しないためにrepoの処理を抜ける前にトランザクションを完了させる
            }

            // The calendar updater is disposed after all removals, and the removals are reached
            // only if the commit above did not throw.
            using (var calendarUpdater = GarvivikApplication.Current.Calendar.BeginUpdate())
            {
                foreach (var id in ids)
                {
                    calendarUpdater.Remove(id);
                }
            }

            // カレンダー上の表示に関わらず、削除したタスクの日付にフォーカスする
            if (this.StartsAt.HasValue)
                GarvivikApplication.Current.CalendarItemFocus.FromTaskDeletion(StartsAt.Value.Date);

            return ids;
        }

        #endregion

        /// <summary>
        /// Reads the preference row in a task-list transaction. With no row, starring inserts one,
        /// while unstarring writes nothing but still commits and refreshes the calendar. With a
        /// row, a matching value returns at once, and a different value is updated.
        /// </summary>
        public void SetStar(bool isStarred)
        {
            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            var userId = GarvivikApplication.Current.UserContext.UserId;

            UserTaskPreferenceData taskPreferenceData;
            using (var repo = DbRepositories.TaskListWithTransaction())
            {
                taskPreferenceData = repo.GetUserTaskPreferenceByTaskIdOrNull(this.Id);
                if (taskPreferenceData == null)
                {
                    if (isStarred)
                    {
                        repo.Insert(
                            taskPreferenceData = new UserTaskPreferenceData()
                            {
                                UserId = userId,
                                TaskId = this.Id,
                                Color = null,
                                IsStarred = true,
                                ClientCreatedAt = now,
                                ClientUpdatedAt = now,
                                ClientDeletedAt = null,
                            });
                    }
                }
                else
                {
                    if (taskPreferenceData.IsStarred == isStarred)
                    {
                        // Nothing has been written yet, so leaving here skips both
                        // CompleteTransaction and the calendar refresh.
                        return;
                    }

                    taskPreferenceData.IsStarred = isStarred;
                    taskPreferenceData.ClientUpdatedAt = now;
                    repo.Update(taskPreferenceData);
                }

                repo.CompleteTransaction();
            }

            // When no row existed and the task was unstarred, this passes null, so the calendar
            // entry is rebuilt without a preference.
            UpdateCalendar(taskPreferenceData);
        }

        /// <summary>
        /// Writes the new status and stamps StatusChangedAt and ClientUpdatedAt, even when the
        /// status does not change. Clearing the flag stores Incompleted, never Initial.
        /// </summary>
        public void SetStatus(bool hasFinished)
        {
            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;

            // Editing a clone keeps _taskData as loaded, which is why HasFinished relies on
            // _overriddenHasFinished afterwards.
            var taskData = _taskData.ShallowClone();
            using (var repo = DbRepositories.CalendarTaskWithTransaction())
            {
                taskData.Status = hasFinished ? TaskStatus.Finished : TaskStatus.Incompleted;
                taskData.StatusChangedAt = now;
                taskData.ClientUpdatedAt = now;
                repo.Update(taskData);
                repo.CompleteTransaction();
            }

            UpdateCalendar(taskData);
            _overriddenHasFinished = hasFinished;
        }

        #region 添付ファイルの操作

        /// <summary>
        /// Adds files to the task's attachment set, or creates a set when the task has none. The
        /// task row is repointed only when the helper returns a different set id, and the calendar
        /// entry is then refreshed with the resulting files.
        /// </summary>
        public void AppendAttachmentFiles(
            [NotNull] IReadOnlyList<IAttachmentFile> attachmentFiles)
        {
            var attachmentFileEdit = AttachmentFileEdit.CreateInstance();
            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            using (var repo = DbRepositories.CalendarTaskWithTransaction())
            {
                var result = attachmentFileEdit.CreateOrAppend(
                    AttachmentFileSetId,
                    AttachmentTargetType.Task,
                    attachmentFiles,
                    now,
                    repo);

                var taskData = _taskData.ShallowClone();

                // For example, a task with no set passes null, gets a new ResultId back, and its
                // row is updated to point at it. Appending to an existing set returns the same id,
                // so the task row and its ClientUpdatedAt stay untouched.
                if (AttachmentFileSetId != result.ResultId)
                {
                    taskData.AttachmentFileSetId = result.ResultId;
                    taskData.ClientUpdatedAt = now;
                    repo.Update(taskData);
                }

                repo.CompleteTransaction();

                // Runs after CompleteTransaction but still inside the repository's using block.
                UpdateCalendar(taskData, result.ResultFiles);
            }

            // カレンダー上の表示に関わらず、ファイル追加後に編集中のタスクの日付にフォーカスする
            if (this.StartsAt.HasValue)
                GarvivikApplication.Current.CalendarItemFocus.FromTaskEditing(Id, StartsAt.Value.Date, Project);
        }

        /// <summary>
        /// Removes one file from the task's set and refreshes the calendar with the remaining
        /// files. _taskData is passed unchanged because the set id itself does not change.
        /// </summary>
        public void DeleteAttachmentFile(ClientAttachmentFileId attachmentFileId)
        {
            var attachmentFileEdit = AttachmentFileEdit.CreateInstance();
            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            using (var repo = DbRepositories.CalendarTaskWithTransaction())
            {
                if (!AttachmentFileSetId.HasValue)
                {
                    // With no attachment set there is nothing to delete; the method leaves before
                    // writing anything and without moving the calendar focus.
                    return;
                }

                var result = attachmentFileEdit.DeleteAttachmentFile(AttachmentFileSetId.Value, attachmentFileId, now,
                    repo);
                repo.CompleteTransaction();
                UpdateCalendar(_taskData, result.ResultFiles);
            }

            // カレンダー上の表示に関わらず、ファイル削除後に編集中のタスクの日付にフォーカスする
            if (this.StartsAt.HasValue)
                GarvivikApplication.Current.CalendarItemFocus.FromTaskEditing(Id, StartsAt.Value.Date, Project);
        }

        #endregion


        #region 操作

        /// <summary>
        /// Applies a full edit in one transaction: attachments, project change cascaded to
        /// descendants, status, scalar fields, labels, preference, and start and end reminders. It
        /// then commits and rebuilds the calendar entry for this task and for any descendant that
        /// needs redrawing. As shown, it always returns Success.
        /// </summary>
        [NotNull]
        internal LogicResult Update([NotNull] EditedTask edited)
        {
            var userId = GarvivikApplication.Current.UserContext.UserId;
            var attachmentFileEdit = AttachmentFileEdit.CreateInstance();
            var updatedTaskIds = new HashSet<ClientTaskId>();
            // The HappySet supplies the transactional repository, a shared Now used as the
            // timestamp for every row written, and the calendar updater used after commit.
            using var updater = HappySet.Create(() => DbRepositories.CalendarTaskWithTransaction());
            // The edited file list is handed to the helper together with the current set id; the
            // ResultId it returns becomes the task's set id below.
            var image =
                attachmentFileEdit.CreateOrUpdateOrDelete(
                    AttachmentFileSetId,
                    AttachmentTargetType.Task,
                    edited.AttachmentFiles,
                    updater.Now,
                    updater.Repository);

            var taskData = _taskData.ShallowClone();
            // Starts from this task's children, so the task itself is not in descendants. ToArray
            // fixes the list before any rows are updated.
            var descendants = updater.Repository.GetTasksByParentId(Id)
                .TraverseDepthFirst(x => updater.Repository.GetTasksByParentId(x.TaskId))
                .ToArray();

            // Compares finished-ness, not the raw status. For example, stored Initial with
            // HasFinished false gives false, so Initial is kept rather than being rewritten as
            // Incompleted.
            var shouldUpdateStatus = (taskData.Status == TaskStatus.Finished) != edited.HasFinished;

            // Only a root task can change project; for a subtask edited.ProjectId is ignored, and
            // the whole tree follows its root.
            if (taskData.ParentTaskId == null)
            {
                if (taskData.ProjectId != edited.ProjectId)
                {
                    foreach (var d in descendants)
                    {
                        d.ProjectId = edited.ProjectId;
                        d.ClientUpdatedAt = updater.Now;
                        updater.Repository.Update(d); // 子タスクの所属フォルダが変更されていれば、子タスクを再描画する
                        updatedTaskIds.Add(d.TaskId);
                    }
                }

                taskData.ProjectId = edited.ProjectId;
            }

            // The descendants' own rows are not written for a status change; their ids are only
            // queued so their calendar entries are rebuilt after commit.
            if (shouldUpdateStatus)
            {
                foreach (var d in descendants)
                {
                    updatedTaskIds.Add(d.TaskId); // 子孫カレンダの表示を変更する
                }
            }

            taskData.Title = edited.Title;
            taskData.StartsAt = edited.StartsAt;
            taskData.EndsAt = edited.EndsAt;
            taskData.IsAllDay = edited.IsAllday;
            // Each edit restamps the time zone with the clock's current one.
            taskData.TimeZone = GarvivikApplication.Current.Clock.TimeZone;
            taskData.Location = edited.Location;
            taskData.Comment = edited.Comment;
            taskData.AttachmentFileSetId = image.ResultId;

            if (shouldUpdateStatus)
            {
                taskData.Status = edited.HasFinished ? TaskStatus.Finished : TaskStatus.Incompleted;
                taskData.StatusChangedAt = updater.Now;
            }

            taskData.ClientUpdatedAt = updater.Now;
            updater.Repository.Update(taskData);

            // Keyed by label definition id; ToDictionary throws if two loaded rows share a
            // definition id.
            var oldProjectLabels = _taskFamilyLabelsData.ToDictionary(x => x.ProjectLabelDefinitionId);
            // For example, with old active labels {A, B} and edited {B, C}, only A is deactivated
            // here. B is kept and C is handled in the next loop.
            foreach (var toBeRemoved in oldProjectLabels
                .Where(x => x.Value.IsActive)
                .Select(x => x.Key)
                .Except(edited.LabelIds))
            {
                var cloned = oldProjectLabels[toBeRemoved].ShallowClone();
                cloned.IsActive = false;
                cloned.ClientUpdatedAt = updater.Now;
                updater.Repository.Update(cloned);
            }

            var labels = new List<TaskFamilyLabelData>();
            foreach (var toBeMerged in edited.LabelIds)
            {
                // Queried from the repository rather than from the loaded rows, so an existing
                // inactive row for the definition is reactivated instead of being inserted a
                // second time. The resulting list holds exactly the edited labels' rows for the
                // calendar.
                var label = updater.Repository.GetLabelOrNull(Id, toBeMerged);
                if (label != null)
                {
                    if (!label.IsActive)
                    {
                        label.IsActive = true;
                        label.ClientUpdatedAt = updater.Now;
                        updater.Repository.Update(label);
                    }

                    labels.Add(label);
                    continue;
                }

                var newLabel =
                    new TaskFamilyLabelData()
                    {
                        TaskFamilyType = TaskFamilyType.Normal,
                        TaskFamilyId = new TaskFamilyId(Id).Value,
                        LabelType = ProjectLabelType.Normal,
                        ProjectLabelDefinitionId = toBeMerged,
                        IsActive = true,
                        ClientCreatedAt = updater.Now,
                        ClientUpdatedAt = updater.Now,
                        ClientDeletedAt = null,
                    };

                updater.Repository.Insert(newLabel);
                labels.Add(newLabel);
            }

            // Works on a clone, so an unchanged star leaves the row unwritten, and a missing row
            // is inserted with the edited star value.
            var preference = _taskPreferenceData?.ShallowClone();
            if (preference != null)
            {
                if (preference.IsStarred != edited.IsStarred)
                {
                    preference.IsStarred = edited.IsStarred;
                    preference.ClientUpdatedAt = updater.Now;
                    updater.Repository.Update(preference);
                }
            }
            else
            {
                updater.Repository.Insert(
                    preference = new UserTaskPreferenceData()
                    {
                        UserId = userId,
                        TaskId = this.Id,
                        Color = null,
                        IsStarred = edited.IsStarred,
                        ClientCreatedAt = updater.Now,
                        ClientUpdatedAt = updater.Now,
                        ClientDeletedAt = null,
                    });
            }

            // Receives the current rows, the desired margins, a key selector, a row factory for
            // the start type, and insert and delete callbacks bound to this transaction. The
            // returned rows become the calendar's start reminders.
            var newStartReminders = CalendarItem.UpdateReminders(StartReminderData, edited.StartReminders,
                    reminder => reminder.MarginMinutes,
                    marginMinutes => new TaskReminderData()
                    {
                        UserId = userId,
                        TaskId = this.Id,
                        TaskReminderType = TaskReminderType.Start,
                        MarginMinutes = marginMinutes,
                        ClientCreatedAt = updater.Now,
                        ClientUpdatedAt = updater.Now,
                        ClientDeletedAt = null,
                    },
                    newReminder => updater.Repository.Insert(newReminder),
                    removedReminder => updater.Repository.Delete(removedReminder.TaskReminderId, updater.Now))
                .ToArray();

            // Same reconciliation for end reminders, with rows created as TaskReminderType.End.
            var newEndReminders = CalendarItem.UpdateReminders(EndReminderData, edited.EndReminders,
                    reminder => reminder.MarginMinutes,
                    marginMinutes => new TaskReminderData()
                    {
                        UserId = userId,
                        TaskId = this.Id,
                        TaskReminderType = TaskReminderType.End,
                        MarginMinutes = marginMinutes,
                        ClientCreatedAt = updater.Now,
                        ClientUpdatedAt = updater.Now,
                        ClientDeletedAt = null,
                    },
                    newReminder => updater.Repository.Insert(newReminder),
                    removedReminder => updater.Repository.Delete(removedReminder.TaskReminderId, updater.Now))
                .ToArray();

            // The calendar is only touched after this commit succeeds.
            updater.Repository.CompleteTransaction();

            updater.CalendarUpdater.AddOrUpdate(
                taskData.TaskId,
                taskData,
                preference,
                labels,
                newStartReminders,
                newEndReminders,
                image.ResultFiles);
            // Id-only AddOrUpdate rebuilds each queued descendant's calendar instance from its
            // stored rows.
            foreach (var id in updatedTaskIds)
            {
                updater.CalendarUpdater.AddOrUpdate(id); // 子孫カレンダのインスタンスを作り直して表示を最新にする
            }

            return LogicResult.Success();
        }

        /// <summary>
        /// Replaces this task with a routine in one transaction. It fails with no message when
        /// either StartsAt or EndsAt is missing, and these checks run before any repository is
        /// opened.
        /// </summary>
        [NotNull]
        internal LogicResult<ClientRoutineId?> ConvertToRoutine([NotNull] EditedTask edited)
        {
            var userId = GarvivikApplication.Current.UserContext.UserId;
            if (!edited.StartsAt.HasValue)
            {
                return LogicResult.Failure<ClientRoutineId?>((string) null, null);
            }

            if (!edited.EndsAt.HasValue)
            {
                return LogicResult.Failure<ClientRoutineId?>((string) null, null);
            }

            using var updater = HappySet.Create(() => DbRepositories.CalendarTaskWithTransaction());

            var attachmentFileEdit = AttachmentFileEdit.CreateInstance();

            // 複製
            var image = attachmentFileEdit.CloneAndUpdate(
                AttachmentFileSetId,
                AttachmentTargetType.Task,
                edited.AttachmentFiles,
                updater.Now,
                updater.Repository);

            // 削除
            attachmentFileEdit.CreateOrUpdateOrDelete(AttachmentFileSetId, AttachmentTargetType.Task, Array.Empty<IAttachmentFile>(),
                updater.Now, updater.Repository);
            // Deletes only this task's row; descendants are not visited here.
            updater.Repository.Delete(this.Id, updater.Now);

            // 位置相続
            var userTaskPositionData = (UserTaskFamilyPositionData) null;
            // The old list position is inherited only when the project stays the same.
            if (this.Project.Id == edited.ProjectId)
            {
                userTaskPositionData = updater.Repository.GetTaskFamilyPositionOrNull(this.Id);
            }

            // Otherwise, or when no position row exists, the routine goes after the last one; for
            // example, a last position of 7 gives 8.
            var position = userTaskPositionData?.Position
                ?? updater.Repository.GetLastTaskPosition(edited.ProjectId) + 1;

            // 新規作成
            var routineId = RoutineTask.Create(userId, position, image, edited,
                edited.StartsAt.Value.Date,
                updater);

            updater.Repository.CompleteTransaction();
            // Removing the calendar entry after the commit keeps the calendar from dropping a task
            // whose deletion failed.
            updater.CalendarUpdater.Remove(this.Id);
            return LogicResult.Success<ClientRoutineId?>(routineId);
        }


        /// <summary>
        /// Creates a new task in a routine-capable transaction. It stores the edited files as a new
        /// attachment set and uses the repository's last task position as returned. The calendar
        /// entry is added by the action that the inner Create registers to run after commit.
        /// </summary>
        [NotNull]
        internal static LogicResult<ClientTaskId?> Create([NotNull] EditedTask edited)
        {
            var userId = GarvivikApplication.Current.UserContext.UserId;
            var attachmentFileEdit = AttachmentFileEdit.CreateInstance();
            using var updater = HappySet.Create(() => DbRepositories.CalendarRoutineWithTransaction());
            var image =
                attachmentFileEdit.CreateOrUpdateOrDelete(
                    null,
                    AttachmentTargetType.Task,
                    edited.AttachmentFiles,
                    updater.Now,
                    updater.Repository);
            var position = updater.Repository.GetLastTaskPosition(edited.ProjectId);
            var taskId = Create(userId, position, image.ResultId, edited, updater);
            updater.Repository.CompleteTransaction();
            return LogicResult.Success<ClientTaskId?>(taskId);
        }

        /// <summary>
        /// Inserts the task row and its labels, preference, position row and reminders through the
        /// caller's updater. It does not commit, and its calendar update is deferred until the
        /// caller calls CompleteTransaction.
        /// </summary>
        [NotNull]
        internal static ClientTaskId Create(
            UserId userId, int position, ClientAttachmentFileSetId? attachmentFileSetId, [NotNull] EditedTask edited,
            IHappySet<ICalendarItemCommonRepository> updater)
        {
            var attachmentFileEdit = AttachmentFileEdit.CreateInstance();

            var taskData = new TaskData()
            {
                ProjectId = edited.ProjectId,
                CreatorUserId = userId,
                Title = edited.Title,
                StartsAt = edited.StartsAt,
                EndsAt = edited.EndsAt,
                IsAllDay = edited.IsAllday,
                TimeZone = GarvivikApplication.Current.Clock.TimeZone,
                Status = edited.HasFinished ? TaskStatus.Finished : TaskStatus.Initial,
                StatusChangedAt = edited.HasFinished ? updater.Now : (JstClientDateTime?)null,
                Attributes = TaskAttributes.None,
                CalendarColor = null,
                Comment = edited.Comment,
                Location = edited.Location,
                AttachmentFileSetId = attachmentFileSetId,
                HierarchicalLevel = 0,
                ParentTaskId = null,
                RootTaskId = default,
                ClientCreatedAt = updater.Now,
                ClientUpdatedAt = updater.Now,
                ClientDeletedAt = null
            };
            // Same object as taskData, not a copy.
            var task = taskData;
            // The lines below read task.TaskId, so Insert must assign the new id to this object.
            updater.Repository.Insert(task);
            // The root id can only be known after the insert, which costs a second write.
            task.RootTaskId = task.TaskId;
            updater.Repository.Update(task);

            var labels = edited.LabelIds.Select(x => new TaskFamilyLabelData()
            {
                TaskFamilyType = TaskFamilyType.Normal,
                TaskFamilyId = new TaskFamilyId(task.TaskId).Value,
                LabelType = ProjectLabelType.Normal,
                ProjectLabelDefinitionId = x,
                IsActive = true,
                ClientCreatedAt = updater.Now,
                ClientUpdatedAt = updater.Now,
                ClientDeletedAt = null,
            }).ToArray();
            foreach (var label in labels)
            {
                updater.Repository.Insert(label);
            }

            var preference = new UserTaskPreferenceData()
            {
                UserId = userId,
                TaskId = task.TaskId,
                Color = null,
                IsStarred = edited.IsStarred,
                ClientCreatedAt = updater.Now,
                ClientUpdatedAt = updater.Now,
                ClientDeletedAt = null
            };
            updater.Repository.Insert(preference);

            updater.Repository.Insert(new UserTaskFamilyPositionData()
            {
                UserId = userId,
                ProjectId = edited.ProjectId,
                Position = position,
                TaskFamilyType = TaskFamilyType.Normal,
                TaskFamilyId = new TaskFamilyId(task.TaskId).Value,
                ClientCreatedAt = updater.Now,
                ClientUpdatedAt = updater.Now,
                ClientDeletedAt = null
            });

            var startReminderData = edited.StartReminders.Select(x => new TaskReminderData()
            {
                UserId = userId,
                TaskId = task.TaskId,
                TaskReminderType = TaskReminderType.Start,
                MarginMinutes = x,
                ClientCreatedAt = updater.Now,
                ClientUpdatedAt = updater.Now,
                ClientDeletedAt = null,
            }).ToArray();
            var endReminderData = edited.EndReminders.Select(x => new TaskReminderData()
            {
                UserId = userId,
                TaskId = task.TaskId,
                TaskReminderType = TaskReminderType.End,
                MarginMinutes = x,
                ClientCreatedAt = updater.Now,
                ClientUpdatedAt = updater.Now,
                ClientDeletedAt = null,
            }).ToArray();
            var allDefaultReminders = startReminderData.Concat(endReminderData).ToArray();
            // Reminders are stored only when at least one exists and both StartsAt and EndsAt are
            // set; otherwise none are written.
            if (allDefaultReminders.Any())
            {
                if (task.StartsAt != null)
                {
                    if (task.EndsAt != null)
                    {
                        foreach (var reminder in allDefaultReminders)
                        {
                            updater.Repository.Insert(reminder);
                        }
                    }
                }
            }

            // attachmentFileSetId can be null when the task has no files, and the lookup accepts
            // the nullable id.
            var attachmentFileData = attachmentFileEdit.GetById(attachmentFileSetId, updater.Repository);
            // Deferring the call means the calendar only shows the task after the caller's commit
            // completes.
            updater.Repository.RegisterAfterCompleteTransactionAction(() =>
            {
                updater.CalendarUpdater.AddOrUpdate(
                    task.TaskId,
                    task,
                    preference,
                    labels,
                    startReminderData,
                    endReminderData,
                    attachmentFileData
                );
            });

            return task.TaskId;
        }

        #endregion


        #region Properties

        protected ClientAttachmentFileSetId? AttachmentFileSetId => _taskData.AttachmentFileSetId;
        ClientAttachmentFileSetId? IAttachmentEditable.AttachmentFileSetId => AttachmentFileSetId;
        /// <summary>
        /// Exposes the task id to ITask wrapped as a task-family id.
        /// </summary>
        TaskFamilyId ITask.Id => new TaskFamilyId(Id);

        public ClientTaskId Id => this._taskData.TaskId;

        /// <summary>
        /// Resolved on every access; unknown project ids fall back to the inbox project.
        /// </summary>
        public GarvivikProjectInfo Project =>
            GarvivikApplication.Current.Calendar.CalendarSetItems.GarvivikProjectInfos.GetValueOrDefault(
                    _taskData.ProjectId)
                ?? GarvivikApplication.Current.Calendar.CalendarSetItems.InboxProject;

        public bool IsAllday => _taskData.IsAllDay;
        public UserDateTime? StartsAt => _taskData.StartsAt;
        public UserDateTime? EndsAt => _taskData.EndsAt;
        public string Title => _taskData.Title;
        public string Comment { get; }
        /// <summary>
        /// A null location reads as an empty string; Comment is normalized once in the constructor.
        /// </summary>
        public string Location => _taskData.Location ?? "";

        /// <summary>
        /// The value from SetStatus wins over the loaded status.
        /// </summary>
        public bool HasFinished => this._overriddenHasFinished ?? _taskData.Status == TaskStatus.Finished;

        public bool HasProjectFinished => Project.HasFinished;

        /// <summary>
        /// A missing preference row reads as not starred.
        /// </summary>
        public bool IsStarred => _taskPreferenceData?.IsStarred == true;

        private ImmutableSortedSet<MarginMinutes> _startReminders;

        /// <summary>
        /// Computed on first access and cached. Duplicate margins collapse, so rows with margins
        /// 10, 5 and 10 give {5, 10}.
        /// </summary>
        public ImmutableSortedSet<MarginMinutes> StartReminders =>
            _startReminders ?? (_startReminders =
                StartReminderData.Select(x => x.MarginMinutes)
                    .OrderBy(x => x)
                    .ToImmutableSortedSet());

        private ImmutableSortedSet<MarginMinutes> _endReminders;

        public ImmutableSortedSet<MarginMinutes> EndReminders =>
            _endReminders ?? (_endReminders =
                EndReminderData.Select(x => x.MarginMinutes)
                    .OrderBy(x => x)
                    .ToImmutableSortedSet());

        public IReadOnlyList<AttachmentFile> Images { get; }

        /// <summary>
        /// Falls back from the user's preference color, to the task's calendar color, to the
        /// project color.
        /// </summary>
        public Color Color => _taskPreferenceData?.Color ?? _taskData.CalendarColor ?? Project.Color;
        public bool IsMultiScheduleParent => _taskData.Attributes.HasFlag(TaskAttributes.MultiScheduleParent);
        public bool IsMultiScheduleChild => _taskData.Attributes.HasFlag(TaskAttributes.MultiScheduleChild);

        #endregion


        /// <summary>
        /// Comment gets its line breaks normalized through TextHelper, with null stored as an empty
        /// string, and Images wraps each attachment row.
        /// </summary>
        protected TaskBase(
            [NotNull] TaskData taskData, UserTaskPreferenceData taskPreferenceData,
            [NotNull] IReadOnlyList<TaskFamilyLabelData> taskFamilyLabelsData,
            [NotNull] IReadOnlyList<TaskReminderData> startReminders,
            [NotNull] IReadOnlyList<TaskReminderData> endReminders,
            [NotNull] IReadOnlyList<AttachmentFileData> images)
        {
            _taskData = taskData;
            _taskPreferenceData = taskPreferenceData;
            _taskFamilyLabelsData = taskFamilyLabelsData;
            StartReminderData = startReminders;
            EndReminderData = endReminders;
            _attachmentFileData = images;
            Comment = TextHelper.CorrectLineBreak(taskData.Comment) ?? "";
            Images = images.Select(x => new AttachmentFile(x)).ToArray();
        }

        /// <summary>
        /// A task with either bound becomes a TermedTask; for example, StartsAt set with EndsAt
        /// null still gives a TermedTask. Only a task with neither bound becomes an UnlimitedTask.
        /// </summary>
        [NotNull]
        public static TaskBase Create(
            [NotNull] TaskData taskData, UserTaskPreferenceData taskPreferenceData,
            [NotNull] IReadOnlyList<TaskFamilyLabelData> taskFamilyLabelsData,
            [NotNull] IReadOnlyList<TaskReminderData> startReminders,
            [NotNull] IReadOnlyList<TaskReminderData> endReminders,
            [NotNull] IReadOnlyList<AttachmentFileData> images)
        {
            if (taskData.StartsAt.HasValue || taskData.EndsAt.HasValue)
            {
                return new TermedTask(taskData, taskPreferenceData, taskFamilyLabelsData, startReminders,
                    endReminders,
                    images);
            }

            return new UnlimitedTask(taskData, taskPreferenceData, taskFamilyLabelsData, startReminders,
                endReminders,
                images);
        }


        #region 特殊な子依存取得

        /// <summary>
        /// Maps each loaded row's definition id to a project label, drops ids with no known label,
        /// and sorts by name.
        /// </summary>
        [NotNull]
        public IReadOnlyList<ProjectLabel> GetLabels() =>
            this._taskFamilyLabelsData.Select(x => x.ProjectLabelDefinitionId)
                .Select(x => GarvivikApplication.Current.Calendar.CalendarSetItems.ProjectLabels.GetValueOrDefault(x))
                .WhereNotNull()
                .OrderBy(x => x.Name)
                .ToArray();

        /// <summary>
        /// Root tasks return null without a lookup. Otherwise the result can still be null when the
        /// parent row is rejected, for example because its project is gone.
        /// </summary>
        [CanBeNull]
        public ITask GetParentTask()
        {
            if (!_taskData.ParentTaskId.HasValue)
            {
                return null;
            }

            this._parentTaskCache =
                GetOrNull(this._taskData.ParentTaskId.Value, GarvivikApplication.Current.Calendar.Objects,
                    useCache: true);
            return this._parentTaskCache;
        }

        /// <summary>
        /// Issues one query for direct children on each call.
        /// </summary>
        public bool GetHasSubtask()
        {
            using (var repo = DbRepositories.CalendarTask())
            {
                return repo.GetTasksByParentId(this.Id).Any();
            }
        }


        /// <summary>
        /// Uses this task's StatusChangedAt when it is finished and recurses into the parent only
        /// when the parent is finished, so the walk stops at the first unfinished ancestor. The two
        /// values are combined with JstClientDateTime.Earlier.
        /// </summary>
        public JstClientDateTime? GetEarliestFinishedAtInAncestors()
        {
            var parentTaskOrNull = GetParentTask();
            return JstClientDateTime.Earlier(
                this.HasFinished ? _taskData.StatusChangedAt : null,
                parentTaskOrNull?.HasFinished == true ? parentTaskOrNull.GetEarliestFinishedAtInAncestors() : null);
        }

        #endregion


        /// <summary>
        /// Keeps the loaded attachments while replacing the task row.
        /// </summary>
        private void UpdateCalendar(TaskData taskData) =>
            UpdateCalendar(taskData, this._attachmentFileData);

        /// <summary>
        /// Replaces only the preference; every other part comes from the loaded data.
        /// </summary>
        private void UpdateCalendar(UserTaskPreferenceData preference) =>
            UpdateCalendar(_taskData, preference, this._taskFamilyLabelsData, StartReminderData, EndReminderData, _attachmentFileData);

        /// <summary>
        /// Replaces the task row and attachments, keeping the loaded preference, labels and
        /// reminders.
        /// </summary>
        private void UpdateCalendar(TaskData taskData, IReadOnlyList<AttachmentFileData> attachmentFiles) =>
            UpdateCalendar(taskData, this._taskPreferenceData, this._taskFamilyLabelsData, StartReminderData, EndReminderData, attachmentFiles);

        private void UpdateCalendar(
            [NotNull] TaskData taskData, UserTaskPreferenceData preference,
            IReadOnlyList<TaskFamilyLabelData> labels,
            [NotNull] IReadOnlyList<TaskReminderData> startReminders,
            [NotNull] IReadOnlyList<TaskReminderData> endReminders,
            [NotNull] IReadOnlyList<AttachmentFileData> attachmentFiles)
        {
            // Each call opens and disposes its own calendar update around a single AddOrUpdate.
            using (var calendarUpdater = GarvivikApplication.Current.Calendar.BeginUpdate())
            {
                calendarUpdater.AddOrUpdate(
                    taskData.TaskId,
                    taskData,
                    preference,
                    labels,
                    startReminders,
                    endReminders,
                    attachmentFiles);
            }
        }

        /// <summary>
        /// Compares with the loaded set id, so a task without a set never owns the given id.
        /// </summary>
        public bool IsOwn(ClientAttachmentFileSetId id)
        {
            return _taskData.AttachmentFileSetId == id;
        }
    }
}
