/*
 * Turns the daily reminder on with a given margin, or off, writing the change in one transaction
 * stamped with the client time and then reloading the daily reminder preference.
 */
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Repositories;
using Garvivik.Shared;

namespace Garvivik.Client.Logics.Procedures.Miscellaneous
{
    public class DailyReminderSelection : ProcedureBase
    {
        /// <summary>
        /// 更新して，カレンダーの未来予知を中断して，再構築する構想は今の所無い．
        /// </summary>
        /// <param name="marginMinutes"> null で無効化 </param>
        public void Update(MarginMinutes? marginMinutes)
        {
            var clientNow = GarvivikApplication.Current.Clock.Now().ClientDateTime;
            using (var repo = DbRepositories.DailyReminderSelectionWithTransaction())
            {
                // With a value, the enabled flag and the margin are written in the same
                // transaction; with null, only the enabled flag is set to false and no margin is
                // written.
                if (marginMinutes.HasValue)
                {
                    repo.UpdateEnabled(GarvivikApplication.Current.UserContext.UserId, true, clientNow);
                    repo.UpdateMarginMinutes(GarvivikApplication.Current.UserContext.UserId,
                        marginMinutes.Value, clientNow);
                }
                else
                {
                    repo.UpdateEnabled(GarvivikApplication.Current.UserContext.UserId, false, clientNow);
                }
                repo.CompleteTransaction();
            }
            // Reloaded after the transaction block, once the write has been completed.
            GarvivikApplication.Current.UserContext.DailyReminderPreference.Refresh();
            
            // DesignContext の再構築（舞台のやり直し）を起こすとなんだか面倒臭そうだから，
            // ここでは特にやらなくても良いことにする．
        }
    }
}
