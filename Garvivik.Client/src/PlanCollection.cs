/*
 * Keeps a map from plan id to Plan, built from master data and shared across threads. Until the
 * first usable update, it holds only a free fallback plan under Plan.DefaultPlanId. Once both
 * master streams have emitted, every later emission from either one clears and rebuilds the map.
 * Readers take the read lock and the rebuild takes the write lock of one ReaderWriterLockSlim.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Responses;
using Garvivik.Shared.Threading;

namespace Garvivik.Client
{
    public class PlanCollection : IDisposable
    {
        public PlanCollection()
        {
            // Seeded so that Default resolves before any master data arrives.
            _dic = new Dictionary<PlanId, Plan> { [Plan.DefaultPlanId] = _fallback };
            var masterRepository = GarvivikApplication.Current.Repositories.Master;
            _disposable = masterRepository.PlansById
                .CombineLatest(masterRepository.PlanFeatureMapsByPlanId, (xs, ys) => (xs, ys))
                .Subscribe(x => OnMasterUpdated(x.xs, x.ys));
        }

        public bool TryGetValue(PlanId key, out Plan value)
        {
            using var _ = _lock.ReadLock();
            return _dic.TryGetValue(key, out value);
        }

        public Plan this[PlanId key]
        {
            get
            {
                using (_lock.ReadLock())
                {
                    if (_dic.TryGetValue(key, out var value))
                        return value;
                    // The message lists every loaded key, showing what was available when the
                    // lookup failed.
                    throw new KeyNotFoundException($"{key} が見つかりませんでした (内容: {_dic.Keys.JoinString(", ")})");
                }
            }
        }

        public Plan Default => this[Plan.DefaultPlanId];

        public IReadOnlyCollection<Plan> GetPlans()
        {
            using var _ = _lock.ReadLock();
            // Copies the values, so callers keep a stable array while later updates rebuild the
            // map.
            return _dic.Values.ToArray();
        }

        private void OnMasterUpdated(IReadOnlyDictionary<PlanId, PlanMasterResponse> plans, ILookup<PlanId, PlanFeatureMapMasterResponse> featureMap)
        {
            // Empty plans or feature maps are reported and skipped, so the previous map stays in
            // place.
            if (plans.IsEmpty())
            {
                ProblemReport.Send(ProblemReportCategory.MasterData, "PlanCollection.OnMasterUpdated: plans が空です！ (更新を無視します！)");
                return;
            }
            if (featureMap.IsEmpty())
            {
                ProblemReport.Send(ProblemReportCategory.MasterData, "PlanCollection.OnMasterUpdated: planFeatures が空です！ (更新を無視します！)");
                return;
            }
            using (_lock.WriteLock())
            {
                // The fallback is not put back, so after this Default resolves only if the master
                // data includes Plan.DefaultPlanId. A plan with no feature rows gets an empty
                // feature list, because an ILookup returns an empty sequence for a missing key.
                _dic.Clear();
                foreach (var master in plans.Values)
                    _dic[master.PlanId] = new Plan(master.PlanId, master.Name, master.Grade, master.Priority,
                        featureMap[master.PlanId].Select(x => x.Feature), master.AttachmentSizeQuota);
            }
        }

        public void Dispose()
        {
            _lock.Dispose();
            _disposable.Dispose();
        }

        private readonly Dictionary<PlanId, Plan> _dic;
        private readonly IDisposable _disposable;
        private readonly ReaderWriterLockSlim _lock = new ReaderWriterLockSlim();
        private static readonly Plan _fallback = new Plan(Plan.DefaultPlanId, "無料", PlanGrade.Free, 0, Array.Empty<PlanFeature>(), FileSize.Zero);
    }
}
