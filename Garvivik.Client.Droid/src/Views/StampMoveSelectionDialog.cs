/*
 * A single-choice dialog for choosing how widely a stamp move applies. Each scope in the
 * parameters becomes one label read from a string resource, and the date and position of the stamp
 * travel with it in MessagePack-serialized parameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    public class StampMoveSelectionDialog : SingleChoiceItemsDialog<StampMoveSelectionDialog.Parameters>
    {
        public static StampMoveSelectionDialog Create(Parameters parameters)
        {
            // Labels keep the order of Scopes; any value other than Only, After or All throws when
            // ToArray runs.
            var strings = parameters.Scopes.Select(x => x switch
                {
                    RoutineApplicableScope.Only => Application.Context!.GetString(Resource.String.apply_today),
                    RoutineApplicableScope.After => Application.Context!.GetString(Resource.String.apply_after),
                    RoutineApplicableScope.All => Application.Context!.GetString(Resource.String.apply_routine),
                    _ => throw new ArgumentOutOfRangeException(nameof(x), x, null)
                })
                .ToArray();

            return Create<StampMoveSelectionDialog, Result>(parameters,
                Application.Context!.GetString(Resource.String.move_stamp), true,
                Application.Context!.GetString(Resource.String.move), strings);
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
            public UserDate Date { get; set; }

            /// <summary>
            /// Carried through the dialog with the stamp id and date; nothing here reads it.
            /// </summary>
            [Key(2)] 
            public StampPosition Position { get; set; }

            /// <summary>
            /// Null until assigned; Create enumerates it, so it must be set before the dialog is
            /// built.
            /// </summary>
            [Key(3)]
            public IReadOnlyList<RoutineApplicableScope> Scopes { get; set; } = default!;
        }

        public class Result : AnonymousResult
        {
        }
    }
}
