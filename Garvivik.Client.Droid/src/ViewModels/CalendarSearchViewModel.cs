/*
 * Binds the calendar search screen to a CalendarSearch model, exposing the model's reactive
 * properties and the flat item list built by ItemSource. Only the query string is saved and
 * restored through MessagePack. The model and the item source are created lazily on first use and
 * are added to Disposables, so they live only as long as this view model.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;
using MessagePack;

namespace Garvivik.Client.Droid.ViewModels
{
    public partial class CalendarSearchViewModel : MessagePackViewModelBase<CalendarSearchViewModel.SerializableData>
    {
        /// <summary>
        /// Key(0) fixes the MessagePack field position of the saved query.
        /// </summary>
        [MessagePackObject]
        public class SerializableData
        {
            [Key(0)] public string Query { get; set; }
        }

        private readonly Lazy<CalendarSearch> _lazyModel;
        private readonly Lazy<ItemSource> _lazyItemsSource;

        private CalendarSearch Model => _lazyModel.Value;

        private ItemSource ItemsSource => _lazyItemsSource.Value;

        public IObservable<IReadOnlyList<IItemsChangedArgs>> ItemsChanged => ItemsSource.ItemsChanged;

        public IReadOnlyList<IItem> Items => ItemsSource.Items;

        public IReactiveProperty<string> QueryString => Model.RawQuery;

        public IReactiveProperty<UserDate?> ViewingDate => Model.ViewingDate;

        public IReadOnlyReactiveProperty<UserDate> Today => Model.Today;

        public IReadOnlyReactiveProperty<CalendarSearch.State> CurrentState => Model.CurrentState;

        public IReadOnlyReactiveProperty<UserTerm?> CurrentRange => Model.CurrentRange;

        public bool PreparedForRequery { get; private set; }


        public CalendarSearchViewModel(IViewStateLifecycle lifecycle) : base(lifecycle)
        {
            // First access to ItemsSource also forces Model, since the ItemSource factory reads
            // it.
            _lazyModel = new Lazy<CalendarSearch>(() => new CalendarSearch(System.Reactive.Concurrency.TaskPoolScheduler.Default)
                .AddTo(Disposables));

            _lazyItemsSource = new Lazy<ItemSource>(() =>
                new ItemSource(Model).AddTo(Disposables));
        }

        /// <summary>
        /// Starts through the base PrepareAsync with an empty query.
        /// </summary>
        public Task InitializeAsync() => PrepareAsync(new SerializableData
        {
            Query = "",
        });

        /// <summary>
        /// True when the current plan does not enable the SearchRange feature.
        /// </summary>
        public bool IsSearchRestricted()
        {
            return !GarvivikApplication.Current.UserContext.PlanStatus.CurrentPlan.Value
                .IsEnabled(PlanFeature.SearchRange);
        }

        protected override SerializableData GetSerializableData() => new SerializableData
        {
            Query = QueryString.Value,
        };
        /// <summary>
        /// A changed query is written to the model and PreparedForRequery is false. Restoring the
        /// same query instead stores what RequeryIfNeeded returns. Example: restoring "abc" while
        /// RawQuery is already "abc" takes the requery path.
        /// </summary>
        protected override Task PrepareCoreAsync(SerializableData data)
        {
            var newQuery = data.Query;

            if (Model.RawQuery.Value != newQuery)
            {
                Model.RawQuery.Value = newQuery;
                PreparedForRequery = false;
            }
            else
            {
                PreparedForRequery = Model.RequeryIfNeeded();
            }
            
            return Task.CompletedTask;
        }
        
        public void RequeryIfNeeded()
        {
            Model.RequeryIfNeeded();
        }

        public void ExtendRangeForward()
        {
            Model.ExtendRangeForward();
        }

        public void ExtendRangeBackward()
        {
            Model.ExtendRangeBackward();
        }

        /// <summary>
        /// Flips the task's finished state on the thread pool and returns the state after the
        /// change.
        /// </summary>
        public Task<bool> ToggleTaskStatusAsync(Item.Task taskItem)
        {
            return Task.Run(() =>
            {
                var task = taskItem.CalendarItem;

                task.SetStatus(!task.HasFinished);

                return task.HasFinished;
            });
        }
    }
}
