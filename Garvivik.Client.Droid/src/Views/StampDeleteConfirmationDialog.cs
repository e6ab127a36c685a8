/*
 * An OK/cancel dialog that confirms deleting a stamp. Its title, description and button text are
 * read from string resources through the application context, and its parameters are MessagePack
 * objects with fixed keys.
 */
using System.Collections.Generic;
using Android.Runtime;
using JetBrains.Annotations;
using MessagePack;
using Android.App;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views
{
    public class StampDeleteConfirmationDialog : OkCancelDialog<StampDeleteConfirmationDialog.Parameters>
    {
        /// <summary>
        /// The application context is used, so the strings come from the app's resources whichever
        /// screen opens the dialog.
        /// </summary>
        public static StampDeleteConfirmationDialog Create(Parameters parameters)
        {
            return Create<StampDeleteConfirmationDialog, Result>(
                parameters,
                Application.Context!.GetString(Resource.String.confirm_delete),
                Application.Context!.GetString(Resource.String.confirm_delete_description),
                Application.Context!.GetString(Resource.String.delete));
        }
        /// <summary>
        /// The Key numbers fix each field's position in the MessagePack data, so changing them
        /// changes the serialized layout.
        /// </summary>
        [MessagePackObject]
        public class Parameters
        {
            /// <summary>
            /// スタンプの種類が OwnerRoutine の場合は、スタンプの所属するルーチンID
            /// スタンプの種類が StandaloneStamp の場合は、スタンプID
            /// どちらでもない場合の値 (0) は認めない
            /// </summary>
            [Key(0)]
            public StampIdKey StampIdKey { get; set; }
            
            /// <summary>
            /// 元となる日付
            /// </summary>
            [Key(1)]
            public UserDate OriginDate { get; set; }
            
            /// <summary>
            /// 削除の選択肢を表示する
            /// false の場合は、すべての項目が適用される
            /// </summary>
            [Key(2)] 
            public bool RequireSelection { get; set; }

            /// <summary>
            /// Null until assigned; it carries the scopes to choose from, along with
            /// RequireSelection.
            /// </summary>
            [Key(3)]
            public IReadOnlyList<RoutineApplicableScope> SelectableScopes { get; set; } = default!;
        }

        public class Result : AnonymousResult
        {
        }
    }
}
