/*
 * Handles the client side of a plan ending or being downgraded. Preferences hold the previous plan
 * for the expiration guidance. The server supplies the follow-on plan commodity and the
 * cancellation survey page. The downgrade methods send a change-plan request first, then update
 * the local plan status, then refresh the stamp sets, themes, passcode, projects and calendar that
 * depend on it. RestrictProjects writes the restricted flag to every project outside a kept set.
 * GetAllProjectsWithCount and GetRoutineCount count the open work of each unrestricted project.
 * Every public method that calls the server catches its exceptions and logs them, so failure comes
 * back as a result value or null rather than a thrown exception.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Procedures.Common;
using Garvivik.Client.Logics.Procedures.Sync;
using Garvivik.Client.Logics.Procedures.ToDo;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Requests;
using Garvivik.Shared.Responses.Commerce;
using Garvivik.Shared.Serialization;

namespace Garvivik.Client.Logics.Procedures.Miscellaneous
{
    /// <summary>
    /// Holds no fields; each call reads shared state through GarvivikApplication.Current, so calls
    /// in sequence see each other's effects only through preferences, the user context and the
    /// database.
    /// </summary>
    public class PlanExpiration : ProcedureBase
    {
        /// <summary>
        /// previousPlan is dereferenced for its PlanId, so it must not be null; the detail is
        /// stored in its serialized form, not as the object.
        /// </summary>
        public void StartExpirationGuidance(Plan previousPlan, PlanStatusResponse previousPlanDetail)
        {
            // The plan ID and the serialized plan detail are kept under separate keys.
            // EndExpirationGuidance clears both.
            PreferencesStorage.SetPreviousPlanForExpirationGuidance(GarvivikApplication.Current.PreferencesStorage, previousPlan.PlanId);
            GarvivikApplication.Current.PreferencesStorage.Set(PreferencesStorage.Key.PreviousPlanDetailForExpirationGuidance, Serializer.Serialize(previousPlanDetail));
        }

        /// <summary>
        /// Removes both preference entries written by StartExpirationGuidance, so calling it with
        /// nothing stored is expected to be harmless only as far as Remove and Clear allow.
        /// </summary>
        public void EndExpirationGuidance()
        {
            PreferencesStorage.ClearPreviousPlanForExpirationGuidance(GarvivikApplication.Current.PreferencesStorage);
            GarvivikApplication.Current.PreferencesStorage.Remove(PreferencesStorage.Key.PreviousPlanDetailForExpirationGuidance);
        }

        /// <summary>
        /// Asks the server which commodity continues the current plan and wraps it with the locally
        /// known Plan for display.
        /// </summary>
        public async Task<OperationResult<CommodityInfo>> GetContinuousPlanCommodityAsync()
        {
            try
            {
                // サーバーから商品を取得
                var api = new GarvivikApiClient(GarvivikApplication.Current.UserContext);
                var body = new Shared.Requests.Commerce.GetContinuousPlanCommodityRequest();
                var res = await api.Commerce.GetContinuousPlanCommodityAsync(body);

                // 無料プランの場合は代替商品はない
                if (!GarvivikApplication.Current.Plans.TryGetValue(res.PlanId, out var plan) || (plan.Grade == PlanGrade.Free))
                {
                    // Both a plan ID missing from the local plan table and a Free grade plan give
                    // a successful result whose value is null, so callers must tell a null value
                    // apart from a failure.
                    return OperationResult.Success<CommodityInfo>(null);
                }

                // 料金を割り振ってオブジェクトを生成
                var commodity = new CommodityInfo(plan, res.PlanCommodityId, res.BillingProductId, $"{res.Price} / {res.Duration.ToDisplayName()}");
                // The commodity built above carries a price string that joins the server price and
                // the duration display name with " / ". For example, a Price of 480 gives "480 / "
                // followed by that name.
                return OperationResult.Success(commodity.AsNullable());
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // Any exception, whether from the request or from building the commodity, becomes
                // this fixed message; the exception itself is only logged.
                return OperationResult.Failure<CommodityInfo>("通信に失敗しました。通信環境を確認して再度お試しください。");
            }
        }

        /// <summary>
        /// プランを無料にダウングレードします。
        /// </summary>
        /// <returns></returns>
        public async Task<OperationResult> DowngradeToFreeAsync()
        {
            // The server change comes first, so if ChangePlanAsync throws, no local state in this
            // method has been touched yet.
            try
            {
                // サーバーにチェンジプランをリクエスト
                var context = GarvivikApplication.Current.UserContext;
                // The target is the default plan. Local plan status is updated from the server
                // response before the dependent stamp, theme and passcode states are refreshed.
                var response = await new GarvivikApiClient(context).CommerceApple.ChangePlanAsync(new Shared.Requests.Commerce.AppleChangePlanRequest { PlanId = GarvivikApplication.Current.Plans.Default.PlanId });
                // UpdateWith loads the statuses returned by the server and Refresh then applies
                // them. The stamp, theme and passcode checks below run after this, so they see the
                // new plan.
                context.PlanStatus.UpdateWith(response.PlanStatuses);
                context.PlanStatus.Refresh();

                // スタンプセットの利用可不可を更新
                await context.StampSetStatus.FetchAsync();
                // Stamp set availability is fetched again from the server, not derived locally,
                // and then refreshed, mirroring the plan status steps.
                context.StampSetStatus.Refresh();

                // テーマの利用可不可を更新
                await context.ThemeStatus.FetchAsync();
                context.ThemeStatus.Refresh();

                // パスコードが利用可能でないかどうかを確認し、パスコードを使用しない形に更新
                new Passcode().DisablePasscodeIfNotEligible(force: true);

                // ライトユーザー向けスタンプメニューを更新
                if (GarvivikApplication.Current.HasUserContextInitialized)
                {
                    // StampSets is read through GarvivikApplication.Current rather than the
                    // captured context, and only when HasUserContextInitialized is true.
                    GarvivikApplication.Current.UserContext.StampSets.Refresh();
                }

                // Unlike DowngradeToFreeWithRestrictProjectsAsync, this path neither restricts
                // projects nor resets the calendar.
                return OperationResult.Success();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // A failure raised after ChangePlanAsync returned still reports this message,
                // although the server-side plan change has already been made by then.
                return OperationResult.Failure("通信に失敗しました。通信環境を確認して再度お試しください。");
            }
        }

        /// <summary>
        /// プランをプレミアムからベーシックにダウングレードします。
        /// </summary>
        /// <param name="projectsToKeep">制限せずに残すプロジェクトのIDの配列</param>
        /// <returns></returns>
        public async Task<OperationResult> DowngradePremiumToBasicAsync(ClientProjectId[] projectsToKeep)
        {
            // Order matters here: change the plan on the server, update local plan status,
            // restrict projects locally, push them with an outbound sync, then recalculate the
            // calendar.
            try
            {
                // サーバーにチェンジプランをリクエスト.                
                var context = GarvivikApplication.Current.UserContext;
                // First throws if no Basic grade plan is defined. The catch turns that into the
                // same communication failure message.
                var response = await new GarvivikApiClient(context).CommerceApple.ChangePlanAsync(new Shared.Requests.Commerce.AppleChangePlanRequest { PlanId = GarvivikApplication.Current.Plans.GetPlans().First(x => x.Grade == PlanGrade.Basic).PlanId });
                // Local plan status must reflect Basic before RestrictProjects and the sync run.
                context.PlanStatus.UpdateWith(response.PlanStatuses);
                context.PlanStatus.Refresh();

                // プロジェクト制限を反映
                RestrictProjects(projectsToKeep);

                // 一旦同期を実行してサーバと同期しておく。
                var synchronizer = new OutboundSynchronizer(null);
                // The outbound sync runs after RestrictProjects, so the restricted flags just
                // written locally are pushed to the server before the calendar is recalculated.
                var result = await synchronizer.RunAsync(Shared.OutboundSyncType.DowngradePremiumToBasic, isUserOperation: true);
                // Only the preference storage and user context parts of the sync result are
                // applied to local state here.
                await result.UpdateStatesAsync(OutboundResultCategory.PreferenceStorage | OutboundResultCategory.UserContext);

                // 再計算を実行
                await GarvivikApplication.Current.Calendar.ResetAllAsync();

                // Stamp sets, themes and the passcode are not refreshed on this path, unlike the
                // downgrades to Free.
                return OperationResult.Success();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // A failure in any step, including RestrictProjects or the sync, is reported with
                // this communication message.
                return OperationResult.Failure("通信に失敗しました。通信環境を確認して再度お試しください。");
            }
        }

        /// <summary>
        /// プロジェクトを制限をひて、無料への以降を行う。
        /// </summary>
        /// <param name="projectsToKeep">制限せずに残すプロジェクトのID配列</param>
        /// <returns></returns>
        public async Task<OperationResult> DowngradeToFreeWithRestrictProjectsAsync(ClientProjectId[] projectsToKeep)
        {
            // Combines the steps of DowngradeToFreeAsync with RestrictProjects and a calendar
            // reset. It runs no outbound sync, so the restricted flags stay local with their
            // updated ClientUpdatedAt until a later sync.
            try
            {
                // サーバにチェンジプランをリクエスト
                var context = GarvivikApplication.Current.UserContext;
                // The target is the default plan, as in DowngradeToFreeAsync.
                var response = await new GarvivikApiClient(context).CommerceApple.ChangePlanAsync(new Shared.Requests.Commerce.AppleChangePlanRequest { PlanId = GarvivikApplication.Current.Plans.Default.PlanId });
                context.PlanStatus.UpdateWith(response.PlanStatuses);
                // Refreshing the plan status before RestrictProjects and the availability fetches
                // lets them work against the Free plan.
                context.PlanStatus.Refresh();

                // プロジェクト制限を反映
                RestrictProjects(projectsToKeep);

                // スタンプセットの利用可不可を更新
                await context.StampSetStatus.FetchAsync();
                // Stamp set and theme availability are fetched after the projects are restricted
                // but do not depend on that step.
                context.StampSetStatus.Refresh();

                // テーマの利用可不可を更新
                await context.ThemeStatus.FetchAsync();
                context.ThemeStatus.Refresh();

                // パスコードが利用可能でないかどうかを確認し、パスコードを使用しない形に更新
                new Passcode().DisablePasscodeIfNotEligible(true);

                // 再計算を実行
                await GarvivikApplication.Current.Calendar.ResetAllAsync();

                // ライトユーザー向けスタンプメニューを更新
                if (GarvivikApplication.Current.HasUserContextInitialized)
                {
                    // The calendar has already been reset when this runs, unlike
                    // DowngradeToFreeAsync, which has no reset.
                    GarvivikApplication.Current.UserContext.StampSets.Refresh();
                }

                return OperationResult.Success();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return OperationResult.Failure("通信に失敗しました。通信環境を確認して再度お試しください。");
            }
        }

        /// <summary>
        /// 全ての未達成でない、かつタスクセットに含まれていないプロジェクト対して
        /// 非制限の初期状態に設定。制限を付ける。
        /// </summary>
        /// <param name="projectToKeep">制限をつけないプロジェクトのIDの配列</param>
        private void RestrictProjects(ClientProjectId[] projectToKeep)
        {
            // 制限しないプロジェクト（引数）のIDのセットを作成する。
            var keeps = projectToKeep
                .ToImmutableHashSet();

            // now生成
            var now = GarvivikApplication.Current.Clock.Now().ClientDateTime;

            // 通常取得
            using (var repo = DbRepositories.ProjectList())
            {
                // All restricted flags are written in one transaction and committed together. If
                // the loop throws before CompleteTransaction, none of the updates are committed
                // here.
                using (var editRepo = DbRepositories.ProjectEditWithTransaction())
                {
                    // 制限しないもの意外、つまり、制限するプロジェクトをループ
                    foreach (var id in repo.GetProjects()
                        .Where(x => (x.Attributes & ProjectAttributes.Inbox) == 0)
                        .Where(x => !keeps.Contains(x.ProjectId))
                        .Select(x => x.ProjectId))
                    {
                        // プロジェクトを取得して制限を有効に。修正。
                        var project = editRepo.GetById(id);
                        // The query excludes Inbox projects, so the inbox is never restricted.
                        // Projects already restricted are rewritten too, keeping the flag and
                        // moving ClientUpdatedAt to now. Duplicate IDs in projectToKeep collapse
                        // in the set; a null array throws before any update.
                        project.Attributes |= ProjectAttributes.Restricted;
                        // The client update time is set to one shared "now", so the sync that
                        // follows picks up every changed project.
                        project.ClientUpdatedAt = now;
                        // Updates go through the transactional repository, so they become visible
                        // together only at CompleteTransaction.
                        editRepo.Update(project);
                    }

                    // 確定
                    editRepo.CompleteTransaction();
                }
            }
        }

        /// <summary>
        /// 全てのプロジェクトを制限情報付きで取得する。
        /// </summary>
        /// <returns>制限情報付きプロジェクトリスト。</returns>
        public ProjectInfo[] GetAllProjectsWithCount()
        {
            // 現在日時取得
            var clock = GarvivikApplication.Current.Clock.Now();
            // today, a user date, drives the routine counts; now, a client date-time, drives task
            // availability.
            var today = clock.UserDate;
            // One clock reading feeds both values, so they describe the same moment.
            var now = clock.ClientDateTime;

            // repository 生成
            using (var repo = DbRepositories.ProjectList())
            {
                // プロジェクト取得
                var projects = repo.GetProjects()
                    .Where(x => (x.Attributes & ProjectAttributes.Inbox) == 0 && (x.Attributes & ProjectAttributes.Restricted) == 0)
                    .OrderBy(x => x, SortComparers.Project)
                    .ToArray();

                // 利用可タスクバンドルコレクションを取得、生成
                var availableTaskBundles = repo.GetUnfinishedTasks();
                // Unlike tasks, routines are not filtered by availability here; GetRoutineCount
                // decides which of their items count.
                var routineBundle = repo.GetUnfinishedRoutines();

                // タスクキャッシュ作成
                var taskCache = availableTaskBundles.Select(x => x.Task).ToDistinctedDictionary(x => x.TaskId);

                // プロジェクトキャッシュ作成
                var projectCache = projects.ToDistinctedDictionary(x => x.ProjectId);

                // 利用可タスクバンドルを抽出、プロジェクトID単位にグループ化
                var availableTaskBundlesExtracted = availableTaskBundles
                    .Where(x =>
                    {
                        // The two caches hold only unfinished tasks and the unrestricted,
                        // non-inbox projects; the lambdas give IsAvailableTask repository lookups
                        // by ID alongside them.
                        var task = x.Task;
                        // A task whose project is filtered out can still be checked, but it only
                        // adds to a count if its ProjectId matches one of the listed projects.
                        return task.IsAvailableTask(now, taskCache, projectCache, id => repo.GetTaskByIdOrNull(id), id => repo.GetProjectByIdOrNull(id));
                    })
                    .ToArray();
                // The lookup returns an empty group for a project with no available tasks, so the
                // count is 0 there rather than an error.
                var availableTaskBundlesByProjectId = availableTaskBundlesExtracted.ToLookup(x => x.Task.ProjectId);

                // プロジェクトと利用可タスクバンドル数を照合し、制限情報を付けて返す。
                return projects.Select(project =>
                {
                    // For routines, the predicates count this project's routines and their
                    // anomalies that have no project or this project. Anomalies of other routines
                    // count only when they name this project. Grouping is on, so each routine's
                    // future items add one. For example, a routine with two unfinished past dates
                    // and then future dates gives 2, plus 1 at the first future date, while the
                    // second future date stops the walk, making 3.
                    var projectId = project.ProjectId;

                    var taskCount = availableTaskBundlesByProjectId[projectId].Count();

                    // プロジェクトに紐づくルーチンを対象にして数を計る
                    // この時点で、利用可不可はTrue False 以外だから考慮する必要はない。
                    // 今日以前のものは全部新規で途中経過がないので表示対象。
                    // 今日以降はグルーピングを行う。
                    var routineCount = GetRoutineCount(routineBundle, today,
                        x => x.RoutineTask.ProjectId == projectId,
                        x => true, // 再計算の時に細かくやるから今は弾き待ちでOK
                        x => !x.AnomalyTask.ProjectId.HasValue || x.AnomalyTask.ProjectId.Value == projectId,
                        x => x.AnomalyTask.ProjectId.HasValue && x.AnomalyTask.ProjectId.Value == projectId,
                        x => x.Item1 < today || !x.Item3, // 今日以前のものは無条件でカウント。それ以外は「今日以降ではない」時
                        true);

                    // Each project's count is its available tasks plus its open routine items.
                    return new ProjectInfo(project, taskCount + routineCount);
                }).ToArray();
            }
        }

        /// <summary>
        /// Returns the survey page location from the server, or null when there is no previous plan
        /// detail or the request fails.
        /// </summary>
        public async Task<string> GetPlanCancelSurveyPage(PlanStatusResponse previousPlanDetail, PlanId nextPlanId)
        {
            try
            {
                // With no previous plan detail there is nothing to ask, so null is returned, the
                // same as on failure.
                if (previousPlanDetail == null) return null;

                // サーバーから設問を取得
                var api = new GarvivikApiClient(GarvivikApplication.Current.UserContext);
                // The request describes the move from the previous plan to nextPlanId, including
                // the previous plan's assignment reason and commodity.
                var body = new GetPlanCancelSurveyPageRequest
                {
                    FromPlanId = previousPlanDetail.PlanId,
                    FromPlanAssignmentReason = previousPlanDetail.Reason,
                    FromPlanCommodityId = previousPlanDetail.PlanCommodityId,
                    ToPlanId = nextPlanId
                };
                var res = await api.Application.GetPlanCancelSurveyPageAsync(body);
                // Location is returned as given; it may itself be null if the response carries
                // none.
                return res.Location;
            }
            catch (Exception ex)
            {
                // A failure here is only logged as a warning and returns null, so a missing survey
                // never blocks the caller.
                Logger.Warn($"プラン解約理由アンケート表示処理でエラーが発生しました。{ex}");
                return null;
            }
        }

        // futureItem -> 明日以降のどうするフラグ
        private int GetRoutineCount(ProjectListRoutineListDataBundle bundle, UserDate today, Func<ProjectListRoutineDataBundle, bool> predicateForRoutine, Func<(UserDate, RepeatOrder), bool> predicateForNormalRoutineItem, Func<ProjectListAnomalyDataBundle, bool> predicateForAnomalyInTargetRoutine, Func<ProjectListAnomalyDataBundle, bool> predicateForAnomalyInNonTargetRoutine, Func<(UserDate, RepeatOrder, bool), bool> predicateForNormalRoutineItemEnumeration, bool groupFutureItem)
        {
            // ルーチンはルーチン単位のグループ化が必要。
            var routines = bundle.RoutineBundles
                .Where(x => predicateForRoutine(x));

            // 計測済みのルーチンを格納するセット
            var countedRoutines = new HashSet<ClientRoutineId>();

            // 計測対象のルーチンを渡し、計測する。
            int CountForTargetRoutine(IEnumerable<ProjectListRoutineDataBundle> targetRoutine)
            {
                // 返す数
                var cnt = 0;

                // 対象ルーチンを回す
                foreach (var routine in targetRoutine)
                {
                    // まだカウントしていないルーチンならば。入っていなかったという確認も兼ねて。
                    if (countedRoutines.Add(routine.Routine.RoutineId))
                    {
                        // 今日以降のアイテムがあったかどうか。
                        var hasFutureItem = false;

                        // アノマリーを数える
                        foreach (var anomaly in routine.AnomalyTasks)
                        {
                            // Only anomalies that pass the caller's predicate are counted; the
                            // rest of this routine's anomalies are ignored even though the routine
                            // is marked counted.
                            if (predicateForAnomalyInTargetRoutine(anomaly))
                            {
                                // An anomaly dated before today always adds one; one dated today
                                // or later adds one each only when groupFutureItem is false,
                                // otherwise it just marks the routine as having a future item.
                                if (anomaly.AnomalyRoutine.StartDate < today)
                                {
                                    // Past anomalies add one each, grouped or not.
                                    cnt++;
                                }
                                else
                                {
                                    // Setting this flag also changes what the enumeration
                                    // predicate below sees, so a future anomaly can stop the
                                    // normal item walk before its first future date.
                                    hasFutureItem = true;

                                    if (!groupFutureItem)
                                    {
                                        // Without grouping, every future anomaly adds one by
                                        // itself.
                                        cnt++;
                                    }
                                }
                            }
                        }

                        // ノーマルなアイテム
                        foreach (var item in routine.DateProvider.EnumerateDates())
                        {
                            // 変数の宣言
                            UserDate date;
                            // The order comes from the enumerated item's Count and is the key for
                            // AnomalyRepeatOrders and StatusesByRepeatOrder.
                            RepeatOrder order;

                            // タプルで分解して代入
                            (date, order) = (item.Date, item.Count.ToRepeatOrder());

                            // カレンダーの最終日を超えたらループを抜ける
                            if (date > Domains.Calendar.Calendar.LastDate)
                            {
                                // The walk stops at the first date after Calendar.LastDate. It
                                // breaks rather than skips, so no later dates are read.
                                break;
                            }

                            // The enumeration predicate receives the running hasFutureItem flag,
                            // so it can stop the walk once a future item has been seen. With the
                            // predicate used by GetAllProjectsWithCount, dates before today always
                            // pass, and the first date of today or later passes only while no
                            // future item is marked yet.
                            if (!predicateForNormalRoutineItemEnumeration((date, order, hasFutureItem)))
                            {
                                // Returning false ends the walk for this routine; dates already
                                // counted stay counted.
                                break;
                            }

                            // アノマリリストに含まれない。つまり、Orderがアノマリーでない。
                            if (!routine.AnomalyRepeatOrders.Contains(order))
                            {
                                // ステータスを取得。これを基に、無視タスクにあたる場合、新規じゃない場合、なので
                                var status = routine.StatusesByRepeatOrder.GetValueOrDefault(order);

                                // 無視術タスクに当たらない、つまり有効で、Finishedじゃないならば
                                if (status == null || !status.IsActive || status.Status != Shared.TaskStatus.Finished)
                                {
                                    // predicate に当てはまるもの。
                                    if (predicateForNormalRoutineItem((date, order)))
                                    {
                                        // 今日以前のものは無条件でカウント
                                        if (date < today)
                                        {
                                            // An item counts when it has no status, an inactive
                                            // status, or any status other than Finished. Orders in
                                            // AnomalyRepeatOrders are skipped because their
                                            // anomaly tasks are counted as anomalies instead.
                                            cnt++;
                                        }
                                        else
                                        {
                                            // 今日以降のものは対象とフラグに設定する。
                                            hasFutureItem = true;

                                            // 変動させないのであればカウントを直接行う
                                            if (!groupFutureItem)
                                            {
                                                // Without grouping, every future normal item adds
                                                // one.
                                                cnt++;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // 明後日以降を未達　フラグがあるかチェック。
                        // ここまで来てフラグ置いてなかったら普通に無理優先対象のルーチンなので、ここで終了。
                        if (groupFutureItem && hasFutureItem)
                        {
                            // With grouping, all future items of one routine, anomalies and normal
                            // dates together, add exactly one. For example, three future anomalies
                            // and two future dates give 1, not 5.
                            cnt++;
                        }
                    }
                }

                // 値を返す
                return cnt;
            }

            // 基本的にルーチンに関しては何でもアリだが、対象ルーチンであり、なおかつ未アノマリーのもの、
            // 対象ルーチンのもので紐づきアノマリータスクがあるもの、そして、単独アノマリ―であって、
            // 対象ルーチンに含まれていないものを対象とした場合、件数が分かる。
            var normalCount = CountForTargetRoutine(routines);

            //=================

            // まだ、数えていないタスク集を取得しよう。
            // 紐づけされたアノマリ―と、孤立タスクを数え漏らしちゃいけない。
            var anomalies = bundle.RoutineBundles
                .Where(x => !countedRoutines.Contains(x.Routine.RoutineId))
                .SelectMany(x => x.AnomalyTasks)
                .Concat(bundle.OrphanBundles
                    .Where(x => !countedRoutines.Contains(x.Routine.RoutineId))
                    .SelectMany(x => x.AnomalyTasks))
                .Where(x => predicateForAnomalyInNonTargetRoutine(x))
                .GroupBy(x => x.AnomalyRoutine.RoutineId);

            // 対象タスクを格納し、数え上げる
            var anomalyCount = 0;
            // The second pass covers anomalies of routines not counted in the first pass, from
            // both RoutineBundles and OrphanBundles, grouped by routine ID. countedRoutines keeps
            // a routine that appears in both lists from being counted twice.
            foreach (var anomaly in anomalies)
            {
                // ルーチンのIDを取得
                var id = anomaly.Key;

                // 今までにカウントしていないタスクならば
                if (countedRoutines.Add(id))
                {
                    // The flag is per group, so future items of different routines are grouped
                    // separately.
                    var hasFutureData = false;

                    // 対象タスクを数え上げる
                    foreach (var item in anomaly)
                    {
                        // The same rule as the first pass applies: a start date before today
                        // counts on its own, and today or later counts as future.
                        if (item.AnomalyRoutine.StartDate < today)
                        {
                            // Past anomalies add one each whatever groupFutureItem is.
                            anomalyCount++;
                        }
                        else
                        {
                            // The future flag is set whether or not grouping is on, but it only
                            // matters when grouping is on.
                            hasFutureData = true;

                            if (!groupFutureItem)
                            {
                                // Without grouping, each future anomaly adds one.
                                anomalyCount++;
                            }
                        }
                    }

                    // 明後日以降を未達　フラグがあるかチェック。
                    // ここまで来てフラグ置いてなかったら普通に無理優先対象のルーチンなので、ここで終了。
                    if (groupFutureItem && hasFutureData)
                    {
                        // For example, a group with one past and two future anomalies gives 1 + 1
                        // = 2 with grouping and 3 without.
                        anomalyCount++;
                    }
                }
            }

            //=================

            // 通常ルーチンとアノマリの数を足して、値を返す。
            return normalCount + anomalyCount;
        }

        /// <summary>
        /// Pairs a local Plan with the server's commodity IDs and a ready-made price string for
        /// display.
        /// </summary>
        public class CommodityInfo : IPlanCommodityInfo
        {
            /// <summary>
            /// plan must not be null, since PlanId and DisplayName are read through it on every
            /// access.
            /// </summary>
            public CommodityInfo(Plan plan, PlanCommodityId planCommodityId, BillingProductId? billingProductId, string price)
            {
                Plan = plan;
                PlanCommodityId = planCommodityId;
                BillingProductId = billingProductId;
                Price = price;
            }
            public Plan Plan { get; }
            /// <summary>
            /// Derived on each read from Plan rather than stored, so it always matches the wrapped
            /// plan.
            /// </summary>
            public PlanId PlanId => Plan.PlanId;
            public PlanCommodityId PlanCommodityId { get; }
            /// <summary>
            /// Nullable, as the server response may carry no billing product for a commodity.
            /// </summary>
            public BillingProductId? BillingProductId { get; }
            public string DisplayName => Plan.DisplayName;
            /// <summary>
            /// Already formatted for display as "price / duration"; it is not a number to calculate
            /// with.
            /// </summary>
            public string Price { get; }
        }
    }
}
