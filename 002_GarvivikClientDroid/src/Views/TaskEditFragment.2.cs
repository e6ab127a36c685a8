using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text.Json;
using System.Text.Json.Serialization;

using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;

using AndroidX.Core.Content;

using Garvivik.Client.Droid.Sound;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Domains.ToDo;
using Garvivik.Shared.Media;
using EditMode = Garvivik.Client.Droid.ViewModels.TaskEditViewModel.DetailPropertiesEditMode;

namespace Garvivik.Client.Droid.Views
{
    public partial class TaskEditFragment : ViewModelFragmentBase<TaskEditFragment.Args, TaskEditViewModel>, ICalendarItemCreationFragment
    {
        #region PropertyViews

        private abstract partial class PropertyView : IDisposable
        {
            #region Project

            /// <summary>
            /// Property view for the project a task belongs to.
            /// </summary>
            public partial class Project : PropertyView
            {
                /// <summary>
                /// Ties this view to the Project edit property, the value the base class uses to
                /// tell which property this view edits.
                /// </summary>
                protected override TaskEditProperties TargetProperty => TaskEditProperties.Project;
            }

            #endregion Project

            #region Label

            /// <summary>
            /// Property view for a task's labels.
            /// </summary>
            public partial class Label : PropertyView
            {
            }

            #endregion Label

            #region Reminder

            /// <summary>
            /// Property view for a task's reminder.
            /// </summary>
            public partial class Reminder : PropertyView
            {
            }

            #endregion Reminder

            #region Routine

            /// <summary>
            /// Property view for a task's routine, the rule that makes it repeat.
            /// </summary>
            public partial class Routine : PropertyView
            {
            }

            #endregion Routine
        }

        #endregion PropertyViews
    }
}
