/*
 * Builds the dialog for renaming a project label and changing its colour. It prefills the given
 * name and offers the label palette with the label-edit title, confirm text and hint from Android
 * resources.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Subjects;
using System.Text;
using Android.App;
using Garvivik.Client.Repositories;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Droid.Views
{
    public class ProjectLabelEditDialog : SingleTextColorSelectorDialog<Unit>
    {
        public static ProjectEditDialog Create(
            string name,
            Color selectedColor,
            IReadOnlyList<Color> colorsUsed)
        {
            // The caller's name becomes the initial text and KnownColors.LabelColors the palette.
            // The remaining arguments follow the same order as the project edit dialog.
            return Create<ProjectEditDialog, Result>(
                Unit.Default,
                name,
                KnownColors.LabelColors,
                selectedColor,
                colorsUsed,
                Application.Context.GetString(Resource.String.project_label_edit_title),
                Application.Context.GetString(Resource.String.project_label_edit_decide),
                Application.Context.GetString(Resource.String.project_label_edit_name_hint),
                false);
        }

        public class Result : AnonymousResult
        {
        }
    }
}
