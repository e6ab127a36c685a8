/*
 * Keeps three adorner containers for the calendar, for the period before, at and after the current
 * date, and moves that window as the date changes. All changes to the containers and listeners
 * happen under one lock. Typed listeners, made on demand by GetUpdateSource, are attached to every
 * new container and detached from each disposed one, so their subscribers follow the window. A
 * change in maximum band steps rebuilds the containers with the new value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Views.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Linq;
using Nito.AsyncEx;

namespace Garvivik.Client.Droid.ViewModels
{
    public class VerticalCalendarAdornerCache: ICalendarAdornerCache
    {
        private readonly IMaxBandStepsSource _bandStepsSource;
        private readonly object _lockObject = new object();
        private readonly Dictionary<Type, IContainerListener> _containerListeners = new Dictionary<Type, IContainerListener>();
        /// <summary>
        /// Slot 0 holds the previous period, 1 the current and 2 the next; all three are null until
        /// the first ChangeDate and after Clear.
        /// </summary>
        private readonly IdBasedCalendarAdornerContainer?[] _containers = new IdBasedCalendarAdornerContainer?[3];

        [JetBrains.Annotations.UsedImplicitly] private readonly IDisposable _bandStepsListener;

        public VerticalCalendarAdornerCache(IMaxBandStepsSource bandStepsSource)
        {
            _bandStepsSource = bandStepsSource;
            // The current value is skipped on subscribe, so the constructor does not reload; only
            // later changes call Reload.
            _bandStepsListener = bandStepsSource.MaxBandSteps.SkipLatestValueOnSubscribe().Subscribe(_ => Reload());
        }

        public void ChangeDate(UserDate date)
        {
            lock (_lockObject)
            {
                var id = CalendarAdornerContainerId.FromDate(date);
                // Builds all three containers in parallel and blocks until all are done. Listeners
                // are attached before the slots are filled.
                void CreateContainers()
                {
                    ClearCore();
                    var maxBandSteps = _bandStepsSource.MaxBandSteps.Value;
                    var newContainer = new[] { id.Previous, id, id.Next }
                        .Select(x => Task.Run(() => new IdBasedCalendarAdornerContainer(x, maxBandSteps)))
                        .WhenAll()
                        .Result;
                    foreach (var listener in _containerListeners.Values)
                        foreach (var c in newContainer)
                            listener.Listen(c, true);
                    _containers[0] = newContainer[0];
                    _containers[1] = newContainer[1];
                    _containers[2] = newContainer[2];
                }

                // On the first call, or after Clear, there is no window to shift, so all three are
                // built.
                if (_containers.Any(x => x == null))
                {
                    CreateContainers();
                    return;
                }

                // A date outside the whole span, such as a jump of several periods, cannot reuse
                // any container and rebuilds all three.
                if (date < _containers[0]!.Term.Start || _containers[2]!.Term.End < date)
                {
                    CreateContainers();
                    return;
                }

                // The date moved into the previous period: the window shifts one step back, reuses
                // two containers, builds one new previous container and disposes the old next one.
                if (_containers[0]!.Term.Contains(date))
                {
                    var newContainer = CreateContainer(id.Previous, _bandStepsSource.MaxBandSteps.Value);
                    var disposingContainer = _containers[2]!;
                    _containers[2] = _containers[1];
                    _containers[1] = _containers[0];
                    _containers[0] = newContainer;
                    DisposeContainer(disposingContainer);
                    return;
                }

                // The date moved into the next period: the mirror case, which shifts one step
                // forward. A date still in the current period changes nothing.
                if (_containers[2]!.Term.Contains(date))
                {
                    var newContainer = CreateContainer(id.Next, _bandStepsSource.MaxBandSteps.Value);
                    var disposingContainer = _containers[0]!;
                    _containers[0] = _containers[1];
                    _containers[1] = _containers[2];
                    _containers[2] = newContainer;
                    DisposeContainer(disposingContainer);
                }
            }
        }

        /// <summary>
        /// Rebuilds each filled slot with the same id and the current band steps value; empty slots
        /// stay empty.
        /// </summary>
        public void Reload()
        {
            lock (_lockObject)
            {
                var maxBandSteps = _bandStepsSource.MaxBandSteps.Value;
                for (int i = 0; i < _containers.Length; i++)
                {
                    var container = _containers[i];
                    if (container != null)
                    {
                        var id = container.Id;
                        DisposeContainer(container);
                        _containers[i] = CreateContainer(id, maxBandSteps);
                    }
                }
            }
        }

        public void Clear()
        {
            lock (_lockObject)
                ClearCore();
        }

        /// <summary>
        /// The listener for each source type is made once; a new one starts by listening to the
        /// containers that exist now. The returned stream first gives the current sources of the
        /// snapshot taken under the lock, then every update.
        /// </summary>
        public IObservable<TSource> GetUpdateSource<TSource>() where TSource: IAdornerSource
        {
            IReadOnlyList<IdBasedCalendarAdornerContainer> containers;
            IContainerListener listener;
            lock (_lockObject)
            {
                containers = _containers.WhereNotNull().ToArray();
                listener = _containerListeners.GetOrAdd(typeof(TSource), _ =>
                {
                    var l = new ContainerListener<TSource>();
                    foreach (var container in containers)
                        l.Listen(container, false);
                    return l;
                });
            }

            var typedListener = (ContainerListener<TSource>)listener;
            return typedListener.Updated.StartWith(typedListener.GetCurrentSources(containers));
        }

        /// <summary>
        /// Each slot is set to null before its container is disposed, so the array never keeps a
        /// disposed container.
        /// </summary>
        private void ClearCore()
        {
            for (int i = 0; i < _containers.Length; i++)
            {
                var container = _containers[i];
                _containers[i] = null;
                if (container != null)
                    DisposeContainer(container);
            }
        }

        /// <summary>
        /// New containers get every listener with the flag set to true; listeners made in
        /// GetUpdateSource use false for containers that already exist.
        /// </summary>
        private IdBasedCalendarAdornerContainer CreateContainer(CalendarAdornerContainerId id, int maxBandSteps)
        {
            var container = new IdBasedCalendarAdornerContainer(id, maxBandSteps);

            foreach (var listener in _containerListeners.Values)
                listener.Listen(container, true);

            return container;
        }

        /// <summary>
        /// The container is disposed before it is detached from each listener.
        /// </summary>
        private void DisposeContainer(IdBasedCalendarAdornerContainer container)
        {
            container.Dispose();

            foreach (var listener in _containerListeners.Values)
                listener.Remove(container);
        }
    }
}
