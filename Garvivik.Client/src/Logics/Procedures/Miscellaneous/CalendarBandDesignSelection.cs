/*
 * Stores the user's chosen appearance for calendar event bands, for either all-day events or timed
 * events, in one repository transaction stamped with the client clock. It then reloads the user
 * preference cache once the transaction block has closed.
 */
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Procedures.Miscellaneous
{
    public class CalendarBandDesignSelection : ProcedureBase
    {
        /// <summary>
        /// 更新して，カレンダーの未来予知を中断して，再構築する構想は今の所無い．
        /// </summary>
        public void Update(bool isAllday, CalendarEventAppearance appearance)
        {
            // The client time is read once, before the transaction, so the write carries a single
            // timestamp whichever branch runs.
            var clientNow = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            using (var repo = DbRepositories
                .CalendarBandDesignSelectionWithTransaction())
            {
                if (isAllday)
                {
                    repo.UpdateAlldayEventAppearance(
                        UserId, appearance, clientNow);
                }
                else
                {
                    repo.UpdateNormalEventAppearance(
                        UserId, appearance, clientNow);
                }
                repo.CompleteTransaction();
            }

            GarvivikApplication.Current.UserContext.UserPreference.Refresh();

            // DesignContext の再構築（舞台のやり直し）を起こすとなんだか面倒臭そうだから，
            // ここでは特にやらなくても良いことにする．
        }
    }
}
