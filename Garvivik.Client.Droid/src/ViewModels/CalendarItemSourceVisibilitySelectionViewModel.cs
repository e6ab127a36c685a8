/*
 * Lets the user choose which calendar item sources are shown. It reuses the base list view model
 * with a filter that drops finished projects. It keeps no state of its own, so the data it saves
 * is an empty SerializableData. UpdateVisibility writes a change through the row's provider and,
 * when that succeeds, stores the returned source back into the row.
 */
using System;
using System.Threading.Tasks;
using System.Reactive.Disposables;
using Garvivik.Client.Logics.Domains.Calendar;
using MessagePack;

namespace Garvivik.Client.Droid.ViewModels
{
    public class CalendarItemSourceVisibilitySelectionViewModel : CalendarItemSourceListViewModelBase<CalendarItemSourceVisibilitySelectionViewModel.SerializableData>
    {
        /// <summary>
        /// Projects are listed only while unfinished; every source that is not a
        /// GarvivikProjectInfo passes the filter.
        /// </summary>
        protected override Func<CalendarItemSourceListViewModelItem.Source, bool> SourcePredicate => x =>
            !(x.Value is GarvivikProjectInfo project) || !project.HasFinished;

        public CalendarItemSourceVisibilitySelectionViewModel(Infrastructures.IViewStateLifecycle lifecycle)
            : base(lifecycle)
        {
        }

        protected override SerializableData GetSerializableData()
        {
            return new SerializableData();
        }

        public Task InitializeAsync()
        {
            return PrepareAsync(new SerializableData());
        }

        public void UpdateVisibility(CalendarItemSourceListViewModelItem.Source source, bool isVisible)
        {
            // An unchanged value returns early, so the provider is not called for a no-op.
            if (source.Value.Settings.IsVisible == isVisible)
            {
                return;
            }

            // Color, position and ApplyColor are copied from the current settings, so only
            // visibility differs in the new settings.
            var settings = new CalendarItemSourceSettings(isVisible, source.Value.Settings.Color, source.Value.Settings.Position, source.Value.Settings.ApplyColor);
            var updatedSource = source.Provider.UpdateSettings(source.Value, settings);
            // A null result leaves the row on its old value, so IsVisible still reports the
            // previous state.
            if (updatedSource == null)
            {
                return;
            }

            source.UpdateSource(updatedSource);
        }

        [MessagePackObject(false)]
        public class SerializableData
        {
        }
    }
}
