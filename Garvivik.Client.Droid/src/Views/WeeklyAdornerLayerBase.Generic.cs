/*
 * Base for weekly adorner layers that keep one surface per visible week and react to rendering
 * requests from a weekly layer core. Registering listeners subscribes to the core's requests and
 * starts the core's own listeners. Each request is forwarded, together with the current viewport,
 * to the derived OnRenderingRequested. Disposing the result ends both. TermToWeeks turns a
 * viewport term into the set of weeks it touches, and derived layers compare that set with
 * VisibleWeeks.
 */
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Logics.Calendar.Adorner;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using MessagePack;
using MessagePack.Resolvers;
using Nito.AsyncEx;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Uri = Android.Net.Uri;

namespace Garvivik.Client.Droid.Views
{
    public abstract class WeeklyAdornerLayerBase<TWeeklySurface> : CalendarAdornerLayerBase, IWeeklyAdornerLayer
        where TWeeklySurface : ICalendarAdornerWeekSurface
    {
        protected IWeeklyAdornerLayerCore WeeklyAdornerLayerCore { get; }
        public string CoreName => WeeklyAdornerLayerCore.GetType().Name;
        /// <summary>
        /// Derived layers add and remove entries here, possibly from asynchronous continuations. A
        /// failed TryAdd on a week that is already present is how a duplicate show request is
        /// detected.
        /// </summary>
        protected ConcurrentDictionary<UserWeek, TWeeklySurface> VisibleWeeks { get; } = new();

        protected WeeklyAdornerLayerBase(
            ICalendarAdornerLayerSurface layerSurface,
            IAdornerSizeProvider sizeProvider,
            IWeeklyAdornerLayerCore weeklyAdornerLayerCore) :
            base(layerSurface, sizeProvider)
        {
            WeeklyAdornerLayerCore = weeklyAdornerLayerCore;
        }

        protected override IDisposable RegisterListenersCore()
        {
            // C# evaluates arguments left to right, so the core's RenderingRequested is read
            // before its RegisterListeners runs. That read creates the core's subject first, so
            // requests raised once the core's listeners start are not discarded.
            return StableCompositeDisposable.Create(
                WeeklyAdornerLayerCore.RenderingRequested.SubscribeWeakOnOriginalThread(args =>
                {
                    // A request that arrives while there is no viewport is dropped. Derived layers
                    // can fill that week later from the core's cached renderers when the viewport
                    // changes.
                    if (GetCurrentViewport() is not { } viewport)
                        return;

                    OnRenderingRequested(args, viewport, args.IsUrgent);
                }),
                WeeklyAdornerLayerCore.RegisterListeners());
        }

        protected abstract void OnRenderingRequested(WeeklyLayerRenderRequestArgs args, UserTerm currentViewport, bool isUrgent);
        protected abstract override void OnDraw(Canvas canvas, UserTerm currentViewport);

        protected HashSet<UserWeek> TermToWeeks(UserTerm term)
        {
            var headDow = GarvivikApplication.Current.UserContext.UserPreference.HeadDayOfWeek.Value.ToDayOfWeek();
            var startWeek = term.Start.ToWeek(headDow);
            var endWeek = term.End.ToWeek(headDow);
            // The count is inclusive: start week 10 and end week 12 give capacity 3 and the set
            // {10, 11, 12}. An end week more than one week before the start gives a negative
            // capacity, which the HashSet constructor rejects with an exception.
            var capacity = endWeek.WeekNumber - startWeek.WeekNumber + 1;
            var result = new HashSet<UserWeek>(capacity);
            for (var weekNumber = startWeek.WeekNumber; weekNumber <= endWeek.WeekNumber; weekNumber++)
            {
                result.Add(new UserWeek(weekNumber, headDow));
            }

            return result;
        }
    }


    
}
