/*
 * Builds the ordered list of ad providers for one rotation round. Entries from the master
 * AdDisplayRatios that have a positive ratio and a known factory are drawn one at a time, weighted
 * by ratio and without repeats. Each pick becomes a provider, and a premium plan fallback is added
 * at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Advertisement
{
    public class AdvertisementProviderGenerator
    {
        /// <summary>
        /// Maps each ad type to a provider factory; only types listed here can be drawn, and the
        /// Fallback entry also serves as the house ad appended to every round.
        /// </summary>
        private static readonly Dictionary<AdType, Func<Context, AdvertisementProvider>> _generators =
            new Dictionary<AdType, Func<Context, AdvertisementProvider>>
            {
                {AdType.Fallback, _ => new PremiumPlanAdvertisementProvider()},
                {AdType.AdGeneration, ctx => new AdGenerationAdvertisementProvider(ctx)},
                {AdType.Five, _ => new FiveAdvertisementProvider()},
            };

        [NotNull]
        public IReadOnlyList<AdvertisementProvider> GetProviders([NotNull] Context context)
        {
            var providers = new List<AdvertisementProvider>();

            // Dropping non-positive ratios and unknown types leaves every candidate with a weight
            // above zero, so each draw's total is positive.
            var candidateProviders = GarvivikApplication.Current.Repositories.Master.AdDisplayRatios.Value
                .Where(x => x.Ratio > 0)
                .Where(x => _generators.ContainsKey(x.AdType))
                .Select(x => (key: x.AdType, value: x.Ratio))
                .ToArray();

            var pickedKeys = new HashSet<AdType>(candidateProviders.Length);
            // Each pass draws one key that has not been picked yet, until every candidate has been
            // picked.
            while (pickedKeys.Count != candidateProviders.Length)
            {
                var untakenProviders = candidateProviders
                    .Where(x => !pickedKeys.Contains(x.key)).ToArray();

                var totalRatio = untakenProviders.Sum(x => x.value);

                var pickNumber = RandomUtil.Random.Next(0, totalRatio);

                foreach (var (key, ratio) in untakenProviders)
                {
                    // The running remainder goes negative on the chosen entry: with ratios 3 and
                    // 1, a draw of 2 leaves -1 at the first entry and picks it, while a draw of 3
                    // leaves 0, passes on, and picks the second.
                    pickNumber -= ratio;

                    if (pickNumber < 0)
                    {
                        pickedKeys.Add(key);
                        break;
                    }
                }
            }

            foreach (var p in pickedKeys)
            {
                var provider = CreateProvider(p, context);
                if (provider != null)
                {
                    providers.Add(provider);
                }
            }

            // Added after the drawn providers; if Fallback also has a positive ratio in the
            // master, the list holds two premium plan providers.
            var houseAd = CreateProvider(AdType.Fallback, context);
            if (houseAd != null)
            {
                providers.Add(houseAd);
            }

            return providers;
        }

        [CanBeNull]
        private AdvertisementProvider CreateProvider([NotNull] AdType key, [NotNull] Context context)
        {
            if (_generators.TryGetValue(key, out var value))
            {
                return value(context);
            }

            // フォールバック処理
            return _generators[AdType.Fallback](context);
        }
    }
}
