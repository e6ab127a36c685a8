/*
 * Reconciles stored reminders with the wanted list of margin minutes, calling back into the caller
 * to delete, create and insert reminder rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;

namespace Garvivik.Client.Logics.Domains.Calendar
{
    internal static class CalendarItem
    {
        /// <summary>
        /// リマインダーの更新を行います。
        /// 既にあるリマインダーから必要なものを残し、不要になったリマインダーは削除されます。
        /// 新しく必要になったリマインダーがあれば追加されます。
        /// </summary>
        /// <param name="oldReminders">更新元のリマインダー。</param>
        /// <param name="newReminderMarginMinutes">更新後のリマインダー。</param>
        /// <param name="marginMinutesSelector">リマインダーデータを元にマージン時間を取得する関数。</param>
        /// <param name="reminderDataFactory">マージン時間から新しいリマインダーデータを作る関数。</param>
        /// <param name="insertAction">新しいリマインダーをDBに追加する処理。</param>
        /// <param name="deleteAction">不要になったリマインダーデータをDBから削除する処理。</param>
        /// <typeparam name="TReminderData">リマインダーデータの型。</typeparam>
        /// <returns>実際に使われるリマインダーの集合。</returns>
        internal static IEnumerable<TReminderData> UpdateReminders<TReminderData>(
            [NotNull] IEnumerable<TReminderData> oldReminders,
            [NotNull] IEnumerable<MarginMinutes> newReminderMarginMinutes,
            [NotNull, InstantHandle] Func<TReminderData, MarginMinutes> marginMinutesSelector,
            [NotNull, InstantHandle] Func<MarginMinutes, TReminderData> reminderDataFactory,
            [NotNull, InstantHandle] Action<TReminderData> insertAction,
            [NotNull, InstantHandle] Action<TReminderData> deleteAction)
            where TReminderData : UserDataObjectBase
        {
            // Splits the old reminders by whether their margin is still wanted. The false group
            // holds the ones to delete and the true group the ones to keep; if several have the
            // same wanted margin, all of them are kept.
            var reminderLookup = oldReminders.ToLookup(x => newReminderMarginMinutes.Contains(marginMinutesSelector(x)));
            foreach (var reminderData in reminderLookup[false])
            {
                deleteAction(reminderData);
            }

            // Except yields distinct margins that no kept reminder already covers, so a margin
            // listed twice is inserted once. Example: old {10, 30} and new {30, 60} delete 10,
            // keep 30 and insert 60.
            var remindersToInsert = newReminderMarginMinutes
                .Except(reminderLookup[true].Select(x => marginMinutesSelector(x)))
                .Select(addedMarginMinutes => reminderDataFactory(addedMarginMinutes))
                .ToArray();

            // Deletes run before inserts. ToArray makes the factory run once per margin, so the
            // returned sequence holds the same objects that were inserted.
            foreach (var reminderData in remindersToInsert)
            {
                insertAction(reminderData);
            }

            // 既にあるリマインダーと新たに追加されたリマインダーの集合を返します。
            return reminderLookup[true].Concat(remindersToInsert);
        }
    }
}
