/*
 * Builds the dialog for creating a project label with a name and colour. It follows the project
 * creation dialog but offers KnownColors.LabelColors instead of the standard palette.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using Android.App;
using Garvivik.Client.Repositories;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Droid.Views
{
    public class ProjectLabelCreationDialog : SingleTextColorSelectorDialog<Unit>
    {
        public static ProjectLabelCreationDialog Create(
            Color color,
            IReadOnlyList<Color> colorsUsed)
        {
            // The dialog starts with an empty name and the given colour preselected. colorsUsed is
            // forwarded to the base unchanged.
            return Create<ProjectLabelCreationDialog, Result>(
                Unit.Default,
                string.Empty,
                KnownColors.LabelColors,
                color,
                colorsUsed,
                Application.Context.GetString(Resource.String.project_label_creation_title),
                Application.Context.GetString(Resource.String.project_label_creation_button),
                Application.Context.GetString(Resource.String.project_label_creation_hint),
                false);
        }

        public class Result : AnonymousResult
        {
        }
    }
}
