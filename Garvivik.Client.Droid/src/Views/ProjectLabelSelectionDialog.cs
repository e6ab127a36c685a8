/*
 * Builds a cancelable multiple-choice dialog of project labels, each shown with a label icon in
 * its own color and preselected from its state, plus a final create-new entry. The label ids are
 * handed to the dialog as its data, and Result serves as its result type.
 */
namespace Garvivik.Client.Droid.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Garvivik.Client.Logics.Procedures.Common;
    using Item = Garvivik.Client.Droid.Views.DescriptableMultipleChoiceItemsDialog.Item;

    public sealed class ProjectLabelSelectionDialog : DescriptableMultipleChoiceItemsDialog<IReadOnlyList<ClientProjectGlobalLabelDefinitionId>>
    {
        /// <summary>
        /// The appended create-new item makes the items array one entry longer than the id array,
        /// so its index equals labels.Count and has no matching id.
        /// </summary>
        public static ProjectLabelSelectionDialog Create(IReadOnlyList<ProjectLabelSelectionItem> labels)
        {
            // Items keep the order of labels, so item i matches the id at index i.
            var items = labels.Select(x => new Item
            {
                MainText = x.Data.Name,
                IconResource = Resource.Drawable.outline_label_black_24,
                IconColor = x.GetColor(),
                IsSelected = x.IsSelected,
            }).Append(new Item
            {
                MainText = Android.App.Application.Context.GetString(Resource.String.common_new),
                IsCreateNew = true,
            }).ToArray();
            // Ids come from the same labels list, one per label.
            return Create<ProjectLabelSelectionDialog, Result>(
                labels.Select(x => x.Data.ProjectGlobalLabelDefinitionId).ToArray(),
                Android.App.Application.Context.GetString(Resource.String.project_visible_labels),
                message: null, cancelable: true,
                positiveButtonTitle: Android.App.Application.Context.GetString(Resource.String.common_edit),
                items: items);
        }

        /// <summary>
        /// Adds no members and is passed to Create as the result type, so its behavior comes
        /// entirely from AnonymousResult.
        /// </summary>
        public class Result : AnonymousResult
        {
        }
    }
}
