/*
 * Builds an action sheet that lists calendar item sources to choose from, pairing each row's
 * display Item with a MessagePack-serializable IParameters payload that tells the caller what the
 * row means. The rows are an optional "undefined" entry, then one section per category with a
 * header, its sources ordered within the category, and a label-configuration entry after any
 * category that holds labels. The parameters and items are handed to the base Create as two
 * parallel arrays, so the payload at index i describes row i.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Google.Android.Material.BottomSheet;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;
using Garvivik.Shared.Collections;
using Garvivik.Shared.Linq;
using Garvivik.Shared.Media;
using MessagePack;
using Unit = System.Reactive.Unit;
using Garvivik.Client.Droid.Views.Infrastructures;
using Android.Util;
using Google.Android.Material.TextField;
using Nito.AsyncEx;
using Item = Garvivik.Client.Droid.Views.DescriptableActionSheetDialog.Item;

namespace Garvivik.Client.Droid.Views
{
    public class CalendarItemSourceSelectionDialog : DescriptableActionSheetDialog<IReadOnlyList<CalendarItemSourceSelectionDialog.IParameters>>
    {
        public static CalendarItemSourceSelectionDialog Create(
            string title,
            // 複数のイベントに対して同時にAddを適用する際に使用するため、
            // 選択肢の種類は一つにし、ユーザーの選択に応じて、後処理で動作を切り替える
            IEnumerable<ICalendarItemSource> sources,
            Func<ICalendarItemSource, bool> highlightPredicate,
            string undefinedCaption = null)
        {
            // GroupBy keeps the order in which keys first appear, so the category sort survives
            // grouping; for example, category A with two labels and category B with one writable
            // external calendar give: undefined, header A, label, label, label configuration,
            // header B, calendar.
            var items =
                CreateUndefinedItem(undefinedCaption, highlightPredicate)
                    .Concat(sources
                        .OrderBy(x => x.Category)
                        .GroupBy(x => x.Category.Name, (k, xs) => CreateItemsInCategory(k, xs, highlightPredicate))
                        .SelectMany(x => CreateItemsInCategory2(x))
                    ).ToArray();

            // Both arrays are projected from the same items array, which keeps each payload
            // aligned with its display row.
            return Create<CalendarItemSourceSelectionDialog, Result>(
                items.ConvertAll(x => x.parameters),
                title,
                null,
                true,
                items.ConvertAll(x => x.item).ToArray());

            IEnumerable<(IParameters parameters, Item item)> CreateUndefinedItem(string undefinedCaption, Func<ICalendarItemSource, bool> typeFilter)
            {
                // With no caption the undefined entry is left out altogether, and the list starts
                // with the first category header.
                if (undefinedCaption is null) { return Enumerable.Empty<(IParameters parameters, Item item)>(); }

                // The highlight predicate is called with null to ask whether "no source" is the
                // current choice, so any predicate passed in must accept null.
                return EnumerableEx.Return(
                    (parameters: (IParameters)new UndefinedItemParameters(), item: new Item
                    {
                        MainText = undefinedCaption,
                        IconResource = Resource.Drawable.calendar_selection_dialog_none,
                        IsHighlighted = typeFilter(null),
                    })
                );
            }

            IEnumerable<(IParameters parameters, Item item)> CreateItemsInCategory(string categoryName, IEnumerable<ICalendarItemSource> sources, Func<ICalendarItemSource, bool> predicate)
            {
                // The header is prepended after filtering, so a category whose sources are all of
                // unsupported types still shows a header with no rows beneath it.
                return sources.OrderBy(x => x.OrderInCategory)
                    .Select(x =>
                    {
                        // Labels and writable external calendars get the same icon and colour and
                        // differ only in their payload; any other source type yields a default
                        // tuple with both members null, which the Where below drops.
                        return x switch
                        {
                            CalendarLabel y => (parameters: (IParameters)new LabelItemParameters { LabelDefinitionId = y.Id }, item: new Item
                            {
                                MainText = x.Name,
                                IconResource = Resource.Drawable.keysheet_label_icon,
                                IconColor = x.Color,
                                IsHighlighted = predicate(x)
                            }),
                            IWritableExternalCalendar y => (parameters: (IParameters)new ExternalCalendarItemParameters() { ExternalCalendarKey = y.Key }, item: new Item
                            {
                                MainText = x.Name,
                                IconResource = Resource.Drawable.keysheet_label_icon,
                                IconColor = x.Color,
                                IsHighlighted = predicate(x)
                            }),
                            _ => default
                        };
                    })
                    .Where(x => x.parameters is not null || x.item is not null)
                    .Prepend(
                        (parameters: new NonItemParameters(), item: new Item
                        {
                            MainText = categoryName,
                            IsSectionHeader = true,
                        })
                    );
            }

            IEnumerable<(IParameters parameters, Item item)> CreateItemsInCategory2(IEnumerable<(IParameters parameters, Item item)> itemsInCategory)
            {
                // The flag turns true at the first label payload and is never reset; because the
                // iterator yields every entry first, the configuration entry lands at the end of
                // the category that contained the label.
                var isLabelContained = (bool?)null;
                foreach (var entry in itemsInCategory)
                {
                    if (!isLabelContained.HasValue && entry.parameters is LabelItemParameters) { isLabelContained = true; }
                    yield return entry;
                }

                if (isLabelContained == true)
                {
                    // The configuration row carries IsCreateNew and a payload with no data, so the
                    // caller only needs the payload type to tell it apart.
                    yield return (parameters: new LabelCreationItemParameters(), item: new Item { MainText = Application.Context.GetString(Resource.String.keysheet_dialog_label_configuration), IsCreateNew = true });
                }
            }
        }

        /// <summary>
        /// MessagePack writes these union keys as the type discriminator, so changing a number or
        /// reassigning it makes data serialized with the old keys deserialize as a different type.
        /// </summary>
        [Union(0, typeof(NonItemParameters))]
        [Union(1, typeof(LabelItemParameters))]
        [Union(2, typeof(ExternalCalendarItemParameters))]
        [Union(3, typeof(UndefinedItemParameters))]
        [Union(4, typeof(LabelCreationItemParameters))]
        public interface IParameters
        { }

        /// <summary>
        /// Used for section headers, which carry no data of their own.
        /// </summary>
        [MessagePackObject(keyAsPropertyName: false)]
        public class NonItemParameters : IParameters
        { }
        [MessagePackObject(keyAsPropertyName: false)]
        public class LabelItemParameters : IParameters
        {
            /// <summary>
            /// With keyAsPropertyName false, members are serialized by position, so the Key index
            /// must stay stable for serialized payloads to round-trip.
            /// </summary>
            [Key(0)]
            public ClientCalendarLabelDefinitionId LabelDefinitionId { get; set; }
        }

        [MessagePackObject(keyAsPropertyName: false)]
        public class ExternalCalendarItemParameters : IParameters
        {
            [Key(0)]
            public string ExternalCalendarKey { get; set; }
        }
        [MessagePackObject(keyAsPropertyName: false)]
        public class UndefinedItemParameters : IParameters
        { }
        [MessagePackObject(keyAsPropertyName: false)]
        public class LabelCreationItemParameters : IParameters
        { }

        public class Result : AnonymousResult
        { }
    }
}
