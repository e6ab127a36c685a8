/*
 * Builds the dialog for naming a new project and choosing its colour. It hands the shared
 * text-and-colour dialog base an empty starting name, the standard palette and the creation
 * strings from Android resources.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Subjects;
using Android.App;
using Garvivik.Client.Repositories;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Droid.Views
{
    public class ProjectCreationDialog : SingleTextColorSelectorDialog<Unit>
    {
        public static ProjectCreationDialog Create(
            Color selectedColor,
            IReadOnlyList<Color> colorsUsed)
        {
            // Unit.Default fills the Unit-typed payload slot, which carries no data. The
            // preselected colour and colorsUsed are forwarded to the base unchanged.
            return Create<ProjectCreationDialog, Result>(
                Unit.Default,
                string.Empty,
                KnownColors.StandardColors,
                selectedColor,
                colorsUsed,
                Application.Context.GetString(Resource.String.project_creation_title),
                Application.Context.GetString(Resource.String.project_creation_button),
                Application.Context.GetString(Resource.String.project_creation_name_hint),
                false);
        }

        public class Result : AnonymousResult
        {
        }
    }
}
