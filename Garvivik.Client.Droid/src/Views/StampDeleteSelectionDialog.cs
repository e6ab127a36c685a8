/*
 * A single-choice dialog that lists the ways a stamp can be deleted. Each scope in the parameters
 * becomes one item with a main text and a description. The After and All descriptions include the
 * origin date, shown as its year string followed by its short string. Parameters are MessagePack
 * objects with fixed keys.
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
    public class StampDeleteSelectionDialog : DescriptableSingleChoiceItemsDialog<StampDeleteSelectionDialog.Parameters>
    {
        public static StampDeleteSelectionDialog Create(Parameters parameters)
        {
            // Items keep the order of Scopes, and an empty list yields a dialog with no items.
            var items = parameters.Scopes.Select(x =>
            {
                var item = new DescriptableSingleChoiceItemsDialog.Item();
                switch (x)
                {
                    case (RoutineApplicableScope.Only):
                        item.MainText
                            = Application.Context!.GetString(Resource.String.delete_today_stamp);
                        item.Description
                            = Application.Context!.GetString(Resource.String.delete_today_only);
                        break;
                    case (RoutineApplicableScope.After):
                        item.MainText
                            = Application.Context!.GetString(Resource.String.delete_after_stamp);
                        // The year string and the short string are joined without a separator and
                        // inserted into the resource's format string.
                        item.Description
                            = string.Format(Application.Context!.GetString(Resource.String.delete_after_from_date),
                                parameters.OriginDate.ToYearString() + parameters.OriginDate.ToShortString());
                        break;
                    case (RoutineApplicableScope.All):
                        item.MainText
                            = Application.Context!.GetString(Resource.String.delete_routine_stamp);
                        item.Description
                            = string.Format(Application.Context!.GetString(Resource.String.delete_routine_in_month),
                                parameters.OriginDate.ToYearString() + parameters.OriginDate.ToShortString());
                        break;
                    // Any scope other than Only, After or All throws when ToArray runs, so Create
                    // fails instead of returning a dialog.
                    default:
                        throw new ArgumentOutOfRangeException(nameof(x), x, null);
                }
                return item;
            }).ToArray();

            return Create<StampDeleteSelectionDialog, Result>(parameters, 
                Application.Context!.GetString(Resource.String.delete_stamp),
                Application.Context!.GetString(Resource.String.delete_stamp_description),
                true,
                Application.Context!.GetString(Resource.String.delete),
                items);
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
            /// Null until assigned; every entry must be Only, After or All, or Create throws.
            /// </summary>
            [Key(2)]
            public IReadOnlyList<RoutineApplicableScope> Scopes { get; set; } = default!;
        }

        public class Result : AnonymousResult
        {
        }
    }
}
