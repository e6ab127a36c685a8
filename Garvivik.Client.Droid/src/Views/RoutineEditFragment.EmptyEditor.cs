/*
 * Editor shown when a routine has no repeat: its layout has no inputs, GetResult returns
 * parameters with only IsEnabled set to false, and the title and the description are the same
 * "none" string resource. Its due-date position is a fixed 0, and it never subscribes to the
 * parent activity or its view model.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Logics;
using Garvivik.Shared;
using Garvivik.Shared.Logics;
using View = Android.Views.View;

namespace Garvivik.Client.Droid.Views
{
    public partial class RoutineEditFragment
    {
        public class EmptyEditor
            : ViewModelFragmentBase<EmptyEditor.Args, EmptyViewModel>, IRoutineEditFragment
        {
            public class Args : FragmentArgs<EmptyEditor>
            {
                public static Args Create()
                {
                    return new Args();
                }
            }

            #region FragmentBase

            public string GetTitle(Context context)
            {
                return context.GetString(Resource.String.fragment_routine_repeat_description_there_are_none);
            }

            protected override int LayoutResource { get; } = Resource.Layout.fragment_routine_edit_empty;

            #endregion

            #region LayoutTop

            // 位置は決まっているので
            public int DueDateLayoutTop => 0;

            protected override bool RequireApplicationStarted => false;

            #endregion

            /// <summary>
            /// Only IsEnabled is assigned, so every other member, including RepeatEndsOn, keeps its
            /// RoutineParameters default.
            /// </summary>
            public RoutineParameters GetResult()
            {
                return new RoutineParameters
                {
                    IsEnabled = false
                };
            }

            /// <summary>
            /// dueDate is ignored: with no repeat the description is the fixed text.
            /// </summary>
            public string GetRoutineDescription(UserDate? dueDate)
            {
                return this.GetString(Resource.String.fragment_routine_repeat_description_there_are_none);
            }

            /// <summary>
            /// Static form that needs only a Context, for callers that have no EmptyEditor
            /// instance.
            /// </summary>
            public static string GetRoutineDescription(Context context)
            {
                return context.GetString(Resource.String.fragment_routine_repeat_description_there_are_none);
            }


            #region Initialize

            protected override EmptyViewModel CreateViewModel(IViewStateLifecycle lifecycle)
            {
                return EmptyViewModel.Instance;
            }

            /// <summary>
            /// Nothing to fill in, so unlike the other editors this does not wait on the parent
            /// view model's Prepared.
            /// </summary>
            protected override void SetupView(EmptyViewModel viewModel, View view)
            {
            }

            protected override void InitializeViewModel(EmptyViewModel viewModel, Args args)
            {
            }
            #endregion
        }
    }
}
