/*
 * Shows a bottom sheet where the user chooses the monthly, multi-day or daily calendar view, or
 * asks for search, move-to or settings. Create stores the selected type in the argument bundle.
 * OnViewCreated marks that type's button and wires every button to send a Result and dismiss the
 * sheet. Cancelling sends a Canceled result. Results that carry no view choice use Monthly as a
 * filler value. A static reactive flag chooses between two layouts.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Views;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Reactive;
using MessagePack;

namespace Garvivik.Client.Droid.Views
{
    public class CalendarViewSelectionBottomSheetDialog : GarvivikBottomSheetDialogBase<CalendarViewSelectionBottomSheetDialog.Args, CalendarViewSelectionBottomSheetDialog.Result>
    {
        // レイアウト切り替えたい場合にここを有効に
        public static readonly ReactiveProperty<bool> UseAndroidStyle = new ReactiveProperty<bool>(true);

        /// <summary>
        /// The flag is static and read each time, so changing it affects sheets created afterwards,
        /// not ones already showing.
        /// </summary>
        protected override int LayoutResource => UseAndroidStyle.Value ? Resource.Layout.dialog_calendar_view_selection_android_style : Resource.Layout.dialog_calendar_view_selection;

        public static CalendarViewSelectionBottomSheetDialog Create(CalendarPerspectiveType selectedType)
        {
            var args = new Args
            {
                SelectedType = selectedType,
            };
            return new CalendarViewSelectionBottomSheetDialog
            {
                Arguments = args.ToBundle<Result>(),
            };
        }

        protected override void OnViewCreated(View view, Args args)
        {
            var typeViews = new[]
            {
                (CalendarPerspectiveType.Monthly, view.FindById<View>(Resource.Id.btn_month)),
                (CalendarPerspectiveType.MultipleDays, view.FindById<View>(Resource.Id.btn_week)),
                (CalendarPerspectiveType.Daily, view.FindById<View>(Resource.Id.btn_day)),
            };
            // The tuple array ties each perspective to its button. Only the button whose type
            // matches the argument is marked selected, and every button gets a click handler that
            // reports its own type.
            foreach (var (type, button) in typeViews)
            {
                if (type == args.SelectedType)
                {
                    button.Selected = true;
                }

                button.Click += (sender, e) => OnDialogResult(type);
            }

            var searchButton = view.FindById<View>(Resource.Id.btn_search);
            var moveToView = view.FindById<View>(Resource.Id.btn_move_to);
            var settingsButton = view.FindById<View>(Resource.Id.btn_settings);

            searchButton.Click += (sender, e) => OnDialogResult(ResultState.Search);
            moveToView.Click += (sender, e) => OnDialogResult(ResultState.Move);
            settingsButton.Click += (sender, e) => OnDialogResult(ResultState.Settings);
        }

        /// <summary>
        /// Dismiss is not called here, because the sheet is already being cancelled. The Monthly
        /// type only fills the field.
        /// </summary>
        public override void OnCancel(IDialogInterface dialog)
        {
            var result = new Result
            {
                State = ResultState.Canceled,
                SelectedType = CalendarPerspectiveType.Monthly,
            };
            SetResult(result);
        }

        /// <summary>
        /// The two OnDialogResult overloads differ only in their parameter type. A perspective
        /// argument gives TypeSelected, and a state argument passes that state through.
        /// </summary>
        private void OnDialogResult(CalendarPerspectiveType selectedType)
        {
            var result = new Result
            {
                State = ResultState.TypeSelected,
                SelectedType = selectedType,
            };
            SetResult(result);
            Dismiss();
        }

        private void OnDialogResult(ResultState state)
        {
            var result = new Result
            {
                State = state,
                SelectedType = CalendarPerspectiveType.Monthly,
            };
            SetResult(result);
            Dismiss();
        }

        /// <summary>
        /// The numbers in the Key attributes decide the serialized layout of the arguments and
        /// results. Changing a number breaks values written with the old one.
        /// </summary>
        [MessagePackObject]
        [Obsolete("シリアライズのため public で公開していますが、直接操作することを想定していません。")]
        public class Args : BottomSheetDialogArgs<Result>
        {
            [Key(1)]
            public CalendarPerspectiveType SelectedType { get; set; }
        }

        [MessagePackObject]
        public class Result : DialogResult
        {
            [Key(0)]
            public ResultState State { get; set; }

            [Key(1)]
            public CalendarPerspectiveType SelectedType { get; set; }
        }

        /// <summary>
        /// MessagePack writes enums as their underlying int by default, so reordering these members
        /// would change what stored results mean.
        /// </summary>
        public enum ResultState
        {
            Canceled,
            TypeSelected,
            Search,
            Move,
            Settings,
        }
    }
}
