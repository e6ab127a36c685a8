/*
 * Builds an action sheet for choosing calendar labels, where labels that are already selected are
 * highlighted and a final entry offers creating a new label.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Garvivik.Client.Logics.Procedures.Common;
using Garvivik.Client.Repositories;
using Garvivik.Shared.Media;
using Item = Garvivik.Client.Droid.Views.DescriptableActionSheetDialog.Item;

namespace Garvivik.Client.Droid.Views
{
    public class CalendarLabelSelectionDialog : DescriptableActionSheetDialog<IReadOnlyList<ClientCalendarLabelDefinitionId>>
    {
        public static CalendarLabelSelectionDialog Create(IReadOnlyList<CalendarLabelSelectionItem> items)
        {
            // Label ids are passed in the same order as the label entries; the create-new entry is
            // appended after them, so the entry list is one longer than the id list.
            return Create<CalendarLabelSelectionDialog, Result>(items.Select(x => x.Data.CalendarLabelDefinitionId).ToArray(), Application.Context.GetString(Resource.String.calendarLabelSelect), null, true, items.Select(x => new Item
            {
                MainText = x.Data.Name,
                IconResource = Resource.Drawable.ic_adjust_black_24dp,
                IconColor = x.GetColor(),
                IsHighlighted = x.IsSelected,
            }).Append(new Item { MainText = Application.Context.GetString(Resource.String.calendarLabelCreateNew), IsCreateNew = true }).ToArray());
        }

        /// <summary>
        /// Empty subclass that only supplies the result type Create passes to the base dialog.
        /// </summary>
        public new class Result : DescriptableActionSheetDialog<IReadOnlyList<ClientCalendarLabelDefinitionId>>.AnonymousResult
        {
        }
    }
}
