/*
 * Builds the dialog that edits an existing project's name and colour. It uses the same base and
 * standard palette as project creation. The difference is that it prefills the caller's current
 * name and swaps in the edit title, confirm text and hint strings from Android resources.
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
    /// <summary>
    /// プロジェクトの設定を変更するダイアログ
    /// </summary>
    public class ProjectEditDialog : SingleTextColorSelectorDialog<Unit>
    {
        /// <summary>
        /// ProjectEditDialogのインスタンスを作成する
        /// </summary>
        /// <param name="name">作成時の名前</param>
        /// <param name="selectedColor">作成時の色</param>
        /// <param name="colorsUsed">使われている色</param>
        public static ProjectEditDialog Create(
            string name,
            Color selectedColor,
            IReadOnlyList<Color> colorsUsed)
        {
            // Unlike creation, the caller's name is passed as the initial text, so whatever value
            // arrives, null included, reaches the base unchanged. The other arguments keep the
            // creation dialog's order.
            return Create<ProjectEditDialog, Result>(
                Unit.Default,
                name,
                KnownColors.StandardColors,
                selectedColor,
                colorsUsed,
                Application.Context.GetString(Resource.String.project_edit_title),
                Application.Context.GetString(Resource.String.project_edit_decide),
                Application.Context.GetString(Resource.String.project_edit_name_hint),
                false);
        }

        /// <summary>
        /// ダイアログの送信結果
        /// </summary>
        public class Result : AnonymousResult
        {
        }
    }
}
