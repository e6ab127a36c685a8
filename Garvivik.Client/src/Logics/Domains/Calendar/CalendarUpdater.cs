/*
 * Applies calendar changes as one batch. Each call updates the shared object pool, moves entries
 * between the loaded days that show them, records those days' dates and stamps the per-kind update
 * time. MarkAsAffected defers work by id instead: ids gather in per-kind sets, so duplicates
 * collapse, and the sets are replayed when Dispose runs. Dispose then notifies each recorded day
 * once, or every loaded day if ForceUpdateAll was called. Dispose must therefore come last,
 * typically at the end of a using block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;

// ReSharper disable ArrangeMethodOrOperatorBody

namespace Garvivik.Client.Logics.Domains.Calendar
{
    /// <summary>
    /// オブジェクトの更新用のオブジェクト
    /// </summary>
    public class CalendarUpdater : IDisposable
    {
        /// <summary>
        /// Pool of loaded objects and fetched days. GetFetchedDay returns null for a date that is
        /// not fetched, which is why every day lookup below is filtered with WhereNotNull or
        /// null-checked.
        /// </summary>
        private readonly CalendarObjectPool _pool;
        /// <summary>
        /// Dates touched by this batch. Being a set, a day touched by several changes is notified
        /// once, and the sorted order makes Dispose notify in date order.
        /// </summary>
        private readonly SortedSet<UserDate> _updatedDates = new SortedSet<UserDate>();

        /// <summary>
        /// Taken from the calendar itself, so stamps made here show up in its UpdatedTimestamps at
        /// once, before Dispose runs.
        /// </summary>
        private readonly CalendarUpdatedTimestamps _timestamps;

        /// <summary>
        /// Passed to every NotifyUpdated call in Dispose. Once MarkAsUrgent sets it, it stays set
        /// for the whole batch.
        /// </summary>
        private bool _isUrgent;
        protected bool IsForceUpdateAll { get; private set; }

        /// <summary>
        /// Each queue is created on the first MarkAsAffected of its kind. A null queue means
        /// nothing of that kind was deferred, and Dispose skips it through the null-conditional
        /// call.
        /// </summary>
        private LazyUpdater<ClientScheduleId> _scheduleLazyUpdater;
        private LazyUpdater<ClientTaskId> _taskLazyUpdater;
        private LazyUpdater<ClientDiaryId> _diaryLazyUpdater;
        private LazyUpdater<ClientStandaloneStampId> _standaloneStampLazyUpdater;
        private LazyUpdater<ClientRoutineId> _routineLazyUpdater;
        private LazyUpdater<ClientAttachmentFileSetId> _attachmentFileSetUpdater;

        // ReSharper disable once UnusedMember.Global
        public IReadOnlyCollection<UserDate> UpdatedDates => _updatedDates;


        /// <summary>
        /// Reads the pool and timestamp table from the given calendar, which must not be null since
        /// both members are read here.
        /// </summary>
        public CalendarUpdater(Calendar calendar)
        {
            _pool = calendar.Objects;
            _timestamps = calendar.UpdatedTimestamps;
        }


        /// <summary>
        /// ロード済みの全ての日付の表示を更新するフラグを立てる
        /// </summary>
        public void ForceUpdateAll()
        {
            // Sets a flag only. Nothing is notified until Dispose, where the flag replaces the
            // per-date notification with one for every loaded day.
            IsForceUpdateAll = true;
        }


        public virtual void Dispose()
        {
            // Attachment sets are flushed first. Their Update only calls MarkAsAffected for the
            // owning schedule, task, diary or routine, which fills the queues flushed on the
            // following lines. Flushed later, those ids would be left unprocessed.
            _attachmentFileSetUpdater?.Update();
            _scheduleLazyUpdater?.Update();
            _taskLazyUpdater?.Update();
            _diaryLazyUpdater?.Update();
            _standaloneStampLazyUpdater?.Update();
            _routineLazyUpdater?.Update();

            // All queues are replayed before notifying, so the dates recorded by the replayed
            // AddOrUpdate and Remove calls are included. With the force flag, every loaded day is
            // notified and the recorded dates are not consulted.
            if (IsForceUpdateAll)
            {
                foreach (CalendarDay day in _pool.EnumerateLoadedDays())
                {
                    day.NotifyUpdated(isUrgent: _isUrgent);
                }
                return;
            }

            // A recorded date whose day is not fetched maps to null and is dropped, so that date
            // is not notified.
            var days = _updatedDates.Select(x => _pool.GetFetchedDay(x)).WhereNotNull();

            foreach (CalendarDay day in days)
            {
                day.NotifyUpdated(isUrgent: _isUrgent);
            }
        }


        /// <summary>
        /// 表示更新の通知を緊急扱いにするフラグを立てる
        /// </summary>
        public void MarkAsUrgent()
        {
            _isUrgent = true;
        }


        /// <summary>
        /// 予定を追加し、必要であれば表示を更新するフラグを立てる
        /// </summary>
        public void AddOrUpdate(
            ClientScheduleId id,
            [NotNull] Repositories.ScheduleData scheduleData,
            Repositories.ScheduleFamilyLabelData scheduleLabelData, 
            [NotNull] IReadOnlyList<Repositories.ScheduleReminderData> reminders, 
            [NotNull] IReadOnlyList<AttachmentFileData> images,
            Repositories.ScheduleStampData scheduleStampData)
        {
            // Non-null stamp data selects StampSchedule, which carries a Stamp alongside the
            // schedule. The previous version is then looked up in the pool by the new object's id.
            Schedule schedule = scheduleStampData == null
                ? new Schedule(scheduleData, scheduleLabelData, reminders, images)
                : new StampSchedule(scheduleData, scheduleLabelData, reminders, images, scheduleStampData);
            
            var oldSchedule = _pool.Get(schedule.Id);
            AddOrUpdate(schedule, oldSchedule);
        }


        // ReSharper disable once ParameterOnlyUsedForPreconditionCheck.Global
        /// <summary>
        /// 予定を追加し、必要であれば表示を更新するフラグを立てる
        /// </summary>
        public void AddOrUpdate([NotNull] Schedule schedule, Schedule oldSchedule)
        {
            // Stamped before any check, so the Schedule time moves even when this call throws
            // below.
            _timestamps.Update(CalendarUpdatedItemType.Schedule);
            
            var nextScheduleIsStamp = schedule is StampSchedule;
            if (oldSchedule == null)
            {
                // For a new stamp schedule, the stamp is pooled and shown on the day of its own
                // OriginDate, separately from the days of the schedule's term.
                if (nextScheduleIsStamp)
                {
                    var stamp = ((StampSchedule)schedule).Stamp;
                    _pool.AddOrUpdate(stamp);
                    var stampDay = _pool.GetFetchedDay(((StampSchedule)schedule).Stamp.OriginDate);
                    if (stampDay != null)
                    {
                        stampDay.AddOrUpdate(stamp);
                        MarkAsUpdated(stampDay.Date);
                    }
                }
                _pool.AddOrUpdate(schedule);

                // The term is walked date by date, and each fetched day in range receives the
                // schedule. Example: a three-day term whose first two days are fetched adds the
                // schedule to two days and records two dates.
                var fetchedDays = ((IEnumerable<UserDate>)schedule.Term.Dates)
                    .Select(x => _pool.GetFetchedDay(x)).WhereNotNull();

                foreach (CalendarDay day in fetchedDays)
                {
                    day.AddOrUpdate(schedule);
                    MarkAsUpdated(day.Date);
                }
            }
            else
            {
                var oldScheduleIsStamp = oldSchedule is StampSchedule;
                // Turning a plain schedule into a stamp schedule throws InvalidOperationException.
                // At that point the pool and days are unchanged, but the Schedule timestamp has
                // already moved.
                if (!oldScheduleIsStamp && nextScheduleIsStamp)
                {
                    throw new InvalidOperationException("Schedule -> StampSchedule は想定されてない");
                }
                // The old stamp is taken off its day and out of the pool before the new one is
                // added, so a new stamp with the same id is not removed afterwards. A stamp
                // schedule becoming a plain schedule takes only this branch and ends with no
                // stamp.
                if (oldScheduleIsStamp)
                {
                    var id = ((StampSchedule)oldSchedule).Stamp.GetId();
                    var oldStampDay = _pool.GetFetchedDay(((StampSchedule)oldSchedule).Stamp.OriginDate);
                    if (oldStampDay != null)
                    {
                        oldStampDay.Remove(id);
                        MarkAsUpdated(oldStampDay.Date);
                    }
                    _pool.Remove(id);
                }
                if (nextScheduleIsStamp)
                {
                    var stamp = ((StampSchedule)schedule).Stamp;
                    _pool.AddOrUpdate(stamp);
                    var stampDay = _pool.GetFetchedDay(((StampSchedule) schedule).Stamp.OriginDate);
                    if (stampDay != null)
                    {
                        stampDay.AddOrUpdate(stamp);
                        MarkAsUpdated(stampDay.Date);
                    }
                }

                var oldDates = oldSchedule.Term.Dates;
                var newDates = schedule.Term.Dates;

                // Old days are cleared only when the date range differs. With an equal range, the
                // same days get AddOrUpdate below for the same id. Example: moving a one-day
                // schedule from the 3rd to the 5th removes it from the 3rd, adds it to the 5th and
                // records both dates.
                if (oldDates != newDates)
                {
                    var oldFetchedDays = ((IEnumerable<UserDate>) oldDates)
                        .Select(x => _pool.GetFetchedDay(x)).WhereNotNull();

                    foreach (CalendarDay day in oldFetchedDays)
                    {
                        day.Remove(oldSchedule.Id);
                        MarkAsUpdated(day.Date);
                    }
                }

                var newFetchedDays = ((IEnumerable<UserDate>) newDates)
                    .Select(x => _pool.GetFetchedDay(x)).WhereNotNull();

                foreach (CalendarDay day in newFetchedDays)
                {
                    day.AddOrUpdate(schedule);
                    MarkAsUpdated(day.Date);
                }
                
                // The pool entry is replaced last. The day work above uses oldSchedule and
                // schedule directly, not the pool.
                _pool.AddOrUpdate(schedule);

            }

        }


        /// <summary>
        /// タスクを追加し、必要であれば表示を更新するフラグを立てる
        /// </summary>
        public void AddOrUpdate(
            ClientTaskId id,
            [NotNull] Repositories.TaskData taskData,
            Repositories.UserTaskPreferenceData taskPreferenceData,
            [NotNull] IReadOnlyList<Repositories.TaskFamilyLabelData> taskFamilyLabelsData,
            [NotNull] IReadOnlyList<Repositories.TaskReminderData> startReminders,
            [NotNull] IReadOnlyList<Repositories.TaskReminderData> endReminders,
            [NotNull] IReadOnlyList<AttachmentFileData> images)
        {
            // The task is built first so that its Id can find the pooled previous version to diff
            // against.
            var task = TaskBase.Create(taskData, taskPreferenceData, taskFamilyLabelsData, startReminders, endReminders, images);
            var oldTask = _pool.Get(task.Id);
            AddOrUpdate(task, oldTask);
        }
        /// <summary>
        /// タスクを追加し、必要であれば表示を更新するフラグを立てる
        /// </summary>
        public void AddOrUpdate([NotNull] TaskBase task, TaskBase oldTask)
        {
            _timestamps.Update(CalendarUpdatedItemType.Task);
            if (oldTask == null)
            {
                // A new task without a term is neither pooled nor placed on any day; only the Task
                // timestamp changes.
                if (!(task is TermedTask termedTask))
                {
                    return;
                }

                _pool.AddOrUpdate(task);
                
                var fetchedDays = ((IEnumerable<UserDate>) termedTask.Term.Dates)
                    .Select(x => _pool.GetFetchedDay(x)).WhereNotNull();

                foreach (CalendarDay day in fetchedDays)
                {
                    day.AddOrUpdate(termedTask);
                    MarkAsUpdated(day.Date);
                }
            }
            else
            {
                // An existing task that lost its term goes through Remove. Remove reads the old
                // pooled task, takes it off the days of its old term and drops it from the pool.
                if (!(task is TermedTask newTermedTask))
                {
                    Remove(task.Id);
                    return;
                }

                var newDates = newTermedTask.Term.Dates;
                // If the old task had no term, it sat on no day, so only the new term's days are
                // filled.
                if (oldTask is TermedTask oldTermedTask)
                {
                    var oldDates = oldTermedTask.Term.Dates;

                    if (oldDates != newDates)
                    {
                        var oldFetchedDays = ((IEnumerable<UserDate>)oldDates)
                            .Select(x => _pool.GetFetchedDay(x)).WhereNotNull();

                        foreach (CalendarDay day in oldFetchedDays)
                        {
                            day.Remove(oldTask.Id);
                            MarkAsUpdated(day.Date);
                        }
                    }
                }

                // Days of the new term get the task even when the range is unchanged. In that case
                // no removal happened, and the same id is added again.
                var fetchedDays = ((IEnumerable<UserDate>)newDates)
                    .Select(x => _pool.GetFetchedDay(x)).WhereNotNull();

                foreach (CalendarDay day in fetchedDays)
                {
                    day.AddOrUpdate(newTermedTask);
                    MarkAsUpdated(day.Date);
                }
                
                _pool.AddOrUpdate(task);
            }
        }


        /// <summary>
        /// 日記を追加し、必要であれば表示を更新するフラグを立てる
        /// </summary>
        public void AddOrUpdate(ClientDiaryId id, [NotNull] Repositories.DiaryData diaryData, [NotNull] IReadOnlyList<AttachmentFileData> images)
        {
            var diary = new Diary(diaryData, images);
            var oldDiary = _pool.Get(diary.Id);
            AddOrUpdate(diary, oldDiary);
        }
        /// <summary>
        /// 日記を追加し、必要であれば表示を更新するフラグを立てる
        /// </summary>
        public void AddOrUpdate([NotNull] Diary diary, Diary oldDiary)
        {
            // A diary sits only on the day of its Date. A new diary is pooled even when that day
            // is not fetched, and then no date is recorded.
            _timestamps.Update(CalendarUpdatedItemType.Diary);
            if (oldDiary == null)
            {
                _pool.AddOrUpdate(diary);

                CalendarDay day = _pool.GetFetchedDay(diary.Date);
                if (day == null)
                {
                    return;
                }
                day.AddOrUpdate(diary);
                MarkAsUpdated(day.Date);
            }
            else
            {
                // The old day is cleared only when the date moved; otherwise the same day receives
                // the new diary under the same id.
                if (oldDiary.Date != diary.Date)
                {
                    CalendarDay oldDay = _pool.GetFetchedDay(oldDiary.Date);
                    if (oldDay != null)
                    {
                        oldDay.Remove(oldDiary.Id);
                        MarkAsUpdated(oldDay.Date);
                    }
                }

                CalendarDay newDay = _pool.GetFetchedDay(diary.Date);
                if (newDay != null)
                {
                    newDay.AddOrUpdate(diary);
                    MarkAsUpdated(newDay.Date);
                }
                
                _pool.AddOrUpdate(diary);
            }
        }
		
        /// <summary>
        /// スタンプを追加し、必要であれば表示を更新するフラグを立てる
        /// </summary>
        public void AddOrUpdate(ClientStandaloneStampId id, [NotNull] Repositories.StandaloneStampData stampData)
        {
            var stamp = new StandaloneStamp(stampData);
            // The pool lookup is cast with as, so an entry under this id that is not a
            // StandaloneStamp is treated as having no old stamp.
            var oldStamp = _pool.Get(stamp.GetId()) as StandaloneStamp;
            AddOrUpdate(stamp, oldStamp);
        }
        /// <summary>
        /// スタンプを追加し、必要であれば表示を更新するフラグを立てる
        /// </summary>
        public void AddOrUpdate([NotNull] StandaloneStamp stamp, StandaloneStamp oldStamp)
        {
            // Follows the same steps as the diary version, but places the stamp by OriginDate.
            _timestamps.Update(CalendarUpdatedItemType.StandaloneStamp);
            if (oldStamp == null)
            {
                _pool.AddOrUpdate(stamp);

                CalendarDay day = _pool.GetFetchedDay(stamp.OriginDate);
                if (day == null)
                {
                    return;
                }
                day.AddOrUpdate(stamp);
                MarkAsUpdated(day.Date);
            }
            else
            {
                if (oldStamp.OriginDate != stamp.OriginDate)
                {
                    CalendarDay oldDay = _pool.GetFetchedDay(oldStamp.OriginDate);
                    if (oldDay != null)
                    {
                        oldDay.Remove(oldStamp.GetId());
                        MarkAsUpdated(oldDay.Date);
                    }
                }

                CalendarDay newDay = _pool.GetFetchedDay(stamp.OriginDate);
                if (newDay != null)
                {
                    newDay.AddOrUpdate(stamp);
                    MarkAsUpdated(newDay.Date);
                }
                
                _pool.AddOrUpdate(stamp);
            }
        }


        /// <summary>
        /// 予定を追加し、必要であれば表示を更新するフラグを立てる
        /// </summary>
        public void AddOrUpdate(ClientScheduleId id)
        {
            // The pooled value is read before GetOrNull resolves the current one, giving the old
            // and new pair for the diff. A null current value is handled as a deletion.
            var oldSchedule = _pool.Get(id);
            var schedule = Schedule.GetOrNull(id, _pool, false);

            if (schedule == null)
            {
                Remove(id);
                return;
            }
            
            AddOrUpdate(schedule, oldSchedule);
        }


        /// <summary>
        /// タスクを追加し、必要であれば表示を更新するフラグを立てる
        /// </summary>
        public void AddOrUpdate(ClientTaskId id)
        {
            var oldTask = _pool.Get(id);
            // Same pattern as the schedule version. A task that can no longer be resolved is
            // removed from the pool and its days.
            var task = TaskBase.GetOrNull(id, _pool, false);

            if (task == null)
            {
                Remove(id);
                return;
            }
            
            AddOrUpdate(task, oldTask);
        }

        /// <summary>
        /// 日記を追加し、必要であれば表示を更新するフラグを立てる
        /// </summary>
        public void AddOrUpdate(ClientDiaryId id)
        {
            var oldDiary = _pool.Get(id);
            // A diary that can no longer be resolved is removed rather than updated.
            var diary = Diary.GetOrNull(id, _pool, false);

            if (diary == null)
            {
                Remove(id);
                return;
            }
            
            AddOrUpdate(diary, oldDiary);
        }
        /// <summary>
        /// スタンプを追加し、必要であれば表示を更新するフラグを立てる
        /// </summary>
        public void AddOrUpdate(ClientStandaloneStampId id)
        {
            // Stamps are keyed by StampIdKey in the pool, so the id is wrapped once and used for
            // both lookup and removal.
            var stampIdKey = new StampIdKey(id);
            var oldStamp = _pool.Get(stampIdKey) as StandaloneStamp;
            var stamp = StandaloneStamp.GetOrNull(id, _pool, false);

            if (stamp == null)
            {
                Remove(stampIdKey);
                return;
            }
            
            AddOrUpdate(stamp, oldStamp);
        }


        /// <summary>
        /// <see cref="ClientAttachmentFileSetId"/> に紐づくオブジェクトを更新する
        /// </summary>
        public void Update(ClientAttachmentFileSetId id)
        {
            // The repository supplies only the set's target type. The owning object is found in
            // the pool, and nothing changes if no loaded object uses the set.
            using (IAttachmentFileRepository repository = DbRepositories.AttachmentFile())
            {
                var fileSetType = repository.GetById(id).AttachmentFileSet.TargetType;
                switch (fileSetType)
                {
                    case AttachmentTargetType.Schedule:
                        // A schedule owner takes precedence. If none is loaded, the set may belong
                        // to a routine item, and then the whole routine is queued for rebuilding.
                        Schedule schedule = _pool.GetScheduleByAttachmentFileSetId(id);
                        if (schedule != null)
                        {
                            MarkAsAffected(schedule.Id);
                            return;
                        }

                        RoutineItemBase routineScheduleItem = _pool.GetRoutineItemByAttachmentFileId(id);
                        if (routineScheduleItem != null)
                        {
                            MarkAsAffected(routineScheduleItem.RoutineId);
                        }

                        break;

                    case AttachmentTargetType.Task:
                        // Same order as for schedules: the task owner first, then a routine item
                        // as the fallback.
                        TaskBase task = _pool.GetTaskByAttachmentFileSetId(id);
                        if (task != null)
                        {
                            MarkAsAffected(task.Id);
                            return;
                        }

                        RoutineItemBase routineTaskItem = _pool.GetRoutineItemByAttachmentFileId(id);
                        if (routineTaskItem != null)
                        {
                            MarkAsAffected(routineTaskItem.RoutineId);
                        }

                        break;

                    case AttachmentTargetType.Diary:
                        // Diaries have no routine fallback. Target types not listed in the switch
                        // change nothing.
                        Diary diary = _pool.GetDiaryByAttachmentFileSetId(id);
                        if (diary != null)
                        {
                            MarkAsAffected(diary.Id);
                        }

                        break;
                }
            }
        }


        /// <inheritdoc cref="AddOrUpdate(ClientScheduleId)"/>
        public void MarkAsAffected(ClientScheduleId id)
        {
            // The timestamp moves now, but the rebuild is deferred: the id joins a set, so marking
            // one schedule three times leads to a single AddOrUpdate during Dispose.
            _timestamps.Update(CalendarUpdatedItemType.Schedule);
            _scheduleLazyUpdater = _scheduleLazyUpdater ?? new LazyUpdater<ClientScheduleId>(AddOrUpdate);
            _scheduleLazyUpdater.Add(id);
        }
        /// <see cref="AddOrUpdate(ClientTaskId)"/>
        public void MarkAsAffected(ClientTaskId id)
        {
            // Deferred the same way; the queued id is replayed through AddOrUpdate for tasks.
            _timestamps.Update(CalendarUpdatedItemType.Task);
            _taskLazyUpdater = _taskLazyUpdater ?? new LazyUpdater<ClientTaskId>(AddOrUpdate);
            _taskLazyUpdater.Add(id);
        }
        /// <inheritdoc cref="AddOrUpdate(ClientDiaryId)"/>
        public void MarkAsAffected(ClientDiaryId id)
        {
            // Deferred the same way; the queued id is replayed through AddOrUpdate for diaries.
            _timestamps.Update(CalendarUpdatedItemType.Diary);
            _diaryLazyUpdater = _diaryLazyUpdater ?? new LazyUpdater<ClientDiaryId>(AddOrUpdate);
            _diaryLazyUpdater.Add(id);
        }
        /// <inheritdoc cref="AddOrUpdate(ClientStandaloneStampId)"/>
        public void MarkAsAffected(ClientStandaloneStampId id)
        {
            // Deferred the same way; the queued id is replayed through AddOrUpdate for standalone
            // stamps.
            _timestamps.Update(CalendarUpdatedItemType.StandaloneStamp);
            _standaloneStampLazyUpdater = _standaloneStampLazyUpdater ?? new LazyUpdater<ClientStandaloneStampId>(AddOrUpdate);
            _standaloneStampLazyUpdater.Add(id);
        }
        /// <see cref="AddOrUpdateOrRemove(ClientRoutineId)"/>
        public void MarkAsAffected(ClientRoutineId id)
        {
            // Routines are replayed through AddOrUpdateOrRemove, which rebuilds every item of the
            // routine instead of patching one.
            _timestamps.Update(CalendarUpdatedItemType.Routine);
            _routineLazyUpdater = _routineLazyUpdater ?? new LazyUpdater<ClientRoutineId>(AddOrUpdateOrRemove);
            _routineLazyUpdater.Add(id);
        }
        /// <see cref="MarkAsAffected(ClientRoutineId)"/>
        public void MarkAsAffected(ClientAnomalyRoutineId id)
        {
            // An anomaly routine is resolved to its parent routine, and the parent is queued. An
            // id with no stored data is ignored.
            using (ICalendarRoutineRepository repository = DbRepositories.CalendarRoutine())
            {
                AnomalyRoutineData anomalyRoutineData = repository.GetAnomalyRoutineOrNull(id);
                if (anomalyRoutineData != null)
                {
                    MarkAsAffected(anomalyRoutineData.RoutineId);
                }
            }
        }
        /// <inheritdoc cref="Update(ClientAttachmentFileSetId)"/>
        public void MarkAsAffected(ClientAttachmentFileSetId id)
        {
            // No timestamp is set here. The owning object's kind is stamped when Update later
            // marks it affected.
            _attachmentFileSetUpdater = _attachmentFileSetUpdater ?? new LazyUpdater<ClientAttachmentFileSetId>(Update);
            _attachmentFileSetUpdater.Add(id);
        }
        
        /// <summary>
        /// 予定を削除し、必要であれば表示を更新するフラグを立てる
        /// </summary>
        public void Remove(ClientScheduleId id)
        {
            // The Schedule timestamp is stamped even when the id is not pooled and the method
            // returns at once.
            _timestamps.Update(CalendarUpdatedItemType.Schedule);
            
            Schedule schedule = _pool.Get(id);
            if (schedule == null)
            {
                return;
            }

            // A stamp schedule's stamp has its own day and pool entry, so both are removed along
            // with the schedule.
            if (schedule is StampSchedule stampSchedule)
            {
                var stampId = stampSchedule.Stamp.GetId();
                var stampDay = _pool.GetFetchedDay(stampSchedule.Stamp.OriginDate);
                if (stampDay != null)
                {
                    stampDay.Remove(stampId);
                    MarkAsUpdated(stampDay.Date);
                }
                _pool.Remove(stampId);
            }
            
            foreach (CalendarDay day in ((IEnumerable<UserDate>)schedule.Term.Dates).Select(x => _pool.GetFetchedDay(x)).WhereNotNull())
            {
                day.Remove(schedule.Id);
                MarkAsUpdated(day.Date);
            }

            _pool.Remove(id);
        }
        /// <summary>
        /// タスクを削除し、必要であれば表示を更新するフラグを立てる
        /// </summary>
        public void Remove(ClientTaskId id)
        {
            _timestamps.Update(CalendarUpdatedItemType.Task);
            
            var task = _pool.Get(id);
            if (task == null)
            {
                return;
            }

            // Only termed tasks were ever placed on days, so an untermed task is just dropped from
            // the pool.
            if (task is TermedTask termedTask)
            {
                foreach (CalendarDay day in ((IEnumerable<UserDate>)termedTask.Term.Dates).Select(x => _pool.GetFetchedDay(x)).WhereNotNull())
                {
                    day.Remove(task.Id);
                    MarkAsUpdated(day.Date);
                }
            }

            _pool.Remove(id);
        }
        /// <summary>
        /// 日記を削除し、必要であれば表示を更新するフラグを立てる
        /// </summary>
        public void Remove(ClientDiaryId id)
        {
            _timestamps.Update(CalendarUpdatedItemType.Diary);
            
            var diary = _pool.Get(id);
            if (diary == null)
            {
                return;
            }

            // The diary is taken off only the day of its Date, if that day is fetched; the pool
            // entry goes regardless.
            CalendarDay day = _pool.GetFetchedDay(diary.Date);
            if (day != null)
            {
                day.Remove(diary.Id);
                MarkAsUpdated(day.Date);
            }
            _pool.Remove(id);
        }
        /// <summary>
        /// スタンプを削除し、必要であれば表示を更新するフラグを立てる
        /// </summary>
        public void Remove(StampIdKey id)
        {
            _timestamps.Update(CalendarUpdatedItemType.StandaloneStamp);
            
            // Looked up by the StampIdKey, then removed from the day of its OriginDate.
            var stamp = _pool.Get(id);
            if (stamp == null)
            {
                return;
            }

            CalendarDay day = _pool.GetFetchedDay(stamp.OriginDate);
            if (day != null)
            {
                day.Remove(stamp.GetId());
                MarkAsUpdated(day.Date);
            }
            _pool.Remove(id);
        }
        
        /// <summary>
        /// 外部カレンダー予定の再取得を行う
        /// <para>フェッチ済み日付についてはオンメモリの外部予定を削除し、キャッシュ済み期間ごとに再取得する</para>
        /// </summary>
        public void RefetchAllExternalItems<TProvider>() where TProvider : ICalendarItemProvider
        {
            // 再取得を開始する
            _timestamps.Update(CalendarUpdatedItemType.ExternalItem);
            // Ensures the clearing runs once, inside the first cached term. With no cached terms,
            // nothing is cleared or fetched.
            var needsClearOldData = true;
            foreach (var term in _pool.GetCachedTerms())
            {
                // 最初の一度だけフェッチ済み日付の外部予定を削除する
                if (needsClearOldData)
                {
                    foreach (CalendarDay day in _pool.EnumerateLoadedDays())
                    {
                        // Only days that actually dropped external items are recorded.
                        if (day.RemoveExternalItems())
                        {
                            MarkAsUpdated(day.Date);
                        }
                    }
                }
                needsClearOldData = false;
                // 外部予定を再取得する
                var externalItems = GarvivikApplication.Current.Calendar.CalendarSetItems
                    .GetCalendarItems(term.Start, term.End, null, x => x is TProvider)
                    .Cast<IExternalItem>();
                // Items are fetched per cached term from providers of type TProvider, through the
                // application's current calendar rather than the pool. Each item is added to every
                // fetched day its term covers.
                foreach (IExternalItem item in externalItems)
                {
                    foreach (var day in ((IEnumerable<UserDate>)item.CalendarTerm).Select(x => _pool.GetFetchedDay(x)).WhereNotNull())
                    {
                        day.AddOrUpdate(item);
                        MarkAsUpdated(day.Date);
                    }
                }
            }
        }

        /// <summary>
        /// ルーチンを削除してから再取得し、必要であれば表示を更新するフラグを立てる
        /// </summary>
        // ReSharper disable once SuggestBaseTypeForParameter
        private void AddOrUpdateOrRemove(ClientRoutineId id)
        {
            // Same once-only pattern: the routine's items and stamps are removed before the first
            // cached term is rebuilt and not again, so items rebuilt for earlier terms survive
            // later iterations. With no cached terms, the routine is neither removed nor rebuilt.
            var needsRemove = true;
            foreach (var term in _pool.GetCachedTerms())
            {
                if (needsRemove)
                {
                    Remove(id);
                }
                needsRemove = false;
                var result = Routine.GetItems(id, term.Start, term.End, _pool);

                // A null result skips only this term; later cached terms are still fetched.
                if (result == null)
                {
                    continue;
                }

                foreach (var routineItem in result.RoutineItems)
                {
                    // Each item is pooled first, then added to every fetched day of its term.
                    _pool.AddOrUpdate(routineItem);
                    var days = ((IEnumerable<UserDate>)routineItem.CalendarTerm).Select(x => _pool.GetFetchedDay(x)).WhereNotNull();
                    foreach (CalendarDay day in days)
                    {
                        day.AddOrUpdate(routineItem);
                        MarkAsUpdated(day.Date);
                    }
                }

                // Routine stamps are pooled even when their OriginDate day is not fetched, and
                // only a fetched day's date is recorded.
                foreach (Stamp stamp in result.Stamps)
                {
                    _pool.AddOrUpdate(stamp);
                    CalendarDay day = _pool.GetFetchedDay(stamp.OriginDate);
                    if (day == null)
                    {
                        continue;
                    }

                    day.AddOrUpdate(stamp);
                    MarkAsUpdated(day.Date);
                }
            }
        }
        /// <summary>
        /// ルーチンを削除し、必要であれば表示を更新するフラグを立てる
        /// </summary>
        private void Remove(ClientRoutineId id)
        {
            // Normal items pair with a stamp keyed by routine id plus repeat order; each fetched
            // day of the item loses both the item and that stamp.
            foreach (NormalRoutineItemBase item in _pool.GetRoutineItems(id))
            {
                var days = ((IEnumerable<UserDate>)item.CalendarTerm).Select(x => _pool.GetFetchedDay(x)).WhereNotNull();
                foreach (CalendarDay day in days)
                {
                    day.Remove(item.Key);
                    day.Remove(new StampIdKey(item.RoutineId, item.RepeatOrder));
                    MarkAsUpdated(day.Date);
                }

                _pool.Remove(item.Key);
            }
			
            // Anomaly items pair with a stamp keyed by their anomaly routine id instead of a
            // repeat order.
            foreach (AnomalyRoutineItemBase item in _pool.GetAnomalyRoutineItems(id))
            {
                var days = ((IEnumerable<UserDate>)item.CalendarTerm).Select(x => _pool.GetFetchedDay(x)).WhereNotNull();
                foreach (CalendarDay day in days)
                {
                    day.Remove(item.Key);
                    day.Remove(new StampIdKey(item.AnomalyRoutineId));
                    MarkAsUpdated(day.Date);
                }

                _pool.Remove(item.Key);
            }
            // The routine's own pool entry is removed after all of its items.
            _pool.Remove(id);
        }


        /// <summary>
        /// 日付の Update を明示する
        /// </summary> 
        private void MarkAsUpdated(UserDate date)
        {
            // Only records the date; the day is notified later, in Dispose.
            _updatedDates.Add(date);
        }

        protected ImmutableHashSet<CalendarUpdatedItemType> GetUpdatedItemTypes()
        {
            return ImmutableHashSet.ToImmutableHashSet(_timestamps.Keys);
        }
        
        /// <summary>
        /// Collects distinct ids and, on Update, calls the stored action once for each id, in no
        /// defined order.
        /// </summary>
        private class LazyUpdater<TId>
        {
            private readonly Action<TId> _updateAction;
            private readonly HashSet<TId> _affectedIds = new HashSet<TId>();

            public LazyUpdater(Action<TId> updateAction)
            {
                _updateAction = updateAction;
            }

            public void Add(TId id)
            {
                _affectedIds.Add(id);
            }

            public void Update()
            {
                // The set is replayed as it stands. This runs from Dispose after all of this
                // batch's marks were added.
                foreach (TId id in _affectedIds)
                {
                    _updateAction(id);
                }
            }
        }
    }
}
