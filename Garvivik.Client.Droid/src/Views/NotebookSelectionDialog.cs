/*
 * Builds a cancelable action sheet of notebooks, one item per notebook carrying its name, an icon
 * chosen by whether the Inbox attribute flag is set, and a highlight when it is selected. A
 * create-new entry is added after the notebook items.
 */
#nullable enable
using Android.Content;
using Garvivik.Client.Logics;
using Garvivik.Shared;
using System.Collections.Generic;
using System.Linq;
using Garvivik.Client.Repositories;
using Item = Garvivik.Client.Droid.Views.DescriptableActionSheetDialog.Item;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// The dialog's payload is the list of notebook ids in the same order as the notebook items, so
    /// an item index maps to its id.
    /// </summary>
    public sealed class NotebookSelectionDialog : DescriptableActionSheetDialog<IReadOnlyList<ClientNotebookId>>
    {
        /// <summary>
        /// Declared with no members so that this dialog's results have their own type, which Create
        /// receives as its result type.
        /// </summary>
        public class Result : AnonymousResult
        {
        }

        public static NotebookSelectionDialog Create(
            Context context,
            IReadOnlyList<SelectionItem<NotebookData>> notebooks)
        {
            // The create-new item is appended after every notebook and has no id, so with 3
            // notebooks the payload holds 3 ids while the sheet shows 4 items, with create-new at
            // index 3.
            return Create<NotebookSelectionDialog, Result>(
                notebooks.Select(x => x.Data.NotebookId).ToArray(),
                context.Resources.GetString(2131755462),
                message: null, cancelable: true,
                items: notebooks
                    .Select(x => new Item
                    {
                        MainText = x.Data.Name,
                        IconResource =
                            x.Data.Attributes.HasFlag(NotebookAttributes.Inbox)
                                ? 2131231162
                                : 2131231169,
                        IsHighlighted = x.IsSelected
                    })
                    .Append(new Item
                    {
                        MainText = context.Resources.GetString(2131755461),
                        IconResource = 2131231209,
                        IsCreateNew = true
                    })
                    .ToArray()
            );
        }
    }
}
