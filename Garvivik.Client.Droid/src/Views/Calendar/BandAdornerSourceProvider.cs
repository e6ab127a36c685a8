/*
 * Turns one CalendarTerm per week into band data. Current gives an Add batch covering all weeks.
 * Each term's Updated stream is mapped into an urgent single-week Update and pushed into one
 * subject that listeners observe through Updated. Terms and subscriptions live in a
 * CompositeDisposable, so Dispose ends them together. A change to either the normal or the all-day
 * event appearance preference makes every term call Update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;

namespace Garvivik.Client.Droid.Views.Calendar
{
    /// <summary>
    /// 帯イベントの表示に使用する<see cref="BandAdornerData"/>のソースを提供します。
    /// </summary>
    /// <remarks>
    /// 更新通知用の<see cref="System.Reactive.Subjects.Subject{T}"/>があるので、適切に<see cref="Dispose()"/>メソッドを呼んでください。
    /// </remarks>
    public class BandAdornerSourceProvider : IAdornerSourceProvider<BandAdornerData>
    {
        private readonly IReadOnlyList<UserWeek> _weeks;

        private readonly IReadOnlyList<CalendarTerm> _terms;

        /// <summary>
        /// Pairs terms with weeks by index, which holds because terms[i] is built from weeks[i];
        /// All returns true for a term with no days.
        /// </summary>
        public BandAdornerData Current => new(CalendarAdornerContainerEvent.Add, _terms.Select((term, index) => new WeekBandData(_weeks[index], term.Bands, term.Days.Values.All(day => day.IsDataLoaded))).ToArray());

        private readonly Subject<BandAdornerData> _source = new();

        public IObservable<BandAdornerData> Updated => _source.AsObservable();

        private readonly CompositeDisposable _disposables = new();

        public BandAdornerSourceProvider(IReadOnlyList<UserWeek> weeks, int bandCapacityInCell, CalendarDisplayOptions? options = null)
        {
            _weeks = weeks;
            var terms = new CalendarTerm[weeks.Count];
            for (var i = 0; i < weeks.Count; i++)
            {
                // week and term are declared inside the loop, so each subscription lambda captures
                // its own week and term rather than the last ones.
                var weekIndex = i;
                var week = weeks[weekIndex];
                // AddTo ties the term's lifetime to this provider's Dispose.
                var term = GarvivikApplication.Current.Calendar.GetTerm(week.Term, bandCapacityInCell, options).AddTo(_disposables);
                // UserWeek.WeekNumber is passed as the number, and these updates
                // are marked urgent.
                term.Updated
                    .Select(x => new BandAdornerData(week.WeekNumber, new WeekBandData(week , term.Bands, term.Days.Values.All(day => day.IsDataLoaded)), true))
                    .Subscribe(_source)
                    .AddTo(_disposables);
                terms[weekIndex] = term;
            }
            _terms = terms;

            GarvivikApplication.Current.UserContext.UserPreference.NormalEventAppearance.SkipLatestValueOnSubscribe()
                .Merge(GarvivikApplication.Current.UserContext.UserPreference.AlldayEventAppearance.SkipLatestValueOnSubscribe())
                .Subscribe(_ =>
                {
                    foreach (var term in _terms)
                    {
                        term.Update();
                    }
                })
                .AddTo(_disposables);
        }

        /// <summary>
        /// Remove carries null bands, so a consumer must check Event before reading Bands.
        /// </summary>
        public BandAdornerData GetRemoveSource() => new BandAdornerData(CalendarAdornerContainerEvent.Remove, null!);

        public void Dispose()
        {
            _disposables.Dispose();
        }
    }
}
