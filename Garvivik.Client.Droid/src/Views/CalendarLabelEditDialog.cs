/*
 * Two dialogs built on SingleTextColorSelectorDialog for naming a calendar label and picking its
 * colour from the standard palette, each also passed the colours already in use and captions for
 * confirm, cancel and remove. The label edit dialog carries serializable Parameters that identify
 * an existing label, or none when it creates one. The stamp dialog always creates and carries only
 * Unit.
 */
using System.Collections.Generic;
using Android.App;
using Garvivik.Shared.Media;
using MessagePack;
using Unit = System.Reactive.Unit;

namespace Garvivik.Client.Droid.Views
{
    public class CalendarLabelEditDialog : SingleTextColorSelectorDialog<CalendarLabelEditDialog.Parameters>
    {
        /// <summary>
        /// isNameEditDisabled is passed through so the caller can lock the name while still
        /// allowing the colour to change.
        /// </summary>
        public static CalendarLabelEditDialog CreateForUpdate(ClientCalendarId calendarId, ClientCalendarLabelDefinitionId calendarLabelDefinitionId, string name, Color color, IReadOnlyList<Color> colorsUsed, bool isNameEditDisabled)
        {
            return Create(new Parameters { CalendarId = calendarId, CalendarLabelDefinitionId = calendarLabelDefinitionId }, name, color, colorsUsed, isNameEditDisabled);
        }
        /// <summary>
        /// Passing default here means null Parameters, which the private Create treats as creation;
        /// the name starts empty and stays editable.
        /// </summary>
        public static CalendarLabelEditDialog CreateForCreation(Color initialColor, IReadOnlyList<Color> colorsUsed)
        {
            return Create(default, "", initialColor, colorsUsed, false);
        }

        private static CalendarLabelEditDialog Create(Parameters parameter, string name, Color color, IReadOnlyList<Color> colorsUsed, bool isNameEditDisabled)
        {
            // The title depends only on whether parameter is null: CreateForCreation gets the
            // create caption, and CreateForUpdate, which always builds Parameters, gets the edit
            // caption. The cancel and remove captions are passed in both cases.
            return Create<CalendarLabelEditDialog, Result>(parameter,
                name, KnownColors.StandardColors, color, colorsUsed,
                Application.Context.GetString(parameter == null ? Resource.String.dialog_calendar_label_create : Resource.String.dialog_calendar_label_edit),
                Application.Context.GetString(Resource.String.dialog_calendar_label_cancel),
                Application.Context.GetString(Resource.String.dialog_calendar_label_remove),
                isNameEditDisabled);
        }

        /// <summary>
        /// Both ids are serialized by position, keys 0 and 1, so their indices must stay fixed.
        /// </summary>
        [MessagePackObject(keyAsPropertyName: false)]
        public class Parameters
        {
            [Key(0)]
            public ClientCalendarId CalendarId { get; set; }
            [Key(1)]
            public ClientCalendarLabelDefinitionId CalendarLabelDefinitionId { get; set; }
        }

        public class Result : AnonymousResult
        { }
    }

    /// <summary>
    /// Nothing identifies an existing label here, so the payload is Unit and the title is always
    /// the create caption.
    /// </summary>
    public class StampCalendarLabelCreationDialog : SingleTextColorSelectorDialog<Unit>
    {
        public static StampCalendarLabelCreationDialog Create(Color color, IReadOnlyList<Color> colorsUsed)
        {
            return Create<StampCalendarLabelCreationDialog, Result>(
                Unit.Default, "", KnownColors.StandardColors, color, colorsUsed,
                Application.Context.GetString(Resource.String.dialog_calendar_label_create),
                Application.Context.GetString(Resource.String.dialog_calendar_label_cancel),
                Application.Context.GetString(Resource.String.dialog_calendar_label_remove),
                false);
        }

        public class Result : AnonymousResult
        { }
    }
}
