/*
 * Builds an action-sheet dialog that lists projects. Each row shows a project's name beside an
 * icon tinted with its default colour, and rows marked selected are highlighted. A final row for
 * creating a new project follows the list. The project ids travel alongside the rows as the
 * dialog's payload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Garvivik.Client.Logics;
using Garvivik.Client.Repositories;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// プロジェクト一覧表示ダイアログ
    /// </summary>
    public class ProjectSelectionDialog : DescriptableActionSheetDialog<IReadOnlyList<ClientProjectId>>
    {
        /// <summary>
        /// ProjectSelectionDialogのインスタンスを作成する
        /// </summary>
        /// <param name="items">項目一覧</param>
        /// <returns>ProjectSelectionDialogのインスタンス</returns>
        public static ProjectSelectionDialog Create(IReadOnlyList<SelectionItem<ProjectData>> items)
        {
            // Ids and rows are both projected from items in the same order, so row i matches id i.
            // The create-new row is appended after them and has no id. For example, three projects
            // give four rows but only three ids.
            return Create<ProjectSelectionDialog, Result>(
                items.Select(x => x.Data.ProjectId).ToArray(),
                Application.Context.GetString(Resource.String.project_selection_title),
                message: null,
                true,
                items.Select(x => new DescriptableActionSheetDialog.Item
                {
                    MainText = x.Data.Name,
                    IconResource = Resource.Drawable.round_assignment_24,
                    IconColor = x.Data.DefaultColor,
                    IsHighlighted = x.IsSelected,
                }).Append(new DescriptableActionSheetDialog.Item
                {
                    MainText = Application.Context.GetString(Resource.String.project_selection_create),
                    IsCreateNew = true,
                }).ToArray());
        }

        /// <summary>
        /// ダイアログの送信結果
        /// </summary>
        public class Result : AnonymousResult
        {
        }
    }
}
