/*
 * Drives a calendar source list screen that has three modes: a normal view, a reordering view
 * limited to calendar labels, and a deleting view limited to sources that can be deleted. The
 * current mode lives in a reactive property. It is saved through SerializableData and restored in
 * PrepareCoreAsync after the base preparation, and InitializeAsync starts in Normal. The mode
 * decides both which sources are shown and whether the add-OS-calendar command is offered. Label,
 * read-only calendar and provider calendar edits run on the thread pool through editor objects.
 * MoveItem swaps the visible list at once and hands back a deferred committer that stores the
 * move.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Interop;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Procedures.ToDo;
using Garvivik.Client.Logics.Procedures.Calendar;
using Garvivik.Client.Repositories;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using MessagePack;

namespace Garvivik.Client.Droid.ViewModels
{
    public class CalendarItemSourceListViewModel : CalendarItemSourceListViewModelBase<CalendarItemSourceListViewModel.SerializableData>
    {
        [MessagePackObject]
        public class SerializableData
        {
            [Key(0)]
            public State State { get; [UsedImplicitly]set; }
        }

        public enum State
        {
            Normal,
            Reordering,
            Deleting
        }

        private readonly ReactiveProperty<State> _currentState;

        /// <summary>
        /// The state is read each time this getter runs. In Normal mode every source except
        /// GarvivikProjectInfo passes, in Reordering only CalendarLabel values pass, and in
        /// Deleting only sources whose CanDelete is exactly true pass, so a null CanDelete is
        /// filtered out.
        /// </summary>
        protected override Func<CalendarItemSourceListViewModelItem.Source, bool> SourcePredicate => CurrentState.Value switch
        {
            State.Reordering => x => x.Value is CalendarLabel,
            State.Deleting => x => x.CanDelete == true,
            _ => x => !(x.Value is GarvivikProjectInfo)
        };

        public IReadOnlyReactiveProperty<State> CurrentState => _currentState;

        public CalendarItemSourceListViewModel(IViewStateLifecycle lifecycle) : base(lifecycle)
        {
            _currentState = new ReactiveProperty<State>();
        }

        protected override SerializableData GetSerializableData()
        {
            return new SerializableData
            {
                State = CurrentState.Value,
            };
        }

        /// <summary>
        /// The base preparation runs first and the saved state is applied after it, so a restored
        /// screen reopens in the mode it was left in.
        /// </summary>
        protected override async Task PrepareCoreAsync(SerializableData data)
        {
            await base.PrepareCoreAsync(data);
            SetState(data.State);
        }

        public Task InitializeAsync()
        {
            return PrepareAsync(new SerializableData { State = State.Normal });
        }

        public void SetState(State state)
        {
            _currentState.Value = state;
        }

        /// <summary>
        /// Only Normal mode yields the add-OS-calendar command for the ExternalCalendar category;
        /// in Reordering or Deleting the sequence is empty.
        /// </summary>
        protected override IEnumerable<(CalendarItemSourceCategoryType type, CalendarItemSourceListViewModelItem.CommandDefinition definition)> EnumerateCommandDefinitions()
        {
            if (CurrentState.Value != State.Normal)
            {
                yield break;
            }
            yield return (CalendarItemSourceCategoryType.ExternalCalendar, new CalendarItemSourceListViewModelItem.CommandDefinition(Resource.Drawable.ic_system_calendar_add_m, Resource.String.calendar_sync_settings_add_os_calendar));
        }

        /// <summary>
        /// The editor must be initialized before CanDelete is read. When the label cannot be
        /// deleted, the task still completes normally and nothing is changed.
        /// </summary>
        public Task DeleteAsync(ClientCalendarId calendarId, ClientCalendarLabelDefinitionId calendarLabelDefinitionId)
        {
            return Task.Run(() =>
            {
                var editor = new CalendarLabelEdit(calendarId, calendarLabelDefinitionId);
                editor.Initialize();

                if (editor.CanDelete == false)
                {
                    return;
                }

                editor.Delete();
            });
        }

        /// <summary>
        /// Returns true only when both indexes are in range and both rows are Source items that
        /// wrap a CalendarLabel; in every other case committer stays null. On success the visible
        /// rows are swapped immediately, but nothing is stored until the caller invokes committer.
        /// For example, moving index 2 to index 5 passes true as the last Move argument because 2
        /// &lt; 5.
        /// </summary>
        public bool MoveItem(int fromIndex, int toIndex, [NotNullWhenAttribute(true)] out Func<Task> committer)
        {
            committer = null;

            if (fromIndex < 0)
            {
                return false;
            }

            if (Items == null)
            {
                return false;
            }

            if (fromIndex >= Items.Count)
            {
                return false;
            }

            if (!(Items[fromIndex] is CalendarItemSourceListViewModelItem.Source fromSource))
            {
                return false;
            }

            if (!(fromSource.Value is CalendarLabel fromLabel))
            {
                return false;
            }

            if (toIndex < 0)
            {
                return false;
            }

            if (toIndex >= Items.Count)
            {
                return false;
            }

            if (!(Items[toIndex] is CalendarItemSourceListViewModelItem.Source toSource))
            {
                return false;
            }

            if (!(toSource.Value is CalendarLabel toLabel))
            {
                return false;
            }

            SwapItem(fromIndex, toIndex);
            // The closure captures the labels and indexes from this call, so it stores this
            // particular move even if Items changes later. After the move, the label provider is
            // reloaded for the current calendar set, and First throws if no provider has
            // CalendarLabel as its source type.
            committer = () => Task.Run(() =>
            {
                new CalendarItemSourceList().Move(GarvivikApplication.Current.Calendar.CalendarSetItems.CalendarSetId, fromLabel.Id, toLabel.Id, fromIndex < toIndex);

                GarvivikApplication.Current.Calendar.CalendarSetItems.Providers
                    .OfType<IComplexCalendarItemProvider>()
                    .First(x => x.SourceType == typeof(CalendarLabel))
                    .Reload(GarvivikApplication.Current.Calendar.CalendarSetItems.CalendarSetId);
            });

            return true;
        }

        public Task<LogicResult<ClientCalendarLabelDefinitionId>> CreateCalendarLabelAsync(string name, Color color)
        {
            return Task.Run(() =>
            {
                // A null calendar argument gives an editor for a new label, and the LogicResult
                // from Save is returned unchanged.
                var editor = new CalendarLabelEdit(null);
                editor.Initialize();

                editor.CurrentName.Value = name;
                editor.CurrentColor.Value = color;

                return editor.Save();
            });
        }

        public Task<LogicResult<ClientCalendarLabelDefinitionId>> UpdateCalendarLabelAsync(ClientCalendarId calendarId, ClientCalendarLabelDefinitionId calendarLabelDefinitionId, string name, Color color)
        {
            return Task.Run(() =>
            {
                var editor = new CalendarLabelEdit(calendarId, calendarLabelDefinitionId);
                editor.Initialize();

                editor.CurrentName.Value = name;
                editor.CurrentColor.Value = color;

                return editor.Save();
            });
        }

        public Task UpdateReadOnlyCalendarColorAsync(ReadOnlyCalendarId readOnlyCalendarId, Color color)
        {
            return Task.Run(() =>
            {
                var editor = new ReadOnlyCalendarEdit();

                editor.UpdateAndReload(readOnlyCalendarId, color);
            });
        }

        public Task UpdateCalendarProviderCalendarAsync(CalendarProviderCalendarIdentifier id, string name, Color color)
        {
            return Task.Run(() =>
            {
                // The method does nothing when Items is null, and First throws if no provider
                // calendar matches id.
                if (!(Items is { } items))
                {
                    return;
                }

                var item = items
                    .OfType<CalendarItemSourceListViewModelItem.Source>()
                    .First(x => x.Value is ReadableCalendarProviderCalendar calendar && calendar.CalendarProviderId.Equals(id));

                // Only the color is replaced; visibility, position and ApplyColor are copied from
                // the current settings.
                var settings = new CalendarItemSourceSettings(item.Value.Settings.IsVisible, color, item.Value.Settings.Position, item.Value.Settings.ApplyColor);

                // If UpdateSettings does not return a provider calendar, the new name is not
                // applied and the row keeps its old source.
                if (!(item.Provider.UpdateSettings(item.Value, settings) is ReadableCalendarProviderCalendar editedValue))
                {
                    return;
                }

                editedValue.Update(name);

                item.UpdateSource(editedValue);
            });
        }

        public Task<LabelEditItem> GetLabelEditItem(ClientCalendarLabelDefinitionId calendarLabelDefinitionId)
        {
            return Task.Run(() =>
            {
                // The repository is disposed when the lambda returns, after the item has been
                // wrapped.
                using var repository = DbRepositories.LabelEdit();
                var item = repository.GetById(calendarLabelDefinitionId);

                return new LabelEditItem(item);
            });
        }

        /// <summary>
        /// The used colors are copied into an array inside the task, so the caller gets a fixed
        /// list.
        /// </summary>
        public Task<(Color initialColor, IReadOnlyList<Color> usedCalendarLabelColors)> GetLabelColorAsync(ClientCalendarId calendarId, ClientCalendarLabelDefinitionId calendarLabelDefinitionId)
        {
            return Task.Run(() =>
            {
                var editor = new CalendarLabelEdit(calendarId, calendarLabelDefinitionId);
                editor.Initialize();
                return
                    (
                        initialColor: editor.InitialColor,
                        usedCalendarLabelColors: (IReadOnlyList<Color>)editor.GetUsedCalendarLabelColors().ToArray()
                    );
            });
        }

        /// <summary>
        /// This matches GetLabelColorAsync but uses a new-label editor, so the initial color is the
        /// one a created label would get.
        /// </summary>
        public Task<(Color initialColor, IReadOnlyList<Color> usedCalendarLabelColors)> GetLabelColorForCreationAsync()
        {
            return Task.Run(() =>
            {
                var editor = new CalendarLabelEdit(null);
                editor.Initialize();
                return
                    (
                        initialColor: editor.InitialColor,
                        usedCalendarLabelColors: (IReadOnlyList<Color>)editor.GetUsedCalendarLabelColors().ToArray()
                    );
            });
        }

        /// <summary>
        /// Runs synchronously on the caller's thread. It collects the distinct colors of every
        /// source except project info and then removes currentColor, so only the colors taken by
        /// other sources remain.
        /// </summary>
        public IReadOnlyList<Color> GetUsedCalendarColors(Color currentColor)
        {
            return GarvivikApplication
                .Current
                .Calendar
                .CalendarSetItems
                .EnumerateSources()
                .Where(x => x is not GarvivikProjectInfo)
                .Select(x => x.Color)
                .Distinct()
                .Where(x => x != currentColor)
                .ToArray();
        }
    }
}
