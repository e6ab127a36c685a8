/*
 * Shows a single-choice dialog listing calendars grouped under section headers, and turns the
 * user's pick back into a calendar type and id. Create builds two arrays of equal length from one
 * sequence of pairs: one of CalendarSelectionParameter values handed to the dialog as its
 * parameter, and one of display items. The Garvivik section comes first, followed by one section
 * per external-calendar category. RegisterResultAction reads the parameter at the chosen index, so
 * both arrays must stay in the same order. Header rows carry a null Id and are ignored when
 * picked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Linq;
using MessagePack;
using Android.App;
using Item = Garvivik.Client.Droid.Views.DescriptableActionSheetDialog.Item;

namespace Garvivik.Client.Droid.Views
{
    public class CalendarSelectionDialog :
        DescriptableActionSheetDialog<IReadOnlyList<CalendarSelectionDialog.CalendarSelectionParameter>>
    {
        /// <summary>
        /// Bit flags, so one value can allow both kinds of calendar at once; All is 3.
        /// </summary>
        [Flags]
        public enum CalendarSelectionTargets
        {
            None = 0,
            Garvivik = 1 << 0,
            CalendarProvider = 1 << 1,
            All = Garvivik | CalendarProvider,
        }

        /// <summary>
        /// A null external type allows only Garvivik calendars. A non-null type allows only the
        /// matching external target and highlights an external calendar. For example, Android
        /// allows CalendarProvider (2) only, so the Garvivik section is skipped, because 2 lacks
        /// the Garvivik bit (1). Any other type maps to None, and the dialog then has no rows.
        /// </summary>
        public static CalendarSelectionDialog Create(ExternalCalendarType? selectableExternalCalendarType,
            AnyOfObjectId<ClientCalendarId,
                ClientExternalCalendarId> selectedId)
        {
            var selectableCalendarType = !selectableExternalCalendarType.HasValue
                ? CalendarSelectionTargets.Garvivik
                : ToCalendarSelectionTarget(selectableExternalCalendarType.Value);
            var selectedCalendarType = !selectableExternalCalendarType.HasValue
                ? CalendarType.Garvivik
                : CalendarType.External;

            return Create(selectableCalendarType, selectedCalendarType, selectedId);
        }

        public static CalendarSelectionDialog Create(CalendarSelectionTargets selectableCalendarType,
            CalendarType selectedCalendarType, AnyOfObjectId<ClientCalendarId, ClientExternalCalendarId> selectedId)
        {
            // Materialized once so that the parameter and item arrays are projected from the same
            // pairs and keep identical indices.
            var itemInfos = GetGarvivikCalendarItemInfos()
                .Concat(GetExternalCalendarItemInfos())
                .ToArray();

            var calendarParameters = itemInfos
                .Select(x => x.Item1)
                .ToArray();

            var calendarDialogItems = itemInfos
                .Select(x => x.Item2)
                .ToArray();

            // The parameter array becomes the dialog's parameter. The result handler indexes it
            // with SelectedIndex.
            return Create<CalendarSelectionDialog, Result>(calendarParameters,
                Application.Context.GetString(Resource.String.SettingEventCalendar),
                null, true, items: calendarDialogItems);

            // Yields nothing unless the Garvivik flag is set; otherwise yields a header and then
            // one row per Garvivik calendar.
            IEnumerable<(CalendarSelectionParameter, Item)> GetGarvivikCalendarItemInfos()
            {
                if (!selectableCalendarType.HasFlag(CalendarSelectionTargets.Garvivik)) yield break;

                // The null id resolves to the ClientCalendarId? constructor, so a header has Id
                // null and IsExternal false.
                yield return (new CalendarSelectionParameter(null),
                    new Item
                    {
                        MainText = Application.Context.GetString(Resource.String.SettingGarvivikCalendar),
                        IsSectionHeader = true,
                    });

                foreach (var item in GarvivikApplication.Current.Calendar.CalendarSetItems.GarvivikCalendarInfos
                    .Values)
                {
                    yield return (new CalendarSelectionParameter(item.Id),
                        new Item
                        {
                            MainText = item.Name,
                            IconResource = Resource.Drawable.icon_circle,
                            IsFixedDrawableSize = true,
                            IconColor = item.Color,
                            IsHighlighted = selectedCalendarType == CalendarType.Garvivik &&
                                            item.Id ==
                                            selectedId.Cast(ClientObjectId.Calendar),
                        });
                }
            }

            IEnumerable<(CalendarSelectionParameter, Item)> GetExternalCalendarItemInfos()
            {
                // Collects ordered sources from every complex provider and keeps only writable
                // calendars whose type is allowed. The comparer treats categories as equal when
                // CompareTo returns 0. Its hash is the constant 0, so every category lands in one
                // bucket and grouping relies on CompareTo alone. Within each category, sources are
                // ordered by OrderInCategory.
                var sources = GarvivikApplication.Current.Calendar.CalendarSetItems.Providers.OfType<IComplexCalendarItemProvider>()
                    .SelectMany(prov => prov.GetOrderedSources())
                    .Where(x => x is IWritableExternalCalendar y && CanSelect(y))
                    .GroupBy(x => x.Category, new AdHocEqualityComparer<CalendarItemSourceCategory>(
                        (x, y) => x.CompareTo(y) == 0,
                        x => 0))
                    .ToSortedList(g => g.Key, g => g.OrderBy(x => x.OrderInCategory));
                foreach (var group in sources)
                {
                    // One header per category, named after the category.
                    yield return (new CalendarSelectionParameter(null),
                        new Item
                        {
                            MainText = group.Key.Name,
                            IsSectionHeader = true,
                        });

                    foreach (var item in group.Value)
                    {
                        var calendar = (IReadableExternalCalendar) item;
                        // calendar.Id selects the ClientExternalCalendarId constructor, which sets
                        // IsExternal to true.
                        yield return(new CalendarSelectionParameter(calendar.Id),
                            new Item
                            {
                                MainText = calendar.Name,
                                IconResource = Resource.Drawable.icon_circle,
                                IsFixedDrawableSize = true,
                                IconColor = calendar.Color,
                                IsHighlighted = selectedCalendarType == CalendarType.External &&
                                                calendar.Id == selectedId.Cast(ClientObjectId.ExternalCalendar),
                            });
                    }
                }

                bool CanSelect(IWritableExternalCalendar calendar)
                {
                    var target = ToCalendarSelectionTarget(calendar.ExternalCalendarType);
                    // This check is required because HasFlag(None) is true for every value.
                    // Without it, a calendar whose type maps to None would pass the filter.
                    if (target == default) return false;
                    return selectableCalendarType.HasFlag(target);
                }
            }
        }

        private static CalendarSelectionTargets ToCalendarSelectionTarget(
            ExternalCalendarType externalCalendarType)
        {
            // Only Android (the device calendar provider) maps to a target. Every other type becomes None and is
            // never selectable.
            return externalCalendarType switch
            {
                ExternalCalendarType.Android => CalendarSelectionTargets.CalendarProvider,
                _ => CalendarSelectionTargets.None
            };
        }

        public class Result : AnonymousResult
        {
        }

        /// <summary>
        /// Serialized with the integer keys 0 and 1 rather than property names.
        /// </summary>
        [MessagePackObject(false)]
        public class CalendarSelectionParameter
        {
            /// <summary>
            /// Garvivik : ClientCalendarId,
            /// Calendar Provider : long
            /// </summary>
            [Key(0)]
            public long? Id { get; set; }

            [Key(1)]
            public bool IsExternal { get; set; }

            /// <summary>
            /// Lets the serializer create an instance and fill Id and IsExternal through their
            /// setters.
            /// </summary>
            public CalendarSelectionParameter()
            {
            }

            public CalendarSelectionParameter(ClientCalendarId? id)
            {
                // Null maps to a null Id, which marks a section header and is ignored on
                // selection.
                Id = id == null ? default(long?) : ClientCalendarId.UnsafeGetValue(id.Value);
                IsExternal = false;
            }

            public CalendarSelectionParameter(ClientExternalCalendarId id)
            {
                Id = ClientExternalCalendarId.UnsafeGetValue(id);
                IsExternal = true;
            }
        }

        /// <summary>
        /// Registers a handler that turns a completed selection into a call to onCalendarSelected.
        /// </summary>
        public static void RegisterResultAction(IViewResultHandler resultHandler,
            Func<CalendarType, AnyOfObjectId<ClientCalendarId, ClientExternalCalendarId>, Task> onCalendarSelected)
        {
            resultHandler.RegisterOnViewResult<Result>(x =>
            {
                // When the dialog is canceled, the handler completes without calling back.
                if (x.IsCanceled) return Task.CompletedTask;
                // SelectedIndex lines up with the parameter array because both arrays were
                // projected from the same pairs.
                var result = x.Parameter[x.SelectedIndex];
                // A header row has no Id, so picking one completes without calling back.
                if (!result.Id.HasValue) return Task.CompletedTask;

                var calendarType = result.IsExternal ? CalendarType.External : CalendarType.Garvivik;
                // The union id is rebuilt from the raw long, and IsExternal decides which calendar
                // type is reported with it.
                var calendarId = new AnyOfObjectId<ClientCalendarId, ClientExternalCalendarId>(result.Id.Value);
                return onCalendarSelected.Invoke(calendarType, calendarId);
            });
        }
    }
}
