/*
 * Shows a date-picker calendar in a bottom sheet and reports the outcome as a Result. Create
 * stores the calendar parameters in Args inside the fragment's argument bundle. OnViewCreated
 * rebuilds the calendar fragment from those args, adds it as a child, and listens for dates. A
 * Valid selection sets a non-canceled result with that date and dismisses the sheet. Any other
 * validation result is ignored, so the sheet stays open. Tapping outside the sheet reports a
 * canceled result with UserDate.MinValue.
 */
using MessagePack;
using System;
using Android.Content;
using Android.Views;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// 期限日のカレンダーをシートダイアログで表示する
    /// </summary>
    public class DatePickerBottomSheetDialog
        : GarvivikBottomSheetDialogBase<DatePickerBottomSheetDialog.Args, DatePickerBottomSheetDialog.Result>
    {
        /// <summary>シリアライズ用のパラメータ</summary>
        [MessagePackObject]
        [Obsolete("シリアライズのため public で公開していますが、直接操作することを想定していません。")]
        public class Args : BottomSheetDialogArgs<Result>
        {
            /// <summary>
            /// 表示するカレンダーのパラメータ
            /// </summary>
            [Key(1)]
            public DatePickerCalendarFragment.Args Parameter { get; set; }
        }

        /// <summary>結果</summary>
        [MessagePackObject]
        public class Result : DialogResult
        {
            /// <summary>
            /// True only when the sheet is closed from outside; SelectedDate is then
            /// UserDate.MinValue rather than a real choice.
            /// </summary>
            [Key(0)]
            public bool IsCanceled { get; set; }

            /// <summary> 選択した期限日 </summary>
            [Key(1)]
            public UserDate SelectedDate { get; set; }
        }

        /// <summary>
        /// シートダイアログのインスタンスを作成する
        /// </summary>
        /// <param name="parameter">カレンダーのパラメータ</param>
        /// <returns>シートダイアログ</returns>
        public static DatePickerBottomSheetDialog Create(DatePickerCalendarFragment.Args parameter)
        {
            // The parameters travel in the argument bundle rather than in fields, so they are
            // still available when the framework recreates the dialog.
            var args = new Args {Parameter = parameter};
            return new DatePickerBottomSheetDialog
            {
                Arguments = args.ToBundle<Result>(),
            };
        }

        /// <inheritdoc />
        protected override int LayoutResource => Resource.Layout.DatePickerBottomSheetDialog;

        /// <inheritdoc />
        protected override void OnViewCreated(View view, Args args)
        {
            // A new calendar fragment is built each time the view is created, and its subscription
            // is disposed together with the view.
            var fragment = args.Parameter.CreateFragment();
            fragment.DateSelected.SubscribeWeakWithLogging(tuple =>
            {
                // Non-Valid results return early, which keeps the sheet open for another choice.
                if (tuple.Item1 != SelectDateValidateResult.Valid)
                    return;

                // The result is set before Dismiss, so it is already stored when the dialog
                // closes.
                OnDialogResult(false, tuple.Item2);
                Dismiss();
            }).AddTo(ViewCleanable);

            // Added through the child fragment manager and made the primary navigation fragment,
            // so the calendar is hosted inside the dialog's own fragment container.
            ChildFragmentManager
                .BeginTransaction()
                .Add(Resource.Id.fragment_date_picker_host, fragment)
                .SetPrimaryNavigationFragment(fragment)
                .Commit();
        }

        /// <inheritdoc />
        public override void OnCancel(IDialogInterface dialog)
        {
            // シート外タップのとき
            OnDialogResult(true, UserDate.MinValue);
        }

        void OnDialogResult(bool isCanceled, UserDate selectedDate)
        {
            var parameter = new Result
            {
                IsCanceled = isCanceled,
                SelectedDate = selectedDate
            };

            SetResult(parameter);
        }
    }
}
