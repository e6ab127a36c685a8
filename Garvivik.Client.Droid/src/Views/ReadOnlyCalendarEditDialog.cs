/*
 * Declares two dialogs for editing a calendar's name and color, one keyed by ReadOnlyCalendarId
 * and one by a calendar provider identifier. Both build the same single-text color selector with
 * the standard palette, the current color and the colors already in use. They differ only in
 * identifier type and in the final flag passed to Create.
 */
using System.Collections.Generic;
using System.Reactive.Disposables;
using Android.Text;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using MessagePack;
using static Garvivik.Client.Droid.Views.Helpers.EventHandlerHelper;

namespace Garvivik.Client.Droid.Views
{
    public class ReadOnlyCalendarEditDialog : SingleTextColorSelectorDialog<ReadOnlyCalendarId>
    {
        public static ReadOnlyCalendarEditDialog Create(ReadOnlyCalendarId id, string? name, Color color, IReadOnlyList<Color> colorsUsed)
        {
            // Strings are read from the application context, so building the dialog needs no
            // activity; the final flag here is true.
            return Create<ReadOnlyCalendarEditDialog, Result>(id, name, KnownColors.StandardColors, color, colorsUsed, null, Android.App.Application.Context.GetString(Resource.String.common_ok), Android.App.Application.Context.GetString(Resource.String.view_calendar_subscription_edit_name_message), true);
        }

        /// <summary>
        /// Named as the result type in Create; code that listens for this dialog's result registers
        /// for this class.
        /// </summary>
        public class Result : SingleTextColorSelectorDialog<ReadOnlyCalendarId>.AnonymousResult
        {
        }
    }
    
  
    
    public class CalendarProviderCalendarEditDialog : SingleTextColorSelectorDialog<Interop.CalendarProviderCalendarIdentifier>
    {
        public static CalendarProviderCalendarEditDialog Create(Interop.CalendarProviderCalendarIdentifier id, string? name, Color color, IReadOnlyList<Color> colorsUsed)
        {
            // Same construction as the read-only calendar dialog except for the identifier type
            // and false as the final flag.
            return Create<CalendarProviderCalendarEditDialog, Result>(id, name, KnownColors.StandardColors, color, colorsUsed, null, Android.App.Application.Context.GetString(Resource.String.common_ok), Android.App.Application.Context.GetString(Resource.String.view_calendar_subscription_edit_name_message), false);
        }

        public class Result : SingleTextColorSelectorDialog<Interop.CalendarProviderCalendarIdentifier>.AnonymousResult
        {
        }
    }
}
