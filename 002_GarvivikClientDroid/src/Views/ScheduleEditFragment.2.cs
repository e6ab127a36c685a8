using System;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text.Json;
using System.Text.Json.Serialization;

using Android.Content;
using Android.Views;
using Android.Widget;

using AndroidX.Core.Content;

using Google.Android.Material.Button;

using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Shared.NetworkApi.Model;
using EditMode = Garvivik.Client.Droid.ViewModels.ScheduleEditViewModel.DetailPropertiesEditMode;

namespace Garvivik.Client.Droid.Views
{
    public partial class ScheduleEditFragment : ViewModelFragmentBase<ScheduleEditFragment.Args, ScheduleEditViewModel>, ICalendarItemCreationFragment
    {
        #region PropertyViews

        private abstract partial class PropertyView : IDisposable
        {
            #region Reminder

            /// <summary>
            /// Property view for a schedule's reminder.
            /// </summary>
            public partial class Reminder : PropertyView
            {
            }

            #endregion Reminder

            #region Routine

            /// <summary>
            /// Property view for a schedule's routine, the rule that makes it repeat.
            /// </summary>
            public partial class Routine : PropertyView
            {
            }

            #endregion Routine
        }

        #endregion PropertyViews
    }
}
