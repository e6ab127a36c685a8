/*
 * Lists, reorders and deletes the user's schedule templates, and checks plan limits for creating
 * and deleting them. Order comes from each template's position record: templates without a
 * position sort after every positioned one, then by client update time and id. MoveTo renumbers
 * all positions from 1 to n in the new order within one transaction. Remove deletes a template
 * with its position, labels and reminders under one timestamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics.Procedures.Calendar;
using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Procedures.Miscellaneous
{
    public class ScheduleTemplateManagement
    {
        public IReadOnlyList<ScheduleTemplateItem> GetTemplates()
        {
            using (var repo = DbRepositories.ScheduleTemplateManagement())
            {
                // Missing positions take one past the highest stored position, or 1 when none is
                // stored. For example, stored positions 1 and 2 plus one template without a
                // position give it 3, so it lists last.
                var lastTemplatePosition = (repo.GetMaxPosition() ?? 0) + 1;
                return repo.GetTemplates()
                    .OrderBy(x => x.Position?.Position ?? lastTemplatePosition)
                    .ThenBy(x => x.Template.ClientUpdatedAt)
                    .ThenBy(x => x.Template.ScheduleTemplateId)
                    .Select((x, i) => new ScheduleTemplateItem(i, x, lastTemplatePosition))
                    .ToArray();
            }
        }
        
        public void MoveTo(int srcIndex, int newIndex)
        {
            // Equal or negative indexes return before any repository is opened; indexes past the
            // end are checked once the list is loaded, and they return without any write or
            // CompleteTransaction call.
            if (srcIndex == newIndex) return;
            if (srcIndex < 0) return;
            if (newIndex < 0) return;
            
            using (var repo = DbRepositories.ScheduleTemplateManagementWithTransaction())
            {
                var clientNow = GarvivikApplication.Current.Clock.Now().ClientDateTime;
                int? lastTemplatePosition = null;
                // The fallback position is looked up only when a template without a position is
                // first ordered, and is then reused.
                var orderedTemplates = repo.GetTemplates()
                    .OrderBy(x => x.Position?.Position ?? (lastTemplatePosition ??= (repo.GetMaxPosition() ?? 0) + 1))
                    .ThenBy(x => x.Template.ClientUpdatedAt)
                    .ThenBy(x => x.Template.ScheduleTemplateId)
                    .ToList();
                
                if (srcIndex >= orderedTemplates.Count) return;
                if (newIndex >= orderedTemplates.Count) return;
                // Removes, then inserts, so the item lands at newIndex in the shortened list. For
                // example, [A,B,C] with srcIndex 0 and newIndex 2 becomes [B,C,A], giving
                // positions B=1, C=2, A=3.
                var tmp = orderedTemplates[srcIndex];
                orderedTemplates.RemoveAt(srcIndex);
                orderedTemplates.Insert(newIndex, tmp);

                for (int i = 0; i < orderedTemplates.Count; i++)
                {
                    var x = orderedTemplates[i];
                    var newPosition = i + 1;

                    // A template with no position attached gets a second lookup by id; when that
                    // also finds nothing, a new position record is inserted.
                    var positionData = x.Position ?? repo.ForceGetPositionOrNull(x.Template.ScheduleTemplateId);
                    if (positionData == null)
                    {
                        var newPositionData = new ScheduleTemplatePositionData
                        {
                            ScheduleTemplateId = x.Template.ScheduleTemplateId,
                            Position = newPosition,
                            ClientCreatedAt = clientNow,
                            ClientUpdatedAt = clientNow,
                            ClientDeletedAt = null,
                        };
                        repo.Insert(newPositionData);
                    }
                    else if (positionData.Position != newPosition || x.Position == null)
                    {
                        // Updates a copy when the number changed, or when the record was found
                        // only by the second lookup. Such a record is always rewritten with its
                        // deletion time cleared, even if its number already matches.
                        var updatedPositionData = positionData.ShallowClone();
                        updatedPositionData.Position = newPosition;
                        updatedPositionData.ClientUpdatedAt = clientNow;
                        updatedPositionData.ClientDeletedAt = null;
                        repo.Update(updatedPositionData);
                    }
                }
                
                repo.CompleteTransaction();
            }
        }

        public void Remove(ClientScheduleTemplateId id)
        {
            var clientNow = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            using (var repo = DbRepositories.ScheduleTemplateManagementWithTransaction())
            {
                // The template, its position, labels and reminders are all deleted with the same
                // client time and committed together.
                var deletingTemplate = repo.GetTemplateById(id);
                repo.Delete(deletingTemplate.Template.ScheduleTemplateId, clientNow);
                
                if (deletingTemplate.Position != null)
                    repo.DeletePosition(deletingTemplate.Position.ScheduleTemplateId, clientNow);

                foreach (var label in deletingTemplate.Labels)
                    repo.Delete(label.ScheduleTemplateLabelId, clientNow);
                
                foreach (var reminder in deletingTemplate.Reminders)
                    repo.Delete(reminder.ScheduleTemplateReminderId, clientNow);
                
                repo.CompleteTransaction();
            }
        }

        /// <summary>
        /// 入力の妥当性チェック用．
        /// </summary>
        public bool CanCreateNew(int currentTemplateCount)
        {
            // Plans with the schedule template feature have no limit. Other plans may create only
            // while fewer than two templates exist, so counts 0 and 1 return true and 2 returns
            // false.
            if (GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan.Value.IsEnabled(
                PlanFeature.NumberOfScheduleTemplates))
            {
                return true;
            }
            else
            {
                const int freeUserScheduleTemplateCountMax = 2;
                return currentTemplateCount < freeUserScheduleTemplateCountMax;
            }
        }

        /// <summary>
        /// 入力の妥当性チェック用．
        /// </summary>
        public bool CanDelete(int indexToDelete)
        {
            // Without the feature, deletion is allowed only for indexes 0 and 1; index 2 or higher
            // returns false.
            if (GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan.Value.IsEnabled(
                PlanFeature.NumberOfScheduleTemplates))
            {
                return true;
            }
            else
            {
                const int freeUserScheduleTemplateCountMax = 2;
                return indexToDelete < freeUserScheduleTemplateCountMax;
            }
        }
    }
}
